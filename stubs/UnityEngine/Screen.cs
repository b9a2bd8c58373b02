// Stand-in for the Unity engine: Screen, SystemInfo and QualitySettings of a headless landscape phone.
using System;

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
		/// <summary>
		/// Fixed at 960 by 640 in this stub, unlike Unity, which reports the actual screen
		/// resolution.
		/// </summary>
		static int _width = 960;
		static int _height = 640;

		public static int width { get { return _width; } }
		public static int height { get { return _height; } }
		public static bool autorotateToPortrait;
		public static bool autorotateToPortraitUpsideDown;
		public static bool autorotateToLandscapeLeft = true;
		public static bool autorotateToLandscapeRight = true;
	}

	public sealed class SystemInfo
	{
		public static string deviceModel { get { return "Headless"; } }
		public static string operatingSystem { get { return "Headless " + Environment.OSVersion.VersionString; } }
	}

	public sealed class QualitySettings
	{
		public static int antiAliasing;
	}
}
