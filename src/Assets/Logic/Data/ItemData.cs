/*
 * Base asset for catalogue items: it carries an id, name and subtitle text ids, a thumbnail prefab
 * and an array of store entries. ItemDatabase calls Validate to decide which items it accepts, and
 * subclasses add their own data and rules. The static helpers map an item to an ItemType or
 * EquipType by testing its runtime class and pick the higher-priority of two equippables. The gift
 * helpers replace the store array with a copy one entry longer that ends in a gift entry.
 */
using UnityEngine;

public class ItemData : ScriptableObject
{
    public string _id;

    /// <summary>
    /// The gift helpers and GetLastStoreDataOrderNumber read its Length, so it must be non-null;
    /// they swap in a new array instead of resizing this one.
    /// </summary>
    public StoreData[] _storeData;

    [TextIdAttribute]
    public string _name;
    [TextIdAttribute]
    public string _subtitle;
    [LateAttribute]
    public GameObject _thumbImagePrefab;

    [HideInInspector]
    public string _thumbImagePrefabId;

    public enum ItemType
    {
        Equippable,
        Potion,
        ConsumablePack,
        Currency,
        StatsModifier,
        Set,
        Filler,
        Subscription,
        NONE
    }

    public string Id
    {
        get { return _id; }
        set { _id = value; }
    }

    public string Name
    {
        get { return _name; }
    }

    public string Subtitle
    {
        get { return _subtitle; }
    }

    public GameObject ThumbImagePrefab
    {
        get { return AssetId.Resolve(_thumbImagePrefab, _thumbImagePrefabId); }
    }

    public StoreData[] StoreData
    {
        get { return _storeData; }
    }

    /// <summary>
    /// Rejects an item, with a warning, when its id is null, empty or contains a space; ItemPotion
    /// runs this check before its own rule.
    /// </summary>
    public virtual bool Validate()
    {
        if (string.IsNullOrEmpty(_id))
        {
            Debug.LogWarning("Item disabled: Empty Id: ", this);
            return false;
        }

        if (_id.Contains(" "))
        {
            Debug.LogWarning("Item disabled: Id cannot contain spaces: " + _id, this);
            return false;
        }

        return true;
    }

    /// <summary>
    /// A null item, or an ItemData that is none of the listed subclasses, gives NONE; every
    /// ItemEquippable subclass, such as ItemWeapon, maps to Equippable.
    /// </summary>
    public static ItemType GetItemType(ItemData item)
    {
        if (item is ItemEquippable)
        {
            return ItemType.Equippable;
        }
        else if (item is ItemPotion)
        {
            return ItemType.Potion;
        }
        else if (item is ItemCurrency)
        {
            return ItemType.Currency;
        }
        else if (item is ItemStatsModifier)
        {
            return ItemType.StatsModifier;
        }
        else if (item is ItemSet)
        {
            return ItemType.Set;
        }
        else if (item is ItemFiller)
        {
            return ItemType.Filler;
        }
        else if (item is ItemConsumablePack)
        {
            return ItemType.ConsumablePack;
        }
        else if (item is ItemSubscription)
        {
            return ItemType.Subscription;
        }

        return ItemType.NONE;
    }

    /// <summary>
    /// Accepts any ItemData, so a non-equippable or null item gives NONE;
    /// ItemEquippable.GetEquipType does the same mapping for ItemEquippable arguments.
    /// </summary>
    public static ItemEquippable.EquipType GetEquipType(ItemData item)
    {
        if (item is ItemWeapon)
        {
            return ItemEquippable.EquipType.Weapon;
        }
        else if (item is ItemArmor)
        {
            return ItemEquippable.EquipType.Armor;
        }
        else if (item is ItemShield)
        {
            return ItemEquippable.EquipType.Shield;
        }
        else if (item is ItemHelmet)
        {
            return ItemEquippable.EquipType.Helmet;
        }                

        return ItemEquippable.EquipType.NONE;
    }

    /// <summary>
    /// Looks up both slot priorities through priorityHolder and returns the item with the strictly
    /// larger value; on a tie item2 wins, so priorities 2 and 2 return item2 while 3 and 2 return
    /// item1.
    /// </summary>
    public static ItemEquippable SelectHigherPriorityBetween(ItemEquippable item1, ItemEquippable item2, EquippableItensPriority priorityHolder)
    {
        var itemType1 = GetEquipType(item1);
        
        var itemType2 = GetEquipType(item2);
        
        int priorityItem1 = priorityHolder.GetEquippamentPriority(itemType1);
        
        int priorityItem2 = priorityHolder.GetEquippamentPriority(itemType2);
        
        ItemEquippable highestPriorityItem = null;
        
        if (priorityItem1 > priorityItem2)
        {
            highestPriorityItem = item1;
        }
        else
        {
            highestPriorityItem = item2;
        }
        
        return highestPriorityItem;
    }

    [ContextMenu("Add Gift StoreData")]
    public bool AddGiftStoreData()
    {
        // Stays 0 when no entry has a positive Order, so the gift then gets order 200.
        int giftOrderNumberToInsert = 0;

        var storeDatas = this._storeData;
        var updatedStoreData = new StoreData[storeDatas.Length + 1];

        for (int i = 0; i < storeDatas.Length; i++)
        {
            var storeData = storeDatas[i];

            // An existing gift entry means no change: the partly filled copy is dropped and
            // _storeData keeps its old array.
            if (storeData.Id == "Gift")
            {
                return false;
            }

            updatedStoreData[i] = storeData;

            if (updatedStoreData[i].Order > giftOrderNumberToInsert)
            {
                giftOrderNumberToInsert = updatedStoreData[i].Order;
            }
        }

        var newStoreData = new StoreData();
        // Places the gift 200 past the highest order seen; with orders 10 and 30 the gift gets
        // 230.
        newStoreData.SetAsGift(giftOrderNumberToInsert + 200);
        updatedStoreData[storeDatas.Length] = newStoreData;

        this._storeData = updatedStoreData;
        return true;
    }

    /// <summary>
    /// With an existing gift entry, that entry takes the new order in place and false is returned;
    /// otherwise a new gift entry with this order is appended and true is returned.
    /// </summary>
    public bool AddGiftStoreData(int order)
    {
        var storeDatas = this._storeData;
        var updatedStoreData = new StoreData[storeDatas.Length + 1];
        int i = 0;
        
        for (i = 0; i < storeDatas.Length; i++)
        {
            var storeData = storeDatas[i];
            
            if (storeData.Id == "Gift")
            {
                // storeDatas is the same array as _storeData, so this order change is kept even
                // though the copy is dropped.
                storeDatas[i].SetAsGift(order);
                return false;
            }

            updatedStoreData[i] = storeData;
        }
        
        var newStoreData = new StoreData();
        newStoreData.SetAsGift(order);
        updatedStoreData[storeDatas.Length] = newStoreData;
        
        this._storeData = updatedStoreData;
        return true;
    }

    /// <summary>
    /// Returns the highest Order among entries whose Id does not start with Gift, or 0 when none is
    /// above 0; orders 5 (Gift), 3 and 7 give 7. This test is a prefix match, while the gift
    /// helpers compare the Id for equality.
    /// </summary>
    public int GetLastStoreDataOrderNumber()
    {
        int orderNumberInsert = 0;

        for (int i = 0; i < _storeData.Length; i++)
        {
            var storeData = _storeData[i];
            
            if (!storeData.Id.StartsWith("Gift"))
            {
                if (storeData.Order > orderNumberInsert)
                {
                    orderNumberInsert = storeData.Order;
                }
            }
        }

        return orderNumberInsert;
    }
}
