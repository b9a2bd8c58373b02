/*
 * Describes a pack that grants a consumable item in some amount; Potion is the only consumable
 * type, and the amount defaults to 1 when the asset is created.
 */
using UnityEngine;

public class ItemConsumablePack : ItemData
{
    public enum ConsumableType
    {
        Potion,   
    }

    public ConsumableType _type;

    public ItemData _consumableObject;

    public int _amount = 1;

    public ConsumableType Type
    {
        get{ return _type; }
    }

    public ItemData ConsumableObject
    {
        get { return _consumableObject; }
    }

    public int Amount
    {
        get { return _amount; }
    }
}
