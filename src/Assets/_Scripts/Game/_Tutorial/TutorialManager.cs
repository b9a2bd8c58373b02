/*
 * Runs the game's tutorials as a state machine of tutorial states, driven by GameManager state
 * changes and combat events. Init must be called with the player inventory to subscribe to
 * GameManager's events. Start builds the machine and Update ticks it every frame. When a game
 * state is entered, the scene controllers are looked up by object name and a tutorial state is
 * chosen from the saved progress flags. At combat start, the combat sub-controllers are cached and
 * a combat tutorial is picked by enemy id. Leaving any game state resets to StateNone and drops
 * every cached reference, and Save and Load persist the seven progress flags.
 */
using UnityEngine;

/// <summary>
/// Class that manage flow of the Tutorial
/// </summary>
public class TutorialManager : MonoBehaviour 
{
	#region Base State
	/// <summary>
	/// Common base for tutorial states; its Init only forwards the owner and machine to Fsm's
	/// StateBase.
	/// </summary>
	public class TutorialState : Fsm<TutorialManager>.StateBase
	{		
		public override void Init( TutorialManager owner, Fsm<TutorialManager> fsm)
		{
			base.Init(owner, fsm);
		}
	}
	#endregion

	#region Variables

	/// <summary>
	/// Save keys, one per progress flag below; Save writes and Load reads the same seven keys.
	/// </summary>
	private const string SAVE_TAG_FIRST_PLAY							= "FirstPlay";
	private const string SAVE_TAG_SECOND_TUTORIAL_FIRST_TIME			= "SecondTutorialFirstTime";
	private const string SAVE_TAG_FINISHED_COMBAT_BEFORE_STORE_TUTORIAL	= "FinishedCombatBeforeStoreTutorial";
	private const string SAVE_TAG_FINISHED_STORE_TUTORIAL				= "FinishedStoreTutorial";
	private const string SAVE_TAG_FINISHED_FIRST_TIME_POTION_TUTORIAL	= "FinishedFirstTimePotionTutorial";
	private const string SAVE_TAG_FINISHED_FLAG_TUTORIAL				= "FinishedFlagTutorial";
	private const string SAVE_TAG_FINISHED_COMBAT_TUTORIAL				= "FinishedCombatTutorial";

	/// <summary>
	/// When false, no tutorial state is ever selected on entering a game state or starting a
	/// combat, and CombatEnd clears _secondTutorialFirstTime on any victory.
	/// </summary>
	public bool						_enableTutorial;
	public ItemConsumablePack		_tutorialPotion;

	/// <summary>
	/// Cached scene controllers, filled on entering the matching game state or copied from the
	/// combat controller in StartCombatTutorial; they are null outside that state once ClearMemory
	/// or CombatEnd runs.
	/// </summary>
	private CombatController		_combatController;
	private CombatTime				_combatTime;
	private	EnemyController			_enemyController;
	private	PlayerController		_playerController;
	private PlayerInventory			_playerInventory;
	private	CombatCameraController	_combatCameraController;
	private	GameManager				_gameManager;
	private WorldMapManager			_worldMapManager;
	private	WorldMapUIController	_worldMapUIController;
	private WorldMapController		_worldMapController;
	private	QuestsUIController		_questUIController;
	private WorldMapCameraController _worldMapCameraController;
	private	GuiController			_guiController;
	private	InputController			_inputController;
	private TextFeedbackCombatController _textFeedbackCombatController;
	private StoreController			_storeController;
	private StatsController			_statsController;

	/// <summary>
	/// Combat entries 0 to 4 hold the enemy ids that SelectCombatTutorialState compares in order;
	/// an enemy matching none of them reads all five entries.
	/// </summary>
	public TutorialData				_tutorialData;
	
