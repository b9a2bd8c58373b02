/*
 * Schedules local notifications when the app is paused and cancels all pending ones when the app
 * starts or resumes. On pause the ApplicationDeactivated event fires. If notifications are
 * enabled, it then schedules a three-day return reminder, daily-bonus, quest and caravan
 * reminders, with timers read from other managers. Entries queued through AddNotification are
 * scheduled too, each at the number of seconds between its date and the current time. The queue
 * stays in place until ClearNotifications empties it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A queued entry for a notification at a fixed date; its Id is passed as the last scheduling
/// argument.
/// </summary>
public class Notification
{
	public string Id { get; set; }
	public DateTime Date { get; set; }
	public string Message { get; set; }
	public string ButtonText { get; set; }
}

public class Etcetera2ManagerWrapper : MonoBehaviour
{
	private const string _notificationAction = "localNotificationAction";
	private const string _notificationMessage3Days = "localNotificationMessage3Days";
	private const string _notificationMessageMissingDailyBonus = "localNotificationMissingDailyBonus";
	private const string _notificationMessageGetBoosted = "localNotificationMessageGetBoosted";
	private const string _notificationMessageQuestAboutToExpire = "localNotificationQuestAboutToExpire";
	private const string _notificationMessageQuestReset = "localNotificationQuestReset";
	private const string _notificationMessageCaravanAboutToEnable = "localNotificationCaravanAboutToEnable";
	private const string _notificationMessageCaravanEnabled = "localNotificationCaravanEnabled";

	/// <summary>
	/// All delays are in seconds: three days is 259200, one day 86400, two hours 7200 and four
	/// hours 14400.
	/// </summary>
	private const int _comeBackAfterTreeDaysTime = 3 * 24 * 60 * 60;
	private const int _oneDay = 24 * 60 * 60;
	private const int _twoHours = 2 * 60 * 60;
	private const int _fourHours = 4 * 60 * 60;
	private const int _hour2seg = 60 * 60;

	private string _notificationSound = "Data/Raw/notification.wav";

	public EventHandler ApplicationDeactivated;
	
	public List<Notification> _notifications;

	#region Instance Methods

	private static Etcetera2ManagerWrapper _instance;

	/// <summary>
	/// Gets and instance object.
	/// </summary>
	/// <value>The _ instance.</value>
	public static Etcetera2ManagerWrapper Instance
	{
		get
		{
			if ((_instance == null) || !_instance)
			{
				_instance = FindObjectOfType(typeof(Etcetera2ManagerWrapper)) as Etcetera2ManagerWrapper;
			}
			return _instance;
		}
	}

	private void Awake()
	{
		// The instance is claimed directly, and every pending local notification is cleared at
		// startup.
		_instance = this;
		EtceteraTwoBinding.cancelAllLocalNotifications();
		_notifications = new List<Notification>();
	}

	#endregion
	
	#region Unity Events
	
	private void Start()
	{
		// The handler is attached in Start, so a pause that arrives before Start schedules
		// nothing.
		ApplicationDeactivated += OnApplicationDeactivated;
	}
	
	#endregion
	
	#region EventLaunchers
	
	/// <summary>
	/// Unity passes true when the app goes to the background and false when it returns, and
	/// returning cancels every pending notification.
	/// </summary>
	public void OnApplicationPause(bool pause)
	{
		if (pause)
			OnApplicationDeactivated();
		else
			EtceteraTwoBinding.cancelAllLocalNotifications();
	}
	
	protected void OnApplicationDeactivated()
	{
		if (ApplicationDeactivated != null)
			ApplicationDeactivated(this, EventArgs.Empty);
	}
	
	#endregion
	
	#region EventHandlers
	
	private void OnApplicationDeactivated(object sender, EventArgs args)
	{
		if(SettingsManager.Instance.PushNotificationsEnabled)
		{
			// Clearing first means each pause leaves exactly the set scheduled below.
			EtceteraTwoBinding.cancelAllLocalNotifications();
			//come back after 3 days
			EtceteraTwoBinding.scheduleLocalNotification(_comeBackAfterTreeDaysTime, LocaleManager.GetString(_notificationMessage3Days), LocaleManager.GetString(_notificationAction), 0, _notificationSound, "Default-Landscape.png");

			// The bonus timers depend on server time, so these reminders are skipped until it has
			// loaded.
			if(TimeWrapper.Instance.IsServerTimeLoaded)
			{
				//daily bonus
				int secondsUntilNextBonus = WelcomeBackManager.Instance.GetSecondsUntilNextBonus(true);
				// If the player has boosted today, the reminder targets the following bonus, 4
				// hours ahead of it: with 10000 s until the next bonus, it fires at 10000 + 86400
				// - 14400 = 82000 s.
				if(WelcomeBackManager.Instance.HasPlayerBoostedToday())
				{
					if(secondsUntilNextBonus + _oneDay - _fourHours > 0)
					{
						EtceteraTwoBinding.scheduleLocalNotification(secondsUntilNextBonus + _oneDay - _fourHours, LocaleManager.GetString(_notificationMessageMissingDailyBonus), LocaleManager.GetString(_notificationAction), 0, _notificationSound, "Default-Landscape.png");
					}
				}
				else if(secondsUntilNextBonus - _fourHours > 0)
				{
					EtceteraTwoBinding.scheduleLocalNotification(secondsUntilNextBonus - _fourHours, LocaleManager.GetString(_notificationMessageGetBoosted), LocaleManager.GetString(_notificationAction), 0, _notificationSound, "Default-Landscape.png");
				}
			}

            //quests
		    int secondsUntilQuestEnd = QuestsManager.Instance.GetSecondsUntilQuestEnd();
		    // A value of zero or less skips both quest reminders. With 10000 s left, the expiry
		    // warning fires at 2800 s and the reset notice at 10000 s. With under two hours left,
		    // only the reset notice is scheduled.
		    if (secondsUntilQuestEnd > 0)
		    {
			    if (secondsUntilQuestEnd - _twoHours > 0)
			    {
				    EtceteraTwoBinding.scheduleLocalNotification(secondsUntilQuestEnd - _twoHours, LocaleManager.GetString(_notificationMessageQuestAboutToExpire),
					    LocaleManager.GetString(_notificationAction), 0, _notificationSound, "Default-Landscape.png");
			    }

			    if (secondsUntilQuestEnd > 0)
			    {
                    EtceteraTwoBinding.scheduleLocalNotification(secondsUntilQuestEnd, LocaleManager.GetString(_notificationMessageQuestReset),
                        LocaleManager.GetString(_notificationAction), 0, _notificationSound, "Default-Landscape.png");
			    }
		    }
		    

			if(TimeWrapper.Instance.IsServerTimeLoaded)
			{
				//caravan
				int secondsUntilCaravanEnd = WorldMapManager.Instance.GetSecondsUntilCaravanAvailable();
				// The caravan message is scheduled for the moment the caravan becomes available.
				if(secondsUntilCaravanEnd>0)
				{
					if(secondsUntilCaravanEnd>0)
					{
						EtceteraTwoBinding.scheduleLocalNotification(secondsUntilCaravanEnd, LocaleManager.GetString(_notificationMessageCaravanEnabled), LocaleManager.GetString(_notificationAction), 0, _notificationSound, "Default-Landscape.png");
					}
				}
			}
		    
            //schedule parsed notifications
            ScheduleNotifications();
		}
	}
	
	#endregion

    #region Private Methods
    /// <summary>
    /// The result is positive when dt1 is later than dt2, and the int cast truncates fractional
    /// seconds toward zero.
    /// </summary>
    private int GetDifInSeconds(DateTime dt1, DateTime dt2)
    {
        TimeSpan difTime = (dt1 - dt2);
        return (int)(difTime.TotalSeconds);
    }

    /// <summary>
    /// Schedules the notifications.
    /// </summary>
    private void ScheduleNotifications()
    {
        foreach (var notification in _notifications)
        {
            // Entries whose date has passed are skipped, but the queue is kept, so future entries
            // are rescheduled on every pause until they are cleared.
            var seconds = GetDifInSeconds(notification.Date, TimeWrapper.Instance.Now(true));
            if (seconds > 0)
            {
                // Queued entries pass an empty sound path, unlike the built-in reminders, and
                // attach their Id.
                EtceteraTwoBinding.scheduleLocalNotification(seconds, notification.Message, notification.ButtonText, 0, string.Empty,
                    "Default-Landscape.png",notification.Id);
            }
        }
    }
    #endregion

    #region Public Methods

    /// <summary>
    /// Clears the notifications queue
    /// </summary>
    public void ClearNotifications()
    {
        // This only removes queued entries; notifications already handed to the system stay until
        // the next cancel.
        _notifications.Clear();
    }

    /// <summary>
    /// Add to the notifications queue.
    /// </summary>
    /// <param name="id">notification id</param>
    /// <param name="date">notification date</param>
    /// <param name="message">notification message</param>
    /// <param name="buttonText">action button text</param>
    public void AddNotification(string id, DateTime date, string message, string buttonText)
    {
        var notification = new Notification();
        notification.Id = id;
        notification.Date = date;
        notification.Message = message;
        notification.ButtonText = buttonText;

        // Entries are appended without checking Id, so a repeated id is queued, and scheduled,
        // once per entry.
        _notifications.Add(notification);
    }
    #endregion
}
