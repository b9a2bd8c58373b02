// The fight's end: victory with its rewards and level up, defeat with the second
// chance, restart and surrender from the pause overlay, its mini store, the back key. Each test reaches the first battle (Varro) from the map as
// FightTests does; the win is TestGame.WinFight's.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using static TestGame;

/// <summary>
/// Each test builds its own TestGame in a using block and reaches the fight through it; Player,
/// Enemy, Combat and VictoryWindow come from TestGame through the static import, so the assertions
/// read the live game objects.
/// </summary>
public class FightEndTests
{
	/// <summary>
	/// The profile is read through GameManager.Instance on every access rather than kept, so each
	/// read sees the profile the game holds at that moment.
	/// </summary>
	static PlayerProfile Profile { get { return GameManager.Instance.PlayerProfile; } }

	// A player worn down to his last blows stands without guard until he falls: the second chance shows.
	static TestGame LoseFight()
	{
		TestGame game = TestGame.OnMap();
		game.StartFight();
		// With HP set to 100 and no input at all, the enemy's blows alone bring the player down
		// within the 40 s the next line allows.
		Player.PlayerConfig.Stats.CurrentHp = 100f;
		game.Until(() => Player.PlayerConfig.Stats.CurrentHp <= 0f, 40f);
		// The fall must leave HP at exactly zero, not below it.
		Assert.Equal(0f, Player.PlayerConfig.Stats.CurrentHp);
		// The trailing newline matches the button's own line in the screen dump, not a longer path
		// that only starts with it.
		game.Until(() => game.Screen().Contains("SecondChanceWindow(Clone)/ButtonSecondChance\n"), 15f);
		return game;
	}

	// The values the reward cards of one kind show (the battle's and the bonuses'), by the cards' paths in the screen.
	static int SumOfCards(string screen, Func<RewardCard.RewardCardType, bool> kind)
	{
		int sum = 0;
		// The victory window's controller sits on the ResultWindows object, and its scroll list
		// holds every reward card, both the battle's and the bonuses'.
		CombatVictoryWindowController window = GameObject.Find("ResultWindows").GetComponent<CombatVictoryWindowController>();
		foreach (RewardCardController card in window._scrollList.GetComponentsInChildren<RewardCardController>())
		{
			// Only labels made entirely of digits count: a label such as "x2" or "+50" fails the
			// match and adds nothing to the sum.
			Match m = Regex.Match(card.ValueLabel.PlainText, "^[0-9]+$");
			// Every card's label, numeric or not, must appear in the screen text, so the sum is
			// built only from values the player can see.
			Assert.Contains(card.ValueLabel.PlainText, screen);
			if (m.Success && kind(CardKind(card)))
				sum += int.Parse(card.ValueLabel.PlainText);
		}
		return sum;
	}

	static RewardCard.RewardCardType CardKind(RewardCardController card)
	{
		// A card's kind is read from its icon, the first child under RewardIcon; a card with no
		// icon child is None, which none of this file's filters select.
		Transform icon = card.RewardIcon.childCount > 0 ? card.RewardIcon.GetChild(0) : null;
		if (icon == null)
			return RewardCard.RewardCardType.None;
		// An icon whose name starts with RewardIconXp is Xp and one starting with RewardIconSc is
		// Sc; any other icon falls through to Hc.
		return icon.name.StartsWith("RewardIconXp") ? RewardCard.RewardCardType.Xp
			: icon.name.StartsWith("RewardIconSc") ? RewardCard.RewardCardType.Sc : RewardCard.RewardCardType.Hc;
	}

