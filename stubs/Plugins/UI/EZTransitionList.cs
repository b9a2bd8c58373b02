// Stand-in for the sprite-based UI toolkit (EZ GUI style): EZTransitionList, a panel's transitions, one for each UIPanelManager.SHOW_MODE (by its value).
using System;

[Serializable]
public class EZTransitionList
{
	// bring in forward, bring in back, dismiss forward, dismiss back
	public EZTransition[] list = new EZTransition[] { new EZTransition(), new EZTransition(), new EZTransition(), new EZTransition() };
}
