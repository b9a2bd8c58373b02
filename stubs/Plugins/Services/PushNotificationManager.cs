// Stand-in for the game's push-notification wrapper PushNotificationManager. No push service is reached:
// registering and unregistering are recorded in ServiceLog (service "PushNotifications") and printed.
using UnityEngine;

public class PushNotificationManager : MonoBehaviour
{
	private static PushNotificationManager _instance;

	public static PushNotificationManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(PushNotificationManager)) as PushNotificationManager;
				if (_instance == null)
				{
					GameObject managerObject = new GameObject("PushNotificationManager");
					DontDestroyOnLoad(managerObject);
					_instance = managerObject.AddComponent<PushNotificationManager>();
				}
			}
			return _instance;
		}
	}

	public void RegisterForPushNotification()
	{
		ServiceLog.Record("PushNotifications", "RegisterForPushNotification");
	}

	public void UnRegisterForPushNotification()
	{
		ServiceLog.Record("PushNotifications", "UnRegisterForPushNotification");
	}
}
