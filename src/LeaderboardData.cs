/// <summary>
/// Serializable leaderboard entry pairing a title with its Game Center id, both exposed read-only.
/// </summary>
[System.Serializable]
public class LeaderboardData
{
    public string _title;
    public string _gameCenterId;

    public string Title
    {
        get { return _title; }
    }

    public string GameCenterId
    {
        get { return _gameCenterId; }
    }
}
