/*
 * Downloads a comma-separated list of dated welcome-back messages, keeps the last accepted text in
 * PlayerPrefs, and selects the first message whose date range covers the current time; the Get*
 * accessors read that selection. It decides whether the welcome screen is due from a minimum
 * interval, or from a download whose hash changed. It also runs a daily bonus. InitDailyBonus
 * grants the first regular reward and resets the counters. VerifyBoostReward counts wins on the
 * same calendar day and grants a boosted reward when the count reaches the target. Other code
 * reacts through the Event* actions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

public class WelcomeBackManager : MonoBehaviour
{
	private const string PLAYERPREFS_WELCOMEBACK_TXT_KEY = "GameWelcomeBackTxt";
	private const string PLAYERPREFS_WELCOMEBACK_HASH_KEY = "GameWelcomeBackHash";
	private const string PLAYERPREFS_LAST_WELCOMEBACK_KEY = "LastWelcomeBack";
	public const string PLAYERPREFS_LAST_DAILYBONUS_KEY = "LastDailyBonus";
	public const string PLAYERPREFS_CURRENT_DAILYBONUS_KEY = "CurrentDailyBonus";
	public const string PLAYERPREFS_LAST_TYPE_DAILYBONUS_TODAY_KEY = "LastTypeOfDailyBonusToday";
	public const string PLAYERPREFS_LAST_TYPE_DAILYBONUS_YESTERDAY_KEY = "LastTypeOfDailyBonusYesterday";
	public const string PLAYERPREFS_WINS_DAILYBONUS_KEY = "WinsDailyBonus";
	public const string PLAYERPREFS_WINS_DAILYBONUS_KEY_TARGET = "WinsDailyBonusTarget";

	public Action EventWelcomeBackDownloadSuccess;
	public Action EventWelcomeBackDownloadFail;
	public Action EventShowWelcomeScreen;
	public Action EventSkipWelcomeScreen;
	public DailyBonusDatabase _dailyBonusDatabase;

	private List<WelcomeBackMessage> _welcomeBackMsgs = new List<WelcomeBackMessage>();
	/// <summary>
	/// Index of the message currently in date, or -1 for none. FindValidMessage sets it.
	/// </summary>
	private int _indexValidMessage = -1;

	private DateTime _lastWelcomeScreen;
	/// <summary>
	/// Set when a download's CRC differs from the stored hash, which makes CheckWelcomeBackTimer
	/// report the screen as due regardless of the interval.
	/// </summary>
	private bool _overrideTimer = false;

	/// <summary>
	/// Minimum number of seconds between two welcome screens.
	/// </summary>
	public int _intervalSeconds = 120;
	/// <summary>
	/// Win count on the daily bonus day that triggers the boosted reward.
	/// </summary>
	public int _numberOfWinsToBoostedBonus = 5;
	public bool _showChangeLog = true;

	public DailyBonusDatabase DailyBonusDatabase 
	{
		get
		{
			return _dailyBonusDatabase;
		}
	}

	public bool ShowChangeLog 
	{
		get
		{
			return _showChangeLog;	
		}
	}

	private static WelcomeBackManager _instance = null;
	public static WelcomeBackManager Instance
	{	
		get
		{
			// The !_instance check uses Unity's object truthiness, so a destroyed instance is also
			// looked up again.
			if ((_instance == null) || !_instance)
				_instance = (WelcomeBackManager)FindObjectOfType(typeof(WelcomeBackManager));
			return _instance;
		}
	}

	void Start() 
	{
	
	}

	public void VerifyPendingWelcomeScreen(bool firstplay)
	{
		// On first play, the starting daily bonus is granted only if server time is loaded, and
		// the welcome screen is always skipped.
		if (firstplay && TimeWrapper.Instance.IsServerTimeLoaded)
			InitDailyBonus();
		
		if (CheckWelcomeBackTimer() && !firstplay)
		{
			if (EventShowWelcomeScreen != null)
			{
				EventShowWelcomeScreen();
				// The timestamp is saved only when a listener showed the screen, so with no
				// listener the screen stays due.
				SaveLastTimeDisplayed();
			}
		}
		else
		{
			if (EventSkipWelcomeScreen != null)
				EventSkipWelcomeScreen();
		}
	}
	
	public void StartDownloadGameWelcomeBack()
	{
		StartCoroutine(DownloadGameWelcomeBack());
	}
	
	public void OnApplicationPause(bool pause)
	{
		// Messages are downloaded again each time the app resumes.
		if (!pause)
			StartCoroutine(DownloadGameWelcomeBack());
	}
	
	public IEnumerator DownloadGameWelcomeBack()
	{
		// Without an AppManager nothing runs, not even UpdateWelcomeBack, so the message list
		// stays as it was.
		if (AppManager.Instance != null)
		{
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				Console.WriteLine("DownloadGameWelcomeBack Error: Internet Not Reachable.");
				// When offline, messages are rebuilt from the last saved text.
				UpdateWelcomeBack();
				yield break;
			}
		
			string gameWelcomeUrl = string.Empty;
			
			// A missing build info or build id "0" picks the dev feed. Otherwise the escaped build
			// id is appended.
			if ((AppManager.Instance.BuildInfo == null) || (AppManager.Instance.BuildInfo.BuildId == "0"))		
				gameWelcomeUrl = AppManager.Instance.UpdateUrl + "/gameWelcomeBack_dev";		
			else		
				gameWelcomeUrl = AppManager.Instance.UpdateUrl + "/gameWelcomeBack_" + WWW.EscapeURL(AppManager.Instance.BuildInfo.BuildId);
			
			using (WWW www = new WWW(gameWelcomeUrl))
			{
				www.threadPriority = ThreadPriority.BelowNormal;	
				yield return www;
			
				// Text is stored only if it has at least one well-formed line, so a bad response
				// never replaces the saved copy.
				if (string.IsNullOrEmpty(www.error) && ValidateTxt(www.text))
				{
					Console.WriteLine("DownloadGameWelcomeBack Success: " + gameWelcomeUrl);
					PlayerPrefs.SetString(PLAYERPREFS_WELCOMEBACK_TXT_KEY, www.text);
					// Comparing this CRC with the stored hash is what sets or clears
					// _overrideTimer.
					string fileHash = SaveStream.GetCrc(www.text).ToString();
					if (fileHash != PlayerPrefs.GetString(PLAYERPREFS_WELCOMEBACK_HASH_KEY))
					{
						PlayerPrefs.SetString(PLAYERPREFS_WELCOMEBACK_HASH_KEY, fileHash);
						_overrideTimer = true;
					}
					else
						_overrideTimer = false;
					
					UpdateWelcomeBack();
					
					if (EventWelcomeBackDownloadSuccess != null)
						EventWelcomeBackDownloadSuccess();						
				}
				else
				{
					Console.WriteLine("DownloadGameWelcomeBack Error: " + www.error);
					UpdateWelcomeBack();
					
					if (EventWelcomeBackDownloadFail != null)
						EventWelcomeBackDownloadFail();
				}
			}
		}
	}
	
	private void UpdateWelcomeBack()
	{
		// The list is cleared before reparsing. A parse exception is logged and leaves whatever
		// lines were added before it.
		ClearWelcomeBackMessages();

		try {
			ParseTxt(PlayerPrefs.GetString(PLAYERPREFS_WELCOMEBACK_TXT_KEY));
		} catch(Exception e) {
			Console.WriteLine(e.Message);
		}
		FindValidMessage();
	}	
	
	private bool ValidateTxt(string externalCommand)
	{
		using (StringReader reader = new StringReader(externalCommand)) 
		{
			string line = string.Empty;
			while((line = reader.ReadLine()) != null)
			{
				string[] tokens = line.Split(',');
				
				// A line needs at least eight fields: start date, end date, then six strings
				// passed to WelcomeBackMessage in order. Extra fields are ignored, shorter lines
				// are skipped, and fields cannot contain commas.
				if (tokens.Length >= 8)
				{
					DateTime initialDate;
					DateTime finalDate;
					if (TryParseDateRange(tokens[0], tokens[1], out initialDate, out finalDate))
					{
						return true;
					}
				}	
			}
		}
		
		return false;
	}
	
	private void ParseTxt(string externalCommand)
	{
		using (StringReader reader = new StringReader(externalCommand)) 
		{
			string line = string.Empty;
			while((line = reader.ReadLine()) != null)
			{
				string[] tokens = line.Split(',');
				
				if (tokens.Length >= 8)
				{
					DateTime initialDate;
					DateTime finalDate;
					if (TryParseDateRange(tokens[0], tokens[1], out initialDate, out finalDate))
					{
						_welcomeBackMsgs.Add(new WelcomeBackMessage(initialDate, finalDate, tokens[2], tokens[3], tokens[4], tokens[5], tokens[6], tokens[7]));
					}
				}	
			}
		}
	}
	
	private bool TryParseDateRange(string initialDate, string finalDate, out DateTime resultInitial, out DateTime resultFinal) 
	{
		string format = "o";
		// The single & evaluates both parses, so both out values are always assigned. Both dates
		// must be in the round-trip "o" format.
		return DateTime.TryParseExact(initialDate, format, CultureInfo.InvariantCulture, DateTimeStyles.None, out resultInitial) &
			DateTime.TryParseExact(finalDate, format, CultureInfo.InvariantCulture, DateTimeStyles.None, out resultFinal);
	}
	
	private void ClearWelcomeBackMessages()
	{
		if (_welcomeBackMsgs != null)
			_welcomeBackMsgs.Clear();	
	}
	
	public List<WelcomeBackMessage> WelcomeBackMsgs 
	{
		get
		{
			return _welcomeBackMsgs;	
		}
	}
	
	public WelcomeBackMessage GetWelcomeBackMessageAt(int index)
	{
		// An index past the end returns null.
		if ((_welcomeBackMsgs != null) && (_welcomeBackMsgs.Count > index))
		{
			return _welcomeBackMsgs[index];
		}
		return null;
	}
	
	public string GetText()
	{
		string text = string.Empty;
		
		// Each Get* accessor returns an empty string when no message is currently valid.
		if ((_welcomeBackMsgs.Count > 0) && (_indexValidMessage >= 0))
		{
			text = _welcomeBackMsgs[_indexValidMessage].Text;
		}
		
		return text;
	}
	
	public string GetImageUrl()
	{
		string imageUrl = string.Empty;
		
		if ((_welcomeBackMsgs.Count > 0) && (_indexValidMessage >= 0))
		{
			imageUrl = _welcomeBackMsgs[_indexValidMessage].ImageUrl;
		}
		
		return imageUrl;
	}
	
	public string GetWebUrl()
	{
		string webUrl = string.Empty;
		
		if ((_welcomeBackMsgs.Count > 0) && (_indexValidMessage >= 0))
		{
			webUrl = _welcomeBackMsgs[_indexValidMessage].WebUrl;
		}
		
		return webUrl;
	}
	
	public string GetStoreCategory()
	{
		string storeCategory = string.Empty;
		
		if ((_welcomeBackMsgs.Count > 0) && (_indexValidMessage >= 0))
		{
			storeCategory = _welcomeBackMsgs[_indexValidMessage].StoreCategory;
		}
		
		return storeCategory;
	}
	
	public string GetItemID()
	{
		string itemId = string.Empty;
		
		if ((_welcomeBackMsgs.Count > 0) && (_indexValidMessage >= 0))
		{
			itemId = _welcomeBackMsgs[_indexValidMessage].ItemID;
		}
		
		return itemId;		
	}
	
	public string GetStoreID()
	{
		string storeId = string.Empty;
		
		if ((_welcomeBackMsgs.Count > 0) && (_indexValidMessage >= 0))
		{
			storeId = _welcomeBackMsgs[_indexValidMessage].StoreID;
		}
		
		return storeId;		
	}
	
	public bool IsValid(WelcomeBackMessage message)
	{
		// The range is inclusive at both ends and uses TimeWrapper time, not the device clock.
		return ((TimeWrapper.Instance.Now(true) >= message.StartDate) && (TimeWrapper.Instance.Now(true) <= message.EndDate));	
	}
	
	private int FindValidMessage()
	{
		_indexValidMessage = -1;
		if (_welcomeBackMsgs != null)
		{
			// When date ranges overlap, the earliest line in the file wins.
			for (int idx = 0; idx < _welcomeBackMsgs.Count; idx++)
			{
				if (IsValid(_welcomeBackMsgs[idx]))
				{
					_indexValidMessage = idx;
					return _indexValidMessage;
				}
			}			
		}
		return _indexValidMessage;
	}
	
	public bool CheckWelcomeBackTimer()
	{
		// Only a download with an unchanged hash clears this flag, so until then every check
		// reports the screen as due.
		if (_overrideTimer)
			return _overrideTimer;
		
		bool result = false;
		
		string lastDate = PlayerPrefs.GetString(PLAYERPREFS_LAST_WELCOMEBACK_KEY);
		
		if (!string.IsNullOrEmpty(lastDate))
		{
			// An unparseable saved date leaves the result false.
			if (DateTime.TryParseExact(lastDate, "o", CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out _lastWelcomeScreen))
			{
				// Example: with an interval of 120 s and the screen last shown 100 s ago, last
				// plus 120 s is still ahead of now, so it is not due.
				if (_lastWelcomeScreen.AddSeconds(_intervalSeconds) >= DateTime.UtcNow)
				{
					result = false;
				}
				else
				{
					result = true;
				}
			}
			
		}
		else
		{
			result = true;
		}
		
		return result;
	}
	
	public Reward VerifyBoostReward(bool victory)
	{
		Reward result = null;
		
		if (TimeWrapper.Instance.IsServerTimeLoaded && victory)
		{
			if (CheckValidBoostedBonus())
			{
				// The counter is incremented and saved on every win on the bonus day. The reward
				// fires only when the count equals the target exactly, so with a target of 5 the
				// fifth win pays and later wins do not.
				int WinsDailyBonus = PlayerPrefs.GetInt(PLAYERPREFS_WINS_DAILYBONUS_KEY, 0);
				WinsDailyBonus++;
				if (WinsDailyBonus == _numberOfWinsToBoostedBonus)
					result = GiveBoostedReward();
				
				PlayerPrefs.SetInt(PLAYERPREFS_WINS_DAILYBONUS_KEY, WinsDailyBonus);
				PlayerPrefs.Save();
			}
		}
		
		return result;
	}
	
	private bool CheckValidBoostedBonus()
	{
		bool result = false;
		string lastDate = PlayerPrefs.GetString(PLAYERPREFS_LAST_DAILYBONUS_KEY);
		// This starting value is replaced by the parse or never used, because a missing key
		// returns early.
		DateTime lastDateTemp = TimeWrapper.Instance.GetNetworkUtcNowTime();
		if (!string.IsNullOrEmpty(lastDate))
		{
			if (!DateTime.TryParseExact(lastDate, "o", CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out lastDateTemp))
			{
				return false;
			}
		}
		else
		{
			return false;
		}
		
		DateTime now = TimeWrapper.Instance.GetNetworkUtcNowTime();
		
		//Rounding dates to days
		TimeSpan span = new TimeSpan(0, now.Hour, now.Minute, now.Second, now.Millisecond);
		now = now.Subtract(span);
		span = new TimeSpan(0, lastDateTemp.Hour, lastDateTemp.Minute, lastDateTemp.Second, lastDateTemp.Millisecond);
		lastDateTemp = lastDateTemp.Subtract(span);

		TimeSpan elapsedTime = now - lastDateTemp;
		
		float floatError = 0.0000001f;
		// True only on the same day as the last daily bonus. Example: a claim at 23:00 and now
		// 01:00 the next day gives 1 day, so false; a claim earlier the same day gives 0, so true.
		if ((elapsedTime.TotalDays + floatError >= 0.0) && (elapsedTime.TotalDays + floatError < 1.0))	//Checking if it is between >= 0 days and < 1 day. Not >= 1 day.
		{
			result = true;
		}
		
		return result;
	}
	
	private Reward GiveBoostedReward()
	{
		Reward result = null;
		
		int currentDailyBonus = PlayerPrefs.GetInt(PLAYERPREFS_CURRENT_DAILYBONUS_KEY);
		// The stored day is 1-based. A value of 0, or one past the table length, grants nothing
		// and returns null.
		if ((currentDailyBonus <= _dailyBonusDatabase.DailyBonus.GetLength(0)) && (currentDailyBonus > 0))
		{
			result = _dailyBonusDatabase.DailyBonus[currentDailyBonus - 1].BoostedBonus;
			
			// Only the first matching kind is granted, checked in the order soft currency, hard
			// currency, item.
			if (result.SoftCurrency > 0)
			{
				GameManager.Instance.PlayerProfile.AddSoftCurrency(result.SoftCurrency);
			}
			else if (result.HardCurrency > 0)
			{
				FlurryManager.Instance.Caller.HCReceivedSource = "BoostedBonus";
				GameManager.Instance.PlayerProfile.AddHardCurrency(result.HardCurrency, "Boosted Bonus", "CREDIT_IN_GAME_AWARD");
			}
			else if (result.Item != null)
			{
				GameManager.Instance.PlayerProfile.AddRewardItem(result.Item);
			}

			FlurryManager.Instance.Caller.DailyBonus(currentDailyBonus, result, true);
			
			// Marks today as boosted; HasPlayerBoostedToday reads this.
			PlayerPrefs.SetInt(PLAYERPREFS_LAST_TYPE_DAILYBONUS_TODAY_KEY, 1);
		}
		
		return result;
	}
	
	public void SaveLastTimeDisplayed()
	{
		// Writes the round-trip form that CheckWelcomeBackTimer parses with "o".
		PlayerPrefs.SetString(PLAYERPREFS_LAST_WELCOMEBACK_KEY, DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffffffzzz", CultureInfo.InvariantCulture));
	}
	
	public void InitDailyBonus()
	{
		DailyBonusDatabase bonusDB = WelcomeBackManager.Instance.DailyBonusDatabase;
		
		// Always grants the first day's regular reward, and the day counter below restarts at 1.
		Reward reward = bonusDB.DailyBonus[0].RegularBonus;

		FlurryManager.Instance.Caller.HCReceivedSource = "DailyBonus";
		
		if (reward.SoftCurrency > 0)
		{
			GameManager.Instance.PlayerProfile.AddSoftCurrency(reward.SoftCurrency);
		}
		else if (reward.HardCurrency > 0)
		{
			GameManager.Instance.PlayerProfile.AddHardCurrency(reward.HardCurrency, "Daily Bonus", "CREDIT_IN_GAME_AWARD");
		}
		else if (reward.Item != null)
		{
			GameManager.Instance.PlayerProfile.AddRewardItem(reward.Item);
		}
		
		// Stores network UTC time, which CheckValidBoostedBonus and GetNextBonusTime compare
		// against.
		PlayerPrefs.SetString(PLAYERPREFS_LAST_DAILYBONUS_KEY, TimeWrapper.Instance.GetNetworkUtcNowTime().ToString("yyyy-MM-ddTHH:mm:ss.fffffffzzz", CultureInfo.InvariantCulture));
		PlayerPrefs.SetInt(PLAYERPREFS_CURRENT_DAILYBONUS_KEY, 1);
		PlayerPrefs.SetInt(PLAYERPREFS_LAST_TYPE_DAILYBONUS_TODAY_KEY, 0);
		PlayerPrefs.SetInt(PLAYERPREFS_LAST_TYPE_DAILYBONUS_YESTERDAY_KEY, 0);
		PlayerPrefs.SetInt(PLAYERPREFS_WINS_DAILYBONUS_KEY_TARGET, 0);
		PlayerPrefs.SetInt(PLAYERPREFS_WINS_DAILYBONUS_KEY, 0);
		PlayerPrefs.Save();
	}
	public bool GetNextBonusTime(out DateTime dateTime, bool avoidLateHours)
	{
		bool result = false;
		// With no parseable saved date, the method returns false with the current network time.
		dateTime = TimeWrapper.Instance.GetNetworkUtcNowTime();
		
		string lastDate = PlayerPrefs.GetString(PLAYERPREFS_LAST_DAILYBONUS_KEY);
		
		if (!string.IsNullOrEmpty(lastDate))
		{
			DateTime lastDisplayed;
			if (DateTime.TryParseExact(lastDate, "o", CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out lastDisplayed))
			{
				dateTime = lastDisplayed.AddDays(1);
				// The next bonus is one day after the last claim. With avoidLateHours, an hour
				// from 1 to 6 is moved back to midnight of that date. Example: a claim at 03:30
				// gives 03:30 the next day, which becomes 00:00 that day.
				if (avoidLateHours && dateTime.Hour > 0 && dateTime.Hour <= 6)	//Avoid timers that will end when it is probably too late.
				{
					DateTime temp = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, 0, 0, 0);
					dateTime = temp;
				}
				result = true;
			}
		}
		return result;	
	}
	public int GetSecondsUntilNextBonus(bool avoidLateHours)
	{
		int result = 0;
		DateTime dateTime;
		bool hasValidTime = GetNextBonusTime(out dateTime, avoidLateHours);
		if (hasValidTime)
		{
			// The result is negative once the next bonus time has passed.
			result = (int)(dateTime - TimeWrapper.Instance.GetNetworkUtcNowTime()).TotalSeconds;
		}
		return result;
	}
	
	public bool HasPlayerBoostedToday()
	{
		bool result = false;
		// Any stored value other than 1 gives false.
		int lastTypeOfDailyBonus = PlayerPrefs.GetInt(PLAYERPREFS_LAST_TYPE_DAILYBONUS_TODAY_KEY, 0);
		if (lastTypeOfDailyBonus == 0)
		{
			result = false;
		}
		else if (lastTypeOfDailyBonus == 1)
		{
			result = true;
		}
		return result;
	}
}
