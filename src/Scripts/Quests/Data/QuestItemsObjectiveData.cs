/*
 * Configuration asset for an item objective: a required count defaulting to 1, min and max bounds
 * defaulting to 0, and a target item id that is empty by default.
 */
using UnityEngine;

public class QuestItemsObjectiveData : QuestObjectiveData
{
    public int _numItems = 1;
    public int _minNumItems = 0;
    public int _maxNumItems = 0;
    public string _targetId = string.Empty;

    public int NumItems
    {
	    get
	    {
		    return _numItems;
	    }
    }

    public string TargetId
    {
	    get
	    {
		    return _targetId;
	    }
    }

    public int MinNumItems
    {
        get
        {
            return _minNumItems;
        }
    }

    public int MaxNumItems
    {
        get
        {
            return _maxNumItems;
        }
    }
}
