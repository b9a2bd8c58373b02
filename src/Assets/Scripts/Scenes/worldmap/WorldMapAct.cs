/*
 * Serializable act record whose name, description and events come from serialized fields. Its
 * mastery level starts Locked and changes only through its setter.
 */
using System;

[Serializable]
public class WorldMapAct
{
	public string _name;
	public string _description;
	public WorldMapEventData[] _events;
	
	private WorldMapActData.ActMasteryLevel _masteryLevel = WorldMapActData.ActMasteryLevel.Locked;

	public WorldMapEventData[] Events
	{
		get
		{
			return _events;
		}
	}

	public string Description
	{
		get
		{
			return _description;
		}
	}

	public WorldMapActData.ActMasteryLevel MasteryLevel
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
