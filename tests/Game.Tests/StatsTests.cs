// Levelling up, the player-stats screen and its points, the perks overlay's slots and perks.
using UnityEngine;
using Xunit;

public class StatsTests
{
	/// <summary>
	/// These are the stats screen's perk slot buttons. LeechCard and OverlaySlot0 are the paths
	/// inside the perks overlay used to pick a perk and place it.
	/// </summary>
	const string Slot0 = "StatsController/PerkSlots/Slot0/Button";
	const string Slot2 = "StatsController/PerkSlots/Slot2/Button";
	const string LeechCard = "PerksOverlay(Clone)/PerkList/PerkCard(Clone)[Leech]";
	const string OverlaySlot0 = "PerksOverlay(Clone)/SlotGroup/Slot0/Frame/Button";

	static void GoToStats(TestGame game)
	{
		// Every caller starts on the map, and the stats button there must switch the game state to
		// PLAYER_STATS.
		game.Run("tap WorldMapUIController/AnchorLeft/ButtonStats", "wait 0.5");
		Assert.Equal(GameManager.State.PLAYER_STATS, game.State);
	}

	static PlayerProfile Profile
	{
		get { return GameManager.Instance.PlayerProfile; }
	}

	// A won fight's XP (given as CombatController gives it on a win) past the level's XP.
	[Fact]
	public void XpPastTheLevelRaisesTheLevelAndThePoints()
	{
		using (TestGame game = TestGame.OnMap())
		{
			Assert.Equal(1, Profile.CurrentLevel);
			Assert.Equal(0, Profile.StatPointsBuffer);
			int hc = Profile.CurrentHardCurrency;
			// From level 1, 150 XP must reach level 2, give 3 stat points and add exactly 1 hard
			// currency.
			Profile.AddXP(150);
			Assert.Equal(2, Profile.CurrentLevel);
			Assert.Equal(3, Profile.StatPointsBuffer);
			Assert.Equal(hc + 1, Profile.CurrentHardCurrency);
			GoToStats(game);
			string screen = game.Screen();
			Assert.Contains("StatsController/Top/LblLevel: \"2\"", screen);
			Assert.Contains("StatsController/Stats/LblStatPoints: \"3\"", screen);
		}
	}

	[Fact]
	public void APointAddedToAttackRaisesItUntilNoPointsAreLeft()
	{
		using (TestGame game = TestGame.OnMap())
		{
			// 100 XP is enough for level 2 and 3 points. Attack starts at 15, and each tap adds 1
			// point and takes 1 from the buffer; after 4 taps it is 18, the buffer is 0 and the
			// add button is hidden.
			Profile.AddXP(100);
			GoToStats(game);
			Assert.Contains("StatsController/Stats/LblAttack: \"15\"", game.Screen());
			game.Run("tap StatsController/Stats/ButtonAddAttack");
			Assert.Contains("StatsController/Stats/LblAttack: \"16\"", game.Screen());
			Assert.Contains("StatsController/Stats/LblStatPoints: \"2\"", game.Screen());
			game.Run("tap StatsController/Stats/ButtonAddAttack", "tap StatsController/Stats/ButtonAddAttack", "tap StatsController/Stats/ButtonAddAttack");
			Assert.Equal(0, Profile.StatPointsBuffer);
			Assert.Contains("StatsController/Stats/LblAttack: \"18\"", game.Screen());
			Assert.DoesNotContain("ButtonAddAttack", game.Screen());
			Assert.Equal(18, (int)Profile.PlayerConfig.Stats.TotalAttackPower);
		}
	}

