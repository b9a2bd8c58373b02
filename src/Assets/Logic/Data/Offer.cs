/*
 * Asset wrapping one store entry, which ItemDatabase validates and adds to its store database.
 */
using UnityEngine;

public class Offer : ScriptableObject
{
    public StoreData _storeData;

    public StoreData StoreDataInfo
    {
        get { return _storeData; }
    }
}
