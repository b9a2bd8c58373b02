// The host's part: the AchievementsManager's inspector values (its serialized fields, same names), kept as data in
// src/Data/Achievements/Achievements.json: the five achievement lists and the leaderboard table.
using UnityEngine;

public class AchievementsManagerData : ScriptableObject
{
	public AchievementNonRegularAttackData[] _achievSpecialAttackData;
	public AchievementNonRegularAttackData[] _achievLastAttackData;
	public AchievementFightStyleVictoryData[] _achievFightStyleVictoryData;
	public AchievementDefeatEnemyData[] _achievDefeatEnemyData;
	public AchievementLevelUpData[] _achievLevelUpData;
	public LeaderboardData[] _leaderboardTable;
}
