/*
 * Advances every active level-up objective by one level per call. It clamps the count at the
 * target and marks the objective Completed once the target is reached. Quests that QuestsManager
 * reports as resetting on success are skipped. Returns true if any objective was changed.
 */
using System.Collections.Generic;
using UnityEngine;

public class QuestLevelUpsObjectiveHandler
{
    public bool UpdatedObjectives(ref List<QuestObjective> databaseLevelUps)
    {
        bool result = false;

        foreach (QuestObjective itObjective in databaseLevelUps)
        {
            if (itObjective.State == QuestObjectiveData.QuestObjectiveState.Active)
            {
                QuestLevelUpsObjective levelUps = (QuestLevelUpsObjective)itObjective;
                if (levelUps != null)
                {
                    //Check destructible case
                    if (!QuestsManager.Instance.QuestResetsOnSuccess(levelUps.QuestId))
                    {
                        // Each call counts as exactly one level gained. With NumLevelUps 3 and
                        // CurLevelUps 2 this reaches 3, is clamped and completes the objective.
                        levelUps.CurLevelUps++;

                        if (levelUps.CurLevelUps >= levelUps.NumLevelUps)
                        {
                            levelUps.CurLevelUps = levelUps.NumLevelUps;

                            itObjective.Changed = result = true;
                            itObjective.State = QuestObjectiveData.QuestObjectiveState.Completed;
                        }
                        else
                        {
                            itObjective.Changed = result = true;
                        }
                    }
                }
            }
        }

        return result;
    }
}
