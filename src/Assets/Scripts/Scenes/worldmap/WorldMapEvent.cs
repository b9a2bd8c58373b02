/// <summary>
/// Holds the runtime state of one world-map event: act index, id, static event data, current state
/// and mastery level. The state is copied from the event data once in the constructor. After that,
/// only the State setter changes it, and replacing EventData does not refresh it.
/// </summary>
public class WorldMapEvent
{
	private WorldMapEventData _eventData;
	private string _eventId;
	private WorldMapEventData.WorldMapEventState _state;
	private int _actId;
	private WorldMapActData.CombatData.EventMasteryLevel _masteryLevel;
	
	public WorldMapEvent(int actId, string id, WorldMapEventData eventData)
	{
		_actId = actId;
		_eventId = id;
		_eventData = eventData;
		
		_state = _eventData.State;
	}

	public int ActId
	{
		get
		{
			return _actId;
		}
		set
		{
			_actId = value;
		}
	}
	
	public WorldMapEventData EventData
	{
		set
		{
			_eventData = value;
		}
		
		get
		{
			return _eventData;
		}
	}
	
	public string EventId
	{
		get
		{
			return _eventId;
		}
		set
		{
			_eventId = value;
		}
	}
	
	public WorldMapEventData.WorldMapEventState State
	{
		set
		{
			_state = value;
		}
		
		get
		{
			return _state;
		}
	}
	
	public WorldMapActData.CombatData.EventMasteryLevel MasteryLevel
	{
		get
		{
			return _masteryLevel;
		}
		
		set
		{
			_masteryLevel = value;
		}
	}
}
