/*
 * Configuration asset for a victory objective: the required wins, the bounds for a random win
 * count, the enemy id to beat, and optional perk, item and mastery conditions. The defaults set no
 * conditions and an empty target, so defeating any enemy counts.
 */
using UnityEngine;

public class QuestVictoriesObjectiveData : QuestObjectiveData
{
    public int _numVictories = 1;
    public int _minNumVictories = 0;
    public int _maxNumVictories = 0;
    public string _targetId = string.Empty;
    public PerkSlotType _requiredPerk = PerkSlotType.none;
    public ItemData _requiredItem = null;
    /// <summary>
    /// Any single condition that is set and met is enough for QuestVictoriesObjectiveHandler to
    /// count a win.
    /// </summary>
    public bool _requiredMasteryLevel = false;

    public bool RequiredMasteryLevel
    {
        get
        {
            return _requiredMasteryLevel;
        }
    }

	public int NumVictories
	{
		get
		{
			return _numVictories;
		}
	}

	public string TargetId
	{
		get
		{
			return _targetId;
		}
	}

    public ItemData RequiredItem
    {
        get
        {
            return _requiredItem;
        }
    }

    public PerkSlotType RequiredPerk
    {
        get
        {
            return _requiredPerk;
        }
    }

    public int MinNumVictories
    {
        get
        {
            return _minNumVictories;
        }
    }

    public int MaxNumVictories
    {
        get
        {
            return _maxNumVictories;
        }
    }
}
