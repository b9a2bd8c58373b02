// Stand-in for the sprite-based UI toolkit (EZ GUI style): UIPanel, a plain panel of controls.
public class UIPanel : UIPanelBase
{
}
