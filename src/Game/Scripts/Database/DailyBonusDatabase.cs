/*
 * Asset holding the daily bonus entries; the getter returns the stored array itself.
 */
using UnityEngine;

public class DailyBonusDatabase : ScriptableObject
{
    public DailyBonus[] _dailyBonus;

    public DailyBonus[] DailyBonus
    {
        get
        {
            return _dailyBonus;
        }
    }
}