	[Fact]
	public void WonFightAddsTheRewardsTheVictoryWindowShows()
	{
		// The baseline is taken inside the callback, after the extra 100 XP and before the fight,
		// so the final totals differ from it only by the fight's rewards.
		int xp = 0, sc = 0;
		using (TestGame game = WinFirstFight(p => { p.AddXP(100); xp = p.CurrentXp; sc = p.CurrentSoftCurrency; }))
		{
			string screen = game.Screen();
			int xpShown = SumOfCards(screen, k => k == RewardCard.RewardCardType.Xp);
			int scShown = SumOfCards(screen, k => k == RewardCard.RewardCardType.Sc);
			// Both sums must be positive, or the equality checks below would pass with no reward
			// at all.
			Assert.True(xpShown > 0 && scShown > 0);
			Assert.Equal(2, Profile.CurrentLevel);
			Assert.Equal(xp + xpShown, Profile.CurrentXp);
			Assert.Equal(sc + scShown, Profile.CurrentSoftCurrency);
			// The window's coin and XP labels must show the profile's totals after the rewards,
			// not the reward amounts.
			Assert.Contains(VictoryWindow + "AnchoRight/coinLabel: \"" + Profile.CurrentSoftCurrency + "\"", screen);
			Assert.Contains(VictoryWindow + "iconXP/XPAmountLabel: \"" + Profile.CurrentXp + "/300 XP\"", screen);
		}
	}

	// A battle's first win shows its ad placements whose conditions hold: no perk in a slot, no perfect break, no equipment bought.
	[Fact]
	public void ABattlesFirstWinShowsItsAdPlacements()
	{
		// The log is cleared first so that only the Show calls made during this win are searched.
		ServiceLog.Clear();
		using (TestGame game = WinFirstFight())
		{
			// Each Show call's first parameter is the placement name checked below.
			List<string> shown = ServiceLog.Calls.FindAll(c => c.Call == "Show").ConvertAll(c => c.Parameters[0]);
			Assert.Contains("battle_completed_1", shown);
			Assert.Contains("no_trinkets_battle_1", shown);
			Assert.Contains("no_glorious_strike_battle_1", shown);
			Assert.Contains("no_equippment_battle_1", shown);
		}
	}

	[Fact]
	public void ContinueAfterAVictoryGoesToTheMap()
	{
		using (TestGame game = WinFirstFight(p => p.AddXP(100)))
		{
			// With the extra 100 XP given before the fight, Continue leads to the map; without it,
			// the test below lands on the level-up window instead.
			game.Run("tap " + VictoryWindow + "AnchoRight/buttonBack", "wait 1");
			Assert.Equal(GameManager.State.WORLD_MAP, game.State);
		}
	}

	[Fact]
	public void VictoryPastALevelsXpOpensTheLevelUpWindow()
	{
		// the first fight's rewards reach level 1's 100 XP exactly, none of it left over
		using (TestGame game = WinFirstFight())
		{
			Assert.Equal(2, Profile.CurrentLevel);
			Assert.Contains(VictoryWindow + "iconXP/LevelLabel: \"2\"", game.Screen());
			game.Run("tap " + VictoryWindow + "AnchoRight/buttonBack", "wait 1");
			Assert.Equal(GameManager.State.COMBAT, game.State);
			string screen = game.Screen();
			Assert.Contains("CombatLevelUpWindow(Clone)/LblLevel: \"2\"", screen);
			// The TwoRewards0/ segment is stripped so the points label matches whether or not it
			// sits under that node.
			Assert.Contains("CombatLevelUpWindow(Clone)/StatsPoints/LblStatsPoints: \"+3\"", screen.Replace("TwoRewards0/", ""));
			game.Run("tap CombatLevelUpWindow(Clone)/ButtonContinue", "wait 1");
			Assert.Equal(GameManager.State.PLAYER_STATS, game.State);
			// After the level-up the bar restarts at 0 toward 300, which shows that none of the
			// fight's XP carried over.
			Assert.Contains("StatsController/Top/LblXp: \"0/300 XP\"", game.Screen());
		}
	}

