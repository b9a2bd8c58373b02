/*
 * Item that groups other item assets, exposed as its Elements array.
 */
using UnityEngine;

public class ItemSet : ItemData
{
    public ItemData[] _elements;

    public ItemData[] Elements
    {
        get { return _elements; }
    }
}
