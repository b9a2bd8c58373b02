// Stand-in for the Unity engine: Screen, SystemInfo and QualitySettings of a headless landscape phone.
using System;
using System.IO;

namespace UnityEngine
{
	public enum ScreenOrientation
	{
		Unknown = 0,
		Portrait = 1,
		PortraitUpsideDown = 2,
		LandscapeLeft = 3,
		Landscape = 3,
		LandscapeRight = 4,
		AutoRotation = 5
	}

	public sealed class Screen
	{
		static int _width = 960;
		static int _height = 640;

		public static int width { get { return _width; } }
		public static int height { get { return _height; } }
		public static float dpi { get { return 160f; } }
		public static bool fullScreen = true;
		public static ScreenOrientation orientation = ScreenOrientation.LandscapeLeft;
		public static bool autorotateToPortrait;
		public static bool autorotateToPortraitUpsideDown;
		public static bool autorotateToLandscapeLeft = true;
		public static bool autorotateToLandscapeRight = true;
		public static int sleepTimeout = -2;

		// The host may pick another screen size.
		public static void SetResolution(int width, int height, bool fullscreen)
		{
			if (width > 0)
				_width = width;
			if (height > 0)
				_height = height;
			fullScreen = fullscreen;
		}

		internal static void SetSize(int width, int height) { SetResolution(width, height, true); }
	}

	public sealed class SystemInfo
	{
		static string _deviceId;
		static string _deviceIdPath;

		public static string deviceModel { get { return "Headless"; } }
		public static string deviceName { get { return Environment.MachineName; } }
		public static string operatingSystem { get { return "Headless " + Environment.OSVersion.VersionString; } }
		public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
		public static int processorCount { get { return Environment.ProcessorCount; } }

		// An id made once per data folder and kept there, as a device keeps its own.
		public static string deviceUniqueIdentifier
		{
			get
			{
				string path = Path.Combine(Application.persistentDataPath, "device-id.txt");
				if (_deviceId == null || _deviceIdPath != path)
				{
					_deviceIdPath = path;
					_deviceId = null;
					if (File.Exists(path))
						_deviceId = File.ReadAllText(path).Trim();
					if (string.IsNullOrEmpty(_deviceId))
					{
						_deviceId = Guid.NewGuid().ToString("N");
						File.WriteAllText(path, _deviceId);
					}
				}
				return _deviceId;
			}
		}
	}

	public sealed class QualitySettings
	{
		static readonly string[] _names = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
		static int _level = 3;

		public static int antiAliasing;
		public static int vSyncCount = 1;
		public static int pixelLightCount = 1;
		public static int masterTextureLimit;
		public static string[] names { get { return (string[])_names.Clone(); } }
		public static int GetQualityLevel() { return _level; }
		public static void SetQualityLevel(int index) { SetQualityLevel(index, true); }
		public static void SetQualityLevel(int index, bool applyExpensiveChanges)
		{
			_level = Math.Max(0, Math.Min(_names.Length - 1, index));
		}
	}
}
