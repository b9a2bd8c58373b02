using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Base for every parsed event line. The active window runs from StartDate to EndDate inclusive,
/// both parsed as UTC.
/// </summary>
public abstract class TimedEventCommand
{
	/// <summary>
	/// The type of the event. Used to determined what does the event control.
	/// </summary>
	public enum CommandType
	{
		MESSAGE,
		GLOBAL_MULTIPLYER,
		ITEM_VISIBILITY,
		GIFT
	}
	
	#region Events
	private CommandType _type;
	private string _id;
	private DateTime _startDate;
	private DateTime _endDate;
	#endregion
	
	#region Properties
	public CommandType Type { get { return _type; } }
	public string Id { get { return _id; } }
	public DateTime StartDate { get { return _startDate; } }
	public DateTime EndDate { get { return _endDate; } }
	#endregion
	
	public TimedEventCommand(CommandType type, string id, DateTime startDate, DateTime endDate)
	{
		_type = type;
		_id = id;
		_startDate = startDate;
		_endDate = endDate;
	}
}

public class TimedMessage : TimedEventCommand
{
	private string _message;
	
	public string Message { get { return _message; } }
	
	public TimedMessage(TimedEventCommand.CommandType type, string id, DateTime startDate, DateTime endDate, string message)
		:
		base(type, id, startDate, endDate)
	{
		_message = message;
	}
}

public class TimedGlobalParam : TimedEventCommand
{
	private string _param;
	private float _multiplier;
	
	public string Param { get { return _param; } }
	public float Multiplier { get { return _multiplier; } }
	public TimedGlobalParam(TimedEventCommand.CommandType type, string id, DateTime startDate, DateTime endDate, string param, float multiplier)
		:
		base(type, id, startDate, endDate)
	{
		_param = param;
		_multiplier = multiplier;
	}
}

public class TimedItemVisibility : TimedEventCommand
{
	private string _itemId;
	private string _storeDataId;
	private bool _visible;
	
	public string ItemId { get { return _itemId; } }
	public string StoreDataId { get { return _storeDataId; } }
	public bool Visible { get { return _visible; } }
	
	public TimedItemVisibility(TimedEventCommand.CommandType type, string id, DateTime startDate,
	                           DateTime endDate, string itemId, string storeDataId, bool visible)
		:
		base(type, id, startDate, endDate)
	{
		_itemId = itemId;
		_storeDataId = storeDataId;
		_visible = visible;
	}
}

public class TimedItemGift : TimedEventCommand
{
	private string _itemId;
	
	public string ItemId { get { return _itemId; } }
	
	public TimedItemGift(TimedEventCommand.CommandType type, string id, DateTime startDate,
	                           DateTime endDate, string itemId)
		:
		base(type, id, startDate, endDate)
	{
		_itemId = itemId;
	}
}

public class TimedEventManager : MonoBehaviour
{	
	public const string PLAYERPREFS_GAME_EVENTS_TXT_KEY = "GameEventsTxt";
	public const string PLAYERPREFS_GAME_EVENTS_PN_KEY = "GameEventsPn";
	
	public System.Action EventGameEventsDownloaded;
	
	private List<TimedEventCommand> _commands;
	
	#region methods
	/// <summary>
	/// Notify of the game events server.
	/// </summary>
	public void StartDownloadGameEvents()
	{
		StartCoroutine( DownloadGameEvents() );
	}
	
	/// <summary>
	/// Downloads the game events again when the application is resumed.
	/// </summary>
	public void OnApplicationPause(bool pause)
	{
		// Resuming (pause == false) fetches the events again. Pausing does nothing.
		if(!pause)
		{
			StartCoroutine( DownloadGameEvents() );
		}
	}
	
