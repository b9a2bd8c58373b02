/// <summary>
/// Achievement definition for fight victories, holding fight styles, victory counts, a
/// unique-victory flag and the items used, each exposed through a read-only property.
/// </summary>
[System.Serializable]
public class AchievementFightStyleVictoryData : AchievementData
{
	public CombatEnums.FightStyles[] _fightStyle;
	public int[] _victoryCount;
	public bool _uniqueVictory;
	public ItemData[] _usingItem;

	public CombatEnums.FightStyles[] FightStyle { get { return _fightStyle; } }
	public ItemData[] UsingItem { get { return _usingItem; } }
	public int[] VictoryCount { get { return _victoryCount; } }
    public bool UniqueVictory { get { return _uniqueVictory; } }

}
