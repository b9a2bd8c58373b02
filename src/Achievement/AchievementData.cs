/*
 * Serializable base record for achievement definitions: title and description strings tagged
 * TextId, an icon prefab and a Game Center id, each exposed through a read-only property.
 */
using UnityEngine;

[System.Serializable]
public class AchievementData
{
    [TextId]
    public string _title;
    [TextId]
    public string _description;
    public GameObject _iconPrefab;
    public string _gameCenterId;

    public string Title
    {   
        get { return _title; }
    }

    public string Description
    {
        get { return _description; }
    }

    public GameObject IconPrefab
    {
        get { return _iconPrefab; }
    }

    public string GameCenterId
    {
        get { return _gameCenterId; }
    }
}
