// Stand-in for the sprite-based UI toolkit (EZ GUI style): UIBistateInteractivePanel, a panel that is either shown or dismissed; its dismiss options are kept as set.
public class UIBistateInteractivePanel : UIInteractivePanel
{
	// whether a touch outside the panel, or on a panel beside it, dismisses it
	public bool dismissOnOutsideClick = true;
	public bool dismissOnPeerClick = true;
}
