// Stand-in for the sprite-based UI toolkit (EZ GUI style): UIInteractivePanel, a panel that reacts to touches on itself.
public class UIInteractivePanel : UIPanelBase
{
}
