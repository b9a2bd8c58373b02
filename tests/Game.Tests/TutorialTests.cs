// Issue 19: the tutorials of a new player: the flag tutorial (the map locked, the hand on the first battle's panel), the combat tutorial
// of the first fight (paused until the taught action), the store tutorial (the Duellator bought) and none for a player who finished them
// (shared/jobs-meta.md A27, shared/jobs-combat.md A18).
using UnityEngine;
using Xunit;

public class TutorialTests
{
	static TutorialManager Tutorial
	{
		get { return (TutorialManager)Object.FindObjectOfType(typeof(TutorialManager)); }
	}

	static PlayerProfile Profile
	{
		get { return GameManager.Instance.PlayerProfile; }
	}

	// A new player with the tutorials on, on the map.
	static TestGame NewPlayerOnMap()
	{
		TestGame game = new TestGame(true);
		game.Run("wait 3");
		Assert.Equal(GameManager.State.WORLD_MAP, game.State);
		return game;
	}

	// The tutorial flags as the save holds them; the map is entered again with them.
	static void LoadTutorialFlags(TestGame game, bool firstPlay, bool combatBeforeStore, bool store, bool flag)
	{
		SaveObject flags = new SaveObject();
		flags["FirstPlay"] = firstPlay;
		flags["SecondTutorialFirstTime"] = firstPlay;
		flags["FinishedCombatBeforeStoreTutorial"] = combatBeforeStore;
		flags["FinishedStoreTutorial"] = store;
		flags["FinishedFirstTimePotionTutorial"] = store;
		flags["FinishedFlagTutorial"] = flag;
		flags["FinishedCombatTutorial"] = flag;
		Tutorial.Load(flags, null);
		GameManager.Instance.ReloadState();
		game.Run("wait 2");
	}

	static bool CombatPaused
	{
		get
		{
			CombatController combat = GameObject.Find("CombatController").GetComponent<CombatController>();
			return !combat.PlayerControllerWrapper.CanUpdate && !combat.EnemyControllerWrapper.CanUpdate;
		}
	}

	// The path of the store card that shows this item.
	static string Card(string itemId)
	{
		foreach (ItemCardController card in GameObject.Find("StoreMain/List").GetComponentsInChildren<ItemCardController>())
			if (card.StoreItemData != null && card.StoreItemData.ItemData.Id == itemId && card.StoreItemData.Category != "Featured")
				return "StoreMain/List/" + card.name;
		return null;
	}

	[Fact]
	public void TheFlagTutorialLocksTheMapAndLeadsToTheFirstFight()
	{
		using (TestGame game = NewPlayerOnMap())
		{
			string screen = game.Screen();
			Assert.Contains("TutorialFlag(Clone)/tutorialText: \"Your first fight awaits: tap Fight!\"", screen);
			Assert.Contains("WorldMapController/InfoBattle(Clone)/LblEnemyName: \"Varro\"", screen);
			// the hand points at the battle's panel
			Vector3 hand = GameObject.Find("TutorialFlag(Clone)/pivot").transform.position;
			Vector3 panel = GameObject.Find("WorldMapController/InfoBattle(Clone)").transform.position;
			Assert.True(Vector3.Distance(hand, panel) < 0.3f);
			// the store, the caravan and the map's flags take no touch; the panel stays
			game.Run("tap WorldMapUIController/AnchorRight/ButtonStore", "wait 1", "tap UICamera/FlagCaravan(Clone)", "wait 1", "touch", "wait 1");
			Assert.Equal(GameManager.State.WORLD_MAP, game.State);
			Assert.Equal(0, Profile.PlayerInventory.GetItemAmount("PotionHealth"));
			game.Run("tap WorldMapController/InfoBattle(Clone)/ButtonFight", "wait 1");
			Assert.Equal(GameManager.State.COMBAT, game.State);
			Assert.Equal("Battle1", WorldMapManager.Instance.CurrentEventData.Id);
			// it ends on entering the third tutorial fight (the combo's), not this one
			Assert.False(Tutorial.FinishedFlagTutorial);
		}
	}

