// Stand-in for the sprite-based UI toolkit (EZ GUI style): AutoSpriteControlBase, a sprite control that the UIManager sends touches to; it calls its input delegates and, on a tap, its script's method by name.
using System;
using UnityEngine;

public abstract class AutoSpriteControlBase : AutoSpriteBase, IControl, IUIObject
{
	// user data carried by the control
	public object data;

	// the method called by name on the script when the control is tapped
	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvoke = "";

	[SerializeField]
	private bool _controlIsEnabled = true;

	[NonSerialized]
	private EZInputDelegate _inputDelegate;

	public object Data
	{
		get { return data; }
		set { data = value; }
	}

	// A disabled control gets no input.
	public virtual bool controlIsEnabled
	{
		get { return _controlIsEnabled; }
		set { _controlIsEnabled = value; }
	}

	public void AddInputDelegate(EZInputDelegate del)
	{
		_inputDelegate += del;
	}

	public void RemoveInputDelegate(EZInputDelegate del)
	{
		_inputDelegate -= del;
	}

	// Whether a touch reaches the control.
	internal virtual bool TakesInput()
	{
		return _controlIsEnabled && !IsHidden();
	}

	// An input event from the UIManager: the delegates, then the method on a tap.
	internal void ReceiveInput(POINTER_INFO.INPUT_EVENT evt, RaycastHit hit)
	{
		UIManager.Deliver(this, _inputDelegate, evt, hit, scriptWithMethodToInvoke, methodToInvoke);
	}
}
