/*
 * Carries a popup's content and button wiring in PopupInfo and applies it to a popup prefab
 * instance in PopupControl. SetInfo copies the ID, swaps the icon, fills non-null texts, binds
 * each button to a target script and method name, and hides or centres buttons by how many labels
 * were given. PopupManager reads HasTransitionAnimation and AnimatedPanels to choose between an
 * immediate close and PlayTransition. The dismiss mode of PlayTransition calls back
 * PopupManager.CloseByWindowManager, and PopupManager calls ClearMemory afterwards to unbind the
 * buttons.
 */
using UnityEngine;

/// <summary>
/// A struct, so each PopupInfo passed on is a copy; unset fields stay null, 0 or false, and a null
/// button label means that button is absent.
/// </summary>
public struct PopupInfo
{
	public int PopupID;
	public bool IsAnimated ;
	public string Title;
	public string Message;
	public GameObject IconThumb;
	
	public string ButtonOneLabel;
	public string ButtonTwoLabel;
	public string ButtonThreeLabel;
	
	public MonoBehaviour ButtonOneScriptToInvoke;
	public MonoBehaviour ButtonTwoScriptToInvoke;
	public MonoBehaviour ButtonThreeScriptToInvoke;
	public MonoBehaviour ButtonCancelScriptToInvoke;
	
	public string ButtonOneMethodToInvoke;
	public string ButtonTwoMethodToInvoke;
	public string ButtonThreeMethodToInvoke;
	public string ButtonCancelMethodToInvoke;

	public void SetDefault(string buttonLabel)
	{
		PopupID = 0;
		IsAnimated = true;
	
		ButtonOneLabel = buttonLabel;
		ButtonOneMethodToInvoke = "ClosePopup";
		// Reads PopupManager.Instance, which may do a scene lookup; the OK button then closes the
		// popup through the manager.
		ButtonOneScriptToInvoke = PopupManager.Instance;
		
		IconThumb = null;
	}
	
	public void SetTexts(string title, string message)
	{
		Title = title;
		Message = message;
	}
	
	public void SetButtonOne(string label ,string methodToInvoke, MonoBehaviour scriptToInvoke)
	{
		// Unlike direct field assignment, these setters treat label as a key and store the string
		// LocaleManager returns.
		ButtonOneLabel = LocaleManager.GetString(label);
		ButtonOneMethodToInvoke = methodToInvoke;
		ButtonOneScriptToInvoke = scriptToInvoke;
	}
	
	public void SetButtonTwo(string label, string methodToInvoke, MonoBehaviour scriptToInvoke)
	{
		ButtonTwoLabel = LocaleManager.GetString(label);
		ButtonTwoMethodToInvoke = methodToInvoke;
		ButtonTwoScriptToInvoke = scriptToInvoke;
	}
	
	/// <summary>
	/// Setting a cancel target is what keeps the cancel button visible; SetInfo hides it otherwise.
	/// </summary>
	public void SetButtonCancel(string methodToInvoke, MonoBehaviour scriptToInvoke)
	{
		ButtonCancelMethodToInvoke = methodToInvoke;
		ButtonCancelScriptToInvoke = scriptToInvoke;
	}
}
	
public class PopupControl : MonoBehaviour 
{
	private int _popupID;
    // Panel
    public Transform _iconAnchor;
	public GameObject _iconThumb;
	
	
	// Buttons
	public UIButton _buttonOne;
	public UIButton _buttonTwo;
	public UIButton _buttonThree;
	public UIButton _buttonCancel;
	
	// Labels
	public SpriteText _titleLabel;
	public SpriteText _msgLabel;	
	public SpriteText _buttonOneLabel;	
	public SpriteText _buttonTwoLabel;	
	public SpriteText _buttonThreeLabel;	
	