	[Fact]
	public void LostFightOffersTheSecondChanceRefusesTheUnpaidReviveAndShowsTheDefeatWindow()
	{
		using (TestGame game = LoseFight())
		{
			Assert.Contains("SecondChanceWindow(Clone)/SecondChanceLabel: \"Second chance!\"", game.Screen());
			// Run returns the log of the commands it played; no payment is arranged, so the
			// purchase request it records must fail.
			string log = game.Run("tap SecondChanceWindow(Clone)/ButtonSecondChance", "wait 1.5");
			Assert.Contains("Billing.RequestPurchase(second_chance", log);
			string screen = game.Screen();
			Assert.Contains("PopupSmall(Clone)/Title: \"Purchase failed\"", screen);
			// The failed purchase leaves the player at zero HP, and after the popup is dismissed
			// he stays dead.
			Assert.Equal(0f, Player.PlayerConfig.Stats.CurrentHp);
			game.Run("tap PopupSmall(Clone)/ButtonOne", "wait 0.5");
			Assert.Equal("PlayerStateDead", Player.GetCurrentStateName());
			game.Run("tap SecondChanceWindow(Clone)/LeftAnchor/ButtonGiveUp");
			// Giving up leads to the defeat window; the wait is for the restart button's own line.
			game.Until(() => game.Screen().Contains("ResultDefeatWindow(Clone)/AnchoRight/buttonRestartBattle\n"), 15f);
			Assert.Contains("ResultDefeatWindow(Clone)/AnchorLeft/currency_tab/ConsolationPrizeLabel: \"Consolation prize\"", game.Screen());
			Assert.Contains("ResultDefeatWindow(Clone)/AnchoRight/PotionAnchor/ItemCard(Clone)/LblName: \"Health Potions x3\"", game.Screen());
			game.Run("tap ResultDefeatWindow(Clone)/AnchoRight/buttonQuitTournament", "wait 1");
			Assert.Equal(GameManager.State.WORLD_MAP, game.State);
		}
	}

	[Fact]
	public void APaidSecondChanceRevivesThePlayerWithFullLife()
	{
		using (TestGame game = LoseFight())
		{
			// Payment is arranged before the tap, so the purchase request it triggers succeeds.
			AInAppPurchase.PayNextPurchase();
			game.Run("tap SecondChanceWindow(Clone)/ButtonSecondChance", "wait 1.5");
			Assert.Contains("PopupSmall(Clone)/Message: \"You are back on your feet!\"", game.Screen());
			game.Run("tap PopupSmall(Clone)/ButtonOne");
			// The revived player must return to idle on his own within 10 s and with full life.
			game.Until(() => Player.GetCurrentStateName() == "PlayerStateIdle", 10f);
			PlayerConfig.PlayerStats stats = Player.PlayerConfig.Stats;
			Assert.Equal(stats.TotalHp, stats.CurrentHp);
			Assert.DoesNotContain("SecondChanceWindow(Clone)", game.Screen());
		}
	}

	[Fact]
	public void RestartFromTheDefeatWindowWithTheTomeBoughtThereReplaysTheFightFromItsIntroWithFullLife()
	{
		using (TestGame game = LoseFight())
		{
			game.Run("tap SecondChanceWindow(Clone)/LeftAnchor/ButtonGiveUp");
			game.Until(() => game.Screen().Contains("ResultDefeatWindow(Clone)/AnchoRight/buttonRestartBattle\n"), 15f);
			// Buy opens a confirmation popup, and ButtonOne confirms it.
			game.Run("tap ResultDefeatWindow(Clone)/AnchoRight/ItemCardAnchor/ItemCard(Clone)/ButtonBuy", "wait 0.5", "tap PopupSmall(Clone)/ButtonOne", "wait 1");
			Assert.Contains("ItemCardAnchor/ItemCard(Clone)/TextFeedback: \"Added\"", game.Screen());
			game.Run("tap ResultDefeatWindow(Clone)/AnchoRight/buttonRestartBattle", "wait 1");
			Assert.Equal(GameManager.State.COMBAT, game.State);
			// The restart replays the intro: the player is in cinematics and the combat has not
			// yet started.
			Assert.Equal("PlayerStateCinematics", Player.GetCurrentStateName());
			Assert.False(Combat.CombatStarted);
			PlayerConfig.PlayerStats stats = Player.PlayerConfig.Stats;
			Assert.Equal(stats.TotalHp, stats.CurrentHp);
			// The enemy is back to the 300 HP the first battle starts with.
			Assert.Equal(300f, Enemy.CurrentHitPoints);
			game.FightOnPrepareScreen();
			game.Until(() => game.Screen().Contains("UICamera/HUD/EnemyLife/Value: \"300\""), 2f);
			Assert.Contains("UICamera/HUD/PlayerLife/Value: \"" + stats.TotalHp + "\"", game.Screen());
		}
	}

