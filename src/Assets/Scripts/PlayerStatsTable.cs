/*
 * Asset holding the player's initial stats, stat proportions and stat-to-power table;
 * PlayerProfile copies the first two at construction.
 */
using UnityEngine;

public class PlayerStatsTable : ScriptableObject
{
    public PlayerConfig.PlayerStats InitialStats {
        get{ return _initialStats; }
    }

    public PlayerStatsProportion StatsProportion {
        get{ return _statsProportion; }
    }

    public StatToPowerTable StatToPower {
        get{ return _statToPower; }
    }

    public PlayerConfig.PlayerStats _initialStats;
    public StatToPowerTable _statToPower;
    public PlayerStatsProportion _statsProportion;
}
