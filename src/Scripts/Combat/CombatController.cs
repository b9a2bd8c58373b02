/*
 * Runs one combat scene. Init takes the profile and combat data and spawns the player and enemy
 * under the combat anchor, then Start finds the scene's controllers and connects player, enemy,
 * GUI, feedback, crowd, quest, achievement and result-window events. Play moves through an intro
 * cinematic, a prepare screen, the fight and stage cinematics, and ends either in victory (reward
 * totals, cards, result window) or in loss (second-chance window, then revive or defeat). Flags
 * such as _combatStarted, _combatEnded, _cinematicsStarted and _pause decide what pause, back and
 * skip may do, and Update carries out delayed pause, resume and restart.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Scene-level MonoBehaviour. Start reads InputController, GuiController and PerkController from
/// this same GameObject with GetComponent. It also looks up an object tagged UICamera and objects
/// named ResultWindows and GeneralEffectsController, and BackKey looks up one named CombatPrepare.
/// </summary>
public class CombatController : MonoBehaviour {

    /// <summary>
    /// Assigned in the inspector. Start attaches handlers to its fight, back, potion, buy and
    /// life-bar events, so it must be set before Start runs.
    /// </summary>
    public CombatPrepareController _combatPrepareController;

    /// <summary>
    /// Inspector-assigned overlay. Start routes its restart, surrender, combat-end, potion-bought
    /// and unpause events back into this class.
    /// </summary>
    public PauseOverlay _pauseOverlay;

    /// <summary>
    /// Cloned by each Init call. Start reads PlayerController from the clone, so the prefab must
    /// carry that component.
    /// </summary>
    public GameObject _playerPrefab;
	/// <summary>
	/// Taken from the profile in Init. Its Stats are read and written directly for HP, stamina and
	/// the reward bonus factors.
	/// </summary>
	private PlayerConfig _playerConfig;
	private PlayerProfile _playerProfile;
	GameObject _player;
	private PlayerController _playerController;

	/// <summary>
	/// Cloned by each Init call. Start reads EnemyController from the clone, so the prefab must
	/// carry that component.
	/// </summary>
	public GameObject _enemyPrefab;
	private EnemyData _enemyData;
	GameObject _enemy;
	private EnemyController _enemyController;

	private PerkController _perkController;
	private TextFeedbackCombatController _textFbController;
	private PopupFeedbackCombatController _popupFbController;
	private GuiController _guiController;
	private GeneralEffectsController _effectsController;
	private CameraController _cameraController;
	private CombatCameraController _combatCameraController;
	private InputController _inputController;
    public CrowdController _crowdController;
    public CinematicPlayer _cinematicPlayer;

    /// <summary>
    /// Shared anchor. Init copies the combat data's position and rotation onto it and parents both
    /// characters to it. Start makes it the camera controller's GlobalOffset and passes it to both
    /// character controllers.
    /// </summary>
    public Transform _combatPosition;

    public GameObject _directionalLight;

	/// <summary>
	/// The reward configured for this combat. GetRewards scales its XP and SoftCurrency values by
	/// performance and equipment factors.
	/// </summary>
	private Reward _combatReward;
	/// <summary>
	/// Added as a component in Start, so it is null before then. The combat camera and both
	/// characters share it, and every pause path pauses it.
	/// </summary>
	private CombatTime _combatTime;
	/// <summary>
	/// Fade on the UICamera object. Update waits for it to report Idle before running a pending
	/// restart.
	/// </summary>
	private HudFade _hudFade;
    /// <summary>
    /// Destination view of the current cinematic or victory move. SkipCinematics jumps straight to
    /// it, and CinematicsMoveCamera reads it only after its hold delay.
    /// </summary>
    private CameraTransform _finalCamera;
    /// <summary>
    /// Fight camera snapshot, taken when a cinematic starts and when the perfect-break state raises
    /// EventSaveCamera. RevivePlayer returns the camera to a clone of it.
    /// </summary>
    private CameraTransform _lastCombatCamera;
	/// <summary>
	/// Quests completed during this fight, with no duplicates. The lost path hands the list to the
	/// second-chance window, and Restart clears it.
	/// </summary>
	List<Quest> _questWonDuringCombat;

	private ResultWindowsController _resultWindowsController;

    /// <summary>
    /// Combat data stored by Init. Start depends on Init having set it.
    /// </summary>
    private WorldMapActData.CombatData _currentCombat;

	#region private properties

	/// <summary>
	/// Set in Start and refreshed from Camera.main when pausing or hiding the scene. Pause switches
	/// it off after a short delay, and HidePauseMenu, ShowCurrentScene and Restart switch it back
	/// on.
	/// </summary>
	private Camera _mainCamera;


	/*
	 * State
	 */
	private bool _restartFromPause;
	/// <summary>
	/// Set together with _restartFromPause by the restart handlers and polled in Update. Restart
	/// clears both, so each request triggers one restart.
	/// </summary>
	private bool _restartFromResult;



	/// <summary>
	/// True from ShowPauseMenu until HidePauseMenu or Restart. PauseGame reads it to choose between
	/// pausing and resuming.
	/// </summary>
	private bool _pause;
	/// <summary>
	/// Set by CombatStart and RevivePlayer and cleared by Restart. While false, a finished
	/// cinematic leads to the prepare screen; once true, it leads to CombatResume.
	/// </summary>
	private bool _combatStarted;
	private bool _tutorialStarted;
	/// <summary>
	/// Set on victory and on the lost path, and cleared by RevivePlayer and Restart. While it is
	/// true, PauseGame, the skip path and BackKey do nothing.
	/// </summary>
	private bool _combatEnded;

	/// <summary>
	/// True while a cinematic or the revive sequence plays. It blocks pausing and makes Skippable
	/// true.
	/// </summary>
	private bool _cinematicsStarted;
	/// <summary>
	/// Set to true only by the skip path. It is read when the cinematic finishes: it removes the
	/// prepare-screen delay and makes the GUI return at once instead of after a delay.
	/// </summary>
	private bool _cinematicsSkiped;

	/// <summary>
	/// CharacterInitialized starts the intro cinematic only once both initialization flags are set,
	/// whatever order they arrive in.
	/// </summary>
	private bool _playerInitialized;
	private bool _enemyInitialized;
	/// <summary>
	/// Both must be set, in any order, before FinishCinematics runs. FinishCinematics clears them
	/// again.
	/// </summary>
	private bool _playerCinematicsFinished;
	private bool _enemyCinematicsFinished;

	/// <summary>
	/// Shared countdown for whichever pause or resume transition is pending. ShowPauseMenu and
	/// HidePauseMenu each set it to 0.1 seconds and clear the other flag, so only one transition
	/// runs at a time.
	/// </summary>
	private float _pauseDelayTimer;
	private bool _pauseCombatFlag;
	private bool _resumeCombatFlag;

	/// <summary>
	/// Stored by Init and passed to the perk controller's Init.
	/// </summary>
	private bool _isTutorialCombat;
	/// <summary>
	/// When set, Start destroys the perks overlay, no perk slots or icons are shown, Restart does
	/// not recreate the overlay, and BackKey may offer the quit popup.
	/// </summary>
	private bool _firstPlay;
	/// <summary>
	/// When set, hit-point reduction events are not sent to QuestsManager and the potion menu is
	/// not locked on the prepare screen.
	/// </summary>
	private bool _secondTutorialFirstTime;

    /// <summary>
    /// Incremented on each perfect-break start. Restart does not reset it, so it keeps counting
    /// across restarts within this scene instance.
    /// </summary>
    private int _numberOfPerfectBreak;

    #endregion


	#region Events

	/// <summary>
	/// Raised by CombatStart with the enemy id. Start attaches two singleton handlers to it.
	/// </summary>
	public Action<string> EventStartCombat;

	/// <summary>
	/// Raised with the mastery level and a victory flag in four places: the victory feedback,
	/// EndCombat, a restart from pause (None, false) and the pause overlay's combat-end event.
	/// SaveLifeInAcordanceWithProfile is one of its handlers, so each raise also saves the profile.
	/// </summary>
	public Action<WorldMapActData.CombatData.EventMasteryLevel, bool> EventOnCombatEnd;
	/// <summary>
	/// The owner must assign this before Start. Start copies its current value into the pause
	/// overlay, the prepare controller and the result windows, and because delegates are immutable,
	/// later changes to this field do not reach them. The other three navigation delegates below
	/// are also passed to the result windows in Start.
	/// </summary>
	public Action EventOnGoToWorldMap;
	public Action EventOnGoToCinematic;
	public Action EventOnGoToStore;
	public Action EventOnGoToStatsMenu;

	/// <summary>
	/// Raised only by PauseGame: true on pause, false on resume. ShowGetMorePotions opens the pause
	/// menu without raising it.
	/// </summary>
	public Action<bool>  EventPause;

    //First string = the enemy's name (easter egg> bananas into heads); 
    //Second bool = victory mastery level; 
    //Third = perks
	public Action<string, bool, PerkController> EventPlayerVictoryFeedback;

	//Event for QuestsController
	public Action EventStartCombatTutorial;
	#endregion

	#region Sounds

	/// <summary>
	/// Optional clips. A null victory clip makes PlayVictorySFX skip the sound, and a null lose
	/// clip skips it on final death.
	/// </summary>
	public AudioClip _sfxVictory;
	public AudioClip _sfxLose;
	/// <summary>
	/// Pause and unpause sounds, played only by PauseGame.
	/// </summary>
	public AudioClip _sfxPause;
	public AudioClip _sfxUnpause;

	#endregion

	#region Perfect break control points

	/// <summary>
	/// Eight empty GameObjects created in Start. Their transforms, together with the enemy
	/// transform, are given to the combat camera controller, and Restart passes the same objects
	/// again.
	/// </summary>
	private Transform _perfectBreakControlPointLeft1;
	private Transform _perfectBreakControlPointLeft2;
	private Transform _perfectBreakTargetLeft;
	private Transform _perfectBreakTargetEyeLeft;
	private Transform _perfectBreakControlPointRight1;
	private Transform _perfectBreakControlPointRight2;
	private Transform _perfectBreakTargetRight;
	private Transform _perfectBreakTargetEyeRight;

	#endregion

	#region Text ids

	/// <summary>
	/// Localization keys. The victory feedback passes them to LocaleManager.GetString when naming
	/// reward cards.
	/// </summary>
	[TextId]
	public string _rewardNameMasteryId = "rewardNameMastery";
	[TextId]
	public string _achievementUnlockedId = "achievementUnlocked";
	[TextId]
	public string _dailyBonusBoostId = "dailyBonusBoost";
	[TextId]
	public string _battleRewardId = "battleReward";

	#endregion

	#region Public Properties

	public PauseOverlay PauseOverlay
	{
		get {return _pauseOverlay;}
	}

	public PlayerProfile PlayerProfile
	{
		get {return _playerProfile;}
	}

	public EnemyController EnemyControllerWrapper
	{
		get {return _enemyController;}
	}

	public PlayerController PlayerControllerWrapper
	{
		get {return _playerController;}
	}

	public PerkController PerkController
	{
		get { return _perkController; }
	}

	public TextFeedbackCombatController TextFeedbackCombatControllerWrapper
	{
		get {return _textFbController;}
	}

	public GuiController GuiControllerWrapper
	{
		get{return _guiController;}
	}

	public CombatCameraController CombatCameraControllerWrapper
	{
		get{return _combatCameraController;}
	}

	public InputController InputControllerWrapper
	{
		get {return _inputController;}
	}

	/// <summary>
	/// The setter lets other code replace the crowd controller. The pause paths check it for null,
	/// but Start calls its Init without a check.
	/// </summary>
	public CrowdController CrowdController
	{
		get {return _crowdController;}
		set {_crowdController = value;}
	}
	#endregion

    public int GetNumberOfPerfectBreak
    {
        get { return _numberOfPerfectBreak; }
    }

	public bool CombatStarted
	{
		get { return _combatStarted; }
	}

	public CombatTime CombatTimeWrapper
	{
		get { return _combatTime; }
	}

	public bool FirstPlay
	{
		get { return _firstPlay; }
	}

	#region Initialization


    /// <summary>
    /// Must be called before Start, which reads components from the characters created here and
    /// uses the combat data stored here. It copies the combat's anchor onto _combatPosition, then
    /// spawns both characters as children of it so they start at that pose.
    /// </summary>
    public void Init(PlayerProfile playerProfile, WorldMapActData.CombatData combatData, bool firstPlay, bool secondTutorialFirstTime, bool finishedStoreTutorial, bool isTutorialCombat) 
    {
        //Ensure it's consistent
        _currentCombat = combatData;
        _combatPosition.position = _currentCombat.CombatPosition.position;
        _combatPosition.rotation = _currentCombat.CombatPosition.rotation;

        _combatReward = _currentCombat.CombatReward;
        _playerProfile = playerProfile;
        _playerConfig = _playerProfile.PlayerConfig;
        _enemyData = combatData.EnemyData;

		// Each call creates a new player and enemy. ClearMemory destroys the pair stored in these
		// fields.
		_player = Instantiate(_playerPrefab) as GameObject;
		_enemy  = Instantiate(_enemyPrefab) as GameObject;

        _player.transform.parent = _combatPosition;
        _enemy.transform.parent = _combatPosition;
		
		// this scene is loaded every time enter combat
		// need this flag so that prepare state will be active properly
		_isTutorialCombat = isTutorialCombat;

        _firstPlay = firstPlay;
        _secondTutorialFirstTime = secondTutorialFirstTime;
    }

	/// <summary>
	/// Save LIFE according the Profile selected
	/// </summary>
	public void SaveLifeInAcordanceWithProfile(WorldMapActData.CombatData.EventMasteryLevel data, bool victory)
	{
		// Both exit-button profiles share this block. A dead player first gets life back, then the
		// HP that remains becomes the next starting HP.
		if (_playerProfile.LifeLossProfile.SelectedProfile == PlayerLifeLossBehaviourConfig.HealthLossProfile.LoseLifeByExitButtonOrWinAndFixedLifeIfDied
			|| _playerProfile.LifeLossProfile.SelectedProfile == PlayerLifeLossBehaviourConfig.HealthLossProfile.LoseLifeByExitButtonOrWinAndRestoreLastIfDied)
		{
			// a death: the profile gives back a fixed part of the life, or the life before the fight
			if(_playerProfile.PlayerConfig.Stats.CurrentHp <= 0)
			{
				// The fixed-life profile calls RestoreMinimumLife; the other exit-button profile
				// calls RestoreLastValidLife.
				if(_playerProfile.LifeLossProfile.SelectedProfile == PlayerLifeLossBehaviourConfig.HealthLossProfile.LoseLifeByExitButtonOrWinAndFixedLifeIfDied)
					_playerController.RestoreMinimumLife();
				else
					_playerController.RestoreLastValidLife();
			}
			// Checked after the restore, so a restored life is carried forward too. During the
			// potion tutorial StartingHp keeps its old value.
			if(_playerProfile.PlayerConfig.Stats.CurrentHp > 0 && !_guiController.IsPotionTutorial)
			{
				_playerProfile.PlayerConfig.Stats.StartingHp = _playerProfile.PlayerConfig.Stats.CurrentHp;
			}
		}

		// This profile ignores the outcome and current HP and always starts the next fight at
		// TotalHp.
		if(_playerProfile.LifeLossProfile.SelectedProfile == PlayerLifeLossBehaviourConfig.HealthLossProfile.StartAlwaysWith100Percent)
		{
			_playerProfile.PlayerConfig.Stats.StartingHp = _playerProfile.PlayerConfig.Stats.TotalHp;
		}

		// Under this profile, only a victory with HP left carries current HP forward. Defeat or
		// quitting leaves StartingHp unchanged.
		if(victory
			&& _playerProfile.LifeLossProfile.SelectedProfile == PlayerLifeLossBehaviourConfig.HealthLossProfile.LoseLifeIfExitingBattleByVictoryAndRestoreInitialLifeByQuitButtonOrDeath
			&& _playerProfile.PlayerConfig.Stats.CurrentHp > 0)
		{
			_playerProfile.PlayerConfig.Stats.StartingHp = _playerProfile.PlayerConfig.Stats.CurrentHp;
		}

        // Saves after every profile branch, including when none of them matched.
        GameManager.Instance.SaveImmediately();
	}

    /// <summary>
    /// Requires Init to have run, since it reads components from _player and _enemy. Handlers on
    /// the character controllers are attached before those controllers' Init calls, and many events
    /// fan out to several listeners in the order they are added here.
    /// </summary>
    private void Start()
    {
        // Created here and then handed to the combat camera and both characters, so it must exist
        // before their Init calls.
        _combatTime = gameObject.AddComponent<CombatTime>();

        // Both feedback controllers live on the object tagged UICamera, which must be present in
        // the scene.
        _textFbController = GameObject.FindGameObjectWithTag("UICamera").GetComponent<TextFeedbackCombatController>();
        _popupFbController = GameObject.FindGameObjectWithTag("UICamera").GetComponent<PopupFeedbackCombatController>();


        _playerController = _player.GetComponent<PlayerController>();

        _enemyController = _enemy.GetComponent<EnemyController>();
        
        _mainCamera = Camera.mainCamera;
        _cameraController = _mainCamera.GetComponent<CameraController>();
        _combatCameraController = _mainCamera.GetComponent<CombatCameraController>();

        _cameraController.GlobalOffset = _combatPosition;
        // The enemy data's camera configuration is applied before the camera controller's Init.
        _combatCameraController.SetCameraConfig(_enemyData.CameraConfig);
        _combatCameraController.Init(_combatTime);

        _questWonDuringCombat = new List<Quest>();

		// Attached before the controllers' Init calls further down, so initialization and
		// hit-point events raised during Init are caught. CharacterInitialized starts the intro
		// once both sides report.
		_playerController.EventPlayerInitialized += CharacterInitialized;
		_enemyController.EventEnemyInitialized += CharacterInitialized;
		_playerController.EventHitPointsChanged += PlayerHitPointsChanged;
		_enemyController.EventHitPointsChanged += EnemyHitPointsChanged;
		// The enemy's stage-change cinematics use the same StartCinematics as the intro.
		_enemyController.EventStartCinematics += StartCinematics;
		_playerController.EventCinematicsFinished += CharacterHasFinishedCinematics;
		_enemyController.EventCinematicsFinished += CharacterHasFinishedCinematics;
		
		// victory / lost and player died  events
		_playerController.EventVictory += PlayerVictory;
		// EventLost leads to the second-chance window through PlayerLost. The countdown-finished
		// event is the final death: it leads through PlayerDied to EndCombat and the defeat
		// window.
		_playerController.EventLost += PlayerLost;
		_playerController.EventPlayerCountDownFinished += PlayerDied;
		

		// The second-chance window decides between revive and final death. On death, it hides its
		// feedback and plays the final death animation; on revive, it calls RevivePlayer.
		SecondChanceWindowController scw = GameObject.Find("ResultWindows").GetComponent<SecondChanceWindowController>();
		scw.EventPlayerDied += HideSecondChanceScreen;
		scw.EventPlayerDied += _playerController.PlayFinalDeathAnim;
		scw.EventRevivePlayer += RevivePlayer;

		// The two controllers are linked to each other and share the camera, combat time and
		// anchor.
		_enemyController.Init(_playerController,_combatCameraController, _enemyData, _combatTime, _combatPosition);
		_playerController.Init(_enemyController, _combatCameraController, _playerProfile, _combatTime, _combatPosition);

        // set player fight style
        _playerController.PlayerScreenPosition = CombatEnums.PlayerScreenPosition.Left;
        _playerController.CurrentEnemyFightStyle = _enemyController.GetEnemyFightStyle();

        //Set up perfect break camera control points
        _enemyController.StartPerfectBreakRandomQteSlash += StartPerfectBreakRandomQteSlash;
        // The enemy drives the perfect-break quick-time GUI, and the player's perfect-break start
        // is counted in EventStartPerfectBreak.
        _enemyController.EndPerfectBreakQte += EndPerfectBreakQte;
        _playerController.EventStartPerfectBreak += EventStartPerfectBreak;

        // left 
        _perfectBreakControlPointLeft1 = new GameObject("PerfectBreakControlPointLeft1").transform;
        _perfectBreakControlPointLeft2 = new GameObject("PerfectBreakControlPointLeft2").transform;
        _perfectBreakTargetLeft = new GameObject("PerfectBreakTargetLeft").transform;
        _perfectBreakTargetEyeLeft = new GameObject("PerfectBreakTargetEyeLeft").transform;
        // right
        _perfectBreakControlPointRight1 = new GameObject("PerfectBreakControlPointRight1").transform;
        _perfectBreakControlPointRight2 = new GameObject("PerfectBreakControlPointRight2").transform;
        _perfectBreakTargetRight = new GameObject("PerfectBreakTargetRight").transform;
        _perfectBreakTargetEyeRight = new GameObject("PerfectBreakTargetEyeRight").transform;

        // The control points are created just above. Restart repeats this call with the same
        // objects.
        _combatCameraController.SetPerfectBreakControlPoints(_perfectBreakControlPointLeft1, _perfectBreakControlPointLeft2, _perfectBreakTargetLeft, _perfectBreakTargetEyeLeft,
            _perfectBreakControlPointRight1, _perfectBreakControlPointRight2, _perfectBreakTargetRight, _perfectBreakTargetEyeRight, _enemyController.GetEnemyTransform());

        // Lets the perfect-break state save the fight camera into _lastCombatCamera; revive
        // returns to that view.
        _playerController.StatePerfectBreak.EventSaveCamera += SaveLastCameraEvent;
		
		
		// Pause input goes to PauseGame, which toggles. Skip input goes to the public
		// SkipCinematics, which first checks that the skip button is visible.
		_inputController = GetComponent<InputController>();
		_inputController.SetPlayerInterface(_playerController);
		_inputController.registerPauseEvent(new InputController.pauseDelegate(PauseGame));
		_inputController.registerSkipStageEvent(new InputController.skipDelegate(SkipCinematics));
		
		
		_guiController = GetComponent<GuiController>();
		// Bars and stamina are drawn from the current profile stats before the fight. The same
		// values are pushed again after the event wiring below.
		_guiController.SetupStaminaBar(_playerProfile.PlayerConfig.Stats.CurrentStamina);
		_guiController.SetPlayerInventory(_playerProfile.PlayerInventory);
		
		_guiController.StaminaChangedHandler(_playerConfig.Stats.CurrentStamina, _playerConfig.Stats.TotalStamina);
		_guiController.PlayerLifeBarChanged(_playerConfig.Stats.CurrentHp, _playerConfig.Stats.TotalHp, false);
		// The enemy bar starts full, because HitPoints is passed as both the current and the
		// maximum value.
		_guiController.EnemyLifeBarChanged(_enemyData.EnemyStats.HitPoints, _enemyData.EnemyStats.HitPoints, false);
		
		_hudFade = GameObject.FindGameObjectWithTag("UICamera").GetComponent<HudFade>();
		
		// revive cinematics event
		_playerController.StateRecoverFromDead.FinishReviveCinematics += FinishReviveCinematics;
		
		// Restart from pause goes through the HUD fade and Update. Restart from the mini store
		// reloads the whole game state instead of calling Restart.
		_pauseOverlay.EventRestart += OnRestartFromPause;
		_pauseOverlay.EventRestartFromMiniStore += OnRestartFromMiniStore;
		_pauseOverlay.EventSurrender += EventOnGoToWorldMap;
		_pauseOverlay.EventCombatEnd += OnCombatEnd;
		// A potion bought in the overlay reaches both the player controller and the prepare
		// screen's get-more display.
		_pauseOverlay.EventPotionBought += _playerController.PotionBought;
		_pauseOverlay.EventPotionBought += _combatPrepareController.UpdateGetMoreGUI;
        // Unpause calls PauseGame, which toggles, so it only resumes while _pause is true.
        _pauseOverlay.EventUnpause += PauseGame;
        _pauseOverlay.EventUnpause += _combatPrepareController.OnUnpause;

        // The HUD stays logically hidden until CombatStart turns it back on.
        _guiController.SetLogicallyVisible(false);

		//Set Life as defined in profile
		GameManager.Instance.PlayerProfile.LifeLossProfile = _playerController.PlayerLossLifeProfile;
		// The life-loss profile is first copied from the player controller into the global
		// profile. Life setup here and SaveLifeInAcordanceWithProfile both follow that profile.
		GameManager.Instance.SetUpLifeAsProfileSelected();
		_combatPrepareController.Init(_playerProfile, _enemyData, _firstPlay);
        _combatPrepareController.SecondTutorialFirstTime = _secondTutorialFirstTime;
        // The prepare screen's fight button is what starts the fight. Its back button raises the
        // world-map delegate value captured at this point.
        _combatPrepareController.EventFightButtonDown += CombatStart;
		_combatPrepareController.EventGetMorePotionsDown += ShowGetMorePotions;
		_combatPrepareController.EventBackDown += EventOnGoToWorldMap;
		_combatPrepareController.EventShowLifeBars += ChangeHudVisibility;
		_combatPrepareController.EventBuyItem += _pauseOverlay.BuyItem;
		_combatPrepareController.EventNoCurrency += _pauseOverlay.NotEnoughCurrency;
		_pauseOverlay.SetEnemyData(_enemyData, _combatPrepareController.EnemyThreatData);
        _pauseOverlay.SetPlayerPorifle(_playerProfile);

		_effectsController = GameObject.Find("GeneralEffectsController").GetComponent<GeneralEffectsController>();

        // Called without a null check, unlike the crowd calls in the pause paths.
        _crowdController.Init();

        // events quests/combat
        EventStartCombat += FlurryManager.Instance.Caller.StartCombat;
        EventOnCombatEnd += FlurryManager.Instance.Caller.EndCombat;
        _pauseOverlay.EventSurrender += FlurryManager.Instance.Caller.CombatSurrender;

        EventStartCombat += QuestsManager.Instance.StartCombat;
		// Multicast handlers run in the order they were added, so on combat end QuestsManager runs
		// before SaveLifeInAcordanceWithProfile, which saves last.
		EventOnCombatEnd += QuestsManager.Instance.EndCombat;
        // events save lifebar profile
        EventOnCombatEnd += SaveLifeInAcordanceWithProfile;

		//Event for QuestsController
		EventPlayerVictoryFeedback += QuestsManager.Instance.PlayerVictoryFeedback;

		// register player controller events with GUI
		_playerController.EventStaminaChangedHandler += _guiController.StaminaChangedHandler;
        
        _playerController.EventSpecialAttackPointsChangedHandler += _guiController.SpecialAttackChangedHandler;

		// Player states enable, show and hide the action buttons directly through these GUI
		// handlers; this class only connects them.
		_playerController.EventEnableButtons += _guiController.EnableButtons;
		_playerController.EventEnableDodge += _guiController.EnableDodge;
		_playerController.EventEnableBlock += _guiController.EnableBlock;
		_playerController.EventEnableSpecialAttack += _guiController.SetActiveSpecialAttack;
		_playerController.EventEnableButtonMenuPotion += _guiController.EnableButtonMenuPotion;
		_playerController.EventEnablePotion += _guiController.EnablePotion;

		_playerController.EventSetGuiVisible += _guiController.SetVisible;
		_playerController.EventSetDodgeVisible += _guiController.SetDodgeButtonVisible;
		_playerController.EventSetBlockVisible +=_guiController.SetBlockButtonVisible;
		_playerController.EventSetSpecialAttackVisible += _guiController.SetSpecialAttackButtonVisible;
		_playerController.EventSetPotionMenuVisible += _guiController.SetMenuPotionButtonVisible;
		_playerController.EventSetPotionVisible += _guiController.SetPotionButtonVisible;
        _playerController.EventSetBuffIconRender += _guiController.SetBuffIconRender;

        _playerController.EventDodgePressed += _guiController.DodgePressed;
		_playerController.EventBlockPressed += _guiController.BlockPressed;
		_playerController.EventPotionPressed += _guiController.PotionPressed;
		// A potion GUI refresh uses the same handler as a potion press.
		_playerController.EventUpdatePotionGui += _guiController.PotionPressed;
		_playerController.EventUpdatePotionGetMore += _combatPrepareController.UpdateGetMoreGUI;
		// One potion press reaches the GUI, the prepare screen, text feedback and further
		// singleton handlers added below.
		_playerController.EventPotionPressed += _combatPrepareController.OnPotionUse;
		_playerController.EventBlockDamage += _guiController.BlockDamage;
		_playerController.EventOutOfStamina += _guiController.BlockStaminaOut;
        _playerController.EventUpdatePotionAmount += _guiController.UpdatePotionAmount;
        _playerController.EventUpdatePotionTimer += _guiController.UpdatePotionTimer;
        _playerController.EventBuffStaminaBar += _guiController.BuffStaminaBar;
        _playerController.EventBuffAttackPower += _guiController.BuffAttackPower;

        _playerController.EventDisableBuffIcons += _guiController.DisableBuffIconRender;       

		// data update first screen
		_guiController.StaminaChangedHandler(_playerConfig.Stats.CurrentStamina, _playerConfig.Stats.TotalStamina);
		_guiController.PlayerLifeBarChanged(_playerConfig.Stats.CurrentHp, _playerConfig.Stats.TotalHp, false);
		_guiController.EnemyLifeBarChanged(_enemyData.EnemyStats.HitPoints, _enemyData.EnemyStats.HitPoints, false);


		// Input opens and closes the potion menu directly through the GUI.
		_inputController.EventHandlePotionMenu += _guiController.HandlePotionMenu;
		
		// ClearMemory removes this handler from the singleton.
		QuestsManager.Instance.EventQuestCompleted += _popupFbController.ShowQuestPopup;

        // register player controller events with Feedback
        _playerController.EventSpecialAttack += _textFbController.Special;
        // Running out of stamina reaches both the GUI stamina block and the text feedback.
        _playerController.EventOutOfStamina += _textFbController.OutOfStamina;
        _playerController.EventRegularBlockSuccessful += _textFbController.RegularBlockSuccessful;
        _playerController.EventRegularBlockFailed += _textFbController.RegularBlockFail;
        _playerController.EventLastAttackBlockSuccessful += _textFbController.LastBlockSuccessful;
        _playerController.EventLastAttackBlockFailed += _textFbController.LastBlockFail;
        _playerController.EventRegularDodgeSuccessful += _textFbController.DodgeSuccessful;
        _playerController.EventRegularDodgeFailed += _textFbController.DodgeFail;
        _playerController.EventLastAttackDodgeSuccessful += _textFbController.DodgeLastSuccessful;
        _playerController.EventLastAttackDodgeFailed += _textFbController.DodgeLastFail;
        _playerController.EventRegularParrySuccessful += _textFbController.ParrySuccessful;
        _playerController.EventRegularParryFailed += _textFbController.ParryFail;
        _playerController.EventLastAttackParrySuccessful += _textFbController.ParryLastSuccessful;
        _playerController.EventLastAttackParryFailed += _textFbController.ParryLastFail;
        _playerController.EventScratch += _textFbController.Scratch;
        _playerController.EventRegularAttack += _textFbController.Attack;
        _playerController.EventLastAttack += _textFbController.LastAttack;
        _playerController.EventAttackMissed += _textFbController.AttackMissed;
        _playerController.EventAttackBlocked += _textFbController.AttackBlocked;
        _playerController.EventPotionPressed += _textFbController.Potion;
        _playerController.EventFullHealthWarning += _textFbController.FullHealthWarning;

        // Only the enemy's last-attack start is shown as enemy text feedback.
        _enemyController.EventLastAttackStart += _textFbController.LastEnemyAttack;

        // register player controller events with CrowdController
        _playerController.EventRegularAttack += _crowdController.RegularAttackReaction;
        // The crowd reacts to player actions. A perfect-break start and the successful last-attack
        // and regular parry defenses all share the plain RegularReaction.
        _playerController.EventLastAttack += _crowdController.LastAttackReaction;
        _playerController.EventSpecialAttack += _crowdController.SpecialAttackReaction;
        _playerController.EventStartPerfectBreak += _crowdController.RegularReaction;
        _playerController.EventLastAttackBlockSuccessful += _crowdController.RegularReaction;
        _playerController.EventLastAttackDodgeSuccessful += _crowdController.RegularReaction;
        _playerController.EventLastAttackParrySuccessful += _crowdController.RegularReaction;
        _playerController.EventRegularParrySuccessful += _crowdController.RegularReaction;

        // register enemy controller events with CrowdController
        _enemyController.EventEnemyStageChanged += _crowdController.StageChangeReaction;
        // Stage-change cinematics also trigger the crowd's cinematics reaction. It was added after
        // StartCinematics, so it runs second.
        _enemyController.EventStartCinematics += _crowdController.CinematicsReaction;

        // register player won/lost events with CrowdController
        _playerController.EventVictory += _crowdController.PlayerVictoryReaction;
        _playerController.EventLost += _crowdController.PlayerDefeatReaction;
		// WARNING: the defeat reaction needs to be triggered after the first "StageChangeReaction", 
		// otherwise the defeatstage RandomMidlleTransition() will not be set up properly.
		// We cannot change the order of the events because QuestsController prints information in the chat panel.

        // register events for acheviements
        AchievementsManager.Instance.CombatStarted(_enemyData.EnemyFightStyle.FightStyle);
        // Achievements receive the fight style at setup, last and special attack results during
        // the fight, and CombatEnded from the victory and defeat paths.
        _playerController.EventLastAttack += AchievementsManager.Instance.LastAttack;
        _playerController.EventSpecialAttackResult += AchievementsManager.Instance.SpecialAttack;

        // Setup Cinematics
        _cinematicPlayer.EventSetup += SetupCinematic;
        _cinematicPlayer.EventSetup += RestoreScene;

		//Perks
		_perkController = GetComponent<PerkController>();
		// The perk controller gets this controller, the player's level and the tutorial flag.
		_perkController.Init(this, _playerProfile.CurrentLevel, _isTutorialCombat);
		// Plain assignment replaces any handler already on these overlay events. The += further
		// down adds to EventOverlayShow, so these assignments must stay before it.
		_perkController.PerksOverlayController.EventOverlayShow = HideCurrentScene;
		_perkController.PerksOverlayController.EventOverlayDismiss = ShowCurrentScene;

        // On first play the overlay is destroyed before it can be shown.
        if (_firstPlay)
        {
            _perkController.DestroyPerksOverlay();
        }

        // events for flurry
        _playerController.EventVictory += FlurryManager.Instance.Caller.PlayerVictory;
        _playerController.EventLost += FlurryManager.Instance.Caller.PlayerLost;
        _playerController.EventRegularBlockSuccessful += FlurryManager.Instance.Caller.PlayerRegularBlockSuccessful;
        _playerController.EventRegularBlockFailed += FlurryManager.Instance.Caller.PlayerRegularBlockFailed;
        _playerController.EventLastAttackBlockSuccessful += FlurryManager.Instance.Caller.PlayerLastAttackBlockSuccessful;
        _playerController.EventLastAttackBlockFailed += FlurryManager.Instance.Caller.PlayerLastAttackBlockFailed;
        _playerController.EventOutOfStamina += FlurryManager.Instance.Caller.PlayerOutOfStamina;
        _playerController.EventRegularDodgeSuccessful += FlurryManager.Instance.Caller.PlayerRegularDodgeSuccessful;
        _playerController.EventRegularDodgeFailed += FlurryManager.Instance.Caller.PlayerRegularDodgeFailed;
        _playerController.EventLastAttackDodgeSuccessful += FlurryManager.Instance.Caller.PlayerLastAttackDodgeSuccessful;
        _playerController.EventLastAttackDodgeFailed += FlurryManager.Instance.Caller.PlayerLastAttackDodgeFailed;
        _playerController.EventRegularParrySuccessful += FlurryManager.Instance.Caller.PlayerRegularParrySuccessful;
        _playerController.EventRegularParryFailed += FlurryManager.Instance.Caller.PlayerRegularParryFailed;
        _playerController.EventLastAttackParrySuccessful += FlurryManager.Instance.Caller.PlayerLastAttackParrySuccessful;
        _playerController.EventLastAttackParryFailed += FlurryManager.Instance.Caller.PlayerLastAttackParryFailed;
        _playerController.EventScratch += FlurryManager.Instance.Caller.PlayerScratchSuccessful;
        _playerController.EventAttackMissed += FlurryManager.Instance.Caller.PlayerScratchFailed;
        _playerController.EventRegularAttack += FlurryManager.Instance.Caller.PlayerRegularAttack;
        _playerController.EventAttackBlocked += FlurryManager.Instance.Caller.PlayerAttackBlocked;
        _playerController.EventLastAttack += FlurryManager.Instance.Caller.PlayerLastAttack;
        _playerController.EventSpecialAttack += FlurryManager.Instance.Caller.PlayerSpecialAttack;
        _playerController.EventStartPerfectBreak += FlurryManager.Instance.Caller.PlayerPerfectBreak;
        _playerController.EventPerfectBreakFailed += FlurryManager.Instance.Caller.PlayerPerfectBreakFailed;
        _playerController.EventPotionPressed += FlurryManager.Instance.Caller.PlayerPotion;
        scw.EventRevivePlayer += FlurryManager.Instance.Caller.CombatContinue;
        _perkController.PerksOverlayController.EventOverlayShow += FlurryManager.Instance.Caller.BattlePrepPerks;

        // register player controller events with Quests
        _playerController.EventVictory += QuestsManager.Instance.PlayerVictory;
        // Quest progress hooks. ClearMemory does not remove these.
        _playerController.EventLost += QuestsManager.Instance.PlayerLost;
        _playerController.EventRegularBlockSuccessful += QuestsManager.Instance.PlayerRegularBlockSuccessful;
        _playerController.EventRegularBlockFailed += QuestsManager.Instance.PlayerRegularBlockFailed;
        _playerController.EventLastAttackBlockSuccessful += QuestsManager.Instance.PlayerLastAttackBlockSuccessful;
        _playerController.EventLastAttackBlockFailed += QuestsManager.Instance.PlayerLastAttackBlockFailed;
        _playerController.EventRegularDodgeSuccessful += QuestsManager.Instance.PlayerRegularDodgeSuccessful;
        _playerController.EventRegularDodgeFailed += QuestsManager.Instance.PlayerRegularDodgeFailed;
        _playerController.EventLastAttackDodgeSuccessful += QuestsManager.Instance.PlayerLastAttackDodgeSuccessful;
        _playerController.EventLastAttackDodgeFailed += QuestsManager.Instance.PlayerLastAttackDodgeFailed;
        _playerController.EventRegularParrySuccessful += QuestsManager.Instance.PlayerRegularParrySuccessful;
        _playerController.EventRegularParryFailed += QuestsManager.Instance.PlayerRegularParryFailed;
        _playerController.EventLastAttackParrySuccessful += QuestsManager.Instance.PlayerLastAttackParrySuccessful;
        _playerController.EventLastAttackParryFailed += QuestsManager.Instance.PlayerLastAttackParryFailed;
        _playerController.EventScratch += QuestsManager.Instance.PlayerScratch;
        _playerController.EventRegularAttack += QuestsManager.Instance.PlayerRegularAttack;
        _playerController.EventLastAttack += QuestsManager.Instance.PlayerLastAttack;
        _playerController.EventAttackMissed += QuestsManager.Instance.PlayerAttackMissed;
        _playerController.EventAttackBlocked += QuestsManager.Instance.PlayerAttackBlocked;
        _playerController.EventSpecialAttack += QuestsManager.Instance.PlayerSpecialAttack;
        // On the second tutorial's first run, losing hit points does not count toward quests.
        if(!_secondTutorialFirstTime)
        {
            _playerController.EventReduceHitPoints += QuestsManager.Instance.PlayerReduceHitPoints;
        }
        _playerController.EventStartPerfectBreak += QuestsManager.Instance.PlayerPerfectBreak;

		// The result windows receive the navigation delegate values as they stand now; see
		// EventOnGoToWorldMap.
		_resultWindowsController = GameObject.Find("ResultWindows").GetComponent<ResultWindowsController>();
		_resultWindowsController.SetEventGoToWorldMap(EventOnGoToWorldMap);
		_resultWindowsController.SetEventGoToCinematic(EventOnGoToCinematic);
		_resultWindowsController.SetEventGoToStore(EventOnGoToStore);
		_resultWindowsController.SetEventGoToCharacterStats(EventOnGoToStatsMenu);
		_resultWindowsController.SetEventRestartBattle(OnRestartFromResult);

        //Listen to events of when the quests are completed during this combat
        QuestsManager.Instance.EventQuestCompleted += QuestCompleted;
	}

	/// <summary>
	/// Called by the perfect-break state through EventSaveCamera.
	/// </summary>
	public void SaveLastCameraEvent()
	{
        SaveCameraTransformData(ref _lastCombatCamera);
    }

	/// <summary>
	/// Called by the second-chance window on final death.
	/// </summary>
	public void HideSecondChanceScreen()
	{
		_resultWindowsController.HideSecondChanceFeedback();
	}

	#endregion

	/// <summary>
	/// Adds each completed quest once, however many times it is reported.
	/// </summary>
	public void QuestCompleted(Quest quest)
	{
		//Save for later use when showing the feedback screen
		if(!_questWonDuringCombat.Contains(quest))
		{
			_questWonDuringCombat.Add(quest);
		}
	}

	/// <summary>
	/// Passes the pause overlay's combat-end event on with the overlay's mastery and victory
	/// values.
	/// </summary>
	public void OnCombatEnd(WorldMapActData.CombatData.EventMasteryLevel mastery, bool victory)
	{
        if (EventOnCombatEnd != null)
        {
            EventOnCombatEnd(mastery, victory);
        }
	}

	#region Encounter

    /// <summary>
    /// Defeat path, reached from ShowPlayerDeadFeedback after final death. It computes
    /// GetRewards(false), raises the end event with victory false, adds XP and currency to the
    /// profile and shows the defeat window. The whole body, reward included, is skipped when
    /// EventOnCombatEnd has no handler.
    /// </summary>
    public void EndCombat()
    {
		if(EventOnCombatEnd != null)
		{
			// compute score / xp
			bool isCombatReplay = IsCombatReplay();


			RewardInfo rewardInfo = GetRewards(false);
			EventOnCombatEnd(rewardInfo.MasteryLevel, false);
			
			float scoreMultiplier = _playerProfile.GetScMultiplier();
			float xpMultiplier = _playerProfile.GetXpMultiplier();
			
			// victory and reward
			ResultDefeatData data = new ResultDefeatData();

			data.Profile = _playerProfile;

			// Each total is truncated. Example: BaseSc 50, MasterySc 0, BonusSc 10, multiplier 1.5
			// and PerkBaseScBonus 0.2 give (int)90 plus (int)10, so 100. The perk part is based
			// only on the base amount.
			data.BaseScReward = (int) ((rewardInfo.BaseSc + rewardInfo.MasterySc + rewardInfo.BonusSc) * scoreMultiplier) + (int)(rewardInfo.BaseSc * _playerController.PerkBaseScBonus);
			data.BaseXpReward = (int) ((rewardInfo.BaseXp + rewardInfo.MasteryXp + rewardInfo.BonusXp) * xpMultiplier) + (int)(rewardInfo.BaseXp * _playerController.PerkBaseXpBonus);
			// Captured before the additions below, so these hold the totals before the reward.
			data.CurrentSc = _playerProfile.CurrentSoftCurrency;
			data.CurrentXp = _playerProfile.CurrentXp;
			data.CurrentHc = _playerProfile.CurrentHardCurrency;

			_playerProfile.AddXP(data.BaseXpReward);
			_playerProfile.AddSoftCurrency(data.BaseScReward);

            FlurryManager.Instance.Caller.CombatEndReward(data.BaseXpReward, data.BaseScReward, false);
            AchievementsManager.Instance.CombatEnded(false, _enemyController.EnemyDataWrapper, rewardInfo, isCombatReplay);

            data.EnemyScore = _enemyData.EnemyStats.Score;

			SetLifeBarsVisibility(false);
			_resultWindowsController.ShowResultDefeatWindow(data);

			//PLAY HAVEN ANALYTICS FOR PLAYER DIED
				
			WorldMapEvent currEvent;
			// Looks up the current world-map event by id. The call below runs only while that
			// event is not yet Completed.
			WorldMapManager.Instance.EventsList.TryGetValue(WorldMapManager.Instance.CurrentEventData.Id, out currEvent);
			
			if(currEvent.State != WorldMapEventData.WorldMapEventState.Completed)
			{
				WorldMapBattleEventData battleEvent = (WorldMapBattleEventData)WorldMapManager.Instance.CurrentEventData;
				
				if(battleEvent != null)
				{
					PlayHavenManagerWrapper.Instance.ShowOnPlayerDied(battleEvent.GeneralNumber, false);
				}
			}
		}
    }

    /// <summary>
    /// Handles two deferred actions: a pending restart once the HUD fade is idle, and the
    /// 0.1-second pause and resume delays.
    /// </summary>
    private void Update ()
    {

		if (_hudFade.FadeState == HudFade.State.Idle)
        {
            // A restart from pause first reports the abandoned fight as None with no victory,
            // which also runs the life save. A restart from the result window comes after the end
            // was already reported, so it restarts directly.
            if (_restartFromPause)
            {
				if(EventOnCombatEnd != null)
				{
					EventOnCombatEnd(WorldMapActData.CombatData.EventMasteryLevel.None, false);
				}
                
                Restart();
            }
			else if (_restartFromResult)
			{
                
				Restart();
			}
        }

        // After the 0.1-second delay from ShowPauseMenu, the main camera is switched off while
        // paused.
        if (_pauseCombatFlag)
        {
            _pauseDelayTimer -= Time.deltaTime;
            if (_pauseDelayTimer <= 0)
            {
                _pauseCombatFlag = false;
                _mainCamera.enabled = false;
            }
        }

        // Resuming each paused system waits the same 0.1 seconds after HidePauseMenu.
        // HidePauseMenu re-enabled the camera immediately.
        if (_resumeCombatFlag)
        {
            _pauseDelayTimer -= Time.deltaTime;
            if (_pauseDelayTimer <= 0)
            {
                _resumeCombatFlag = false;
                _guiController.TogglePause(false);
				_pauseOverlay.Disable();
                _combatTime.Resume();
                _enemyController.Resume();
                _playerController.Resume();

                _combatCameraController.Resume();
                _textFbController.Resume();
                _popupFbController.Resume();

                _guiController.SetVisible(true);

                // update crowd state
                if (_crowdController != null)
                {
                    // _pause is false at this point, so this unpauses the crowd.
                    _crowdController.Pause(_pause);
                }
            }
        }

    }

    /// <summary>
    /// Both second-chance states call this; CharacterInitialized sets that up. Only when both
    /// report ReadyToLeaveState are both forced to idle, so whichever state finishes second
    /// triggers the switch.
    /// </summary>
    public void NotifySecondChanceEnd()
    {
        if (_playerController.StateRecoverFromDead.ReadyToLeaveState && _enemyController.StateSecondChance.ReadyToLeaveState)
        {
            // Force idle state
            _enemyController.ForceIdle();
            _playerController.ForceIdle();
        }
    }

	/// <summary>
	/// Called by both controllers' initialized events. The flags make the intro wait for the second
	/// report, whatever order they come in.
	/// </summary>
	void CharacterInitialized(CombatEnums.Character character)
	{
		switch(character)
		{
		case CombatEnums.Character.Player:
			_playerInitialized = true;
			break;
		case CombatEnums.Character.Enemy:
			_enemyInitialized = true;
			break;
		}

		if (_playerInitialized && _enemyInitialized)
		{
            // set notify second chance end events for enemy and player
            _playerController.StateRecoverFromDead.EventNotifySecondChanceEnd = NotifySecondChanceEnd;
            _enemyController.StateSecondChance.EventNotifySecondChanceEnd = NotifySecondChanceEnd;

			// The intro cinematic runs with skipping allowed.
			StartCinematics(_enemyController.GetIntroCinematics(), true);
            _crowdController.CinematicsReaction();
		}
	}

    /// <summary>
	/// Prepare state.
    /// </summary>
	IEnumerator CombatPrepare(bool cinematicsSkiped)
	{
		// Started from FinishCinematics before the fight. It passes true to FinishCinematics here
		// (CombatResume passes false), waits the prepare screen's delay unless the intro was
		// skipped, then shows the prepare screen with potion buttons, buff icons and pause
		// enabled.
		_playerController.FinishCinematics(true, _cinematicsSkiped);
		_enemyController.FinishCinematics(true, _cinematicsSkiped);
        float showDelay = 0;

        //we don't want to delay if we skipped the cinematic
        if(!cinematicsSkiped)
        {
            showDelay = _combatPrepareController.ShowDelay;
        }

		yield return new WaitForSeconds(showDelay);		
		_combatPrepareController.Show(_cinematicsSkiped);
		_combatPrepareController.SetUpgradeButtonPositions(_playerController.ModelSpawner);
		// Perk slots are not shown on first play.
		if (!_firstPlay)
		{
			_perkController.ShowPerkSlots();
		}

        _guiController.SetPotionButtonVisible(ItemPotion.PotionType.Health, true);
        _guiController.SetPotionButtonVisible(ItemPotion.PotionType.AttackPowerBuff, true);
        _guiController.SetPotionButtonVisible(ItemPotion.PotionType.StaminaBuff, true);

        _guiController.SetBuffIconRender(ItemPotion.PotionType.AttackPowerBuff, true);
        _guiController.SetBuffIconRender(ItemPotion.PotionType.StaminaBuff, true);
        
        /*
        Have to do it outside because the combat prepare manager is created AFTER all this setup.
		*/
		_guiController.SetPauseVisible(true);
		_guiController.EnablePause(true);
		// The potion menu is locked on the prepare screen except during first play or the second
		// tutorial's first run. CombatStart unlocks it.
		if (!_firstPlay && !_secondTutorialFirstTime)
		{
			_guiController.LockMenuPotionUp();
		}
    }

	/// <summary>
	/// Actual combat state.
	/// </summary>
	void CombatStart()
	{
		// set player and enemy position to character effects
		_effectsController.SetCharactersPosition(_playerController.GetPlayerRootTransform(), _enemyController.GetEnemyRootTransform());
		
        // Runs on the prepare screen's fight button, after effects have been told where both
        // characters stand. Perk icons appear except on first play, and pausing is allowed from
        // here on.
        if (!_firstPlay)
        {
            _guiController.SetPerkIcons(_perkController);
        }
        
        _crowdController.RegularReaction();
        _inputController.CanPause = true;
		_guiController.UnlockMenuPotionUp();
        _guiController.SetLogicallyVisible(true);

        // Reset potions that the player was carrying with him into combat
		_playerController.PotionSystemWrapper.ResetUsedOutsideCombat(_playerProfile);
		
		// Potions counted as used outside combat are reset for the profile just before the flash.
		_effectsController.Flash();

        _playerController.CombatStarted();
        _enemyController.CombatStarted();
        // Set after both controllers start. From now on, a finished cinematic resumes the fight
        // instead of showing the prepare screen.
        _combatStarted = true;
        // The overlay is destroyed once fighting starts. Restart recreates it except on first
        // play.
        _perkController.DestroyPerksOverlay();

		if(EventStartCombat != null)
		{
			EventStartCombat(_enemyController.EnemyId());
		}
	}

    /// <summary>
	/// Actual combat resume state.
	/// </summary>
	void CombatResume()
	{
        // Runs at the end of each in-fight cinematic. The tutorial event fires only on the first
        // one after a start or restart, because only Restart clears _tutorialStarted.
        if (_tutorialStarted == false)
        {
            _tutorialStarted = true;
            if (EventStartCombatTutorial != null)
            {
                EventStartCombatTutorial();
            }
        }
		_playerController.FinishCinematics(false, _cinematicsSkiped);
		_enemyController.FinishCinematics(false, _cinematicsSkiped);
	}

    #endregion
	
	#region Rewards

	/// <summary>
	/// A battle counts as a replay when the world map already holds a mastery level other than None
	/// for it.
	/// </summary>
	private bool IsCombatReplay()
	{
		bool isCombatReplay = false;
		
		WorldMapActData.CombatData.EventMasteryLevel previousMasteryLevel = WorldMapManager.Instance.GetCurrentBattleMasteryLevel();

		if(previousMasteryLevel != WorldMapActData.CombatData.EventMasteryLevel.None)
		{
			isCombatReplay = true;
		}

		return isCombatReplay;
	}

	/// <summary>
	/// Builds the reward breakdown without applying it. Mastery amounts use the statistics' reward
	/// factor, base amounts the base factor, and bonus amounts the equipment factors on the player
	/// stats; the configured item is passed through. Example: reward XP 200, mastery factor 0.5,
	/// base factor 0.8 and XpBonusFactor 0.1 give MasteryXp 100, BaseXp 160 and BonusXp 20, each
	/// product truncated by the int cast.
	/// </summary>
	private RewardInfo GetRewards(bool victory)
	{
		RewardInfo rewardInfo = new RewardInfo();
        

		// mastery: 0, 1, 2 as bad, good, perfect ...
		WorldMapActData.CombatData.EventMasteryLevel masteryLevel = WorldMapActData.CombatData.EventMasteryLevel.None;
		float masteryRewardFactor;
		// The statistics fill masteryLevel and masteryRewardFactor as out parameters, so the
		// initial None is overwritten.
		float masteryPerformanceFactor = _playerController.Statistics.GetMasteryFactor(victory, out masteryLevel, out masteryRewardFactor);
		
		rewardInfo.MasteryLevel = masteryLevel;
		rewardInfo.MasteryPerformanceFactor = masteryPerformanceFactor;

		rewardInfo.MasterySc = (int)(masteryRewardFactor * _combatReward.SoftCurrency);
		rewardInfo.MasteryXp = (int)(masteryRewardFactor * _combatReward.XP);

		float baseFactor = _playerController.Statistics.GetBaseFactor(victory);

		rewardInfo.BaseXp = (int) ((_combatReward.XP) * baseFactor);
		rewardInfo.BaseSc = (int) ((_combatReward.SoftCurrency) * baseFactor);
		
		// equipment item bonus
		rewardInfo.BonusXp = (int) (_combatReward.XP * _playerConfig.Stats.XpBonusFactor);
		rewardInfo.BonusSc = (int) (_combatReward.SoftCurrency * _playerConfig.Stats.SoftCurrencyBonusFactor);

		// The item is passed on whether or not the player owns it; the victory path checks
		// ownership before granting it.
		rewardInfo.Item = _combatReward.Item;
		
		return rewardInfo;
	}

	#endregion

	#region Pause Game

	/// <summary>
	/// Stops every coroutine on this component, not only cinematic ones, so any running victory,
	/// loss or revive sequence stops too.
	/// </summary>
	private void StopCombatCoroutines()
	{
		StopAllCoroutines();
	}

	
	/// <summary>
	/// Opens the pause menu directly. This skips PauseGame's guards, the EventPause raise, the
	/// upgrade-button toggle and the pause sound.
	/// </summary>
	public void ShowGetMorePotions()
	{
		ShowPauseMenu();
	}

	/// <summary>
	/// Unity message sent when the application is paused or resumed. The fight is paused
	/// automatically only during combat, when pausing is allowed and not already paused. Resuming
	/// the app does not unpause.
	/// </summary>
	public void OnApplicationPause(bool pause)
	{
        if (pause)
        {
            if (_inputController.CanPause && _combatStarted && !_pause)
            {
                PauseGame();
            }
        }
	}

	/// <summary>
	/// Menu key pauses only during combat and only when input allows pausing. PauseGame toggles, so
	/// a second press resumes.
	/// </summary>
	public void MenuKey()
	{
		if (CombatStarted && InputControllerWrapper.CanPause)
		{
			PauseGame();
		}
	}
	
	/// <summary>
	/// Checks in this order. The key is ignored after combat ends or during a skippable cinematic.
	/// During a tutorial it shows the exit prompt. Otherwise it closes the perks overlay if open,
	/// or toggles pause during the fight, or closes an open pause overlay before the fight, or
	/// finally handles pre-combat back.
	/// </summary>
	public void BackKey()
	{
        if (_combatEnded || Skippable)
        {
            return;
        }

        // while the tutorial is ongoing the back key shows the exit prompt
        if (GuiControllerWrapper.IsTutorialOngoing)
        {
            Debug.Log("ShowExitPrompt is working");
            AJavaTools.UI.ShowExitPrompt(string.Empty, string.Empty);
            return;
        }
       
		if (_perkController.PerksOverlayController.gameObject.active)
		{
			_perkController.PerksOverlayController.BackKey();
		}
		else
		{
			if (CombatStarted)
			{
				if (InputControllerWrapper.CanPause)
				{
					PauseGame();
				}
			}
			else
			{
				// close pause
				if (_pauseOverlay.gameObject.active)
				{
					PauseGame();
				}
				else
				{
					//in pre-combat
					if (_firstPlay && _secondTutorialFirstTime)
					{
						// When both the first-play and second-tutorial flags are set, all windows
						// close and a two-button confirmation popup is shown with GameManager as
						// its target.
						WindowManager.Instance.CloseAllWindows();
						PopupManager.Instance.ShowTwoButtonPopup("Quit", "QuitConfirm", PopupManager.PopupType.Small,"buttonYes", "QuitConfirmed", GameManager.Instance, "buttonNo");

					}
					else
					{
						// Looked up by name at the moment of the key press; if no object is named
						// CombatPrepare, the key does nothing.
						GameObject combatPrepareObject = GameObject.Find("CombatPrepare");

						if(combatPrepareObject != null)
						{
							CombatPrepareController combatPrepare = combatPrepareObject.GetComponent<CombatPrepareController>();
							combatPrepare.OnBackDown();
						}
					}
				}
			}
		}
	}

    /// <summary>
    /// Toggle: pauses when _pause is false and resumes when it is true. Both are refused after
    /// combat ends and while a cinematic plays, and the revive sequence counts as a cinematic.
    /// </summary>
    public void PauseGame()
	{
		// prevent pause from Quit android calling from preparation menu and during cinematics.
        if (_combatEnded == false && _cinematicsStarted == false)
        {
            if (_pause == false)
            {
                if (EventPause != null)
                {
                    EventPause(true);
                }

                // The prepare screen's upgrade button is hidden while the pause menu is open and
                // shown again on resume.
                _combatPrepareController.ToggleUpgradeButton(false);

                ShowPauseMenu();

                SoundManager.Instance.PlaySoundEffect(_sfxPause);
            }
            else
            {
                if (EventPause != null)
                {
                    EventPause(false);
                }

                HidePauseMenu();

                _combatPrepareController.ToggleUpgradeButton(true);

                SoundManager.Instance.PlaySoundEffect(_sfxUnpause);
            }
        }
	}

	/// <summary>
	/// Freezes combat time, both characters, the combat camera and both feedback controllers. It
	/// hides the combat GUI except for the pause control and starts the 0.1-second timer after
	/// which Update switches off the main camera.
	/// </summary>
	public void ShowPauseMenu()
	{
		_pause = true;
		_guiController.TogglePause(true);

		// Refreshes the cached camera from Camera.main; Update later switches off this instance.
		_mainCamera = Camera.main;

		_pauseOverlay.Enable();
		
		_combatTime.Pause();
		_enemyController.Pause();
		_playerController.Pause();
		_combatCameraController.Pause();
		
		_popupFbController.Pause();
        _popupFbController.Hide();
		_textFbController.Pause();
        _textFbController.Hide();

		_guiController.SetVisible(false);
        _guiController.SetPauseVisible(true);

        // update crowd state
        if (_crowdController != null)
        {
            _crowdController.Pause(_pause);
        }

		// Clearing the resume flag cancels a resume still pending from a quick unpause, so the two
		// timers never run together.
		_resumeCombatFlag = false;
		_pauseCombatFlag = true;
		_pauseDelayTimer = 0.1f;
	}

	/// <summary>
	/// The camera comes back at once, but the systems resume, and the overlay is disabled, only
	/// when Update's 0.1-second timer ends.
	/// </summary>
	public void HidePauseMenu()
	{
		_pause = false;
		
		_mainCamera.enabled = true;
		
		_pauseCombatFlag = false;
		_resumeCombatFlag = true;
		_pauseDelayTimer = 0.1f;

		_guiController.SetVisible(true);
		_guiController.EnablePause(true);
	}

	public void EnableActivePerks()
	{
		_perkController.EnableActivePerks();
	}

	public void DisableActivePerks()
	{
		_perkController.DisableActivePerks();
	}

	/// <summary>
	/// Attached to the perks overlay's show event. It switches off the main camera at once, with no
	/// delay, and pauses the same systems as the pause menu without setting _pause or opening the
	/// overlay. The crowd receives the current _pause value.
	/// </summary>
	public void HideCurrentScene()
	{
		_mainCamera = Camera.main;
		_mainCamera.enabled = false;

		_combatTime.Pause();
		_enemyController.Pause();
		_playerController.Pause();
		_combatCameraController.Pause();

		_popupFbController.Pause();
        _popupFbController.Hide();
		_textFbController.Pause();
        _textFbController.Hide();

        // update crowd state
        if (_crowdController != null)
        {
            _crowdController.Pause(_pause);
        }
	}

	/// <summary>
	/// Attached to the perks overlay's dismiss event. It switches the camera back on and at once
	/// resumes what HideCurrentScene paused; the crowd and GUI are not changed here.
	/// </summary>
	public void ShowCurrentScene()
	{
		_mainCamera.enabled = true;
		
		_combatTime.Resume();
		_enemyController.Resume();
		_playerController.Resume();
		_combatCameraController.Resume();
		
		_popupFbController.Resume();
		_textFbController.Resume();
	}

   
	#endregion
	//to avoid return the player to combat prep
	private void OnRestartFromPause()
	{
		// Starts the fade and marks the restart; Update calls Restart once the fade reports Idle.
		_hudFade.FadeOut();
		_restartFromPause = true;
	}
	
	private void OnRestartFromMiniStore()
	{
		// A mini-store restart reloads the whole game state through GameManager instead of using
		// this class's Restart.
		_hudFade.FadeOut();
		GameManager.Instance.ReloadState();
	}

	private void OnRestartFromResult()
	{
		_hudFade.FadeOut();
		_restartFromResult = true;
	}
    
    /// <summary>
    /// Returns the scene to its pre-combat state without reloading. It clears the state flags,
    /// restarts each service, recreates the perks overlay except on first play, resets both
    /// characters, disables the pause overlay, switches the camera on and resets the life bars from
    /// the profile.
    /// </summary>
    private void Restart()
	{
		#region state variables
		// Cleared first, so a restart requested from the pause menu leaves no pause state behind.
		_pause = false;

		_restartFromPause = false;
		_restartFromResult = false;
		_combatEnded = false;
		_combatStarted = false;
		_tutorialStarted = false;
		
		_cinematicsStarted = false;
		_cinematicsSkiped = false;
		
		_playerCinematicsFinished = false;
		_enemyCinematicsFinished  = false;

		_playerInitialized = false;
		_enemyInitialized = false;
		
		#endregion state variables
		
		#region services properties
		//Restart popup feedback
		_popupFbController.Restart();

		//Restart TextFeedBackController
		_textFbController.Restart();

		//Restart FullScreenEffects
		_effectsController.Restart();
		// Effects switched off by a cinematic or pause come back on.
		_effectsController.Enable(true, true);
		
		// Restart CombatTime
		_combatTime.Restart();
		
		// Restart combat camera
		_combatCameraController.Restart();
		
		// Restart CombatPrepareController
		_combatPrepareController.Restart();
		
		// Restart GuiController
		_guiController.Restart();
		
		// Restart InputController
		_inputController.Restart();

		// Clear quests won during combat
		_questWonDuringCombat.Clear();

		//Restart perks generation and overlay
		if (!_firstPlay)
		{
			// CombatStart destroyed the overlay, so it is built again for the next prepare screen.
			_perkController.CreatePerksOverlay();
		}
		
		// Restart achievements infos
		AchievementsManager.Instance.ResetCombatValues();
		
		#endregion services properties
		
		#region player/enemy properties
		// Restart player and enemy
		_playerController.Resume();
		// Each character is resumed before it restarts, so a character frozen by the pause menu is
		// running again when it resets.
		_playerController.Restart();
		_enemyController.Resume();
		_enemyController.Restart();
		
		#endregion player/enemy properties

		// disable pause overlay - OverLay needs to be cleared
		_pauseOverlay.InitBuyHelper();
		// The buy helper is reset before the overlay is hidden.
		_pauseOverlay.Disable();

		// enable combat camera
		_mainCamera.enabled = true;

		// restart hp current and bar to the preburn value
		GameManager.Instance.SetUpLifeAsProfileSelected();
		// Life is rebuilt by the profile rule first. The damage textures are then cleared and
		// re-evaluated against it, and the player bar is refreshed.
		_playerController.StateAttack.ClearDamageTexture();
		_playerController.StateDamage.ReEvalDamageTexture();
		_guiController.PlayerLifeBarChanged(_playerConfig.Stats.CurrentHp, _playerConfig.Stats.TotalHp, false);


		_guiController.EnemyLifeBarChanged(_enemyData.EnemyStats.HitPoints, _enemyData.EnemyStats.HitPoints, false);

        // The same control points are handed back together with the current enemy transform.
        _combatCameraController.SetPerfectBreakControlPoints(_perfectBreakControlPointLeft1, _perfectBreakControlPointLeft2, _perfectBreakTargetLeft, _perfectBreakTargetEyeLeft,
            _perfectBreakControlPointRight1, _perfectBreakControlPointRight2, _perfectBreakTargetRight, _perfectBreakTargetEyeRight, _enemyController.GetEnemyTransform());

        // Perk icons come off the HUD; CombatStart adds them again.
        _guiController.RemovePerkIcons(_perkController);
	}

	#region Cinematics

    /// <summary>
    /// Starts the coroutine overload with no delay. Overload choice matters: three bools select
    /// this method, while a float third argument selects the coroutine, which does nothing unless
    /// passed to StartCoroutine.
    /// </summary>
    public void SetCinematicsGui(bool enabled, bool showSkip, bool disableEffects = true)
	{
        StartCoroutine(SetCinematicsGui(enabled, showSkip, 0, disableEffects));
    }

	/// <summary>
	/// Enabling hides the GUI and text feedback, optionally switches off effects and shows the
	/// cinematic strip with or without skip, all before any yield, so it finishes inside the
	/// StartCoroutine call. Disabling hides the strip at once and restores the GUI, text feedback
	/// and effects after delay seconds; disableEffects does not affect that branch.
	/// </summary>
	public IEnumerator SetCinematicsGui(bool enabled, bool showSkip, float delay, bool disableEffects = true)
	{
		
		if (enabled)
		{
			_guiController.SetVisible(false);
			_textFbController.Enable(false);
			if (disableEffects)
            {
                _effectsController.Enable(false, false);
            }
				
			_guiController.EnableCinematicsStrip(true, showSkip);
		}
		else
		{
			_guiController.EnableCinematicsStrip(false, showSkip);
			yield return new WaitForSeconds(delay);
			
			_guiController.SetVisible(true);
			_textFbController.Enable(true);
			_effectsController.Enable(true, true);
		}
	}

	/// <summary>
	/// Input skip. It acts only while the GUI reports the skip button visible, and it reports the
	/// skip for tracking before skipping.
	/// </summary>
	public void SkipCinematics()
	{
        if (_guiController.GetSkipVisible())
        {
            FlurryManager.Instance.Caller.PlayerSkipCutscene();
            SkipCinematics(true);
        }
	}

    /// <summary>
    /// Can trigger a cinematic skip. Used by the game controller
    /// if a back key event is detected.
    /// </summary>
    public bool Skippable
    {
        get
        {
            return !_combatEnded && _cinematicsStarted;
        }
    }

	/// <summary>
	/// Clears the cinematic flag and marks the cinematic skipped, optionally flashes, and stops all
	/// sounds and every coroutine here, including a pending CinematicsMoveCamera. It then jumps
	/// straight to _finalCamera and finishes without waiting for the characters to report.
	/// </summary>
	private void SkipCinematics(bool flash)
	{
        if (_combatEnded == false && _cinematicsStarted == true)
        {
            _cinematicsStarted = false;
            _cinematicsSkiped = true;

            if (flash)
            {
                _effectsController.LongFlash();
            }

			SoundManager.Instance.StopAllSFX();
            StopCombatCoroutines();

            _cameraController.JumpToTransform(_finalCamera);

			_guiController.SetCinematicsStripVisibility(false);
			FinishCinematics();
        }
	}

    /// <summary>
    /// Used for the intro and for enemy stage changes. The camera jumps to the start view, then
    /// CinematicsMoveCamera moves to _finalCamera after HoldCameraTime. Before the fight the stored
    /// views are used as they are; once the fight has started and the enemy is past stage 0, they
    /// are offset by the global anchor and rotated around the enemy by the current perfect-break
    /// angle.
    /// </summary>
    void StartCinematics(EnemyFightStyleData.EnemyCinematicsData cinematicsData, bool skipEnabled)
    {
        CameraTransform finalStart = cinematicsData.CameraAndLight.StageCameraFrom;

        // jump to camera position
        if (_combatStarted == false)
        {
			// A pre-combat cinematic with a target view also starts the slow idle camera
			// behaviour.
			if(cinematicsData.CameraAndLight.StageCameraTo != null)
			{
				_combatCameraController.ExecuteIdle(IdleCameraBehaviour.IdleConfig.SLOW);
			}
        }
        else if (_enemyController.CurrentStage > 0)
        {
            // if enemy's state changed then we need to update current enemy's position 
            finalStart = cinematicsData.CameraAndLight.StageCameraFrom.Clone();
            // The offset is applied first, then the offset point is rotated around the enemy.
            finalStart.Position = _cameraController.ApplyGlobalOffset(finalStart.Position);
            finalStart.Eye = _cameraController.ApplyGlobalOffset(finalStart.Eye);
            finalStart.Position = ConvertCameraTransformPositionToCurrentWorldPosition(finalStart, true);
            finalStart.Eye = ConvertCameraTransformPositionToCurrentWorldPosition(finalStart, false);
            finalStart.HasGlobalOffset = true;
        }


        // Set before the GUI switches to cinematic mode, so pause and back are blocked from now
        // on.
        _cinematicsStarted = true;
        _cinematicsSkiped = false;

        SetCinematicsGui(true, skipEnabled);

        // Set player screen position to keep consistent
        if (cinematicsData.CameraAndLight.StageCameraTo != null)
        {
            // The player's screen side follows the target view; with no target view the player is
            // centred.
            _playerController.PlayerScreenPosition = cinematicsData.CameraAndLight.StageCameraTo.PlayerScreenPosition;
        }
        else
        {
            _playerController.PlayerScreenPosition = CombatEnums.PlayerScreenPosition.Center;
        }

        _playerController.StartCinematics();
        _enemyController.StartCinematics();

		// Saves the fight camera before the cinematic moves it; revive can return here later.
		SaveCameraTransformData(ref _lastCombatCamera);

		if(cinematicsData.CameraAndLight.StageCameraTo != null)
		{
			// Before the fight the configured view is used as it is. In a stage transition it is
			// cloned and offset once, with HasGlobalOffset guarding against a second offset.
			_finalCamera = cinematicsData.CameraAndLight.StageCameraTo;

			// if we are adjusting cinematics for trunsition, then recalculate valid transform for the new enemy
			if (_combatStarted && _enemyController.CurrentStage > 0)
			{
				// we need to update current enemy's position 
				_finalCamera = cinematicsData.CameraAndLight.StageCameraTo.Clone();
				// if not have offset add global offset position 
				// Note: if the cinematic fail to call runt the finilize cinematic, we will have wrong global offset.
				// To Prevent we have this flag to try to makeit right.
				if(!_finalCamera.HasGlobalOffset)
				{
					_finalCamera.Position = _cameraController.ApplyGlobalOffset(_finalCamera.Position);
					_finalCamera.Eye = _cameraController.ApplyGlobalOffset(_finalCamera.Eye);
				}
				
				_finalCamera.HasGlobalOffset = true;
			}

		}
		else if (_combatStarted && _enemyController.CurrentStage > 0) // Get current desired final transform
		{
			// if not have offset add global offset position 
			// Note: if the cinematic fail to call run the finilize cinematic, we will have wrong global offset.
			// To Prevent we have this flag to try to makeit right.
			SaveCameraTransformData(ref _finalCamera);
		}


        // Any special camera move is stopped before the jump; the move to _finalCamera is left to
        // the coroutine.
        _combatCameraController.ExecuteSpecialStop();
        _cameraController.JumpToTransform(finalStart);
        StartCoroutine(CinematicsMoveCamera(cinematicsData));
    }


	/// <summary>
	/// Stores the combat camera's current transform into the given field. It applies the global
	/// offset unless HasGlobalOffset shows it was already applied, then sets the flag, so a
	/// transform already flagged gets no second offset.
	/// </summary>
	void SaveCameraTransformData(ref CameraTransform cameraToModify)
	{

		// Get current desired final transform
		cameraToModify = _combatCameraController.GetCurrentCameraTransform();
		
		// if not have offset add global offset position 
		// Note: if the cinematic fail to call run the finilize cinematic, we will have wrong global offset.
		// To Prevent we have this flag to try to makeit right.
		if(!cameraToModify.HasGlobalOffset)
		{
			cameraToModify.Position = _cameraController.ApplyGlobalOffset(cameraToModify.Position);
			cameraToModify.Eye = _cameraController.ApplyGlobalOffset(cameraToModify.Eye);
		}
		
		cameraToModify.HasGlobalOffset = true;
	}

    /// <summary>
    /// Reads _finalCamera when the hold ends, not when it starts, so a later change to that field
    /// still takes effect. A skip stops this coroutine before the move.
    /// </summary>
    IEnumerator CinematicsMoveCamera(EnemyFightStyleData.EnemyCinematicsData cinematicsData)
    {
        yield return new WaitForSeconds(cinematicsData.CameraAndLight.HoldCameraTime);
        _cameraController.MoveToTransform(_finalCamera, cinematicsData.CameraAndLight.CamSpeed);
    }

    /// <summary>
    /// Intro and stage cinematics end only after both characters report, in any order.
    /// FinishCinematics clears both flags.
    /// </summary>
    void CharacterHasFinishedCinematics(CombatEnums.Character character)
	{
		switch(character)
		{
		case CombatEnums.Character.Player:
			_playerCinematicsFinished = true;
			break;
		case CombatEnums.Character.Enemy:
			_enemyCinematicsFinished = true;
			break;
		}
		
		if (_playerCinematicsFinished && _enemyCinematicsFinished)
		{
			FinishCinematics();
		}
	}
	
    /// <summary>
    /// Raised by the player's recover-from-dead state. It restores the GUI after one second,
    /// enables the buttons and clears the cinematic flag so pausing works again.
    /// </summary>
    void FinishReviveCinematics()
    {
        StartCoroutine(SetCinematicsGui(false, false, 1f, true));
        _guiController.EnableButtons(true);
        _cinematicsStarted = false;
    }

    /// <summary>
    /// Clears the cinematic and character flags before branching, so the next cinematic starts
    /// clean.
    /// </summary>
    void FinishCinematics()
	{

        _cinematicsStarted = false;
        _playerCinematicsFinished = false;
        _enemyCinematicsFinished = false;

        // Before the fight: the prepare coroutine starts, the strip is hidden and text feedback
        // returns. During the fight: CombatResume runs, and the GUI returns after one second, or
        // at once if skipped.
        if (!_combatStarted)
        {
            StartCoroutine(CombatPrepare(_cinematicsSkiped));
            _guiController.EnableCinematicsStrip(false, false);
            _textFbController.Enable(true);
        }
        else
        {
            CombatResume();
            if (!_cinematicsSkiped)
            {
                StartCoroutine(SetCinematicsGui(false, false, 1f, true));
            }
            else
            {
                // Three bools select the immediate wrapper overload.
                SetCinematicsGui(false, false, true);
            }
        }
	}

	protected void SetupCinematic(Cinematic cinematic)
	{
	}
	
	
	protected void RestoreScene(Cinematic cinematic)
	{
	}
	
	#endregion

	#region Victory / Lost / Died

	/// <summary>
	/// Victory entry from the player controller. It marks the combat ended (blocking pause, skip
	/// and back), hides the GUI, stops the special and perfect-break cameras and jumps to the
	/// victory start view converted to the current world position. It then starts three coroutines
	/// side by side: camera move, reward feedback and victory sound.
	/// </summary>
	void PlayerVictory(PlayerVictoryStageData victoryStageData, string enemyId, WorldMapActData.CombatData.EventMasteryLevel mastery)
	{
		_textFbController.HideAttackNow();
		_combatEnded = true;

		// disable action buttons
		SetCinematicsGui(true, false);
		
		_combatCameraController.ExecuteSpecialStop();
        _combatCameraController.ExecutePerfectBreakStop();

        // jump to intermediate camera position
        CameraTransform finalCameraFrom = victoryStageData.VictoryFromCamera.Clone();
		finalCameraFrom.Position = _cameraController.ApplyGlobalOffset(finalCameraFrom.Position);
		finalCameraFrom.Eye = _cameraController.ApplyGlobalOffset(finalCameraFrom.Eye);
        finalCameraFrom.Position = ConvertCameraTransformPositionToCurrentWorldPosition(finalCameraFrom, true);
        finalCameraFrom.Eye = ConvertCameraTransformPositionToCurrentWorldPosition(finalCameraFrom, false);
        finalCameraFrom.HasGlobalOffset = true;

		_cameraController.JumpToTransform(finalCameraFrom);
		StartCoroutine(MoveToPlayerVictoryCamera(victoryStageData));
		
		StartCoroutine(ShowPlayerVictoryFeedback(victoryStageData, enemyId));

        StartCoroutine(PlayVictorySFX(victoryStageData));
	}

	/// <summary>
	/// After HoldCameraTime, _finalCamera is replaced by the converted victory end view and the
	/// camera moves there at CamSpeed.
	/// </summary>
	IEnumerator MoveToPlayerVictoryCamera(PlayerVictoryStageData victoryStageData)
	{
		yield return new WaitForSeconds(victoryStageData.HoldCameraTime);
		_finalCamera = victoryStageData.VictoryToCamera.Clone();

        _finalCamera.Position = _cameraController.ApplyGlobalOffset(_finalCamera.Position);
        _finalCamera.Eye = _cameraController.ApplyGlobalOffset(_finalCamera.Eye);
        _finalCamera.Position = ConvertCameraTransformPositionToCurrentWorldPosition(_finalCamera, true);
        _finalCamera.Eye = ConvertCameraTransformPositionToCurrentWorldPosition(_finalCamera, false);
        _finalCamera.HasGlobalOffset = true;

		_cameraController.MoveToTransform(_finalCamera, victoryStageData.CamSpeed);
	}
	
	/// <summary>
	/// After ShowVictoryWindowTime, it computes and grants the victory rewards, builds the reward
	/// cards, shows the feedback, then the result window, and saves. The replay check and
	/// GetRewards run before EventOnCombatEnd is raised, and all profile additions happen before
	/// either window appears.
	/// </summary>
	IEnumerator ShowPlayerVictoryFeedback(PlayerVictoryStageData victoryStageData, string enemyId)
	{
		yield return new WaitForSeconds(victoryStageData.ShowVictoryWindowTime);

        _guiController.EnableCinematicsStrip(false, false);
        _guiController.SetVisible(false);
        _textFbController.Enable(false);

		bool isCombatReplay = IsCombatReplay();
		RewardInfo rewardInfo = GetRewards(true);
		if(EventOnCombatEnd != null)
		{
			EventOnCombatEnd(rewardInfo.MasteryLevel, true);
		}
		// The victory feedback flag is true only for mastery LevelThree.
		if(EventPlayerVictoryFeedback != null)
		{
            bool isMasteryLevelThree;
            if (rewardInfo.MasteryLevel == WorldMapActData.CombatData.EventMasteryLevel.LevelThree)
            {
                isMasteryLevelThree = true;
            }
            else
            {
                isMasteryLevelThree = false;
            }
			EventPlayerVictoryFeedback(enemyId, isMasteryLevelThree, _perkController);
		}
        // Quest rewards are fetched once and used twice: summed into data here and split into
        // cards below.
        RewardCardData[] rewardCardData = QuestsManager.Instance.GetQuestsReward();

		ResultVictoryData data = new ResultVictoryData();

		//mulitplier
		float scoreMultiplier = _playerProfile.GetScMultiplier();
		float xpMultiplier = _playerProfile.GetXpMultiplier();
		
		// Adds up quest XP and both currencies. An item counts only if not already owned, and when
		// several quests carry such items, the last one overwrites QuestItemReward.
		if(rewardCardData != null && rewardCardData.Length> 0)
		{
			for (int i = 0; i < rewardCardData.Length; i++) 
			{
				if(rewardCardData[i] != null && data != null)
				{
					if(rewardCardData[i].RewardData.XP != 0)
					{
						data.QuestXpReward+= rewardCardData[i].RewardData.XP;
					}
					
					if(rewardCardData[i].RewardData.SoftCurrency != 0)
					{
						data.QuestScReward += rewardCardData[i].RewardData.SoftCurrency;
					}
					
					if(rewardCardData[i].RewardData.HardCurrency != 0)
					{
						data.QuestHcReward += rewardCardData[i].RewardData.HardCurrency;
					}
					
					if(rewardCardData[i].RewardData.Item != null && !_playerProfile.PlayerInventory.HasEquippableItem(rewardCardData[i].RewardData.Item))
					{
						data.QuestItemReward = rewardCardData[i].RewardData.Item;
					}
				}
			}
		}

		data.Profile = _playerProfile;

		// Each part is multiplied and truncated on its own. Example: BaseSc 45 with multiplier 1.5
		// gives 67, and MasterySc 15 gives 22.
		data.BaseSoftCurrencyReward = (int)(rewardInfo.BaseSc * scoreMultiplier);
		data.BaseXpReward = (int)(rewardInfo.BaseXp  * xpMultiplier);

		data.MasterySoftCurrencyBonus = (int)(rewardInfo.MasterySc * scoreMultiplier);
		data.MasteryXpBonus = (int)(rewardInfo.MasteryXp  * xpMultiplier);
		data.MasteryPerformance = rewardInfo.MasteryPerformanceFactor;
		data.MasteryLevel = rewardInfo.MasteryLevel;

		data.EquipmentSoftCurrencyBonus = (int)(rewardInfo.BonusSc * scoreMultiplier);
		data.EquipmentXpBonus = (int)(rewardInfo.BonusXp * xpMultiplier);
		
		// The battle item is granted only if the inventory does not already have it.
		if(rewardInfo.Item != null && !_playerProfile.PlayerInventory.HasEquippableItem(rewardInfo.Item))
		{
			data.ItemReward = rewardInfo.Item;
		}

		data.CurrentSc = _playerProfile.CurrentSoftCurrency;
		data.CurrentXp = _playerProfile.CurrentXp;
		data.CurrentLevel = _playerProfile.CurrentLevel;


		// The level-up camera callback travels with the result data.
		data.LevelUpEvent = LevelUpCameraAdjust;
        
        // Distance value from the world map, used below as the nerf table index.
        int distFromLastBattle = WorldMapManager.Instance.GetDistanceFromLastBattle();
        
        float xpNerfFactor = 1;
        float scNerfFactor = 1;

		if(WorldMapManager.Instance != null)
        {
			// For non-side battles, the nerf table row at that distance is used, clamped to the
			// last row; table values are percentages divided by 100. Example: distance 5 with a
			// 3-row table uses row 2, and an XpNerf of 40 gives a factor of 0.4. Side battles are
			// nerfed only when replayed; otherwise both factors stay 1.
			if(WorldMapManager.Instance.CurrentEventData.EventType != WorldMapEventData.WorldMapEventType.SideBattle)
			{
				if(distFromLastBattle > _playerProfile.NerfTable.Table.Length -1)
				{
					xpNerfFactor = (_playerProfile.NerfTable.Table[_playerProfile.NerfTable.Table.Length-1].XpNerf/100.0f);
					scNerfFactor = (_playerProfile.NerfTable.Table[_playerProfile.NerfTable.Table.Length-1].ScNerf/100.0f);
				}
				else
				{
					xpNerfFactor = (_playerProfile.NerfTable.Table[distFromLastBattle].XpNerf/100.0f);
					scNerfFactor = (_playerProfile.NerfTable.Table[distFromLastBattle].ScNerf/100.0f);
				}
			}
			else if(isCombatReplay)
			{
				// The optional-battle nerf values are used as factors directly, without the
				// division by 100.
				xpNerfFactor = _playerProfile.XpOptionalBattleNerf;
                scNerfFactor = _playerProfile.ScOptionalBattleNerf;
			}
        }

        // Example: BaseXpReward 120, MasteryXpBonus 30, EquipmentXpBonus 10 and FansXpBonus 0 with
        // a nerf of 0.5 give tempXp 80 and totalXp 80. A PerkBaseXpBonus of 0.06 then gives 4.8,
        // which Ceil rounds up to a perk bonus of 5.
        float tempXp = (data.BaseXpReward + data.MasteryXpBonus + data.EquipmentXpBonus + data.FansXpBonus) * xpNerfFactor;
        int totalXp = (int)tempXp;

        float tempPerkXp = tempXp * _playerController.PerkBaseXpBonus;
        int perkXpBonusValue = (int)Mathf.Ceil(tempPerkXp);
        
        // The currency total leaves out the equipment bonus. itemScBonusValue below is instead
        // computed from the nerfed total and rounded up: totalSc 75 with SoftCurrencyBonusFactor
        // 0.1 gives 7.5, so 8.
        float tempSc = (data.BaseSoftCurrencyReward + data.MasterySoftCurrencyBonus + data.FansSoftCurrencyBonus) * scNerfFactor;
        int totalSc = (int)tempSc;

        float tempPerkSc = tempSc * _playerController.PerkBaseScBonus;
        int perkScBonusValue = (int)Mathf.Ceil(tempPerkSc);

		float tempItemScBonus = totalSc * _playerConfig.Stats.SoftCurrencyBonusFactor;
		int itemScBonusValue = (int)Mathf.Ceil(tempItemScBonus);

		// A source label is stored on the singleton caller before the hard-currency addition
		// below.
		FlurryManager.Instance.Caller.HCReceivedSource = "VictoryFeedback";

        // XP granted is the nerfed battle total plus quest XP plus the perk bonus; currency also
        // adds the item bonus. AddRewardItem is called with whatever item fields hold, null
        // included.
        _playerProfile.AddXP(totalXp + data.QuestXpReward + perkXpBonusValue);
		_playerProfile.AddSoftCurrency(totalSc + data.QuestScReward + perkScBonusValue + itemScBonusValue);
		_playerProfile.AddRewardItem(data.ItemReward);
		_playerProfile.AddHardCurrency(data.QuestHcReward, "VictoryFeedback", "CREDIT_IN_GAME_AWARD");
		_playerProfile.AddRewardItem(data.QuestItemReward);


        // Matches the XP added to the profile above. The reported currency total leaves out
        // itemScBonusValue.
        data.RewardXp = totalXp + data.QuestXpReward + perkXpBonusValue;
        FlurryManager.Instance.Caller.CombatEndReward(totalXp + data.QuestXpReward + perkXpBonusValue, totalSc + data.QuestScReward + perkScBonusValue, true);
        AchievementsManager.Instance.CombatEnded(true, _enemyController.EnemyDataWrapper, rewardInfo, isCombatReplay);

        List<AchievementData> achievUnlockeds = AchievementsManager.Instance.GetCurrentUnlockedAchievements();

        // Card order: mastery card first, with an empty Reward, then achievements, the daily bonus
        // boost if any, and per-quest item, hard, soft and XP cards. After those come the battle
        // item, battle currency, battle XP, the item bonus, and the perk currency and perk XP
        // bonuses.
        List<RewardCardData> cardsList = new List<RewardCardData>();
        RewardCardData masteryCard = new RewardCardData();
        Reward masteryReward = new Reward();
        
		masteryCard.RewardName = LocaleManager.GetString(_rewardNameMasteryId);
		masteryCard.IsMasteryCard= true;
		masteryCard.RewardData = masteryReward;

        cardsList.Add(masteryCard);

        foreach (AchievementData achiev in achievUnlockeds)
        {
            RewardCardData tempCard = new RewardCardData();
            Reward tempReward = new Reward();
			tempCard.RewardName = LocaleManager.GetString(_achievementUnlockedId);
            tempCard.RewardIconPrefab = achiev.IconPrefab;
            tempCard.RewardData = tempReward;
            tempCard.RewardDescription = achiev.Title;
            tempCard.IsAchievementCard = true;
            cardsList.Add(tempCard);
        }

        // Check to see if daily bonus boost exists for reward
        Reward dailyBonusReward = WelcomeBackManager.Instance.VerifyBoostReward(true);

        // A null reward means there is no boost card.
        if (dailyBonusReward != null)
        {
            // Store Boost Result view
            RewardCardData dailyBonusRewardCard = new RewardCardData();
			dailyBonusRewardCard.RewardName = LocaleManager.GetString(_dailyBonusBoostId);
            dailyBonusRewardCard.RewardData = dailyBonusReward;

            cardsList.Add(dailyBonusRewardCard);
        }

        // A quest card with several nonzero parts is split into one card per part, each named
        // after the quest card, and each quest card is reported once.
        if (rewardCardData != null && rewardCardData.Length > 0)
		{
			for (int i = 0; i < rewardCardData.Length; i++) 
			{
                if (rewardCardData[i] != null)
				{
                    if(rewardCardData[i].RewardData.Item != null)
                    {						
						// Item quest reward
						RewardCardData tempCard = new RewardCardData();
						Reward tempReward = new Reward();
						tempReward.Item = rewardCardData[i].RewardData.Item;
						tempCard.RewardName =  rewardCardData[i].RewardName;
						tempCard.RewardData = tempReward;
						cardsList.Add(tempCard);						
                    }
				
					if(rewardCardData[i].RewardData.HardCurrency != 0)
					{
						// Hard Currency quest reward
						RewardCardData tempCard = new RewardCardData();
						Reward tempReward = new Reward();
						tempReward.HardCurrency = rewardCardData[i].RewardData.HardCurrency;
						tempCard.RewardName =  rewardCardData[i].RewardName;
						tempCard.RewardData = tempReward;
						cardsList.Add(tempCard);
					}
					
					if(rewardCardData[i].RewardData.SoftCurrency != 0)
					{
						// Soft Currency quest reward
						RewardCardData tempCard = new RewardCardData();
						Reward tempReward = new Reward();
						tempReward.SoftCurrency = rewardCardData[i].RewardData.SoftCurrency;
						tempCard.RewardName =  rewardCardData[i].RewardName;
						tempCard.RewardData = tempReward;
						cardsList.Add(tempCard);
					}
						
					if(rewardCardData[i].RewardData.XP != 0)
					{
						// XP curency quest reward
						RewardCardData tempCard = new RewardCardData();
						Reward tempReward = new Reward();
						tempReward.XP = rewardCardData[i].RewardData.XP;
						tempCard.RewardName =  rewardCardData[i].RewardName;
						tempCard.RewardData = tempReward;
						cardsList.Add(tempCard);
					}
				
                    FlurryManager.Instance.Caller.QuestCompleted(rewardCardData[i]);
				}
			}
		}

		if(data.ItemReward != null)
		{
	        Reward itemReward = new Reward();
			itemReward.Item = data.ItemReward;
	        RewardCardData itemRewardCard = new RewardCardData();
			itemRewardCard.RewardName = LocaleManager.GetString(_battleRewardId);
	        itemRewardCard.RewardData = itemReward;
	        cardsList.Add(itemRewardCard);
		}

		// The battle currency and XP cards show the nerfed totals without quest, perk or item
		// bonuses, which get their own cards.
		if (totalSc > 0)
		{
			Reward scReward = new Reward();
			scReward.SoftCurrency = totalSc;
			RewardCardData scRewardCard = new RewardCardData();
			scRewardCard.RewardName = LocaleManager.GetString(_battleRewardId);
			scRewardCard.RewardData = scReward;
			cardsList.Add(scRewardCard);
		}

		if (totalXp > 0)
		{
			Reward xpReward = new Reward();
			xpReward.XP = totalXp;
			RewardCardData xpRewardCard = new RewardCardData();
			xpRewardCard.RewardName = LocaleManager.GetString(_battleRewardId);
			xpRewardCard.RewardData = xpReward;
			cardsList.Add(xpRewardCard);
		}

		if (itemScBonusValue > 0)
		{
			Reward itemScReward = new Reward();
			itemScReward.SoftCurrency = itemScBonusValue;
			RewardCardData scRewardCard = new RewardCardData();
			scRewardCard.RewardName = "itemBonusReward";
			scRewardCard.RewardData = itemScReward;
			cardsList.Add(scRewardCard);
		}

        if (perkScBonusValue != 0)
        {
            Reward scReward = new Reward();
            scReward.SoftCurrency = perkScBonusValue;
            RewardCardData scRewardCard = new RewardCardData();
            scRewardCard.RewardName = "perkBonus";
            scRewardCard.RewardData = scReward;
            cardsList.Add(scRewardCard);
        }

        if (perkXpBonusValue != 0)
        {
            Reward xpReward = new Reward();
            xpReward.XP = perkXpBonusValue;
            RewardCardData xpRewardCard = new RewardCardData();
            xpRewardCard.RewardName = "perkBonus";
            xpRewardCard.RewardData = xpReward;
            cardsList.Add(xpRewardCard);
        }

        data.CardsList = cardsList;
		
		// The feedback stays for four seconds, then gives way to the result window with the perk
		// data. The save comes last, after all reward additions.
		_resultWindowsController.ShowVictoryFeedback(data);

        yield return new WaitForSeconds(4);

        _resultWindowsController.HideVictoryFeedback();
		_resultWindowsController.ShowResultVictoryWindow(data, _perkController);

        GameManager.Instance.SaveImmediately();
	}
		
	/// <summary>
	/// Uses the level-up view of the first victory stage, offset and rotated like the other victory
	/// views, and jumps to it with a long flash.
	/// </summary>
	private void LevelUpCameraAdjust()
	{
        FlurryManager.Instance.Caller.PlayerLevelUp();
		_effectsController.LongFlash();

        // Always reads index 0, so the player combat data needs at least one victory stage.
        CameraTransform finalCameraFrom = _playerController.PlayerCombatData.Victory.VictoryStageData[0].VictoryLevelUpCamera.Clone();
        finalCameraFrom.Position = _cameraController.ApplyGlobalOffset(finalCameraFrom.Position);
        finalCameraFrom.Eye = _cameraController.ApplyGlobalOffset(finalCameraFrom.Eye);
        finalCameraFrom.Position = ConvertCameraTransformPositionToCurrentWorldPosition(finalCameraFrom, true);
        finalCameraFrom.Eye = ConvertCameraTransformPositionToCurrentWorldPosition(finalCameraFrom, false);
        finalCameraFrom.HasGlobalOffset = true;

        _cameraController.JumpToTransform(finalCameraFrom);
	}

