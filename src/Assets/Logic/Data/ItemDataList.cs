/*
 * Asset holding an array of item assets that ItemDatabase reads one by one.
 */
using UnityEngine;

public class ItemDataList : ScriptableObject
{
    public ItemData[] _items;

    public ItemData[] Items
    {
        get { return _items; }
    }
}
