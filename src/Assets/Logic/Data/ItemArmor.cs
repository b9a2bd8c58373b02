/*
 * Armor item scored by its editor score when that is above 0, otherwise by hit points times the
 * shared Armor factor, e.g. 40 hit points with factor 2 give 80.
 */
using UnityEngine;

public class ItemArmor : ItemEquippable
{
    public int _hitPoints;

    public int HitPoints
    {
        get { return _hitPoints; }
    }

    public override float GetScore()
    {
        if (_itemScore > 0)
        {
            return _itemScore;
        }
        
        return _hitPoints*_statToPower.Armor;
    }
}
