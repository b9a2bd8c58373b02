// Stand-in for the Unity engine: Debug (the log goes to standard output), Gizmos and GUI (nothing is drawn headless).
using System;

namespace UnityEngine
{
	public sealed class Debug
	{
		static readonly object _lock = new object();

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
		public static void LogWarning(object message) { Write("Warning: ", message, null); }
		public static void LogWarning(object message, Object context) { Write("Warning: ", message, context); }
		public static void LogError(object message) { Write("Error: ", message, null); }
		public static void LogException(Exception exception) { Write("Exception: ", exception, null); }
	}

	// Editor drawing aids: nothing is drawn headless.
	public sealed class Gizmos
	{
		public static Color color = Color.white;

		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawCube(Vector3 center, Vector3 size) { }
	}

	// The immediate-mode GUI: the game only names the type.
	public class GUI
	{
	}
}
