/*
 * Asset grouping the acts of the world map with the event they start from, both read-only.
 */
using UnityEngine;

public class WorldMapActGroupData : ScriptableObject
{
    public WorldMapEventData _initialEvent;
    public WorldMapAct[] _acts;

    //Properties
    public WorldMapEventData InitialEvent { get { return _initialEvent; } }
    public WorldMapAct[] Acts { get { return _acts; } }
}
