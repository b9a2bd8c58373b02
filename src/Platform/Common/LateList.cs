using UnityEngine;

/**
 * A read-only list of late-loaded assets: each item is the asset in the array or, when that is
 * empty, the loaded asset with the id at the same index.
 */
public class LateList<T> where T : Object
{
	// assets referenced directly (may be null or hold nulls)
	private T[] _items;
	
	// ids of the assets (may be null)
	private string[] _ids;
	
	// constructor
	public LateList(T[] items, string[] ids)
	{
		_items = items;
		_ids = ids;
	}
	
	/**
	 * Gets the number of items.
	 */
	public int Count
	{
		get
		{
			int items = _items != null ? _items.Length : 0;
			int ids = _ids != null ? _ids.Length : 0;
			return items > ids ? items : ids;
		}
	}
	
	/**
	 * Gets the number of items (same as Count).
	 */
	public int Length
	{
		get
		{
			return Count;
		}
	}
	
	/**
	 * Gets an item, resolving its id when the asset is not referenced.
	 *
	 * @param index item index
	 */
	public T this[int index]
	{
		get
		{
			if(index < 0 || index >= Count)
			{
				throw new System.ArgumentOutOfRangeException("index");
			}
			
			T item = (_items != null && index < _items.Length) ? _items[index] : null;
			string id = (_ids != null && index < _ids.Length) ? _ids[index] : null;
			return AssetId.Resolve(item, id);
		}
	}
}
