// The store: buy, can't afford (currency suggestion, billing unpaid), equip, set details.
using System;
using UnityEngine;
using Xunit;

/// <summary>
/// Each fact starts a new game with its own save folder, drives it by typed commands, and checks
/// the profile and the text the screen prints. The static helpers read the one GameManager
/// instance, so each of them sees the running game's current state.
/// </summary>
public class StoreTests
{
	// From the start to the store (its category tabs, dropped down on entry, closed by a touch on their background).
	static TestGame StartInStore()
	{
		// The constructor makes a fresh temporary data folder and answers the first-launch
		// question with No, so every test starts with a new player.
		TestGame game = new TestGame();
		// The touch closes the first battle's panel that the map shows. The last tap closes the
		// category tabs, which drop down when the store opens.
		game.Run("wait 3", "touch", "wait 1", "tap WorldMapUIController/AnchorRight/ButtonStore", "wait 1", "tap StoreMain/Filter/ButtonFilterBg", "wait 1");
		Assert.Equal(GameManager.State.STORE, game.State);
		// Screen lines read path: "text", so this checks that the label is built and shows the
		// profile's coin count.
		Assert.Contains("StoreMain/LblSoftCurrency: \"" + Profile.CurrentSoftCurrency + "\"", game.Screen());
		return game;
	}

	static bool OnPage(string itemId)
	{
		// Null here means no card under the list holds the item, apart from its Featured copy.
		return Find(itemId) != null;
	}

	// The path of the card that shows this item now (not its Featured copy).
	static string Card(string itemId)
	{
		// Throwing matters here because "tap " + null + "/ButtonBuy" would become "tap
		// /ButtonBuy", a path the runner would be sent without error.
		string path = Find(itemId);
		if (path == null)
			throw new InvalidOperationException(itemId + " is not on the store's page");
		return path;
	}

	static string Find(string itemId)
	{
		// The first matching card wins. Cards with no StoreItemData are skipped before their
		// ItemData is read, and Featured cards are skipped so a tap reaches the item's own
		// category card.
		foreach (ItemCardController card in GameObject.Find("StoreMain/List").GetComponentsInChildren<ItemCardController>())
			if (card.StoreItemData != null && card.StoreItemData.ItemData.Id == itemId && card.StoreItemData.Category != "Featured")
				return "StoreMain/List/" + card.name;
		return null;
	}

	static PlayerProfile Profile
	{
		// The profile is read again on every use, never cached.
		get { return GameManager.Instance.PlayerProfile; }
	}

	// the player's attack, with the equipment
	static float Attack
	{
		get { return Profile.PlayerConfig.Stats.TotalAttackPower; }
	}

	// Buys the Spatha (300 coins), answering Yes to the confirmation.
	static void BuySpatha(TestGame game)
	{
		// The card is looked up when the purchase runs. The confirmation's text is checked before
		// ButtonOne (Yes), so a different popup fails the test here rather than being confirmed.
		game.Run("tap " + Card("WeaponSpatha") + "/ButtonBuy", "wait 0.5");
		Assert.Contains("PopupSmall(Clone)/Message: \"Buy Spatha?\"", game.Screen());
		game.Run("tap PopupSmall(Clone)/ButtonOne", "wait 0.5");
	}

	[Fact]
	public void BuyingAnAffordableWeaponTakesItsPriceAndEquipsIt()
	{
		using (TestGame game = StartInStore())
		{
			// These values are taken before the purchase, so the checks below compare against
			// them; with 1000 coins, 700 are expected afterwards.
			int coins = Profile.CurrentSoftCurrency;
			float attack = Attack;
			BuySpatha(game);
			Assert.Equal(coins - 300, Profile.CurrentSoftCurrency);
			Assert.Equal(1, Profile.PlayerInventory.GetItemAmount("WeaponSpatha"));
			// The purchase equips the weapon with no further tap.
			Assert.Equal("WeaponSpatha", Profile.GetItemEquipped(ItemEquippable.EquipType.Weapon).Id);
			Assert.True(Attack > attack);
			string screen = game.Screen();
			// After the purchase the card shows ButtonEquipped instead of its buy button.
			Assert.Contains(Card("WeaponSpatha") + "/ButtonEquipped", screen);
			Assert.Contains("StoreMain/LblSoftCurrency: \"" + (coins - 300) + "\"", screen);
		}
	}

