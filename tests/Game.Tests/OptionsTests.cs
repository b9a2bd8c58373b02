// The options screen, the graphics quality and the about text.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class OptionsTests
{
	/// <summary>
	/// This is the path prefix of the settings tab's buttons in the screen dump. Each toggle's
	/// current text is read from the dump under prefix + button + "/Image/Label".
	/// </summary>
	const string Settings = "Options/List/Settings/";

	// From the start to the map with the options open on their settings tab.
	static TestGame OpenOptions()
	{
		// The caller owns the returned game and must dispose it, as every test does with using.
		// The check needs the dump's "buttons:" header to be followed directly by
		// Options/TabSettings, and it strips carriage returns so the "\n" in the expected text
		// matches whatever line endings Screen() returns.
		TestGame game = new TestGame();
		game.Run("wait 3", "touch", "wait 1", "tap WorldMapUIController/AnchorLeft/ButtonOptions", "wait 0.5");
		Assert.Equal(GameManager.State.WORLD_MAP, game.State);
		Assert.Contains("buttons:\n  Options/TabSettings", game.Screen().Replace("\r", ""));
		return game;
	}

	// The sources of SoundManager playing that clip.
	static bool Playing(string clip)
	{
		// This looks at every AudioSource component on the SoundManager's object and is true if
		// any of them is playing a clip with that name. Sources with no clip are skipped before
		// the name is read.
		return SoundManager.Instance.GetComponents<AudioSource>().Any(s => s.isPlaying && s.clip != null && s.clip.name == clip);
	}

	[Fact]
	public void EachToggleChangesItsSettingAndKeepsItAfterARestart()
	{
		using (TestGame game = OpenOptions())
		{
			// the test's player said no to notifications at the first launch
			Assert.False(SettingsManager.Instance.PushNotificationsEnabled);
			// The log is cleared first, so the later RegisterForPushNotification check can only be
			// met by the ButtonGame tap below.
			ServiceLog.Clear();
			// Each tap flips one setting. Music, crowd, sound and intermission go from on to off,
			// and intermission is checked as BuyingConfirmation. Game goes from off to on and is
			// checked as PushNotificationsEnabled.
			game.Run("tap " + Settings + "ButtonMusic", "tap " + Settings + "ButtonCrowd", "tap " + Settings + "ButtonSound",
				"tap " + Settings + "ButtonIntermission", "tap " + Settings + "ButtonGame", "wait 0.5");
			Assert.False(SettingsManager.Instance.BGMEnabled);
			Assert.False(SettingsManager.Instance.CrowdFeedback);
			Assert.False(SettingsManager.Instance.SFXEnabled);
			Assert.False(SettingsManager.Instance.BuyingConfirmation);
			Assert.True(SettingsManager.Instance.PushNotificationsEnabled);
			Assert.Contains(ServiceLog.Calls, c => c.Service == "PushNotifications" && c.Call == "RegisterForPushNotification");
			Assert.Contains(Settings + "ButtonMusic/Image/Label: \"Off\"", game.Screen());
			Assert.Contains(Settings + "ButtonGame/Image/Label: \"On\"", game.Screen());

			// The restart replays the launch path to the options, so these asserts read the
			// settings back as they were stored rather than as they were held in memory.
			game.Restart();
			game.Run("wait 3", "touch", "wait 1", "tap WorldMapUIController/AnchorLeft/ButtonOptions", "wait 0.5");
			Assert.False(SettingsManager.Instance.BGMEnabled);
			Assert.False(SettingsManager.Instance.CrowdFeedback);
			Assert.False(SettingsManager.Instance.SFXEnabled);
			Assert.False(SettingsManager.Instance.BuyingConfirmation);
			Assert.True(SettingsManager.Instance.PushNotificationsEnabled);
			string screen = game.Screen();
			foreach (string toggle in new string[] { "ButtonMusic", "ButtonCrowd", "ButtonSound", "ButtonIntermission" })
				Assert.Contains(Settings + toggle + "/Image/Label: \"Off\"", screen);

			// and back: notifications off unregisters the push
			ServiceLog.Clear();
			// A second tap on the same toggle flips notifications back off, and that must
			// unregister the push.
			game.Run("tap " + Settings + "ButtonGame", "wait 0.2");
			Assert.False(SettingsManager.Instance.PushNotificationsEnabled);
			Assert.Contains(ServiceLog.Calls, c => c.Service == "PushNotifications" && c.Call == "UnRegisterForPushNotification");
		}
	}

	[Fact]
	public void MusicOffStopsTheMapMusicAndOnPlaysItAgain()
	{
		using (TestGame game = OpenOptions())
		{
			// The map's music is expected to be playing as soon as the options open. Two taps on
			// the music toggle must stop it and then start it again.
			Assert.True(Playing("MusicWorldMap"));
			game.Run("tap " + Settings + "ButtonMusic", "wait 0.2");
			Assert.False(Playing("MusicWorldMap"));
			game.Run("tap " + Settings + "ButtonMusic", "wait 0.2");
			Assert.True(Playing("MusicWorldMap"));
		}
	}

	[Fact]
	public void SoundOffSilencesTheEffects()
	{
		using (TestGame game = OpenOptions())
		{
			// With sound on, a tab switch plays OptionsSelect, which gives the baseline. The 0.05
			// wait is short, so the clip is still playing when it is checked.
			game.Run("tap Options/TabHelp", "wait 0.05");
			Assert.True(Playing("OptionsSelect"));
			// Sound is switched off in the same run. Neither that tap nor a later tab switch
			// leaves the clip playing, and PlaySoundEffect returns null even for a new clip.
			game.Run("tap Options/TabSettings", "tap " + Settings + "ButtonSound", "wait 0.05");
			Assert.False(Playing("OptionsSelect"));
			game.Run("tap Options/TabHelp", "wait 0.05");
			Assert.False(Playing("OptionsSelect"));
			Assert.Null(SoundManager.Instance.PlaySoundEffect(new AudioClip("Any", 1f), false));
			// The tab switch itself still worked while sound was off: the help tab's text is on
			// screen.
			Assert.Contains("Options/List/Help/Text: \"Tap a flag", game.Screen());
		}
	}

	// A purchase paid in coins, as the store's buy button starts it.
	static StoreData CoinItem()
	{
		// The item is the first store entry with no valid in-app cost that is not a one-time
		// consumable, is priced in coins only, and costs more than zero but no more than the
		// current purse. First throws if no entry qualifies.
		int purse = GameManager.Instance.PlayerProfile.CurrentSoftCurrency;
		return GameManager.Instance.StoreDatabase.First(s => !s.IapCost.IsValid() && !s.OneTimeConsumable && s.BuyCost.HardCurrency == 0
			&& s.BuyCost.SoftCurrency > 0 && s.BuyCost.SoftCurrency <= purse);
	}

	[Fact]
	public void BuyingConfirmationOffBuysAtOnce()
	{
		using (TestGame game = OpenOptions())
		{
			PlayerProfile profile = GameManager.Instance.PlayerProfile;
			int purse = profile.CurrentSoftCurrency;
			StoreData item = CoinItem();
			// ButtonIntermission switches BuyingConfirmation off, and ButtonOk closes the options.
			game.Run("tap " + Settings + "ButtonIntermission", "tap Options/ButtonOk", "wait 0.5");
			// The purchase is started the way the map's store button starts it. With confirmation
			// off, no small popup appears and the price is taken at once; for example, a purse of
			// 500 and a price of 200 leave 300.
			BuyHelperFactory.Instance.Create(BuyHelper.ScreenID.WorldMap).BuyItem(item);
			game.Run("wait 0.5");
			Assert.DoesNotContain("PopupSmall(Clone)/ButtonOne", game.Screen());
			Assert.Equal(purse - item.BuyCost.SoftCurrency, profile.CurrentSoftCurrency);
		}
	}

	[Fact]
	public void TheAboutTabShowsTheBuildsValues()
	{
		using (TestGame game = OpenOptions())
		{
			game.Run("tap Options/TabAbout", "wait 0.2");
			string screen = game.Screen();
			// The expected text is written "\\n" because the dump shows the newline as an escaped
			// backslash-n. The build tag only has to appear somewhere, and the settings buttons
			// must be gone because the about tab replaced them.
			Assert.Contains("Options/List/About/Text: \"Version " + AJavaTools.GameInfo.GetVersionName() + "\\nBuild " + AppManager.Instance.BuildInfo.BuildId, screen);
			Assert.Contains(AJavaTools.Properties.GetBuildTag(), screen);
			Assert.DoesNotContain(Settings + "ButtonMusic", screen);
		}
	}

	[Fact]
	public void TheOptionsOpenFromThePauseAndCloseBackToThePausedFight()
	{
		using (TestGame game = TestGame.OnMap())
		{
			game.StartFight();
			// Reaching the options from a fight goes through the HUD's pause button and then the
			// pause overlay's Options button.
			game.Run("tap UICamera/HUD/ButtonPause", "wait 0.5", "tap UICamera/PauseOverlay/Options", "wait 0.5");
			Assert.Contains("  Options/TabSettings", game.Screen());
			// ButtonOk must close the options back to the pause overlay. A DeltaTime of 0 shows
			// that the fight's time stays stopped.
			game.Run("tap " + Settings + "ButtonSound", "tap Options/ButtonOk", "wait 0.5");
			Assert.False(SettingsManager.Instance.SFXEnabled);
			string screen = game.Screen();
			Assert.DoesNotContain("Options/TabSettings", screen);
			Assert.Contains("UICamera/PauseOverlay/Resume", screen);
			Assert.True(TestGame.Combat.PauseOverlay.IsEnabled);
			Assert.Equal(0f, TestGame.Combat.CombatTimeWrapper.DeltaTime);

			// the back key closes the options first, back to the pause
			game.Run("tap UICamera/PauseOverlay/Options", "wait 0.5", "back", "wait 0.5");
			screen = game.Screen();
			Assert.DoesNotContain("Options/TabSettings", screen);
			Assert.Contains("UICamera/PauseOverlay/Resume", screen);
			Assert.Equal(0f, TestGame.Combat.CombatTimeWrapper.DeltaTime);
		}
	}

	[Fact]
	public void TheDevicesQualityComesFromTheConfigAndAChangeSwitchesTheScenery()
	{
		using (TestGame game = new TestGame())
		{
			// After the load, only Medium quality is expected, with the plain torches on and the
			// lit ones off. Setting Best must swap the two objects at once, with no wait in
			// between.
			game.Run("wait 3");
			// the stand-in device isn't listed: the config's fallback
			Assert.Equal(GfxQualitySettings.GfxQuality.Medium, GfxQualitySettings.Quality);
			Transform scenery = GameObject.Find("Scenery").transform;
			GameObject lit = scenery.Find("TorchesLit").gameObject;
			GameObject plain = scenery.Find("TorchesPlain").gameObject;
			Assert.False(lit.activeSelf);
			Assert.True(plain.activeSelf);
			GfxQualitySettings.Quality = GfxQualitySettings.GfxQuality.Best;
			Assert.True(lit.activeSelf);
			Assert.False(plain.activeSelf);
		}
	}

	// The gore texture the enemy's body wears now (null or E_Blood0: clean).
	static string EnemyBodyDecal()
	{
		// This reads the _DecalMap texture of the material on the enemy's spawned body model.
		Texture decal = TestGame.Enemy.EnemyModelSpawner.ModelBodyInstance.renderer.material.GetTexture("_DecalMap");
		return decal == null ? null : decal.name;
	}

	[Fact]
	public void ViolenceOffInThePrefsHidesTheGoreBonusAndTheBloodFromTheStart()
	{
		using (TestGame game = new TestGame())
		{
			// a player whose PlayerPrefs say no violence (2: not allowed)
			PlayerPrefs.SetInt("ViolenceEnabled", 2);
			PlayerPrefs.Save();
			game.Restart();
			string store = "tap WorldMapUIController/AnchorRight/ButtonStore";
			game.Run("wait 3", "touch", "wait 1", store, "wait 1", "tap StoreMain/Filter/ButtonFilterBg", "wait 1");
			Assert.Contains("LblBonus1: \"+5% critical\"", game.Screen());
			Assert.DoesNotContain("Decapitation", game.Screen());

			game.Run("tap StoreMain/buttonBackAnchor/ButtonBack", "wait 1", "touch", "wait 1");
			game.StartFight();
			EnemyController enemy = TestGame.Enemy;
			// The loop swipes at most 20 times and stops once the enemy's hit points are at or
			// below 80% of the start; for example, 100 hit points stop the loop at 80 or lower.
			// The assert after it fails if 20 swipes were not enough.
			for (int i = 0; i < 20 && enemy.CurrentHitPoints > 0.8f * enemy.InitialHitPoints; i++)
				game.Run("swipe right", "wait 0.3");
			Assert.True(enemy.CurrentHitPoints <= 0.8f * enemy.InitialHitPoints);
			Assert.True(EnemyBodyDecal() == null || EnemyBodyDecal() == "E_Blood0", EnemyBodyDecal());

			// allowed again: the wounds show, and after a restart the store shows the bonus
			PlayerPrefs.SetInt("ViolenceEnabled", 1);
			game.Run("wait 0.1");
			Assert.Equal("E_Blood1", EnemyBodyDecal());
			game.Restart();
			game.Run("wait 3", "touch", "wait 1", store, "wait 1", "tap StoreMain/Filter/ButtonFilterBg", "wait 1");
			Assert.Contains("LblBonus2: \"Decapitation\"", game.Screen());
		}
	}
}
