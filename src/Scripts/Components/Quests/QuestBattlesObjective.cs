/*
 * Counts battle events towards a quest objective in two parts, the events kept between battles and
 * the events of the battle in progress. While QuestsManager reports a battle started, CurEvents
 * shows their sum. ConvertInBattleValues then folds the battle's count into the kept one, or
 * ResetInBattleObjective drops it. The target comes from RandomizeTarget, or else from the
 * objective's data.
 */
using UnityEngine;

public class QuestBattlesObjective : QuestObjective
{
    private int _curEvents = 0;
    private int _curInBattleEvents = 0;

    private int _targetEvents = 0;

    public int CurInBattleEvents
    {
        get
        {
            return _curInBattleEvents;
        }
        set
        {
            _curInBattleEvents = value;
        }
    }

    public int CurEvents
    {
        get
        {
            // Only the reading adds the battle's events; the setter writes the kept count alone.
            if (QuestsManager.Instance.BattleStarted)
                return _curEvents + _curInBattleEvents;

            return _curEvents;
        }
        set
        {
            _curEvents = value;
        }
    }

    public int NumEvents
    {
        get
        {
            // A target of 0 means none was picked, so the data's count is used. A Data of another
            // type makes the cast throw.
            if (_targetEvents > 0) return _targetEvents;

            QuestBattlesObjectiveData battles = (QuestBattlesObjectiveData)Data;
            if (battles != null)
            {
                return battles.NumEvents;
            }

            return 0;
        }
    }

    public QuestBattlesObjectiveData.BattlesEventType BattleEventType
    {
        get
        {
            QuestBattlesObjectiveData battles = (QuestBattlesObjectiveData)Data;
            if (battles != null)
            {
                return battles.BattleEventType;
            }

            return QuestBattlesObjectiveData.BattlesEventType.None;
        }
    }

    public override void RandomizeTarget(float rdmFactor)
    {
        QuestBattlesObjectiveData battles = (QuestBattlesObjectiveData)Data;
        if (battles != null)
        {
            int minEvents = battles.MinNumEvents;
            int maxEvents = battles.MaxNumEvents;
            // Example: min 3, max 8, factor 0.5 gives 3 + ceil(2.5) = 6; factor 0 gives the
            // minimum, 1 the maximum.
            int targetEvents = minEvents + Mathf.CeilToInt((float)(maxEvents - minEvents) * rdmFactor);
            _targetEvents = targetEvents;
        }
    }


    public override void ResetObjective()
    {
        _curEvents = _curInBattleEvents = 0;
    }
    public override void ResetInBattleObjective()
    {
        _curInBattleEvents = 0;
    }
    public override void ConvertInBattleValues()
    {
        _curEvents += _curInBattleEvents;
        _curInBattleEvents = 0;
    }


    /// <summary>
    /// Only the kept count is written, so a battle's events that were not converted are not saved.
    /// </summary>
    public override void Save(SaveArray objectiveList)
    {
        SaveArray obj = new SaveArray();
        obj.Add(_curEvents);
        obj.Add(_targetEvents);
        obj.Add(QuestId);
        objectiveList.Add(obj);
    }

    public override void Load(SaveArray objective)
    {
        // Fields are read by position. The quest id in third place is not read back, and with
        // fewer than two fields the current values stay.
        if (objective.Count >= 2)
        {
            _curEvents = (int)objective[0];
            _targetEvents = (int)objective[1];
        }
        else
        {
            Debug.LogWarning("QuestsManager: Wrong number of saved fields at QuestBattlesObjective!");
        }
    }
}
