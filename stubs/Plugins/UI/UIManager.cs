// Stand-in for the sprite-based UI toolkit (EZ GUI style): UIManager, which turns the finger into control events.
// Each frame it reads UnityEngine.Input (touch 0, else the mouse) and raycasts at the finger through the enabled cameras, highest depth first;
// the nearest collider hit belongs to a control when its object has an IUIObject. The finger going down on a control gives it PRESS; lifting
// it on the same control gives TAP (and calls scriptWithMethodToInvoke.methodToInvoke), lifting it elsewhere gives RELEASE. A hidden,
// disabled or inactive control, or one in a dismissed panel, gets nothing; a nearer collider without a control swallows the touch.
// Host side: DescribeScreen() tells what the screen shows, FindScreenPoint() where on the screen a finger touches an object.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class UIManager : MonoBehaviour
{
	// the manager that handles input (the first one alive)
	private static UIManager _instance;

	// the control the finger went down on, and whether the finger is down (touch or mouse)
	[NonSerialized]
	private Component _pressed;

	[NonSerialized]
	private bool _fingerDown;

	[NonSerialized]
	private Vector2 _fingerPos;

	[NonSerialized]
	private bool _mouseDown;

	[NonSerialized]
	private bool _ignoreMouse;

	// The camera the UI is drawn with: the one on the manager's object, else the enabled camera of highest depth.
	public static Camera mainCamera
	{
		get
		{
			UIManager manager = Instance;
			if (manager != null)
			{
				Camera own = manager.GetComponent<Camera>();
				if (own != null)
				{
					return own;
				}
			}
			Camera[] cameras = Camera.allCameras;
			return cameras.Length > 0 ? cameras[cameras.Length - 1] : Camera.main;
		}
	}

	private static UIManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = (UIManager)FindObjectOfType(typeof(UIManager));
			}
			return _instance;
		}
	}

	private void Awake()
	{
		if (_instance == null)
		{
			_instance = this;
		}
	}

	private void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}

	private void Update()
	{
		UIPanelBase.TickAll();
		if (Instance == this)
		{
			PollInput();
		}
	}

	// Input

	private void PollInput()
	{
		if (Input.touchCount > 0)
		{
			Touch touch = Input.GetTouch(0);
			_ignoreMouse = true;
			_mouseDown = false;
			switch (touch.phase)
			{
				case TouchPhase.Began:
					FingerDown(touch.position);
					break;
				case TouchPhase.Ended:
					FingerUp(touch.position, false);
					break;
				case TouchPhase.Canceled:
					FingerUp(touch.position, true);
					break;
				default:
					_fingerPos = touch.position;
					break;
			}
			return;
		}
		bool down = Input.GetMouseButton(0);
		Vector3 mouse = Input.mousePosition;
		Vector2 pos = new Vector2(mouse.x, mouse.y);
		if (_ignoreMouse)
		{
			// the mouse mirrors the finger that was just handled as a touch
			if (!down)
			{
				_ignoreMouse = false;
			}
			if (_fingerDown)
			{
				FingerUp(_fingerPos, true);
			}
			return;
		}
		if (down && !_mouseDown)
		{
			FingerDown(pos);
		}
		else if (!down && _mouseDown)
		{
			FingerUp(pos, false);
		}
		else if (down)
		{
			_fingerPos = pos;
		}
		_mouseDown = down;
	}

	private void FingerDown(Vector2 pos)
	{
		_fingerDown = true;
		_fingerPos = pos;
		_pressed = null;
		RaycastHit hit;
		Component control = ControlAt(pos, out hit);
		UIBistateInteractivePanel.FingerDownOn(hit.collider != null ? hit.collider.gameObject : null);
		if (control != null && TakesInput(control))
		{
			_pressed = control;
			Send(control, POINTER_INFO.INPUT_EVENT.PRESS, hit);
		}
	}

	private void FingerUp(Vector2 pos, bool canceled)
	{
		_fingerDown = false;
		_fingerPos = pos;
		Component pressed = _pressed;
		_pressed = null;
		if (pressed == null)
		{
			return;
		}
		RaycastHit hit;
		Component control = ControlAt(pos, out hit);
		if (!TakesInput(pressed))
		{
			return;
		}
		bool tap = !canceled && control == pressed;
		Send(pressed, tap ? POINTER_INFO.INPUT_EVENT.TAP : POINTER_INFO.INPUT_EVENT.RELEASE, hit);
	}

	private static void Send(Component control, POINTER_INFO.INPUT_EVENT evt, RaycastHit hit)
	{
		AutoSpriteControlBase sprite = control as AutoSpriteControlBase;
		if (sprite != null)
		{
			sprite.ReceiveInput(evt, hit);
			return;
		}
		ControlBase plain = control as ControlBase;
		if (plain != null)
		{
			plain.ReceiveInput(evt, hit);
		}
	}

	// Gives an event to a control's delegates, then on a tap calls the method by name.
	internal static void Deliver(Component control, EZInputDelegate delegates, POINTER_INFO.INPUT_EVENT evt, RaycastHit hit, MonoBehaviour script, string method)
	{
		POINTER_INFO ptr = new POINTER_INFO();
		ptr.evt = evt;
		ptr.targetObj = (IUIObject)control;
		ptr.hitInfo = hit;
		if (delegates != null)
		{
			foreach (Delegate d in delegates.GetInvocationList())
			{
				try
				{
					((EZInputDelegate)d)(ref ptr);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}
		if (evt == POINTER_INFO.INPUT_EVENT.TAP && script != null && !string.IsNullOrEmpty(method))
		{
			script.Invoke(method, 0f);
		}
	}

	// The nearest collider under the screen point, through the cameras from the highest depth; its control, or null (nothing hit, or a blocker).
	private static Component ControlAt(Vector2 pos, out RaycastHit hit)
	{
		if (!Raycast(pos, out hit))
		{
			return null;
		}
		Component control = hit.collider.gameObject.GetComponent(typeof(IUIObject));
		return control is AutoSpriteControlBase || control is ControlBase ? control : null;
	}

	private static bool Raycast(Vector2 pos, out RaycastHit hit)
	{
		foreach (Camera camera in Cameras())
		{
			Ray ray = camera.ScreenPointToRay(new Vector3(pos.x, pos.y, 0f));
			if (Physics.Raycast(ray, out hit, Mathf.Infinity, camera.cullingMask & Physics.DefaultRaycastLayers))
			{
				return true;
			}
		}
		hit = new RaycastHit();
		return false;
	}

	// Enabled cameras, highest depth first (the UI camera too if it is not among them).
	private static List<Camera> Cameras()
	{
		List<Camera> list = new List<Camera>(Camera.allCameras);
		list.Reverse();
		Camera ui = mainCamera;
		if (ui != null && ui.enabled && ui.gameObject.activeInHierarchy && !list.Contains(ui))
		{
			list.Add(ui);
		}
		return list;
	}

	// Whether a control takes a touch now: alive, active, enabled, not hidden, and in no dismissed panel.
	private static bool TakesInput(Component control)
	{
		if (control == null || !IsShown(control.gameObject))
		{
			return false;
		}
		AutoSpriteControlBase sprite = control as AutoSpriteControlBase;
		if (sprite != null)
		{
			return sprite.TakesInput();
		}
		ControlBase plain = control as ControlBase;
		return plain != null && plain.controlIsEnabled;
	}

	// Active, not scaled to nothing, and in no dismissed panel.
	private static bool IsShown(GameObject go)
	{
		if (go == null || !go.activeInHierarchy)
		{
			return false;
		}
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			if (t.localScale.x == 0f || t.localScale.y == 0f)
			{
				return false;
			}
			foreach (UIPanelBase panel in t.GetComponents<UIPanelBase>())
			{
				if (!panel.IsShown)
				{
					return false;
				}
			}
		}
		return true;
	}

	// Host side

	// Where a finger touches the object on the screen: the centre of its collider (or its position) through the camera that sees its layer,
	// preferring one whose ray reaches it first. False if no camera sees it.
	public static bool FindScreenPoint(GameObject target, out Vector2 screenPoint)
	{
		screenPoint = Vector2.zero;
		if (target == null)
		{
			return false;
		}
		Collider collider = target.GetComponent<Collider>();
		Vector3 centre = collider != null ? collider.bounds.center : target.transform.position;
		bool found = false;
		foreach (Camera camera in Cameras())
		{
			if ((camera.cullingMask & (1 << target.layer)) == 0)
			{
				continue;
			}
			Vector3 p = camera.WorldToScreenPoint(centre);
			if (p.z <= 0f)
			{
				continue;
			}
			Vector2 point = new Vector2(p.x, p.y);
			if (!found)
			{
				screenPoint = point;
				found = true;
			}
			RaycastHit hit;
			if (collider != null && Raycast(point, out hit) && hit.collider == collider)
			{
				screenPoint = point;
				return true;
			}
		}
		return found;
	}

	// What the screen shows: the scene, the shown panels, the visible labels with their text and the enabled buttons, each by its path.
	public static string DescribeScreen()
	{
		StringBuilder sb = new StringBuilder();
		sb.Append("scene: ").Append(Application.loadedLevelName).Append('\n');
		sb.Append("panels:\n");
		foreach (UIPanelBase panel in Find<UIPanelBase>())
		{
			if (IsShown(panel.gameObject))
			{
				sb.Append("  ").Append(PathOf(panel.transform)).Append(panel.IsTransitioning ? " (moving)" : "").Append('\n');
			}
		}
		sb.Append("labels:\n");
		foreach (SpriteText label in Find<SpriteText>())
		{
			Renderer r = label.GetComponent<Renderer>();
			if (!label.IsHidden() && (r == null || r.enabled) && IsShown(label.gameObject))
			{
				sb.Append("  ").Append(PathOf(label.transform)).Append(": \"").Append(OneLine(label.PlainText)).Append("\"\n");
			}
		}
		sb.Append("buttons:\n");
		foreach (Component control in Find<Component>())
		{
			if (!(control is AutoSpriteControlBase || control is ControlBase) || control is UIProgressBar)
			{
				continue;
			}
			Collider collider = control.GetComponent<Collider>();
			if (collider != null && collider.enabled && TakesInput(control))
			{
				sb.Append("  ").Append(PathOf(control.transform)).Append('\n');
			}
		}
		return sb.ToString();
	}

	private static List<T> Find<T>() where T : Component
	{
		List<T> list = new List<T>();
		foreach (UnityEngine.Object o in FindObjectsOfType(typeof(T)))
		{
			list.Add((T)o);
		}
		return list;
	}

	// root/child/child
	private static string PathOf(Transform t)
	{
		string path = t.name;
		for (Transform p = t.parent; p != null; p = p.parent)
		{
			path = p.name + "/" + path;
		}
		return path;
	}

	private static string OneLine(string text)
	{
		return (text ?? "").Replace("\\", "\\\\").Replace("\r", "").Replace("\n", "\\n").Replace("\"", "\\\"");
	}
}
