/*
 * Asset for an event's visuals: an id, an array of prefabs per state, a style prefab and an
 * animated flag.
 */
using UnityEngine;

public class WorldMapEventViewDataPrefab : ScriptableObject 
{
	//Fields
	public string _id;
	public GameObject[] _statePrefab;
    public GameObject _stylePrefab;
    public bool _animated;

	//Properties
	public string Id { get { return _id; }  set { _id = value; } }
	public bool Animated { get { return _animated; } set { _animated = value; } }
	public GameObject[] StatePrefab { get { return _statePrefab; } }
}
