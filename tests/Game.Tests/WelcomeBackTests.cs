// The welcome-back and daily-bonus screen, the daily bonus day by day, and the server's timed events.
using System;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// End-to-end tests that drive a running game through scripted commands ("wait", "tap", "touch",
/// "back", "pause", "resume") and check its screen text, its state, the player's currencies and
/// PlayerPrefs. The daily-bonus tests run a plain TestGame and shift the stored last-bonus time
/// back by whole days, so a restart or a resume sees a later day. The event tests run inside
/// ServedGame, which serves a temporary copy of the server data with its own events and
/// welcome-back files. Every game is disposed by a using block before the next test relies on
/// PlayerPrefs.
/// </summary>
public class WelcomeBackTests
{
	/// <summary>
	/// Format that MoveLastBonusBack uses to write the shifted last-bonus time back into
	/// PlayerPrefs.
	/// </summary>
	const string DateFormat = "yyyy-MM-ddTHH:mm:ss.fffffffzzz";
	const string DailyBonusButton = "WorldMapUIController/AnchorLeft/ButtonDailyBonus";

	static string Date(DateTime utc)
	{
		// "o" gives the round-trip form; for DateTime.UtcNow and its offsets this ends in "Z". The
		// event and welcome-back lines carry their open and close times in this form.
		return utc.ToString("o", CultureInfo.InvariantCulture);
	}

	// A game served by its own server stand-in: src/Data/Server with the events file replaced.
	sealed class ServedGame : IDisposable
	{
		readonly string _folder;
		readonly UpdateServer _server = new UpdateServer();
		public readonly TestGame Game;

		// the files given are written with "{server}" replaced by the server's address
		public ServedGame(string events, string welcomeBack = null)
		{
			// A fresh folder for each instance, so that tests never share or overwrite each
			// other's served files.
			_folder = Path.Combine(Path.GetTempPath(), "game-server-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(_folder);
			foreach (string file in Directory.GetFiles(Path.Combine(GameRunner.DataFolder, "Server")))
				File.Copy(file, Path.Combine(_folder, Path.GetFileName(file)));
			string url = _server.Start(_folder);
			// Written after the copy, so it replaces any events file copied from the data folder.
			File.WriteAllText(Path.Combine(_folder, "gameEvents_1"), events);
			if (welcomeBack != null)
				File.WriteAllText(Path.Combine(_folder, "gameWelcomeBack_1"), welcomeBack.Replace("{server}", url));
			File.WriteAllBytes(Path.Combine(_folder, "banner.png"), new byte[] { 137, 80, 78, 71 });
			// The game is built only after every file is in place, and "wait 3" gives it time to
			// start against the served files.
			Game = new TestGame(url, true);
			Game.Run("wait 3");
		}

		public void Dispose()
		{
			// The game goes first, then the server, and the folder it served is deleted last.
			Game.Dispose();
			_server.Stop();
			Directory.Delete(_folder, true);
		}
	}

	[Fact]
	public void AFreshProfileGetsTheFirstDaysBonusAndTheScreenShowsIt()
	{
		using (TestGame game = new TestGame())
		{
			game.Run("wait 3");
			Assert.Equal(GameManager.State.WORLD_MAP, game.State);
			// A fresh profile ends at 600 soft currency once the first day's bonus has been
			// granted on start.
			Assert.Equal(600, GameManager.Instance.PlayerProfile.CurrentSoftCurrency);
			Assert.Equal(1, PlayerPrefs.GetInt(WelcomeBackManager.PLAYERPREFS_CURRENT_DAILYBONUS_KEY));

			game.Run("tap " + DailyBonusButton, "wait 0.5");
			string screen = game.Screen();
			Assert.Contains("WelcomeBackController/Screen/LblMessage: \"Welcome back, gladiator! Your daily bonus awaits.\"", screen);
			Assert.Contains("WelcomeBackController/Screen/Days/DailyBonusCard(Clone)/LblDay: \"Day 1\"", screen);
			Assert.Contains("WelcomeBackController/Screen/Days/DailyBonusCard(Clone)/LblDay: \"Day 5\"", screen);
			Assert.Contains("WelcomeBackController/Screen/Days/DailyBonusCard(Clone)/Rewards/LblRegular: \"x 100\"", screen);
			// Exactly one card shows today's regular bonus as received.
			Assert.Single(Occurrences(screen, "TagRegular: \"Received today\""));
			// the screen again the same day grants nothing more
			game.Run("tap WelcomeBackController/Screen/ButtonClose", "tap " + DailyBonusButton, "wait 0.5");
			// Still 600: opening the screen a second time on the same day adds nothing.
			Assert.Equal(600, GameManager.Instance.PlayerProfile.CurrentSoftCurrency);
			// back closes the screen, not the game
			game.Run("back", "wait 0.5");
			Assert.DoesNotContain("WelcomeBackController/Screen", game.Screen());
			Assert.DoesNotContain("Popup", game.Screen());
		}
	}