	[Fact]
	public void RestartFromThePauseReplaysTheFightFromItsIntroWithTheLifeItHadAndAWorkingHud()
	{
		using (TestGame game = OnMap())
		{
			game.StartFight();
			PlayerConfig.PlayerStats stats = Player.PlayerConfig.Stats;
			// The test waits for a first hit so that the kept HP can be told apart from a refilled
			// one.
			game.Until(() => stats.CurrentHp < stats.TotalHp, 20f);
			float hp = stats.CurrentHp;
			game.Run("tap UICamera/HUD/ButtonPause", "wait 0.5", "tap UICamera/PauseOverlay/Restart", "wait 0.5", "tap PopupSmall(Clone)/ButtonOne", "wait 1");
			Assert.Equal("PlayerStateCinematics", Player.GetCurrentStateName());
			Assert.False(Combat.CombatStarted);
			// Unlike the restart from the defeat window, this one keeps the HP the player had when
			// he paused.
			Assert.Equal(hp, stats.CurrentHp);
			game.FightOnPrepareScreen();
			// The HUD text is compared with the float's own string form, so the value shown must
			// equal the kept HP exactly.
			game.Until(() => game.Screen().Contains("UICamera/HUD/PlayerLife/Value: \"" + hp + "\""), 2f);
			// the last fight's blows show no more
			Assert.DoesNotContain("Feedback(Clone)", game.Screen());
			// A swipe that starts an attack shows the input works again after the restart.
			game.Run("swipe right");
			Assert.Equal("PlayerStateAttack", Player.GetCurrentStateName());
		}
	}

	[Fact]
	public void DoubleRewardDoublesTheXpAndCoinsShownForItsPriceOnce()
	{
		using (TestGame game = WinFirstFight())
		{
			// These baselines are taken after the win, so the rewards shown on the cards are
			// already in the profile.
			int xp = Profile.CurrentXp, sc = Profile.CurrentSoftCurrency, hc = Profile.CurrentHardCurrency;
			int xpShown = SumOfCards(game.Screen(), k => k == RewardCard.RewardCardType.Xp);
			int scShown = SumOfCards(game.Screen(), k => k == RewardCard.RewardCardType.Sc);
			game.Run("tap " + VictoryWindow + "DoubleReward/buttonBoost", "wait 0.5", "tap PopupSmall(Clone)/ButtonOne", "wait 2");
			string screen = game.Screen();
			Assert.Equal(2 * xpShown, SumOfCards(screen, k => k == RewardCard.RewardCardType.Xp));
			Assert.Equal(2 * scShown, SumOfCards(screen, k => k == RewardCard.RewardCardType.Sc));
			// Doubling adds the shown amount once more: for example, 50 XP shown and added by the
			// win becomes 100 on the cards, and the profile ends 50 above the baseline.
			Assert.Equal(xp + xpShown, Profile.CurrentXp);
			Assert.Equal(sc + scShown, Profile.CurrentSoftCurrency);
			// The boost costs 3 hard currency.
			Assert.Equal(hc - 3, Profile.CurrentHardCurrency);
			Assert.Contains(VictoryWindow + "AnchoRight/coinLabel: \"" + Profile.CurrentSoftCurrency + "\"", screen);
			// The boost button's own line is gone, so the boost can be bought only once.
			Assert.DoesNotContain(VictoryWindow + "DoubleReward/buttonBoost\n", screen);
		}
	}

