using System;
using System.Collections;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// Starts and steers the game. Lives in the Boot scene (DontDestroyOnLoad) beside the managers
/// that persist with it. It builds the game's data from the data assets, the player profile,
/// loads the save (or starts a new profile) and runs the game states: each state is a scene;
/// when the scene is loaded the screen's controller gets its events subscribed and its Init
/// called before its Start, then EventOnEnterState is raised.
/// </summary>
public class GameManager : MonoBehaviour
{
	public enum State
	{
		BOOT,
		WORLD_MAP,
		COMBAT,
		STORE,
		PLAYER_STATS,
		CINEMATIC
	}

	public enum PauseReason
	{
		Unpaused,
		IAP,
		PlayHaven,
		AppRate,
		Alert
	}

	public const string SCENE_BOOT = "Boot";
	public const string SCENE_WORLD_MAP = "WorldMap";
	public const string SCENE_COMBAT = "Combat";
	public const string SCENE_STORE = "Store";
	public const string SCENE_PLAYER_STATS = "PlayerStats";
	public const string SCENE_COMIC = "Comic";

	private const string SAVE_FILE_NAME = "savegame";
	private const int SAVE_VERSION = 1;
	private const string SAVE_TAG_PLAYER_PROFILE = "PlayerProfile";
	private const string SAVE_TAG_WORLD_MAP = "WorldMap";
	private const string SAVE_TAG_QUESTS = "Quests";
	private const string SAVE_TAG_ACHIEVEMENTS = "Achievements";
	private const string SAVE_TAG_TUTORIAL = "Tutorial";
	/// <summary>
	/// (SaveDocument.Save, LoadFromBinary) both take this key; a file written with another key is
	/// read as damaged and a new profile starts
	/// </summary>
	private static readonly byte[] SaveKey = Encoding.ASCII.GetBytes("G1ad14t0rSaveKey");

	private const string PLAYER_NAME = "Player";
	private const string PLAYERPREFS_APP_RATED = "AppRated";

	#region Data assets (filled in the Boot scene)
	public PlayerDataBase _playerDataBase;
	public ItemDataList[] _itemDataLists;
	public OfferDataList[] _offerDataLists;
	public ItemDataList[] _subscriptionDataLists;
	public RatemeData _ratemeData;
	// the device's graphics quality by its model, and the music of the screens other than the fight
	public QualitySettingsConfig _qualitySettingsConfig;
	public BGMData _worldMapMusic;

	// template buttons the screens clone: children "ButtonVIP" (store) and "ButtonALVEVEL" (world map)
	public GameObject _GGNCollection;
	public GameObject _ALVEVELCollection;

	// a new profile's purse, and the values a loaded negative purse is replaced with
	public int _initialSoftCurrency;
	public int _initialHardCurrency;
	public int _softCurrencyValueToRestore;
	public int _hardCurrencyValueToRestore;

	// the store opens by itself after a boss, or every _storeOpeningFrequency battles
	public bool _enableAutoStoreBoss;
	public bool _enableAutoStoreFrequency;
	public int _storeOpeningFrequency = 5;

	// seconds to wait for the server time before the daily bonus is checked
	public float _serverTimeWaitSeconds = 10f;
	#endregion

	#region Events
	/// <summary>
	/// per change: BeforeEnter(target), then OnExit(old) except from BOOT, then OnEnter(target)
	/// once its scene is loaded and set up
	/// </summary>
	public Action<GameManager.State> EventBeforeEnterState;
	public Action<GameManager.State> EventOnExitState;
	public Action<GameManager.State> EventOnEnterState;
	#endregion

	private static GameManager _instance = null;

	private bool _dataBuilt = false;
	private ItemDatabase _itemDatabase;
	private StoreDatabase _storeDatabase;
	private StoreDatabase _subscriptionDatabase;
	private PlayerProfile _playerProfile;
	private TimedEventManager _timedEventManager;
	private TutorialManager _tutorialManager;

	private bool _profileReady = false;
	private bool _newProfile = false;
	private bool _startRequested = false;
	private bool _gameStarted = false;

	private State _currentState = State.BOOT;
	private State _nextState = State.BOOT;
	private bool _levelLoading = false;

	// the current screen
	private WorldMapController _worldMapController;
	private WorldMapUIController _worldMapUIController;
	private CombatController _combatController;
	private StoreController _storeController;
	private GameObject _statsControllerObject;
	private WelcomeBackController _welcomeBackController;
	private bool _welcomeScreenPending = false;

	private string _storeInitialCategory;
	private string _storeInitialItem;

	/// <summary>
	/// only held here; the fight's code reads and sets it
	/// </summary>
	private int _storeOpeningBattleCounter = 0;
	private PauseReason _pauseInvoker = PauseReason.Unpaused;
	private bool _lifeRestoredWithTutorialPotion = false;

	/// <summary>
	/// session values, not saved: they start again each launch
	/// </summary>
	private bool _launchAdsShown = false;
	private int _sessionVictories = 0;
	private int _tutorialDefeats = 0;
	private bool _welcomeBackDownloaded = false;
	private bool _rateMeRequestPending = false;
	private bool _reviewAppOpened = false;
	private float _reviewAppStartTime;

	#region Properties
	public static GameManager Instance
	{
		get
		{
			// Unity compares a destroyed object equal to null, so a manager destroyed with its
			// scene is looked up again rather than returned
			if (_instance == null || !_instance)
			{
				_instance = FindObjectOfType(typeof(GameManager)) as GameManager;
			}
			return _instance;
		}
	}

	public State CurrentState
	{
		get { return _currentState; }
	}

	public PlayerProfile PlayerProfile
	{
		get
		{
			BuildData();
			return _playerProfile;
		}
	}

	public ItemDatabase ItemDatabase
	{
		get
		{
			BuildData();
			return _itemDatabase;
		}
	}

	public StoreDatabase StoreDatabase
	{
		get
		{
			BuildData();
			return _storeDatabase;
		}
	}

	public StoreDatabase SubscriptionDatabase
	{
		get
		{
			BuildData();
			return _subscriptionDatabase;
		}
	}

