/*
 * Configuration asset for a skill-point objective: the required points, defaulting to 1, and min
 * and max bounds defaulting to 0. QuestSkillPointsObjective rolls its target between these bounds.
 */
using UnityEngine;

public class QuestSkillPointsObjectiveData : QuestObjectiveData
{
	public int _numSkillPoints = 1;
    public int _minNumSkillPoints = 0;
    public int _maxNumSkillPoints = 0;

	public int NumSkillPoints
	{
		get
		{
			return _numSkillPoints;
		}
	}

    public int MinNumSkillPoints
    {
        get
        {
            return _minNumSkillPoints;
        }
    }

    public int MaxNumSkillPoints
    {
        get
        {
            return _maxNumSkillPoints;
        }
    }
}