	/// <summary>
	/// Defaults for a new game; Load overwrites all seven flags.
	/// </summary>
	private bool					_firstPlay = true;
	private bool					_secondTutorialFirstTime = true;
	private bool					_finishedCombatBeforeStoreTutorial = false;
	private bool					_finishedStoreTutorial			= false;
	private bool					_finishedFirstTimeOnPotionTutorial = false;
	private bool					_finishedFlagTutorial			= false;
	private bool					_finishedCombatTutorial			= false;

	/// <summary>
	/// Created in InitStateMachine, so it is null until Start has run.
	/// </summary>
	Fsm<TutorialManager> 			_fsm;
	public TutorialStateNone		_stateNone;
	public TutorialStateFirstStartUp _stateFirstStartUp;
	public TutorialStateStore01		_stateStore01;
	public TutorialStateStore02		_stateStore02;
	public TutorialStateFlag01		_stateFlag01;
	public TutorialStateCombatBlock			_stateCombatBlock;
	public TutorialStateCombatPotion		_stateCombatPotion;
	public TutorialStateCombatDodge			_stateCombatDodge;
	public TutorialStateCombatComboSpecialAttack _stateCombatComboSpecialAttack;
	public TutorialStateCombatParry			_stateCombatParry;

	/// <summary>
	/// Accessors over the cached fields; the controller ones return null whenever the game state
	/// that fills them is not active.
	/// </summary>
	public TutorialData TutorialData
	{ get { return _tutorialData; } }

	public CombatController CombatController
	{ get { return _combatController; } }

	public CombatTime CombatTimeWrapper
	{ get { return _combatTime; } }

	public EnemyController EnemyControllerWrapper
	{ get { return _enemyController; } }
		
	public PlayerController PlayerControllerWrapper
	{ get { return _playerController; } }

	public CombatCameraController CombatCameraControllerWrapper
	{ get { return _combatCameraController; } }

	public GameManager GameManagerWrapper
	{
		get {return _gameManager;}
	}

	public WorldMapManager WorldMapManagerWrapper
	{
		get { return _worldMapManager; }
	}

	public WorldMapUIController WorldMapUIControllerWrapper
	{
		get {return _worldMapUIController;}
	}

	public WorldMapController WorldMapControllerWrapper
	{
		get { return _worldMapController; }
	}

	public QuestsUIController QuestUIControllerWrapper
	{
		get { return _questUIController; }
	}

	public WorldMapCameraController WorldMapCameraControllerWrapper
	{
		get {return _worldMapCameraController;}
	}

	public GuiController GuiControllerWrapper
	{ get { return _guiController; } }
	
	public InputController InputControllerWrapper
	{ get { return _inputController; } }

	public TextFeedbackCombatController TextFeedbackCombatControllerWrapper
	{ get { return _textFeedbackCombatController; } }
			
	public StoreController StoreControllerWrapper
	{ get { return _storeController; } }
	
	public bool FirstPlay
	{ get { return _firstPlay; } }

	public bool SecondTutorialFirstTime
	{ get { return _secondTutorialFirstTime; } }

	/// <summary>
	/// Setters let other code mark a tutorial as finished; the change is persisted only when Save
	/// next runs.
	/// </summary>
	public bool FinishedStoreTutorial
	{ 
		get{ return _finishedStoreTutorial; }
		set{ _finishedStoreTutorial = value; }
	}

	public bool FinishedFirstTimeOnPotionTutorial
	{ 
		get{ return _finishedFirstTimeOnPotionTutorial; }
		set{ _finishedFirstTimeOnPotionTutorial = value; }
	}

	public bool FinishedFlagTutorial
	{ 
		get{ return _finishedFlagTutorial; }
		set{ _finishedFlagTutorial = value; }
	}

	public bool FinishedCombatTutorial
	{ 
		get{ return _finishedCombatTutorial; }
		set{ _finishedCombatTutorial = value; }
	}

	public ItemConsumablePack TutorialPotion
	{ get { return _tutorialPotion;} }
	
	public TutorialStateNone StateNone
	{ get { return _stateNone; } }
	
