/*
 * Shield item scored by its editor score when above 0, otherwise by stamina times the shared
 * Shield factor.
 */
using UnityEngine;

public class ItemShield : ItemEquippable
{
    public int _stamina;

    public int Stamina
    {
        get { return _stamina; }
    }

    public override float GetScore()
    {
        if (_itemScore > 0)
        {
            return _itemScore;
        }
        
        return _stamina*_statToPower.Shield;
    }
}
