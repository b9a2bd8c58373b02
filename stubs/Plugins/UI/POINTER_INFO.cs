// Stand-in for the sprite-based UI toolkit (EZ GUI style): POINTER_INFO, what a control's input delegates are told about a touch.
using UnityEngine;

public struct POINTER_INFO
{
	public enum INPUT_EVENT
	{
		PRESS,
		RELEASE,
		TAP
	}

	// what happened: the finger went down on the control (PRESS), lifted on it (TAP) or lifted elsewhere (RELEASE)
	public INPUT_EVENT evt;

	// the control the touch belongs to
	public IUIObject targetObj;

	// the raycast hit of the touch (its collider is null when the finger is over nothing)
	public RaycastHit hitInfo;
}
