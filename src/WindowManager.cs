/*
 * Keeps a stack of UI windows and popups, giving each its own depth along z and treating the last
 * one as the current window. CreateWindow dismisses everything and starts a fresh stack.
 * CreatePopup pushes onto the stack, or queues the popup when the z range runs out, and
 * CloseWindow pops the top. ReorderWindows assigns the depths, rewrites panel transitions to match
 * and moves a box collider to the top window's depth. Dismissed panels are destroyed by a
 * transition callback, which then creates the oldest queued popup.
 */
using UnityEngine;
using System.Collections.Generic;

public class WindowManager : UIPanelManager
{
	private BoxCollider _collider;
	
	/// <summary>
	/// Window stack in creation order; the last entry is the current window, mirrored by _window
	/// and _windowPanel.
	/// </summary>
	private List<WindowData> _listWindows;
    /// <summary>
    /// Prefabs waiting for free depth, kept index-aligned with _listPopupInfo; entries are added
    /// and removed from both lists together.
    /// </summary>
    private List<GameObject> _queueWindows;
    private List<PopupInfo> _listPopupInfo;
	
	/// <summary>
	/// Static, so every WindowManager shares one current window; Window exposes it through an
	/// instance property.
	/// </summary>
	static private GameObject _window;
	static private UIPanel _windowPanel;
	public GameObject Window { get { return _window; } }
	static public UIPanel WindowPanel { get { return _windowPanel; } }
	
	[System.Serializable()]
	public struct WindowData
	{
		public GameObject WindowObject;
		public string Name;
		public UIPanel Panel;
		public float Z;
	}
	
	static private WindowManager _instance;
	static public WindowManager Instance
	{ 
		get 
		{
			// Checking both null and the bool covers a missing reference and a destroyed Unity
			// object; in either case the instance is looked up again.
			if ((_instance == null) || !_instance)
			{
				// Assign to _instance the only WindowManagerin the scene
				_instance =  FindObjectOfType(typeof(WindowManager)) as WindowManager; 
			}
						
			return _instance;
		}
	}

	/// <summary>
	/// Windows start at _minRange (4.0) and step down by _offsetZ (0.5). A popup is refused or
	/// queued once the next depth would fall below _maxRange (0.1). _currentZ holds the top
	/// window's depth.
	/// </summary>
	private float _maxRange = 0.1f;
    private float _minRange = 4.0f;
	private float _offsetZ = 0.5f;
    private float _currentZ = 4.0f;
	
	// Use this for initialization
	void Awake()
	{
		if ((_instance == null) || !_instance)
		{
			// Assign to _instance the only WindowManagerin the scene
			_instance =  FindObjectOfType(typeof(WindowManager)) as WindowManager;
		}
		
		// Keeps the manager alive across scene loads, so its stack and the static current window
		// outlive the scene.
		DontDestroyOnLoad(gameObject);
	}
	
	void Start()
	{
		_currentZ = _minRange;

        // The lists are created here rather than in Awake, so any window call made before this
        // object's Start would find them null.
        _listWindows = new List<WindowData>();
        _queueWindows = new List<GameObject>();
        _listPopupInfo = new List<PopupInfo>();
	}
	
	// Update is called once per frame
	void Update () 
	{
	}