#region Revive

    /// <summary>
    /// Second-chance revive. It reopens the fight as started and not ended, marks a cinematic as
    /// running (blocking pause and back), refills HP and stamina to their totals, refreshes the
    /// bars, puts both characters into their revive states, saves, and runs the revive camera
    /// sequence.
    /// </summary>
    public void RevivePlayer()
    {
		_textFbController.HideAttackNow();
		SetCinematicsGui(true, false, true);

        _combatEnded = false;
        _combatStarted = true;
        _cinematicsStarted = true;

        // force player to heal up to max
        _playerConfig.Stats.CurrentHp = _playerConfig.Stats.TotalHp;
        _playerConfig.Stats.CurrentStamina = _playerConfig.Stats.TotalStamina;

        // Routed through PlayerHitPointsChanged with a Weak attack type, so the bar refreshes
        // without the strong blink.
        PlayerHitPointsChanged(_playerConfig.Stats.TotalHp, _playerConfig.Stats.TotalHp, CombatEnums.AttackType.Weak);
        _guiController.StaminaChangedHandler(_playerConfig.Stats.CurrentStamina, _playerConfig.Stats.TotalStamina);
		_playerController.StateAttack.ClearDamageTexture();
		_playerController.StateDamage.ReEvalDamageTexture();

        // fill currency values
        _pauseOverlay.FillCurrencyValues();

        // change player and enemy states
        _playerController.RecoverFromDeath();
        _enemyController.PlayerRevived();
        
        // flush data
        GameManager.Instance.SaveImmediately();

        // fade in buttons
        _guiController.EnableButtons(true);
        
        // The default target is the camera saved before the last cinematic or perfect break. If
        // the perfect-break camera is not initialized, a random enemy cinematic's target view
        // replaces it when that view exists. The int overload of Random.Range excludes its upper
        // bound, so the index runs from 0 to Length minus 1.
        CameraTransform targetCamera = _lastCombatCamera.Clone();
        if (!_combatCameraController.IsPerfectBreakCameraInitialized())
        {
            int cinematicIndex = UnityEngine.Random.Range(0, _enemyData.EnemyFightStyle.EnemyCinematics.Length);
            if (_enemyData.EnemyFightStyle.EnemyCinematics[cinematicIndex].CameraAndLight.StageCameraTo != null)
            {
                targetCamera = _enemyData.EnemyFightStyle.EnemyCinematics[cinematicIndex].CameraAndLight.StageCameraTo.Clone();
            }
        }

        StartCoroutine(ExecuteReviveCinematics(targetCamera));

        // hide out of stamina texts and popups
        WindowManager.Instance.CloseAllWindows();
    }

    /// <summary>
    /// Two-stage camera move. First it moves to the recover-from-dead view with stage-1 easing,
    /// checks every frame until MovimentProgress reaches 1, and holds for the stage-1 time; then it
    /// moves to the target view with stage-2 easing. The first view is offset and rotated only when
    /// the perfect-break camera is initialized.
    /// </summary>
    IEnumerator ExecuteReviveCinematics(CameraTransform targetCamera)
    {
        CameraTransform initialCamera = _playerController.PlayerCombatData.RecoverFromDead.RecoverFromDeadCamera.Clone();

        if (_combatCameraController.IsPerfectBreakCameraInitialized())
        {
            initialCamera.Position = _cameraController.ApplyGlobalOffset(initialCamera.Position);
            initialCamera.Eye = _cameraController.ApplyGlobalOffset(initialCamera.Eye);
            initialCamera.Position = ConvertCameraTransformPositionToCurrentWorldPosition(initialCamera, true);
            initialCamera.Eye = ConvertCameraTransformPositionToCurrentWorldPosition(initialCamera, false);
            initialCamera.HasGlobalOffset = true;
        }

        _cameraController.MoveToTransform(initialCamera, new EasyInOut(_playerController.PlayerCombatData.RecoverFromDead.CameraMaxVelocityStage1,
                                                                       _playerController.PlayerCombatData.RecoverFromDead.CameraAccelerationStage1,
                                                                       _playerController.PlayerCombatData.RecoverFromDead.CameraDecelerationStage1));

        // wait camera interpolation to finish 
        while (_cameraController.MovimentProgress < 1)
        {
            yield return null;
        }
        yield return new WaitForSeconds(_playerController.PlayerCombatData.RecoverFromDead.HoldCameraTimeStage1);

        _cameraController.MoveToTransform(targetCamera,
                                          new EasyInOut(_playerController.PlayerCombatData.RecoverFromDead.CameraMaxVelocityStage2,
                                                        _playerController.PlayerCombatData.RecoverFromDead.CameraAccelerationStage2,
                                                        _playerController.PlayerCombatData.RecoverFromDead.CameraDecelerationStage2));
    }

