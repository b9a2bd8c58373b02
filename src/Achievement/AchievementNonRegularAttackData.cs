/// <summary>
/// Achievement definition for non-regular attacks, with flags for finisher and same-fight
/// requirements plus fight style, attack counter and attack level arrays, all serialized fields
/// exposed through read-only properties.
/// </summary>
[System.Serializable]
public class AchievementNonRegularAttackData : AchievementData
{
    public bool _finisher;
    public bool _inTheSameFight;
    public CombatEnums.FightStyles[] _fightStyle;
    public int[] _attackCounter;
    public int[] _attackLevel;

    public bool Finisher 
	{ 
		get { return _finisher; } 
	}
	
    public bool InTheSameFight
    {
        get { return _inTheSameFight; }
    }
	
	public CombatEnums.FightStyles[] FightStyle 
	{ 
		get { return _fightStyle; } 
	}

    public int[] AttackCounter
    {
        get { return _attackCounter; }
    }

    public int[] AttackLevel
    {
        get { return _attackLevel; }
    }

}