    /// <summary>
    /// Rewrites the z of translate animation endpoints in every transition of the panel, so its
    /// transitions use the depth that ReorderWindows gave the window.
    /// </summary>
    void SetTransitionZOrder(UIPanel panel, float posZ)
    {
        EZTransitionList transitionList = panel.Transitions;

        foreach(EZTransition t in transitionList.list)
        {
            // animParams and animationTypes are read at the same index, so their lengths are
            // expected to match.
            for (int i = 0; i < t.animParams.GetLength(0); i++)
            {
                if ((t.animationTypes[i] == EZAnimation.ANIM_TYPE.Translate) || (t.animationTypes[i] == EZAnimation.ANIM_TYPE.TranslateScreen))
                {
                    // For any mode other than FromTo, both vec and vec2 get the window's depth;
                    // for FromTo, only vec changes, and its z is set to 0.
                    if (t.animParams[i].mode != EZAnimation.ANIM_MODE.FromTo)
                    {
                        t.animParams[i].vec = new Vector3(t.animParams[i].vec.x, t.animParams[i].vec.y, posZ);
                        t.animParams[i].vec2 = new Vector3(t.animParams[i].vec2.x, t.animParams[i].vec2.y, posZ);
                    }
                    else
                    {
                        t.animParams[i].vec = new Vector3(t.animParams[i].vec.x, t.animParams[i].vec.y, 0.0f);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Walks the stack from bottom to top, each window 0.5 lower than the one beneath: three
    /// windows end at 4.0, 3.5 and 3.0, leaving _currentZ at 3.0. Each WindowData is copied out,
    /// changed and written back because it is a struct held in a list. On an empty list _currentZ
    /// keeps its old value.
    /// </summary>
    protected void ReorderWindows()
    {
        float current = _minRange;

        for (int i = 0; i < _listWindows.Count; i++)
        {
            Vector3 newPosition = _listWindows[i].WindowObject.transform.position;
            newPosition.z = current;
            _listWindows[i].WindowObject.transform.position = newPosition;

            WindowData data = _listWindows[i];
            data.Z = current;
            _listWindows[i] = data;

            if (_listWindows[i].Panel != null)
            {
                SetTransitionZOrder(_listWindows[i].Panel, _listWindows[i].Z);
            }
            _currentZ = current;

            current = current - _offsetZ;
        }
        UpdateColliderPosition();
    }

    protected void UpdateColliderPosition()
    {
        // Created lazily on first use as a 2 x 2 x 0.01 box on the manager's own object.
        if(_collider == null)
        {
            gameObject.AddComponent<BoxCollider>();
            _collider = gameObject.GetComponent<BoxCollider>();
            _collider.size = new Vector3(2.0f, 2.0f, 0.01f);
            _collider.enabled = true;
        }

        _collider.enabled = true;

        // The center is placed 0.005 above the top window's z, between it and the next window down
        // (0.5 further); with the top window at 3.0 the center is at 3.005.
        _collider.center = new Vector3(0.0f, 0.0f, _currentZ + 0.005f);
    }

    public void DisableCollider()
    {
        // Looks the collider up if it was never cached, and does nothing if the object has none.
        if(_collider == null)
        {
            _collider = gameObject.GetComponent<BoxCollider>();
        }

        if (_collider != null)
        {
            _collider.enabled = false;
        }
    }
	
	/// <summary>
	/// Pops the top window. It is dismissed through its panel's transition, or destroyed at once
	/// when it has no panel, and the entry beneath becomes current with its depth and collider
	/// restored. Nothing changes while the panel is still transitioning.
	/// </summary>
	public void CloseWindow()
	{
		if (_window == null)
		{
			return;
		}
		
		if (_windowPanel)
		{
	        if (_windowPanel.IsTransitioning)
			{
				// Bail if we're in the middle of a transition.
				return;
            }

            // The temporary delegate destroys the object after the dismiss transition and may then
            // create a queued popup; the stack is trimmed below before that happens, so the popup
            // finds the freed depth.
            _windowPanel.AddTempTransitionDelegate(DestroyWindowOnDismissDelegate);
            _windowPanel.StartTransition(SHOW_MODE.DismissForward); 
		}
		else
		{
			DestroyObject(_window);
		}

        if (_listWindows.Count > 0)
        {
            _listWindows.RemoveAt(_listWindows.Count - 1);
        }

        if (_listWindows.Count > 0)
        {
            _window = _listWindows[_listWindows.Count - 1].WindowObject;
            _windowPanel = _listWindows[_listWindows.Count - 1].Panel;
            _currentZ = _listWindows[_listWindows.Count - 1].Z;

            UpdateColliderPosition();
        }
        else
        {
            _window = null;
            _windowPanel = null;
            DisableCollider();
        }
	}

    /// <summary>
    /// One-argument overload; it unregisters itself as a dismiss delegate before destroying the
    /// panel's object.
    /// </summary>
    public void DestroyWindowOnDismissDelegate(UIPanelBase panel)
    {
        panel.RemoveDismissDelegate(DestroyWindowOnDismissDelegate);
        DestroyObject(panel.gameObject);

        // If depth is still short, CreatePopup appends the head to the queue's tail before
        // RemoveAt(0) drops it, so the popup moves to the back. If a window with its title is
        // open, CreatePopup returns null and the entry is dropped.
        if (_queueWindows.Count > 0)
        {
            CreatePopup(_queueWindows[0], _listPopupInfo[0]);
            _queueWindows.RemoveAt(0);
            _listPopupInfo.RemoveAt(0);
        }
    }

    /// <summary>
    /// Performs the same destroy-and-dequeue as the overload above, for a delegate that also passes
    /// the EZTransition; this one unregisters nothing.
    /// </summary>
    public void DestroyWindowOnDismissDelegate(UIPanelBase panel, EZTransition transition)
    {
        DestroyObject(panel.gameObject);

        if (_queueWindows.Count > 0)
        {
            CreatePopup(_queueWindows[0], _listPopupInfo[0]);
            _queueWindows.RemoveAt(0);
            _listPopupInfo.RemoveAt(0);
        }
    }

    /// <summary>
    /// Dismisses every window from the top down and resets the stack, the queue and the current
    /// window; _currentZ keeps its value until the next ReorderWindows.
    /// </summary>
    public void CloseAllWindows()
    {
        // The queue is emptied first, so the dismiss callbacks started below have nothing to
        // dequeue.
        _queueWindows.Clear();

        for (int i = _listWindows.Count - 1; i >= 0; i--)
        {
            if (_listWindows[i].Panel != null)
            {
                _listWindows[i].Panel.AddTempTransitionDelegate(DestroyWindowOnDismissDelegate);
                _listWindows[i].Panel.StartTransition(SHOW_MODE.DismissForward);
            }
            else
            {
                DestroyObject(_listWindows[i].WindowObject);
            }
        }
        DisableCollider();
        _listWindows.Clear();
        _listPopupInfo.Clear();

        _window = null;
        _windowPanel = null;
    }
	
	/// <summary>
	/// Replaces the whole stack with one window at depth 4.0. The new object is instantiated before
	/// CloseAllWindows but added only afterwards, so it is not dismissed with the rest. Its Name is
	/// the instance's own name.
	/// </summary>
	public GameObject CreateWindow(GameObject windowPrefab)
	{
        WindowData newWindow;
		newWindow = new WindowData();
		
        newWindow.WindowObject = Instantiate(windowPrefab) as GameObject;
        newWindow.Name = newWindow.WindowObject.name;
        newWindow.Panel = newWindow.WindowObject.GetComponent<UIPanel>();

        CloseAllWindows();

        _listWindows.Add(newWindow);
        ReorderWindows();

		if (newWindow.Panel != null)
        {
            newWindow.Panel.StartTransition(SHOW_MODE.BringInForward);
        }
		
		_window = newWindow.WindowObject;
		_windowPanel = newWindow.Panel;
		
        // PopupControl is optional here, unlike in the info overload of CreatePopup.
        PopupControl popupTmp = _window.GetComponent<PopupControl>();

        if (popupTmp != null && popupTmp.HasTransitionAnimation)
        {
            popupTmp.PlayTransition(SHOW_MODE.BringInForward);
        }

		return newWindow.WindowObject;
	}

    /// <summary>
    /// Pushes a popup named by info.Title. Returns null if a window with that Name is open, and
    /// queues the popup (also returning null) when the next depth would drop below 0.1. From 4.0,
    /// eight windows fill 4.0 down to 0.5, and then 0.5 - 0.5 = 0.0 &lt; 0.1.
    /// </summary>
    public GameObject CreatePopup(GameObject windowPrefab, PopupInfo info)
    {
        if(!IsShowing(info.Title))
        {
            return null;
        }

        if (_currentZ - _offsetZ < _maxRange)
        {
            QueuePopup(windowPrefab, info);
            return null;
        }

        WindowData newWindow;
        newWindow = new WindowData();

        newWindow.WindowObject = Instantiate(windowPrefab) as GameObject;
        newWindow.Name = info.Title;
        newWindow.Panel = newWindow.WindowObject.GetComponent<UIPanel>();

        _listWindows.Add(newWindow);
        ReorderWindows();

        if (newWindow.Panel != null)
        {
            newWindow.Panel.BringIn();
        }

        _window = newWindow.WindowObject;
        _windowPanel = newWindow.Panel;
        // The prefab must carry a PopupControl, because the lookup's result is used without a null
        // check.
        PopupControl popupTmp = _window.GetComponent<PopupControl>();
        popupTmp.SetInfo(info);
        popupTmp.PlayTransition(SHOW_MODE.BringInForward);

        return newWindow.WindowObject;
    }

    /// <summary>
    /// Same push as the info overload, keyed by the prefab's name; when depth runs out it returns
    /// null without queueing.
    /// </summary>
    public GameObject CreatePopup(GameObject windowPrefab)
    {
         if(!IsShowing(windowPrefab.name))
        {
            return null;
        }

        if (_currentZ - _offsetZ < _maxRange)
        {
            return null;
        }

        WindowData newWindow;
        newWindow = new WindowData();

        newWindow.WindowObject = Instantiate(windowPrefab) as GameObject;
        newWindow.Name = windowPrefab.name;
        newWindow.Panel = newWindow.WindowObject.GetComponent<UIPanel>();

        _listWindows.Add(newWindow);
        ReorderWindows();

        if (newWindow.Panel != null)
        {
            newWindow.Panel.BringIn();
        }

        _window = newWindow.WindowObject;
        _windowPanel = newWindow.Panel;

        return newWindow.WindowObject;
    }

    public void QueuePopup(GameObject popup, PopupInfo info)
    {
        _queueWindows.Add(popup);
        _listPopupInfo.Add(info);
    }

    
    /// <summary>
    /// Returns false when an open window already has this name and true otherwise; the create
    /// methods use it to refuse duplicates.
    /// </summary>
    bool IsShowing(string popupName)
    {
        foreach(WindowData win in _listWindows)
        {
            if(win.Name.Equals(popupName))
            {
                return false;
            }
        }
        return true;
    }
}