	[Fact]
	public void AWeaponTooDearOpensTheSuggestionWhosePackEndsUnpaid()
	{
		using (TestGame game = StartInStore())
		{
			int coins = Profile.CurrentSoftCurrency;
			game.Run("tap " + Card("WeaponFalx") + "/ButtonBuy", "wait 0.5");
			string screen = game.Screen();
			// The shortfall is worked out from the coins held: with 500 coins the expected message
			// says 700 more.
			Assert.Contains("PopupPurchase(Clone)/Message: \"Falx costs >1200. You need >" + (1200 - coins) + " more.\"", screen);
			Assert.Contains("PopupPurchase(Clone)/Suggestion1/ItemCard(Clone)/LblName: \"Bag of Coins\"", screen);
			Assert.Contains("PopupPurchase(Clone)/Suggestion2/ItemCard(Clone)/LblName: \"Chest of Coins\"", screen);

			// the pack goes to billing, which answers that the player cancelled: nothing paid, nothing given
			string log = game.Run("tap PopupPurchase(Clone)/Suggestion1/ItemCard(Clone)/ButtonBuyIAP", "wait 1");
			// The log is whatever the game printed to the console during this Run call, captured
			// by TestGame.Run.
			Assert.Contains("Billing.RequestPurchase(sc_pack_small", log);
			Assert.Contains("HANDLE REQUEST CANCELED BY USER", log);
			Assert.Equal(coins, Profile.CurrentSoftCurrency);
			Assert.Equal(0, Profile.PlayerInventory.GetItemAmount("WeaponFalx"));
			Assert.Equal(0, Profile.PlayerInventory.GetItemAmount("CurrencyPackSC"));
			// A refused payment leaves the profile exactly as it was, with WeaponGladius still
			// equipped.
			Assert.Equal("WeaponGladius", Profile.GetItemEquipped(ItemEquippable.EquipType.Weapon).Id);
		}
	}

	[Fact]
	public void EquippingAnotherOwnedWeaponChangesTheStatsBack()
	{
		using (TestGame game = StartInStore())
		{
			// The Pugio is bought the same way as the Spatha, but its confirmation text is not
			// checked.
			game.Run("tap " + Card("WeaponPugio") + "/ButtonBuy", "wait 0.5", "tap PopupSmall(Clone)/ButtonOne", "wait 0.5");
			Assert.Equal("WeaponPugio", Profile.GetItemEquipped(ItemEquippable.EquipType.Weapon).Id);
			float attack = Attack;
			BuySpatha(game);
			// Attack is recorded after the Pugio is equipped, so equipping the Pugio again must
			// bring back exactly that value.
			Assert.NotEqual(attack, Attack);
			game.Run("tap " + Card("WeaponPugio") + "/ButtonEquip", "wait 0.5");
			Assert.Equal("WeaponPugio", Profile.GetItemEquipped(ItemEquippable.EquipType.Weapon).Id);
			Assert.Equal(attack, Attack);
			Assert.Equal(1, Profile.PlayerInventory.GetItemAmount("WeaponSpatha"));
			// The Spatha stays owned. Its card changes to ButtonEquip because it is no longer the
			// equipped weapon.
			Assert.Contains(Card("WeaponSpatha") + "/ButtonEquip", game.Screen());
		}
	}

	[Fact]
	public void ASetsCardOpensItsDetailsWhoseBuyGivesTheWholeSet()
	{
		using (TestGame game = StartInStore())
		{
			// pages on, past the tomes
			for (int page = 0; page < 4 && !OnPage("SetCenturion"); page++)
				game.Run("swipe left", "wait 1");
			// The loop stops after four swipes or once the set's card is found; if it is still
			// missing, Card throws here.
			game.Run("tap " + Card("SetCenturion") + "/ButtonCompare", "wait 0.5");
			string screen = game.Screen();
			Assert.Contains("SetDetailsWindow(Clone)/LblName: \"Centurion Set\"", screen);
			Assert.Contains("SetDetailsWindow(Clone)/List/ItemCard(Clone)/LblName: \"Centurion Armour\"", screen);
			Assert.Contains("SetDetailsWindow(Clone)/List/ItemCard(Clone)/LblName: \"Centurion Helmet\"", screen);
			// The set is priced in the hard currency, and the buy below takes exactly those 8
			// gems.
			Assert.Contains("SetDetailsWindow(Clone)/ButtonBuy/LblValue: \"<8\"", screen);

			int gems = Profile.CurrentHardCurrency;
			game.Run("tap SetDetailsWindow(Clone)/ButtonBuy", "wait 0.5", "tap PopupSmall(Clone)/ButtonOne", "wait 1");
			Assert.Equal(gems - 8, Profile.CurrentHardCurrency);
			Assert.Equal("ArmorCenturion", Profile.GetItemEquipped(ItemEquippable.EquipType.Armor).Id);
			Assert.Equal("HelmetCenturion", Profile.GetItemEquipped(ItemEquippable.EquipType.Helmet).Id);
			// A successful buy closes the details window, and both pieces of the set become
			// equipped.
			Assert.DoesNotContain("SetDetailsWindow(Clone)/LblName", game.Screen());
			Assert.Contains("StoreMain/LblHardCurrency: \"" + (gems - 8) + "\"", game.Screen());
			// a swipe the other way pages back
			game.Run("tap PopupSmall(Clone)/ButtonOne", "wait 0.5", "swipe right", "wait 1");
			// One swipe back is enough to take the set's card off the page.
			Assert.False(OnPage("SetCenturion"));
		}
	}

