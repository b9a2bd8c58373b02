// Stand-in for the Unity engine: Time, advanced by the host's frame step (headless).
namespace UnityEngine
{
	public sealed class Time
	{
		internal static float _unscaledDelta;
		internal static float _delta;
		internal static float _time;
		internal static float _realtime;
		internal static int _frameCount;
		static float _timeScale = 1f;

		public static float deltaTime { get { return _delta; } }
		public static float unscaledDeltaTime { get { return _unscaledDelta; } }
		public static float time { get { return _time; } }
		public static float realtimeSinceStartup { get { return _realtime; } }
		public static int frameCount { get { return _frameCount; } }
		public static float timeScale { get { return _timeScale; } set { _timeScale = value < 0f ? 0f : value; } }
	}
}
