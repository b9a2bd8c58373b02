// Quests and challenges: a victories quest completes and pays once, an items quest completes on
// the purchase, the quest panel shows each challenge's progress, and quests with their progress survive a save and load.
// The victories are won from the map against Varro by commands (TestGame.WinFight).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class QuestTests
{
	static QuestsManager Quests
	{
		get { return QuestsManager.Instance; }
	}

	static Quest Story(string id)
	{
		// Empty slots are null. Single throws if the id is missing or appears twice.
		return Quests.GetStoryQuests().Single(q => q != null && q.Id == id);
	}

	// A won fight against Varro, then back to the map: the quests its victory paid (marked rewarded by it). The victory window
	// shows exactly their rewards, a "Quest Reward" or "Challenge Reward" card for each currency and the XP.
	static Quest[] WinFight(TestGame game)
	{
		// A snapshot of the unpaid quests taken before the fight. Those rewarded afterwards were
		// paid by this victory.
		Quest[] story = Quests.GetStoryQuests().Where(q => q != null && !q.Rewarded).ToArray();
		Quest[] challenges = Quests.GetRandomQuests().Where(q => q != null && !q.Rewarded).ToArray();
		game.WinFight();
		IEnumerable<string> cards = story.Where(q => q.Rewarded).SelectMany(q => Cards("Quest Reward", q.QuestData.Reward))
			.Concat(challenges.Where(q => q.Rewarded).SelectMany(q => Cards("Challenge Reward", q.RandomReward)));
		// Each card's Name line pairs with the Value line after it. Only whole-number values
		// match.
		MatchCollection shown = Regex.Matches(game.Screen(), "/Name: \"((?:Quest|Challenge) Reward)\"\n.*/Value: \"([0-9]+)\"");
		// Both lists are sorted because the window's order is not checked. Duplicate cards must
		// still match one for one.
		Assert.Equal(cards.OrderBy(c => c), shown.Select(m => m.Groups[1].Value + " " + m.Groups[2].Value).OrderBy(c => c));
		game.BackToMap();
		return story.Concat(challenges).Where(q => q.Rewarded).ToArray();
	}

	// (a challenge's own reward is empty in the data: it pays its random one)
	static IEnumerable<string> Cards(string name, Reward reward)
	{
		// Amounts of zero get no card. For example, soft 150 and XP 100 give "Quest Reward 150"
		// and "Quest Reward 100".
		return new[] { reward.HardCurrency, reward.SoftCurrency, reward.XP }.Where(v => v != 0).Select(v => name + " " + v);
	}

	// The progress a challenge's row shows: "- done/target".
	static string Progress(QuestObjective objective)
	{
		if (objective is QuestVictoriesObjective v) return "- " + v.CurVictories + "/" + v.NumVictories;
		if (objective is QuestBattlesObjective b) return "- " + b.CurEvents + "/" + b.NumEvents;
		if (objective is QuestPotionsObjective p) return "- " + p.CurPotions + "/" + p.NumPotions;
		if (objective is QuestItemsObjective i) return "- " + i.CurItems + "/" + i.NumItems;
		if (objective is QuestLevelUpsObjective l) return "- " + l.CurLevelUps + "/" + l.NumLevelUps;
		// Any other objective kind makes this cast throw.
		QuestSkillPointsObjective s = (QuestSkillPointsObjective)objective;
		return "- " + s.CurSkillPoints + "/" + s.NumSkillPoints;
	}

	[Fact]
	public void WinningTheFightsAVictoriesQuestAsksCompletesItAndPaysItOnce()
	{
		using (TestGame game = TestGame.OnMap())
		{
			Quest quest = Story("StoryWinFights");
			Assert.Equal(QuestData.QuestState.Active, quest.State);

			// The first win only counts: the quest needs two victories.
			Assert.DoesNotContain(quest, WinFight(game));
			Assert.Equal(1, ((QuestVictoriesObjective)quest.Objectives.Single()).CurVictories);

			// The second win completes it and pays 150 coins and 100 XP.
			Quest paid = Assert.Single(WinFight(game), q => q == quest);
			Assert.Equal(150, paid.QuestData.Reward.SoftCurrency);
			Assert.Equal(100, paid.QuestData.Reward.XP);
			Assert.Equal(QuestData.QuestState.Completed, quest.State);

			// paid once: the next victory has no card for it, and its place went to the next story quest
			Assert.DoesNotContain(quest, WinFight(game));
			Assert.DoesNotContain(Quests.GetStoryQuests(), q => q != null && q.Id == "StoryWinFights");
			Assert.Contains(Quests.GetStoryQuests(), q => q != null && q.Id == "StorySkillPoints");
		}
	}

	[Fact]
	public void BuyingTheItemAnItemsQuestNamesCompletesIt()
	{
		using (TestGame game = TestGame.OnMap())
		{
			Quest quest = Story("StoryBuyPotion");
			BuyHelper buy = BuyHelperFactory.Instance.Create(BuyHelper.ScreenID.Store);

			// another item doesn't count
			buy.BuyItem(GameManager.Instance.StoreDatabase.First(s => s.ItemData != null && s.ItemData.Id == "PackRagePotions"), true);
			game.Run("wait 0.5");
			Assert.Equal(QuestData.QuestState.Active, quest.State);

			buy.BuyItem(GameManager.Instance.StoreDatabase.First(s => s.ItemData != null && s.ItemData.Id == "PackHealthPotions"), true);
			game.Run("wait 0.5");
			Assert.Equal(1, ((QuestItemsObjective)quest.Objectives.Single()).CurItems);
			// PendingComplete: finished but not yet paid.
			Assert.Equal(QuestData.QuestState.PendingComplete, quest.State);

			// a fight lost meanwhile leaves it finished
			game.StartFight();
			TestGame.Player.PlayerConfig.Stats.CurrentHp = 100f;
			// The trailing newline makes only the button's own line match, not longer paths that
			// start with it. Until fails if the button does not show within 55 seconds.
			game.Until(() => game.Screen().Contains("SecondChanceWindow(Clone)/LeftAnchor/ButtonGiveUp\n"), 55f);
			game.Run("tap SecondChanceWindow(Clone)/LeftAnchor/ButtonGiveUp");
			game.Until(() => game.Screen().Contains("ResultDefeatWindow(Clone)/AnchoRight/buttonQuitTournament\n"), 15f);
			game.Run("tap ResultDefeatWindow(Clone)/AnchoRight/buttonQuitTournament", "wait 1", "touch", "wait 1");
			Assert.Equal(QuestData.QuestState.PendingComplete, quest.State);

			// finished outside a fight, it is paid with the next victory
			Assert.Single(WinFight(game), q => q == quest);
		}
	}

	[Fact]
	public void ThePanelShowsEachChallengesProgressAndReward()
	{
		using (TestGame game = TestGame.OnMap())
		{
			WinFight(game);
			game.Run("tap ButtonQuests", "wait 1");
			string screen = game.Screen();
			Quest[] challenges = Quests.GetRandomQuests();
			// After one win, all three challenge slots are filled.
			Assert.Equal(3, challenges.Count(q => q != null));
			for (int i = 0; i < challenges.Length; i++)
			{
				Quest quest = challenges[i];
				QuestObjective objective = quest.Objectives.Single();
				string row = "Quest_panel/Challenge" + (i + 1);
				Assert.Contains(row + "/LblProgress: \"" + Progress(objective) + "\"", screen);
				// The target is the number after the slash in the progress text. It fills the
				// description's %1.
				string target = Regex.Match(Progress(objective), @"/(\d+)").Groups[1].Value;
				string description = LocaleManager.GetString(quest.QuestData.Description).Replace("%1", target);
				// The reward shows soft currency after ">" if there is any, and hard currency
				// after "<" otherwise.
				string reward = quest.RandomReward.SoftCurrency > 0 ? ">" + quest.RandomReward.SoftCurrency : "<" + quest.RandomReward.HardCurrency;
				Assert.Contains(row + "/LblDescription: \" " + description + " " + reward + "\"", screen);
				Assert.Contains(row + "/LblXp: \"~" + quest.RandomReward.XP + "\"", screen);
			}
			Assert.Contains("Quest_panel/LblGroupReward: \"<x" + Quests.RandomQuestGroupReward.HardCurrency + "\"", screen);
			// Just begun, the challenges have less than a day left.
			Assert.Contains("Quest_panel/LblTime: \"23:59:", screen);
		}
	}

	[Fact]
	public void AChallengeFinishedOutsideAFightIsPaidWhenThePanelShowsIt()
	{
		using (TestGame game = TestGame.OnMap())
		{
			PlayerProfile profile = GameManager.Instance.PlayerProfile;
			Quest challenge = Quests.GetRandomQuests()[0];
			// Quest indices run through the story quests first, so MaxStoryQuests is the first
			// challenge.
			Quests.CompleteQuest(Quests.MaxStoryQuests);
			int sc = profile.CurrentSoftCurrency;
			int hc = profile.CurrentHardCurrency;

			// Opening the panel is what pays the finished challenge.
			game.Run("tap ButtonQuests", "wait 2");
			Assert.Equal(QuestData.QuestState.Completed, challenge.State);
			Assert.Equal(sc + challenge.RandomReward.SoftCurrency, profile.CurrentSoftCurrency);
			Assert.Contains("WorldMapUIController/Top/LblSoftCurrency: \"" + profile.CurrentSoftCurrency + "\"", game.Screen());
			// (its XP may bring a level, which pays hard currency too)
			Assert.True(profile.CurrentHardCurrency >= hc + challenge.RandomReward.HardCurrency);
			Assert.True(challenge.Rewarded);
			Assert.Contains("Quest_panel/Challenge1/Completed: \"Completed\"", game.Screen());
			// Paid once: the next victory does not pay it again.
			Assert.DoesNotContain(challenge, WinFight(game));
		}
	}

	[Fact]
	public void QuestsAndTheirProgressSurviveASaveAndLoad()
	{
		using (TestGame game = TestGame.OnMap())
		{
			WinFight(game);
			string[] story = Quests.GetStoryQuests().Select(q => q.Id).ToArray();
			Quest[] challenges = Quests.GetRandomQuests();
			// A single string per challenge holds its id, progress and reward.
			string[] saved = challenges.Select(q => q.Id + " " + Progress(q.Objectives.Single()) + " " + q.RandomReward.SoftCurrency + " " + q.RandomReward.HardCurrency + " " + q.RandomReward.XP).ToArray();
			int groupReward = Quests.RandomQuestGroupReward.HardCurrency;

			game.Restart();
			game.Run("wait 3", "touch", "wait 1");
			Assert.Equal(GameManager.State.WORLD_MAP, game.State);

			// The same quests in the same order.
			Assert.Equal(story, Quests.GetStoryQuests().Select(q => q.Id).ToArray());
			Assert.Equal(saved, Quests.GetRandomQuests().Select(q => q.Id + " " + Progress(q.Objectives.Single()) + " " + q.RandomReward.SoftCurrency + " " + q.RandomReward.HardCurrency + " " + q.RandomReward.XP).ToArray());
			Assert.Equal(groupReward, Quests.RandomQuestGroupReward.HardCurrency);
			Quest quest = Story("StoryWinFights");
			// One victory of the two needed came back from the save.
			Assert.Equal("- 1/2", Progress(quest.Objectives.Single()));

			// the loaded objectives count once: the second win completes the quest
			Assert.Single(WinFight(game), q => q == quest);
		}
	}
}
