// Stand-in for AJavaTools.GameInfo, the Android package-information bridge: the version name of the
// running app, here the version of the program that hosts the game.
using System.Reflection;

namespace AJavaTools
{
	public static class GameInfo
	{
		public static string GetVersionName()
		{
			Assembly app = Assembly.GetEntryAssembly() ?? typeof(GameInfo).Assembly;
			// Here this gives three dotted numbers such as "1.2.0". On Android the version name is
			// whatever text the manifest sets.
			return app.GetName().Version.ToString(3);
		}
	}
}
