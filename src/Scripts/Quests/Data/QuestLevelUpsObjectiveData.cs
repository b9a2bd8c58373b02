/*
 * Configuration asset for a level-up objective: the required level-ups, defaulting to 1, and min
 * and max bounds for a randomized count, both 0 by default.
 */
using UnityEngine;

public class QuestLevelUpsObjectiveData : QuestObjectiveData
{
    public int _numLevelUps = 1;
    public int _minNumLevelUps = 0;
    public int _maxNumLevelUps = 0;


    public int NumLevelUps
    {
	    get
	    {
		    return _numLevelUps;
	    }
    }

    public int MinNumLevelUps
    {
        get
        {
            return _minNumLevelUps;
        }
    }

    public int MaxNumLevelUps
    {
        get
        {
            return _maxNumLevelUps;
        }
    }
}
