/*
 * Tracks the runtime progress of one skill-point objective. The target comes from RandomizeTarget
 * when that produced a positive value, and from the configuration data otherwise. Progress and
 * target are written to and read back from a SaveArray.
 */
using UnityEngine;

public class QuestSkillPointsObjective : QuestObjective
{
    private int _curSkillPoints = 0;

    private int _targetSkillPoints = 0;

    public int CurSkillPoints
    {
        get
        {
            return _curSkillPoints;
        }
        set
        {
            _curSkillPoints = value;
        }
    }

    public int TargetSkillPoints
    {
        get
        {
            return _targetSkillPoints;
        }
        set
        {
            _targetSkillPoints = value;
        }
    }

    public int NumSkillPoints
    {
        get
        {
            // A target of 0 means none was rolled, so the configured NumSkillPoints is used.
            // Without data the target is 0.
            if (_targetSkillPoints > 0) return _targetSkillPoints;

            QuestSkillPointsObjectiveData skillPoints = (QuestSkillPointsObjectiveData)Data;
            if (skillPoints != null)
            {
                return skillPoints.NumSkillPoints;
            }

            return 0;
        }
    }

    public override void RandomizeTarget(float rdmFactor)
    {
        QuestSkillPointsObjectiveData skillPoints = (QuestSkillPointsObjectiveData)Data;
        if (skillPoints != null)
        {
            int minSkillPoints = skillPoints.MinNumSkillPoints;
            int maxSkillPoints = skillPoints.MaxNumSkillPoints;
            // A linear roll in the configured range, rounded up: min 2, max 7 and factor 0.3 give
            // 2 + ceil(1.5) = 4. With both bounds left at 0 the result is 0, and NumSkillPoints
            // falls back to the data.
            int targetSkillPoints = minSkillPoints + Mathf.CeilToInt((float)(maxSkillPoints - minSkillPoints) * rdmFactor);
            _targetSkillPoints = targetSkillPoints;
        }
    }

    public override void ResetObjective()
    {
        _curSkillPoints = 0;
    }

    public override void Save(SaveArray objectiveList)
    {
        // The layout is current points, then target points, then QuestId. Load reads only the
        // first two entries.
        SaveArray obj = new SaveArray();
        obj.Add(_curSkillPoints);
        obj.Add(_targetSkillPoints);
        obj.Add(QuestId);
        objectiveList.Add(obj);
    }

    public override void Load(SaveArray objective)
    {
        // With fewer than two entries the fields keep their current values and only a warning is
        // logged.
        if (objective.Count >= 2)
        {
            _curSkillPoints = (int)objective[0];
            _targetSkillPoints = (int)objective[1];
        }
        else
        {
            Debug.LogWarning("QuestsManager: Wrong number of saved fields at QuestSkillPointsObjective!");
        }
    }
}
