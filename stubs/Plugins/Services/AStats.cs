// Stand-in for the Android statistics bridge AStats: Flurry analytics and MobileAppTracking install/action
// tracking. Nothing leaves the machine: every call is recorded in ServiceLog and printed.
public static class AStats
{
	public static class Flurry
	{
		public static void LogEvent(string eventName, params string[] keyValues)
		{
			ServiceLog.Record("Flurry", "LogEvent", eventName, keyValues);
		}

		public static void LogEventTimed(string eventName, params string[] keyValues)
		{
			ServiceLog.Record("Flurry", "LogEventTimed", eventName, keyValues);
		}

		public static void EndTimedEvent(string eventName)
		{
			ServiceLog.Record("Flurry", "EndTimedEvent", eventName);
		}
	}

	public static class MobileAppTracking
	{
		public static void TrackAction(string action)
		{
			ServiceLog.Record("MobileAppTracking", "TrackAction", action);
		}

		public static void TrackAction(string action, string[] items)
		{
			ServiceLog.Record("MobileAppTracking", "TrackAction", action, items);
		}
	}
}