	/// <summary>
	/// Coroutine that requests the game events text from the update server.
	/// </summary>
	/// <returns>
	/// The enumerator.
	/// </returns>
	public IEnumerator DownloadGameEvents()
	{
		// Without an AppManager the coroutine does nothing, so _commands keeps its last value or
		// stays null.
		if(AppManager.Instance != null)
		{				
			// When offline, the list is rebuilt from the texts already cached in PlayerPrefs.
			if ( Application.internetReachability == NetworkReachability.NotReachable )
			{
				Console.WriteLine( "DownloadGameEvents Error: Internet Not Reachable." );
				UpdateEvents();
				yield break;
			}
			
			string gameEventsUrl;
			
			// A null BuildInfo or BuildId "0" reads gameEvents_dev. Any other id reads gameEvents_
			// plus the escaped id.
			if(AppManager.Instance.BuildInfo == null)
			{//We're in the editor - get the pre events url
				gameEventsUrl = AppManager.Instance.UpdateUrl + "/gameEvents_dev";
			}
			else
			{ 
				if(AppManager.Instance.BuildInfo.BuildId == "0")
				{//Local build - get the pre events url
					gameEventsUrl = AppManager.Instance.UpdateUrl + "/gameEvents_dev";
				}
				else
				{//Production - get user specific events
					gameEventsUrl = AppManager.Instance.UpdateUrl + "/gameEvents_" + WWW.EscapeURL(AppManager.Instance.BuildInfo.BuildId);
				}
			}
			
			using ( WWW www = new WWW( gameEventsUrl ) )
			{
				// below normal priority
				www.threadPriority = ThreadPriority.BelowNormal;
				yield return www;
				
				if( string.IsNullOrEmpty( www.error ) )
				{
					System.Console.WriteLine( "DownloadGameEvents Success: " + gameEventsUrl );
					
					//Check for possible new gifts added.
					string oldEvents = PlayerPrefs.GetString( PLAYERPREFS_GAME_EVENTS_TXT_KEY );
					// This must run before SetString overwrites the cache. Otherwise old and new
					// text match and no gift counts as new.
					CompareAndCheckForNewGifts(oldEvents, www.text);
					
					//Successfully downloaded the text.
					PlayerPrefs.SetString( PLAYERPREFS_GAME_EVENTS_TXT_KEY, www.text );
					// The list is rebuilt from prefs only after the new text is stored, and
					// listeners are notified after the rebuild.
					UpdateEvents();
					if(EventGameEventsDownloaded != null)
					{
						EventGameEventsDownloaded();
					}
				}
				else
				{
					Console.WriteLine( "DownloadGameEvents Error: " + www.error );
					//If there was an error downloading the txt we just parse an empty event list.
					//Previously cached events won't be read.
					UpdateEvents();
					yield break;
				}
			}
		}
	}
	
	/// <summary>
	/// Updates all the available events.
	/// </summary>
	public void UpdateEvents()
	{		
		// The list is reset, then rebuilt from the downloaded text and then the Pn text. Pn lines
		// come later, so they win wherever the last match is used (multipliers, gift duplicates).
		_commands = new List<TimedEventCommand>();
		UpdateEvents( PlayerPrefs.GetString( PLAYERPREFS_GAME_EVENTS_TXT_KEY ) );
		UpdateEvents( PlayerPrefs.GetString( PLAYERPREFS_GAME_EVENTS_PN_KEY ) );
	}
	
	/// <summary>
	/// Parses the given text to find valid commands.
	/// </summary>
	/// <param name="externalCommand">
	/// A <see cref="System.String"/>
	/// </param>
	public void UpdateEvents(string externalCommand)
	{
		//If the given command string is empty we just exit.
		//Because the string is empty will be called only once with empty string and the prefs will have the latest 
		//text that was downloaded so it is save.
		if(! string.IsNullOrEmpty(externalCommand))
		{
			// ParseTxt already skips bad lines one by one. This catch covers anything else, and
			// commands parsed before the throw stay in the list.
			try 
			{
				ParseTxt(externalCommand, ref _commands);
				
			} 
			catch( Exception e )
			{
				Debug.Log( e.Message );
			}
			
		}
	}
	
