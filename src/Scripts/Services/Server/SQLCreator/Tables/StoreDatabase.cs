using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Store items keyed by id, enumerated in Dictionary value order.
/// </summary>
public class StoreDatabase : IEnumerable<StoreData>
{
	 private Dictionary<string, StoreData> _database;

	public StoreDatabase()
	{
		_database = new Dictionary<string, StoreData>();
	}

	#region IEnumerable implementation
	
	System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator ()
	{
		return GetEnumerator ();
	}
	
	#endregion
    
    /// <summary>
    /// Adds an item
    /// </summary>
    /// <param name="item"></param>
    public void Add(StoreData item)
    {
        //check if data is valid
        if (!item.Validate())
            return;

        // With item data the key is ItemData.Id + "_" + Id, e.g. "sword_Gift". On a duplicate key
        // Dictionary.Add throws, the error is logged and the first item is kept.
        try
        {
            //if there is an item Data, add its key
            if (item.ItemData != null)
                _database.Add(item.ItemData.Id + "_" + item.Id, item);
            else
                _database.Add(item.Id, item);
        } 
        catch
        {
            //debug an error
            Debug.LogError("Duplicated item found in store database: " + (item.ItemData != null ? item.ItemData.Id : item.Id));
        }
    }

	/// <summary>
	/// Deep copy this instance.
	/// </summary>
	public StoreDatabase DeepCopy()
	{
		StoreDatabase newDB = new StoreDatabase();
		foreach(StoreData data in this)
		{
			StoreData newItem = (StoreData)data.ShallowCopy();
			// Adding to a fresh Cost clones the price, so edits to the copy's costs leave the
			// source untouched.
			newItem._buyCost = new Cost() + data._buyCost;
			newItem._promoBuyCost = new Cost() + data._promoBuyCost;
			newDB.Add(newItem);
		}
		return newDB;
	}
	
	public StoreData this [string name] 
	{
		get
		{
			StoreData value;
			// The name must be the full key, including any ItemData prefix. A missing key returns
			// null.
			if(_database.TryGetValue(name, out value))
				return value;
			return null;
		}
	}

    public IEnumerator<StoreData> GetEnumerator()
	{
        return (IEnumerator<StoreData>)_database.Values.GetEnumerator();
	}

    /// <summary>
    /// Gets the index of the element.
    /// </summary>
    /// <returns>The element index.</returns>
    /// <param name="element">Element.</param>
    public int GetElementIndex(StoreData element)
    {
        // Linear scan by reference. An element that is not found also returns 0, the same as the
        // first element.
        int index = 0;
        foreach(StoreData data in this)
        {
            if(data == element)
                return index;
            index++;
        }
        return 0;
    }

    /// <summary>
    /// Gets the element index of a store item
    /// </summary>
    /// <returns>The element at index.</returns>
    public StoreData GetElementAtIndex(int index)
    {
		// Linear scan in which an out-of-range index returns null.
		int i = 0;
		foreach(StoreData data in this)
		{
			if(i == index)
				return data;
			i++;
		}
		return null;
    }
}
