/*
 * Counts level-ups towards a quest objective, against a target picked by RandomizeTarget or taken
 * from the objective's QuestLevelUpsObjectiveData. It keeps no separate in-battle count, so the
 * base class's in-battle methods do nothing for it.
 */
using UnityEngine;

public class QuestLevelUpsObjective : QuestObjective
{
    private int _curLevelUps = 0;

    private int _targetLevelUps = 0;

    public int CurLevelUps
    {
        get
        {
            return _curLevelUps;
        }
        set
        {
            _curLevelUps = value;
        }
    }

    public int NumLevelUps
    {
        get
        {
            if (_targetLevelUps > 0) return _targetLevelUps;

            QuestLevelUpsObjectiveData levelUps = (QuestLevelUpsObjectiveData)Data;
            if (levelUps != null)
            {
                return levelUps.NumLevelUps;
            }

            return 0;
        }
    }

    public override void RandomizeTarget(float rdmFactor)
    {
        QuestLevelUpsObjectiveData levelUps = (QuestLevelUpsObjectiveData)Data;
        if (levelUps != null)
        {
            int minLevelUps = levelUps.MinNumLevelUps;
            int maxLevelUps = levelUps.MaxNumLevelUps;
            // Rounding up means any factor above 0 adds at least one: min 2, max 4, factor 0.1
            // gives 2 + ceil(0.2) = 3.
            int targetLevelUps = minLevelUps + Mathf.CeilToInt((float)(maxLevelUps - minLevelUps) * rdmFactor);
            _targetLevelUps = targetLevelUps;
        }
    }

    public override void ResetObjective()
    {
        _curLevelUps = 0;
    }

    public override void Save(SaveArray objectiveList)
    {
        SaveArray obj = new SaveArray();
        obj.Add(_curLevelUps);
        obj.Add(_targetLevelUps);
        // The quest id is saved third, but Load reads only the first two fields, the count and
        // then the target.
        obj.Add(QuestId);
        objectiveList.Add(obj);
    }

    public override void Load(SaveArray objective)
    {
        if (objective.Count >= 2)
        {
            _curLevelUps = (int)objective[0];
            _targetLevelUps = (int)objective[1];
        }
        else
        {
            Debug.LogWarning("QuestsManager: Wrong number of saved fields at QuestLevelUpsObjective!");
        }
    }
}
