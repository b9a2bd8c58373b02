/*
 * Tracks one potion objective with two counters: a saved count and an in-game count gathered
 * during the current battle. While QuestsManager reports a running battle, CurPotions returns
 * their sum so progress shows live. ConvertInBattleValues folds the in-game count into the saved
 * one, and ResetInBattleObjective discards it. The target comes from RandomizeTarget when
 * positive, and from the data otherwise.
 */
using UnityEngine;

public class QuestPotionsObjective : QuestObjective
{
    private int _curPotions = 0;
    private int _curInGamePotions = 0;

    private int _targetPotions = 0;

    public int TargetPotions
    {
        get
        {
            return _targetPotions;
        }
        set
        {
            _targetPotions = value;
        }
    }

    public int CurInGamePotions
    {
        get
        {
            return _curInGamePotions;
        }
        set
        {
            _curInGamePotions = value;
        }
    }

    public int CurPotions
    {
        get
        {
            // For example, 2 saved uses and 1 in-game use give 3 during a battle and 2 otherwise.
            if (QuestsManager.Instance.BattleStarted)
                return _curPotions + _curInGamePotions;

            return _curPotions;
        }
        // The setter writes only the saved count and leaves the in-game count as it was.
        set
        {
            _curPotions = value;
        }
    }

    public int NumPotions
    {
        get
        {
            if (_targetPotions > 0) return _targetPotions;

            QuestPotionsObjectiveData potions = (QuestPotionsObjectiveData)Data;
            if (potions != null)
            {
                return potions.NumPotions;
            }

            return 0;
        }
    }

    public ItemPotion.PotionType PotionType
    {
        get
        {
            QuestPotionsObjectiveData potions = (QuestPotionsObjectiveData)Data;
            if (potions != null)
            {
                return potions.PotionType;
            }

            return ItemPotion.PotionType.None;
        }
    }

    public override void RandomizeTarget(float rdmFactor)
    {
        QuestPotionsObjectiveData potions = (QuestPotionsObjectiveData)Data;
        if (potions != null)
        {
            int minPotions = potions.MinNumPotions;
            int maxPotions = potions.MaxNumPotions;
            // Min 1, max 5 and factor 0.5 give 1 + ceil(2.0) = 3. With both bounds at 0 the target
            // stays 0 and NumPotions uses the data.
            int targetPotions = minPotions + Mathf.CeilToInt((float)(maxPotions - minPotions) * rdmFactor);
            _targetPotions = targetPotions;
        }
    }


    public override void ResetObjective()
    {
        _curPotions = _curInGamePotions = 0;
    }
    public override void ResetInBattleObjective()
    {
        _curInGamePotions = 0;
    }
    /// <summary>
    /// After folding, the in-game count is zeroed so that CurPotions does not count those uses
    /// twice.
    /// </summary>
    public override void ConvertInBattleValues()
    {
        _curPotions += _curInGamePotions;
        _curInGamePotions = 0;
    }


    /// <summary>
    /// Only the saved count is written, followed by the target and QuestId. In-game uses that have
    /// not been converted are not stored.
    /// </summary>
    public override void Save(SaveArray objectiveList)
    {
        SaveArray obj = new SaveArray();
        obj.Add(_curPotions);
        obj.Add(_targetPotions);
        obj.Add(QuestId);
        objectiveList.Add(obj);
    }

    public override void Load(SaveArray objective)
    {
        // Reads the first two entries; a shorter record leaves the fields unchanged.
        if (objective.Count >= 2)
        {
            _curPotions = (int)objective[0];
            _targetPotions = (int)objective[1];
        }
        else
        {
            Debug.LogWarning("QuestsManager: Wrong number of saved fields at QuestPotionsObjective!");
        }
    }
}
