// The boot screen, the save across runs and the analytics.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test builds its own TestGame and disposes it. The tests that check logged calls clear
/// ServiceLog first, so calls from earlier steps or tests don't count.
/// </summary>
public class BootTests
{
	// An address on this machine where nothing listens.
	static string ClosedPort()
	{
		// Port 0 lets the system pick a free loopback port. Stopping the listener at once leaves
		// nothing listening there, so the game's requests to the returned URL get no answer.
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return "http://127.0.0.1:" + port;
	}

	static string SavePath
	{
		// The game's save file. The flipped-byte test reads and rewrites it directly.
		get { return Path.Combine(Application.persistentDataPath, "savegame.bin"); }
	}

	[Fact]
	public void BootChecksTheServerAsksForPushOnFirstLaunchAndStartsTheMap()
	{
		// The other tests pass the update server's URL as the first argument: a closed port, or a
		// temp folder's file URI. Here it is null.
		using (TestGame game = new TestGame(null, false))
		{
			game.Run("wait 0.5");
			string screen = game.Screen();
			Assert.Contains("scene: Boot", screen);
			Assert.Contains("Popup(Clone)/Title: \"Notifications\"", screen);
			// The boot stays in BOOT until the popup is answered. ButtonOne enables notifications,
			// which are stored in PlayerPrefs as the NotificationStatus.Enabled value.
			Assert.Equal(GameManager.State.BOOT, game.State);
			game.Run("tap Popup(Clone)/ButtonOne", "wait 2");
			Assert.Equal(GameManager.State.WORLD_MAP, game.State);
			Assert.Equal((int)NotificationStatus.Enabled, PlayerPrefs.GetInt("PushNotificationEnabled"));

			// the next launch asks no more
			game.Run("pause");
			// No tap follows, so reaching WORLD_MAP after the restart shows the Notifications
			// popup did not open again.
			game.Restart();
			game.Run("wait 2");
			Assert.Equal(GameManager.State.WORLD_MAP, game.State);
		}
	}

	[Fact]
	public void WithTheServerStoppedTheBootShowsNoInternetAndPlaysOfflineOnOk()
	{
		// Nothing listens at ClosedPort, so the version request fails and No connection comes
		// first. Its ButtonOne leads to the Notifications question, and ButtonTwo there still
		// reaches the map.
		using (TestGame game = new TestGame(ClosedPort(), false))
		{
			game.Run("wait 0.5");
			string screen = game.Screen();
			Assert.Contains("Popup(Clone)/Title: \"No connection\"", screen);
			Assert.Equal(GameManager.State.BOOT, game.State);
			game.Run("tap Popup(Clone)/ButtonOne", "wait 0.5");
			Assert.Contains("Popup(Clone)/Title: \"Notifications\"", game.Screen());
			game.Run("tap Popup(Clone)/ButtonTwo", "wait 2");
			Assert.Equal(GameManager.State.WORLD_MAP, game.State);
		}
	}

