// Stand-in for the sprite-based UI toolkit (EZ GUI style): UIPanelBase, a group of controls that is brought in and dismissed through timed transitions.
// A dismissed panel stays active (as a real one only moves off the screen), but the UIManager sends no touch to what it holds and the screen description leaves it out.
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class UIPanelBase : MonoBehaviour, IUIContainer
{
	public delegate void TransitionCompleteDelegate(UIPanelBase panel, EZTransition transition);

	public delegate void DismissDelegate(UIPanelBase panel);

	// panels in the middle of a transition (advanced by their Update and by the UIManager's, even while inactive)
	private static readonly List<UIPanelBase> _running = new List<UIPanelBase>();

	[SerializeField]
	private EZTransitionList _transitions = new EZTransitionList();

	[NonSerialized]
	private bool _shown = true;

	[NonSerialized]
	private bool _transitioning;

	[NonSerialized]
	private UIPanelManager.SHOW_MODE _mode;

	[NonSerialized]
	private EZTransition _transition;

	[NonSerialized]
	private float _elapsed;

	[NonSerialized]
	private float _duration;

	[NonSerialized]
	private int _lastTickFrame = -1;

	[NonSerialized]
	private List<TransitionCompleteDelegate> _tempTransitionDelegates = new List<TransitionCompleteDelegate>();

	[NonSerialized]
	private List<DismissDelegate> _dismissDelegates = new List<DismissDelegate>();

	public virtual EZTransitionList Transitions
	{
		get { return _transitions; }
	}

	public bool IsTransitioning
	{
		get { return _transitioning; }
	}

	// Whether the panel is brought in (true from the start of a bring-in until the end of a dismiss).
	internal bool IsShown
	{
		get { return _shown; }
	}

	public virtual void BringIn()
	{
		StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
	}

	public virtual void Dismiss()
	{
		StartTransition(UIPanelManager.SHOW_MODE.DismissForward);
	}

	// Plays the transition of the mode (a new one replaces one in progress); a bring-in shows the panel at once (at full size), a dismiss hides it at the end.
	public virtual void StartTransition(UIPanelManager.SHOW_MODE mode)
	{
		if (mode == UIPanelManager.SHOW_MODE.BringInForward)
		{
			if (!gameObject.activeSelf)
			{
				gameObject.SetActive(true);
			}
			if (transform.localScale == Vector3.zero)
			{
				transform.localScale = Vector3.one;
			}
			_shown = true;
		}
		_mode = mode;
		_transition = null;
		int index = (int)mode;
		if (_transitions != null && _transitions.list != null && index < _transitions.list.Length)
		{
			_transition = _transitions.list[index];
		}
		_duration = _transition != null ? _transition.GetDuration() : EZTransition.DefaultDuration;
		_elapsed = 0f;
		_transitioning = true;
		_lastTickFrame = Time.frameCount;
		if (!_running.Contains(this))
		{
			_running.Add(this);
		}
	}

	// Called with the delegates' panel and transition when the next transition ends, then forgotten.
	public void AddTempTransitionDelegate(TransitionCompleteDelegate del)
	{
		_tempTransitionDelegates.Add(del);
	}

	// Called with the panel each time a dismiss ends (once however often it is added).
	public void AddDismissDelegate(DismissDelegate del)
	{
		if (!_dismissDelegates.Contains(del))
		{
			_dismissDelegates.Add(del);
		}
	}

	public void RemoveDismissDelegate(DismissDelegate del)
	{
		_dismissDelegates.Remove(del);
	}

	private void Update()
	{
		Tick();
	}

	// Advances every running transition once this frame (the UIManager calls it).
	internal static void TickAll()
	{
		foreach (UIPanelBase panel in _running.ToArray())
		{
			if (panel == null)
			{
				_running.Remove(panel);
			}
			else
			{
				panel.Tick();
			}
		}
	}

	// Real time, so that panels move while the game is paused (time scale 0).
	private void Tick()
	{
		if (!_transitioning || _lastTickFrame == Time.frameCount)
		{
			return;
		}
		_lastTickFrame = Time.frameCount;
		_elapsed += Time.unscaledDeltaTime;
		Move();
		if (_elapsed >= _duration)
		{
			EndTransition();
		}
	}

	// A translation given from one point to another moves the panel along it.
	private void Move()
	{
		if (_transition == null || _transition.animParams == null || _transition.animationTypes == null)
		{
			return;
		}
		for (int i = 0; i < _transition.animParams.Length && i < _transition.animationTypes.Length; i++)
		{
			AnimParams p = _transition.animParams[i];
			if (p != null && p.mode == EZAnimation.ANIM_MODE.FromTo && p.vec != p.vec2 && _transition.animationTypes[i] == EZAnimation.ANIM_TYPE.Translate)
			{
				float t = p.duration > 0f ? Mathf.Clamp01((_elapsed - p.delay) / p.duration) : 1f;
				transform.localPosition = Vector3.Lerp(p.vec, p.vec2, t);
			}
		}
	}

	private void EndTransition()
	{
		_transitioning = false;
		_running.Remove(this);
		bool dismissed = _mode == UIPanelManager.SHOW_MODE.DismissForward;
		if (dismissed)
		{
			_shown = false;
		}
		EZTransition transition = _transition;
		TransitionCompleteDelegate[] temp = _tempTransitionDelegates.ToArray();
		_tempTransitionDelegates.Clear();
		foreach (TransitionCompleteDelegate del in temp)
		{
			try
			{
				del(this, transition);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}
		if (dismissed)
		{
			foreach (DismissDelegate del in _dismissDelegates.ToArray())
			{
				try
				{
					del(this);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}
	}

	private void OnDestroy()
	{
		_running.Remove(this);
	}
}
