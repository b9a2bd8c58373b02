// Popups, rate-me, local notifications and ads.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class PopupTests
{
	[Fact]
	public void APopupOpenedByAConfirmHandlerStaysAndASameTitledOneIsRefused()
	{
		using (TestGame game = TestGame.OnMap())
		{
			PopupManager popups = PopupManager.Instance;
			// The handler is attached before any popup opens. Confirming the first popup opens
			// "Second" from inside the confirm event.
			popups.EventPopupConfirmed += delegate { popups.ShowSimplePopup("Second", "opened by the handler", PopupManager.PopupType.Medium); };
			popups.ShowConfirmationPopup("First", "confirm?", PopupManager.PopupType.Small, "buttonYes", "buttonNo");
			// A second confirmation with the same title is refused, so the dump holds a single
			// PopupSmall(Clone) line.
			popups.ShowConfirmationPopup("First", "again", PopupManager.PopupType.Small, "buttonYes", "buttonNo");
			game.Run("wait 0.5");
			Assert.Single(game.Screen().Split('\n'), line => line.Trim() == "PopupSmall(Clone)");
			// ButtonOne confirms the small popup. It closes, while the popup opened by the handler
			// stays. Closing that one leaves WindowManager with no window.
			game.Run("tap PopupSmall(Clone)/ButtonOne", "wait 1");
			string screen = game.Screen();
			Assert.DoesNotContain("PopupSmall(Clone)", screen);
			Assert.Contains("PopupMedium(Clone)/Title: \"Second\"", screen);
			game.Run("tap PopupMedium(Clone)/ButtonOne", "wait 1");
			Assert.DoesNotContain("PopupMedium(Clone)", game.Screen());
			Assert.Null(WindowManager.Instance.Window);
		}
	}

	[Fact]
	public void PauseSchedulesTheNotificationsAndResumeCancelsThem()
	{
		// a player who said yes to notifications
		using (TestGame game = new TestGame(null, false))
		{
			// ButtonOne answers the first-launch popup before the usual start path to the map.
			game.Run("wait 0.5", "tap Popup(Clone)/ButtonOne", "wait 3", "touch", "wait 1");
			ServiceLog.Clear();
			game.Run("pause");
			// The quest end is read just after the pause. The first parameter, compared as
			// seconds, must be within 1 of it. The expiry reminder sits 7200 before it, so a quest
			// end of 86400 gives 79200.
			int questEnd = QuestsManager.Instance.GetSecondsUntilQuestEnd();
			List<ServiceCall> scheduled = ServiceLog.Calls.Where(c => c.Call == "scheduleLocalNotification").ToList();
			Assert.Contains(scheduled, c => c.Parameters[0] == "259200" && c.Parameters[1] == "The crowd misses you, gladiator! Come back to the arena.");
			Assert.Contains(scheduled, c => Math.Abs(long.Parse(c.Parameters[0]) - questEnd) <= 1 && c.Parameters[1] == "New challenges are waiting for you in the arena!");
			Assert.Contains(scheduled, c => Math.Abs(long.Parse(c.Parameters[0]) - (questEnd - 7200)) <= 1 && c.Parameters[1] == "Your challenges are about to expire. Finish them now!");
			Assert.Contains(scheduled, c => c.Parameters[1] == "Win a battle today to boost your daily bonus!");
			Assert.All(scheduled, c => Assert.Equal("Play", c.Parameters[2]));

			ServiceLog.Clear();
			game.Run("resume");
			// Resuming cancels every scheduled local notification at once.
			Assert.Contains(ServiceLog.Calls, c => c.Service == "LocalNotifications" && c.Call == "cancelAllLocalNotifications");

			// notifications switched off in the options: a pause schedules none
			game.Run("tap WorldMapUIController/AnchorLeft/ButtonOptions", "wait 0.5", "tap Options/List/Settings/ButtonGame", "tap Options/ButtonOk", "wait 0.5");
			Assert.False(SettingsManager.Instance.PushNotificationsEnabled);
			ServiceLog.Clear();
			game.Run("pause", "resume");
			Assert.DoesNotContain(ServiceLog.Calls, c => c.Call == "scheduleLocalNotification");
		}
	}

	[Fact]
	public void TheRateMeAlertAnsweredYesIsRecordedAndNotAskedAgain()
	{
		using (TestGame game = TestGame.OnMap())
		{
			// a win over the rate-me enemy (Varro) asks on the map
			ServiceLog.Clear();
			// The log is cleared before the win, so exactly one rate-me alert is counted for it.
			game.WinFight();
			game.BackToMap();
			Assert.Single(ServiceLog.Calls, c => c.Call == "ShowAlert" && c.Parameters[1] == "OnRateMeAlert");
			// yes opens the store's page; back after the time the data asks for, the game counts as rated
			string log = game.Run("answer 1", "pause", "wait 6", "resume");
			Assert.Contains("OpenURL: market://details?id=", log);
			Assert.Equal(1, PlayerPrefs.GetInt("AppRated"));
			Assert.Contains(ServiceLog.Calls, c => c.Call == "LogEvent" && c.Parameters[0] == "Game_Rated");

			// After the game is rated, a further win shows no alert at all.
			ServiceLog.Clear();
			game.WinFight();
			game.BackToMap();
			Assert.DoesNotContain(ServiceLog.Calls, c => c.Call == "ShowAlert");
		}
	}

	[Fact]
	public void TheGameLaunchPlacementIsShownAtStartOnly()
	{
		// The log is cleared before the game starts, so the launch placement's Show is counted.
		// ReloadState must not add a second one.
		ServiceLog.Clear();
		using (TestGame game = TestGame.OnMap())
		{
			Assert.Single(ServiceLog.Calls, c => c.Service == "PlayHaven" && c.Call == "Show" && c.Parameters[0] == "game_launch");
			game.Run("tap WorldMapUIController/AnchorLeft/ButtonOptions", "wait 0.5", "tap Options/ButtonOk", "wait 0.5");
			GameManager.Instance.ReloadState();
			game.Run("wait 1");
			Assert.Single(ServiceLog.Calls, c => c.Service == "PlayHaven" && c.Call == "Show" && c.Parameters[0] == "game_launch");
		}
	}
}
