using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Plays a model's clips through the legacy Animation on the same object.
/// A clip played "to a duration" runs at clip.length / duration. Every clip's
/// speed is multiplied by TimeScale (a slowdown of this model only) and is
/// held at zero while paused.
/// </summary>
public class AnimationUtil : MonoBehaviour
{
	private const float DEFAULT_FADE_TIME = 0.3f;

	private Animation _animation;
	private AnimationClip _currentClip;
	private float _timeScale = 1.0f;
	private bool _paused = false;

	// Speed of each clip before TimeScale and pause, by clip name
	private Dictionary<string, float> _clipSpeeds = new Dictionary<string, float>();
	// Clips whose time was set by SetNormalizedTime since they were last played
	private HashSet<string> _timeSet = new HashSet<string>();
	// Clips already mixed on a transform
	private HashSet<KeyValuePair<string, Transform>> _mixings = new HashSet<KeyValuePair<string, Transform>>();

	public float TimeScale
	{
		get { return _timeScale; }
		set
		{
			_timeScale = value;
			ApplySpeeds();
		}
	}

	private Animation Anim
	{
		get
		{
			if (_animation == null)
			{
				_animation = GetComponent<Animation>();
				if (_animation == null)
				{
					_animation = gameObject.AddComponent<Animation>();
				}
			}
			return _animation;
		}
	}

	/// <summary>
	/// Prepares the model's animation; with stopAll, whatever plays is stopped
	/// and the speeds, time scale and pause are reset.
	/// </summary>
	public void Init(bool stopAll)
	{
		_animation = null;
		Animation anim = Anim;
		if (stopAll)
		{
			anim.Stop();
			_currentClip = null;
			_clipSpeeds.Clear();
			_timeSet.Clear();
			_timeScale = 1.0f;
			_paused = false;
		}
	}

	public void Play(AnimationClip clip)
	{
		AnimationState state = GetState(clip);
		if (state == null)
		{
			return;
		}

		if (!Anim.IsPlaying(clip.name) && !_timeSet.Contains(clip.name))
		{
			Rewind(state);
		}
		_timeSet.Remove(clip.name);

		_currentClip = clip;
		ApplySpeed(state);
		Anim.Play(clip.name);
	}

	public void Play(AnimationClip clip, WrapMode wrapMode)
	{
		AnimationState state = GetState(clip);
		if (state == null)
		{
			return;
		}

		state.wrapMode = wrapMode;
		Play(clip);
	}

	public void Play(AnimationClip clip, float duration)
	{
		AnimationState state = StartClip(clip, duration);
		if (state == null)
		{
			return;
		}

		Anim.Play(clip.name);
	}

	public void CrossFade(AnimationClip clip)
	{
		AnimationState state = GetState(clip);
		if (state == null)
		{
			return;
		}

		if (!Anim.IsPlaying(clip.name))
		{
			Rewind(state);
		}
		_timeSet.Remove(clip.name);

		_currentClip = clip;
		ApplySpeed(state);
		Anim.CrossFade(clip.name, DEFAULT_FADE_TIME);
	}

	public void CrossFade(AnimationClip clip, float duration, float fadeTime)
	{
		AnimationState state = StartClip(clip, duration);
		if (state == null)
		{
			return;
		}

		if (fadeTime > 0.0f)
		{
			Anim.CrossFade(clip.name, fadeTime);
		}
		else
		{
			Anim.Play(clip.name);
		}
	}

	/// <summary>
	/// Plays the clip over the current one on the given transform and its children
	/// (a hit reaction on the back), fading its weight in; the current clip goes on.
	/// </summary>
	public void PlayMixing(AnimationClip clip, float fadeTime, float targetWeight, Transform mixingTransform)
	{
		AnimationState state = GetState(clip);
		if (state == null)
		{
			return;
		}

		state.layer = 1;
		if (mixingTransform != null)
		{
			KeyValuePair<string, Transform> key = new KeyValuePair<string, Transform>(clip.name, mixingTransform);
			if (!_mixings.Contains(key))
			{
				state.AddMixingTransform(mixingTransform);
				_mixings.Add(key);
			}
		}

		Rewind(state);
		_timeSet.Remove(clip.name);
		ApplySpeed(state);
		Anim.Blend(clip.name, targetWeight, fadeTime);
	}

