// Stand-in for the sprite-based UI toolkit (EZ GUI style): SpriteBase, a sprite that shows part of a texture.
public abstract class SpriteBase : SpriteRoot
{
}
