// Stand-in for the sprite-based UI toolkit (EZ GUI style): ControlBase, a control without a sprite (e.g. a 3D button) that the UIManager sends touches to.
using System;
using UnityEngine;

public abstract class ControlBase : MonoBehaviour, IControl, IUIObject
{
	[SerializeField]
	private bool _controlIsEnabled = true;

	[NonSerialized]
	private object _data;

	[NonSerialized]
	private EZInputDelegate _inputDelegate;

	public object Data
	{
		get { return _data; }
		set { _data = value; }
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

	// An input event from the UIManager: the delegates get it.
	internal void ReceiveInput(POINTER_INFO.INPUT_EVENT evt, RaycastHit hit)
	{
		UIManager.Deliver(this, _inputDelegate, evt, hit, null, null);
	}
}