	public TutorialStateFirstStartUp StateFirstStartUp
	{ get { return _stateFirstStartUp; } }	

	public TutorialStateStore01 StateStore01
	{ get { return _stateStore01; } }

	public TutorialStateStore02 StateStore02
	{ get { return _stateStore02; } }

	public TutorialStateFlag01 StateFlag01
	{ get { return _stateFlag01; } }

	public TutorialStateCombatBlock StateCombatBlock
	{ get { return _stateCombatBlock; } }

	public TutorialStateCombatPotion StateCombatPotion
	{ get { return _stateCombatPotion; } }

	public TutorialStateCombatDodge StateCombatDodge
	{ get { return _stateCombatDodge; } }

	public TutorialStateCombatComboSpecialAttack StateCombatComboSpecialAttack
	{ get { return _stateCombatComboSpecialAttack; } }

	public TutorialStateCombatParry StateCombatParry
	{ get { return _stateCombatParry; } }

	#endregion

	#region Initialization

	/// <summary>
	/// Init State Machine
	/// </summary>
	public void InitStateMachine()
	{
		// states creation
		_stateNone			= new TutorialStateNone ();
		// Each call replaces all ten state fields with new instances; the array below then hands
		// them to the Fsm, which starts in StateNone.
		_stateFirstStartUp	= new TutorialStateFirstStartUp();
		_stateFlag01		= new TutorialStateFlag01();
		_stateStore01		= new TutorialStateStore01 ();
		_stateStore02		= new TutorialStateStore02 ();
		_stateCombatBlock	            = new TutorialStateCombatBlock();
		_stateCombatPotion	            = new TutorialStateCombatPotion();
		_stateCombatDodge	            = new TutorialStateCombatDodge();
		_stateCombatComboSpecialAttack  = new TutorialStateCombatComboSpecialAttack();
		_stateCombatParry               = new TutorialStateCombatParry();

		// automatic init states
		Fsm<TutorialManager>.StateBase [] states = 
		{
			StateNone, 
			StateFirstStartUp,
			StateFlag01,
			StateStore01,
			StateStore02,
			StateCombatBlock,
			StateCombatPotion,
			StateCombatDodge,
			StateCombatParry,
			StateCombatComboSpecialAttack
		};

		// start state machine
		_fsm = new Fsm<TutorialManager> (this, states, StateNone);
	}
	#endregion

	#region MonoBehaviour functions
	/// <summary>
	/// Start this tutorial to initialization
	/// </summary>
	void Start() 
	{
		// Building the machine here is required because Update ticks _fsm every frame.
		InitStateMachine();
	}

	/// <summary>
	/// On destroy this instance.
	/// </summary>
	void OnDestroy()
	{
		// Guards cover a component destroyed before Init ran or before any combat was entered.
		if(_gameManager != null)
		{
			_gameManager.EventOnEnterState 	-= GameManagerOnEnterState;	
			_gameManager.EventBeforeEnterState -= GameManagerBeforeEnterState;
			_gameManager.EventOnExitState	-= GameManagerOnExitState;	
		}

		if(_combatController != null)
		{
			_combatController.EventStartCombatTutorial -= StartCombatTutorial;
		}
	}
	#endregion

	#region Public functions
	/// <summary>
	/// Inits the reference to game manager and first state
	/// </summary>
	/// <param name="playerInventory">A reference of player inventory</param>
	public void Init(PlayerInventory playerInventory)
	{		
		// GameManager.Instance is dereferenced right away for the subscriptions, so it must
		// already exist when Init is called.
		_gameManager		= GameManager.Instance;
		_worldMapManager	= WorldMapManager.Instance;
		_playerInventory    = playerInventory;
		// subscription to game manager event
		_gameManager.EventOnEnterState 	+= GameManagerOnEnterState;	
		_gameManager.EventBeforeEnterState += GameManagerBeforeEnterState;
		_gameManager.EventOnExitState	+= GameManagerOnExitState;	
	}
	
