/*
 * Configuration asset for a potion objective: the required uses, defaulting to 1, min and max
 * bounds for a randomized count, defaulting to 0, and the potion type, where the default None lets
 * any potion count.
 */
using UnityEngine;

public class QuestPotionsObjectiveData : QuestObjectiveData
{
    public int _numPotions = 1;
    public int _minNumPotions = 0;
    public int _maxNumPotions = 0;
    public ItemPotion.PotionType _potionType = ItemPotion.PotionType.None;

    public int NumPotions
    {
	    get
	    {
		    return _numPotions;
	    }
    }

    public ItemPotion.PotionType PotionType
    {
	    get
	    {
		    return _potionType;
	    }
    }

    public int MinNumPotions
    {
        get
        {
            return _minNumPotions;
        }
    }

    public int MaxNumPotions
    {
        get
        {
            return _maxNumPotions;
        }
    }

}
