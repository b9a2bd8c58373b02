// Stand-in for AJavaTools.Properties, the Android build-properties bridge. This is the Google Play build
// ("google"); its build tag is the hosting program's informational version; no Tapjoy pay-per-action id
// is configured for it.
using System.Reflection;

namespace AJavaTools
{
	public static class Properties
	{
		public static string GetBuildType()
		{
			return "google";
		}

		public static string GetBuildTag()
		{
			Assembly app = Assembly.GetEntryAssembly() ?? typeof(Properties).Assembly;
			AssemblyInformationalVersionAttribute version = app.GetCustomAttribute<AssemblyInformationalVersionAttribute>();
			return version != null ? version.InformationalVersion : app.GetName().Version.ToString();
		}

		public static string GetTapjoyPPASubscription()
		{
			return string.Empty;
		}
	}
}