	/// <summary>
	/// Called before entering a state. Method called for game manager event
	/// </summary>
	/// <param name="state">State.</param>
	public void GameManagerBeforeEnterState(GameManager.State state)
	{
	}

	/// <summary>
	/// Manage events of leaving states combat. Method called for game manager event
	/// </summary>
	/// <param name="state">State.</param>
	public void GameManagerOnExitState(GameManager.State state)
	{
		// Leaving any game state, combat or not, returns to StateNone, then drops every cached
		// controller and the combat-start subscription.
		_fsm.SetState(StateNone);
		ClearMemory();
	}

	/// <summary>
	/// Manage events of entering states in combat. Method called for game manager event
	/// </summary>
	/// <param name="state">State</param>
	public void GameManagerOnEnterState(GameManager.State state)
	{
		// if entered in combat controller
		if(state == GameManager.State.COMBAT)
		{
			// The combat controller is found by object name; its EventStartCombatTutorial later
			// triggers StartCombatTutorial to cache the sub-controllers.
			_combatController = GameObject.Find("CombatController").GetComponent<CombatController>();

			_combatController.EventStartCombatTutorial += StartCombatTutorial;
		}

		if(state == GameManager.State.WORLD_MAP)
		{
			_worldMapUIController   = GameObject.Find("WorldMapUIController").GetComponent<WorldMapUIController>();
			_worldMapCameraController = Camera.mainCamera.GetComponent<WorldMapCameraController>();
			_worldMapController     = GameObject.Find("WorldMapController").GetComponent<WorldMapController>();
			_questUIController      = GameObject.Find("Quest_panel").GetComponent<QuestsUIController>();
			// World map and stats screens receive the store flag on every entry, since their
			// controllers are looked up again each time.
			_worldMapUIController.FinishedStoreTutorial = _finishedStoreTutorial;
							
			// Both checks can pass in one visit; the later SetState wins. Example: flag tutorial
			// unfinished, combat-before-store done and store unfinished ends in StateStore01.
			if(!_finishedFlagTutorial && _enableTutorial)
			{
				_fsm.SetState(StateFlag01);
			}

			if (_finishedCombatBeforeStoreTutorial && !_finishedStoreTutorial && _enableTutorial)
			{
				_fsm.SetState(StateStore01);
			}
			
		}

		if(state == GameManager.State.STORE)
		{
			_storeController = GameObject.Find("StoreController").GetComponent<StoreController>();
			
			// The second store step starts only if the player owns none of
			// StateStore02.StoreItemId; owning even one skips it.
			if(!_finishedStoreTutorial && _playerInventory.GetItemAmount(StateStore02.StoreItemId) == 0 && _enableTutorial)
			{
				_fsm.SetState(StateStore02);
			}
		}

		if(state == GameManager.State.PLAYER_STATS)
		{
			_statsController = GameObject.Find("StatsController").GetComponent<StatsController>();
			_statsController.FinishedStoreTutorial = _finishedStoreTutorial;
		}
	}


	/// <summary>
	/// This function is called at the beging of combat. It reset references according to
	/// combat controller
	/// </summary>
	public void StartCombatTutorial()
	{
		// These copies feed the pause and resume helpers below and must be set before any combat
		// tutorial state calls them.
		_combatTime = _combatController.CombatTimeWrapper;
		_enemyController = _combatController.EnemyControllerWrapper;
		_playerController = _combatController.PlayerControllerWrapper;
		_combatCameraController = _combatController.CombatCameraControllerWrapper;
		_guiController = _combatController.GuiControllerWrapper;
		_textFeedbackCombatController = _combatController.TextFeedbackCombatControllerWrapper;
		_inputController = _combatController.InputControllerWrapper;

		SelectCombatTutorialState();
	}

