/*
 * Asset listing offers whose store entries ItemDatabase registers.
 */
using UnityEngine;

public class OfferDataList : ScriptableObject
{
    public Offer[] _items;

    public Offer[] Items
    {
        get { return _items; }
    }
}
