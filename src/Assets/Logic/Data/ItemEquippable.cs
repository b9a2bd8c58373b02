/*
 * Base for equippable items: it adds an asset reference resolved through AssetId, an editor-set
 * score and a StatToPowerTable shared by every equippable through a static field. Subclasses
 * compute GetScore from one stat times a factor of that table, so StatToPower must be assigned
 * before an item without a positive editor score is scored.
 */
using UnityEngine;

public class ItemEquippable : ItemData
{
    public enum EquipType
    {
        Helmet,
        Armor,
        Shield,
        Weapon,
        COUNT,
        NONE
    }

    [LateAttribute]
    public GameObject _assetPath;

    [HideInInspector]
    public string _assetPathId;

    public int _itemScore;
    protected static StatToPowerTable _statToPower;
    
    public int EditorSetScore
    {
        get { return _itemScore; }
    }

    public GameObject AssetPath
    {
        get { return AssetId.Resolve<GameObject>(_assetPath, _assetPathId); }
    }

    public static StatToPowerTable StatToPower
    {
        set { _statToPower = value; }
    }

    public static EquipType GetEquipType(ItemEquippable item)
    {
        if (item is ItemHelmet)
        {
            return EquipType.Helmet;
        }
        else if (item is ItemArmor)
        {
            return EquipType.Armor;
        }
        else if (item is ItemShield)
        {
            return EquipType.Shield;
        }
        else if (item is ItemWeapon)
        {
            return EquipType.Weapon;
        }
        

        return EquipType.NONE;
    }

    public virtual float GetScore()
    {
        return 0;
    }
}