	/// <summary>
	/// The non-short-circuit &amp; parses both dates. The result is true only when both parse.
	/// </summary>
	private bool TryParseDateRange(string initialDate, string finalDate, out DateTime resultInitial, out DateTime resultFinal)
	{
		const string format = "o"; //Round trip format - 2010-11-10T11 :18:56.8031490-07:00
		return DateTime.TryParseExact(initialDate, format, System.Globalization.CultureInfo.InvariantCulture, 
									  System.Globalization.DateTimeStyles.AdjustToUniversal, out resultInitial) &
			   DateTime.TryParseExact(finalDate, format, System.Globalization.CultureInfo.InvariantCulture, 
									  System.Globalization.DateTimeStyles.AdjustToUniversal, out resultFinal);
	}
	
	/// <summary>
	/// Determines whether the specified command is valid.
	/// </summary>
	/// <returns>
	/// <c>true</c> if the specified command is valid; otherwise, <c>false</c>.
	/// </returns>
	/// <param name='command'>
	/// If set to <c>true</c> command.
	/// </param>
	public bool IsValid(TimedEventCommand command)
	{
		//Utc because parse is done in local.
		return (DateTime.UtcNow >= command.StartDate) && (DateTime.UtcNow <= command.EndDate);
	}
	
	/// <summary>
	/// Parses the game event command text.
	/// </summary>
	/// <param name="externalCommand">
	/// A <see cref="System.String"/>
	/// </param>
	/// <param name="refCommands">
	/// A <see cref="List<TimedEventCommand>"/>
	/// </param>
	private void ParseTxt(string externalCommand, ref List<TimedEventCommand> refCommands)
	{
		// Each line is TYPE,id,start,end,... and is split on every comma with no quoting. Expected
		// field counts are MESSAGE 5, GIFT 5, GLOBAL_MULTIPLYER 6 and ITEM_VISIBILITY 7. A message
		// containing a comma gets 6 fields and is rejected.
		using( StringReader reader = new StringReader( externalCommand ) )
		{
			string line;
			
			while((line = reader.ReadLine()) != null)
			{
				var cols = line.Split(',');
				
				if(cols.Length >= 2)
				{
					try {
					// Enum.Parse is case-sensitive and throws on unknown names, which skips the
					// line. It also accepts numbers: "0" is MESSAGE, and an undefined number
					// matches no case and is ignored.
					var type = (TimedEventCommand.CommandType)Enum.Parse(typeof(TimedEventCommand.CommandType), cols[0]);
					var id = cols[1];
					
					switch(type)
					{
						case TimedEventCommand.CommandType.MESSAGE:
						{
							if(cols.Length == 5)
							{
								DateTime start, end;
								// A line whose dates fail to parse is dropped without a log.
								if(TryParseDateRange(cols[2], cols[3], out start, out end))
								{	
									refCommands.Add( new TimedMessage( type, id, start, end, cols[4] ) );
								}								
							}
							else
							{
								Debug.Log( "GameEvents: MESSAGE - Wrong number of arguments (" + cols.Length + ")" );
							}
						}
						break;
						
						case TimedEventCommand.CommandType.ITEM_VISIBILITY:
						{
							if(cols.Length == 7)
							{	
								DateTime start, end;
								if(TryParseDateRange(cols[2], cols[3], out start, out end))
								{	
									// bool.Parse accepts only true/false in any case. Any other
									// value throws and skips the line.
									refCommands.Add( new TimedItemVisibility( type, id, start, end, cols[4], cols[5], bool.Parse(cols[6]) ) );
								}
							}
							else
							{
								Debug.Log( "GameEvents: ITEM_VISIBILITY - Wrong number of arguments (" + cols.Length + ")" );
							}
						}
						break;
						
						case TimedEventCommand.CommandType.GIFT:
						{
							if(cols.Length == 5)
							{	
								DateTime start, end;
								if(TryParseDateRange(cols[2], cols[3], out start, out end))
								{	
									refCommands.Add( new TimedItemGift( type, id, start, end, cols[4] ) );
								}
							}
							else
							{
								Debug.Log( "GameEvents: GIFT - Wrong number of arguments! (" + cols.Length + ")" );
							}
						}
						break;
						
						case TimedEventCommand.CommandType.GLOBAL_MULTIPLYER:
						{
							if(cols.Length == 6)
							{
								DateTime start, end;
								if(TryParseDateRange(cols[2], cols[3], out start, out end))
								{	
									// Invariant culture makes "1.5" parse the same whatever the
									// device locale.
									refCommands.Add( new TimedGlobalParam( type, id, start, end, cols[4], float.Parse(cols[5], System.Globalization.CultureInfo.InvariantCulture) ) );
								}
							}
							else
							{
								Debug.Log( "GameEvents: GLOBAL_MULTIPLYER - Wrong number of arguments! (" + cols.Length + ")" );
							}
						}
						break;
					}
					} catch( Exception e ) { Debug.Log( "GameEvents: malformed line skipped - " + e.Message ); }
				}
			}
		}
	}
	