	[Fact]
	public void ComingBackTheNextDayShowsTheScreenAndGrantsTheSecondDaysBonus()
	{
		using (TestGame game = new TestGame())
		{
			game.Run("wait 3");
			// The stored last-bonus time moves one day back, so the restart counts as the next day
			// and grants day 2, raising 600 to 800.
			MoveLastBonusBack(1);
			game.Restart();
			game.Run("wait 3");
			Assert.Equal(GameManager.State.WORLD_MAP, game.State);
			Assert.Equal(800, GameManager.Instance.PlayerProfile.CurrentSoftCurrency);
			Assert.Equal(2, PlayerPrefs.GetInt(WelcomeBackManager.PLAYERPREFS_CURRENT_DAILYBONUS_KEY));
			Assert.Equal(5, PlayerPrefs.GetInt(WelcomeBackManager.PLAYERPREFS_WINS_DAILYBONUS_KEY_TARGET));
			// shown by itself: day 1 received, day 2 today
			string screen = game.Screen();
			Assert.Contains("WelcomeBackController/Screen", screen);
			Assert.Contains("WorldMapUIController/Top/LblSoftCurrency: \"800\"", screen);
			Assert.Contains("WelcomeBackController/Screen/Days/DailyBonusCard(Clone)/LblDone: \"Received\"", screen);
			Assert.Single(Occurrences(screen, "LblDone: \"Received\""));
			Assert.Single(Occurrences(screen, "TagRegular: \"Received today\""));
		}
	}

	[Fact]
	public void AMissedDayStartsTheRunAgainAtTheFirstDay()
	{
		using (TestGame game = new TestGame())
		{
			game.Run("wait 3");
			PlayerPrefs.SetInt(WelcomeBackManager.PLAYERPREFS_CURRENT_DAILYBONUS_KEY, 3);
			// With the streak at day 3 and the last bonus two days back, one day was missed. The
			// resume starts over at day 1 and grants day 1's x 100, so 600 becomes 700.
			MoveLastBonusBack(2);
			game.Run("pause", "resume", "wait 1");
			Assert.Equal(1, PlayerPrefs.GetInt(WelcomeBackManager.PLAYERPREFS_CURRENT_DAILYBONUS_KEY));
			Assert.Equal(700, GameManager.Instance.PlayerProfile.CurrentSoftCurrency);
		}
	}

	// After the last day's regular bonus, enough wins that day give its boosted bonus (the fight's victory asks for it).
	[Fact]
	public void TheLastDayIsBoostedAfterEnoughWins()
	{
		using (TestGame game = new TestGame())
		{
			game.Run("wait 3");
			PlayerPrefs.SetInt(WelcomeBackManager.PLAYERPREFS_CURRENT_DAILYBONUS_KEY, 5);
			Reward boosted = null;
			for (int win = 0; win < 5; win++)
				boosted = WelcomeBackManager.Instance.VerifyBoostReward(true) ?? boosted;
			Assert.NotNull(boosted);
			Assert.Equal(5, boosted.HardCurrency);
			Assert.Equal(15, GameManager.Instance.PlayerProfile.CurrentHardCurrency);
			Assert.True(WelcomeBackManager.Instance.HasPlayerBoostedToday());
		}
	}

