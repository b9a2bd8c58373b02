// Stand-in for the sprite-based UI toolkit (EZ GUI style): UIRadioBtn, a sprite button of a radio group (the game only listens to its touches).
public class UIRadioBtn : AutoSpriteControlBase
{
}
