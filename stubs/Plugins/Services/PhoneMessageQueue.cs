// Stand-in for the phone's UnitySendMessage(gameObjectName, methodName, message): what the native
// plug-ins use to call back into the game. As on a phone, the message arrives on the main thread in a
// later frame (not inside the call that caused it), after the native side's second (a store dialog,
// a round trip): it is queued here and delivered, in order, to GameObject.Find(gameObjectName).SendMessage(methodName, message).
using System.Collections.Generic;
using UnityEngine;

internal class PhoneMessageQueue : MonoBehaviour
{
	private static PhoneMessageQueue _instance;

	// real seconds before a message arrives
	private const float Delay = 1f;

	private List<string[]> _messages = new List<string[]>();
	private List<float> _due = new List<float>();

	public static void Send(string gameObjectName, string methodName, string message)
	{
		if (_instance == null)
		{
			GameObject queueObject = new GameObject("PhoneMessageQueue");
			DontDestroyOnLoad(queueObject);
			_instance = queueObject.AddComponent<PhoneMessageQueue>();
		}
		_instance._messages.Add(new string[] { gameObjectName, methodName, message });
		_instance._due.Add(Time.realtimeSinceStartup + Delay);
	}

	// Delivers a message at once (used for the player's own answer to a native alert)
	public static void Deliver(string gameObjectName, string methodName, string message)
	{
		GameObject target = string.IsNullOrEmpty(gameObjectName) ? null : GameObject.Find(gameObjectName);
		if (target == null)
		{
			Debug.LogWarning("UnitySendMessage: object " + gameObjectName + " not found (" + methodName + ")");
			return;
		}
		target.SendMessage(methodName, message);
	}

	private void Update()
	{
		while (_messages.Count > 0 && _due[0] <= Time.realtimeSinceStartup)
		{
			string[] message = _messages[0];
			_messages.RemoveAt(0);
			_due.RemoveAt(0);
			Deliver(message[0], message[1], message[2]);
		}
	}

	private void OnDestroy()
	{
		if (ReferenceEquals(_instance, this))
		{
			_instance = null;
		}
	}
}
