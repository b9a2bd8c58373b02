/*
 * Applies skill-point gains to active skill-point objectives and zeroes their progress on failure.
 * UpdatedObjectives adds the given amount, clamps at the target and marks the objective Completed
 * on reaching it. ResetedObjectives clears the count of active objectives whose data has
 * ResetsOnFail set. Both return true if any objective was changed.
 */
using System.Collections.Generic;
using UnityEngine;

public class QuestSkillPointsObjectiveHandler
{
    public bool UpdatedObjectives(int amount, ref List<QuestObjective> databaseSkillPoints)
    {
        bool result = false;

        foreach (QuestObjective itObjective in databaseSkillPoints)
        {
            if (itObjective.State == QuestObjectiveData.QuestObjectiveState.Active)
            {
                QuestSkillPointsObjective skillPointsObj = (QuestSkillPointsObjective)itObjective;
                if (skillPointsObj != null)
                {
                    // No battle or reset-on-success check applies here, and any amount, including
                    // zero, still flags the objective as changed. With a target of 10, a current 8
                    // and an amount of 5 the result is 13, clamped to 10 and Completed.
                    skillPointsObj.CurSkillPoints += amount;

                    if (skillPointsObj.CurSkillPoints >= skillPointsObj.NumSkillPoints)
                    {
                        skillPointsObj.CurSkillPoints = skillPointsObj.NumSkillPoints;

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

        return result;
    }

    public bool ResetedObjectives(ref List<QuestObjective> databaseSkillPoints)
    {
        bool result = false;

        foreach (QuestObjective itObjective in databaseSkillPoints)
        {
            if (itObjective.State == QuestObjectiveData.QuestObjectiveState.Active)
            {
                QuestSkillPointsObjective skillPointsObj = (QuestSkillPointsObjective)itObjective;
                // Objectives without ResetsOnFail keep their progress through a failure. Completed
                // ones are never visited because of the Active check.
                if (skillPointsObj != null && skillPointsObj.Data.ResetsOnFail)
                {
                    skillPointsObj.CurSkillPoints = 0;

                    itObjective.Changed = result = true;
                }
            }
        }

        return result;
    }
}
