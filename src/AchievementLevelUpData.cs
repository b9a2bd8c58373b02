/// <summary>
/// Achievement definition holding a level count, exposed through read-only LevelCount.
/// </summary>
[System.Serializable]
public class AchievementLevelUpData : AchievementData
{
    public int _levelCount;

    public int LevelCount
    {
        get { return _levelCount; }
    }

}
