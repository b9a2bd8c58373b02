/*
 * Base asset for one quest objective, extended by the victory, potion, level-up, skill-point, item
 * and battle data classes. It holds the id, the stored state, localized text keys, the objective
 * kind and several behaviour flags, all exposed through read-only properties except QuestType,
 * which also has a setter.
 */
using UnityEngine;

public class QuestObjectiveData : ScriptableObject
{
    public enum QuestObjectiveType
    {
        None,
        Victory, 
        Potions, 
        LevelUp, 
        SkillPoints,
        Item,
        Battle
    }

	/// <summary>
	/// The battle and potion handlers set CompletedInBattle for goals reached during a battle;
	/// every handler sets Completed outside battles.
	/// </summary>
	public enum QuestObjectiveState
	{
		Inactive,
		Active,
		Completed,
        CompletedInBattle
	}


	public string _id;
	public QuestObjectiveState _state;

	[TextId]
	public string _name;
	[TextId]
	public string _description;
    
	public QuestObjectiveType _questType;
    public bool _resetsEveryBattle;
    public bool _resetsQuestWhenItHappens;
    /// <summary>
    /// The reset methods of the skill-point and item handlers read this flag; objectives without it
    /// keep their progress.
    /// </summary>
    public bool _resetsOnFail;
    public bool _autoCompleteWithOtherObjectives;
    public bool _useMinMaxOnDescription;
    public bool _showCompletition;

	public string Id
	{
		get
		{
			return _id;
		}
	}
	public QuestObjectiveState State
	{
		get
		{
			return _state;
		}
	}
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
    public bool ResetsEveryBattle
    {
        get
        {
            return _resetsEveryBattle;
        }
    }
    public bool ResetsOnFail
    {
        get
        {
            return _resetsOnFail;
        }
    }
    public bool ResetsQuestWhenItHappens
    {
        get
        {
            return _resetsQuestWhenItHappens;
        }
    }
    public bool AutoCompleteWithOtherObjectives
    {
        get
        {
            return _autoCompleteWithOtherObjectives;
        }
    }
    public bool UseMinMaxOnDescription
    {
        get
        {
            return _useMinMaxOnDescription;
        }
    }
    public bool ShowCompletition
    {
        get
        {
            return _showCompletition;
        }
    }
    public QuestObjectiveType QuestType
    {
        get
        {
            return _questType;
        }
        set
        {
            _questType = value;
        }
    }
}
