/*
 * Credits a won fight to active victory objectives. An objective counts the win if its TargetId
 * equals the defeated enemy's id or is empty. It must also meet at least one condition: the
 * required item is equipped, a slotted perk matches the required perk, the mastery requirement is
 * met on a mastery level, or it has no requirements at all. Quests that reset on success are
 * skipped; the rest gain one victory, clamped at the target, and become Completed on reaching it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class QuestVictoriesObjectiveHandler
{
    public bool UpdatedObjectives(string enemyDataId, bool isMasteryLevel, PerkController perkController, ref List<QuestObjective> databaseVictory)
    {
        bool result = false;

        foreach (QuestObjective itObjective in databaseVictory)
        {
            if (itObjective.State == QuestObjectiveData.QuestObjectiveState.Active)
            {
                QuestVictoriesObjective victoryObj = (QuestVictoriesObjective)itObjective;
                if (victoryObj != null)
                {
                    bool perkadquired = false;

                    // An empty TargetId matches any enemy.
                    if (victoryObj.TargetId == enemyDataId || victoryObj.TargetId == string.Empty)
                    {
                        bool itemOK = false;
                        bool perkOK = false;
                        bool masteryOK = false;

                        if (victoryObj.RequiredItem != null)
                        {
                            itemOK = GameManager.Instance.PlayerProfile.IsEquipped(victoryObj.RequiredItem);
                        }
                        // The perk check needs both a perk controller and its overlay controller;
                        // without them the perk condition stays false.
                        if (victoryObj.RequiredPerk != PerkSlotType.none && perkController != null && perkController.PerksOverlayController != null)
                        {
                            foreach (Perk perk in perkController.PerksOverlayController.GetSlotPerks())
                            {
                                if (perk.Type == victoryObj.RequiredPerk)
                                {
                                    perkadquired = true;
                                }
                            }
                        }

                        if (victoryObj.RequiredMastery && isMasteryLevel)
                        {
                            masteryOK = true;
                        }

                        // The conditions are alternatives, not all required. An objective that
                        // needs both an item and a perk counts the win when either one is
                        // satisfied.
                        if (itemOK || (victoryObj.RequiredItem == null && victoryObj.RequiredPerk == PerkSlotType.none && !victoryObj.RequiredMastery) || perkadquired || masteryOK)
                        {
                            //Check destructible case
                            if (!QuestsManager.Instance.QuestResetsOnSuccess(victoryObj.QuestId))
                            {
                                victoryObj.CurVictories++;

                                // With NumVictories 5 and CurVictories 4, this win makes 5 and
                                // completes the objective.
                                if (victoryObj.CurVictories >= victoryObj.NumVictories)
                                {
                                    victoryObj.CurVictories = victoryObj.NumVictories;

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
            }
        }

        return result;
    }
}
