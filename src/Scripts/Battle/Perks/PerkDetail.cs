/*
 * Serializable data for one perk rank: a text id for its description, an icon prefab and a tint
 * color.
 */
using UnityEngine;

[System.Serializable]
public class PerkDetail
{
    [TextId]
    public string   _description;
    public GameObject _iconPrefab;
    public Color    _color;
    
    public string Description { get { return _description; } }
    public GameObject IconPrefab { get { return _iconPrefab; } }
    public Color Color { get { return _color; } }
}
