/*
 * Builds an id-keyed lookup of items from item list assets and, beside it, a StoreDatabase of the
 * store entries of those items plus the store entries of offers. Null entries and items or offers
 * that fail validation are skipped, null entries with a logged warning. All loading happens in the
 * constructor; afterwards the indexer returns null for an unknown id and enumeration walks the
 * stored items.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ItemDatabase : IEnumerable<ItemData>
{
    Dictionary<string, ItemData> _database;
    StoreDatabase _storeDatabase;

    public ItemDatabase(ItemDataList[] itemDataLists, OfferDataList[] offerDataLists = null)
    {
        _database = new Dictionary<string, ItemData>();
        _storeDatabase = new StoreDatabase();

        foreach (ItemDataList itemDataList in itemDataLists)
        {
            foreach (ItemData itemData in itemDataList.Items)
            {
                if (itemData == null)
                {
                    Debug.LogWarning("Missing item at: " + itemDataList.name);
                    continue;
                }

                if (!itemData.Validate())
                {
                    continue;
                }

                try
                {
                    // Dictionary.Add throws on an id already present, so the first item with that
                    // id stays; after the warning, this item's store entries are still registered
                    // by the loop below.
                    _database.Add(itemData.Id, itemData); 
                }
                catch
                {
                    Debug.LogWarning("Duplicated item found in database: " + itemData.Id);
                }

                for (int i = 0; i < itemData.StoreData.Length; i++)
                {
                    // Each store entry gets a back-reference to its owning item before it goes
                    // into the store database; offer entries below get no such link.
                    itemData.StoreData[i].ItemData = itemData;
                    _storeDatabase.Add(itemData.StoreData[i]);
                }
            }
        }

        if (offerDataLists != null)
        {
            foreach (OfferDataList offerDataList in offerDataLists)
            {
                foreach (Offer item in offerDataList.Items)
                {
                    if (item == null)
                    {
                        UnityEngine.Debug.LogWarning("Missing item at: " + offerDataList.name);
                        continue;
                    }

                    if (!item.StoreDataInfo.Validate())
                    {
                        continue;
                    }

                    _storeDatabase.Add(item.StoreDataInfo);
                }
            }
        }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    public ItemData this[string name]
    {
        get 
        {
            ItemData itemData;

            if (_database.TryGetValue(name, out itemData))
            {
                return itemData;
            }

            return null;
        }
    }

    public IEnumerator<ItemData> GetEnumerator()
    {
        return _database.Values.GetEnumerator();
    }

    public StoreDatabase StoreDatabase
    {
        get { return _storeDatabase; }
    }
}