	/// <summary>
	/// Any victory clears _firstPlay and saves. _secondTutorialFirstTime clears only on a win while
	/// in the potion state or with tutorials disabled. A win in the dodge state also unlocks the
	/// store path on the world map and saves again. Afterwards the machine returns to StateNone and
	/// the combat references are nulled.
	/// </summary>
	public void CombatEnd(bool victory, WorldMapActData.CombatData.EventMasteryLevel masteryLevel)
	{
		if(victory)
		{
			_firstPlay = false;
			if(_secondTutorialFirstTime)
			{
				if(_fsm.CurrentState == _stateCombatPotion || !_enableTutorial)
				{
					_secondTutorialFirstTime = false;
				}
			}
			_gameManager.SaveImmediately();
		}
		if(victory && _fsm.CurrentState == StateCombatDodge)
		{
			_finishedCombatBeforeStoreTutorial = true;
			_gameManager.SaveImmediately();
		}

		if(_combatController != null)
		{
			// The input controller is refreshed rather than nulled, so it stays valid after combat
			// until ClearMemory.
			_inputController = _combatController.InputControllerWrapper;
		}

		_fsm.SetState(StateNone);

		_combatTime = null;
		_enemyController = null;
		_playerController = null;
		_combatCameraController = null;
		_guiController = null;
		_textFeedbackCombatController = null;
	}

	/// <summary>
	/// Unsubscribes from the combat controller before nulling it, because once the reference is
	/// gone the handler can no longer be removed.
	/// </summary>
	public void ClearMemory()
	{
		_combatTime = null;
		_enemyController = null;
		_playerController = null;
		_combatCameraController = null;
		_storeController = null;
		_guiController = null;
		_textFeedbackCombatController = null;
		if(_combatController != null)
		{
			_combatController.EventStartCombatTutorial -= StartCombatTutorial;
		}
		_combatController = null;

		_worldMapUIController = null;
		_questUIController    = null;
		_worldMapCameraController = null;
		_statsController = null;

		_inputController = null;
	}	

	/// <summary>
	/// Picks the combat tutorial from the current enemy. Example: an enemy id equal to
	/// Combat[1].EnemyID selects StateCombatDodge, while Combat[3] maps to the potion state and
	/// Combat[2] to the combo special attack.
	/// </summary>
	public void SelectCombatTutorialState()
	{
		bool setTutorial = true;

		// Reset first, so a disabled tutorial or an unmatched enemy leaves no tutorial state
		// running.
		_fsm.SetState(StateNone);

		if(_enableTutorial)
		{
			if (_worldMapManager.GetCombatData().EnemyData.Id == _tutorialData.Combat [0].EnemyID)
			{
				_fsm.SetState (StateCombatBlock);
			}

			else if(_worldMapManager.GetCombatData().EnemyData.Id == _tutorialData.Combat [1].EnemyID)
			{
				_fsm.SetState (StateCombatDodge);
			}

			else if(_worldMapManager.GetCombatData().EnemyData.Id == _tutorialData.Combat [2].EnemyID)
			{
				_fsm.SetState (StateCombatComboSpecialAttack);
			}

			else if(_worldMapManager.GetCombatData().EnemyData.Id == _tutorialData.Combat [3].EnemyID)
			{
				_fsm.SetState (StateCombatPotion);
			}

			else if(_worldMapManager.GetCombatData().EnemyData.Id == _tutorialData.Combat [4].EnemyID)
			{
				_fsm.SetState (StateCombatParry);
			}

			else
			{
				setTutorial = false;
			}

			if(setTutorial)
			{
				// Active perks are turned off only when a tutorial state was actually chosen.
				_combatController.DisableActivePerks ();
			}
		}
	}

	/// <summary>
	/// Relies on Start having built _fsm.
	/// </summary>
	private void Update()
	{
		// call update in fsm, important
		_fsm.Update();
	}
	#endregion

	#region Auxiliary functions
	/// <summary>
	/// Needs StartCombatTutorial to have run; after CombatEnd or ClearMemory these controllers are
	/// null.
	/// </summary>
	public void PausePlayerFSM()
	{
		_guiController.PausePerfectBreakQte();
		_playerController.Pause();
	}

