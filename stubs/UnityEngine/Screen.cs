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
		public static bool fullScreen = true;
		public static ScreenOrientation orientation = ScreenOrientation.LandscapeLeft;
		public static bool autorotateToPortrait;
		public static bool autorotateToPortraitUpsideDown;
		public static bool autorotateToLandscapeLeft = true;
		public static bool autorotateToLandscapeRight = true;
		public static int sleepTimeout = -2;
	}

	public sealed class SystemInfo
	{
		static string _deviceId;
		static string _deviceIdPath;

		public static string deviceModel { get { return "Headless"; } }
		public static string operatingSystem { get { return "Headless " + Environment.OSVersion.VersionString; } }
	}

	public sealed class QualitySettings
	{
		static readonly string[] _names = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
		static int _level = 3;

		public static int antiAliasing;
		public static int vSyncCount = 1;
		public static int pixelLightCount = 1;
		public static int masterTextureLimit;
	}
}
