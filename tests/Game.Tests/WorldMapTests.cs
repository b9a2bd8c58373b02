// The start reaches the world map; its flags, comics, caravan and buttons.
using System;
using UnityEngine;
using Xunit;

public class WorldMapTests
{
	[Fact]
	public void StartShowsTheMapWithItsActsFlagsAndCounters()
	{
		// A fresh start lands on the map with both acts and flags for battles, bosses and comics,
		// 0 of 7 battles won and 600 soft currency.
		using (TestGame game = new TestGame())
		{
			game.Run("wait 3");
			Assert.Equal(GameManager.State.WORLD_MAP, game.State);
			Assert.Equal(2, WorldMapManager.Instance.Acts.Length);
			string screen = game.Screen();
			Assert.Contains("scene: WorldMap", screen);
			Assert.Contains("UICamera/FlagActTitle(Clone)/Label: \"Act I: The Ludus\"", screen);
			Assert.Contains("UICamera/FlagActTitle(Clone)/Label: \"Act II: The Colosseum\"", screen);
			Assert.Contains("UICamera/FlagBattle(Clone)/Label: \"Battle1\"", screen);
			Assert.Contains("UICamera/FlagBoss(Clone)/Label: \"Boss1\"", screen);
			Assert.Contains("UICamera/FlagComic(Clone)/Label: \"Comic I\"", screen);
			Assert.Contains("WorldMapUIController/Counters/LblBattles: \"00/7\"", screen);
			Assert.Contains("WorldMapUIController/Top/LblSoftCurrency: \"600\"", screen);
			// the first battle is open, the next one waits for it
			Assert.Equal(WorldMapEventData.WorldMapEventState.Enabled, WorldMapManager.Instance.EventsList["Battle1"].State);
			Assert.Equal(WorldMapEventData.WorldMapEventState.Disabled, WorldMapManager.Instance.EventsList["Battle2"].State);
		}
	}

	[Fact]
	public void TappingAFlagShowsItsEnemyAndFightEntersTheFight()
	{
		using (TestGame game = TestGame.OnMap())
		{
			// The enemy's name appears only after its flag has been tapped.
			Assert.DoesNotContain("Varro", game.Screen());
			game.Run("tap UICamera/FlagBattle(Clone)[Battle1]", "wait 1");
			string screen = game.Screen();
			Assert.Contains("WorldMapController/InfoBattle(Clone)/LblEnemyName: \"Varro\"", screen);
			Assert.Contains("WorldMapController/InfoBattle(Clone)/LblEnemyRank: \"Tiro\"", screen);
			Assert.Contains("WorldMapController/InfoBattle(Clone)/LblEnemyThreat: \"Even\"", screen);
			game.Run("tap WorldMapController/InfoBattle(Clone)/ButtonFight", "wait 0.5");
			Assert.Equal(GameManager.State.COMBAT, game.State);
			// The fight's event becomes the map's current event.
			Assert.Equal("Battle1", WorldMapManager.Instance.CurrentEventData.Id);
		}
	}

	[Fact]
	public void TappingALockedFlagDoesNothing()
	{
		using (TestGame game = TestGame.OnMap())
		{
			// Battle2 is disabled at the start, so tapping its flag brings up no fight: the state
			// stays on the map and the current event does not become Battle2.
			game.Run("tap UICamera/FlagBattle(Clone)[Battle2]", "wait 1", "tap WorldMapController/InfoBattle(Clone)/ButtonFight", "wait 0.5");
			Assert.DoesNotContain("Crixus", game.Screen());
			Assert.Equal(GameManager.State.WORLD_MAP, game.State);
			Assert.NotEqual("Battle2", WorldMapManager.Instance.CurrentEventData.Id);
		}
	}

	[Fact]
	public void AComicPlaysAndIsMarkedWatched()
	{
		using (TestGame game = TestGame.OnMap())
		{
			// the two battles before the comic won, as the fight's end records them
			foreach (string battle in new string[] { "Battle1", "Battle2" })
			{
				// The victory is recorded for the current event, so each battle is set as current
				// before its PlayerVictory call.
				WorldMapManager.Instance.SetCurrentEvent(battle);
				WorldMapManager.Instance.PlayerVictory(WorldMapActData.CombatData.EventMasteryLevel.LevelTwo);
			}
			// The state is reloaded so the map reflects both recorded victories before the comic
			// flag is tapped.
			GameManager.Instance.ReloadState();
			game.Run("wait 2", "touch", "wait 1", "tap UICamera/FlagComic(Clone)[Comic I]", "wait 1");
			Assert.Contains("WorldMapController/InfoComics(Clone)/LblTitle: \"The Slave Revolt\"", game.Screen());
			game.Run("tap WorldMapController/InfoComics(Clone)/ButtonFight", "wait 0.5");
			Assert.Equal(GameManager.State.CINEMATIC, game.State);
			Assert.Contains("ComicStripController/LblText: \"Captured in Thrace, you are sold to a ludus.\"", game.Screen());
			// The comic advances on time: its next text shows two seconds in, and 2.5 seconds
			// later it returns to the map with Comic1 completed and Boss1 enabled.
			game.Run("wait 2");
			Assert.Contains("The lanista hands you a sword", game.Screen());
			game.Run("wait 2.5");
			Assert.Equal(GameManager.State.WORLD_MAP, game.State);
			Assert.Equal(WorldMapEventData.WorldMapEventState.Completed, WorldMapManager.Instance.EventsList["Comic1"].State);
			Assert.Equal(WorldMapEventData.WorldMapEventState.Enabled, WorldMapManager.Instance.EventsList["Boss1"].State);
		}
	}