	public void ResumePlayerFSM()
	{
		_guiController.ResumePerfectBreakQte();
		_playerController.Resume();
	}

	public void PausePlayerPerfectBreakTime()
	{
		_enemyController.PausePerfectBreak();
	}

	public void ResumePlayerPerfectBreakTime()
	{
		_enemyController.ResumePerfectBreak();
	}

	/// <summary>
	/// Stops enemy, player and camera updates and hides the text feedback; ResumeCombat restores
	/// the updates but does not show the feedback again.
	/// </summary>
	public void PauseCombat()
	{
		EnemyControllerWrapper.CanAnimate = false;
		EnemyControllerWrapper.CanUpdate  = false;
		PlayerControllerWrapper.CanAnimate= false;
		PlayerControllerWrapper.CanUpdate = false;
		CombatCameraControllerWrapper.CanUpdate = false;
		
		_textFeedbackCombatController.Hide();
	}

	public void ResumeCombat()
	{
		EnemyControllerWrapper.CanAnimate = true;
		EnemyControllerWrapper.CanUpdate  = true;
		PlayerControllerWrapper.CanAnimate= true;
		PlayerControllerWrapper.CanUpdate = true;
		CombatCameraControllerWrapper.CanUpdate = true;
	}
	#endregion

	#region Save interface implementation
	/// <summary>
	/// Save the specified saveObject and document.
	/// </summary>
	/// <param name="saveObject">Save object.</param>
	/// <param name="document">Document.</param>
	public void Save(SaveObject saveObject, SaveDocument document )
	{
		// The flags are written under the constant keys; Load expects exactly these keys back.
		saveObject[SAVE_TAG_FIRST_PLAY] 							= _firstPlay;
		saveObject[SAVE_TAG_SECOND_TUTORIAL_FIRST_TIME]				= _secondTutorialFirstTime;
		saveObject[SAVE_TAG_FINISHED_COMBAT_BEFORE_STORE_TUTORIAL]	= _finishedCombatBeforeStoreTutorial;
		saveObject[SAVE_TAG_FINISHED_STORE_TUTORIAL] 				= _finishedStoreTutorial;
		saveObject[SAVE_TAG_FINISHED_FIRST_TIME_POTION_TUTORIAL] 	= _finishedFirstTimeOnPotionTutorial;
		saveObject[SAVE_TAG_FINISHED_FLAG_TUTORIAL] 				= _finishedFlagTutorial;
		saveObject[SAVE_TAG_FINISHED_COMBAT_TUTORIAL] 				= _finishedCombatTutorial;
	}
	
	/// <summary>
	/// Load the specified saveObject and document.
	/// </summary>
	/// <param name="saveObject">Save object.</param>
	/// <param name="document">Document.</param>
	public void Load (SaveObject saveObject, SaveDocument document)
	{
		// Each value is unboxed straight to bool, so every key must hold a stored bool.
		_firstPlay 									= (bool) saveObject[SAVE_TAG_FIRST_PLAY];
		_secondTutorialFirstTime 					= (bool) saveObject[SAVE_TAG_SECOND_TUTORIAL_FIRST_TIME];
		_finishedCombatBeforeStoreTutorial 			= (bool) saveObject[SAVE_TAG_FINISHED_COMBAT_BEFORE_STORE_TUTORIAL];
		_finishedStoreTutorial 						= (bool) saveObject[SAVE_TAG_FINISHED_STORE_TUTORIAL];
		_finishedFirstTimeOnPotionTutorial 			= (bool) saveObject[SAVE_TAG_FINISHED_FIRST_TIME_POTION_TUTORIAL];
		_finishedFlagTutorial 						= (bool) saveObject[SAVE_TAG_FINISHED_FLAG_TUTORIAL];
		_finishedCombatTutorial 					= (bool) saveObject[SAVE_TAG_FINISHED_COMBAT_TUTORIAL];
	}
	#endregion
}
