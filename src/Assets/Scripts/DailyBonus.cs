/*
 * Serializable daily bonus entry holding a regular and a boosted Reward, each reachable both as a
 * public field and as a read-write property.
 */
using System;

[Serializable]
public class DailyBonus
{
    public string _name;

    public Reward _regularBonus;

    public Reward _boostedBonus;

    public Reward RegularBonus
    {
        get
        {
            return _regularBonus;
        }
        set
        {
            _regularBonus = value;
        }
    }

    public Reward BoostedBonus
    {
        get
        {
            return _boostedBonus;
        }
        set
        {
            _boostedBonus = value;
        }
    }
}
