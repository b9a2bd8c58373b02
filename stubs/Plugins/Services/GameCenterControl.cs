// Stand-in for the game's Game Center wrapper GameCenterControl (achievements, leaderboards, friends).
// No Game Center is reached: reports and the screens asked for are recorded in ServiceLog (service "GameCenter") and printed; the
// player is never signed in, so no friend who plays the game is known.
using UnityEngine;

public class GameCenterControl : MonoBehaviour
{
	private static GameCenterControl _instance;

	public static GameCenterControl Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(GameCenterControl)) as GameCenterControl;
				if (_instance == null)
				{
					GameObject controlObject = new GameObject("GameCenterControl");
					DontDestroyOnLoad(controlObject);
					_instance = controlObject.AddComponent<GameCenterControl>();
				}
			}
			return _instance;
		}
	}

	public int GameFriendsCount
	{
		get { return 0; }
	}

	public void ReportAchievement(string id, float percent)
	{
		ServiceLog.Record("GameCenter", "ReportAchievement", id, percent);
	}

	public void ReportScore(long score, string leaderboardId)
	{
		ServiceLog.Record("GameCenter", "ReportScore", score, leaderboardId);
	}

	// the platform's own screens, over the game
	public void ShowAchievements()
	{
		ServiceLog.Record("GameCenter", "ShowAchievements");
	}

	public void ShowFriends()
	{
		ServiceLog.Record("GameCenter", "ShowFriends");
	}
}
