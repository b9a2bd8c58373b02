/*
 * Tracks analytics sessions and total play time, and keeps the install date, session count, last
 * session start and total played seconds in PlayerPrefs. Awake creates the logger and caller,
 * restores or creates the install date, starts a session and sends the install, start and
 * session-start events through the caller. OnApplicationPause banks played time when the app
 * leaves. On return, an absence longer than the continue threshold stops the session and begins a
 * new one. CloseCaller runs its work once, on quit or destroy, and banks any unpaused time first.
 */
using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The game's analytics manager: owns the FlurryLogger (events out) and the FlurryCaller
/// (one method per game event) and keeps the session, store-session and game-state
/// bookkeeping they read. Times are ints of seconds (FlurryCaller.GetAbsoluteTimeInSeconds).
/// </summary>
public class FlurryManager : MonoBehaviour
{
	/// <summary>
	/// The install date is kept as a tick count written with the invariant culture, because
	/// PlayerPrefs has no long type.
	/// </summary>
	private const string PLAYERPREFS_INSTALL_DATE = "FlurryInstallDate";
	private const string PLAYERPREFS_SESSION_COUNT = "FlurrySessionCount";
	private const string PLAYERPREFS_LAST_SESSION_START = "FlurryLastSessionStart";
	private const string PLAYERPREFS_TOTAL_GAME_TIME = "FlurryTotalGameTime";

	public enum CombatResult
	{
		Won,
		Lost,
		Abandoned
	}

	// seconds the app may stay in the background and still count as the same session
	public int _defaultSessionContinueSeconds = 10;

	private static FlurryManager _instance = null;

	private FlurryLogger _logger;
	private FlurryCaller _caller;
	private GameManager _gameManager;
	private bool _callerClosed = false;

	private DateTime _installDateTime;
	private int _currentSession;
	private int _currentSessionStartTime;
	private int _lastSessionStartTime;
	private int _pauseStartTime;
	private int _sessionContinueSeconds;
	private int _totalGameTimeStored;
	private int _playStartTime;

	private string _currentStoreCategory = string.Empty;

	public static FlurryManager Instance
	{
		get
		{
			// The implicit bool check treats a destroyed Unity object as missing, so a stale
			// reference is replaced by searching the scene again.
			if (_instance == null || !_instance)
			{
				_instance = FindObjectOfType(typeof(FlurryManager)) as FlurryManager;
			}
			return _instance;
		}
	}

	public FlurryLogger Logger { get { return _logger; } }
	public FlurryCaller Caller { get { return _caller; } }
	public GameManager GameManager { get { return _gameManager; } }

	public DateTime InstallDateTime { get { return _installDateTime; } }
	public int CurrentSession { get { return _currentSession; } }
	public int CurrentSessionStartTime { get { return _currentSessionStartTime; } set { _currentSessionStartTime = value; } }
	public int LastSessionStartTime { get { return _lastSessionStartTime; } set { _lastSessionStartTime = value; } }
	public int PauseStartTime { get { return _pauseStartTime; } set { _pauseStartTime = value; } }

	// seconds played over all sessions, the current one included
	public int TotalGameTime
	{
		get
		{
			// While paused, the time up to the pause was already banked by StorePlayedTime, so the
			// running interval counts as 0. For example, stored 100, play start 50 and now 80
			// gives 130.
			int current = (_pauseStartTime > 0) ? 0 : Now() - _playStartTime;
			return _totalGameTimeStored + Mathf.Max(0, current);
		}
	}

	public int FlurrySessionContinueTime { get; set; }
	public bool FlurrySessionContinueTimeIAPInProgress { get; set; }
	public bool FlurryRestoreSessionContinueDefaultTime { get; set; }
	public bool BoughtIAPInThisSession { get; set; }

	public GameManager.State GameCurrentState { get; set; }
	public int GameStateStartTime { get; set; }

	public string CurrentStoreCategory { get { return _currentStoreCategory; } set { _currentStoreCategory = value; } }
	public int CurrentCategoryEnterTime { get; set; }
	public bool StoreSessionActive { get; set; }
	public int StoreSessionEnterTime { get; set; }
	public bool StoreSessionBoughtSomething { get; set; }
	public bool StoreSessionBoughtIAP { get; set; }
	public bool StoreTutorialRunning { get; set; }

	public CombatResult LastCombatResult { get; set; }
	public bool CombatWonEventFlag { get; set; }
	public bool CombatLostEventFlag { get; set; }

