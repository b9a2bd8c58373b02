/*
 * Applies a stats modifier item to a profile. It adds the item's stamina, hit points, attack and
 * skill points, then respecs stat points if the item's flag is set, so the respec comes after the
 * additions.
 */
using UnityEngine;

public class ItemStatsModifierLogic
{
    public void Use(ItemStatsModifier itemStatsModifier, PlayerProfile playerProfile)
    {
        playerProfile.AddPointsStamina(itemStatsModifier.Stamina);
        playerProfile.AddPointsHP(itemStatsModifier.HitPoints);
        playerProfile.AddPointsAttack(itemStatsModifier.Attack);
        playerProfile.AddPointsStatPoints(itemStatsModifier.SkillPoints);
        
        if (itemStatsModifier.RespecPoints)
            playerProfile.RespecStatPoints();
    }
}
