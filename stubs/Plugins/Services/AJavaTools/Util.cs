// Stand-in for AJavaTools.Util, the Android utility bridge. IsFirstLaunch is true when asked on the app's first run on this
// device's data (no marker file in Application.persistentDataPath yet; the ask writes it). The game asks once a launch (the boot
// screen), so nothing is kept in memory: a restart of the game in the same process sees the marker as a new process would.
using System.IO;
using UnityEngine;

namespace AJavaTools
{
	public static class Util
	{
		private const string _launchedMarker = "launched.marker";

		public static bool IsFirstLaunch()
		{
			string dataPath = Application.persistentDataPath;
			string marker = Path.Combine(dataPath, _launchedMarker);
			if (File.Exists(marker))
			{
				return false;
			}
			Directory.CreateDirectory(dataPath);
			File.WriteAllText(marker, System.DateTime.UtcNow.ToString("o"));
			return true;
		}
	}
}