	public PauseReason PauseInvoker
	{
		get { return _pauseInvoker; }
		set { _pauseInvoker = value; }
	}

	public bool LifeRestoredWithTutorialPotion
	{
		get { return _lifeRestoredWithTutorialPotion; }
		set { _lifeRestoredWithTutorialPotion = value; }
	}

	public int SoftCurrencyValueToRestore
	{
		get { return _softCurrencyValueToRestore; }
	}

	public int HardCurrencyValueToRestore
	{
		get { return _hardCurrencyValueToRestore; }
	}

	public bool EnableAutoStoreBoss
	{
		get { return _enableAutoStoreBoss; }
	}

	public bool EnableAutoStoreFrequency
	{
		get { return _enableAutoStoreFrequency; }
	}

	public int StoreOpeningFrequency
	{
		get { return _storeOpeningFrequency; }
	}

	public int StoreOpeningBattleCounter
	{
		get { return _storeOpeningBattleCounter; }
		set { _storeOpeningBattleCounter = value; }
	}

	private string SavePath
	{
		get { return Path.Combine(Application.persistentDataPath, SAVE_FILE_NAME); }
	}
	#endregion

	#region MonoBehaviour
	private void Awake()
	{
		// the same test is done twice on purpose: a destroyed manager doesn't count as the running
		// one
		if (_instance != null && _instance && _instance != this)
		{
			// a second Boot: the running game keeps its manager
			Destroy(gameObject);
			return;
		}
		_instance = this;
		DontDestroyOnLoad(gameObject);

		SetGfxQuality();
		BuildData();
	}

