/*
 * Base asset for a world map event. It holds TextId strings for the name, description, title and
 * map title, a world position, the events it depends on, a type and a state. It also has flags for
 * enabled, focusable, act delimiter and which side shows info. The caravan, comic strip, battle
 * and act title event assets add their own data to it.
 */
using UnityEngine;

public class WorldMapEventData : ScriptableObject 
{
	//Fields
	public string _id;
    [TextId]
	public string _name;
    [TextId]
	public string _description;
    [TextId]
    public string _title;
    [TextId]
    public string _mapTitle;

    /// <summary>
    /// Enabled and State have setters, so these serialized values can change at run time; every
    /// other property is read-only.
    /// </summary>
    public bool _enabled = true;
    public bool _isFocuseable;
    public bool _actDelimiter;
    public bool _showInfoOnLeft = true;

    public Vector3 _worldPosition;
    public WorldMapEventData[] _eventDependency;
    public WorldMapEventState _state;

    [Late]
    public WorldMapEventViewDataPrefab _statesViewData;
    /// <summary>
    /// Kept hidden next to _statesViewData; StatesViewData passes both to AssetId.Resolve instead
    /// of returning the reference directly.
    /// </summary>
    [HideInInspector]
    public string _statesViewDataId;

	public WorldMapEventType _eventType;

	//Properties
	public string Id { get { return _id; } }
	public string Description { get { return _description; } }
    public string Title { get { return _title; } }
    public string MapTitle { get { return _mapTitle; } }
    public WorldMapEventData[] EventDependency { get { return _eventDependency; } }
	public WorldMapEventViewDataPrefab StatesViewData { get { return AssetId.Resolve(_statesViewData, _statesViewDataId); } } 
	public Vector3 WorldPosition { get { return _worldPosition; } }
	public WorldMapEventType EventType { get { return _eventType; } }
    public bool IsFocuseable { get { return _isFocuseable; } }
    public bool ActDelimiter { get { return _actDelimiter; } }
    public bool ShowInfoOnLeft { get { return _showInfoOnLeft; } }
    public bool Enabled { get { return _enabled; } set { _enabled = value; } }

    public WorldMapEventState State { get { return _state; } set { _state = value; } }
	
	//Enums
	public enum WorldMapEventType
	{
		Battle,
		Cinematic,
		Caravan,
        ActTitle,
        SideBattle
	};
    public enum WorldMapEventState
    {
        Disabled,       //Bloqueado
        Enabled,         //Liberado, não completado
        Completing,      //Liberado, está rodando
        Completed,       //Liberado, completado
        Closed           //Verde (fim do mapa)
    };
}
