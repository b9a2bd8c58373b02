// Stand-in for the Unity engine: Debug (the log goes to standard output), Gizmos and GUI (nothing is drawn headless).
using System;

namespace UnityEngine
{
	public sealed class Debug
	{
		static readonly object _lock = new object();

		public static bool isDebugBuild { get { return false; } }

		static string Text(object message)
		{
			return message == null ? "Null" : message.ToString();
		}

		static void Write(string prefix, object message, Object context)
		{
			string line = prefix + Text(message);
			if (!Object.IsNull(context))
				line += " (" + context.name + ")";
			lock (_lock)
				Console.WriteLine(line);
		}

		public static void Log(object message) { Write("", message, null); }
		public static void Log(object message, Object context) { Write("", message, context); }
		public static void LogFormat(string format, params object[] args) { Write("", string.Format(format, args), null); }
		public static void LogWarning(object message) { Write("Warning: ", message, null); }
		public static void LogWarning(object message, Object context) { Write("Warning: ", message, context); }
		public static void LogWarningFormat(string format, params object[] args) { Write("Warning: ", string.Format(format, args), null); }
		public static void LogError(object message) { Write("Error: ", message, null); }
		public static void LogError(object message, Object context) { Write("Error: ", message, context); }
		public static void LogErrorFormat(string format, params object[] args) { Write("Error: ", string.Format(format, args), null); }
		public static void LogException(Exception exception) { Write("Exception: ", exception, null); }
		public static void LogException(Exception exception, Object context) { Write("Exception: ", exception, context); }

		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
		public static void Break() { }
	}

	// Editor drawing aids: nothing is drawn headless.
	public sealed class Gizmos
	{
		public static Color color = Color.white;

		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawRay(Vector3 from, Vector3 direction) { }
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
	}

	// The immediate-mode GUI: the game only names the type.
	public class GUI
	{
	}
}
