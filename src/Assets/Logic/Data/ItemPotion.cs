/*
 * Potion item with a type, benefit, cooldown and amount plus a runtime used flag; its Validate
 * adds a cooldown rule to the base id check.
 */
using UnityEngine;

public class ItemPotion : ItemData
{
    public enum PotionType
    {
        Health,
        AttackPowerBuff,
        StaminaBuff,
        None,
    }

    public PotionType _type;
    public float _benefit;
    public float _cooldown;
    public int _amount = 1;
    /// <summary>
    /// Private and not marked for serialization, so Unity does not store it with the asset; it only
    /// holds a runtime value.
    /// </summary>
    bool _used;

    public PotionType Type
    {
        get { return _type; }
    }

    public int Amount
    {
        get { return _amount; }
    }

    public float Benefit
    {
        get { return _benefit; }
    }

    public float Cooldown
    {
        get { return _cooldown; }
    }

    public bool Used
    {
        get { return _used; }
        set { _used = value; }
    }

    public override bool Validate()
    {
        if (!base.Validate())
        {
            return false;
        }

        // Buff potions must have a cooldown above 0, so 0 rejects them; Health and None potions
        // pass with any cooldown.
        if (_type == PotionType.AttackPowerBuff || _type == PotionType.StaminaBuff)
        {
            if (_cooldown <= 0.0f)
            {
                Debug.LogWarning("AttackPowerBuff & StaminaBuff needs cooldown field filled.");
                return false;
            }
        }

        return true;
    }
}