	// The first fight won in a game served these events: its own XP card (the battle's cards: its coins, then its XP).
	static int BattleXp(ServedGame served)
	{
		served.Game.Run("touch", "wait 1");
		served.Game.WinFight();
		// Each match is a card's "Battle Reward" name line with its value on the next line. The
		// last match is the XP card. With no match, Count - 1 is -1 and the indexer throws.
		MatchCollection cards = Regex.Matches(served.Game.Screen(), "/Name: \"Battle Reward\"\n.*/Value: \"([0-9]+)\"");
		return int.Parse(cards[cards.Count - 1].Groups[1].Value);
	}

	[Fact]
	public void AnOpenXpEventMultipliesTheFightsXpAndAnEndedOneDoesNot()
	{
		// the same fight in a game served no events
		int xp;
		// An empty events file gives the baseline XP of the same fight with no multiplier.
		using (ServedGame served = new ServedGame(""))
			xp = BattleXp(served);
		DateTime now = DateTime.UtcNow;
		// Only xpWeekend is open now, from an hour ago to an hour ahead. The other two closed six
		// days ago. The XP multiplier is therefore 2, not 3, and the soft-currency multiplier
		// stays 1 because the SC 4 event has ended.
		string events = "GLOBAL_MULTIPLYER,xpWeekend," + Date(now.AddHours(-1)) + "," + Date(now.AddHours(1)) + ",XP,2\n"
			+ "GLOBAL_MULTIPLYER,xpLastWeek," + Date(now.AddDays(-7)) + "," + Date(now.AddDays(-6)) + ",XP,3\n"
			+ "GLOBAL_MULTIPLYER,scLastWeek," + Date(now.AddDays(-7)) + "," + Date(now.AddDays(-6)) + ",SC,4\n";
		using (ServedGame served = new ServedGame(events))
		{
			PlayerProfile profile = GameManager.Instance.PlayerProfile;
			Assert.Equal(2f, profile.GetXpMultiplier());
			Assert.Equal(1f, profile.GetScMultiplier());
			// raised by the open event's 2 only, not by the ended one's 3
			Assert.Equal(2 * xp, BattleXp(served));
		}
	}

	[Fact]
	public void AMalformedLineInTheEventsFileIsSkipped()
	{
		DateTime now = DateTime.UtcNow;
		string open = Date(now.AddHours(-1)) + "," + Date(now.AddHours(1));
		// The unknown PARTY type and the non-numeric "lots" value are skipped. The well-formed 2.5
		// line still applies, so one bad line does not discard the file.
		string events = "PARTY,x," + open + ",all\n"
			+ "GLOBAL_MULTIPLYER,xpBroken," + open + ",XP,lots\n"
			+ "GLOBAL_MULTIPLYER,xpDouble," + open + ",XP,2.5\n"
			+ "MESSAGE,hello," + open + ",Double XP all day\n";
		using (ServedGame served = new ServedGame(events))
		{
			Assert.Equal(2.5f, GameManager.Instance.PlayerProfile.GetXpMultiplier());
			// The events text is stored exactly as received, bad lines included.
			Assert.Equal(events, PlayerPrefs.GetString(TimedEventManager.PLAYERPREFS_GAME_EVENTS_TXT_KEY));
		}
	}