	/// <summary>
	/// True while the clip last played runs: a looping clip until stopped, any
	/// other clip until it reaches its end (its start when played backwards).
	/// </summary>
	public bool IsPlaying()
	{
		return IsPlaying(_currentClip);
	}

	public bool IsPlaying(AnimationClip clip)
	{
		if (clip == null)
		{
			return false;
		}

		AnimationState state = Anim[clip.name];
		if (state == null || !Anim.IsPlaying(clip.name))
		{
			return false;
		}

		if (state.wrapMode == WrapMode.Loop || state.wrapMode == WrapMode.PingPong)
		{
			return true;
		}

		float speed = GetClipSpeed(clip.name);
		if (speed < 0.0f)
		{
			return state.time > 0.0f;
		}
		return state.time < state.length;
	}

	public float GetNormalizedTime(AnimationClip clip)
	{
		AnimationState state = GetState(clip);
		if (state == null)
		{
			return 0.0f;
		}
		return state.normalizedTime;
	}

	public void SetNormalizedTime(AnimationClip clip, float normalizedTime)
	{
		AnimationState state = GetState(clip);
		if (state == null)
		{
			return;
		}

		state.normalizedTime = normalizedTime;
		_timeSet.Add(clip.name);
	}

	/// <summary>
	/// Time left of the clip, measured in the duration it was played to.
	/// </summary>
	public float GetRemainingTime(AnimationClip clip, float duration)
	{
		float normalizedTime = Mathf.Clamp01(GetNormalizedTime(clip));
		return (1.0f - normalizedTime) * duration;
	}

	/// <summary>
	/// Time elapsed in the clip, measured in the duration it was played to.
	/// </summary>
	public float GetCurrentTime(AnimationClip clip, float duration)
	{
		float normalizedTime = Mathf.Clamp01(GetNormalizedTime(clip));
		return normalizedTime * duration;
	}

	/// <summary>
	/// Sets the clip's own speed (negative plays it backwards); TimeScale and pause still apply.
	/// </summary>
	public void SetSpeed(AnimationClip clip, float speed)
	{
		AnimationState state = GetState(clip);
		if (state == null)
		{
			return;
		}

		_clipSpeeds[clip.name] = speed;
		ApplySpeed(state);
	}

	public void Stop()
	{
		Anim.Stop();
	}

	public void Stop(AnimationClip clip)
	{
		if (clip != null && Anim[clip.name] != null)
		{
			Anim.Stop(clip.name);
		}
	}

	public void Pause()
	{
		_paused = true;
		ApplySpeeds();
	}

	public void Resume()
	{
		_paused = false;
		ApplySpeeds();
	}

	// Starts the clip from its beginning at the speed that makes it last 'duration'
	private AnimationState StartClip(AnimationClip clip, float duration)
	{
		AnimationState state = GetState(clip);
		if (state == null)
		{
			return null;
		}

		float speed = 1.0f;
		if (duration > 0.0f && clip.length > 0.0f)
		{
			speed = clip.length / duration;
		}
		_clipSpeeds[clip.name] = speed;
		_timeSet.Remove(clip.name);

		_currentClip = clip;
		Rewind(state);
		if (duration <= 0.0f)
		{
			// No time to play it: it is at its end at once
			state.time = state.length;
		}
		ApplySpeed(state);
		return state;
	}

	private AnimationState GetState(AnimationClip clip)
	{
		if (clip == null)
		{
			return null;
		}

		Animation anim = Anim;
		if (anim.GetClip(clip.name) == null)
		{
			anim.AddClip(clip, clip.name);
		}
		return anim[clip.name];
	}

	private void Rewind(AnimationState state)
	{
		if (GetClipSpeed(state.name) < 0.0f)
		{
			state.time = state.length;
		}
		else
		{
			state.time = 0.0f;
		}
	}

	private float GetClipSpeed(string clipName)
	{
		float speed;
		if (_clipSpeeds.TryGetValue(clipName, out speed))
		{
			return speed;
		}
		return 1.0f;
	}

	private void ApplySpeed(AnimationState state)
	{
		state.speed = _paused ? 0.0f : GetClipSpeed(state.name) * _timeScale;
	}

	private void ApplySpeeds()
	{
		foreach (AnimationState state in Anim)
		{
			ApplySpeed(state);
		}
	}
}
