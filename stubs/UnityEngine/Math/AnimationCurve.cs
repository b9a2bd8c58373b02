// Stand-in for the Unity engine: AnimationCurve (headless, for the game's own code).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	// A curve through keys sorted by time: cubic Hermite between neighbouring keys (using the
	// left key's outTangent and the right key's inTangent), held at the end values outside them.
	[Serializable]
	public class AnimationCurve
	{
		// Keyframe.tangentMode of keys whose tangents are worked out from their neighbours.
		private const int SmoothTangentMode = 1;

		private List<Keyframe> _keys = new List<Keyframe>();

		public AnimationCurve()
		{
		}

		public AnimationCurve(params Keyframe[] keys)
		{
			this.keys = keys;
		}

		// A copy of the keys; setting replaces them all (sorted by time).
		public Keyframe[] keys
		{
			get { return _keys.ToArray(); }
			set
			{
				_keys = new List<Keyframe>();
				if (value != null)
				{
					_keys.AddRange(value);
				}
				_keys.Sort(CompareTime);
				UpdateSmoothTangents();
			}
		}

		public int length { get { return _keys.Count; } }

		public Keyframe this[int index] { get { return _keys[index]; } }

		// Adds the key in time order; -1 (and nothing added) when a key already stands at that time.
		public int AddKey(Keyframe key)
		{
			int index = 0;
			while (index < _keys.Count && _keys[index].time < key.time)
			{
				index++;
			}
			if (index < _keys.Count && _keys[index].time == key.time)
			{
				return -1;
			}
			_keys.Insert(index, key);
			UpdateSmoothTangents();
			return index;
		}

		// Adds a key with smooth tangents (following its neighbours).
		public int AddKey(float time, float value)
		{
			Keyframe key = new Keyframe(time, value);
			key.tangentMode = SmoothTangentMode;
			return AddKey(key);
		}

		// Sets the key's in and out tangents to the slope through its neighbours (weight unused).
		public void SmoothTangents(int index, float weight)
		{
			Keyframe key = _keys[index];
			float slope = SmoothSlope(index);
			key.inTangent = slope;
			key.outTangent = slope;
			_keys[index] = key;
		}

		public float Evaluate(float time)
		{
			int count = _keys.Count;
			if (count == 0)
			{
				return 0f;
			}
			Keyframe first = _keys[0];
			if (time <= first.time || count == 1)
			{
				return first.value;
			}
			Keyframe last = _keys[count - 1];
			if (time >= last.time)
			{
				return last.value;
			}
			int lo = 0;
			int hi = count - 1;
			while (hi - lo > 1)
			{
				int mid = (lo + hi) / 2;
				if (_keys[mid].time <= time)
				{
					lo = mid;
				}
				else
				{
					hi = mid;
				}
			}
			Keyframe k0 = _keys[lo];
			Keyframe k1 = _keys[hi];
			float dt = k1.time - k0.time;
			if (dt <= 0f)
			{
				return k1.value;
			}
			if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent))
			{
				// Stepped.
				return k0.value;
			}
			float s = (time - k0.time) / dt;
			float s2 = s * s;
			float s3 = s2 * s;
			float h00 = 2f * s3 - 3f * s2 + 1f;
			float h10 = s3 - 2f * s2 + s;
			float h01 = -2f * s3 + 3f * s2;
			float h11 = s3 - s2;
			return h00 * k0.value + h10 * dt * k0.outTangent + h01 * k1.value + h11 * dt * k1.inTangent;
		}

		// A straight line from (timeStart, valueStart) to (timeEnd, valueEnd).
		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			if (timeStart == timeEnd)
			{
				return new AnimationCurve(new Keyframe(timeStart, valueStart));
			}
			float slope = (valueEnd - valueStart) / (timeEnd - timeStart);
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, slope), new Keyframe(timeEnd, valueEnd, slope, 0f));
		}

		// An S-curve from (timeStart, valueStart) to (timeEnd, valueEnd), flat at both ends.
		public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			if (timeStart == timeEnd)
			{
				return new AnimationCurve(new Keyframe(timeStart, valueStart));
			}
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
		}

		private void UpdateSmoothTangents()
		{
			for (int i = 0; i < _keys.Count; i++)
			{
				if (_keys[i].tangentMode == SmoothTangentMode)
				{
					SmoothTangents(i, 0f);
				}
			}
		}

		// Slope through the neighbours; flat at the first and last keys.
		private float SmoothSlope(int index)
		{
			if (index <= 0 || index >= _keys.Count - 1)
			{
				return 0f;
			}
			Keyframe prev = _keys[index - 1];
			Keyframe next = _keys[index + 1];
			float dt = next.time - prev.time;
			if (dt <= 0f)
			{
				return 0f;
			}
			return (next.value - prev.value) / dt;
		}

		private static int CompareTime(Keyframe a, Keyframe b)
		{
			return a.time.CompareTo(b.time);
		}
	}
}
