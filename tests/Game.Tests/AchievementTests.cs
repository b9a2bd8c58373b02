// Achievements and leaderboards. The first battle (Varro) is fought from the map; the fight's
// events count towards the achievements of src/Data/Achievements/Achievements.json, and what AchievementsManager reports reaches
// the Game Center stand-in (ServiceLog, service "GameCenter").
using System.Collections.Generic;
using Xunit;
using static TestGame;

public class AchievementTests
{
	// The fight as a player wins it: each blow of the enemy dodged to the side it can be dodged to, then a 3-hit combo (right, left,
	// right), and the special attack whenever its bar is full, until the enemy falls. Then the victory feedback and the victory window
	// with its reward cards (the game is saved as it opens).
	static void Win(TestGame game)
	{
		bool preparing = false;
		Enemy.EventStartAttackPreparation += delegate { preparing = true; };
		// Twenty rounds bound the loop, so a fight that never ends falls through to the assert
		// below instead of looping on.
		for (int i = 0; i < 20 && Enemy.CurrentHitPoints > 0; i++)
		{
			// Reset before each wait, so Until waits for the next attack preparation and not one
			// already seen.
			preparing = false;
			game.Until(() => preparing, 10f);
			CombatEnums.Direction dir = Enemy.StateAttack.GetCurrentAttackData().AttackDir;
			// Right, DownRight and UpLeft are dodged with ButtonRight; every other direction is
			// dodged with ButtonLeft.
			bool right = dir == CombatEnums.Direction.Right || dir == CombatEnums.Direction.DownRight || dir == CombatEnums.Direction.UpLeft;
			game.Run("wait 1.45", "tap UICamera/HUD/" + (right ? "ButtonRight" : "ButtonLeft"), "wait 0.4");
			game.Run("swipe right", "wait 0.2", "swipe left", "wait 0.2", "swipe right", "wait 0.3");
			if (Player.SpecialAttackPoints >= Player.GetSpecialTotalPoints(0))
				game.Run("tap UICamera/HUD/ButtonSpecial", "wait 2");
		}
		Assert.Equal(0f, Enemy.CurrentHitPoints);
		game.Until(() => game.Screen().Contains("UICamera/ResultWindows/ResultVictoryWindow/RewardCards/"), 20f);
	}

	// The value reported to Game Center for each report of this call and id.
	internal static List<string> Reports(string call, string id)
	{
		List<string> values = new List<string>();
		foreach (ServiceCall c in ServiceLog.Calls)
		{
			if (c.Service != "GameCenter" || c.Call != call)
				continue;
			// ReportScore carries the value first and the id second; ReportAchievement carries the
			// id first and the value second.
			if (call == "ReportScore" && c.Parameters[1] == id)
				values.Add(c.Parameters[0]);
			else if (call == "ReportAchievement" && c.Parameters[0] == id)
				values.Add(c.Parameters[1]);
		}
		return values;
	}

	[Fact]
	public void WonFightReportsTheLeaderboardsAndTheAchievementsTheVictoryWindowShows()
	{
		using (TestGame game = TestGame.OnMap())
		{
			game.StartFight();
			// Cleared after StartFight, so only the reports made during and after the fight are
			// counted.
			ServiceLog.Clear();
			Win(game);
			Assert.Equal(new[] { "1" }, Reports("ReportScore", "leaderboard.victories"));
			Assert.Equal(new[] { "1" }, Reports("ReportScore", "leaderboard.unique_victories"));
			Assert.Equal(new[] { "0" }, Reports("ReportScore", "leaderboard.mastered_combats"));
			Assert.True(int.Parse(Reports("ReportScore", "leaderboard.glory")[0]) > 0);
			// an achievement not reached yet is reported with its share: 1 of 10 victories
			Assert.Equal(new[] { "10" }, Reports("ReportAchievement", "achievement.victories10"));
			// the fight's own achievements, reported once at 100: the first victory, a 3-hit combo (last attack of size 3), a special attack
			string screen = game.Screen();
			foreach (string id in new[] { "first_victory", "combo3", "special_first" })
				Assert.Equal(new[] { "100" }, Reports("ReportAchievement", "achievement." + id));
			foreach (string title in new[] { "First Blood", "Three of a Kind", "Crowd Pleaser" })
				Assert.Contains("ResultVictoryWindow/RewardCards/RewardCard(Clone)/Description: \"" + title + "\"", screen);
			// ten 5-hit combos: none yet, nothing to report
			Assert.Empty(Reports("ReportAchievement", "achievement.combo5_ten"));
		}
	}

	[Fact]
	public void LevelUpReportsTheLevelAchievement()
	{
		using (TestGame game = TestGame.OnMap())
		{
			ServiceLog.Clear();
			GameManager.Instance.PlayerProfile.AddXP(100);
			Assert.Equal(2, GameManager.Instance.PlayerProfile.CurrentLevel);
			Assert.Equal(new[] { "100" }, Reports("ReportAchievement", "achievement.level2"));
			// Unlike achievement.victories10, a level achievement not reached yet is not reported
			// with its share at all.
			Assert.Empty(Reports("ReportAchievement", "achievement.level5"));
		}
	}
}
