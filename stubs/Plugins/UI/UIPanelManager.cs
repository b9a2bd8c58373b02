// Stand-in for the sprite-based UI toolkit (EZ GUI style): UIPanelManager, here only for its SHOW_MODE (the index of a transition in a panel's EZTransitionList).
using UnityEngine;

public class UIPanelManager : MonoBehaviour
{
	public enum SHOW_MODE
	{
		BringInForward = 0,
		DismissForward = 2
	}
}
