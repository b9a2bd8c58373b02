/*
 * Counts combat events of one type toward active battle objectives. Events during a battle go into
 * a separate in-battle counter, and reaching the target there only sets CompletedInBattle. Outside
 * a battle the persistent counter grows; on completion it is clamped, the in-battle counter is
 * cleared and the state becomes Completed. Quests that QuestsManager reports as resetting on
 * success are skipped. Returns true if any objective changed.
 */
using System.Collections.Generic;
using UnityEngine;

public class QuestBattlesObjectiveHandler
{
    public bool UpdatedObjectives(QuestBattlesObjectiveData.BattlesEventType eventType, ref List<QuestObjective> databaseBattles)
    {
        bool result = false;

        foreach (QuestObjective itObjective in databaseBattles)
        {
            if (itObjective.State == QuestObjectiveData.QuestObjectiveState.Active)
            {
                QuestBattlesObjective battleObj = (QuestBattlesObjective)itObjective;
                if (battleObj != null)
                {
                    // Only objectives waiting for exactly this event type advance; all others are
                    // left untouched.
                    if (battleObj.BattleEventType == eventType)
                    {
                        // Check destructible case
                        if (!QuestsManager.Instance.QuestResetsOnSuccess(battleObj.QuestId))
                        {
                            // The same BattleStarted flag chooses the counter here and the
                            // completion state below, so both decisions agree within one call.
                            if (QuestsManager.Instance.BattleStarted)
                            {
                                battleObj.CurInBattleEvents++;
                            }
                            else
                            {
                                battleObj.CurEvents++;
                            }

                            if (battleObj.CurEvents >= battleObj.NumEvents)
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
                                    battleObj.CurEvents = battleObj.NumEvents;
                                    battleObj.CurInBattleEvents = 0;

                                    itObjective.State = QuestObjectiveData.QuestObjectiveState.Completed;
                                }
                            }
                            else
                            {
                                // Below the target the objective is still flagged Changed, so
                                // every counted event is reported to the caller.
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
