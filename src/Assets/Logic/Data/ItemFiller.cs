/*
 * Item type that adds only a link string to the base item data.
 */
using UnityEngine;

public class ItemFiller : ItemData
{
    public string _link;
}
