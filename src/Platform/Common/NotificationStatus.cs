/**
 * The player's answer about notifications, kept in PlayerPrefs "PushNotificationEnabled".
 */
public enum NotificationStatus
{
	Disabled = 0,
	Enabled = 1,
	Unanswered = 2
}