	[Fact]
	public void SurrenderFromThePauseReturnsToTheMap()
	{
		// the first fight, until won, offers to quit the game instead (TutorialManager.FirstPlay): won once, then fought again
		using (TestGame game = WinFirstFight(p => p.AddXP(100)))
		{
			// The test returns to the map first and then fights again, so that the pause offers
			// Surrender.
			game.Run("tap " + VictoryWindow + "AnchoRight/buttonBack", "wait 1");
			game.StartFight();
			game.Run("tap UICamera/HUD/ButtonPause", "wait 0.5", "tap UICamera/PauseOverlay/Surrender", "wait 0.5");
			Assert.Contains("PopupSmall(Clone)/Message: \"Leave the fight? It counts as a defeat.\"", game.Screen());
			game.Run("tap PopupSmall(Clone)/ButtonOne", "wait 1");
			Assert.Equal(GameManager.State.WORLD_MAP, game.State);
		}
	}

	[Fact]
	public void APotionPackBoughtInThePausesMiniStoreTakesItsPriceAndFillsThePotionMenu()
	{
		using (TestGame game = OnMap())
		{
			game.StartFight();
			int sc = Profile.CurrentSoftCurrency;
			// The profile holds no health potion before the purchase, so the 3 counted after it
			// all come from the pack.
			Assert.Null(Profile.PlayerInventory["PotionHealth"]);
			game.Run("tap UICamera/HUD/ButtonPause", "wait 0.5");
			string item = "UICamera/PauseOverlay/MiniStore/Item0/";
			Assert.Contains(item + "LblName: \"Health Potions x3\"", game.Screen());
			// The price label reads ">100", and the profile must lose exactly 100 coins.
			Assert.Contains(item + "ButtonBuy/LblValue: \">100\"", game.Screen());
			game.Run("tap " + item + "ButtonBuy", "wait 0.5", "tap PopupSmall(Clone)/ButtonOne", "wait 0.5");
			Assert.Equal(sc - 100, Profile.CurrentSoftCurrency);
			Assert.Equal(3, Profile.PlayerInventory["PotionHealth"].Amount);
			Assert.Contains("UICamera/PauseOverlay/SoftCurrency: \"" + (sc - 100) + "\"", game.Screen());
			// ButtonOne dismisses the popup that follows the purchase, and Resume closes the pause
			// before the potion menu is opened.
			game.Run("tap PopupSmall(Clone)/ButtonOne", "wait 0.5", "tap UICamera/PauseOverlay/Resume", "wait 0.5");
			game.Run("tap UICamera/HUD/ButtonPotions", "wait 0.5");
			Assert.Contains("UICamera/HUD/PotionMenu/PotionHealth/Amount: \"3\"", game.Screen());
		}
	}

	[Fact]
	public void TheBackKeyPausesAndResumesTheFightButNotTheIntro()
	{
		using (TestGame game = OnMap())
		{
			// EnterFight stops at the intro, before the prepare screen.
			game.EnterFight();
			Assert.True(Combat.Skippable);
			// Back during the intro opens no pause overlay and leaves the intro skippable.
			game.Run("back", "wait 0.5");
			Assert.DoesNotContain("UICamera/PauseOverlay/", game.Screen());
			Assert.True(Combat.Skippable);
			game.FightOnPrepareScreen();
			game.Run("back", "wait 0.5");
			Assert.Contains("UICamera/PauseOverlay/Resume\n", game.Screen());
			// While paused, the combat's time does not advance: its delta time is zero.
			Assert.Equal(0f, Combat.CombatTimeWrapper.DeltaTime);
			game.Run("back", "wait 0.5");
			Assert.DoesNotContain("UICamera/PauseOverlay/", game.Screen());
			// A second back closes the overlay, and combat time runs again.
			Assert.True(Combat.CombatTimeWrapper.DeltaTime > 0f);
		}
	}
}