	// The version file's fields: a newer required version stops the game and opens the update page.
	[Fact]
	public void ARequiredUpdateShowsItsPopupAndQuitsForTheUpdate()
	{
		// A unique temp folder serves as the server through its file URI. The version file's name
		// carries AppManager.BUILD_ID.
		string server = Path.Combine(Path.GetTempPath(), "game-server-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(server);
		// The required field is what this file has and the later test's file lacks; that test gets
		// "Update available" instead.
		File.WriteAllText(Path.Combine(server, "version_" + AppManager.BUILD_ID), "version=9.0\nrequired=9.0\nurl=market://details?id=arena\n");
		using (TestGame game = new TestGame(new Uri(server).AbsoluteUri, false))
		{
			game.Run("wait 0.5");
			Assert.Contains("Popup(Clone)/Title: \"Update required\"", game.Screen());
			game.Run("tap Popup(Clone)/ButtonOne", "wait 0.5");
			Assert.Contains("market://details?id=arena", EngineHost.OpenedUrls);
			// Quitting is only recorded through EngineHost, and the state never leaves BOOT.
			Assert.True(EngineHost.QuitRequested);
			Assert.Equal(GameManager.State.BOOT, game.State);
		}
		Directory.Delete(server, true);
	}

	[Fact]
	public void AWonFightABoughtItemAndASettingAreThereAfterARestart()
	{
		// WinFirstFight returns a game whose first battle is already won. LaunchTime is 1 here and
		// 2 after the restart, so it counts launches of the saved profile.
		using (TestGame game = TestGame.WinFirstFight())
		{
			game.BackToMap();
			PlayerProfile profile = GameManager.Instance.PlayerProfile;
			Assert.Equal(1, profile.LaunchTime);
			// This mastery, and the currency, XP, attack and sound setting read below before
			// quitting, are compared after the restart, so each must come back from the save.
			WorldMapActData.CombatData.EventMasteryLevel mastery = WorldMapManager.Instance.EventsList["Battle1"].MasteryLevel;
			Assert.NotEqual(WorldMapActData.CombatData.EventMasteryLevel.None, mastery);

			// bought (and equipped) as the store buys it
			StoreData weapon = null;
			// The loop keeps the last match: a weapon not owned yet, priced only in soft currency
			// the player can already pay, with no hard-currency or in-app price.
			foreach (StoreData data in GameManager.Instance.StoreDatabase)
				if (data.ItemData is ItemWeapon && !profile.PlayerInventory.HasEquippableItem(data.ItemData) && data.BuyCost.SoftCurrency > 0
					&& data.BuyCost.SoftCurrency <= profile.CurrentSoftCurrency && data.BuyCost.HardCurrency == 0 && !data.IapCost.IsValid())
					weapon = data;
			Assert.NotNull(weapon);
			// Passing true here is followed by the check that the weapon is equipped. After the
			// restart it is looked up again through ItemDatabase by its Id.
			BuyHelperFactory.Instance.Create(BuyHelper.ScreenID.Store).BuyItem(weapon, true);
			Assert.True(profile.IsEquipped(weapon.ItemData));

			// One tap on ButtonSound turns sound effects off; SFXEnabled is false both now and
			// after the restart.
			game.Run("tap WorldMapUIController/AnchorLeft/ButtonOptions", "wait 1", "tap Options/List/Settings/ButtonSound", "wait 0.5", "tap Options/ButtonOk", "wait 1");
			Assert.False(SettingsManager.Instance.SFXEnabled);

			int softCurrency = profile.CurrentSoftCurrency;
			int xp = profile.CurrentXp;
			float attack = profile.PlayerConfig.Stats.TotalAttackPower;
			// the player quits from the map: back, then yes
			game.Run("back", "wait 1", "tap PopupSmall(Clone)/ButtonOne", "wait 0.5");
			Assert.True(EngineHost.QuitRequested);

			// Cleared here so the reports below come only from the relaunch and the replayed
			// fight.
			ServiceLog.Clear();
			game.Restart();
			game.Run("wait 2");
			Assert.Equal(GameManager.State.WORLD_MAP, game.State);
			profile = GameManager.Instance.PlayerProfile;
			Assert.Equal(2, profile.LaunchTime);
			Assert.Equal(softCurrency, profile.CurrentSoftCurrency);
			Assert.Equal(xp, profile.CurrentXp);
			Assert.True(profile.PlayerInventory.HasEquippableItem(weapon.ItemData));
			Assert.True(profile.IsEquipped(GameManager.Instance.ItemDatabase[weapon.ItemData.Id]));
			Assert.Equal(attack, profile.PlayerConfig.Stats.TotalAttackPower);
			Assert.Equal(mastery, WorldMapManager.Instance.EventsList["Battle1"].MasteryLevel);
			Assert.Equal(WorldMapEventData.WorldMapEventState.Completed, WorldMapManager.Instance.EventsList["Battle1"].State);
			// Battle1 completed leaves Battle2 enabled, and both states must survive the restart.
			Assert.Equal(WorldMapEventData.WorldMapEventState.Enabled, WorldMapManager.Instance.EventsList["Battle2"].State);
			Assert.False(SettingsManager.Instance.SFXEnabled);
			// the achievements' counters: the unlocked ones are reported again on load; a replay is a victory but not a new one
			Assert.Equal(new[] { "100" }, AchievementTests.Reports("ReportAchievement", "achievement.first_victory"));
			game.Run("touch", "wait 1");
			game.WinFight();
			// Each list holds a single value because the log was cleared at the relaunch.
			// victories is 2, and victories10 reports 20: 2 of 10 victories as a share of 100.
			Assert.Equal(new[] { "2" }, AchievementTests.Reports("ReportScore", "leaderboard.victories"));
			Assert.Equal(new[] { "1" }, AchievementTests.Reports("ReportScore", "leaderboard.unique_victories"));
			Assert.Equal(new[] { "20" }, AchievementTests.Reports("ReportAchievement", "achievement.victories10"));
		}
	}

	[Fact]
	public void ASaveWithAFlippedByteIsRefusedAndANewProfileStarts()
	{
		using (TestGame game = new TestGame())
		{
			game.Run("wait 2");
			PlayerProfile profile = GameManager.Instance.PlayerProfile;
			int newSoftCurrency = profile.CurrentSoftCurrency;
			profile.AddSoftCurrency(1234);
			// Written now, so savegame.bin exists with the extra 1234 before its bytes are
			// changed.
			GameManager.Instance.SaveImmediately();
			game.Run("pause");

			byte[] bytes = File.ReadAllBytes(SavePath);
			// XOR with 0x01 flips the lowest bit of the middle byte. The LoadFromBinary call after
			// it returning null shows the whole file is refused before any restart.
			bytes[bytes.Length / 2] ^= 0x01;
			File.WriteAllBytes(SavePath, bytes);
			Assert.Null(SaveDocument.LoadFromBinary(SavePath, System.Text.Encoding.ASCII.GetBytes("G1ad14t0rSaveKey")));

			game.Restart();
			string log = game.Run("wait 2");
			Assert.Contains("the save file is damaged", log);
			Assert.Equal(GameManager.State.WORLD_MAP, game.State);
			// The start value, not start plus 1234, so nothing of the damaged save was kept.
			Assert.Equal(newSoftCurrency, GameManager.Instance.PlayerProfile.CurrentSoftCurrency);
			// the new profile is saved whole again
			Assert.NotNull(SaveDocument.LoadFromBinary(SavePath, System.Text.Encoding.ASCII.GetBytes("G1ad14t0rSaveKey")));
		}
	}

	[Fact]
	public void AnalyticsHoldTheSessionStartAndTheFightsEvents()
	{
		// Cleared before the game is made, so this launch's SessionStart is in the log along with
		// the events of the fight WinFirstFight plays.
		ServiceLog.Clear();
		using (TestGame game = TestGame.WinFirstFight())
		{
			Assert.True(Logged("SessionStart"));
			Assert.True(Logged("Combat_Started"));
			Assert.True(Logged("Combat_Gear"));
			Assert.True(Logged("Combat_Completed"));
		}
	}

	// leaving the store by its back button logs the store session
	[Fact]
	public void AStoreVisitIsLogged()
	{
		using (TestGame game = new TestGame())
		{
			game.Run("wait 2", "touch", "wait 1", "tap WorldMapUIController/AnchorRight/ButtonStore", "wait 1", "tap StoreMain/Filter/ButtonFilterBg", "wait 1");
			Assert.Equal(GameManager.State.STORE, game.State);
			// Cleared only once in STORE, so Store_Stats must come from the tap below.
			ServiceLog.Clear();
			game.Run("tap StoreMain/buttonBackAnchor/ButtonBack", "wait 1");
			Assert.Equal(GameManager.State.WORLD_MAP, game.State);
			Assert.True(Logged("Store_Stats"));
		}
	}

	// The cancel button is gone once the version request is over: the update question stays and its answer leads on.
	[Fact]
	public void AnUpdateQuestionCantBeCancelledAwayAndLaterPlaysOnWithTheBundleVersionLogged()
	{
		string server = Path.Combine(Path.GetTempPath(), "game-server-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(server);
		// version without a required field gives the optional "Update available" question.
		// bundles=1 is the value the Flurry check below expects.
		File.WriteAllText(Path.Combine(server, "version_" + AppManager.BUILD_ID), "version=9.0\nbundles=1\n");
		ServiceLog.Clear();
		using (TestGame game = new TestGame(new Uri(server).AbsoluteUri, false))
		{
			game.Run("wait 0.5", "tap DownloadController/ButtonCancel", "wait 0.5");
			Assert.Contains("Popup(Clone)/Title: \"Update available\"", game.Screen());
			// Two ButtonTwo taps reach the map with no URL opened, unlike the required-update
			// test.
			game.Run("tap Popup(Clone)/ButtonTwo", "wait 0.5", "tap Popup(Clone)/ButtonTwo", "wait 2");
			Assert.Equal(GameManager.State.WORLD_MAP, game.State);
			Assert.Empty(EngineHost.OpenedUrls);
		}
		Directory.Delete(server, true);
		// Each Checking_Version_Screen event must have "1" right after its "Next Data bundle
		// version" parameter. The loop passes when there are no such events, so Logged below
		// checks that at least one was sent.
		foreach (ServiceCall call in ServiceLog.Calls)
			if (call.Service == "Flurry" && call.Parameters[0] == "Checking_Version_Screen")
				Assert.Equal("1", call.Parameters[Array.IndexOf(call.Parameters, "Next Data bundle version") + 1]);
		Assert.True(Logged("Checking_Version_Screen"));
	}

	static bool Logged(string eventName)
	{
		return Count(eventName) > 0;
	}

	static int Count(string eventName)
	{
		// Counts Flurry calls whose first parameter is the event name. The Length check skips
		// calls that have no parameters.
		int count = 0;
		foreach (ServiceCall call in ServiceLog.Calls)
			if (call.Service == "Flurry" && call.Parameters.Length > 0 && call.Parameters[0] == eventName)
				count++;
		return count;
	}
}