	private void Start()
	{
		StartCoroutine(StartUp());
	}

	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			BackKey();
		}
		if (Input.GetKeyDown(KeyCode.Menu))
		{
			MenuKey();
		}
	}

	private void OnApplicationPause(bool pause)
	{
		if (pause)
		{
			// written on every pause, as the program can be ended while in the background
			SaveImmediately();
			return;
		}

		// checked before the reason is reset below; swapping the two loses the return from the
		// review page
		if (_pauseInvoker == PauseReason.AppRate)
		{
			ReviewAppReturned();
		}
		if (_pauseInvoker != PauseReason.IAP)
		{
			// the game's own interruption (ad, alert, rate app) is over; a purchase ends in BuyHelper
			_pauseInvoker = PauseReason.Unpaused;
		}
		// before the game starts the welcome check is left to VerifyWelcomeBack
		if (_gameStarted && WelcomeBackManager.Instance != null)
		{
			WelcomeBackManager.Instance.VerifyPendingWelcomeScreen(false);
		}
	}

	private void OnApplicationQuit()
	{
		SaveImmediately();
	}

	private void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}
	#endregion

	#region Start up
	/// <summary>
	/// Builds the databases and the profile from the data assets. Runs in Awake; the
	/// properties call it too, so a manager Awake'd earlier still finds the data.
	/// </summary>
	private void BuildData()
	{
		// the flag is set only after _playerDataBase is checked: a call before the asset is set
		// logs, returns, and the next call tries again; the properties give null meanwhile
		if (_dataBuilt)
		{
			return;
		}
		if (_playerDataBase == null)
		{
			Debug.LogError("GameManager: _playerDataBase is not set");
			return;
		}
		// set before the build, so a property read during it returns the fields as they stand
		// instead of building again
		_dataBuilt = true;

		// missing lists become empty arrays; the offer lists go in as they are
		_itemDatabase = new ItemDatabase(_itemDataLists != null ? _itemDataLists : new ItemDataList[0], _offerDataLists);
		_storeDatabase = _itemDatabase.StoreDatabase;

		ItemDatabase subscriptions = new ItemDatabase(_subscriptionDataLists != null ? _subscriptionDataLists : new ItemDataList[0]);
		_subscriptionDatabase = subscriptions.StoreDatabase;

		_timedEventManager = GetComponent<TimedEventManager>();
		if (_timedEventManager == null)
		{
			_timedEventManager = gameObject.AddComponent<TimedEventManager>();
		}
		// the events saved by the last download apply until the new ones arrive
		_timedEventManager.UpdateEvents();

		ItemEquippable.StatToPower = _playerDataBase.GetPlayerStatsTable.StatToPower;

		_playerProfile = CreateProfile();
	}

	private PlayerProfile CreateProfile()
	{
		return new PlayerProfile(PLAYER_NAME,
			_playerDataBase.GetLevelTable,
			_playerDataBase.GetXpFixedNerf,
			_playerDataBase.GetScFixedNerf,
			_playerDataBase.GetNerfTable,
			_playerDataBase.GetDefaultItemsTable,
			_playerDataBase.GetPlayerStatsTable,
			_playerDataBase.GetFansBonusTable,
			_playerDataBase.GetPotionsTable,
			_playerDataBase.GetEquipamentPriority,
			_timedEventManager);
	}

	private IEnumerator StartUp()
	{
		// the managers beside this one set their Instance in Start
		yield return null;
		int framesWaited = 0;
		while (WorldMapManager.Instance == null || AchievementsManager.Instance == null || QuestsManager.Instance == null)
		{
			// logged once, at the 60th frame (==, not >=); the wait goes on after it
			if (++framesWaited == 60)
			{
				Debug.LogError("GameManager: waiting for WorldMapManager, AchievementsManager and QuestsManager beside the GameManager");
			}
			yield return null;
		}

		_tutorialManager = FindObjectOfType(typeof(TutorialManager)) as TutorialManager;
		if (_tutorialManager != null)
		{
			_tutorialManager.Init(_playerProfile.PlayerInventory);
		}

		if (BuyHelperFactory.Instance != null)
		{
			if (RemotePurchase.Instance == null)
			{
				Debug.LogError("GameManager: BuyHelperFactory needs a RemotePurchase beside the GameManager");
			}
			else
			{
				BuyHelperFactory.Instance.Init(_playerProfile, _storeDatabase);
			}
		}
		if (EtceteraManagerWrapper.Instance != null)
		{
			EtceteraManagerWrapper.Instance.Init(_ratemeData);
		}

		if (!LoadProfile())
		{
			NewProfile();
		}
		// counted once per start, on a loaded or a new profile alike
		_playerProfile.LaunchOneMore();
		// set before the save: SaveImmediately does nothing until now, so a pause during start-up
		// can't overwrite the file with the blank profile made in BuildData
		_profileReady = true;
		SaveImmediately();

		_timedEventManager.StartDownloadGameEvents();
		if (WelcomeBackManager.Instance != null)
		{
			WelcomeBackManager.Instance.EventWelcomeBackDownloadSuccess += OnWelcomeBackDownloaded;
			WelcomeBackManager.Instance.EventWelcomeBackDownloadFail += OnWelcomeBackDownloaded;
			WelcomeBackManager.Instance.EventShowWelcomeScreen += OnShowWelcomeScreen;
			WelcomeBackManager.Instance.StartDownloadGameWelcomeBack();
			StartCoroutine(VerifyWelcomeBack());
		}

		// the boot screen's check starts the game (AppManager calls StartGame); without one, start now
		if (AppManager.Instance == null)
		{
			_startRequested = true;
		}
		while (!_startRequested)
		{
			yield return null;
		}
		EnterFirstState();
	}

	/// <summary>Called by AppManager when the boot screen's version check is over.</summary>
	public void StartGame()
	{
		_startRequested = true;
		if (_profileReady && !_gameStarted)
		{
			EnterFirstState();
		}
	}

	private void EnterFirstState()
	{
		if (_gameStarted)
		{
			return;
		}
		_gameStarted = true;

		if (_tutorialManager != null && _tutorialManager.FirstPlay)
		{
			// a new player's map opens on the first fight (the flag tutorial leads there)
			WorldMapManager.Instance.SetInitialEvent();
		}
		else if (WorldMapManager.Instance.IsNextEventCinematic())
		{
			// the program quit before the comic that follows the last won battle was watched: it plays first
			if (FlurryManager.Instance != null)
			{
				// IsNextEventCinematic is taken to mean the current event is a comic; any other
				// event type makes this cast throw
				FlurryManager.Instance.Caller.ComicsPlayback(true, ((WorldMapComicStripEventData)WorldMapManager.Instance.CurrentEventData).Id);
			}
			ChangeState(State.CINEMATIC);
			return;
		}
		ChangeState(State.WORLD_MAP);
	}

	private void NewProfile()
	{
		_newProfile = true;
		_playerProfile.Reset();
		// the potions' states start as a save without them gives
		_playerProfile.PotionsState.Load(null, null);
		_playerProfile.AddSoftCurrency(_initialSoftCurrency);
		_playerProfile.AddHardCurrency(_initialHardCurrency);
		_playerProfile.transfer(true);
	}

	/// <summary>Loads the save file. False when there is none, or it is damaged (then a new profile is made).</summary>
	private bool LoadProfile()
	{
		// reads SavePath plus ".bin"; a null document with no such file is a first launch, with
		// one a damaged file
		SaveDocument document = SaveDocument.LoadFromBinary(SavePath + ".bin", SaveKey);
		if (document == null)
		{
			if (File.Exists(SavePath + ".bin"))
			{
				Debug.LogWarning("GameManager: the save file is damaged, a new profile starts");
			}
			return false;
		}

		SaveObject root = document.Root;
		SaveObject profileObject = root[SAVE_TAG_PLAYER_PROFILE] as SaveObject;
		if (profileObject == null)
		{
			Debug.LogWarning("GameManager: the save holds no profile, a new profile starts");
			return false;
		}

		// the managers already hold this profile: it is loaded only once a probe read the data through
		try
		{
			// CreateProfile builds a second profile on the same tables and TimedEventManager; only
			// the read is wanted, the copy is dropped
			CreateProfile().Load(profileObject, document);
		}
		catch (Exception ex)
		{
			Debug.LogError("GameManager: the saved profile can't be read (" + ex.Message + "), a new profile starts");
			return false;
		}
		_playerProfile.Load(profileObject, document);

		// the parts share one try: a throw in one skips those after it (a bad quests part leaves
		// achievements and tutorial unloaded), and the profile still counts as loaded
		try
		{
			SaveObject saveObject = root[SAVE_TAG_WORLD_MAP] as SaveObject;
			if (saveObject != null)
			{
				WorldMapManager.Instance.Load(saveObject, document);
			}
			saveObject = root[SAVE_TAG_QUESTS] as SaveObject;
			if (saveObject != null)
			{
				QuestsManager.Instance.Load(saveObject, document);
			}
			saveObject = root[SAVE_TAG_ACHIEVEMENTS] as SaveObject;
			if (saveObject != null)
			{
				AchievementsManager.Instance.Load(saveObject, document);
			}
			saveObject = root[SAVE_TAG_TUTORIAL] as SaveObject;
			if (saveObject != null && _tutorialManager != null)
			{
				_tutorialManager.Load(saveObject, document);
			}
		}
		catch (Exception ex)
		{
			Debug.LogError("GameManager: part of the save can't be read: " + ex.Message);
		}

		// true for a new profile, false for a loaded one
		_playerProfile.transfer(false);
		return true;
	}

	/// <summary>Writes the profile, the map, the quests, the achievements and the tutorial flags in one save file.</summary>
	public void SaveImmediately()
	{
		// before the profile is loaded or made, a save would write the blank profile over the file
		if (!_profileReady)
		{
			return;
		}

		SaveDocument document = new SaveDocument(SAVE_VERSION);
		SaveObject root = document.Root;

		SaveObject saveObject = new SaveObject();
		_playerProfile.Save(saveObject, document);
		root[SAVE_TAG_PLAYER_PROFILE] = saveObject;

		if (WorldMapManager.Instance != null)
		{
			saveObject = new SaveObject();
			WorldMapManager.Instance.Save(saveObject, document);
			root[SAVE_TAG_WORLD_MAP] = saveObject;
		}
		if (QuestsManager.Instance != null)
		{
			saveObject = new SaveObject();
			QuestsManager.Instance.Save(saveObject, document);
			root[SAVE_TAG_QUESTS] = saveObject;
		}
		if (AchievementsManager.Instance != null)
		{
			saveObject = new SaveObject();
			AchievementsManager.Instance.Save(saveObject, document);
			root[SAVE_TAG_ACHIEVEMENTS] = saveObject;
		}
		if (_tutorialManager != null)
		{
			saveObject = new SaveObject();
			_tutorialManager.Save(saveObject, document);
			root[SAVE_TAG_TUTORIAL] = saveObject;
		}

		if (!document.Save(SavePath, SaveKey))
		{
			Debug.LogError("GameManager: the game could not be saved to " + SavePath);
		}
	}

	private void OnWelcomeBackDownloaded()
	{
		_welcomeBackDownloaded = true;
	}

	// the daily bonus needs the welcome-back file and the server time
	private IEnumerator VerifyWelcomeBack()
	{
		float waited = 0f;
		// the welcome-back download must end (success or fail) before this goes on; there is no
		// time limit on it. The server time is waited for only while TimeWrapper exists, and the
		// seconds count from the start: a download ending at 12 s with no server time yet breaks
		// on the next frame (12 > 10)
		while (!_welcomeBackDownloaded || (TimeWrapper.Instance != null && !TimeWrapper.Instance.IsServerTimeLoaded))
		{
			if (_welcomeBackDownloaded && waited > _serverTimeWaitSeconds)
			{
				break;
			}
			waited += Time.deltaTime;
			yield return null;
		}
		// EventShowWelcomeScreen stays subscribed: the screen can be asked for again later, on
		// resume
		WelcomeBackManager.Instance.EventWelcomeBackDownloadSuccess -= OnWelcomeBackDownloaded;
		WelcomeBackManager.Instance.EventWelcomeBackDownloadFail -= OnWelcomeBackDownloaded;
		WelcomeBackManager.Instance.VerifyPendingWelcomeScreen(_newProfile);
		// the welcome check can change a new profile, so it is written again
		if (_newProfile)
		{
			SaveImmediately();
		}
	}

	// the welcome-back screen is on the world map: shown now, or when the map is next set up
	private void OnShowWelcomeScreen()
	{
		// set first and cleared only when shown; SetUpWorldMap calls this again once the map's
		// controller is found
		_welcomeScreenPending = true;
		if (_currentState == State.WORLD_MAP && _welcomeBackController != null)
		{
			_welcomeScreenPending = false;
			_welcomeBackController.Show();
		}
	}

	/// <summary>The map's coin, gem, level and XP labels again, after a reward paid while the map shows (the daily bonus, a quest's).</summary>
	public void UpdateWorldMapCurrencies()
	{
		if (_worldMapUIController != null)
		{
			_worldMapUIController.UpdateCurrencies();
			_worldMapUIController.UpdateXp();
		}
	}
	#endregion

	#region States
	/// <summary>
	/// BOOT and any value not listed load the Boot scene
	/// </summary>
	public static string SceneName(State state)
	{
		switch (state)
		{
		case State.WORLD_MAP:
			return SCENE_WORLD_MAP;
		case State.COMBAT:
			return SCENE_COMBAT;
		case State.STORE:
			return SCENE_STORE;
		case State.PLAYER_STATS:
			return SCENE_PLAYER_STATS;
		case State.CINEMATIC:
			return SCENE_COMIC;
		default:
			return SCENE_BOOT;
		}
	}

	/// <summary>
	/// Leaves the current state and loads the new state's scene; the screen is set up when the scene is loaded.
	/// </summary>
	public void ChangeState(State state)
	{
		// one scene load at a time: a change asked for while loading is dropped, not queued
		if (_levelLoading)
		{
			Debug.LogWarning("GameManager: already entering " + _nextState + ", " + state + " ignored");
			return;
		}

		// BeforeEnter gets the target state, while _currentState is still the old one
		if (EventBeforeEnterState != null)
		{
			EventBeforeEnterState(state);
		}

		State previousState = _currentState;
		// the first change from BOOT raises no exit
		if (previousState != State.BOOT && EventOnExitState != null)
		{
			EventOnExitState(previousState);
		}
		// the controllers are dropped before the load: keys pressed while loading find no screen,
		// and CurrentState stays the old state until the scene is loaded
		ClearScreen(previousState);

		_nextState = state;
		_levelLoading = true;
		Application.LoadLevel(SceneName(state));
	}

	/// <summary>Loads the current state's scene again (a fresh screen).</summary>
	public void ReloadState()
	{
		// the same scene loads again; exit and enter are both raised with this state
		ChangeState(_currentState);
	}

	private void OnLevelWasLoaded(int level)
	{
		// scenes not loaded through ChangeState (the Boot scene at launch) are ignored
		if (!_levelLoading)
		{
			return;
		}
		_levelLoading = false;
		// set before SetUpScreen, so OnShowWelcomeScreen sees WORLD_MAP when the map replays a
		// pending screen
		_currentState = _nextState;

		// OnLevelWasLoaded runs before the new scene's Start calls, which is what lets SetUpScreen
		// call Init before Start; the enter event comes after the set-up and the music
		SetUpScreen(_currentState);
		PlayMusic(_currentState);

		if (EventOnEnterState != null)
		{
			EventOnEnterState(_currentState);
		}
	}

	private void ClearScreen(State state)
	{
		if (state == State.COMBAT && _combatController != null)
		{
			try
			{
				_combatController.ClearMemory();
			}
			catch (Exception ex)
			{
				// the scene goes anyway; a fight left before its Start has less to clear
				Debug.LogWarning("GameManager: CombatController.ClearMemory: " + ex.Message);
			}
		}
		// dropped even when ClearMemory threw
		_worldMapController = null;
		_worldMapUIController = null;
		_combatController = null;
		_storeController = null;
		_statsControllerObject = null;
		_welcomeBackController = null;
	}

	// finds the screen's controller, subscribes its events and calls its Init (before its Start)
	private void SetUpScreen(State state)
	{
		switch (state)
		{
		case State.WORLD_MAP:
			SetUpWorldMap();
			break;
		case State.COMBAT:
			SetUpCombat();
			break;
		case State.STORE:
			SetUpStore();
			break;
		case State.PLAYER_STATS:
			// the stats screen reads GameManager.Instance.PlayerProfile; it leaves with ChangeState
			_statsControllerObject = GameObject.Find("StatsController");
			break;
		}
	}

	private void SetUpWorldMap()
	{
		WorldMapManager worldMapManager = WorldMapManager.Instance;

		_worldMapController = FindController<WorldMapController>("WorldMapController");
		if (_worldMapController != null)
		{
			// each load brings new controllers, so these subscriptions are never doubled
			_worldMapController.EventGotoCombat += GoToCombat;
			_worldMapController.EventGotoCinematic += GoToCinematic;
			_worldMapController.Init(worldMapManager.EventsList, _playerProfile);
		}

		_worldMapUIController = FindController<WorldMapUIController>("WorldMapUIController");
		if (_worldMapUIController != null)
		{
			_worldMapUIController.EventGoToStore += GoToStore;
			_worldMapUIController.EventGoToItemInStore += GoToItemInStore;
			_worldMapUIController.EventGoToCategoryInStore += GoToCategoryInStore;
			_worldMapUIController.EventGoToPlayerStats += GoToPlayerStats;
			_worldMapUIController.EventGoToAchievements += GameCenterControl.Instance.ShowAchievements;
			_worldMapUIController.EventGoToFriends += GameCenterControl.Instance.ShowFriends;
			if (_worldMapController != null)
			{
				_worldMapUIController.EventOnGoToWaypoint += _worldMapController.FocusOnWaypoint;
			}
			if (_worldMapUIController.OptionsController != null)
			{
				_worldMapUIController.OptionsController.EventGoToCategoryInStore += GoToCategoryInStore;
			}

			// zero counts when the map has no WorldMapController
			int enabledBattles = 0;
			int totalBattles = 0;
			int oneStar = 0;
			int twoStars = 0;
			int threeStars = 0;
			if (_worldMapController != null)
			{
				enabledBattles = _worldMapController.TotalEnabledBattles;
				totalBattles = _worldMapController.TotalBattles;
				oneStar = _worldMapController.TotalOneStarBattles;
				twoStars = _worldMapController.TotalTwoStarsBattles;
				threeStars = _worldMapController.TotalThreeStarsBattles;
			}
			_worldMapUIController.Init(_playerProfile, worldMapManager.GetActMasteryLevelList(), worldMapManager.GetLastWorldMapActOpen(),
				enabledBattles, totalBattles, oneStar, twoStars, threeStars);
		}

		_welcomeBackController = FindController<WelcomeBackController>("WelcomeBackController");
		if (_welcomeBackController != null)
		{
			_welcomeBackController.EventGoToItemInStore += GoToItemInStore;
			_welcomeBackController.EventGoToStoreCategory += GoToCategoryInStore;
			if (_worldMapUIController != null)
			{
				_worldMapUIController.EventGoToDailyBonus += _welcomeBackController.Show;
			}
			if (_welcomeScreenPending)
			{
				OnShowWelcomeScreen();
			}
		}
		// one timed message at most each time the map is set up
		ShowTimedMessages();

		// launch ads only on the first map visit; the rate-me request waits for a map visit
		// without them. With no ad wrapper _launchAdsShown stays false and the request can show on
		// any visit
		if (!_launchAdsShown && PlayHavenManagerWrapper.Instance != null)
		{
			_launchAdsShown = true;
			PlayHavenManagerWrapper.Instance.ShowOnLaunch(false);
		}
		else if (_rateMeRequestPending && EtceteraManagerWrapper.Instance != null)
		{
			_rateMeRequestPending = false;
			EtceteraManagerWrapper.Instance.ShowReviewRequest();
		}
	}

	private void SetUpCombat()
	{
		_combatController = FindController<CombatController>("CombatController");
		if (_combatController == null)
		{
			return;
		}

		// subscribed before the controller's Start, which copies them into its windows
		_combatController.EventOnGoToWorldMap += GoToWorldMap;
		_combatController.EventOnGoToCinematic += GoToCinematic;
		_combatController.EventOnGoToStore += GoToStore;
		_combatController.EventOnGoToStatsMenu += GoToPlayerStats;
		_combatController.EventOnCombatEnd += OnCombatEnd;

		WorldMapActData.CombatData combatData = WorldMapManager.Instance.GetCombatData();
		if (FlurryManager.Instance != null)
		{
			FlurryManager.Instance.Caller.SetBattleNumber(WorldMapManager.Instance.GetBattleEventId());
		}

		bool firstPlay = false;
		bool secondTutorialFirstTime = false;
		// without a tutorial manager the fight runs as a finished tutorial: firstPlay false, store
		// tutorial done
		bool finishedStoreTutorial = true;
		if (_tutorialManager != null)
		{
			firstPlay = _tutorialManager.FirstPlay;
			secondTutorialFirstTime = _tutorialManager.SecondTutorialFirstTime;
			finishedStoreTutorial = _tutorialManager.FinishedStoreTutorial;
		}
		_combatController.Init(_playerProfile, combatData, firstPlay, secondTutorialFirstTime, finishedStoreTutorial, false);
	}

	private void SetUpStore()
	{
		_storeController = FindController<StoreController>("StoreController");
		if (_storeController == null)
		{
			return;
		}

		_storeController.EventGoToWorldMap += GoToWorldMap;
		_storeController.EventPlayerStats += GoToPlayerStats;

		// a category beats an item; both are cleared so a later plain GoToStore opens the store on
		// its default
		if (!string.IsNullOrEmpty(_storeInitialCategory))
		{
			_storeController.SetInitialCategory(_storeInitialCategory);
		}
		else if (!string.IsNullOrEmpty(_storeInitialItem))
		{
			_storeController.SetInitialItem(_storeInitialItem);
		}
		_storeInitialCategory = null;
		_storeInitialItem = null;

		_storeController.Init(_playerProfile, _storeDatabase, WorldMapManager.Instance.GetNextEnemyScore());
		_storeController.PlayerStatsChanged();

		if (PlayHavenManagerWrapper.Instance != null)
		{
			PlayHavenManagerWrapper.Instance.ShowOnStore(false);
		}
	}

	// the quality listed for this device's model, else the config's fallback
	private void SetGfxQuality()
	{
		if (_qualitySettingsConfig == null)
		{
			return;
		}
		GfxQualitySettings.GfxQuality quality = _qualitySettingsConfig.Fallback;
		// every matching entry overwrites the one before, so a model listed twice gets its last
		// entry's quality
		foreach (QualitySettingsConfig.QualityCfg config in _qualitySettingsConfig.QualityConfig ?? new QualitySettingsConfig.QualityCfg[0])
		{
			if (config.Ids != null && Array.IndexOf(config.Ids, SystemInfo.deviceModel) >= 0)
			{
				quality = config.Quality;
			}
		}
		GfxQualitySettings.Quality = quality;
	}

	// the fight plays its arena's soundtrack (else its enemy's), the other screens the world map's music
	private void PlayMusic(State state)
	{
		BGMData music = _worldMapMusic;
		if (state == State.COMBAT)
		{
			ArenaData arena = WorldMapManager.Instance.GetArenaData();
			WorldMapActData.CombatData combatData = WorldMapManager.Instance.GetCombatData();
			// arena soundtrack first, else the enemy's; none leaves null, passed on to PlayMusic
			// as null music
			music = (arena != null && arena.SoundTrack != null) ? arena.SoundTrack : (combatData != null && combatData.EnemyData != null ? combatData.EnemyData.SoundTrack : null);
		}
		SoundManager.Instance.PlayMusic(music != null ? music.BackgroundMusic : null);
	}

	private static T FindController<T>(string objectName) where T : Component
	{
		GameObject controllerObject = GameObject.Find(objectName);
		// looked up by name first, then any object of the type; null (after the log) makes the
		// caller skip the set-up
		T controller = (controllerObject != null) ? controllerObject.GetComponent<T>() : null;
		if (controller == null)
		{
			controller = FindObjectOfType(typeof(T)) as T;
		}
		if (controller == null)
		{
			Debug.LogError("GameManager: the scene has no " + typeof(T).Name);
		}
		return controller;
	}

	private bool IsTutorialCombat(WorldMapActData.CombatData combatData)
	{
		if (_tutorialManager == null || !_tutorialManager._enableTutorial || _tutorialManager.TutorialData == null
			|| _tutorialManager.TutorialData.Combat == null || combatData == null || combatData.EnemyData == null)
		{
			return false;
		}
		foreach (TutorialData.CombatTutorialData tutorialCombat in _tutorialManager.TutorialData.Combat)
		{
			// tutorial fights are matched by enemy Id only
			if (tutorialCombat != null && tutorialCombat.EnemyID == combatData.EnemyData.Id)
			{
				return true;
			}
		}
		return false;
	}
	#endregion

	#region Screen events
	private void GoToWorldMap()
	{
		ChangeState(State.WORLD_MAP);
	}

	private void GoToCombat()
	{
		ChangeState(State.COMBAT);
	}

	private void GoToStore()
	{
		ChangeState(State.STORE);
	}

	private void GoToItemInStore(string itemId)
	{
		_storeInitialItem = itemId;
		_storeInitialCategory = null;
		ChangeState(State.STORE);
	}

	private void GoToCategoryInStore(string category)
	{
		_storeInitialCategory = category;
		_storeInitialItem = null;
		ChangeState(State.STORE);
	}

	private void GoToPlayerStats()
	{
		ChangeState(State.PLAYER_STATS);
	}

	// the comic of WorldMapManager.Instance.CurrentEventData (a WorldMapComicStripEventData)
	private void GoToCinematic()
	{
		ChangeState(State.CINEMATIC);
	}

	/// <summary>The comic has been read (or skipped): it is marked watched and the map comes back.</summary>
	public void OnCinematicFinished()
	{
		if (WorldMapManager.Instance != null)
		{
			WorldMapManager.Instance.OnCinematicsWatched();
		}
		SaveImmediately();
		ChangeState(State.WORLD_MAP);
	}

	private void OnCombatEnd(WorldMapActData.CombatData.EventMasteryLevel mastery, bool victory)
	{
		// before PlayerVictory, so the first-win placements read the battle's state from before
		// this fight (Completed means won before)
		ShowCombatEndAds(victory);
		if (victory)
		{
			WorldMapManager.Instance.PlayerVictory(mastery);
			// the rate-me count moves on wins only
			CheckRateMe();
		}
		else
		{
			WorldMapManager.Instance.PlayerLost();
		}

		if (_tutorialManager != null)
		{
			_tutorialManager.CombatEnd(victory, mastery);
		}
		// written after the tutorial has taken the fight's result
		SaveImmediately();
	}
	#endregion

	#region Keys
	/// <summary>The device's back key: closes the open popup, else goes to the current screen.</summary>
	public void BackKey()
	{
		if (PopupManager.Instance != null && PopupManager.Instance.TryCloseCurrent())
		{
			return;
		}

		switch (_currentState)
		{
		case State.COMBAT:
			// the options opened from the pause take the key before the fight does
			if (_combatController != null && _combatController.PauseOverlay._optionsObject != null
				&& _combatController.PauseOverlay._optionsObject.active)
			{
				// the options opened from the pause close first, back to the pause
				_combatController.PauseOverlay._optionsObject.GetComponent<OptionsController>().BackKey();
			}
			else if (_combatController != null)
			{
				_combatController.BackKey();
			}
			break;
		case State.STORE:
			if (_storeController != null)
			{
				_storeController.BackKey();
			}
			break;
		case State.WORLD_MAP:
			if (_worldMapUIController != null && _worldMapUIController.OptionsController != null
				&& _worldMapUIController.OptionsController.gameObject.active)
			{
				_worldMapUIController.OptionsController.BackKey();
			}
			else if (_welcomeBackController != null && _welcomeBackController.IsShown)
			{
				_welcomeBackController.OnCloseTap();
			}
			else
			{
				ShowQuitPopup();
			}
			break;
		case State.PLAYER_STATS:
			if (_statsControllerObject != null)
			{
				// no error if the stats object has no BackKey
				_statsControllerObject.SendMessage("BackKey", SendMessageOptions.DontRequireReceiver);
			}
			break;
		case State.CINEMATIC:
			// the back key on a comic skips it: watched, saved, back to the map
			OnCinematicFinished();
			break;
		}
	}

	/// <summary>The device's menu key: pauses the fight, opens the options on the map.</summary>
	public void MenuKey()
	{
		switch (_currentState)
		{
		case State.COMBAT:
			if (_combatController != null)
			{
				_combatController.MenuKey();
			}
			break;
		case State.WORLD_MAP:
			if (_worldMapUIController != null && _worldMapUIController.OptionsController != null
				&& !_worldMapUIController.OptionsController.gameObject.active)
			{
				_worldMapUIController.OnShowOptionsDown();
			}
			break;
		}
	}

	private void ShowQuitPopup()
	{
		if (PopupManager.Instance != null)
		{
			// "QuitConfirmed" is looked up by name on this object; renaming the method breaks the
			// popup's yes
			PopupManager.Instance.ShowTwoButtonPopup("Quit", "QuitConfirm", PopupManager.PopupType.Small, "buttonYes", "QuitConfirmed", this, "buttonNo");
		}
	}

	/// <summary>The quit popup's yes (invoked by name).</summary>
	public void QuitConfirmed()
	{
		if (WindowManager.Instance != null)
		{
			WindowManager.Instance.CloseAllWindows();
		}
		// saved here as well as in OnApplicationQuit
		SaveImmediately();
		Application.Quit();
	}
	#endregion

	#region Combat life
	/// <summary>Sets the player's life at the start of a fight as the player's life-loss profile says.</summary>
	public void SetUpLifeAsProfileSelected()
	{
		PlayerConfig.PlayerStats stats = _playerProfile.PlayerConfig.Stats;
		PlayerLifeLossBehaviourConfig lifeLoss = _playerProfile.LifeLossProfile;

		// the potion tutorial starts full and gives the life back itself; other profiles keep the life
		// the last fight's end kept (restored by the profile after a death)
		if (_lifeRestoredWithTutorialPotion || lifeLoss == null
			|| lifeLoss.SelectedProfile == PlayerLifeLossBehaviourConfig.HealthLossProfile.StartAlwaysWith100Percent)
		{
			stats.StartingHp = stats.TotalHp;
		}

		// a value outside 1..TotalHp is taken as full: TotalHp 200 with StartingHp 0.5 or 250
		// starts at 200
		if (stats.StartingHp < 1f || stats.StartingHp > stats.TotalHp)
		{
			stats.StartingHp = stats.TotalHp;
		}
		stats.CurrentHp = stats.StartingHp;
	}
	#endregion

	#region Purchases and services
	/// <summary>A purchase the store confirmed outside a buy in progress (pending or restored): the item is granted.</summary>
	public void HandleAsyncIAP(string productId)
	{
		// empty or null ids are ignored
		if (string.IsNullOrEmpty(productId))
		{
			return;
		}

		// the store's products are searched before the subscriptions
		StoreData storeData = FindIapStoreData(_storeDatabase, productId);
		if (storeData == null)
		{
			storeData = FindIapStoreData(_subscriptionDatabase, productId);
		}
		if (storeData == null)
		{
			Debug.LogWarning("GameManager: purchase of an unknown product " + productId);
			return;
		}

		// the Recover screen's helper grants the item outside any store screen
		BuyHelper buyHelper = (BuyHelperFactory.Instance != null) ? BuyHelperFactory.Instance.Create(BuyHelper.ScreenID.Recover) : null;
		if (buyHelper == null)
		{
			Debug.LogError("GameManager: purchase of " + productId + " arrived before the profile");
			return;
		}
		buyHelper.BuySuccessed(storeData);
	}

	private static StoreData FindIapStoreData(StoreDatabase database, string productId)
	{
		if (database == null)
		{
			return null;
		}
		// matched lowercased and trimmed, on the Android id or the common id; costs failing
		// IsValid are skipped; the first match wins
		string id = productId.ToLower().Trim();
		foreach (StoreData storeData in database)
		{
			IAPCost iapCost = storeData.IapCost;
			if (iapCost == null || !iapCost.IsValid())
			{
				continue;
			}
			if ((!string.IsNullOrEmpty(iapCost.IapIdAndroid) && iapCost.IapIdAndroid.ToLower().Trim() == id)
				|| (!string.IsNullOrEmpty(iapCost.IapId) && iapCost.IapId.ToLower().Trim() == id))
			{
				return storeData;
			}
		}
		return null;
	}

	/// <summary>Shows the hard-currency wallet's notifications of a kind ("BANK"), where the device has the wallet.</summary>
	public void ShowGWalletNotification(string type)
	{
		if (!GWallet.IsDeviceSupported())
		{
			return;
		}
		Debug.Log("GameManager: gWallet notifications " + type);
	}

	// the server's open messages, each once and one a visit (popups of one title show one at a time), in the game's popup, once the
	// player is through the map's tutorials (flag and store)
	private void ShowTimedMessages()
	{
		if (PopupManager.Instance == null || (_tutorialManager != null
			&& (!_tutorialManager.FinishedFlagTutorial || !_tutorialManager.FinishedStoreTutorial)))
		{
			return;
		}
		foreach (TimedMessage message in _timedEventManager.GetValidMessages())
		{
			if (!_timedEventManager.MessageWasDisplayed(message.Id))
			{
				// marked before the popup, so it is not shown again on the next visit
				_timedEventManager.MarkMessageAsDisplayed(message.Id);
				PopupManager.Instance.ShowSimplePopup(LocaleManager.GetString("popupMessageTitle"), message.Message, PopupManager.PopupType.Small);
				return;
			}
		}
	}

	// the ad placements of the fight just played: tutorial defeats, wins this session, and on a battle's first win its own ones
	private void ShowCombatEndAds(bool victory)
	{
		PlayHavenManagerWrapper ads = PlayHavenManagerWrapper.Instance;
		if (ads == null)
		{
			return;
		}
		if (!victory)
		{
			// counted only in tutorial fights (&& short-circuits), and == shows it once: with
			// DefeatsInTutorialToShow 3, at the third such defeat only
			if (IsTutorialCombat(WorldMapManager.Instance.GetCombatData()) && ++_tutorialDefeats == ads.DefeatsInTutorialToShow)
			{
				ads.ShowOnTutorialDefeats(false);
			}
			return;
		}

		_sessionVictories++;
		// else-if on exact counts: each placement at most once a session, and of two equal
		// thresholds only the first shows
		if (_sessionVictories == ads.VictoriesPerSession5)
		{
			ads.ShowOnBattles5(false);
		}
		else if (_sessionVictories == ads.VictoriesPerSession10)
		{
			ads.ShowOnBattles10(false);
		}
		else if (_sessionVictories == ads.VictoriesPerSession20)
		{
			ads.ShowOnBattles20(false);
		}
		else if (_sessionVictories == ads.VictoriesPerSession30)
		{
			ads.ShowOnBattles30(false);
		}

		WorldMapBattleEventData battle = WorldMapManager.Instance.CurrentEventData as WorldMapBattleEventData;
		WorldMapEvent mapEvent;
		// the first-win placements need a battle event that is in EventsList and not yet Completed
		if (battle == null || !WorldMapManager.Instance.EventsList.TryGetValue(battle.Id, out mapEvent)
			|| mapEvent.State == WorldMapEventData.WorldMapEventState.Completed)
		{
			return;
		}
		int number = battle.GeneralNumber;
		PlayerConfig.PlayerStats stats = _playerProfile.PlayerConfig.Stats;
		ads.ShowBattleCompleted(number, false);
		ads.ShowPlayerHealthAfterBattle(number, stats.CurrentHp / stats.TotalHp, false);
		// true also for an empty slot array
		if (Array.TrueForAll(_playerProfile.PlayerPerks.PerkSlot, slot => slot == PerkSlotType.none || slot == PerkSlotType.locked))
		{
			ads.ShowOnNotUsedPerks(number, false);
		}
		if (_combatController != null && _combatController.GetNumberOfPerfectBreak == 0)
		{
			ads.ShowOnNoPerfectBreak(number, false);
		}
		if (!ads.HadBoughtEquipment())
		{
			ads.ShowOnNoEquipmentBought(number, false);
		}
	}

	// after a win over the rate-me enemy, or after the retrigger count of wins, the review request shows on the map
	private void CheckRateMe()
	{
		// once rated, never asked again
		if (_ratemeData == null || PlayerPrefs.GetInt(PLAYERPREFS_APP_RATED, 0) == 1)
		{
			return;
		}

		// while the count runs the enemy check is skipped: after a "no" with ReTriggerBattleNumber
		// 3, the third win sets the request
		if (_ratemeData.RetriggerBattles > 0)
		{
			_ratemeData.RetriggerBattles--;
			if (_ratemeData.RetriggerBattles == 0)
			{
				_rateMeRequestPending = true;
			}
			return;
		}

		WorldMapActData.CombatData combatData = WorldMapManager.Instance.GetCombatData();
		if (combatData != null && _ratemeData.EnemyToTrigger != null && combatData.EnemyData == _ratemeData.EnemyToTrigger)
		{
			_rateMeRequestPending = true;
		}
	}

	/// <summary>The review request is on screen (EtceteraManagerWrapper.ShowReviewRequest).</summary>
	public void RegisterReviewAppStarted()
	{
		// cleared so a resume from the alert alone isn't taken as a return from the review page
		_reviewAppOpened = false;
		_reviewAppStartTime = Time.realtimeSinceStartup;
	}

	/// <summary>
	/// The review alert's answer (native callback by name): "1" (or the yes label) opens the store's
	/// review page; any other answer asks again after the retrigger count of wins.
	/// </summary>
	public void OnRateMeAlert(string answer)
	{
		// the callback comes by name; renaming this method breaks it. Yes is "1" or the localized
		// "Yes" label
		bool yes = answer == "1" || (!string.IsNullOrEmpty(answer) && answer == LocaleManager.GetString("Yes"));
		if (yes && _ratemeData != null && !string.IsNullOrEmpty(_ratemeData.AndroidURL))
		{
			// the pause reason sends the resume to ReviewAppReturned
			_pauseInvoker = PauseReason.AppRate;
			_reviewAppOpened = true;
			_reviewAppStartTime = Time.realtimeSinceStartup;
			Application.OpenURL(_ratemeData.AndroidURL);
			return;
		}

		_pauseInvoker = PauseReason.Unpaused;
		if (yes)
		{
			// a yes with no review address counts as rated at once
			SetAppRated(true);
			return;
		}
		if (_ratemeData != null)
		{
			_ratemeData.RetriggerBattles = _ratemeData.ReTriggerBattleNumber;
		}
		if (FlurryManager.Instance != null)
		{
			FlurryManager.Instance.Caller.AppRated(false);
		}
	}

	// back from the review page: rated if the player stayed there long enough
	private void ReviewAppReturned()
	{
		if (!_reviewAppOpened)
		{
			return;
		}
		_reviewAppOpened = false;

		// real time, not scaled: with TimeOnRaterToConsiderRated 5, 8 s away is rated and 3 s asks
		// again after the retrigger count
		float secondsAway = Time.realtimeSinceStartup - _reviewAppStartTime;
		if (_ratemeData == null || secondsAway >= _ratemeData.TimeOnRaterToConsiderRated)
		{
			SetAppRated(true);
		}
		else
		{
			_ratemeData.RetriggerBattles = _ratemeData.ReTriggerBattleNumber;
			if (FlurryManager.Instance != null)
			{
				FlurryManager.Instance.Caller.AppRated(false);
			}
		}
	}

	private void SetAppRated(bool rated)
	{
		PlayerPrefs.SetInt(PLAYERPREFS_APP_RATED, rated ? 1 : 0);
		PlayerPrefs.Save();
		if (FlurryManager.Instance != null)
		{
			FlurryManager.Instance.Caller.AppRated(rated);
		}
	}
	#endregion
}
