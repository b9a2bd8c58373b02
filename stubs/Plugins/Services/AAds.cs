// Stand-in for the Android ads bridge AAds: PlayHaven placements and Tapjoy. No ad network is reached,
// so no content is ever shown and nothing calls back: every call is recorded in ServiceLog and printed.
public static class AAds
{
	public static class PlayHaven
	{
		public static void Init(string gameObjectName)
		{
			ServiceLog.Record("PlayHaven", "Init", gameObjectName);
		}

		public static void Show(string placement)
		{
			ServiceLog.Record("PlayHaven", "Show", placement);
		}

		public static void ReportResolution(string resolution)
		{
			ServiceLog.Record("PlayHaven", "ReportResolution", resolution);
		}
	}

	public static class Tapjoy
	{
		public static void ShowFeaturedApp()
		{
			ServiceLog.Record("Tapjoy", "ShowFeaturedApp");
		}

		public static void ActionComplete(string actionId)
		{
			ServiceLog.Record("Tapjoy", "ActionComplete", actionId);
		}
	}
}