#endregion

	/// <summary>
	/// Lost path: ends the combat, hides the GUI and leads to the second-chance window through
	/// ShowPlayerLostFeedback.
	/// </summary>
	void PlayerLost(PlayerLostStageData lostStageData, string enemyId)
	{
		_combatEnded = true;
		SetCinematicsGui(true, false);
		StartCoroutine(ShowPlayerLostFeedback(lostStageData));
	}
	
	/// <summary>
	/// Final death after the countdown: hides the GUI and runs the defeat feedback, which ends in
	/// EndCombat.
	/// </summary>
	void PlayerDied(PlayerDeadStageData deadStageData)
	{
        SetCinematicsGui(true, false);
		StartCoroutine(ShowPlayerDeadFeedback(deadStageData));
	}
	
	/// <summary>
	/// Timeline: hold, then wait PlayDefeatSfxTime and jump to the lost view, wait
	/// ShowSecondChanceWindow, hide the strip and text feedback, wait one more second, then show
	/// only the life bars and the second-chance window with the quests won so far.
	/// </summary>
	IEnumerator ShowPlayerLostFeedback(PlayerLostStageData lostStageData)
	{
        yield return new WaitForSeconds(lostStageData.HoldCameraTime);

        CameraTransform finalLostCamera = lostStageData.LostCamera.Clone();

        // The lost view has three cases. With a nonzero perfect-break angle it is offset and
        // rotated around the enemy; otherwise, with the perfect-break camera initialized, it is
        // only offset; otherwise it is used as stored.
        if (_playerController.CurrentPerfectBreakAngle() != 0)
        {
            finalLostCamera.Position = _cameraController.ApplyGlobalOffset(finalLostCamera.Position);
            finalLostCamera.Eye = _cameraController.ApplyGlobalOffset(finalLostCamera.Eye);
            finalLostCamera.Position = ConvertCameraTransformPositionToCurrentWorldPosition(finalLostCamera, true);
            finalLostCamera.Eye = ConvertCameraTransformPositionToCurrentWorldPosition(finalLostCamera, false);
            finalLostCamera.HasGlobalOffset = true;
        }

        // remove global offset on the same case as victory stage
        else if(_combatCameraController.IsPerfectBreakCameraInitialized())
        {
            finalLostCamera.Position = _cameraController.ApplyGlobalOffset(finalLostCamera.Position);
            finalLostCamera.Eye = _cameraController.ApplyGlobalOffset(finalLostCamera.Eye);
            finalLostCamera.HasGlobalOffset = true;
        }

        yield return new WaitForSeconds(lostStageData.PlayDefeatSfxTime);
        _cameraController.JumpToTransform(finalLostCamera);
        
        yield return new WaitForSeconds(lostStageData.ShowSecondChanceWindow);
        
		// disable action buttons
		_guiController.EnableCinematicsStrip(false, false);
        _textFbController.Enable(false);

	    yield return new WaitForSeconds(1.0f);

        _guiController.SetVisible(false);
        _guiController.SetEnemyLifeBarVisible(true);
        _guiController.SetPlayerLifeBarVisible(true);

        _resultWindowsController.ShowSecondChanceWindow(_questWonDuringCombat, _playerProfile);
    }
	
	/// <summary>
	/// Same three-case view choice as the lost path, but the camera moves at CamSpeed instead of
	/// jumping, and the lose sound plays here if assigned. After ShowDefeatWindow and one more
	/// second, EndCombat shows the defeat window.
	/// </summary>
	IEnumerator ShowPlayerDeadFeedback(PlayerDeadStageData deadStageData)
	{
		yield return new WaitForSeconds(deadStageData.HoldCameraTime);

        CameraTransform finalLostCamera = deadStageData.DeadCamera.Clone();

        if (_playerController.CurrentPerfectBreakAngle() != 0)
        {
            finalLostCamera.Position = _cameraController.ApplyGlobalOffset(finalLostCamera.Position);
            finalLostCamera.Eye = _cameraController.ApplyGlobalOffset(finalLostCamera.Eye);
            finalLostCamera.Position = ConvertCameraTransformPositionToCurrentWorldPosition(finalLostCamera, true);
            finalLostCamera.Eye = ConvertCameraTransformPositionToCurrentWorldPosition(finalLostCamera, false);
            finalLostCamera.HasGlobalOffset = true;
        }
        
        // remove global offset on the same case as victory stage
        else if(_combatCameraController.IsPerfectBreakCameraInitialized())
        {
            finalLostCamera.Position = _cameraController.ApplyGlobalOffset(finalLostCamera.Position);
            finalLostCamera.Eye = _cameraController.ApplyGlobalOffset(finalLostCamera.Eye);
            finalLostCamera.HasGlobalOffset = true;
        }

		_cameraController.MoveToTransform(finalLostCamera, deadStageData.CamSpeed);

        if (_sfxLose != null)
        {
            SoundManager.Instance.PlaySoundEffect(_sfxLose);
        }

		yield return new WaitForSeconds(deadStageData.ShowDefeatWindow);
		
		// disable action buttons
		_guiController.EnableCinematicsStrip(false, false);
		_textFbController.Enable(false);
		
		yield return new WaitForSeconds(1.0f);

		_guiController.SetVisible(false);

		EndCombat();
	}
	#endregion

	#region LifeBars

	/// <summary>
	/// A Strong attack makes the player bar blink strongly; any other type updates it normally.
	/// </summary>
	void PlayerHitPointsChanged (float currentHitPoints, float maxHitPoints, CombatEnums.AttackType attackType)
	{
		bool strongBlink = false;
		
		if (attackType == CombatEnums.AttackType.Strong)
		{
			strongBlink = true;
		}
		
		_guiController.PlayerLifeBarChanged(currentHitPoints, maxHitPoints, strongBlink);
	}
	
	/// <summary>
	/// Current equal to maximum, compared exactly, is treated as a fresh bar, which is set up again
	/// for that maximum instead of animated. Example: a report of 500 of 500 resets the bar, while
	/// 480 of 500 updates it, blinking strongly for a Strong attack.
	/// </summary>
	void EnemyHitPointsChanged (float currentHitPoints, float maxHitPoints, CombatEnums.AttackType attackType)
	{
		if(currentHitPoints == maxHitPoints)
		{
			_guiController.SetupEnemyEnergyBar(maxHitPoints);
		}
		else
		{
			bool strongBlink = false;
			
			if (attackType == CombatEnums.AttackType.Strong)
			{
				strongBlink = true;
			}
			
			_guiController.EnemyLifeBarChanged(currentHitPoints, maxHitPoints, strongBlink);
		}
	}
	
    /// <summary>
    /// Forwards the enemy's quick-time slash request, with its duration and direction, to the GUI.
    /// </summary>
    void StartPerfectBreakRandomQteSlash(float duration, CombatEnums.Direction direction)
    {
        _guiController.StartPerfectBreakRandomQteSlash(duration, direction);
    }

    /// <summary>
    /// Sets the global Time.timeScale back to 1, which affects every time-scaled system in the
    /// scene, not only the perfect break.
    /// </summary>
    void EndPerfectBreakQte()
    {
        Time.timeScale = 1f;
        _guiController.EndPerfectBreakQte();
    }

    /// <summary>
    /// Shows perfect-break text and adds to the count read through GetNumberOfPerfectBreak.
    /// </summary>
    void EventStartPerfectBreak()
    {
        _textFbController.PerfectBreak();
        _numberOfPerfectBreak++;
    }
	
	#endregion LifeBars

    /// <summary>
    /// Places a point on a horizontal circle around the enemy. The radius comes from the argument,
    /// or, when it is zero or negative, from the horizontal distance between p (taken at the
    /// enemy's height) and the enemy. The local names are swapped against the axes: xPos is radius
    /// times cos plus the enemy's z and becomes z, and zPos is radius times sin plus the enemy's x
    /// and becomes x. This matches the Atan2(dx, dz) angle from the caller, and p's y is kept.
    /// </summary>
    private Vector3 GetWayPoint(float playerAngle, Vector3 p, float radius)
    {
        //Calculation
        float angle = playerAngle * Mathf.Deg2Rad;

        // get current enemy position
        Transform enemyTransform = _enemyController.GetEnemyTransform();

        // calculate distance if not set
        if (radius <= 0.0f)
        {
            radius = Vector3.Distance(new Vector3(p.x, enemyTransform.position.y, p.z), enemyTransform.position);
        }
        
        // calulcate new x, z based on new angle
        float xPos = radius * Mathf.Cos(angle);
        float zPos = radius * Mathf.Sin(angle);

        // offset zero position
        xPos += enemyTransform.position.z;
        zPos += enemyTransform.position.x;

        // return new position
        Vector3 pos = new Vector3(zPos, p.y, xPos);
        return pos;
    }

    /// <summary>
    /// Rotates a stored camera position or eye around the enemy by the player's current
    /// perfect-break angle. Example: enemy at the origin and point (3, 0, 4) give radius 5 and
    /// angle Atan2(3, 4), about 36.87 degrees. With an angle of 0 the point stays (3, 0, 4); with
    /// 53.13 the total is 90 degrees, so the result is (5, 0, 0).
    /// </summary>
    private Vector3 ConvertCameraTransformPositionToCurrentWorldPosition(CameraTransform cameraTransform, bool isPosition)
    {
        Vector3 positionToConvert = Vector3.zero;

        if (isPosition)
        {
            positionToConvert = cameraTransform.Position;
        }
        else
        {
            positionToConvert = cameraTransform.Eye;
        }

        // Calculations
        float radius = Vector3.Distance(positionToConvert, _enemyController.GetEnemyTransform().position);
        
        // Calculate the angle
        float angle = Mathf.Atan2(positionToConvert.x - _enemyController.GetEnemyTransform().position.x, positionToConvert.z - _enemyController.GetEnemyTransform().position.z) * Mathf.Rad2Deg;
        
        // Camera needs to follow the current pivot angle
        angle += _playerController.CurrentPerfectBreakAngle();

        // Get the new pos
        return GetWayPoint(angle, positionToConvert, radius);
    }

    #region victory/ant lose feedbacks
    /// <summary>
    /// Waits the same ShowVictoryWindowTime as the victory feedback, so the sound starts with the
    /// reward display. With no clip assigned, it only yields once.
    /// </summary>
    private IEnumerator PlayVictorySFX(PlayerVictoryStageData victoryStageData)
    {
        if (_sfxVictory != null)
        {
            yield return new WaitForSeconds(victoryStageData.ShowVictoryWindowTime);
            SoundManager.Instance.PlaySoundEffect(_sfxVictory);
        }
        else
        {
            yield return null;
        }
    }
    #endregion

    /// <summary>
    /// Raised by the prepare controller. It toggles the player bar, the three potion buttons and
    /// the two buff icons, but not the enemy bar.
    /// </summary>
    private void ChangeHudVisibility(bool visible)
    {
        _guiController.SetPlayerLifeBarVisible(visible);

        _guiController.SetPotionButtonVisible(ItemPotion.PotionType.Health, visible);
        _guiController.SetPotionButtonVisible(ItemPotion.PotionType.AttackPowerBuff, visible);
        _guiController.SetPotionButtonVisible(ItemPotion.PotionType.StaminaBuff, visible);

        _guiController.SetBuffIconRender(ItemPotion.PotionType.AttackPowerBuff, visible);
        _guiController.SetBuffIconRender(ItemPotion.PotionType.StaminaBuff, visible);
    }

	/// <summary>
	/// EndCombat hides both bars with this before the defeat window.
	/// </summary>
	public void SetLifeBarsVisibility(bool visible)
	{
		_guiController.SetPlayerLifeBarVisible(visible);
		_guiController.SetEnemyLifeBarVisible(visible);

	}
	#region Unload

    /// <summary>
    /// Teardown when leaving combat. It removes the singleton handlers added in Start, the caller
    /// group only while its manager still exists, and both quest-completed handlers. It then clears
    /// cross references and model spawners on both characters and destroys the controllers, the
    /// perks overlay, the result windows and finally the spawned player and enemy objects.
    /// </summary>
    public void ClearMemory()
    {
        if (FlurryManager.Instance != null)
        {
            // removing listeners from the lambda functions in FlurryManager.cs
            EventStartCombat -= FlurryManager.Instance.Caller.StartCombat;
            EventOnCombatEnd -= FlurryManager.Instance.Caller.EndCombat;
            if (_pauseOverlay != null)
            {
                _pauseOverlay.EventSurrender -= FlurryManager.Instance.Caller.CombatSurrender;
            }
            if (_playerController != null)
            {
                _playerController.EventVictory -= FlurryManager.Instance.Caller.PlayerVictory;
                _playerController.EventLost -= FlurryManager.Instance.Caller.PlayerLost;
                _playerController.EventRegularBlockSuccessful -= FlurryManager.Instance.Caller.PlayerRegularBlockSuccessful;
                _playerController.EventRegularBlockFailed -= FlurryManager.Instance.Caller.PlayerRegularBlockFailed;
                _playerController.EventLastAttackBlockSuccessful -= FlurryManager.Instance.Caller.PlayerLastAttackBlockSuccessful;
                _playerController.EventLastAttackBlockFailed -= FlurryManager.Instance.Caller.PlayerLastAttackBlockFailed;
                _playerController.EventOutOfStamina -= FlurryManager.Instance.Caller.PlayerOutOfStamina;
                _playerController.EventRegularDodgeSuccessful -= FlurryManager.Instance.Caller.PlayerRegularDodgeSuccessful;
                _playerController.EventRegularDodgeFailed -= FlurryManager.Instance.Caller.PlayerRegularDodgeFailed;
                _playerController.EventLastAttackDodgeSuccessful -= FlurryManager.Instance.Caller.PlayerLastAttackDodgeSuccessful;
                _playerController.EventLastAttackDodgeFailed -= FlurryManager.Instance.Caller.PlayerLastAttackDodgeFailed;
                _playerController.EventRegularParrySuccessful -= FlurryManager.Instance.Caller.PlayerRegularParrySuccessful;
                _playerController.EventRegularParryFailed -= FlurryManager.Instance.Caller.PlayerRegularParryFailed;
                _playerController.EventLastAttackParrySuccessful -= FlurryManager.Instance.Caller.PlayerLastAttackParrySuccessful;
                _playerController.EventLastAttackParryFailed -= FlurryManager.Instance.Caller.PlayerLastAttackParryFailed;
                _playerController.EventScratch -= FlurryManager.Instance.Caller.PlayerScratchSuccessful;
                _playerController.EventAttackMissed -= FlurryManager.Instance.Caller.PlayerScratchFailed;
                _playerController.EventRegularAttack -= FlurryManager.Instance.Caller.PlayerRegularAttack;
                _playerController.EventAttackBlocked -= FlurryManager.Instance.Caller.PlayerAttackBlocked;
                _playerController.EventLastAttack -= FlurryManager.Instance.Caller.PlayerLastAttack;
                _playerController.EventSpecialAttack -= FlurryManager.Instance.Caller.PlayerSpecialAttack;
                _playerController.EventStartPerfectBreak -= FlurryManager.Instance.Caller.PlayerPerfectBreak;
                _playerController.EventPerfectBreakFailed -= FlurryManager.Instance.Caller.PlayerPerfectBreakFailed;
                _playerController.EventPotionPressed -= FlurryManager.Instance.Caller.PlayerPotion;
            }
            // Reached through the result windows object, which is still alive here because it is
            // destroyed further down.
            SecondChanceWindowController scw = _resultWindowsController.gameObject.GetComponent<SecondChanceWindowController>();
            if (scw != null)
            {
                scw.EventRevivePlayer -= FlurryManager.Instance.Caller.CombatContinue;
            }
            if (_perkController != null)
            {
                _perkController.PerksOverlayController.EventOverlayShow -= FlurryManager.Instance.Caller.BattlePrepPerks;
            }

        }

		// Both handlers are removed so the QuestsManager singleton no longer calls into this
		// scene's objects.
		QuestsManager.Instance.EventQuestCompleted -= _popupFbController.ShowQuestPopup;
		QuestsManager.Instance.EventQuestCompleted -= QuestCompleted;

        if (_enemyController != null)
        {
            // Model spawner memory and cross references are cleared before the controller is
            // destroyed.
            _enemyController.EnemyModelSpawner.ClearMemory();
            _enemyController.PlayerController = null;
            _enemyController.SoundController = null;
            // Destroy(NULL) causes exception
            Utils.SafeDestroy(_enemyController);
        }
        _enemyController = null;

        if (_playerController != null)
        {
            _playerController.ModelSpawner.ClearMemory();
            _playerController.EnemyController = null;
            _playerController.SoundController = null;
            // Destroy(NULL) causes exception
            Utils.SafeDestroy(_playerController);
        }
        _playerController = null;

        if (_perkController != null)
        {
            // The perk controller releases its own data before its overlay and itself are
            // destroyed.
            _perkController.ClearMemory();
            // Destroy(NULL) causes exception
            Utils.SafeDestroy(_perkController.PerksOverlayController);
            Utils.SafeDestroy(_perkController);
        }
        _perkController = null;

        if (_resultWindowsController != null)
        {
            // The result windows release their data before being destroyed.
            _resultWindowsController.ClearMemory();
            // Destroy(NULL) causes exception
            Utils.SafeDestroy(_resultWindowsController);
        }
        _resultWindowsController = null;

        // Destroy(NULL) causes exception
        Utils.SafeDestroy(_enemy);
        // The spawned GameObjects are destroyed last, after their components' references have been
        // cleared.
        Utils.SafeDestroy(_player);
    }
	#endregion
}
