// Stand-in for the Unity engine: particle systems and legacy particle emitters as state holders; a system "plays" for its duration with the frame loop (nothing is drawn).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class ParticleSystem : Component
	{
		// The systems made, so the frame loop can start (playOnAwake) and run them.
		static readonly List<ParticleSystem> _all = new List<ParticleSystem>();

		[SerializeField] float m_Duration = 5f;
		[SerializeField] float m_StartDelay;
		[SerializeField] float m_PlaybackSpeed = 1f;
		[SerializeField] bool m_Loop = true;
		[SerializeField] bool m_PlayOnAwake = true;
		[SerializeField] float m_EmissionRate = 10f;
		[SerializeField] bool m_EnableEmission = true;
		[SerializeField] float m_StartLifetime = 5f;
		[SerializeField] float m_StartSpeed = 5f;
		[SerializeField] float m_StartSize = 1f;
		[SerializeField] Color m_StartColor = Color.white;
		[SerializeField] int m_MaxParticles = 1000;
		[NonSerialized] bool _playing;
		[NonSerialized] bool _paused;
		[NonSerialized] bool _started;
		[NonSerialized] float _elapsed;
		[NonSerialized] int _particleCount;

		public ParticleSystem()
		{
			_all.Add(this);
		}

		public float duration { get { return m_Duration; } set { m_Duration = Math.Max(0f, value); } }
		public float startDelay { get { return m_StartDelay; } set { m_StartDelay = Math.Max(0f, value); } }
		public float playbackSpeed { get { return m_PlaybackSpeed; } set { m_PlaybackSpeed = value; } }

		ParticleSystem[] Family(bool withChildren)
		{
			return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new ParticleSystem[] { this };
		}

		public void Play() { Play(true); }
		public void Play(bool withChildren)
		{
			foreach (ParticleSystem p in Family(withChildren))
			{
				p._started = true;
				if (p._paused)
					p._paused = false;
				else if (!p._playing)
				{
					p._playing = true;
					p._elapsed = 0f;
				}
			}
		}

		public void Stop() { Stop(true); }
		public void Stop(bool withChildren)
		{
			foreach (ParticleSystem p in Family(withChildren))
			{
				p._started = true;
				p._playing = false;
				p._paused = false;
			}
		}

		public void Clear() { Clear(true); }
		public void Clear(bool withChildren)
		{
			foreach (ParticleSystem p in Family(withChildren))
				p._particleCount = 0;
		}

		bool Live { get { return !_destroyed && _gameObject != null && !_gameObject._destroyed && !_gameObject._isAsset; } }

		// Called by the frame loop once per frame: a playing system runs at its playback speed; one that doesn't loop stops after startDelay + duration.
		internal static void TickAll()
		{
			float dt = Time.deltaTime;
			foreach (ParticleSystem p in _all.ToArray())
			{
				if (!p.Live)
				{
					_all.Remove(p);
					continue;
				}
				if (!p._gameObject.activeInHierarchy)
				{
					// Deactivated, a system stops; activated again, it plays on awake again.
					p._playing = false;
					p._paused = false;
					p._started = false;
					continue;
				}
				if (!p._started)
				{
					p._started = true;
					if (p.m_PlayOnAwake)
					{
						p._playing = true;
						p._elapsed = 0f;
					}
					continue;
				}
				if (!p._playing || p._paused)
					continue;
				p._elapsed += dt * p.m_PlaybackSpeed;
				if (p.m_EnableEmission && p._elapsed > p.m_StartDelay)
					p._particleCount = Math.Min(p.m_MaxParticles, Math.Max(p._particleCount, (int)((p._elapsed - p.m_StartDelay) * p.m_EmissionRate)));
				if (!p.m_Loop && p._elapsed >= p.m_StartDelay + p.m_Duration)
				{
					p._playing = false;
					p._particleCount = 0;
				}
			}
		}
	}

	// The legacy particle emitter.
	public class ParticleEmitter : Component
	{
		[SerializeField] bool m_Enabled = true;
		[SerializeField] bool m_Emit = true;
		[SerializeField] float m_MinEmission = 50f;
		[SerializeField] float m_MaxEmission = 50f;
		[NonSerialized] int _particleCount;

		// A burst of the mean of min and max emission (the game's Random is left alone).
		public void Emit()
		{
			Emit((int)Math.Round((m_MinEmission + m_MaxEmission) * 0.5f));
		}

		public void Emit(int count)
		{
			if (count > 0)
				_particleCount += count;
		}
	}
}
