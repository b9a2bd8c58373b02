/// <summary>
/// Achievement definition naming one enemy, exposed through the read-only Enemy property.
/// </summary>
[System.Serializable]
public class AchievementDefeatEnemyData : AchievementData
{
    public EnemyData _enemy;

    public EnemyData Enemy
    {
        get { return _enemy; }
    }
}
