// Stand-in for AJavaTools.Util, the Android utility bridge. IsFirstLaunch is true during the app's first run
// on this device's data (a marker file in Application.persistentDataPath, written on the first ask).
using System.IO;
using UnityEngine;

namespace AJavaTools
{
	public static class Util
	{
		private const string _launchedMarker = "launched.marker";

		private static string _checkedDataPath;

		private static bool _firstLaunch;

		public static bool IsFirstLaunch()
		{
			string dataPath = Application.persistentDataPath;
			if (_checkedDataPath != dataPath)
			{
				string marker = Path.Combine(dataPath, _launchedMarker);
				_firstLaunch = !File.Exists(marker);
				if (_firstLaunch)
				{
					Directory.CreateDirectory(dataPath);
					File.WriteAllText(marker, System.DateTime.UtcNow.ToString("o"));
				}
				_checkedDataPath = dataPath;
			}
			return _firstLaunch;
		}
	}
}
