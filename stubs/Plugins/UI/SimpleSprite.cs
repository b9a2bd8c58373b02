// Stand-in for the sprite-based UI toolkit (EZ GUI style): SimpleSprite, a sprite with one still picture.
public class SimpleSprite : SpriteBase
{
}
