/*
 * Builds and shows modal popups through a scene-wide singleton that survives scene loads. Each
 * Show method fills a PopupInfo with texts, an optional icon and, per button, a label plus a
 * target script and method name. ShowPopup then picks the prefab by PopupID and hands both to
 * WindowManager, keeping the result in _currentPopup. Buttons call back by method name, so
 * PopupConfirmed, PopupNotConfirmed and ClosePopup are reached as strings. Closing goes through
 * ClosePopup, either at once or through a dismiss transition that ends in CloseByWindowManager.
 * Both close paths raise EventPopupClosed and then null it, and ClosePopup also nulls the
 * confirmation events.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class PopupManager : MonoBehaviour
{
	/// <summary>
	/// Popup types available.
	/// </summary>
	public enum PopupType
	{
		/// <summary>
		/// Values double as indices into _popupPrefabs, so the inspector array must list prefabs in
		/// this order: Small at 0, Medium at 1, up to Purchase at 6.
		/// </summary>
		Small=0,
		Medium,
		Big,
		Loading,
		BigIcon,
		Info,
		Purchase,
		/// <summary>
		/// Count sentinel: its value, 7, is the number of entries above it.
		/// </summary>
		NumberOfPopupTypes
	}

	/// <summary>
	/// The popups definition. Associates enums to prefab references
	/// </summary>
	[System.Serializable]
	public class Popups
	{
		public string _comment;
		/// <summary>
		/// Prefab handed to WindowManager.CreatePopup when a PopupInfo's PopupID selects this
		/// entry.
		/// </summary>
		public GameObject _popupWindow;

		public GameObject PopupWindow{
			get { return _popupWindow; }
		}
	}
	
	//effects
	public AudioClip _showPopupSfx;
	public AudioClip _closePopupSfx;
	
	[TextId]
	public string _ok;
	[TextId]
	public string _cancel;

	// Prefab de Popup
	public Popups[] _popupPrefabs;
	//Events
	public System.Action<PopupType> EventPopupClosed;
	/// <summary>
	/// Handlers last for one popup: EventPopupClosed gets the closed popup's PopupType and is
	/// nulled after it fires, and every ClosePopup call nulls the two confirmation events, so they
	/// must be attached again for the next popup.
	/// </summary>
	public System.Action EventPopupConfirmed, EventPopupNotConfirmed;
	
	/// <summary>
	/// Popup that ClosePopup acts on; after each close it is reset to WindowManager.Window, which
	/// may be null or a window without a PopupControl.
	/// </summary>
	GameObject _currentPopup;
	
	/// <summary>
	/// This is the popup manager's singleton instance reference. All external calls
	/// to popup add/remove/clear methods should be performed through this static
	/// call to ensure that the singleton in your scene's container is not cleared
	/// on scene changes when running on an actual mobile device.
	/// </summary>
	static PopupManager _instance = null;
	public static PopupManager Instance 
	{
		get {
			// The !_instance test uses Unity's overloaded bool, which is false for a destroyed
			// object, so a stale reference is replaced by a fresh scene lookup; the result is null
			// if no PopupManager is loaded.
			if( _instance==null || !_instance ) _instance = (PopupManager)FindObjectOfType(typeof(PopupManager));
			return _instance;
		}
	}
	
	void OnDestroy()
	{
		// clear the global static reference
		// since we're no longer pointing anywhere
		// on OnDestroy (which will happen when scenes are changed),
		// we need to release the static instance pointer so we don't leak
		// into allocated memory limbo
		_instance = null;
	}
	
	void Awake()
	{
		// Keeps an instance that is already registered, so a second manager loaded later does not
		// take over the static reference, although it is still marked persistent.
		if( _instance==null || !_instance ) _instance = (PopupManager)FindObjectOfType(typeof(PopupManager));
		// persist this game object between levels
		DontDestroyOnLoad(gameObject);
	}
	
	public void ShowPopup(PopupInfo info)
	{
		SoundManager.Instance.PlaySoundEffect(_showPopupSfx);
		// PopupID indexes _popupPrefabs directly; an ID at or past the array length throws before
		// any window is made, after the show sound has played.
		_currentPopup = WindowManager.Instance.CreatePopup(_popupPrefabs[info.PopupID].PopupWindow, info);
        if (_currentPopup == null)
            // nao cresceu nenhuma janelinha!
            return;
	}	
#region Pre-configured Layouts
	// 1 botao
	public void ShowSimplePopup(string title, string message, PopupType popupType)
	{
		PopupInfo popup = new PopupInfo();
		// SetDefault must come before PopupID is assigned, because it resets PopupID to 0 (Small);
		// it also sets IsAnimated, the OK label and ClosePopup as button one's action.
		popup.SetDefault(_ok);
		popup.PopupID = (int)popupType;
		popup.SetTexts(title,message);
		
		ShowPopup(popup);
	}
	
	// 1 botao: confirmar
	public void ShowSingleConfirmationPopup(string title, string message, PopupType popupType)
	{
		// Without SetDefault, IsAnimated keeps the struct default false, so this popup closes at
		// once with no dismiss transition.
		PopupInfo popup = new PopupInfo();
		popup.PopupID = (int)popupType;
		popup.ButtonOneLabel = _ok;
		// Named by string: the button calls the private PopupConfirmed on this manager, so
		// renaming that method breaks the button without a compile error.
		popup.ButtonOneMethodToInvoke = "PopupConfirmed";
		popup.ButtonOneScriptToInvoke = this;
		
		popup.SetTexts(title,message);
		ShowPopup(popup);
	}
	
	// 1 botao
	public void ShowSimpleIconPopup(string title, string message, PopupType popupType, GameObject icon)
	{
		PopupInfo popup = new PopupInfo();
		popup.PopupID = (int)popupType;
		popup.ButtonOneLabel = _ok;
		popup.ButtonOneMethodToInvoke = "ClosePopup";
		popup.ButtonOneScriptToInvoke = this; 
		popup.IconThumb = icon;
		popup.SetTexts(title,message);
		
		ShowPopup(popup);
	}
	
	// 2 botoes
	public void ShowConfirmationPopup(string title, string message, PopupType popupType, string buttonOneLabel, string buttonTwoLabel)
	{
		PopupInfo popup = new PopupInfo();
		// Button one's label and action are replaced right after, so SetDefault here mainly
		// contributes IsAnimated = true.
		popup.SetDefault(_ok);
		popup.PopupID = (int)popupType;
		
		popup.ButtonOneLabel = buttonOneLabel;
		popup.ButtonOneMethodToInvoke = "PopupConfirmed";
		popup.ButtonOneScriptToInvoke = this;
		
		popup.ButtonTwoLabel = buttonTwoLabel;
		popup.ButtonTwoMethodToInvoke = "PopupNotConfirmed";
		popup.ButtonTwoScriptToInvoke = this;
		
		popup.SetTexts(title,message);
		
		ShowPopup(popup);
	}
	
	// 2 Botoes
	public void ShowConfirmationIconPopup(string title, string message, PopupType popupType, string buttonOneLabel, string buttonTwoLabel, GameObject icon)
	{
		PopupInfo popup = new PopupInfo();
		popup.SetDefault(_ok);
		popup.PopupID = (int)popupType;
		
		popup.ButtonOneLabel = buttonOneLabel;
		popup.ButtonOneMethodToInvoke = "PopupConfirmed";
		popup.ButtonOneScriptToInvoke = this;
		
		popup.ButtonTwoLabel = buttonTwoLabel;
		popup.ButtonTwoMethodToInvoke = "PopupNotConfirmed";
		popup.ButtonTwoScriptToInvoke = this;
		
		popup.IconThumb = icon;

		popup.SetTexts(title,message);
		
		ShowPopup(popup);
	}
	
	// Chamados pelos popups de confirmacao
	void PopupConfirmed()
	{
		// Copied before closing because ClosePopup nulls EventPopupConfirmed; the copy still runs
		// after the popup is gone.
		System.Action confirmed = EventPopupConfirmed;
		CloseAtOnce();
		if(confirmed != null)
			confirmed();
	}
	
	void PopupNotConfirmed()
	{
		System.Action notConfirmed = EventPopupNotConfirmed;
		CloseAtOnce();
		if(notConfirmed != null)
			notConfirmed();
	}
	
	// off the window stack now, so that a popup the handler opens is not the one closed
	void CloseAtOnce()
	{
		// Falls back to WindowManager.Window when no popup is tracked; turning off the transition
		// flag forces ClosePopup down its immediate CloseWindow branch.
		GameObject popup = _currentPopup != null ? _currentPopup : WindowManager.Instance.Window;
		if(popup != null)
			popup.GetComponent<PopupControl>().HasTransitionAnimation = false;
		ClosePopup();
	}
	
	// 1 botao
	public void ShowSingleButtonPopup(string title, string message, PopupType popupType, string buttonOneLabel, string buttonOneMethodToInvoke, MonoBehaviour buttonOneScriptToInvoke)
	{
		PopupInfo popup = new PopupInfo();
		popup.PopupID = (int)popupType;
		// Only this layout and those that call SetDefault animate the close; the other
		// custom-button layouts leave IsAnimated false.
		popup.IsAnimated = true;
		popup.ButtonOneLabel = buttonOneLabel;
		popup.ButtonOneMethodToInvoke = buttonOneMethodToInvoke;
		popup.ButtonOneScriptToInvoke = buttonOneScriptToInvoke;
		
		popup.SetTexts(title,message);

		ShowPopup(popup);
	}

	// 1 botao
	public void ShowSingleButtonIconPopup(string title, string message, PopupType popupType, string buttonOneLabel, string buttonOneMethodToInvoke, MonoBehaviour buttonOneScriptToInvoke, GameObject icon)
	{
		PopupInfo popup = new PopupInfo();
		popup.PopupID = (int)popupType;
		popup.ButtonOneLabel = buttonOneLabel;
		popup.ButtonOneMethodToInvoke = buttonOneMethodToInvoke;
		popup.ButtonOneScriptToInvoke = buttonOneScriptToInvoke; 
		
		popup.IconThumb = icon;
		popup.SetTexts(title,message);
		
		ShowPopup(popup);
	}


	// 2 botoes
	public void ShowTwoButtonPopup(string title, string message, PopupType popupType, string buttonOneLabel, string buttonOneMethodToInvoke, MonoBehaviour buttonOneScriptToInvoke, string buttonTwoLabel)
	{
		
		PopupInfo popup = new PopupInfo();
		popup.PopupID = (int)popupType;
		popup.ButtonOneLabel = buttonOneLabel;
		popup.ButtonOneMethodToInvoke = buttonOneMethodToInvoke;
		popup.ButtonOneScriptToInvoke = buttonOneScriptToInvoke; 
		
		popup.ButtonTwoLabel = buttonTwoLabel;
		// Button two just dismisses; only button one reaches the caller's script.
		popup.ButtonTwoMethodToInvoke = "ClosePopup";
		popup.ButtonTwoScriptToInvoke = this;
		
		popup.SetTexts(title,message);
		
		ShowPopup(popup);
	}

	// 2 Botoes
	public void ShowTwoButtonIconPopup(string title, string message, PopupType popupType, string buttonOneLabel, string buttonOneMethodToInvoke, MonoBehaviour buttonOneScriptToInvoke, string buttonTwoLabel, GameObject icon)
	{
		
		PopupInfo popup = new PopupInfo();
		popup.PopupID = (int)popupType;
		popup.ButtonOneLabel = buttonOneLabel;
		popup.ButtonOneMethodToInvoke = buttonOneMethodToInvoke;
		popup.ButtonOneScriptToInvoke = buttonOneScriptToInvoke;
		
		popup.ButtonTwoLabel = buttonTwoLabel;
		popup.ButtonTwoMethodToInvoke = "ClosePopup";
		popup.ButtonTwoScriptToInvoke = this;

		popup.IconThumb = icon;

		popup.SetTexts(title,message);
		
		ShowPopup(popup);
	}

	// 2 Botoes
	public void ShowTwoButtonIconPopup(string title, string message, PopupType popupType, string buttonOneLabel, string buttonOneMethodToInvoke, MonoBehaviour buttonOneScriptToInvoke, string buttonTwoLabel, string buttonTwoMethodToInvoke, MonoBehaviour buttonTwoScriptToInvoke, GameObject icon)
	{
		// Both actions come from the caller, so neither button closes the popup unless the given
		// method does so.
		PopupInfo popup = new PopupInfo();
		popup.PopupID = (int)popupType;
		popup.ButtonOneLabel = buttonOneLabel;
		popup.ButtonOneMethodToInvoke = buttonOneMethodToInvoke;
		popup.ButtonOneScriptToInvoke = buttonOneScriptToInvoke;
		
		popup.ButtonTwoLabel = buttonTwoLabel;
		popup.ButtonTwoMethodToInvoke = buttonTwoMethodToInvoke;
		popup.ButtonTwoScriptToInvoke = buttonTwoScriptToInvoke;

		popup.IconThumb = icon;

		popup.SetTexts(title,message);
		
		ShowPopup(popup);
	}

#endregion
	
#region Loading
	public void ShowLoadingPopup()
	{
		// Uses the CreatePopup overload without a PopupInfo and plays no show sound.
		_currentPopup = WindowManager.Instance.CreatePopup(_popupPrefabs[(int)PopupType.Loading].PopupWindow);
	}
#endregion		

#region Info
	public void ShowInfoPopup(string infoText, float time)
	{
		PopupInfo popup = new PopupInfo();
		popup.PopupID = (int)PopupType.Info;
		// The title label is set to an empty string rather than kept from the prefab, since
		// SetInfo skips only null texts.
		popup.SetTexts(string.Empty,infoText);
		ShowPopup(popup);
		StartCoroutine(CloseInSec(time));
	}
	
	IEnumerator CloseInSec(float time)
	{
		// Captured now because _currentPopup may change while waiting.
		GameObject popup = _currentPopup;
		yield return new WaitForSeconds(time);
		// After the delay, waits frame by frame while WindowManager.Window is some other window;
		// if this popup is destroyed meanwhile, Unity's null check ends the wait. Example: time 2,
		// with a second popup opened at 1 s and closed at 5 s, closes the info popup at 5 s.
		while (popup != null && popup != WindowManager.Instance.Window)
			yield return null;
		if (popup != null)
		{
			// Points ClosePopup at this popup, which at this point is WindowManager.Window.
			_currentPopup = popup;
			ClosePopup();	
		}
	}
#endregion

	// Recebe um callback do window manager
	public void ClosePopup()
	{
		// With nothing tracked, the window manager's current Window is closed instead; with no
		// window at all the call does nothing.
		if (_currentPopup == null){
            if(WindowManager.Instance.Window != null)
                _currentPopup = WindowManager.Instance.Window;
            else
            return;
        }
		
		PopupControl popupController = (PopupControl)_currentPopup.GetComponent(typeof(PopupControl));
		// the window on top is no popup: the popup was closed already (a confirmation closes before its handler runs)
		if (popupController == null)
			return;
		// The animated path only starts the dismiss transition; the window close and
		// EventPopupClosed come later in CloseByWindowManager, which PlayTransition hooks to the
		// first animated panel.
		if (	popupController.HasTransitionAnimation &&
				popupController.AnimatedPanels.GetLength(0) > 0)
		{
			popupController.PlayTransition(UIPanelManager.SHOW_MODE.DismissForward);
		}
		else
		{
			// Immediate path: closes the window, raises EventPopupClosed with this popup's type,
			// then nulls the handler.
			WindowManager.Instance.CloseWindow();
			
			if(EventPopupClosed != null)
				EventPopupClosed((PopupType)popupController.PopupID);
			EventPopupClosed = null;
		}
		SoundManager.Instance.PlaySoundEffect(_closePopupSfx);
		_currentPopup = WindowManager.Instance.Window;
		
		// Clear events
		EventPopupConfirmed = null;
		EventPopupNotConfirmed = null;
		// Runs even on the animated path, so the buttons lose their targets while the dismiss
		// transition is still playing.
		popupController.ClearMemory();
	}
	
	/// <summary>
	/// Transition-end delegate added by PopupControl.PlayTransition; its parameters are unused. The
	/// handler is copied and nulled before it runs, so a handler that shows a new popup and
	/// subscribes again keeps its new subscription.
	/// </summary>
	public void CloseByWindowManager(UIPanelBase panel, EZTransition transition)
	{
		WindowManager.Instance.CloseWindow();
		
		System.Action<PopupType> closed = EventPopupClosed;
		EventPopupClosed = null;
		if(closed != null && _currentPopup != null)
		{
			PopupControl popupController = (PopupControl)_currentPopup.GetComponent(typeof(PopupControl));
			closed((PopupType)popupController.PopupID);
		}
		
		// Tracks whatever WindowManager reports as Window after the close.
		_currentPopup = WindowManager.Instance.Window;
	}
	
	/// <summary>
	/// Back-key close: returns false only when no popup is tracked. If button two has a target, its
	/// method runs through MonoBehaviour.Invoke with no delay, e.g. PopupNotConfirmed for a
	/// confirmation popup or ClosePopup for the two-button layouts; otherwise the popup object gets
	/// a BackKey message.
	/// </summary>
	public bool TryCloseCurrent()
	{
		if (_currentPopup == null)
			return false;
		
		PopupControl popupController = (PopupControl)_currentPopup.GetComponent(typeof(PopupControl));
		if (popupController != null && popupController._buttonTwo != null && popupController._buttonTwo.scriptWithMethodToInvoke != null)
		{
			popupController._buttonTwo.scriptWithMethodToInvoke.Invoke(popupController._buttonTwo.methodToInvoke, 0);
		}
		else
		{
			_currentPopup.SendMessage("BackKey");
		}
		
		return true;
	}
}
