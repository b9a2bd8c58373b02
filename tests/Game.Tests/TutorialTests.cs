// The tutorials of a new player: the flag tutorial (the map locked, the hand on the first battle's panel), the combat tutorial
// of the first fight (paused until the taught action), the store tutorial (the Duellator bought), the combat tutorials of the later
// fights (dodge, special attack and combo, potion, parry) and none for a player who finished them.
using UnityEngine;
using Xunit;

public class TutorialTests
{
	static TutorialManager Tutorial
	{
		// FindObjectOfType gives null when no TutorialManager exists, so callers throw.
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
		// No touch here: with the tutorials on, the flag tutorial keeps the battle's panel.
		game.Run("wait 3");
		Assert.Equal(GameManager.State.WORLD_MAP, game.State);
		return game;
	}

	// The tutorial flags as the save holds them; the map is entered again with them.
	static void LoadTutorialFlags(TestGame game, bool firstPlay, bool combatBeforeStore, bool store, bool flag)
	{
		SaveObject flags = new SaveObject();
		flags["FirstPlay"] = firstPlay;
		// SecondTutorialFirstTime follows firstPlay; the potion flag follows store, and the combat
		// tutorial flag follows flag.
		flags["SecondTutorialFirstTime"] = firstPlay;
		flags["FinishedCombatBeforeStoreTutorial"] = combatBeforeStore;
		flags["FinishedStoreTutorial"] = store;
		flags["FinishedFirstTimePotionTutorial"] = store;
		flags["FinishedFlagTutorial"] = flag;
		flags["FinishedCombatTutorial"] = flag;
		Tutorial.Load(flags, null);
		// The map is entered again, so the flags just loaded take effect.
		GameManager.Instance.ReloadState();
		game.Run("wait 2");
	}

	static bool CombatPaused
	{
		get
		{
			CombatController combat = GameObject.Find("CombatController").GetComponent<CombatController>();
			// Paused means both fighters are stopped; either one updating means not paused.
			return !combat.PlayerControllerWrapper.CanUpdate && !combat.EnemyControllerWrapper.CanUpdate;
		}
	}

	// A player with these battles won (and comics watched) and these tutorial flags, back on the map.
	static TestGame PlayerWhoWon(bool combatBeforeStore, bool store, bool flag, params string[] events)
	{
		TestGame game = NewPlayerOnMap();
		foreach (string id in events)
		{
			// Each event is made current before its result: Comic ids count as watched cinematics,
			// the rest as victories at LevelTwo.
			WorldMapManager.Instance.SetCurrentEvent(id);
			if (id.StartsWith("Comic"))
				WorldMapManager.Instance.OnCinematicsWatched();
			else
				WorldMapManager.Instance.PlayerVictory(WorldMapActData.CombatData.EventMasteryLevel.LevelTwo);
		}
		// firstPlay is always true here; only the finished-tutorial flags vary.
		LoadTutorialFlags(game, true, combatBeforeStore, store, flag);
		// through the map's tutorials, the map shows the server's message first: its button closes it (and the battle's panel)
		if (store && flag)
			game.Run("tap PopupSmall(Clone)/ButtonOne", "wait 0.5");
		// The attack points are added after the flags are loaded, so WinTheFight's swipes can
		// bring the enemy down.
		Profile.AddPointsAttack(85);
		return game;
	}

	// Fight on the info panel the map shows, then on the prepare screen: the tutorial's first screen shows.
	static void Fight(TestGame game, string panel, string firstScreen)
	{
		// A fixed 4 s before the prepare screen's Fight, then up to 12 s for the tutorial's first
		// screen.
		game.Run("tap WorldMapController/" + panel + "(Clone)/ButtonFight", "wait 4", "tap UICamera/CombatPrepare/Fight");
		game.Until(() => game.Screen().Contains(firstScreen), 12f);
	}

	// The enemy's blow is held (the fight paused) with this screen until the taught action.
	static void HeldWith(TestGame game, string screen)
	{
		game.Until(() => game.Screen().Contains(screen), 6f);
		// The extra 2 s shows the pause holds and is not a passing stop.
		game.Run("wait 2");
		Assert.True(CombatPaused);
		Assert.Contains(screen, game.Screen());
	}

	// Swipes until the enemy falls (the player's attack raised on the map first): the fight's end is recorded.
	static void WinTheFight(TestGame game)
	{
		// At most 60 swipes, 18 s of waits.
		for (int i = 0; i < 60 && TestGame.Enemy.CurrentHitPoints > 0; i++)
			game.Run("swipe right", "wait 0.3");
		game.Until(() => game.Screen().Contains("ResultVictoryWindow/AnchoRight/buttonBack\n"), 20f);
	}

