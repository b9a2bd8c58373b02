/*
 * Counts potion uses toward active potion objectives. An objective matches when its potion type
 * equals the used one or is None. During a battle the use goes into the in-game counter, which
 * CurPotions adds on while the battle runs, and reaching the target only sets CompletedInBattle.
 * Outside a battle the saved counter grows, is clamped on completion, and the state becomes
 * Completed. Quests that reset on success are skipped.
 */
using System.Collections.Generic;
using UnityEngine;

public class QuestPotionsObjectiveHandler
{
    public bool UpdatedObjectives(ItemPotion.PotionType type, ref List<QuestObjective> databasePotions)
    {
        bool result = false;

        foreach (QuestObjective itObjective in databasePotions)
        {
            if (itObjective.State == QuestObjectiveData.QuestObjectiveState.Active)
            {
                QuestPotionsObjective potionsObj = (QuestPotionsObjective)itObjective;
                if (potionsObj != null)
                {
                    // An objective with PotionType None accepts any potion.
                    if (potionsObj.PotionType == type || potionsObj.PotionType == ItemPotion.PotionType.None)
                    {
                        //Check destructible case
                        if (!QuestsManager.Instance.QuestResetsOnSuccess(potionsObj.QuestId))
                        {
                            if (QuestsManager.Instance.BattleStarted)
                            {
                                potionsObj.CurInGamePotions++;
                            }
                            else
                            {
                                potionsObj.CurPotions++;
                            }

                            // In a battle with 2 saved uses, 0 in-game uses and a target of 3, one
                            // more use gives 2 + 1 = 3 through the CurPotions getter. The
                            // objective turns CompletedInBattle while the two counts stay separate
                            // until ConvertInBattleValues merges them.
                            if (potionsObj.CurPotions >= potionsObj.NumPotions)
                            {
                                itObjective.Changed = result = true;

                                if (QuestsManager.Instance.BattleStarted)
                                {
                                    // We are inside a battle, set to CompletedInBattle
                                    itObjective.State = QuestObjectiveData.QuestObjectiveState.CompletedInBattle;
                                }
                                else
                                {
                                    // We are not inside a battle, reset in battle quest values
                                    potionsObj.CurPotions = potionsObj.NumPotions;
                                    potionsObj.CurInGamePotions = 0;

                                    itObjective.State = QuestObjectiveData.QuestObjectiveState.Completed;
                                }
                            }
                            else
                            {
                                // Below the target the objective is still flagged, so the caller
                                // sees every counted use.
                                itObjective.Changed = result = true;
                            }
                        }
                    }
                }
            }
        }

        return result;
    }
}
