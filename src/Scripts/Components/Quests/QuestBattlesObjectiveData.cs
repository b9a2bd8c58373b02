/*
 * Configuration asset for a battle-event objective: which combat event counts, how many are
 * needed, and the min and max bounds for a randomized count.
 */
using UnityEngine;

public class QuestBattlesObjectiveData : QuestObjectiveData
{
    public enum BattlesEventType
    {
        None,
        HitCombo3,
        HitCombo4,
        HitCombo5,
        Special,
        Parry,
        Block,
        Dodge,
        GloriousBreak,
        RegularAttack,
        ReceivedHit,
    }


    /// <summary>
    /// Left at None, the objective only advances when QuestBattlesObjectiveHandler is called with
    /// None.
    /// </summary>
    public BattlesEventType _battleEventType = BattlesEventType.None;
    /// <summary>
    /// The required count defaults to 1, while the min and max bounds default to 0.
    /// </summary>
    public int _numEvents = 1;
    public int _minNumEvents = 0;
    public int _maxNumEvents = 0;

    public int NumEvents
    {
        get
        {
            return _numEvents;
        }
    }

    public BattlesEventType BattleEventType
    {
	    get
	    {
		    return _battleEventType;
	    }
    }

    public int MinNumEvents
    {
        get
        {
            return _minNumEvents;
        }
    }

    public int MaxNumEvents
    {
        get
        {
            return _maxNumEvents;
        }
    }
}
