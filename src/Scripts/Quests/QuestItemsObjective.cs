/*
 * Tracks how many items the player has gathered towards a quest objective, against a target picked
 * by RandomizeTarget or, when none was picked, the count in the objective's
 * QuestItemsObjectiveData. Save and Load keep the count and the target as one array entry.
 */
using UnityEngine;

public class QuestItemsObjective : QuestObjective
{
    private int _curItems = 0;

    private int _targetItems = 0;

    public int CurItems
    {
        get
        {
            return _curItems;
        }
        set
        {
            _curItems = value;
        }
    }

    public int NumItems
    {
        get
        {
            // 0 means no target was picked, so the data's count is used, or 0 when there is no
            // data. A Data of another type makes the cast throw.
            if (_targetItems > 0) return _targetItems;

            QuestItemsObjectiveData items = (QuestItemsObjectiveData)Data;
            if (items != null)
            {
                return items.NumItems;
            }

            return 0;
        }
    }

    public string TargetId
    {
        get
        {
            QuestItemsObjectiveData items = (QuestItemsObjectiveData)Data;
            if (items != null)
            {
                return items.TargetId;
            }

            return string.Empty;
        }
    }

    public override void RandomizeTarget(float rdmFactor)
    {
        QuestItemsObjectiveData items = (QuestItemsObjectiveData)Data;
        if (items != null)
        {
            int minItems = items.MinNumItems;
            int maxItems = items.MaxNumItems;
            // Example: min 5, max 10, factor 0.3 gives 5 + ceil(1.5) = 7.
            int targetItems = minItems + Mathf.CeilToInt((float)(maxItems - minItems) * rdmFactor);
            _targetItems = targetItems;
        }
    }

    public override void ResetObjective()
    {
        _curItems = 0;
    }

    public override void Save(SaveArray objectiveList)
    {
        SaveArray obj = new SaveArray();
        obj.Add(_curItems);
        obj.Add(_targetItems);
        obj.Add(QuestId);
        objectiveList.Add(obj);
    }

    public override void Load(SaveArray objective)
    {
        if (objective.Count >= 2)
        {
            // The (int) conversion rounds a saved number to the nearest integer and throws when
            // the entry is not a number.
            _curItems = (int)objective[0];
            _targetItems = (int)objective[1];
        }
        else
        {
            Debug.LogWarning("QuestsManager: Wrong number of saved fields at QuestItemsObjective!");
        }
    }
}