	[Fact]
	public void TheFirstFightPausesUntilTheShieldIsUsedThenGoesOn()
	{
		using (TestGame game = NewPlayerOnMap())
		{
			game.Run("tap WorldMapController/InfoBattle(Clone)/ButtonFight", "wait 4", "tap UICamera/CombatPrepare/Fight", "wait 3");
			Assert.Contains("TutorialBlock1(Clone)/tutorialText: \"Your enemy is about to attack. Tap to continue.\"", game.Screen());
			game.Run("touch", "wait 4");
			// the enemy's attack is held until the shield is used
			Assert.Contains("TutorialBlock2(Clone)/tutorialText: \"Hold the shield to block!\"", game.Screen());
			Assert.True(CombatPaused);
			game.Run("wait 2");
			Assert.True(CombatPaused);
			game.Run("hold UICamera/HUD/ButtonShield", "wait 0.2", "release UICamera/HUD/ButtonShield");
			Assert.False(CombatPaused);
			Assert.DoesNotContain("TutorialBlock2", game.Screen());
			// the blow ends on the shield; the fight waits for a tap, then goes on with every action open
			game.Run("wait 5");
			Assert.Contains("TutorialBlock3(Clone)/tutorialText: \"Well blocked! Tap to continue.\"", game.Screen());
			Assert.True(CombatPaused);
			game.Run("wait 1.2", "touch", "wait 0.5");
			Assert.False(CombatPaused);
			Assert.DoesNotContain("Tutorial", game.Screen());
		}
	}

	[Fact]
	public void TheStoreTutorialEndsWithTheDuellatorBought()
	{
		using (TestGame game = NewPlayerOnMap())
		{
			// the player has won the first fights (the dodge tutorial's victory)
			LoadTutorialFlags(game, false, true, false, false);
			Assert.Contains("TutorialStore1(Clone)/tutorialText", game.Screen());
			game.Run("tap WorldMapUIController/AnchorRight/ButtonStore", "wait 4");
			Assert.Equal(GameManager.State.STORE, game.State);
			Assert.Contains("TutorialStore3(Clone)/tutorialText: \"Buy the Duellator!\"", game.Screen());
			int coins = Profile.CurrentSoftCurrency;
			game.Run("tap " + Card("WeaponDuellator") + "/ButtonBuy", "wait 0.5", "tap PopupSmall(Clone)/ButtonOne", "wait 0.5");
			Assert.Equal(1, Profile.PlayerInventory.GetItemAmount("WeaponDuellator"));
			Assert.Equal(coins - 200, Profile.CurrentSoftCurrency);
			Assert.True(Tutorial.FinishedStoreTutorial);
			Assert.Contains("TutorialStore4(Clone)/tutorialText", game.Screen());
			game.Run("wait 1.5", "touch", "wait 1");
			Assert.DoesNotContain("TutorialStore4", game.Screen());
			// the store is the player's again
			game.Run("tap StoreMain/buttonBackAnchor/ButtonBack", "wait 1");
			Assert.Equal(GameManager.State.WORLD_MAP, game.State);
		}
	}

	[Fact]
	public void APlayerWhoFinishedTheTutorialsSeesNone()
	{
		using (TestGame game = NewPlayerOnMap())
		{
			LoadTutorialFlags(game, false, true, true, true);
			GameManager.Instance.SaveImmediately();
			game.Restart();
			game.Run("wait 0.5", "tap Popup(Clone)/ButtonTwo", "wait 3");
			Assert.True(Tutorial.FinishedFlagTutorial);
			Assert.True(Tutorial.FinishedStoreTutorial);
			Assert.DoesNotContain("Tutorial", game.Screen());
			game.Run("tap WorldMapUIController/AnchorRight/ButtonStore", "wait 4");
			Assert.Equal(GameManager.State.STORE, game.State);
			Assert.DoesNotContain("Tutorial", game.Screen());
		}
	}
}
