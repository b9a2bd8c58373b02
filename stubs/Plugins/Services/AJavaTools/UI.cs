// Stand-in for AJavaTools.UI, the Android native-dialog bridge. A native alert is printed, recorded in
// ServiceLog and kept as the open alert until the player answers it: the host's `answer N` command calls
// UI.Answer(N) (1 positive, 2 negative, 3 neutral), which sends the game's named callback to its GameObject
// by UnitySendMessage with the button's number as text ("1", "2" or "3").
// The exit prompt is a native alert too: its positive answer quits the app, the others close it.
using UnityEngine;

namespace AJavaTools
{
	public static class UI
	{
		private static bool _alertOpen;

		private static string _gameObjectName;

		private static string _callbackName;

		// Button labels by number: 1 positive, 2 negative, 3 neutral; an empty label is no button
		private static string[] _buttons = new string[4];

		public static void ShowAlert(string gameObjectName, string callbackName, string title, string message, string positiveButton, string negativeButton, string neutralButton)
		{
			ServiceLog.Record("Alert", "ShowAlert", gameObjectName, callbackName, title, message, positiveButton, negativeButton, neutralButton);
			Open(gameObjectName, callbackName, title, message, positiveButton, negativeButton, neutralButton);
		}

		public static void ShowExitPrompt(string title, string message)
		{
			ServiceLog.Record("Alert", "ShowExitPrompt", title, message);
			Open(null, null, title, message, "Yes", "No", string.Empty);
		}

		// Host side: the player presses button 1 (positive), 2 (negative) or 3 (neutral) of the open alert.
		// Returns false (and leaves the alert open) when no alert is open or it has no such button.
		public static bool Answer(int button)
		{
			if (!_alertOpen)
			{
				Debug.LogWarning("[Alert] no native alert is open");
				return false;
			}
			if (button < 1 || button > 3 || string.IsNullOrEmpty(_buttons[button]))
			{
				Debug.LogWarning("[Alert] the open alert has no button " + button);
				return false;
			}
			_alertOpen = false;
			ServiceLog.Record("Alert", "Answer", button, _buttons[button]);
			if (_callbackName == null)
			{
				// The exit prompt: yes leaves the app
				if (button == 1)
				{
					// Unity ignores Application.Quit in the editor. There, unlike on a phone, a
					// positive answer only closes the prompt.
					Application.Quit();
				}
				return true;
			}
			PhoneMessageQueue.Deliver(_gameObjectName, _callbackName, button.ToString());
			return true;
		}

		private static void Open(string gameObjectName, string callbackName, string title, string message, string positiveButton, string negativeButton, string neutralButton)
		{
			_alertOpen = true;
			_gameObjectName = gameObjectName;
			_callbackName = callbackName;
			_buttons[1] = positiveButton;
			_buttons[2] = negativeButton;
			_buttons[3] = neutralButton;
			Debug.Log("[Alert] " + title + ": " + message + " [1: " + positiveButton + "] [2: " + negativeButton + "] [3: " + neutralButton + "]");
		}
	}
}
