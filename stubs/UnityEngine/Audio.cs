// Stand-in for the Unity engine: audio clips and sources; a source "plays" for its clip's length with the frame loop (nothing is heard).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	// A sound: only its name and length (the host makes placeholders of set lengths).
	public sealed class AudioClip : Object
	{
		[SerializeField] float m_Length;

		public AudioClip() { }

		public AudioClip(string name, float length)
		{
			this.name = name;
			m_Length = length;
		}

		public float length { get { return m_Length; } set { m_Length = value < 0f ? 0f : value; } }
	}

	public sealed class AudioSource : Behaviour
	{
		// The sources made, so the frame loop can start (playOnAwake) and run them.
		static readonly List<AudioSource> _all = new List<AudioSource>();

		[SerializeField] AudioClip m_Clip;
		[SerializeField] float m_Volume = 1f;
		[SerializeField] float m_Pitch = 1f;
		[SerializeField] bool m_Loop;
		[SerializeField] bool m_Mute;
		[SerializeField] bool m_PlayOnAwake = true;
		[SerializeField] bool m_IgnoreListenerVolume;
		[SerializeField] int m_Priority = 128;
		[NonSerialized] bool _playing;
		[NonSerialized] bool _paused;
		[NonSerialized] float _time;
		[NonSerialized] float _delay;
		[NonSerialized] bool _started;
		// Time left of each one-shot sound.
		[NonSerialized] List<float> _oneShots = new List<float>();

		public AudioSource()
		{
			_all.Add(this);
		}

		public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
		public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
		public bool loop { get { return m_Loop; } set { m_Loop = value; } }
		public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }
		public bool isPlaying { get { return (_playing && !_paused) || _oneShots.Count > 0; } }

		public void Play()
		{
			_started = true;
			if (_paused && _playing)
			{
				_paused = false;
				return;
			}
			_playing = m_Clip != null;
			_paused = false;
			_time = 0f;
			_delay = 0f;
		}

		public void Stop()
		{
			_started = true;
			_playing = false;
			_paused = false;
			_time = 0f;
			_delay = 0f;
			_oneShots.Clear();
		}

		bool Live { get { return !_destroyed && _gameObject != null && !_gameObject._destroyed && !_gameObject._isAsset; } }

		// Called by the frame loop once per frame: sound runs in real time (at the source's pitch); a clip ends after its length unless it loops.
		internal static void TickAll()
		{
			float dt = Time.unscaledDeltaTime;
			foreach (AudioSource s in _all.ToArray())
			{
				if (!s.Live)
				{
					// Destroyed, or part of a prefab (never played; its clones are sources of their own).
					_all.Remove(s);
					continue;
				}
				bool runs = s.enabled && s._gameObject.activeInHierarchy;
				if (!runs)
				{
					// A disabled source is silent; enabled again, it plays on awake again.
					if (s._playing || s._oneShots.Count > 0)
						s.Stop();
					s._started = false;
					continue;
				}
				if (!s._started)
				{
					s._started = true;
					if (s.m_PlayOnAwake && s.m_Clip != null)
						s.Play();
					continue;
				}
				float step = dt * Math.Abs(s.m_Pitch);
				for (int i = s._oneShots.Count - 1; i >= 0; i--)
				{
					s._oneShots[i] -= step;
					if (s._oneShots[i] <= 0f)
						s._oneShots.RemoveAt(i);
				}
				if (!s._playing || s._paused)
					continue;
				if (s._delay > 0f)
				{
					s._delay -= dt;
					continue;
				}
				if (s.m_Clip == null)
				{
					s._playing = false;
					continue;
				}
				float length = s.m_Clip.length;
				s._time += step;
				if (s._time >= length)
				{
					if (s.m_Loop && length > 0f)
						s._time %= length;
					else
					{
						s._playing = false;
						s._time = 0f;
					}
				}
			}
		}
	}
}
