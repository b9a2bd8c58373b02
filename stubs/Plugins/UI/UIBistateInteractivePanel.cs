// Stand-in for the sprite-based UI toolkit (EZ GUI style): UIBistateInteractivePanel, a panel that is either shown or dismissed. When
// dismissOnOutsideClick is set, a finger going down anywhere but on the panel (and what it holds) dismisses it.
using UnityEngine;

public class UIBistateInteractivePanel : UIInteractivePanel
{
	// whether a touch outside the panel, or on a panel beside it, dismisses it
	public bool dismissOnOutsideClick = true;
	public bool dismissOnPeerClick = true;

	// A finger went down on that object (null: on nothing): the shown panels it is outside of, that are dismissed by it, go.
	internal static void FingerDownOn(GameObject touched)
	{
		foreach (UIBistateInteractivePanel panel in FindObjectsOfType(typeof(UIBistateInteractivePanel)))
		{
			if (panel.dismissOnOutsideClick && panel.IsShown && !panel.IsTransitioning && panel.gameObject.activeInHierarchy
				&& (touched == null || !touched.transform.IsChildOf(panel.transform)))
			{
				panel.Dismiss();
			}
		}
	}
}
