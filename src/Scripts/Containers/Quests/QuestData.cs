/*
 * Asset describing one quest: its id, lifecycle state, story or random mode, localized name and
 * description keys, a fixed reward and two random reward bounds, its objective assets, an ordering
 * value and level bounds. All properties are read-only except State and QuestMode, which can be
 * changed at runtime.
 */
using System;
using UnityEngine;

public class QuestData : ScriptableObject
{
    public enum QuestState
    {
        Disabled,
        Enabled,
        Active,
        PendingComplete,
        Completed,
        Failed,
        CompletedInBattle
    }

    public enum QuestType
    {
        Story,
        Random
    }

    public string _id;
    public QuestState _state;
    public QuestType _questMode;

    [TextId]
    public string _name;
    [TextId]
    public string _description;

    public Reward _reward;
    public Reward _randomRewardMin;
    public Reward _randomRewardMax;

    /// <summary>
    /// Held as base QuestObjectiveData references, so each entry can be any subclass, such as
    /// victory or potion objective data.
    /// </summary>
    public QuestObjectiveData[] _objectives;

    public int _order;
    /// <summary>
    /// The level bounds default to the extremes of int, so any level lies within them until an
    /// asset narrows them.
    /// </summary>
    public int _minLevel = int.MinValue;
    public int _maxLevel = int.MaxValue;

    private System.DateTime _questStart;

    public string Description
    {
        get
        {
            return _description;
        }
    }

    public string Name
    {
        get
        {
            return _name;
        }
    }

    public string Id
    {
        get
        {
            return _id;
        }
    }

    public QuestObjectiveData[] Objectives
    {
        get
        {
            return _objectives;
        }
    }

    public Reward Reward
    {
        get
        {
            return _reward;
        }
    }

    public Reward RandomRewardMin
    {
        get
        {
            return _randomRewardMin;
        }
    }

    public Reward RandomRewardMax
    {
        get
        {
            return _randomRewardMax;
        }
    }

    public int MinLevel
    {
        get
        {
            return _minLevel;
        }
    }
    public int MaxLevel
    {
        get
        {
            return _maxLevel;
        }
    }

    /// <summary>
    /// Writing this changes the state stored on this asset instance.
    /// </summary>
    public QuestState State
    {
        get
        {
            return _state;
        }
        set
        {
            _state = value;
        }
    }

    public QuestType QuestMode
    {
        get
        {
            return _questMode;
        }
        set
        {
            _questMode = value;
        }
    }
}
