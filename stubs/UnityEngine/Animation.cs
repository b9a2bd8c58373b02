// Stand-in for the Unity engine: the legacy Animation component, its states and clips; clip times advance with the frame loop (nothing is posed).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode
	{
		Default = 0,
		Once = 1,
		Clamp = 1,
		Loop = 2,
		PingPong = 4,
		ClampForever = 8
	}

	public enum PlayMode
	{
		StopSameLayer = 0,
		StopAll = 4
	}

	// A clip: only its name, length and wrap mode (the host makes placeholders of set lengths).
	public sealed class AnimationClip : Object
	{
		[SerializeField] float m_Length;
		[SerializeField] WrapMode m_WrapMode = WrapMode.Default;
		[SerializeField] float m_FrameRate = 30f;

		public AnimationClip() { }

		public float length { get { return m_Length; } set { m_Length = value < 0f ? 0f : value; } }
		public WrapMode wrapMode { get { return m_WrapMode; } set { m_WrapMode = value; } }
	}

	public sealed class AnimationState
	{
		readonly Animation _owner;
		readonly string _name;
		AnimationClip _clip;
		internal bool _enabled;
		float _time;
		float _speed = 1f;
		float _weight;
		WrapMode _wrapMode;
		int _layer;
		readonly List<Transform> _mixingTransforms = new List<Transform>();

		internal AnimationState(Animation owner, AnimationClip clip, string name)
		{
			_owner = owner;
			_clip = clip;
			_name = name;
			_wrapMode = clip != null ? clip.wrapMode : WrapMode.Default;
		}

		internal void SetClip(AnimationClip clip) { _clip = clip; }

		/// <summary>
		/// In this stub, setting the name does nothing, whereas Unity's AnimationState.name can be
		/// set.
		/// </summary>
		public string name { get { return _name; } set { } }
		public AnimationClip clip { get { return _clip; } }
		public float length { get { return _clip != null ? _clip.length : 0f; } }
		public float time { get { return _time; } set { _time = value; } }
		public float normalizedTime
		{
			get { float l = length; return l > 0f ? _time / l : 0f; }
			set { _time = value * length; }
		}
		public float speed { get { return _speed; } set { _speed = value; } }
		public float weight { get { return _weight; } set { _weight = value; } }
		public bool enabled
		{
			get { return _enabled; }
			set
			{
				_enabled = value;
				if (value)
					Animation.MarkPlaying(_owner);
			}
		}
		public WrapMode wrapMode { get { return _wrapMode; } set { _wrapMode = value; } }
		public int layer { get { return _layer; } set { _layer = value; } }

		// The clip's own wrap mode, else the Animation's (Default acts as Once).
		internal WrapMode EffectiveWrapMode
		{
			get
			{
				if (_wrapMode != WrapMode.Default)
					return _wrapMode;
				if (_owner != null && _owner.wrapMode != WrapMode.Default)
					return _owner.wrapMode;
				return WrapMode.Once;
			}
		}

		public void AddMixingTransform(Transform mix) { AddMixingTransform(mix, true); }
		/// <summary>
		/// In this stub, recursive is ignored and the listed transforms change nothing, since
		/// nothing is posed. In Unity, mixing transforms limit which transforms the state animates.
		/// </summary>
		public void AddMixingTransform(Transform mix, bool recursive)
		{
			if (mix != null && !_mixingTransforms.Contains(mix))
				_mixingTransforms.Add(mix);
		}

		internal void Advance(float dt)
		{
			float length = this.length;
			_time += _speed * dt;
			switch (EffectiveWrapMode)
			{
				case WrapMode.Loop:
				case WrapMode.PingPong:
					// Unity lets a looping state's time run on (normalizedTime 1.x, 2.x...).
					break;
				case WrapMode.ClampForever:
					if (_time > length)
						_time = length;
					else if (_time < 0f)
						_time = 0f;
					break;
				default:
					if ((_speed >= 0f && _time >= length) || (_speed < 0f && _time <= 0f))
					{
						// A clip played once stops at its end and is rewound.
						_enabled = false;
						_time = 0f;
					}
					break;
			}
		}
	}

	public sealed class Animation : Behaviour, IEnumerable
	{
		// The Animations with a state playing, advanced by the frame loop; the new ones, waiting to start their default clip.
		static readonly List<Animation> _playing = new List<Animation>();
		static readonly List<Animation> _new = new List<Animation>();

		[SerializeField] AnimationClip m_Animation;
		[SerializeField] List<AnimationClip> _clips = new List<AnimationClip>();
		[SerializeField] List<string> _clipNames = new List<string>();
		[SerializeField] bool m_PlayAutomatically = true;
		[SerializeField] WrapMode m_WrapMode = WrapMode.Default;
		[SerializeField] bool m_AnimatePhysics;
		[NonSerialized] Dictionary<string, AnimationState> _states;
		[NonSerialized] List<AnimationState> _order;
		[NonSerialized] bool _autoPlayChecked;

		public Animation()
		{
			_new.Add(this);
		}

		public AnimationClip clip { get { return m_Animation; } set { m_Animation = value; } }
		public WrapMode wrapMode
		{
			get { return m_WrapMode; }
			set
			{
				m_WrapMode = value;
				foreach (AnimationState s in States)
					s.wrapMode = value;
			}
		}

		List<AnimationState> States
		{
			get
			{
				if (_states == null)
				{
					_states = new Dictionary<string, AnimationState>();
					_order = new List<AnimationState>();
					for (int i = 0; i < _clips.Count && i < _clipNames.Count; i++)
						if (_clips[i] != null && _clipNames[i] != null)
							MakeState(_clips[i], _clipNames[i]);
				}
				return _order;
			}
		}

		AnimationState MakeState(AnimationClip clip, string name)
		{
			AnimationState state;
			if (_states.TryGetValue(name, out state))
			{
				state.SetClip(clip);
				return state;
			}
			state = new AnimationState(this, clip, name);
			if (clip.wrapMode == WrapMode.Default && m_WrapMode != WrapMode.Default)
				state.wrapMode = m_WrapMode;
			_states[name] = state;
			_order.Add(state);
			return state;
		}

		AnimationState Find(string name)
		{
			if (name == null)
				return null;
			List<AnimationState> states = States;
			AnimationState state;
			return _states.TryGetValue(name, out state) ? state : null;
		}

		public AnimationState this[string name] { get { return Find(name); } }

		public IEnumerator GetEnumerator() { return new List<AnimationState>(States).GetEnumerator(); }

		public void AddClip(AnimationClip clip, string newName)
		{
			if (clip == null || newName == null)
				return;
			int index = _clipNames.IndexOf(newName);
			if (index >= 0)
				_clips[index] = clip;
			else
			{
				_clips.Add(clip);
				_clipNames.Add(newName);
			}
			List<AnimationState> states = States;
			MakeState(clip, newName);
		}

		public AnimationClip GetClip(string name)
		{
			AnimationState state = Find(name);
			return state != null ? state.clip : null;
		}

		// The default clip's state, added under the clip's name if it isn't there yet.
		AnimationState DefaultState()
		{
			if (m_Animation == null)
				return null;
			foreach (AnimationState s in States)
				if (s.clip == m_Animation)
					return s;
			AnimationState state = Find(m_Animation.name);
			if (state != null)
				return state;
			AddClip(m_Animation, m_Animation.name);
			return Find(m_Animation.name);
		}

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState s in States)
					if (s._enabled)
						return true;
				return false;
			}
		}

		public bool IsPlaying(string name)
		{
			AnimationState state = Find(name);
			return state != null && state._enabled;
		}

		public bool Play() { return Play(PlayMode.StopSameLayer); }
		public bool Play(PlayMode mode)
		{
			AnimationState state = DefaultState();
			return state != null && Play(state.name, mode);
		}
		public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }
		public bool Play(string animation, PlayMode mode)
		{
			AnimationState state = Find(animation);
			if (state == null)
			{
				Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!", this);
				return false;
			}
			_autoPlayChecked = true;
			foreach (AnimationState other in States)
				if (other != state && (mode == PlayMode.StopAll || other.layer == state.layer) && other._enabled)
					StopState(other);
			state.weight = 1f;
			state.enabled = true;
			return true;
		}

		public void CrossFade(string animation, float fadeLength) { CrossFade(animation, fadeLength, PlayMode.StopSameLayer); }
		/// <summary>
		/// In this stub, fadeLength is ignored and the clip starts at once at full weight, as Play
		/// does. Unity fades the clip in over fadeLength seconds.
		/// </summary>
		public void CrossFade(string animation, float fadeLength, PlayMode mode) { Play(animation, mode); }

		/// <summary>
		/// In this stub, fadeLength is ignored and the weight jumps to targetWeight at once. Unity
		/// blends the weight towards it over fadeLength seconds.
		/// </summary>
		public void Blend(string animation, float targetWeight, float fadeLength)
		{
			AnimationState state = Find(animation);
			if (state == null)
				return;
			_autoPlayChecked = true;
			state.weight = targetWeight;
			state.enabled = true;
		}

		static void StopState(AnimationState state)
		{
			state._enabled = false;
			state.time = 0f;
		}

		public void Stop()
		{
			_autoPlayChecked = true;
			foreach (AnimationState s in States)
				StopState(s);
		}

		public void Stop(string name)
		{
			_autoPlayChecked = true;
			AnimationState state = Find(name);
			if (state != null)
				StopState(state);
		}

		internal static void MarkPlaying(Animation animation)
		{
			if (animation != null && !_playing.Contains(animation))
				_playing.Add(animation);
		}

		bool Live { get { return !_destroyed && _gameObject != null && !_gameObject._isAsset && !_gameObject._destroyed; } }

		// Called by the frame loop once per frame after Update: playing states advance by speed x Time.deltaTime.
		internal static void TickAll()
		{
			foreach (Animation a in _new.ToArray())
			{
				if (a._autoPlayChecked || !a.Live)
				{
					_new.Remove(a);
					continue;
				}
				if (!a.enabled || !a._gameObject.activeInHierarchy)
					continue;
				// playAutomatically: the default clip starts when the object first runs (unless the game played or stopped a clip first).
				_new.Remove(a);
				a._autoPlayChecked = true;
				if (a.m_PlayAutomatically && a.m_Animation != null && !a.isPlaying)
					a.Play();
			}
			foreach (Animation a in _playing.ToArray())
			{
				if (!a.Live)
				{
					_playing.Remove(a);
					continue;
				}
				if (!a.enabled || !a._gameObject.activeInHierarchy)
					continue;
				bool any = false;
				foreach (AnimationState s in a.States.ToArray())
					if (s._enabled)
					{
						s.Advance(Time.deltaTime);
						any |= s._enabled;
					}
				if (!any)
					_playing.Remove(a);
			}
		}
	}
}