	/// <summary>
	/// Copied from PopupInfo.IsAnimated in SetInfo and switched off by PopupManager to force an
	/// immediate close.
	/// </summary>
	public bool _hasTransitionAnimation;
	/// <summary>
	/// Panels animated on close; PopupManager takes the animated path only when there is at least
	/// one, and the first one carries the close callback.
	/// </summary>
	public UIPanel[] _animatedPanels;
		
#region Property
	public bool HasTransitionAnimation
	{
		get{ return _hasTransitionAnimation; }
		set{ _hasTransitionAnimation = value; } 
	}

	public int PopupID {
		get { return _popupID; }
	}

	public UIButton ButtonCancel {
		get { return _buttonCancel; }
		set { _buttonCancel = value; }
	}
	
	public UIButton ButtonOne {
		get { return _buttonOne; }
		set { _buttonOne = value; }
	}

	public UIButton ButtonTwo {
		get { return _buttonTwo; }
		set { _buttonTwo = value; }
	}

	public UIButton ButtonThree {
		get { return _buttonThree; }
		set { _buttonThree = value; }
	}

	public SpriteText ButtonOneLabel {
		get { return _buttonOneLabel; }
		set { _buttonOneLabel = value; }
	}

	public SpriteText ButtonThreeLabel {
		get { return _buttonThreeLabel; }
		set { _buttonThreeLabel = value; }
	}

	public SpriteText ButtonTwoLabel {
		get { return _buttonTwoLabel; }
		set { _buttonTwoLabel = value; }
	}

	public UIPanel[] AnimatedPanels {
		get { return _animatedPanels; }
		set { _animatedPanels = value; }
	}
	
#endregion	
	
	public void Awake()
	{}
	
	public void SetInfo(PopupInfo popupInfo)
	{
		_popupID = popupInfo.PopupID;
		
		// Icon
		if (_iconAnchor != null)
		{
			// Destroys the icon from an earlier SetInfo on this instance before adding the new
			// one; icons are placed only when an anchor exists.
			if(_iconThumb != null)
				Destroy(_iconThumb);
			
			if(popupInfo.IconThumb != null)
			{
				// The icon is a copy of the given object, so the caller's object is not
				// reparented.
				_iconThumb = Instantiate(popupInfo.IconThumb) as GameObject;
				_iconThumb.transform.localPosition = Vector3.zero;
				Utils.SetParent(_iconThumb.transform, _iconAnchor);
			}
		}
		
		_hasTransitionAnimation = popupInfo.IsAnimated;
		
		// Texts
		if(popupInfo.Title != null && _titleLabel != null)
		{
			// Null texts leave the prefab's text in place; an empty string clears it.
			_titleLabel.Text = popupInfo.Title;
        }
		if(popupInfo.Message != null && _msgLabel != null)
		{
			_msgLabel.Text = popupInfo.Message;
		}	
		
        // Buttons
		if(popupInfo.ButtonOneLabel != null && _buttonOneLabel != null)
		{
			_buttonOneLabel.Text = popupInfo.ButtonOneLabel;
			// A button is rewired only when both its info label and its label component exist;
			// otherwise it keeps the prefab's target and method.
			_buttonOne.scriptWithMethodToInvoke = popupInfo.ButtonOneScriptToInvoke;
			_buttonOne.methodToInvoke = popupInfo.ButtonOneMethodToInvoke;
			
		}
		if(popupInfo.ButtonTwoLabel != null && _buttonTwoLabel != null)
		{
			_buttonTwoLabel.Text = popupInfo.ButtonTwoLabel;
			_buttonTwo.scriptWithMethodToInvoke = popupInfo.ButtonTwoScriptToInvoke;
			_buttonTwo.methodToInvoke = popupInfo.ButtonTwoMethodToInvoke;
			
		}
		if(popupInfo.ButtonThreeLabel != null && _buttonThreeLabel != null)
		{
			_buttonThreeLabel.Text = popupInfo.ButtonThreeLabel;
			_buttonThree.scriptWithMethodToInvoke = popupInfo.ButtonThreeScriptToInvoke;
			_buttonThree.methodToInvoke = popupInfo.ButtonThreeMethodToInvoke;
			
		}		
		// Needs _buttonCancel to exist whenever a cancel target is given; without a target the
		// button is hidden if present.
		if(popupInfo.ButtonCancelScriptToInvoke != null)
		{
			_buttonCancel.scriptWithMethodToInvoke = popupInfo.ButtonCancelScriptToInvoke;
			_buttonCancel.methodToInvoke = popupInfo.ButtonCancelMethodToInvoke;
		}
		else if (_buttonCancel != null)
			_buttonCancel.Hide(true);
		
		// Counts labels in the info, not button objects. Example: setting only ButtonTwoLabel
		// gives 1, which deactivates button two and centres button one; with 3, nothing is hidden.
		int numberOfButtons = 0;
		if(popupInfo.ButtonOneLabel != null)
			numberOfButtons ++;
		if(popupInfo.ButtonTwoLabel != null)
			numberOfButtons ++;
		if(popupInfo.ButtonThreeLabel != null)
			numberOfButtons ++;
		
		switch(numberOfButtons)
		{
		case 0:
			SetButtonActiveState(_buttonOne, false);
			SetButtonActiveState(_buttonTwo, false);
			SetButtonActiveState(_buttonThree, false);
			break;
		case 1:
			SetButtonActiveState(_buttonTwo, false);
			SetButtonActiveState(_buttonThree, false);
			CentralizeButton(_buttonOne);
			break;
		case 2:
			SetButtonActiveState(_buttonThree, false);
			break;
		
		}
	}
	
