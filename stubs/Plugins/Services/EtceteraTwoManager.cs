// Stand-in for the Prime31 EtceteraTwo plug-in's EtceteraTwoManager: its local-notification event.
// Scheduled notifications never fire here (the game is not relaunched by them), so it is never raised.
using System;
using UnityEngine;

public class EtceteraTwoManager : MonoBehaviour
{
	public static event Action<string> localNotificationReceived;
}
