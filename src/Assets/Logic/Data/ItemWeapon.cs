/*
 * Weapon item with a weapon kind, attack value, critical attack chance factor and a vorpal flag.
 */
using UnityEngine;

public class ItemWeapon : ItemEquippable
{
    public enum WeaponTypes
    {
        Sword,
        Mace,
        Axe
    }

    public WeaponTypes _weaponType;
    public int _attack;
    public float _criticalAttackChanceFactor;
    public bool _vorpal;

    public WeaponTypes WeaponType
    {
        get { return _weaponType; }
    }

    public int Attack
    {
        get { return _attack; }
    }

    public float CriticalAttackChanceFactor
    {
        get { return _criticalAttackChanceFactor; }
    }

    public bool Vorpal
    {
        get { return _vorpal; }
    }

    /// <summary>
    /// An editor score above 0 wins; otherwise attack times the shared Weapon factor, e.g. attack
    /// 12 with factor 1.5 scores 18, and only attack feeds the score.
    /// </summary>
    public override float GetScore()
    {
        if (_itemScore > 0)
        {
            return _itemScore;
        }
        
        return _attack*_statToPower.Weapon;
    }
}