	[Fact]
	public void TheCaravanGivesItsRewardAndRestartsItsTimer()
	{
		using (TestGame game = TestGame.OnMap())
		{
			// On a fresh map the caravan is available and the inventory holds no health potion.
			Assert.True(WorldMapManager.Instance.IsCaravanAvailable);
			PlayerInventory inventory = GameManager.Instance.PlayerProfile.PlayerInventory;
			Assert.Equal(0, inventory.GetItemAmount("PotionHealth"));
			game.Run("tap UICamera/FlagCaravan(Clone)", "wait 1", "tap WorldMapController/InfoCaravan(Clone)/ButtonFight", "wait 1");
			Assert.Equal(1, inventory.GetItemAmount("PotionHealth"));
			Assert.False(WorldMapManager.Instance.IsCaravanAvailable);
			// After the reward the timer restarts at an hour; the range from 59 to 60 minutes
			// allows for the seconds that the taps and waits took.
			Assert.InRange(WorldMapManager.Instance.GetSecondsUntilCaravanAvailable(), 59 * 60, 60 * 60);
			Assert.Contains("PopupBigIcon(Clone)/Message: \"The merchants leave you a gift: Health Potion.\"", game.Screen());
		}
	}

	/// <summary>
	/// ButtonAddHC leads to the store as well, just like the store button.
	/// </summary>
	[Theory]
	[InlineData("AnchorRight/ButtonStore", GameManager.State.STORE)]
	[InlineData("AnchorRight/ButtonAddHC", GameManager.State.STORE)]
	[InlineData("AnchorLeft/ButtonStats", GameManager.State.PLAYER_STATS)]
	public void AMapButtonReachesItsScreen(string button, GameManager.State state)
	{
		using (TestGame game = TestGame.OnMap())
		{
			game.Run("tap WorldMapUIController/" + button, "wait 0.5");
			Assert.Equal(state, game.State);
		}
	}

	[Fact]
	public void TheHudButtonsOpenTheirScreensAndTheSecondWaypointMovesTheMap()
	{
		using (TestGame game = TestGame.OnMap())
		{
			game.Run("tap WorldMapUIController/AnchorLeft/ButtonOptions", "wait 0.5");
			Assert.Contains("Options/TabSettings", game.Screen());
			game.Run("tap Options/ButtonOk", "wait 0.5");
			Assert.DoesNotContain("Options/TabSettings", game.Screen());

			// the platform's achievements and friends screens; the act-level button is not the daily bonus
			ServiceLog.Clear();
			game.Run("tap WorldMapUIController/AnchorLeft/ButtonAchievements", "tap WorldMapUIController/AnchorRight/ButtonFriends",
				"tap WorldMapUIController/AnchorLeft/ButtonALVEVEL(Clone)", "wait 0.5");
			Assert.Equal(new string[] { "ShowAchievements", "ShowFriends" },
				ServiceLog.Calls.FindAll(c => c.Service == "GameCenter").ConvertAll(c => c.Call));
			// The act-level button's tap must not open the welcome-back screen.
			Assert.DoesNotContain("WelcomeBackController/Screen", game.Screen());

			// The second waypoint pans the camera; a position beyond x 40 shows that the map
			// moved.
			game.Run("tap WorldMapUIController/Waypoints/MapWaypointButton(Clone)#2", "wait 3");
			Assert.True(Camera.main.transform.position.x > 40f);
		}
	}

	// A level-up that unlocks an item (the Trident, at level 4) shows the new-item badge; its tap opens the store on the item.
	[Fact]
	public void ALevelUpThatUnlocksAnItemShowsItsBadgeOnTheMap()
	{
		// The XP added with the first win raises the level past the Trident's unlock, so the
		// new-item badge is waiting back on the map.
		using (TestGame game = TestGame.WinFirstFight(p => p.AddXP(1050)))
		{
			game.BackToMap();
			game.Run("tap WorldMapUIController/AnchorRight/Badge1/BadgeNewItem(Clone)", "wait 1");
			Assert.Equal(GameManager.State.STORE, game.State);
			Assert.Contains("LblName: \"Trident\"", game.Screen());
		}
	}

	// The map's offer wall and more games buttons and the store's offer wall button reach the ad services.
	[Fact]
	public void TheMapsAndTheStoresOfferButtonsReachTheOfferWallAndMoreGames()
	{
		using (TestGame game = TestGame.OnMap())
		{
			ServiceLog.Clear();
			// The store's filter background is tapped before its offers button is reached.
			game.Run("tap WorldMapUIController/AnchorRight/ButtonOffers", "wait 2", "tap WorldMapUIController/AnchorRight/ButtonMoreGames", "wait 0.5",
				"tap WorldMapUIController/AnchorRight/ButtonStore", "wait 1", "tap StoreMain/Filter/ButtonFilterBg", "wait 1", "tap StoreMain/ButtonOffers");
			// Two ShowOffers calls are expected, one from the map's offers button and one from the
			// store's.
			Assert.Equal(2, ServiceLog.Calls.FindAll(c => c.Call == "ShowOffers").Count);
			Assert.Contains(ServiceLog.Calls, c => c.Call == "ShowFeaturedApp");
			Assert.Contains(ServiceLog.Calls, c => c.Call == "Show" && c.Parameters[0] == "more_games");
		}
	}
}
