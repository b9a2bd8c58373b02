// Stand-in for the Unity engine: Keyframe (headless, for the game's own code).

namespace UnityEngine
{
	// One key of an AnimationCurve: a value at a time, with the slopes coming in and going out.
	public struct Keyframe
	{
		private float _time;
		private float _value;
		private float _inTangent;
		private float _outTangent;
		private int _tangentMode;

		public Keyframe(float time, float value)
		{
			_time = time;
			_value = value;
			_inTangent = 0f;
			_outTangent = 0f;
			_tangentMode = 0;
		}

		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			_time = time;
			_value = value;
			_inTangent = inTangent;
			_outTangent = outTangent;
			_tangentMode = 0;
		}

		public float time { get { return _time; } set { _time = value; } }
		public float value { get { return _value; } set { _value = value; } }
		public float inTangent { get { return _inTangent; } set { _inTangent = value; } }
		public float outTangent { get { return _outTangent; } set { _outTangent = value; } }
		// 0: tangents as given; AnimationCurve.AddKey(time, value) marks its keys smooth (their tangents follow the neighbours).
		public int tangentMode { get { return _tangentMode; } set { _tangentMode = value; } }
	}
}
