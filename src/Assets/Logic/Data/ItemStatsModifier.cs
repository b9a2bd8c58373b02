/*
 * Item describing stat changes: added hit points, stamina, attack and skill points, and a respec
 * points flag, all read-only through properties.
 */
using UnityEngine;

public class ItemStatsModifier : ItemData
{
    public bool _respecPoints;
    public int _hitPoints;
    public int _stamina;
    public int _attack;
    public int _skillPoints;

    public bool RespecPoints
    {
        get { return _respecPoints; }
    }

    public int HitPoints
    {
        get { return _hitPoints; }
    }

    public int Stamina
    {
        get { return _stamina; }
    }

    public int Attack
    {
        get { return _attack; }
    }

    public int SkillPoints
    {
        get { return _skillPoints; }
    }
}