	private void Awake()
	{
		_instance = this;
		_gameManager = GameManager.Instance;
		_logger = new FlurryLogger();
		_caller = new FlurryCaller(this);

		FlurrySessionContinueTime = _defaultSessionContinueSeconds;
		SetSessionContinueSeconds(_defaultSessionContinueSeconds);

		// The caller was created above, so Now returns clock time here rather than 0.
		int now = Now();
		bool firstRun = false;
		string installDate = PlayerPrefs.GetString(PLAYERPREFS_INSTALL_DATE, string.Empty);
		long ticks;
		// A missing or unparsable value counts as a first run and is overwritten with the current
		// date.
		if (string.IsNullOrEmpty(installDate) || !long.TryParse(installDate, NumberStyles.Integer, CultureInfo.InvariantCulture, out ticks))
		{
			firstRun = true;
			_installDateTime = DateTime.UtcNow;
			PlayerPrefs.SetString(PLAYERPREFS_INSTALL_DATE, _installDateTime.Ticks.ToString(CultureInfo.InvariantCulture));
		}
		else
		{
			_installDateTime = new DateTime(ticks, DateTimeKind.Utc);
		}

		_totalGameTimeStored = PlayerPrefs.GetInt(PLAYERPREFS_TOTAL_GAME_TIME, 0);
		// This is read before BeginSession overwrites the key with this session's start; on first
		// run it defaults to now.
		_lastSessionStartTime = PlayerPrefs.GetInt(PLAYERPREFS_LAST_SESSION_START, now);
		BeginSession(now);
		GameCurrentState = GameManager.State.BOOT;
		GameStateStartTime = now;

		_caller.Init();

		if (firstRun)
		{
			_caller.AppInstall();
		}
		_caller.AppStart();
		_caller.SessionStart();
	}

	private void OnApplicationPause(bool pause)
	{
		int now = Now();
		if (pause)
		{
			// Repeated pause callbacks neither move the pause start nor bank time twice.
			if (_pauseStartTime == 0)
			{
				_pauseStartTime = now;
				StorePlayedTime(now);
			}
			return;
		}

		if (_pauseStartTime > 0)
		{
			int secondsAway = now - _pauseStartTime;
			// With a threshold of 10, a pause at 1000 and a return at 1015 gives 15 > 10, so a new
			// session starts. A return at 1008 keeps the same session.
			if (secondsAway > _sessionContinueSeconds)
			{
				// away too long: the session ended when the app left, a new one starts now
				_caller.SessionStop();
				// _pauseStartTime is still set here, so EndSession skips banking time that was
				// already banked at the pause.
				EndSession();
				_lastSessionStartTime = _currentSessionStartTime;
				BeginSession(now);
				_caller.SessionStart();
			}
			_pauseStartTime = 0;
			// The play interval restarts now, so time spent in the background is never counted.
			_playStartTime = now;
		}

		// This is a one-shot request: the default threshold is restored after the first resume
		// that sees it.
		if (FlurryRestoreSessionContinueDefaultTime)
		{
			FlurryRestoreSessionContinueDefaultTime = false;
			FlurrySessionContinueTime = _defaultSessionContinueSeconds;
			SetSessionContinueSeconds(FlurrySessionContinueTime);
		}
	}

	private void OnApplicationQuit()
	{
		CloseCaller();
	}

	private void OnDestroy()
	{
		CloseCaller();
		if (_instance == this)
		{
			_instance = null;
		}
	}

	public void SetSessionContinueSeconds(int seconds)
	{
		_sessionContinueSeconds = seconds;
	}

	/// <summary>Closes the current session: the paying-user summary and the play time are recorded.</summary>
	public void EndSession()
	{
		if (BoughtIAPInThisSession)
		{
			_caller.AppSessionPayingUser();
			BoughtIAPInThisSession = false;
		}
		if (_pauseStartTime == 0)
		{
			StorePlayedTime(Now());
		}
		PlayerPrefs.Save();
	}

	public float GetTimeSinceStartUp()
	{
		return Time.realtimeSinceStartup;
	}

	private void BeginSession(int now)
	{
		// The session number is the stored count plus 1. It is saved at once, so a crash still
		// counts the session.
		_currentSession = PlayerPrefs.GetInt(PLAYERPREFS_SESSION_COUNT, 0) + 1;
		_currentSessionStartTime = now;
		_playStartTime = now;
		PlayerPrefs.SetInt(PLAYERPREFS_SESSION_COUNT, _currentSession);
		PlayerPrefs.SetInt(PLAYERPREFS_LAST_SESSION_START, _currentSessionStartTime);
		PlayerPrefs.Save();
	}

	private void StorePlayedTime(int now)
	{
		// Max ignores a clock that moved backwards. Advancing _playStartTime means the next call
		// counts only new seconds.
		_totalGameTimeStored += Mathf.Max(0, now - _playStartTime);
		_playStartTime = now;
		PlayerPrefs.SetInt(PLAYERPREFS_TOTAL_GAME_TIME, _totalGameTimeStored);
	}

	private void CloseCaller()
	{
		// Both OnApplicationQuit and OnDestroy call this method, and the flag limits the work to
		// one run.
		if (_callerClosed || _caller == null)
		{
			return;
		}
		_callerClosed = true;
		// If the app is not paused, the open interval is banked and the app is marked paused, so
		// TotalGameTime stops growing.
		if (_pauseStartTime == 0)
		{
			_pauseStartTime = Now();
			StorePlayedTime(_pauseStartTime);
		}
		// unsubscribes, logs the session stop and ends the session
		_caller.OnDestroy();
	}

	private int Now()
	{
		// Returns 0 until the caller exists.
		return (_caller != null) ? _caller.GetAbsoluteTimeInSeconds() : 0;
	}
}
