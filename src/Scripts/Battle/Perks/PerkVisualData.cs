/*
 * Holds a perk's display data as an asset, with one PerkDetail per rank counted from zero. The
 * rank lookups localize the description or return the icon for that rank, and give null for any
 * rank outside the detail array instead of throwing.
 */
using UnityEngine;

[System.Serializable]
public class PerkVisualData : ScriptableObject
{
    public string       _name;
    public PerkDetail[] _detail;
    public GameObject   _iconPrefab;
    [LateAttribute]
    public GameObject _iconThumbPrefab;
    [HideInInspector]
    public string _iconThumbPrefabId;

    public string Name { get { return _name; } }
    /// <summary>
    /// Resolves the thumbnail through AssetId from both the direct reference and the hidden stored
    /// id.
    /// </summary>
    public GameObject IconThumbPrefab { get { return AssetId.Resolve<GameObject>(_iconThumbPrefab, _iconThumbPrefabId); } }
    public PerkDetail[] Detail { get { return _detail; } }

    public string GetDescription(int rank) {

        if (rank >= 0 && rank < _detail.Length) {
            return LocaleManager.GetString(_detail[rank].Description);
        }


        return null;
    }

    public GameObject GetIconPrefab() {
        return _iconPrefab; 
    }

    public GameObject GetIconThumbPrefab() {
        return IconThumbPrefab;
    }

    public GameObject GetIconPrefab(int rank) {

        if (rank >= 0 && rank < _detail.Length) {
            return _detail[rank].IconPrefab;
        } 

        return null;
    }
}
