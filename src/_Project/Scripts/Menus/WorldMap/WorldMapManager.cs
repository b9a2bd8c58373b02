/*
 * Tracks the player's progress through world map events and a timed caravan. Start fills a
 * dictionary of enabled events from the act group data, keyed by event id, and the other methods
 * read and update each entry's state and mastery. Save and Load keep those entries, the caravan
 * timer and the last won battle id in a SaveObject, with Load matching saved entries back to the
 * dictionary by id. A current event field drives the combat queries and PlayerVictory; it is set
 * by SetInitialEvent, SetCurrentEvent, the CurrentEventData setter or IsNextEventCinematic. Start
 * must run before any method that touches the dictionary.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public class WorldMapManager : MonoBehaviour
{
#region ConstStrings
	/// <summary>
	/// Set in Start if no instance exists yet, or if the old one has been destroyed. Nothing here
	/// clears it.
	/// </summary>
	private static WorldMapManager _instance = null;
	public static WorldMapManager Instance {get{return _instance;}}


	private const string SAVE_WORLDMAP = "WorldMap";
	private const string SAVE_CARAVAN_TIMER = "CaravanTimer";
	private const string SAVE_LAST_WON_BATTLE_EVENT = "LastWonBattleEvent";

	public WorldMapActGroupData _worldMapActGroupData;
	/// <summary>
	/// Number of minutes that ResetCaravanTimer adds to the current network time.
	/// </summary>
	public int _caravanMinutesInterval;

	/// <summary>
	/// Null until Start runs, so Save, Load and the queries throw if they are called earlier.
	/// </summary>
	private Dictionary<string,WorldMapEvent> _eventsList;
	private WorldMapEventData _currentEvent;

	public bool _enableAllBattles;
	private bool _winNextClickedBattle;
	private bool _focusOnLastBattle;

	private bool _isCaravanVisible;
	private string _lastWonBattleEventId = string.Empty;
	/// <summary>
	/// Holds the UTC time when the caravan next becomes available. The MinValue default makes it
	/// available as soon as server time has loaded, before any reset.
	/// </summary>
	private DateTime _caravanTimerLastEvent = DateTime.MinValue;

	//data
	public WorldMapEventData CurrentEventData { get{  return _currentEvent; } set{ _currentEvent = value; } }
	public Dictionary<string, WorldMapEvent> EventsList { get { return _eventsList; } }
	public bool EnableAllBattles { get { return _enableAllBattles; } set { _enableAllBattles = value; } }
	public bool WinNextClickedBattle { get { return _winNextClickedBattle; } set { _winNextClickedBattle = value; } }
	public bool FocusOnLastBattle { get { return _focusOnLastBattle; } set { _focusOnLastBattle = value; } }
	public WorldMapEventData InitialEvent { get { return _worldMapActGroupData.InitialEvent; } }
	public WorldMapAct[] Acts { get { return _worldMapActGroupData.Acts; } }
	public DateTime CaravanTimerLastEvent { get { return _caravanTimerLastEvent; } }
	public int CaravanMinutesInterval { get { return _caravanMinutesInterval; } }
	/// <summary>
	/// Stays false until TimeWrapper has server time, whatever the timer holds.
	/// </summary>
	public bool IsCaravanAvailable { get { return TimeWrapper.Instance.IsServerTimeLoaded ? _caravanTimerLastEvent < TimeWrapper.Instance.GetNetworkUtcNowTime() : false; } }
	public bool IsCaravanVisible { get { return _isCaravanVisible; } set { _isCaravanVisible = value; } }
	public string LastWonBattleEventId { get { return _lastWonBattleEventId; } set { _lastWonBattleEventId = value; } }

	/// <summary>
	/// Saves the object.
	/// </summary>
	/// <param name="saveObject">Save object.</param>
	/// <param name="document">Document.</param>
    public void Save(SaveObject saveObject, SaveDocument document)
    {

		// Each entry is stored as id at index 0, type at index 1, state at index 2 and, for Battle
		// and SideBattle only, mastery at index 3. LoadEvents reads these same indices, so both
		// methods must change together.
		SaveArray mapEvents = new SaveArray();
		foreach(KeyValuePair<string,WorldMapEvent> pair in _eventsList)
		{
			SaveArray mapEvent = new SaveArray();
			mapEvent.Add ( pair.Value.EventData.Id );
			mapEvent.Add ( (int)pair.Value.EventData.EventType );
			mapEvent.Add ( (int)pair.Value.State );
			if (pair.Value.EventData.EventType == WorldMapEventData.WorldMapEventType.Battle || pair.Value.EventData.EventType == WorldMapEventData.WorldMapEventType.SideBattle)
			{
				mapEvent.Add ( (int)pair.Value.MasteryLevel );
			}
			
			mapEvents.Add ( mapEvent );
		}
		saveObject [SAVE_WORLDMAP] = mapEvents;
		// Written with DateTime.ToString and read back in Load with DateTime.TryParse.
		saveObject [SAVE_CARAVAN_TIMER] = _caravanTimerLastEvent.ToString();
		saveObject [SAVE_LAST_WON_BATTLE_EVENT] = _lastWonBattleEventId;
    }

    /// <summary>
    /// Loads the object.
    /// </summary>
	/// <param name="saveObject">Save object.</param>
    /// <param name="rdoc">Rdoc.</param>
    public void Load(SaveObject saveObject, SaveDocument rdoc)
    {
	
		// A false result only logs a warning. Entries applied before the failure keep their loaded
		// values, and the timer and last won id are still read.
		if( !LoadEvents(saveObject,rdoc))
		{
			Debug.LogWarning("WorldMapManager: Error found at WorldMap Save!");
		}

		string caravanTimerStr = (string) saveObject [SAVE_CARAVAN_TIMER];
		if( !string.IsNullOrEmpty( caravanTimerStr ))
		{
			// When parsing fails, TryParse sets the field to DateTime.MinValue, so the caravan
			// counts as available once server time loads.
			bool resultParse = DateTime.TryParse( caravanTimerStr, out _caravanTimerLastEvent );
			if ( !resultParse )
			{
				Debug.LogWarning("WorldMapManager: Error on retrieve CaravanTimer");
			}
		}
		_lastWonBattleEventId = (string) saveObject [SAVE_LAST_WON_BATTLE_EVENT];
    }

	private bool LoadEvents(SaveObject saveObject, SaveDocument rdoc)
	{
		// Saved ids that are no longer in the dictionary are skipped with a warning. A type
		// mismatch stops the loop and returns false, so later entries are not read. Events missing
		// from the save keep the state they got when the dictionary was built.
		SaveArray savedEvents = (SaveArray) saveObject[SAVE_WORLDMAP];
		foreach ( SaveArray savedEvent in savedEvents)
		{
			string id = (string) savedEvent[0];
			WorldMapEvent currentEvent = null;
			if ( _eventsList.TryGetValue(id,out currentEvent) )
			{
				// The saved type is checked against the current event data, so an id now used by a
				// different type of event does not take the old state.
				WorldMapEventData.WorldMapEventType type = (WorldMapEventData.WorldMapEventType)(int)savedEvent[1];
				if ( currentEvent.EventData.EventType == type )
				{
					currentEvent.State = (WorldMapEventData.WorldMapEventState) (int)savedEvent[2];	

					if (type == WorldMapEventData.WorldMapEventType.Battle || type == WorldMapEventData.WorldMapEventType.SideBattle)
					{
						currentEvent.MasteryLevel = (WorldMapActData.CombatData.EventMasteryLevel)(int)savedEvent[3];
					}
				}
				else
				{
					Debug.LogWarning("WorldMapManager: (" + id + ") - EventType inconsistency! Expected: " + type.ToString());
					return false;
				}
			}
			else
			{
				Debug.LogWarning("WorldMapManager: (" + id + ") - EventID not found!");
				continue;
			}
		}
		return true;
	}

	/// <summary>
	/// Resets the save.
	/// </summary>
	/// <param name="saveObject">Save object.</param>
	/// <param name="document">Document.</param>
	public void ResetSave ( SaveObject saveObject, SaveDocument document )
	{
		// An empty array makes LoadEvents return true without changing anything. The empty timer
		// string makes Load skip parsing, so the in-memory timer keeps its value.
		SaveArray mapEvents = new SaveArray();
		saveObject [SAVE_WORLDMAP] = mapEvents;
		saveObject [SAVE_CARAVAN_TIMER] = string.Empty;
		saveObject [SAVE_LAST_WON_BATTLE_EVENT] = string.Empty;
	}

#endregion

	//-------------------------------------------
	//  Methods
	//-------------------------------------------
	private void Start()
	{
		// The !_instance test uses Unity's destroyed-object check, so a destroyed manager is
		// replaced. A second live manager does not take the slot but still builds its own event
		// list.
		if (_instance == null || !_instance)
		{
			_instance = this;
		}
		
		InitializeEventsList();
	}

	private void InitializeEventsList()
	{
		// actId counts every act, including acts with no enabled events, so it matches each act's
		// index in Acts. Disabled events are left out, and Dictionary.Add throws if two enabled
		// events share an id.
		_eventsList = new Dictionary<string, WorldMapEvent>();
		int actId = 0;
		foreach( WorldMapAct act in Acts )
		{
			foreach(WorldMapEventData data in act.Events)
			{
				if ( data.Enabled )
				{
					WorldMapEvent worldEvent = new WorldMapEvent(actId,data.Id,data);
					_eventsList.Add(data.Id,worldEvent);
				}
			}
			++actId;
		}
	}

	/// <summary>
	/// Needs a current event. The last won id is recorded only while the event is still Enabled, so
	/// replays do not change it. Mastery only goes up by enum value: a lower result leaves the
	/// stored level in place. The state becomes Completed in every case.
	/// </summary>
	public void PlayerVictory(WorldMapActData.CombatData.EventMasteryLevel mastery)
	{
        WorldMapEvent currentEvent = null;
        if (_eventsList.TryGetValue(_currentEvent.Id, out currentEvent))
        {
            if (currentEvent.State == WorldMapEventData.WorldMapEventState.Enabled)
            {
                _lastWonBattleEventId = _currentEvent.Id;
            }
            if (mastery > currentEvent.MasteryLevel)
            {
                currentEvent.MasteryLevel = mastery;
            }
            currentEvent.State = WorldMapEventData.WorldMapEventState.Completed;
        }
	}

	/// <summary>
	/// Has no effect on event state.
	/// </summary>
	public void PlayerLost()
	{
	}

	public string GetBattleEventId()
	{
		// Returns null when there is no current event. The cast throws if the current event's data
		// is not WorldMapBattleEventData.
		WorldMapBattleEventData battleData = (WorldMapBattleEventData)CurrentEventData;
		if ( battleData!=null )
		{
			return battleData.Id;
		}
		return null;
	}

	public WorldMapActData.CombatData GetCombatData()
	{
		WorldMapBattleEventData battleData = (WorldMapBattleEventData)CurrentEventData;
		if ( battleData!=null )
		{
			return battleData.CombatData;
		}
		return null;
	}

	public WorldMapEvent GetCombatEvent()
	{
		WorldMapEvent currentEvent = null;
		// Returns null when the id is not in the dictionary, and throws when CurrentEventData is
		// null.
		_eventsList.TryGetValue(CurrentEventData.Id,out currentEvent);
		return currentEvent;
	}

	public bool IsCurrentEventBoss()
	{
		// A boss is recognised only by the view data id string "Boss".
		if ( _currentEvent.StatesViewData.Id == "Boss" )
		{
			return true;
		}

		return false;
	}

	public void OnCinematicsWatched()
	{
		// Only Cinematic events are marked Completed; other types are left unchanged.
		WorldMapEventData currentEvent = WorldMapManager.Instance.CurrentEventData;
		if ( currentEvent!=null && currentEvent.EventType == WorldMapEventData.WorldMapEventType.Cinematic )
		{
			WorldMapEvent worldEvent = null;
			if (_eventsList.TryGetValue(currentEvent.Id,out worldEvent))
			{
				worldEvent.State = WorldMapEventData.WorldMapEventState.Completed;
			}
		}
	}
	public bool IsNextEventCinematic()
	{
		// If the battle returned by GetLastOpenBattle is finished, looks for an uncompleted
		// cinematic whose first dependency is that battle's data object, compared by reference.
		// The first match becomes the current event as a side effect and the method returns true.
		WorldMapEvent combatEvent = GetLastOpenBattle();
		//Check if we just completed a Combat Event
		if ( combatEvent.State == WorldMapEventData.WorldMapEventState.Completed || combatEvent.State == WorldMapEventData.WorldMapEventState.Completing || combatEvent.State == WorldMapEventData.WorldMapEventState.Closed )
		{
			foreach(KeyValuePair<string,WorldMapEvent> eventPair in _eventsList)
			{
				WorldMapEvent iEvent = eventPair.Value;
				//search for a cinematic event that has it as dependency
				if ( iEvent.EventData.EventType == WorldMapEventData.WorldMapEventType.Cinematic )
				{
					//the dependency will be listed as the First event only,
					//Cinematic events does not have more than one dependency for now
					if ( iEvent.EventData.EventDependency[0] == combatEvent.EventData && iEvent.State != WorldMapEventData.WorldMapEventState.Completed)
					{
						_currentEvent = iEvent.EventData;
						return true;
					}
				}
			}
		}
	
		return false;
	}

	/// <summary>
	/// The first pass keeps the last Enabled Battle the dictionary enumerates. Only if there is
	/// none does the second pass keep the last Battle that is Completed, Completing or Closed.
	/// SideBattle events are never chosen. Returns null if neither pass finds a battle.
	/// </summary>
	public WorldMapEvent GetLastOpenBattle()
	{
		WorldMapEvent lastOpenBattle = null;
		//first verify if there is a battle open for next
		foreach(KeyValuePair<string,WorldMapEvent> eventPair in _eventsList)
		{
			if ( eventPair.Value.EventData.Enabled && eventPair.Value.EventData.EventType == WorldMapEventData.WorldMapEventType.Battle && eventPair.Value.State == WorldMapEventData.WorldMapEventState.Enabled)
			{
				lastOpenBattle = eventPair.Value;
			}
		}
		if ( lastOpenBattle != null ) return lastOpenBattle;

		foreach(KeyValuePair<string,WorldMapEvent> eventPair in _eventsList)
		{
			if ( eventPair.Value.EventData.Enabled && eventPair.Value.EventData.EventType == WorldMapEventData.WorldMapEventType.Battle)
			{
				if ( eventPair.Value.State == WorldMapEventData.WorldMapEventState.Completed || eventPair.Value.State == WorldMapEventData.WorldMapEventState.Completing || eventPair.Value.State == WorldMapEventData.WorldMapEventState.Closed)
				{
					lastOpenBattle = eventPair.Value;
				}
			}
		}

		return lastOpenBattle;
	}

	/// <summary>
	/// Picks the last Battle the dictionary enumerates that is Enabled or Completed. Completing and
	/// Closed battles and SideBattle events are not counted.
	/// </summary>
	public WorldMapBattleEventData GetFurthestBattle()
	{
		List<WorldMapBattleEventData> battleList = new List<WorldMapBattleEventData>();
		foreach(KeyValuePair<string,WorldMapEvent> eventPair in _eventsList)
		{
			WorldMapEvent iEvent = eventPair.Value;
			if ( iEvent.State == WorldMapEventData.WorldMapEventState.Enabled || iEvent.State == WorldMapEventData.WorldMapEventState.Completed)
			{
				if ( iEvent.EventData.EventType == WorldMapEventData.WorldMapEventType.Battle )
				{
					WorldMapBattleEventData battleEvent = iEvent.EventData as WorldMapBattleEventData;
					battleList.Add(battleEvent);
				}
			}
		}
		if ( battleList.Count > 0 )
		{
			return battleList[battleList.Count-1];
		}
		
		return null;
	}
	
	/// <summary>
	/// Example: a furthest battle with order id 12 and a current battle with order id 9 give 3. A
	/// furthest order id of 0, or no furthest battle, gives 0 and a warning.
	/// </summary>
	public int GetDistanceFromLastBattle()
	{
		WorldMapBattleEventData currentBattle = CurrentEventData as WorldMapBattleEventData;
		WorldMapBattleEventData battleEvent = GetFurthestBattle();
		if ( battleEvent != null && battleEvent.BattleOrderId != 0 )
		{
			return battleEvent.BattleOrderId - currentBattle.BattleOrderId;
		}
		Debug.LogWarning("Last Battle doesn't have an order Id!!");
		return 0;
	}
	
	/// <summary>
	/// Picks a score in order of priority. First comes the highest score among Enabled battles.
	/// Next is the score of the last Completed battle enumerated. Last is the highest score among
	/// battles that open Enabled cinematics lead to. Returns 0 when none of these apply.
	/// </summary>
	public float GetNextEnemyScore()
	{
		float nextScore = 0f;
		List<WorldMapBattleEventData> battleList = new List<WorldMapBattleEventData>();		
		List<WorldMapComicStripEventData> cinematicList = new List<WorldMapComicStripEventData>();
		WorldMapBattleEventData lastCompletedBattle = null;
		//check if there a battle enabled
		foreach(KeyValuePair<string,WorldMapEvent> eventPair in _eventsList)
		{
			WorldMapEvent iEvent = eventPair.Value;
			
			if ( iEvent.State == WorldMapEventData.WorldMapEventState.Enabled )
			{
				if ( iEvent.EventData.EventType == WorldMapEventData.WorldMapEventType.Battle )
				{
					WorldMapBattleEventData battleEvent = iEvent.EventData as WorldMapBattleEventData;
					battleList.Add(battleEvent);
				}
				else if ( iEvent.EventData.EventType == WorldMapEventData.WorldMapEventType.Cinematic)
				{
					WorldMapComicStripEventData cinematicEvent = iEvent.EventData as WorldMapComicStripEventData;
					cinematicList.Add(cinematicEvent);
				}
			}
			else if( iEvent.State == WorldMapEventData.WorldMapEventState.Completed && iEvent.EventData.EventType == WorldMapEventData.WorldMapEventType.Battle )
			{
				lastCompletedBattle = iEvent.EventData as WorldMapBattleEventData;
			}
		}
		//if there are battles available take the first enemy score
		if ( battleList.Count > 0 )
		{
			nextScore = GetEnemyScore(battleList);
		}
		//if there is no battle enabled, we check if we had a battle finished, this is the likely case, 
		//or finding cinematics open
		else if (lastCompletedBattle != null)
		{
			nextScore = lastCompletedBattle.CombatData.EnemyData.EnemyStats.Score;
		}
		else
		{
			foreach( WorldMapComicStripEventData cinematicEvent in cinematicList)
			{
				List<WorldMapBattleEventData> battleEventList = FindNextBattleEvents(cinematicEvent);
				float cinematicScore = GetEnemyScore(battleEventList);
				if ( cinematicScore > nextScore )
				{
					nextScore = cinematicScore;
				}
			}
		}
		return nextScore;
	}
	
	/// <summary>
	/// Collects Enabled battles that list this cinematic as a dependency and whose other non-null
	/// dependencies are all Completed or Closed. Example: dependencies [A Completed, B Enabled,
	/// cinematic] hit the break at B before the cinematic is reached, so the battle is excluded.
	/// </summary>
	private List<WorldMapBattleEventData> FindNextBattleEvents(WorldMapComicStripEventData cinematicEvent)
	{
		List<WorldMapBattleEventData> battleEvents = new List<WorldMapBattleEventData>();		
		foreach(KeyValuePair<string,WorldMapEvent> eventPair in _eventsList)
		{
			WorldMapEvent iEvent = eventPair.Value;
			//find an enabled battle event
			if ( iEvent.State == WorldMapEventData.WorldMapEventState.Enabled && iEvent.EventData.EventType == WorldMapEventData.WorldMapEventType.Battle )
			{
				WorldMapBattleEventData battleEvent = iEvent.EventData as WorldMapBattleEventData;
				bool complete = true;
				bool foundCine = false;
				foreach( WorldMapEventData dependency in battleEvent.EventDependency )
				{
					if ( dependency == cinematicEvent )
					{
						foundCine = true;
					}
					else if ( dependency != null && _eventsList[dependency.Id].State != WorldMapEventData.WorldMapEventState.Completed && _eventsList[dependency.Id].State != WorldMapEventData.WorldMapEventState.Closed)
					{
						complete = false;
                        break;
					}
				}
				if ( complete && foundCine )
				{
					battleEvents.Add(battleEvent);
				}
			}
		}
		return battleEvents;
	}
	
	/// <summary>
	/// Returns the largest score, with null entries and null combat or enemy data skipped. Because
	/// it starts at 0, an empty list or all-negative scores give 0.
	/// </summary>
	private float GetEnemyScore( List<WorldMapBattleEventData> battleEventsList )
	{
		float score = 0f;
		foreach( WorldMapBattleEventData battleEvent in battleEventsList )
		{
			if ( battleEvent!=null && battleEvent.CombatData != null && battleEvent.CombatData.EnemyData != null)
			{
				float enemyScore = battleEvent.CombatData.EnemyData.EnemyStats.Score;
				if ( enemyScore > score )
				{
					score = enemyScore;
				}
			}
		}
		return score;
	}

	public ArenaData GetArenaData()
	{
		WorldMapBattleEventData battleData = (WorldMapBattleEventData)CurrentEventData;
		if ( battleData!=null )
		{
			return battleData.ArenaData;
		}
		// Reached only when CurrentEventData is null. A non-battle type throws in the cast before
		// this point.
		Debug.Log("Arena Not Found! Cast failed!");
		return null;
	}

	public void SetInitialEvent()
	{
		WorldMapEvent initialEvent;
		// If the initial event is disabled it is not in the dictionary, so an error is logged and
		// the current event is left as it was.
		_eventsList.TryGetValue(InitialEvent.Id, out initialEvent);
		if ( initialEvent!= null )
		{
			_currentEvent = initialEvent.EventData;
		}
		else
		{
			Debug.LogError("GameManager: Mising WorldMapEvent!");
		}
	}

	public void SetCurrentEvent( string id )
	{
		WorldMapEvent gmEvent;
		// An unknown id logs an error and leaves the current event as it was.
		_eventsList.TryGetValue(id, out gmEvent);
		if ( gmEvent!= null )
		{
			_currentEvent = gmEvent.EventData;
		}
		else
		{
			Debug.LogError("GameManager: Mising WorldMapEvent!");
		}
	}

	public WorldMapActData.ActMasteryLevel[] GetActMasteryLevelList()
	{
		// Returns one mastery entry per act, in the same order as Acts.
		WorldMapActData.ActMasteryLevel[] unlockArray = new WorldMapActData.ActMasteryLevel[_worldMapActGroupData.Acts.Length];
		int i = 0;
		foreach (WorldMapAct act in _worldMapActGroupData.Acts )
		{
			unlockArray[i] = act.MasteryLevel;
			i++;
		}
		return unlockArray;
	}

	/// <summary>
	/// Returns the index of the last act that is not Locked. It returns 0 when every act is locked,
	/// the same value as when only the first act is open.
	/// </summary>
	public int GetLastWorldMapActOpen()
	{
		int actOrderId = 0;
		int lastUnlockedAct = 0;
		foreach (WorldMapAct act in _worldMapActGroupData.Acts )
		{
			if ( act.MasteryLevel != WorldMapActData.ActMasteryLevel.Locked )
			{
				lastUnlockedAct = actOrderId;
			}
			actOrderId++;
		}
		return lastUnlockedAct;
	}

	/// <summary>
	/// Returns None when the current event is not in the dictionary.
	/// </summary>
	public WorldMapActData.CombatData.EventMasteryLevel GetCurrentBattleMasteryLevel()
	{
		WorldMapEvent currentEvent = GetCombatEvent();
		return currentEvent != null ?  currentEvent.MasteryLevel : WorldMapActData.CombatData.EventMasteryLevel.None;
	}

	/// <summary>
	/// Counts both Battle and SideBattle events. Passing None counts all of them, and any other
	/// level counts only events at exactly that level.
	/// </summary>
	public int GetMasteryLevelCount(WorldMapActData.CombatData.EventMasteryLevel masteryLevel )
	{
		int masteryLevelCount = 0;
		foreach(KeyValuePair<string,WorldMapEvent> eventPair in _eventsList)
		{
			if ( eventPair.Value.EventData.EventType == WorldMapEventData.WorldMapEventType.Battle || eventPair.Value.EventData.EventType == WorldMapEventData.WorldMapEventType.SideBattle)
			{
				if ( masteryLevel == WorldMapActData.CombatData.EventMasteryLevel.None )
				{
					++masteryLevelCount;
				}
				else if( eventPair.Value.MasteryLevel == masteryLevel)
				{
					++masteryLevelCount;
				}
			}
		}
		return masteryLevelCount;

	}


	public void ResetCaravanTimer()
	{
		// Sets the time of next availability to now plus the interval, then saves straight away.
		_caravanTimerLastEvent = TimeWrapper.Instance.GetNetworkUtcNowTime() + TimeSpan.FromMinutes ( (double)_caravanMinutesInterval );
		GameManager.Instance.SaveImmediately();
	}

	/// <summary>
	/// Formats the time left, clamped at zero. Example: 1h 5m 9s gives "1h05m09s" and 5m 9s gives
	/// "5m09s". When Minutes is 0 only seconds follow, so 1h 0m 9s gives "1h9s". Days are dropped
	/// because only Hours, Minutes and Seconds are used.
	/// </summary>
	public string GetCaravanTime()
	{
		string timerString = string.Empty;
		TimeSpan caravanElapsedTime = TimeWrapper.Instance.GetNetworkUtcNowTime() - _caravanTimerLastEvent;
		caravanElapsedTime = caravanElapsedTime.Negate();
		if ( caravanElapsedTime.TotalSeconds < 0 )
		{
			caravanElapsedTime = TimeSpan.Zero;
		}
		if ( caravanElapsedTime.Hours > 0 )
		{
			timerString += caravanElapsedTime.Hours.ToString() + "h";
		}
		if ( caravanElapsedTime.Minutes > 0 )
		{
			if ( timerString.Length > 0 )
			{
				timerString += caravanElapsedTime.Minutes.ToString().PadLeft ( 2 , '0' ) + "m";
				timerString += caravanElapsedTime.Seconds.ToString().PadLeft ( 2 , '0' ) + "s";
			}
			else
			{
				timerString += caravanElapsedTime.Minutes.ToString() + "m";
				timerString += caravanElapsedTime.Seconds.ToString().PadLeft ( 2 , '0' ) + "s";
			}
		}
		else
		{
			timerString += caravanElapsedTime.Seconds.ToString() + "s";
		}
		return timerString;
	}

	public int GetSecondsUntilCaravanAvailable()
	{
		// Turns negative once the caravan is available, and the cast truncates fractional seconds
		// toward zero.
		return (int)(_caravanTimerLastEvent - TimeWrapper.Instance.GetNetworkUtcNowTime()).TotalSeconds;
	}
}
