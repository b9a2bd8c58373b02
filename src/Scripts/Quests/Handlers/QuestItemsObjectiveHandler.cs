/*
 * Counts items toward active item objectives and clears that progress on failure. An objective
 * matches an item when its TargetId equals the item id or is empty. UpdatedObjectives adds one,
 * clamps at the target and sets Completed on reaching it. ResetedObjectives zeroes matching
 * objectives whose data has ResetsOnFail set. Both return true if any objective changed.
 */
using System.Collections.Generic;
using UnityEngine;

public class QuestItemsObjectiveHandler
{
    public bool UpdatedObjectives(string itemDataId, ref List<QuestObjective> databaseItems)
    {
        bool result = false;

        foreach (QuestObjective itObjective in databaseItems)
        {
            if (itObjective.State == QuestObjectiveData.QuestObjectiveState.Active)
            {
                QuestItemsObjective itemsObj = (QuestItemsObjective)itObjective;
                if (itemsObj != null)
                {
                    if (itemsObj.TargetId == itemDataId || itemsObj.TargetId == string.Empty)
                    {
                        // No battle split and no reset-on-success check apply here. With NumItems
                        // 2 and CurItems 1, one matching item gives 2 and completes the objective.
                        itemsObj.CurItems = itemsObj.CurItems + 1;

                        if (itemsObj.CurItems >= itemsObj.NumItems)
                        {
                            itemsObj.CurItems = itemsObj.NumItems;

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

    public bool ResetedObjectives(string itemDataId, ref List<QuestObjective> databaseItems)
    {
        bool result = false;

        foreach (QuestObjective itObjective in databaseItems)
        {
            if (itObjective.State == QuestObjectiveData.QuestObjectiveState.Active)
            {
                QuestItemsObjective itemsObj = (QuestItemsObjective)itObjective;
                if (itemsObj != null)
                {
                    // Both the item match and the ResetsOnFail flag must hold. Completed
                    // objectives are left alone because only Active ones are visited.
                    if ((itemsObj.TargetId == itemDataId || itemsObj.TargetId == string.Empty) && itemsObj.Data.ResetsOnFail)
                    {
                        itemsObj.CurItems = 0;

                        itObjective.Changed = result = true;
                    }
                }
            }
        }

        return result;
    }
}
