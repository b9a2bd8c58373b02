/*
 * Keeps a player's item counts in a dictionary keyed by item id, where each ItemInventory pairs an
 * item with its count. The AddItem overloads expand consumable packs into their contents and add
 * to the count of an id already present. One-time store purchases are stored under a composite id
 * (item id, separator, store id) and backed by an instantiated copy of the item. Save writes each
 * entry as an id-and-amount pair under one key. Load reads those pairs back, resolving plain ids
 * through the item database and composite ids through the matching store entry, and RemoveItem
 * drops an entry once its count reaches zero.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ItemInventory
{
    public ItemData ItemData
    {
        get { return _itemData; }
        set { _itemData = value; }
    }

    public int Amount
    {
        get { return _amount; }
        set { _amount = value; }
    }

    ItemData _itemData;
    int _amount;
}

public class PlayerInventory : IEnumerable<ItemInventory>
{
    /// <summary>
    /// The non-generic enumerator forwards to the generic one over the dictionary values.
    /// </summary>
    IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

    public ItemInventory this[string name]
    {
        get
        {
            ItemInventory ret;
            // Unknown names give null rather than throwing.
            if (_inventory.TryGetValue(name, out ret))
                return ret;
            return null;
        }
    }

    // save

    const string SAVE_INVENTORY = "Items";

    Dictionary<string, ItemInventory> _inventory = new Dictionary<string, ItemInventory>();
    /// <summary>
    /// Gets one id per AddItemOneTimeConsumable call, so buying the same one-time item twice lists
    /// its id twice.
    /// </summary>
    List<string> _oneTimeConsumables = new List<string>();

    public void Save(SaveObject saveObject, SaveDocument document)
    {
        var items = new SaveArray();
        
        List<ItemInventory> inventoryItems = new List<ItemInventory>(_inventory.Values);
        foreach (ItemInventory item in inventoryItems)
        {
            var savedItem = new SaveArray();
            // Each entry is a two-element array of id and amount; for one-time items the id is the
            // composite form that Load splits apart again.
            savedItem.Add(item.ItemData.Id);
            savedItem.Add(item.Amount);

            items.Add(savedItem);
        }

        saveObject[SAVE_INVENTORY] = items;
    }
    
    public void Load(SaveObject saveObject, SaveDocument document)
    {
        // Nothing is cleared first, so loading into a non-empty inventory adds the saved amounts
        // onto the existing counts through AddItem.
        var items = (SaveArray) saveObject[SAVE_INVENTORY];
        foreach (SaveArray savedItem in items)
        {
            var item = new ItemInventory();

            // get id and count from string
            string id = (string)savedItem[0];
            item.Amount = (int)savedItem[1];

            // Without a GameManager the whole load stops here and the remaining entries are not
            // read.
            if (GameManager.Instance == null)
                return;

            // get item from database with the ID
            ItemData itemData = GameManager.Instance.ItemDatabase[id];

            if (itemData) 
            {
                AddItem(itemData, item.Amount);
            }
            else
            {
                // try to load a storeData one time item
                string[] arrId = id.Split(StoreData.OneTimeSeparator);
                if(arrId.Length >= 2)
                {
                    itemData = GameManager.Instance.ItemDatabase[arrId[0]];
                    if (itemData)
                    {
                        foreach(StoreData storeData in itemData.StoreData)
                        {
                            if(storeData.Id == arrId[1])
                            {
                                // The suffix is applied to the copy, not to the entry in the
                                // item's StoreData list.
                                StoreData storeDataNew = storeData.ShallowCopy();
                                if(arrId.Length == 3)
                                {
                                    //append suffix to its id, so its recognized as its instance of that item
                                    storeDataNew.AddIdSuffix(arrId[2]);
                                }
                                // The saved amount is not used on this path; each restored
                                // one-time entry starts at a count of one.
                                AddItemOneTimeConsumable(storeDataNew);
                                break;
                            }
                        }
                    }
                }
            }
        }
    }
	
    public void AddItem(ItemData itemData)
    {
        // A pack adds its ConsumableObject Amount times in one call; every other item type adds
        // exactly one.
        if (ItemData.GetItemType(itemData) == ItemData.ItemType.ConsumablePack)
        {
            AddItem(((ItemConsumablePack)itemData).ConsumableObject, ((ItemConsumablePack)itemData).Amount);
        }
        else
        {
            AddItem(itemData, 1);
        }
    }

    public void AddItem(ItemData itemData, int amount)
    {
        string id = itemData.Id;
        ItemInventory itemInventory;

        if (_inventory.TryGetValue(id, out itemInventory))
        {
            itemInventory.Amount += amount;
            // ItemInventory is a class, so this stores the same object that was already
            // incremented in place.
            _inventory[id] = itemInventory;
        }
        else
        {
            itemInventory = new ItemInventory();
            itemInventory.ItemData = itemData;
            itemInventory.Amount = amount;

            _inventory.Add(id, itemInventory);
        }
    }

    public void AddItem(StoreData storeData)
    {
        if(storeData.ItemData != null)
        {
            // A one-time purchase is counted both under the plain item id and under its composite
            // id.
            AddItem(storeData.ItemData);

            //Controls only one time consumable items, like name changes and such
            if(storeData.OneTimeConsumable)
            {
                AddItemOneTimeConsumable(storeData);
            }
        }
    }

    public void AddItemOneTimeConsumable(StoreData storeData)
    {
        ItemInventory itemInventory;
        string id = storeData.ItemData.Id + StoreData.OneTimeSeparator + storeData.Id;

        // The instantiated copy lets the Id be changed without altering the shared item asset; if
        // the entry already exists, the copy is destroyed and the stored one is kept.
        ItemData itemData = (ItemData)Object.Instantiate(storeData.ItemData);
        itemData.Id = id;
        if (_inventory.TryGetValue(id, out itemInventory))
        {
            itemInventory.Amount++;
            _inventory[id] = itemInventory;
            Object.Destroy(itemData);
        }
        else
        {
            itemInventory = new ItemInventory();
            itemInventory.ItemData = itemData;
            itemInventory.Amount = 1;
            _inventory.Add(id, itemInventory);
        }

        _oneTimeConsumables.Add(id);
    }
    
    public bool RemoveItem(ItemData itemData)
    {
        string id = itemData.Id;
        ItemInventory itemInventory;

        if (_inventory.TryGetValue(id, out itemInventory))
        {
            // Only one unit is removed per call; the method returns true only when the entry is
            // deleted, and an unknown id changes nothing.
            itemInventory.Amount--;
            if (itemInventory.Amount <= 0)
            {
                _inventory.Remove(id);
                return true;
            }
            else
            {
                _inventory[id] = itemInventory;
            }
        }
        return false;
    }
    
    public bool HasEquippableItem(ItemData itemData)
    {
        // Check if the player has the given item on his store
        string id = itemData.Id;

        // Potions never count as equippable; any other type needs a count of at least one.
        if (ItemData.GetItemType(itemData) != ItemData.ItemType.Potion)
            return GetItemAmount(id) >= 1;

        return false;
    }
    
    public int GetItemAmount(ItemData itemData)
    {
        string id = itemData.Id;

        if (ItemData.GetItemType(itemData) == ItemData.ItemType.Potion)
        {
            ItemPotion potion = (ItemPotion)itemData;
            id = potion.Id;
        }

        return GetItemAmount(id);
    }
    
    public int GetItemAmount(string itemId)
    {
        ItemInventory itemInventory;
        // Ids that are not held report zero.
        if (_inventory.TryGetValue(itemId, out itemInventory))
        {
            return itemInventory.Amount;
        }

        return 0;
    }

    public List<string> GetListOfOneTimeConsumables()
    {
        // The caller gets the live list, so changes made to it show up here.
        return _oneTimeConsumables;
    }

    public bool IsItemUsed(StoreData sd)
    {
        ItemInventory itemInventory;
        // True whenever the composite entry exists, whatever its count.
        if (_inventory.TryGetValue(sd.ItemData.Id + StoreData.OneTimeSeparator + sd.Id, out itemInventory))
        {
            return true;
        }

        return false;
    }

	public void ConsumeItemPotion(ItemData potionToConsume)
	{
	    ItemPotion potion = (ItemPotion)potionToConsume;
		// The quest manager is notified before the lookup, so it is called even when the potion is
		// not held.
		QuestsManager.Instance.OnPotion(potion.Type);
		
		ItemInventory itemInventory;
		if (_inventory.TryGetValue(potionToConsume.Id, out itemInventory))
		{
			RemoveItem(itemInventory.ItemData);
		}
	}
	
	public int GetPotionAmount(ItemPotion potion)
	{
		ItemInventory itemInventory;
		
		string potionId = potion.Id;
		
		if (_inventory.TryGetValue(potionId, out itemInventory))
		{
			return itemInventory.Amount;
		}
		return 0;
	}
	
	public ItemInventory GetItemPotion(string potionItemId)
	{
		// A new, detached ItemInventory is built on each call, with Amount zero when the potion is
		// not held; a database entry that is not an ItemPotion makes the cast throw.
		ItemInventory itemInventory = new ItemInventory();
		
		itemInventory.ItemData = (ItemPotion) GameManager.Instance.ItemDatabase[potionItemId];
		itemInventory.Amount = GetItemAmount(itemInventory.ItemData);
		
		return itemInventory;
	}

    public IEnumerator<ItemInventory> GetEnumerator()
    {
        // Enumerates the live values, so adding or removing items during enumeration makes the
        // dictionary enumerator throw.
        return _inventory.Values.GetEnumerator();
    }
    
    public void Reset()
    {
        // Only the dictionary is replaced; the one-time consumable id list keeps its contents.
        _inventory = new Dictionary<string, ItemInventory>();
    }
}
