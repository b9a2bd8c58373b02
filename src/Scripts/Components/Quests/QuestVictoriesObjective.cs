/*
 * Tracks the runtime progress of one victory objective and exposes its configuration through
 * properties that read the objective's data as QuestVictoriesObjectiveData. Each of those returns
 * a neutral value when the data is null: empty target, no item, no perk, no mastery, target count
 * 0. The target count comes from a random roll when positive and from the data otherwise. Progress
 * and target are saved and restored through a SaveArray.
 */
using System;
using UnityEngine;

public class QuestVictoriesObjective : QuestObjective
{
    private int _curVictories = 0;

    private int _targetVictories = 0;

    public int CurVictories
    {
        get
        {
            return _curVictories;
        }
        set
        {
            _curVictories = value;
        }
    }

    public int TargetVictories
    {
        get
        {
            return _targetVictories;
        }
        set
        {
            _targetVictories = value;
        }
    }

    public int NumVictories
    {
        get
        {
            // A rolled target of 0 means none was set, so the configured NumVictories applies.
            if (_targetVictories > 0) return _targetVictories;

            QuestVictoriesObjectiveData victory = (QuestVictoriesObjectiveData)Data;
            if (victory != null)
            {
                return victory.NumVictories;
            }

            return 0;
        }
    }

    /// <summary>
    /// QuestVictoriesObjectiveHandler treats an empty result as a match for any enemy.
    /// </summary>
    public string TargetId
    {
        get
        {
            QuestVictoriesObjectiveData victory = (QuestVictoriesObjectiveData)Data;
            if (victory != null)
            {
                return victory.TargetId;
            }

            return string.Empty;
        }
    }

    public ItemData RequiredItem
    {
        get
        {
            QuestVictoriesObjectiveData victory = (QuestVictoriesObjectiveData)Data;
            if (victory != null)
            {
                return victory.RequiredItem;
            }

            return null;
        }
    }

    public PerkSlotType RequiredPerk
    {
        get
        {
            QuestVictoriesObjectiveData victory = (QuestVictoriesObjectiveData)Data;
            if (victory != null)
            {
                return victory.RequiredPerk;
            }

            return PerkSlotType.none;
        }
    }

    public bool RequiredMastery
    {
        get
        {
            QuestVictoriesObjectiveData victory = (QuestVictoriesObjectiveData)Data;
            if (victory != null)
            {
                return victory.RequiredMasteryLevel;
            }

            return false;
        }
    }

    public override void RandomizeTarget(float rdmFactor)
    {
        QuestVictoriesObjectiveData victory = (QuestVictoriesObjectiveData)Data;
        if (victory != null)
        {
            int minVictories = victory.MinNumVictories;
            // Random.Range with int arguments excludes the upper bound, so the +1 makes the max
            // reachable: min 3 and max 5 give 3, 4 or 5. When min is not below max the target is
            // simply min, and a min of 0 leaves the data's NumVictories in effect.
            if (victory.MinNumVictories < victory.MaxNumVictories)
            {
                minVictories = UnityEngine.Random.Range(victory.MinNumVictories, victory.MaxNumVictories + 1);
            }
            _targetVictories = minVictories;
        }
    }

    public override void ResetObjective()
    {
        _curVictories = 0;
    }

    /// <summary>
    /// The entries are current victories, then target victories, then QuestId. Load reads back only
    /// the first two.
    /// </summary>
    public override void Save(SaveArray objectiveList)
    {
        SaveArray obj = new SaveArray();
        obj.Add(_curVictories);
        obj.Add(_targetVictories);
        obj.Add(QuestId);
        objectiveList.Add(obj);
    }

    public override void Load(SaveArray objective)
    {
        // A record that is too short leaves both counters unchanged; only a warning is logged.
        if (objective.Count >= 2)
        {
            _curVictories = (int)objective[0];
            _targetVictories = (int)objective[1];
        }
        else
        {
            Debug.LogWarning("QuestsManager: Wrong number of saved fields at QuestVictoriesObjective!");
        }
    }
}
