// Stand-in for the sprite-based UI toolkit (EZ GUI style): PackedSprite, an animated sprite whose frames sit in a packed atlas.
public class PackedSprite : AutoSpriteBase
{
}
