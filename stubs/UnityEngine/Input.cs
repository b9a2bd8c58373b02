// Stand-in for the Unity engine: Input, fed by the host (one finger and key presses); screen coordinates as Unity: (0,0) bottom-left, y up.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3,
		Canceled = 4
	}

	/// <summary>
	/// Only position, deltaPosition and phase can be read here, while Unity's Touch also exposes
	/// fingerId, deltaTime and tapCount.
	/// </summary>
	public struct Touch
	{
		int _fingerId;
		Vector2 _position;
		Vector2 _deltaPosition;
		float _deltaTime;
		TouchPhase _phase;
		int _tapCount;

		internal Touch(int fingerId, Vector2 position, Vector2 deltaPosition, float deltaTime, TouchPhase phase, int tapCount)
		{
			_fingerId = fingerId;
			_position = position;
			_deltaPosition = deltaPosition;
			_deltaTime = deltaTime;
			_phase = phase;
			_tapCount = tapCount;
		}

		public Vector2 position { get { return _position; } }
		public Vector2 deltaPosition { get { return _deltaPosition; } }
		public TouchPhase phase { get { return _phase; } }
	}

	public enum KeyCode
	{
		None = 0,
		Backspace = 8,
		Tab = 9,
		Return = 13,
		Escape = 27,
		Space = 32,
		Alpha0 = 48,
		Alpha1 = 49,
		Alpha2 = 50,
		Alpha3 = 51,
		Alpha4 = 52,
		Alpha5 = 53,
		Alpha6 = 54,
		Alpha7 = 55,
		Alpha8 = 56,
		Alpha9 = 57,
		A = 97,
		B = 98,
		C = 99,
		D = 100,
		E = 101,
		F = 102,
		G = 103,
		H = 104,
		I = 105,
		J = 106,
		K = 107,
		L = 108,
		M = 109,
		N = 110,
		O = 111,
		P = 112,
		Q = 113,
		R = 114,
		S = 115,
		T = 116,
		U = 117,
		V = 118,
		W = 119,
		X = 120,
		Y = 121,
		Z = 122,
		Delete = 127,
		UpArrow = 273,
		DownArrow = 274,
		RightArrow = 275,
		LeftArrow = 276,
		Home = 278,
		Menu = 319,
		Mouse0 = 323,
		Mouse1 = 324,
		Mouse2 = 325
	}

	public sealed class Input
	{
		enum Kind
		{
			Down,
			Move,
			Up
		}

		struct FingerEvent
		{
			public Kind Kind;
			public Vector2 Position;
		}

		static readonly object _lock = new object();
		static readonly Queue<FingerEvent> _fingerEvents = new Queue<FingerEvent>();
		static readonly List<KeyCode> _keyRequests = new List<KeyCode>();

		// This frame's state
		static bool _touching;
		static Touch _touch;
		static Vector2 _position;
		static bool _fingerWentDown;
		static bool _fingerWentUp;
		static readonly HashSet<KeyCode> _keysDown = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> _keysUp = new HashSet<KeyCode>();

		// Host side: a finger touches, moves, lifts; a key is pressed (down for one frame). Each takes effect at the next frame(s), one finger change a frame.
		public static void FingerDown(Vector2 screenPos) { Enqueue(Kind.Down, screenPos); }
		public static void FingerMove(Vector2 screenPos) { Enqueue(Kind.Move, screenPos); }
		public static void FingerUp() { Enqueue(Kind.Up, Vector2.zero); }
		public static void PressKey(KeyCode key) { lock (_lock) _keyRequests.Add(key); }

		static void Enqueue(Kind kind, Vector2 pos)
		{
			lock (_lock)
				_fingerEvents.Enqueue(new FingerEvent { Kind = kind, Position = pos });
		}

		// Called by the frame loop at the start of each frame: turns the requests into this frame's touch and keys.
		internal static void BeginFrame()
		{
			lock (_lock)
			{
				float dt = Time.unscaledDeltaTime > 0f ? Time.unscaledDeltaTime : EngineHost.FrameTime;
				_fingerWentDown = false;
				_fingerWentUp = false;
				if (_touching && _touch.phase == TouchPhase.Ended)
					_touching = false;
				if (_fingerEvents.Count > 0)
				{
					FingerEvent e = _fingerEvents.Dequeue();
					switch (e.Kind)
					{
						case Kind.Down:
							_touching = true;
							_fingerWentDown = true;
							_position = e.Position;
							_touch = new Touch(0, _position, Vector2.zero, dt, TouchPhase.Began, 1);
							break;
						case Kind.Move:
							if (!_touching)
							{
								_touching = true;
								_fingerWentDown = true;
								_position = e.Position;
								_touch = new Touch(0, _position, Vector2.zero, dt, TouchPhase.Began, 1);
							}
							else
							{
								Vector2 delta = e.Position - _position;
								_position = e.Position;
								_touch = new Touch(0, _position, delta, dt, TouchPhase.Moved, 1);
							}
							break;
						case Kind.Up:
							if (_touching)
							{
								_fingerWentUp = true;
								_touch = new Touch(0, _position, Vector2.zero, dt, TouchPhase.Ended, 1);
							}
							break;
					}
				}
				else if (_touching)
					_touch = new Touch(0, _position, Vector2.zero, dt, TouchPhase.Stationary, 1);

				_keysUp.Clear();
				foreach (KeyCode k in _keysDown)
					_keysUp.Add(k);
				_keysDown.Clear();
				foreach (KeyCode k in _keyRequests)
					_keysDown.Add(k);
				_keyRequests.Clear();
			}
		}

		// Forgets every touch, key and request (tests).
		internal static void ResetState()
		{
			lock (_lock)
			{
				_fingerEvents.Clear();
				_keyRequests.Clear();
				_touching = false;
				_touch = new Touch();
				_position = Vector2.zero;
				_fingerWentDown = false;
				_fingerWentUp = false;
				_keysDown.Clear();
				_keysUp.Clear();
			}
		}

		static bool FingerHeld { get { return _touching && _touch.phase != TouchPhase.Ended; } }

		public static int touchCount { get { return _touching ? 1 : 0; } }
		public static Touch[] touches { get { return _touching ? new Touch[] { _touch } : new Touch[0]; } }
		public static Touch GetTouch(int index)
		{
			if (index < 0 || index >= touchCount)
				throw new ArgumentException("Index out of bounds.");
			return _touch;
		}

		public static Vector3 mousePosition { get { return new Vector3(_position.x, _position.y, 0f); } }
		/// <summary>
		/// Only button 0, which the finger drives, can be true here, while Unity also reports the
		/// right and middle buttons (1 and 2).
		/// </summary>
		public static bool GetMouseButton(int button) { return button == 0 && FingerHeld; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && _fingerWentDown; }
		public static bool GetKeyDown(KeyCode key)
		{
			if (key == KeyCode.Mouse0)
				return _fingerWentDown;
			return _keysDown.Contains(key);
		}
		/// <summary>
		/// Only "Fire1" is known here and any other name gives false, while Unity reads the buttons
		/// set in its input settings and throws an ArgumentException for an unknown one.
		/// </summary>
		public static bool GetButtonUp(string buttonName) { return buttonName == "Fire1" && _fingerWentUp; }

		/// <summary>
		/// Keys here have no held state, so a pressed key counts only in its one frame, while
		/// Unity's anyKey stays true for as long as a key is held.
		/// </summary>
		public static bool anyKey { get { return FingerHeld || _keysDown.Count > 0; } }
		public static bool anyKeyDown { get { return _fingerWentDown || _keysDown.Count > 0; } }
	}
}