	// The path of the store card that shows this item.
	static string Card(string itemId)
	{
		// This returns null when the item has no card outside Featured, where StoreTests' Card
		// throws.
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
			// Within 0.3 world units of the panel.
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
			// The pause still holds 2 s later, with nothing touched.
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
	public void TheSecondFightTeachesTheDodgeThenTheStoreTutorialFollows()
	{
		using (TestGame game = PlayerWhoWon(false, false, false, "Battle1"))
		{
			// Leech goes in slot 0, so the test can see it stay off while the tutorial runs.
			Profile.PlayerPerks.PerkSlot[0] = PerkSlotType.leech;
			PerksSet perks = Resources.Load<PerksSet>("PerksSet");
			Fight(game, "InfoBattle", "TutorialDodge1(Clone)/tutorialText: \"Your enemy is quick. Tap to continue.\"");
			game.Run("wait 1.2", "touch");
			HeldWith(game, "TutorialDodge2(Clone)/tutorialText: \"Tap the left dodge!\"");
			game.Run("tap UICamera/HUD/ButtonLeft");
			Assert.False(CombatPaused);
			HeldWith(game, "TutorialDodge3(Clone)/tutorialText: \"Tap the right dodge!\"");
			game.Run("tap UICamera/HUD/ButtonRight");
			Assert.False(CombatPaused);
			HeldWith(game, "TutorialDodge4(Clone)/tutorialText: \"He is open: swipe to attack!\"");
			Assert.False(perks.PerkLeech.Enabled);
			game.Run("swipe left");
			Assert.False(CombatPaused);
			Assert.DoesNotContain("Tutorial", game.Screen());
			// the perk acts once the tutorial is over
			Assert.True(perks.PerkLeech.Enabled);
			// the victory records it: back on the map the store tutorial begins
			WinTheFight(game);
			// Winning the fight clears FirstPlay.
			Assert.False(Tutorial.FirstPlay);
			// the comic that follows plays first
			game.Run("tap UICamera/ResultWindows/ResultVictoryWindow/AnchoRight/buttonBack");
			game.Until(() => game.State == GameManager.State.WORLD_MAP, 12f);
			game.Run("wait 2");
			Assert.Contains("TutorialStore1(Clone)/tutorialText", game.Screen());
		}
	}

	// needs the HUD's special button to show 3 levels (start/Scenes/CombatScene.cs: _barLevels Level0-Level3, _glow Glow1-Glow3)
	[Fact]
	public void TheBossFightTeachesTheSpecialAttackAndTheCombo()
	{
		using (TestGame game = PlayerWhoWon(true, true, false, "Battle1", "Battle2", "Comic1"))
		{
			Fight(game, "InfoBoss", "TutorialCombo1(Clone)/tutorialText");
			// entering the combo's fight ends the flag tutorial, saved
			Assert.True(Tutorial.FinishedFlagTutorial);
			game.Run("wait 1.2", "touch");
			HeldWith(game, "TutorialCombo2(Clone)/tutorialText: \"Hold the shield to block!\"");
			game.Run("hold UICamera/HUD/ButtonShield", "wait 0.2", "release UICamera/HUD/ButtonShield");
			Assert.False(CombatPaused);
			// the bar fills, then waits for the special attack
			game.Until(() => game.Screen().Contains("TutorialCombo3(Clone)/tutorialText: \"Your special attack is ready: tap it!\""), 6f);
			game.Run("tap UICamera/HUD/ButtonSpecial");
			Assert.Equal("PlayerStateSpecialAttack", TestGame.Player.GetCurrentStateName());
			// the stunned enemy waits for the combo, one blow at a time
			HeldWith(game, "TutorialCombo4(Clone)/tutorialText: \"He is stunned: swipe left!\"");
			// A swipe the wrong way keeps the fight paused.
			game.Run("swipe right");
			Assert.True(CombatPaused);
			game.Run("swipe left");
			Assert.False(CombatPaused);
			HeldWith(game, "TutorialCombo5(Clone)/tutorialText: \"Now swipe right!\"");
			game.Run("swipe right");
			HeldWith(game, "TutorialCombo6(Clone)/tutorialText: \"And left again!\"");
			game.Run("swipe left");
			HeldWith(game, "TutorialCombo7(Clone)/tutorialText: \"Great combo! Tap to continue.\"");
			game.Run("touch", "wait 0.5");
			Assert.False(CombatPaused);
			Assert.DoesNotContain("Tutorial", game.Screen());
			Assert.True(TestGame.Player.CanHandleSpecialAttack);
		}
	}

	[Fact]
	public void TheSideFightTeachesTheHealthPotion()
	{
		using (TestGame game = PlayerWhoWon(true, true, true, "Battle1", "Battle2", "Comic1", "Boss1"))
		{
			game.Run("tap UICamera/FlagSideBattle(Clone)[Side1]", "wait 1");
			Fight(game, "InfoSideBattle", "TutorialPotion1(Clone)/tutorialText: \"You are hurt: open the potion menu!\"");
			// one blow took the player down to 30%; the enemy waits in guard until the potion
			PlayerConfig.PlayerStats stats = TestGame.Player.PlayerConfig.Stats;
			// At 30% or less: with TotalHp 200, CurrentHp is at most 60.
			Assert.True(stats.CurrentHp <= stats.TotalHp * 0.3f);
			game.Run("wait 2");
			// The enemy cannot leave idle to attack until the potion is drunk.
			Assert.False(TestGame.Enemy.CanExitIdleToAttack);
			game.Run("tap UICamera/HUD/ButtonPotions", "wait 0.5");
			Assert.Contains("TutorialPotion2(Clone)/tutorialText: \"Drink the health potion!\"", game.Screen());
			game.Run("tap UICamera/HUD/PotionMenu/PotionHealth");
			game.Until(() => game.Screen().Contains("TutorialPotion3(Clone)/tutorialText: \"Your health is back. Tap to continue.\""), 4f);
			// The potion restores health to the full total.
			Assert.Equal(stats.TotalHp, stats.CurrentHp);
			game.Run("wait 1.2", "touch", "wait 0.5");
			Assert.DoesNotContain("Tutorial", game.Screen());
			// the victory records it
			Assert.True(Tutorial.SecondTutorialFirstTime);
			WinTheFight(game);
			Assert.False(Tutorial.SecondTutorialFirstTime);
		}
	}

	[Fact]
	public void TheFourthBattleTeachesTheParryAndThePerfectBreak()
	{
		using (TestGame game = PlayerWhoWon(true, true, true, "Battle1", "Battle2", "Comic1", "Boss1"))
		{
			game.Run("tap UICamera/FlagBattle(Clone)[Battle3]", "wait 1");
			Fight(game, "InfoBattle", "TutorialParry1(Clone)/tutorialText: \"Strike back when he attacks. Tap to continue.\"");
			game.Run("wait 1.2", "touch");
			// a blow from the left is parried by a swipe to the left, one from above by a swipe up (the tutorial's filter: up-right)
			HeldWith(game, "TutorialParry2(Clone)/tutorialText: \"Parry: swipe against his blow!\"");
			game.Run("swipe left");
			Assert.False(CombatPaused);
			HeldWith(game, "TutorialParry3(Clone)/tutorialText: \"Parry once more!\"");
			game.Run("swipe upright");
			Assert.False(CombatPaused);
			// the last blow parried opens the perfect break: held until its slash
			HeldWith(game, "TutorialParry4(Clone)/tutorialText: \"Dodge his rush, then slash!\"");
			// The slash's direction is read from the enemy and lowercased to match the swipe
			// commands, as in "swipe upright".
			game.Run("swipe " + TestGame.Enemy.PossiblePerfectBreakDirectionSlash.ToString().ToLowerInvariant());
			Assert.False(CombatPaused);
			HeldWith(game, "TutorialParry5(Clone)/tutorialText: \"He is open: attack!\"");
			// Full health: no blow landed through the parries and the break.
			Assert.Equal(TestGame.Player.PlayerConfig.Stats.TotalHp, TestGame.Player.PlayerConfig.Stats.CurrentHp);
			game.Run("wait 1.2", "touch", "wait 0.5");
			Assert.False(CombatPaused);
			Assert.DoesNotContain("Tutorial", game.Screen());
		}
	}

	// Both first fights won by commands, each with a level-up: the stats screen leads on to the comic, which plays again after a
	// restart; then the store tutorial, and the flag tutorial leads to the boss; then the side battle's prepare screen and its upgrade bought.
	[Fact]
	public void ANewPlayerWhoLevelsUpReachesTheComicThenTheBossAcrossARestart()
	{
		using (TestGame game = NewPlayerOnMap())
		{
			System.Action wonWithLevelUp = () =>
			{
				WinTheFight(game);
				game.Run("wait 2", "tap UICamera/ResultWindows/ResultVictoryWindow/AnchoRight/buttonBack", "wait 1", "tap CombatLevelUpWindow(Clone)/ButtonContinue", "wait 1");
				Assert.Equal(GameManager.State.PLAYER_STATS, game.State);
				game.Run("tap StatsController/ButtonBack", "wait 3");
			};
			Fight(game, "InfoBattle", "TutorialBlock1");
			// The block tutorial is played by fixed waits: the 5 s until the blow ends plus the
			// 1.2 s before the touch make 6.2.
			game.Run("wait 1.2", "touch", "wait 4", "hold UICamera/HUD/ButtonShield", "wait 0.2", "release UICamera/HUD/ButtonShield", "wait 6.2", "touch");
			wonWithLevelUp();
			Fight(game, "InfoBattle", "TutorialDodge1");
			game.Run("wait 1.2", "touch", "wait 3", "tap UICamera/HUD/ButtonLeft", "wait 3", "tap UICamera/HUD/ButtonRight", "wait 3", "swipe left");
			wonWithLevelUp();
			// After the second win and its stats screen, the comic plays.
			Assert.Equal(GameManager.State.CINEMATIC, game.State);
			game.Restart();
			// Restart does not answer the push question, so it is answered here.
			game.Run("wait 0.5", "tap Popup(Clone)/ButtonTwo", "wait 3");
			// The comic starts over after the restart.
			Assert.Equal(GameManager.State.CINEMATIC, game.State);
			game.Run("touch", "wait 3", "tap WorldMapUIController/AnchorRight/ButtonStore", "wait 4");
			// The Duellator's purchase ends the store tutorial; the touch closes its last screen,
			// as in TheStoreTutorialEndsWithTheDuellatorBought.
			game.Run("tap " + Card("WeaponDuellator") + "/ButtonBuy", "wait 0.5", "tap PopupSmall(Clone)/ButtonOne", "wait 2", "touch", "wait 1", "tap StoreMain/buttonBackAnchor/ButtonBack", "wait 3");
			Assert.Contains("TutorialFlag(Clone)", game.Screen());
			string prepare = "UICamera/CombatPrepare/";
			// Back on the prepare screen leaves the boss fight unfought, with the map again.
			game.Run("tap WorldMapController/InfoBoss(Clone)/ButtonFight", "wait 4", "tap " + prepare + "Back", "wait 3");
			Assert.Equal("Boss1", WorldMapManager.Instance.CurrentEventData.Id);
			// through the map's tutorials, the map shows the server's message once
			Assert.Contains("PopupSmall(Clone)/Message: \"Welcome to the arena!\"", game.Screen());
			// Priscus's prepare screen offers the store's upgrade of the Duellator, its card sliding out of the button, and the perk slots
			game.Run("tap PopupSmall(Clone)/ButtonOne", "wait 0.5", "tap UICamera/FlagSideBattle(Clone)[Side1]", "wait 1", "tap WorldMapController/InfoSideBattle(Clone)/ButtonFight", "wait 4");
			string screen = game.Screen();
			Assert.Contains(prepare + "EnemyInfo/Name: \"Priscus\"", screen);
			Assert.Contains(prepare + "Upgrade/ItemType: \"Upgrade your weapon\"", screen);
			Assert.Contains(prepare + "StoreCard/ItemCard(Clone)/LblName: \"Falx\"", screen);
			Transform card = GameObject.Find(prepare + "StoreCard/ItemCard(Clone)").transform;
			float x = card.position.x;
			game.Run("tap " + prepare + "Upgrade", "wait 1");
			Assert.True(card.position.x > x);
			game.Run("touch", "wait 1", "tap " + prepare + "PerkSlots/Slot0/Button", "wait 0.5");
			Assert.Contains("PerksOverlay(Clone)/Title: \"Perks\"", game.Screen());
			// the upgrade is refused for want of coins; bought, its popup's OK restarts the fight with it equipped
			string buy = prepare + "StoreCard/ItemCard(Clone)/ButtonBuy";
			game.Run("tap PerksOverlay(Clone)/ButtonBack", "wait 0.5", "tap " + prepare + "Upgrade", "wait 1", "tap " + buy, "wait 1");
			Assert.Contains("PopupPurchase(Clone)/Title: \"Not enough currency\"", game.Screen());
			// After the refusal, 50 coins make the Falx affordable; ButtonTwo closes the purchase
			// popup.
			Profile.AddSoftCurrency(50);
			game.Run("tap PopupPurchase(Clone)/ButtonTwo", "wait 0.5", "tap " + buy, "wait 0.5", "tap PopupSmall(Clone)/ButtonOne", "wait 1");
			Assert.Contains("PopupSmall(Clone)/Message: \"Your purchase is ready. The fight will restart.\"", game.Screen());
			game.Run("tap PopupSmall(Clone)/ButtonOne", "wait 4");
			Assert.Equal("WeaponFalx", Profile.PlayerEquipment.Weapon.Id);
			// With the Falx equipped, Priscus is rated Easy.
			Assert.Contains(prepare + "EnemyInfo/Threat: \"Easy\"", game.Screen());
			game.Run("tap " + prepare + "Back", "wait 3");
			Assert.Equal(GameManager.State.WORLD_MAP, game.State);
			Assert.DoesNotContain("PopupSmall", game.Screen());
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
			// The Duellator costs 200: 500 coins leave 300.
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
			// Saved before the restart, so the finished flags come back from the save.
			GameManager.Instance.SaveImmediately();
			game.Restart();
			// Restart does not answer the push question, so it is answered here.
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