	/// <summary>
	/// The (T) cast relies on ParseTxt always creating the matching subclass for each type. List
	/// order is kept.
	/// </summary>
	private void FillValidCommandList<T>( TimedEventCommand.CommandType type, ref List<T> result ) where T : TimedEventCommand
	{
		if(_commands != null)
		{
			foreach(TimedEventCommand command in _commands)
			{
				if(command.Type == type)
				{
					if(IsValid(command))
					{
						result.Add((T)command);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Unlike GetValidMessages, this includes expired and future messages.
	/// </summary>
	public List<TimedMessage> GetAllMessages()
	{
		List<TimedMessage> result = new List<TimedMessage>();
		
		if(_commands != null)
		{
			foreach(TimedEventCommand command in _commands)
			{
				if(command.Type == TimedEventCommand.CommandType.MESSAGE)
				{
					TimedMessage timedCommand = (TimedMessage)command;
					result.Add( timedCommand );
				}
			}
		}
		
		return result;
	}
	
	public List<TimedMessage> GetValidMessages()
	{
		List<TimedMessage> result = new List<TimedMessage>();
		FillValidCommandList(TimedEventCommand.CommandType.MESSAGE, ref result);
		return result;
	}
	
	public List<TimedItemGift> GetValidItemGift()
	{
		List<TimedItemGift> result = new List<TimedItemGift>();
		FillValidCommandList(TimedEventCommand.CommandType.GIFT, ref result);		
		RemoveGiftDuplicates(ref result);
		return result;
	}
	
	/// <summary>
	/// Keeps the last gift per ItemId. For A(x), B(y), C(x), the reversed walk sees C first, so A
	/// is removed, leaving B and C.
	/// </summary>
	private void RemoveGiftDuplicates(ref List<TimedItemGift> list)
	{// Removes duplicates from a list.
	    var newlist = new List<TimedItemGift>(list);
	    Hashtable ht = new Hashtable(list.Count);
	    newlist.Reverse();
	    foreach(TimedItemGift gift in newlist)
	    {
	        if(ht.Contains(gift.ItemId))
	        {
	            list.Remove(gift);
	        }
	        else
	        {
	            ht[gift.ItemId] = true;
	        }
	    }
	}
	
	public List<TimedItemVisibility> GetValidItemVisibility()
	{
		List<TimedItemVisibility> result = new List<TimedItemVisibility>();
		FillValidCommandList(TimedEventCommand.CommandType.ITEM_VISIBILITY, ref result);
		return result;
	}
	
	/// <summary>
	/// Reversed so the last valid XP entry wins. The name match ignores case, and the result is 1.0
	/// when nothing matches.
	/// </summary>
	public float GetValidXpMultiplier()
	{
		//Find if there is a command that applies to XP
		List<TimedGlobalParam> commands = new List<TimedGlobalParam>();
		FillValidCommandList( TimedEventCommand.CommandType.GLOBAL_MULTIPLYER, ref commands);
		commands.Reverse();
		
		foreach(TimedGlobalParam param in commands)
		{
			if(param.Param.ToUpper() == "XP")
			{
				return param.Multiplier;
			}
		}
		
		return 1.0f;
	}
	
	/// <summary>
	/// Same rule as the XP multiplier, for "HC".
	/// </summary>
	public float GetValidHcMultiplier()
	{
		//Find if there is a command that applies to the HC currency
		List<TimedGlobalParam> commands = new List<TimedGlobalParam>();
		FillValidCommandList( TimedEventCommand.CommandType.GLOBAL_MULTIPLYER, ref commands);
		commands.Reverse();
		
		foreach(TimedGlobalParam param in commands)
		{
			if(param.Param.ToUpper() == "HC")
			{
				return param.Multiplier;
			}
		}
		
		return 1.0f;
	}
	
	/// <summary>
	/// Same rule as the XP multiplier, for "SC".
	/// </summary>
	public float GetValidScMultiplier()
	{
		//Find if there is a command that applies to the SC currency
		List<TimedGlobalParam> commands = new List<TimedGlobalParam>();
		FillValidCommandList( TimedEventCommand.CommandType.GLOBAL_MULTIPLYER, ref commands);
		commands.Reverse();
		
		foreach(TimedGlobalParam param in commands)
		{
			if(param.Param.ToUpper() == "SC")
			{
				return param.Multiplier;
			}
		}
		
		return 1.0f;
	}
	
	/// <summary>
	/// Same rule as the XP multiplier, for "SK".
	/// </summary>
	public float GetValidSkillMultiplier()
	{
		//Find if there is a command that applies to skill points currency
		List<TimedGlobalParam> commands = new List<TimedGlobalParam>();
		FillValidCommandList( TimedEventCommand.CommandType.GLOBAL_MULTIPLYER, ref commands);
		commands.Reverse();
		
		foreach(TimedGlobalParam param in commands)
		{
			if(param.Param.ToUpper() == "SK")
			{
				return param.Multiplier;
			}
		}
		
		return 1.0f;
	}
	#endregion
	
	#region IPNPromoHandler implementation
	public void MarkMessageAsDisplayed(string id)
	{
		// The id is used directly as a PlayerPrefs key, so it shares one key space with every
		// other pref.
		PlayerPrefs.SetInt(id, 1);
		PlayerPrefs.Save();
	}
	
	public bool MessageWasDisplayed(string id)
	{
		return (PlayerPrefs.GetInt(id, 0) == 1);
	}
	#endregion
	
	#region Private funcs
	/// <summary>
	/// Compares the given two events and checks for valid new Gifts. If so, it logs it in Flurry.
	/// </summary>
	private void CompareAndCheckForNewGifts(string oldEvents, string newEvents)
	{
		// A gift counts as new when its id appears nowhere in the old text, whatever type that old
		// line had. On the first run the old text is empty, so every valid gift is reported. An id
		// seen before is never reported again, even if its dates changed.
		List<TimedEventCommand> oldCommands = new List<TimedEventCommand>();
		ParseTxt(oldEvents, ref oldCommands);
		List<TimedEventCommand> newCommands = new List<TimedEventCommand>();
		ParseTxt(newEvents, ref newCommands);
		
		foreach(TimedEventCommand command in newCommands)
		{
			if((command.Type == TimedEventCommand.CommandType.GIFT) && ( IsValid(command) ))	
			{//Check if this command previously existed.
				List<TimedEventCommand> oldCommand = oldCommands.FindAll( com => com.Id == command.Id );
				
				if(oldCommand.Count == 0)
				{//New gift - no need to check if it is claimed since TEM is agnostic about this.
					TimedItemGift newGift = command as TimedItemGift;
					if(newGift != null)
					{
						FlurryManager.Instance.Caller.GiftAvailable(newGift.Id + " - " + newGift.ItemId);
					}
				}
			}
		}
	}
	#endregion
}