	// The spent point comes back; the popup's window closes with Yes, so the stats screen and the store take taps again.
	[Fact]
	public void TheTomeOfRebirthGivesBackThePointsAndLeavesTheScreensFreeToTap()
	{
		using (TestGame game = TestGame.OnMap())
		{
			// The XP gives the player stat points, and one of them is then spent on attack from
			// the stats screen.
			Profile.AddXP(150);
			const string ToStore = "tap WorldMapUIController/AnchorRight/ButtonStore";
			// The Stats tab scrolls the list to the tomes, and the 4.5 second wait lets that
			// scroll finish.
			game.Run("tap WorldMapUIController/AnchorLeft/ButtonStats", "wait 0.5", "tap StatsController/Stats/ButtonAddAttack", "tap StatsController/ButtonBack",
				"wait 1", "touch", "wait 1", ToStore, "wait 1", "tap StoreMain/Filter/Tabs/Stats/ButtonTab", "wait 4.5");
			// The tome's confirmation is a PopupBigIcon, not a PopupSmall. Saying Yes sends the
			// game to the stats screen.
			game.Run("tap " + Card("TomeRespec") + "/ButtonBuy", "wait 0.5", "tap PopupBigIcon(Clone)/ButtonOne", "wait 1");
			Assert.Equal(GameManager.State.PLAYER_STATS, game.State);
			Assert.Equal(3, Profile.StatPointsBuffer);
			game.Run("tap StatsController/Stats/ButtonAddAttack", "tap StatsController/ButtonBack", "wait 1", "touch", "wait 1", ToStore, "wait 1",
				"tap StoreMain/Filter/ButtonFilterBg", "wait 1");
			// Going from 3 to 2 shows the stats screen accepted the tap. The buy below shows the
			// store accepts taps too.
			Assert.Equal(2, Profile.StatPointsBuffer);
			BuySpatha(game);
			Assert.Equal(1, Profile.PlayerInventory.GetItemAmount("WeaponSpatha"));
		}
	}

	// The cards the store's list shows now, in the list's order (the first shown first).
	static ItemCardController[] Page()
	{
		ItemCardController[] cards = GameObject.Find("StoreMain/List").GetComponentsInChildren<ItemCardController>();
		// Cards are ordered by the number after the name's four-letter prefix, compared as
		// integers: Item2, Item10 and Item1 sort to Item1, Item2, Item10. A name without a number
		// after the prefix makes int.Parse throw.
		Array.Sort(cards, delegate(ItemCardController a, ItemCardController b) { return int.Parse(a.name.Substring(4)).CompareTo(int.Parse(b.name.Substring(4))); });
		return cards;
	}

	[Fact]
	public void ATabTapScrollsTheListToItsCategory()
	{
		using (TestGame game = StartInStore())
		{
			// ButtonShowFilter drops the tabs down again, because StartInStore closed them.
			game.Run("tap StoreMain/Filter/ButtonShowFilter", "wait 1", "tap StoreMain/Filter/Tabs/Shield/ButtonTab", "wait 4.5");
			Assert.Equal("ShieldScutum", Page()[0].StoreItemData.ItemData.Id);
			string screen = game.Screen();
			Assert.Contains("StoreMain/Filter/LblCategory: \"Shields\"", screen);
			// The first card's name is read from Page(), because the card's path depends on where
			// the list has scrolled.
			Assert.Contains("StoreMain/List/" + Page()[0].name + "/LblName: \"Scutum\"", screen);
			// the tabs went up again
			Assert.DoesNotContain("StoreMain/Filter/Tabs/Armor/ButtonTab", screen);
		}
	}

	[Fact]
	public void TheRecommendedItemShowsFirstInFeatured()
	{
		using (TestGame game = StartInStore())
		{
			// no equipment beats the next enemy at a suggested price, so the store recommends a health potion pack (not the hidden gift)
			StoreData featured = Page()[0].StoreItemData;
			// Item0 is the first card, and it belongs to the Featured category.
			Assert.Equal("Featured", featured.Category);
			Assert.Equal("PackHealthPotions", featured.ItemData.Id);
			string screen = game.Screen();
			Assert.Contains("StoreMain/Filter/LblCategory: \"Featured\"", screen);
			Assert.Contains("StoreMain/List/Item0/UpperBanner/LblRecommended: \"Recommended\"", screen);
			// The price is read from the card's buy button exactly as the screen prints it.
			Assert.Contains("StoreMain/List/Item0/ButtonBuy/LblValue: \">100\"", screen);
		}
	}

	[Fact]
	public void SayingNoToTheConfirmationTakesNothingAndLeavesTheStoreFreeToBuy()
	{
		using (TestGame game = StartInStore())
		{
			int coins = Profile.CurrentSoftCurrency;
			// ButtonTwo is No.
			game.Run("tap " + Card("WeaponSpatha") + "/ButtonBuy", "wait 0.5", "tap PopupSmall(Clone)/ButtonTwo", "wait 0.5");
			Assert.Equal(coins, Profile.CurrentSoftCurrency);
			Assert.Equal(0, Profile.PlayerInventory.GetItemAmount("WeaponSpatha"));
			// The popup is gone, so nothing is left over to block the purchase that follows.
			Assert.DoesNotContain("PopupSmall(Clone)", game.Screen());
			BuySpatha(game);
			Assert.Equal(1, Profile.PlayerInventory.GetItemAmount("WeaponSpatha"));
			Assert.Equal(coins - 300, Profile.CurrentSoftCurrency);
		}
	}
}