	[Fact]
	public void AnOpenGiftEventShowsItsGiftInTheStore()
	{
		DateTime now = DateTime.UtcNow;
		string events = "GIFT,giftSpring," + Date(now.AddHours(-1)) + "," + Date(now.AddHours(1)) + ",GiftHealthPotions\n";
		using (ServedGame served = new ServedGame(events))
		{
			TestGame game = served.Game;
			Assert.True(GameManager.Instance.PlayerProfile.IsGiftAvaliable());
			game.Run("touch", "tap WorldMapUIController/AnchorRight/Badge1/BadgeGift(Clone)", "wait 1");
			Assert.Equal(GameManager.State.STORE, game.State);
			// the store opens on its gift category, with the gift's card
			string screen = game.Screen();
			Assert.Contains("StoreMain/Filter/LblCategory: \"Gifts\"", screen);
			Assert.Contains("StoreMain/List/Item0/LblName: \"Gift: 5 Health Potions\"", screen);
			// taking the gift (the first tap folds the filter's tabs) stores it with its item
			game.Run("tap StoreMain/List/Item0/ButtonBuy", "wait 1", "tap StoreMain/List/Item0/ButtonBuy", "wait 1");
			Assert.Contains("StoreMain/List/Item0/ButtonOwned", game.Screen());
			foreach (ItemInventory item in GameManager.Instance.PlayerProfile.PlayerInventory)
				Assert.True(item.ItemData, item.Amount + " " + item.ItemData.Id);
		}
	}

	// An item-visibility event hides its item's card; the store opens with the others.
	[Fact]
	public void AnOpenVisibilityEventHidesItsItemInTheStore()
	{
		string events = "ITEM_VISIBILITY,noPugio," + Date(DateTime.UtcNow.AddHours(-1)) + "," + Date(DateTime.UtcNow.AddHours(1)) + ",WeaponPugio,Store,false\n";
		using (ServedGame served = new ServedGame(events))
		{
			TestGame game = served.Game;
			// The 4.5-second wait lets the weapon list load before the screen is read.
			game.Run("touch", "tap WorldMapUIController/AnchorRight/ButtonStore", "wait 1", "tap StoreMain/Filter/Tabs/Weapon/ButtonTab", "wait 4.5");
			Assert.Equal(GameManager.State.STORE, game.State);
			Assert.Contains("StoreMain/Filter/LblCategory: \"Weapons\"", game.Screen());
			Assert.Contains("StoreMain/List/Item1/LblName: \"Spatha\"", game.Screen());
			// No card anywhere on the screen may mention Pugio, while Spatha is still listed.
			Assert.DoesNotContain("Pugio", game.Screen());
		}
	}

	// The message's banner, once its image is loaded, opens the store on the message's category.
	[Fact]
	public void TheBannerOpensTheStoreOnTheMessagesCategory()
	{
		// The welcome-back line is open from a day ago to a day ahead. It names the served
		// banner.png and the category "Shield".
		string welcome = Date(DateTime.UtcNow.AddDays(-1)) + "," + Date(DateTime.UtcNow.AddDays(1)) + ",welcomeBackText,{server}/banner.png,,Shield,,\n";
		using (ServedGame served = new ServedGame("", welcome))
		{
			TestGame game = served.Game;
			string category = null;
			game.Run("touch", "tap " + DailyBonusButton, "wait 0.5");
			((WelcomeBackController)UnityEngine.Object.FindObjectOfType(typeof(WelcomeBackController))).EventGoToStoreCategory += delegate(string c) { category = c; };
			game.Run("tap WelcomeBackController/Screen/ButtonBanner", "wait 1");
			Assert.Equal("Shield", category);
			Assert.Equal(GameManager.State.STORE, game.State);
		}
	}

	static void MoveLastBonusBack(int days)
	{
		// AdjustToUniversal keeps the parsed time in UTC before the days are subtracted.
		DateTime last = DateTime.ParseExact(PlayerPrefs.GetString(WelcomeBackManager.PLAYERPREFS_LAST_DAILYBONUS_KEY), "o",
			CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
		PlayerPrefs.SetString(WelcomeBackManager.PLAYERPREFS_LAST_DAILYBONUS_KEY, last.AddDays(-days).ToString(DateFormat, CultureInfo.InvariantCulture));
		// Saved right away so that the next restart or resume reads the shifted time.
		PlayerPrefs.Save();
	}

	static string[] Occurrences(string text, string part)
	{
		string[] pieces = text.Split(new string[] { part }, StringSplitOptions.None);
		// Splitting on the part gives one more piece than it has occurrences. For example, "a X b
		// X c" split on "X" gives 3 pieces, so 2 occurrences. The array's elements are empty; only
		// its length carries the count.
		return new string[pieces.Length - 1];
	}
}
