// Stand-in for the Prime31 EtceteraTwo plug-in's EtceteraTwoBinding: local notifications. Each schedule and
// cancel is recorded in ServiceLog (service "LocalNotifications") with the seconds from now and the text;
// schedule returns the notification's id, as the phone does.
public static class EtceteraTwoBinding
{
	private static int _lastId;

	public static void cancelAllLocalNotifications()
	{
		ServiceLog.Record("LocalNotifications", "cancelAllLocalNotifications");
	}

	public static int scheduleLocalNotification(long secondsFromNow, string text, string action, int badgeCount, string sound, string launchImage)
	{
		_lastId++;
		ServiceLog.Record("LocalNotifications", "scheduleLocalNotification", secondsFromNow, text, action, badgeCount, sound, launchImage, _lastId);
		return _lastId;
	}

	public static int scheduleLocalNotification(long secondsFromNow, string text, string action, int badgeCount, string sound, string launchImage, string notificationId)
	{
		_lastId++;
		ServiceLog.Record("LocalNotifications", "scheduleLocalNotification", secondsFromNow, text, action, badgeCount, sound, launchImage, notificationId);
		return _lastId;
	}
}
