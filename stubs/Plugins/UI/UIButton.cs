// Stand-in for the sprite-based UI toolkit (EZ GUI style): UIButton, a sprite button.
public class UIButton : AutoSpriteControlBase
{
}
