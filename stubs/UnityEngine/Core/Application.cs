// Stand-in for the Unity engine: Application (the game's Android build, headless; scenes are the ones the host registered).
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11
	}

	public enum NetworkReachability
	{
		NotReachable = 0,
		ReachableViaCarrierDataNetwork = 1,
		ReachableViaLocalAreaNetwork = 2
	}

	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}

	public sealed class Application
	{
		static string _persistentDataPath;

		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }

		// The setting GAME_DATA_DIR: where the save file and PlayerPrefs live (default: a folder under the user's home).
		public static string persistentDataPath
		{
			get
			{
				if (_persistentDataPath == null)
				{
					string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
					if (string.IsNullOrEmpty(dir))
						dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".gladiator");
					Directory.CreateDirectory(dir);
					_persistentDataPath = dir;
				}
				return _persistentDataPath;
			}
		}

		internal static void ResetSettings() { _persistentDataPath = null; }

		public static string loadedLevelName { get { return EngineHost._loadedLevelName; } }

		public static void LoadLevel(string name) { EngineHost.RequestLevel(name); }

		public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); EngineHost.OpenedUrls.Add(url); }
		public static void Quit() { Debug.Log("Application.Quit"); EngineHost.QuitRequested = true; }
	}
}