	private void SetButtonActiveState(UIButton button, bool active)
	{
		// Unity's bool conversion skips both null and destroyed buttons; SetActiveRecursively also
		// switches all children.
		if(button)
		{
			button.gameObject.SetActiveRecursively(active);
		}
	}
	
	
	private void CentralizeButton(UIButton button)
	{
		// Centres horizontally in the parent's local space, e.g. (-120, -80, 0) becomes (0, -80,
		// 0).
		Vector3 pos = button.transform.localPosition;
		button.transform.localPosition = new Vector3(0, pos.y, pos.z);
	}
	
	public void PlayTransition(UIPanelManager.SHOW_MODE mode)
	{
		bool first = false;
		foreach(UIPanel panel in _animatedPanels)
		{
			// Only the first panel gets the close callback on dismiss, so CloseByWindowManager
			// runs once however many panels animate; other modes just start every panel's
			// transition.
			if(mode == UIPanelManager.SHOW_MODE.DismissForward && !first)
				{
					panel.AddTempTransitionDelegate(PopupManager.Instance.CloseByWindowManager);
					first = true;
				}
			panel.StartTransition(mode);	
		}
	}
	
	/// <summary>
	/// This function is being called when a popup is closed; it serves
    /// to clear the method references on the popup object so they can be 
    /// properly garbage-collected
	/// </summary>
	public void ClearMemory()
	{
		// Called by PopupManager.ClosePopup right after it starts or finishes the close, so the
		// buttons lose their targets even while a dismiss transition is still playing.
		if(_buttonOne != null)
		{
			_buttonOne.scriptWithMethodToInvoke = null;
			_buttonOne.methodToInvoke = string.Empty;
		}

		if(_buttonTwo != null)
		{
			_buttonTwo.scriptWithMethodToInvoke = null;
			_buttonTwo.methodToInvoke = string.Empty;
		}

		if(_buttonThree != null)
		{
			_buttonThree.scriptWithMethodToInvoke = null;
			_buttonThree.methodToInvoke = string.Empty;
		}
		
		if(_buttonCancel != null)
		{
			_buttonCancel.scriptWithMethodToInvoke = null;
			_buttonCancel.methodToInvoke = string.Empty;
		}
	}
}
