// Stand-in for the Prime31 Etcetera plug-in's EtceteraManager: its push-notification event. No push
// service is reached here, so no remote notification ever arrives.
using System;
using System.Collections;
using UnityEngine;

public class EtceteraManager : MonoBehaviour
{
	public static event Action<Hashtable> remoteNotificationReceived;
}