	[Fact]
	public void APerkEquippedInASlotActsInTheNextFight()
	{
		using (TestGame game = TestGame.OnMap())
		{
			GoToStats(game);
			// Opening the slot, picking the Leech card, placing it in the overlay's slot 0 and
			// going back stores leech in the profile's slot 0.
			game.Run("tap " + Slot0, "wait 0.5", "tap " + LeechCard, "tap " + OverlaySlot0, "tap PerksOverlay(Clone)/ButtonBack");
			Assert.Equal(PerkSlotType.leech, Profile.PlayerPerks.PerkSlot[0]);
			Assert.Contains("StatsController/PerkSlots/Slot0/Name: \"Leech\"", game.Screen());

			// A fight is reached from the map flag Battle1. The equipped perk must be enabled,
			// with an HpAmount of 10, while the unequipped bleed perk stays off.
			game.Run("tap StatsController/ButtonBack", "wait 1", "touch", "wait 1",
				"tap UICamera/FlagBattle(Clone)[Battle1]", "wait 1", "tap WorldMapController/InfoBattle(Clone)/ButtonFight", "wait 2");
			Assert.Equal(GameManager.State.COMBAT, game.State);
			PerkController perks = GameObject.Find("CombatController").GetComponent<PerkController>();
			PerkLeech leech = perks.PerksOverlayController.PerksSet.PerkLeech;
			Assert.True(leech.Enabled);
			Assert.Equal(10f, leech.HpAmount);
			Assert.False(perks.PerksOverlayController.PerksSet.PerkBleed.Enabled);
		}
	}

	[Fact]
	public void BuyingALockedSlotWithTooLittleCurrencyLeavesItLocked()
	{
		using (TestGame game = TestGame.OnMap())
		{
			GoToStats(game);
			int hc = Profile.CurrentHardCurrency;
			// The test needs less than the slot's price of 20. Tapping the locked slot offers a
			// currency pack, and ButtonTwo declines it, leaving the slot and the balance as they
			// were.
			Assert.True(hc < 20);
			Assert.Contains("StatsController/PerkSlots/Slot2/Price: \"<20\"", game.Screen());
			// the game offers a currency pack; the player declines
			game.Run("tap " + Slot2, "wait 0.5");
			Assert.Contains("PopupPurchase(Clone)/ButtonTwo", game.Screen());
			game.Run("tap PopupPurchase(Clone)/ButtonTwo", "wait 0.5");
			Assert.Equal(PerkSlotType.locked, Profile.PlayerPerks.PerkSlot[2]);
			Assert.Equal(hc, Profile.CurrentHardCurrency);
			Assert.Contains("StatsController/PerkSlots/Slot2/Name: \"Locked\"", game.Screen());
		}
	}

	[Fact]
	public void LevelPointsAndPerksSurviveASaveAndLoad()
	{
		using (TestGame game = TestGame.OnMap())
		{
			Profile.AddXP(150);
			// The asserted 11 follows from a start of 10: 10 + 1 for the level + 20 added − 20 for
			// the slot = 11.
			Profile.AddHardCurrency(20, "Test", "Test");
			GoToStats(game);
			game.Run("tap StatsController/Stats/ButtonAddAttack");
			game.Run("tap " + Slot2, "wait 0.5", "tap PopupSmall(Clone)/ButtonOne", "wait 0.5");
			Assert.Equal(PerkSlotType.none, Profile.PlayerPerks.PerkSlot[2]);
			Assert.Equal(11, Profile.CurrentHardCurrency);
			game.Run("tap " + Slot0, "wait 0.5", "tap " + LeechCard, "tap " + OverlaySlot0, "tap PerksOverlay(Clone)/ButtonBack");

			// After the restart, level 2 must remain. The buffer is 2, which is 3 minus the point
			// spent, and attack is 16, which is 15 + 1. Leech is kept in slot 0, and the bought
			// slot 2 shows as Empty.
			game.Restart();
			game.Run("wait 3", "touch", "wait 1");
			Assert.Equal(2, Profile.CurrentLevel);
			Assert.Equal(2, Profile.StatPointsBuffer);
			Assert.Equal(16, (int)Profile.PlayerConfig.Stats.TotalAttackPower);
			Assert.Equal(PerkSlotType.leech, Profile.PlayerPerks.PerkSlot[0]);
			Assert.Equal(PerkSlotType.none, Profile.PlayerPerks.PerkSlot[2]);
			GoToStats(game);
			string screen = game.Screen();
			Assert.Contains("StatsController/PerkSlots/Slot0/Name: \"Leech\"", screen);
			Assert.Contains("StatsController/PerkSlots/Slot2/Name: \"Empty\"", screen);
		}
	}
}
