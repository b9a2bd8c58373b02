/*
 * Drives one enemy through a fight. The caller runs Init to attach the player controller, camera,
 * data and a spawned model; Start then places the enemy and builds a state machine, and while
 * _canUpdate holds, Update advances that machine, the violence setting and the perfect break timer
 * each frame. Player actions reach public methods that mostly forward to the current EnemyState,
 * so behaviour depends on the active state. Hit points, stage, turn and perfect break flags are
 * shared with the states through the public properties, and Restart returns everything to its
 * starting values.
 */
using UnityEngine;

public class EnemyController : MonoBehaviour, IEnemyController
{
	public IPlayerController _playerController;
	public EnemyData _enemyData;
	
	private CombatTime _combatTime;
	private ICombatCamera _combatCamera;
	private IGeneralEffectsController _effectsController;
	
	public Transform _enemyRightParrySpawner;
	public Transform _enemyLeftParrySpawner;
	public ModelSpawner _modelSpawner;
	public AnimationUtil _animationUtil;
	
	/// <summary>
	/// Starts at EnemyStats.HitPoints. ReduceHitPoints clamps it to 0 on death, Bleed never lets it
	/// drop below 1, and IsEnemyAlive treats any value under 1 as dead.
	/// </summary>
	private float _currentHitPoints;
    /// <summary>
    /// Index into EnemyStageVariation, recomputed by VerifyStageChange from the fraction of hit
    /// points lost.
    /// </summary>
    private int _currentStage;
	/// <summary>
	/// VerifyStageChange sets this when the stage index moves. It is cleared only through the
	/// ChangedStage setter, so whoever reacts to a stage change has to reset it.
	/// </summary>
	private bool _changedStage;
    private bool _intro = true;
	
	private EnemyWeaponTrail _rightWeaponTrail;
	private EnemyWeaponTrail _leftWeaponTrail;
	
	public EnemySoundController _soundController;

	/// <summary>
	/// Written together with _weaponTypeOnPlayer by SetVorpalWeapon and read by LoseHead and
	/// BloodSpill to decide whether and how the head comes off.
	/// </summary>
	private bool _shouldLoseHead;
	private ItemWeapon.WeaponTypes _weaponTypeOnPlayer;
	/// <summary>
	/// Set when a perfect break starts and consumed by CancelPerfectBreak, which turns the enemy
	/// toward the stored dodge direction only while this is true.
	/// </summary>
	private bool _queueTurn;
	private bool _turning;
	/// <summary>
	/// Both angles start at 180 degrees, and Restart puts them back to 180.
	/// </summary>
	private float _currentDegAngle = 180.0f;
	private float _enemyDegAngle = 180.0f;
	private int _avoidedAttacksCount;
	private int _currentComboSize;
	private bool _isOpenForPerfectBreak;
	private bool _startedPerfectBreakLogic;
	private float _perfectBreakStartTime;
	private float _elapsedPerfectBreakTime;
	private CombatEnums.DodgeDirection _currentPerfectBreakDirection;
	/// <summary>
	/// Seconds accumulated from Time.deltaTime, so affected by timeScale, since
	/// OpenPerfectBreakOpportunity reset it to zero. UpdatePerfectBreakQte compares it against the
	/// configured QTE times.
	/// </summary>
	private float _elapsedQteTime;
	private bool _isWithinQteWindow;
	private CombatEnums.DodgeDirection _possiblePerfectBreakDirection;
	private CombatEnums.Direction _possiblePerfectBreakDirectionSlash;
	private bool _isVictorious;
	/// <summary>
	/// Holds the last violence setting that was applied. It starts false, so if violence is already
	/// enabled, the first Update re-evaluates the damage textures once.
	/// </summary>
	private bool _oldViolenceCfg;
	/// <summary>
	/// _paused freezes the whole enemy: animation, state machine and QTE timer. _perfectBreakPaused
	/// only stops the QTE timer from advancing.
	/// </summary>
	private bool _paused;
	private bool _perfectBreakPaused;
	private bool _isCounterAttack;
	
	private GameObject _goreHeadLostNode;
	private GameObject _goreHeadBreakNode;
	private GameObject _neckBloodSpawner;
	
	private Transform _leftHandObject;
	private Transform _rightHandObject;
	private GameObject _leftHandNode;
	private GameObject _rightHandNode;

	/// <summary>
	/// Arguments are the current hit points, the maximum hit points and the attack type that caused
	/// the change.
	/// </summary>
	public System.Action<float,float,CombatEnums.AttackType> EventHitPointsChanged;
	public System.Action<EnemyFightStyleData.EnemyCinematicsData> EventIntroStarted;
	public System.Action<CombatEnums.Character> EventEnemyInitialized;
	public System.Action<CombatEnums.Character> EventCinematicsFinished;
	public System.Action<EnemyFightStyleData.EnemyCinematicsData, bool> EventStartCinematics;
	public System.Action EventEnemyDied;
	public System.Action EventEnemyStageChanged;
    private float _perkPerfectBreakAdditionalTime;
	public System.Action EventBleed;
	public System.Action EventLeech;
	public System.Action<float> StartPerfectBreakQte;
	/// <summary>
	/// StartPerfectBreakQte is used when random QTEs are off. The random variants carry the ring
	/// duration plus an expected direction, and OpenPerfectBreakOpportunity raises the Slash
	/// variant.
	/// </summary>
	public System.Action<float,CombatEnums.DodgeDirection> StartPerfectBreakRandomQte;
	public System.Action<float, CombatEnums.Direction> StartPerfectBreakRandomQteSlash;
	public System.Action ReachedPerfectBreakWindow;
	public System.Action EndPerfectBreakQte;
	private bool _perfectBreakTutorial;

	public IGeneralEffectsController EffectsController { get { return _effectsController; } }

	public Transform EnemyRightParrySpawner {get { return _enemyRightParrySpawner; } }
	public Transform EnemyLeftParrySpawner {get { return _enemyLeftParrySpawner; } }

	public bool ChangedStage { get { return _changedStage; } set { _changedStage = value; } }
	/// <summary>
	/// The getter is private, so other classes can set this flag but only this class reads it.
	/// SetVorpalWeapon writes it as well.
	/// </summary>
	public bool ShouldLoseHead {private get { return _shouldLoseHead; } set { _shouldLoseHead = value; } }
	public ItemWeapon.WeaponTypes WeaponOnPlayer { private get { return _weaponTypeOnPlayer; } set { _weaponTypeOnPlayer = value; } }
	public bool QueueTurn { get { return _queueTurn; } set { _queueTurn = value; } }
	public bool Turning { get { return _turning; } set { _turning = value; } }
	public float CurrentDegAngle { get { return _currentDegAngle; } set { _currentDegAngle = value; } }
	public float EnemyDegAngle { get { return _enemyDegAngle; } set { _enemyDegAngle = value; } }
	public int AvoidedAttacksCount { get { return _avoidedAttacksCount; } set { _avoidedAttacksCount = value; } }
	public int CurrentComboSize { get { return _currentComboSize; } set { _currentComboSize = value; } }
	public bool IsOpenForPerfectBreak { get { return _isOpenForPerfectBreak; } set { _isOpenForPerfectBreak = value; } }
	public bool StartedPerfectBreakLogic { get { return _startedPerfectBreakLogic; } set { _startedPerfectBreakLogic = value; } }
	public float PerfectBreakStartTime { get { return _perfectBreakStartTime; } set { _perfectBreakStartTime = value; } }
	public float ElapsedPerfectBreakTime { get { return _elapsedPerfectBreakTime; } set { _elapsedPerfectBreakTime = value; } }
	public CombatEnums.DodgeDirection CurrentPerfectBreakDirection { get { return _currentPerfectBreakDirection; } set { _currentPerfectBreakDirection = value; } }
	public float ElapsedQteTime { get { return _elapsedQteTime; } set { _elapsedQteTime = value; } }
	public bool IsWithinQteWindow { get { return _isWithinQteWindow; } set { _isWithinQteWindow = value; } }
	public CombatEnums.DodgeDirection PossiblePerfectBreakDirection { get { return _possiblePerfectBreakDirection; } set { _possiblePerfectBreakDirection = value; } }
	public CombatEnums.Direction PossiblePerfectBreakDirectionSlash { get { return _possiblePerfectBreakDirectionSlash; } set { _possiblePerfectBreakDirectionSlash = value; } }

	public bool IsRandomQte()
	{
		return _enemyData.EnemyFightStyle.PerfectBreakQteConfig.EnableRandomQte;
	}

    public float PerkPerfectBreakAddidionalTime
    {
        get { return _perkPerfectBreakAdditionalTime; }
        set { _perkPerfectBreakAdditionalTime = value; }
    }


	public bool PerfectBreakTutorial { get { return _perfectBreakTutorial; } set { _perfectBreakTutorial = value; } }

	public IPlayerController PlayerController { get { return _playerController; } set { _playerController = value; } }
	public EnemyData EnemyDataWrapper { get { return _enemyData; } }
	public CombatTime CombatTimeWrapper { get { return _combatTime; } }
	public ICombatCamera CombatCamera { get { return _combatCamera; } }
	public AnimationUtil AnimationUtil { get { return _animationUtil; } }
	public float CurrentHitPoints { get { return _currentHitPoints; } }
	/// <summary>
	/// Returns 0 while no enemy data is assigned, so it can be read before Init without touching
	/// EnemyStats.
	/// </summary>
	public float InitialHitPoints {
		get {
			if (_enemyData) {
				return _enemyData.EnemyStats.HitPoints;
			}
			else {
				return 0f;
			}
		}
	}
	public EnemyStateAttack StateAttack { get { return _stateAttack; } }
	public EnemyStateBlock StateBlock { get { return _stateBlock; } }
	public EnemyStateSecondChance StateSecondChance { get { return _stateSecondChance; } }
	public EnemyStateDead StateDead {get { return _stateDead; } }
	public EnemyStateIdle StateIdle { get { return _stateIdle; } }
	public EnemyStateCinematics StateCinematics { get { return _stateCinematics; } }
	public EnemyStateVictory StateVictory { get { return _stateVictory; } }
	public EnemyStateVulnerable StateVulnerable { get { return _stateVulnerable; } }
	public EnemyStateTurn StateTurn { get { return _stateTurn; } }
	public EnemyStateSpecialAttack StateSpecialAttack { get {return _stateSpecialAttack; } }
	public EnemyStateBlank StateBlank { get { return _stateBlank; } }
	
	public EnemyWeaponTrail RightWeaponTrail {get { return _rightWeaponTrail; } }
	public EnemyWeaponTrail LeftWeaponTrail {get { return _leftWeaponTrail; } }

	public EnemySoundController SoundController { get { return _soundController; } set { _soundController = value; } }
	public ModelSpawner EnemyModelSpawner { get { return _modelSpawner; } }

	public bool IsVictorious { get { return _isVictorious; } }
	public bool Intro { get { return _intro; } set { _intro = value; } }

	public int CurrentCinematics { get; set; }
	public int CurrentStage { get {return _currentStage; } }

	/// <summary>
	/// The value is stored here and pushed into the attack state when that state exists. Before
	/// InitStateMachine has run, only the local field changes.
	/// </summary>
	public bool IsCounterAttack
	{
		get { return _isCounterAttack; }
		set
		{
			_isCounterAttack = value; 
		
			if (_stateAttack != null)
			{
				_stateAttack.IsCounterAttack = _isCounterAttack;
			}	
		}
	}
	
	public bool CanUpdate { get { return _canUpdate; } set { _canUpdate = value; } }
	/// <summary>
	/// Animation plays only when this flag is true and the enemy is not paused. Enabling it resumes
	/// animation only if Pause is not in effect, and Resume in turn checks this flag.
	/// </summary>
	public bool CanAnimate {
		get { return _canAnimate;
		} 
		set {
			if (value)
			{
				if (!_paused)
				{
					_animationUtil.Resume();
				}
			}
			else
			{
				_animationUtil.Pause();
			}
			_canAnimate = value;
		}
	}

	public bool CanExitIdleToAttack { get { return _canExitIdleToAttack; } set { _canExitIdleToAttack = value; } }
	public bool CanExitSpecialAttackStunIdle { get { return _canExitSpecialAttackStunIdle; } set { _canExitSpecialAttackStunIdle = value; } }
	public bool EnemyImmortal { get { return _enemyImmortal; } set { _enemyImmortal = value; } }
	public float AdditionalDamage { get { return _additionalDamage; } set { _additionalDamage = value; } }

	/// <summary>
	/// When false, Update skips the state machine, the violence check and the perfect break timer
	/// entirely.
	/// </summary>
	public bool _canUpdate = true;
	/// <summary>
	/// While true, ReduceHitPoints zeroes every incoming amount before the reduce handlers see it.
	/// </summary>
	private bool _enemyImmortal;
	public float _additionalDamage;
	
	private Fsm<EnemyController> _fsm;
	
	//State instances
	public EnemyStateIdle _stateIdle;
	    
	public EnemyStateAttack _stateAttack;
	public EnemyStateBlock _stateBlock;
	public EnemyStateSecondChance _stateSecondChance;
	public EnemyStateVulnerable _stateVulnerable;
	public EnemyStateTurn _stateTurn;
	public EnemyStateCinematics _stateCinematics;
	public EnemyStateVictory _stateVictory;
	public EnemyStateDead _stateDead;
	public EnemyStateSpecialAttack _stateSpecialAttack;
	public EnemyStateBlank _stateBlank;

	public bool _canAnimate = true;
	private bool _canExitIdleToAttack = true;
	private bool _canExitSpecialAttackStunIdle = true;
	
	#region Behavior Tree events

	public System.Action EventSelectNextCombo;
	
	public System.Action EventStartAttackStanceOut;
	public System.Action EventStartAttackPreparation;
	public System.Action EventStartAttackExecution;
	public System.Action EventStartAttackOvershoot;
	public System.Action EventStartAttackBlend;
	
	public System.Action<float> EventVulnerableBlock;
	public System.Action EventEnterBlockIdle;
	public System.Action EventIdleLoop;
	public System.Action EventVulnerableSpecialStunLoop;
	public System.Action<float> EventVulnerableParry;
	
	public System.Action EventLastAttackStart;

	/// <summary>
	/// Handlers receive the damage by reference and may change it. In a multicast delegate, each
	/// handler sees the value left by the one before, and ReduceHitPoints applies the final value.
	/// </summary>
	public ReduceHitPointsHandler EventReduceHitPoints;
	
	/// <summary>
	/// Each Raise method null-checks its delegate, so raising an event with no subscribers does
	/// nothing.
	/// </summary>
	public void RaiseEventSelectNextCombo() { if (EventSelectNextCombo != null) { EventSelectNextCombo(); } }

	public void RaiseEventStartAttackStanceOut() { if (EventStartAttackStanceOut != null) { EventStartAttackStanceOut(); } }
	public void RaiseEventStartAttackPreparation() { if (EventStartAttackPreparation != null) { EventStartAttackPreparation(); } }
	public void RaiseEventStartAttackExecution() { if (EventStartAttackExecution != null) { EventStartAttackExecution(); } }
	public void RaiseEventStartAttackOvershoot() { if (EventStartAttackOvershoot != null) { EventStartAttackOvershoot(); } }
	public void RaiseEventStartAttackBlend() { if (EventStartAttackBlend != null) { EventStartAttackBlend(); } }

	public void RaiseEventVulnerableBlock(float normalizedTime) { if (EventVulnerableBlock != null) { EventVulnerableBlock(normalizedTime);} }
	public void RaiseEventEnterBlockIdle() { if (EventEnterBlockIdle != null) { EventEnterBlockIdle(); } }
	public void RaiseEventIdleLoop() { if (EventIdleLoop != null) { EventIdleLoop(); } }	
	public void RaiseEventVulnerableParry(float normalizedTime) { if (EventVulnerableParry != null) { EventVulnerableParry(normalizedTime);} }
	public void RaiseEventReduceHitPoints(ref float amount) { if (EventReduceHitPoints != null) { EventReduceHitPoints(ref amount); } }
	
	public void RaiseEventVulnerableSpecialStunLoop() { if (EventVulnerableSpecialStunLoop != null) { EventVulnerableSpecialStunLoop(); }	}
	public void RaiseEventLastAttackStart() { if (EventLastAttackStart != null) { EventLastAttackStart(); } }	
	#endregion

	/// <summary>
	/// Ignored unless the attack state is current, so a combo override sent outside an attack is
	/// dropped.
	/// </summary>
	public void OverrideSelectedCombo(int comboIndex)
	{
		if (_fsm.CurrentState == StateAttack)
		{
			StateAttack.OverrideSelectedCombo(comboIndex);
		}
	}
	
	public int TotalStageVariations()
	{
		return _enemyData.EnemyStageVariation.Length;
	}
	
	void Awake()
	{
	}

	/// <summary>
	/// Must run before Start, which reads _enemyData for the spawn transform. It spawns the model
	/// through a ModelSpawner added to this object and caches gore, hand and effect nodes from it.
	/// It also binds the scene's two weapon trails and the general effects controller, both found
	/// by name, and loads the sound banks.
	/// </summary>
	public void Init(IPlayerController playerController, ICombatCamera combatCamera, EnemyData enemyData, CombatTime combatTime, Transform combatPosition)
	{
        _playerController = playerController;
		_enemyData = enemyData;
		_combatTime = combatTime;
		_combatCamera = combatCamera;

		_modelSpawner = gameObject.AddComponent<ModelSpawner>();
		_modelSpawner.InitEnemy(_enemyData.EnemyVisual, combatPosition);
		_animationUtil = _modelSpawner.GetAnimationUtil();
        _animationUtil.Init(true);
 
		// A fresh fight begins at full hit points and at the first stage.
		_currentHitPoints = enemyData.EnemyStats.HitPoints;
		_currentStage = 0;


		//record nodes
		_goreHeadLostNode = _modelSpawner.GetGoreHeadLostNode();
		_goreHeadBreakNode = _modelSpawner.GetGoreHeadBreakNode();
		_neckBloodSpawner = _modelSpawner.GetNeckBloodNode();
		// Hand instances are optional. When one is absent, its cached transform stays null, and
		// ChangeNode must not be asked to move that hand.
		if (_modelSpawner.ModelRightHandInstance != null)
		{
			_rightHandObject = _modelSpawner.ModelRightHandInstance.transform;
		}
		if (_modelSpawner.ModelLeftHandInstance != null)
		{
			_leftHandObject = _modelSpawner.ModelLeftHandInstance.transform;
		}
		_rightHandNode = _modelSpawner.GetRightHandNode();
		_leftHandNode = _modelSpawner.GetLeftHandNode();

		// assign the weapon trails to the enemy
		GameObject bladeEdgeRight = _modelSpawner.GetRightHandNode("WeaponTrailEdge");
		// Each trail is bound to an edge node and a base node on its hand so it can follow the
		// blade. Because GameObject.Find is used, the scene must contain objects with exactly
		// these names.
		GameObject bladeBaseRight = _modelSpawner.GetRightHandNode("WeaponTrailBase");
		_rightWeaponTrail = GameObject.Find("EnemyRightWeaponTrail").GetComponent<EnemyWeaponTrail>();
		_rightWeaponTrail.Init(bladeEdgeRight, bladeBaseRight, _animationUtil);
		GameObject bladeEdgeLeft = _modelSpawner.GetLeftHandNode("WeaponTrailEdge");
		GameObject bladeBaseLeft = _modelSpawner.GetLeftHandNode("WeaponTrailBase");
		_leftWeaponTrail = GameObject.Find("EnemyLeftWeaponTrail").GetComponent<EnemyWeaponTrail>();
		_leftWeaponTrail.Init(bladeEdgeLeft, bladeBaseLeft, _animationUtil);

		// The spawners assigned to this controller below favour the left hand for sparks and the
		// right hand for parries. When neither hand has the node, only a warning is logged and
		// that spawner is not assigned here.
		_effectsController = GameObject.Find("GeneralEffectsController").GetComponent<GeneralEffectsController>();

		// assign the effects to the enemy
		if (_modelSpawner.GetLeftHandNode("SparkSpawner") != null)
		{
			_effectsController.EnemySparkSpawner = _modelSpawner.GetLeftHandNode("SparkSpawner").transform;
		}
		else if (_modelSpawner.GetRightHandNode("SparkSpawner") != null)
		{
			_effectsController.EnemySparkSpawner = _modelSpawner.GetRightHandNode("SparkSpawner").transform;
		}
		else
		{
			Debug.LogWarning("Missing Enemy SparkSpawner node.");
		}

		if (_modelSpawner.GetRightHandNode("ParrySpawner") != null)
		{
			_enemyRightParrySpawner = _modelSpawner.GetRightHandNode("ParrySpawner").transform;
		}
		
		if (_modelSpawner.GetLeftHandNode("ParrySpawner") != null)
		{
			_enemyLeftParrySpawner = _modelSpawner.GetLeftHandNode("ParrySpawner").transform;
		}
		
		// Parry effects use the right hand spawner if it was found, otherwise the left one. Both
		// transforms are also exposed through the parry spawner properties.
		if(_enemyRightParrySpawner != null)
		{
			_effectsController.EnemyParrySpawner = _enemyRightParrySpawner;
		}
		else if (_enemyLeftParrySpawner != null)
		{
			_effectsController.EnemyParrySpawner = _enemyLeftParrySpawner;	
		}
		else
		{
			Debug.LogWarning("Missing Enemy ParrySpawner node.");
		}

		// The root and blood gore nodes are optional; without them, the controller's matching
		// spawners are left untouched.
		if (_modelSpawner.GetNode("Root_M") != null)
		{
			_effectsController.EnemyDefenselessFeedbackSpawn = _modelSpawner.GetNode("Root_M").transform;
		}
			
		if (_modelSpawner.GetNode("pos_bloodGore") != null)
			_effectsController.EnemyBleedSpawner = _modelSpawner.GetNode("pos_bloodGore").transform;
			
		
		_soundController = GetComponent<EnemySoundController>();
		// Intro and pre-victory sounds prefer the clips listed on this enemy's own sound bank and
		// fall back to the fight style's shared banks when that list is empty. Every other bank
		// comes straight from the fight style.
		if (_enemyData.SoundBank.IntroClip.Length > 0)
		{
			_soundController.SetIntroBank(_soundController.AudioListToAudioArray(_enemyData.SoundBank.IntroClip));
		}
		else
		{
			_soundController.SetIntroBank(_enemyData.EnemyFightStyle.EnemySounds.IntroSoundBank);
		}
		
		if (_enemyData.SoundBank.PreVictory.Length > 0)
		{
			_soundController.SetPreVictoryBank(_soundController.AudioListToAudioArray(_enemyData.SoundBank.PreVictory));
		}
		else
		{
			_soundController.SetPreVictoryBank(_enemyData.EnemyFightStyle.EnemySounds.PreVictorySoundBank);
		}
		
		
		_soundController.SetWeakAttackBank(_enemyData.EnemyFightStyle.EnemySounds.WeakSoundBank);
		_soundController.SetStrongAttackBank(_enemyData.EnemyFightStyle.EnemySounds.StrongSoundBank);
		_soundController.SetBlockBank(_enemyData.EnemyFightStyle.EnemySounds.BlockSoundBank);
		_soundController.SetDamageWeakBank(_enemyData.EnemyFightStyle.EnemySounds.DamageWeakSoundBank);
		_soundController.SetDamageStrongBank(_enemyData.EnemyFightStyle.EnemySounds.DamageStrongSoundBank);
		_soundController.SetRaiseShieldBank(_enemyData.EnemyFightStyle.EnemySounds.RaiseShieldSoundBank);
		_soundController.SetSlowDownBank(_enemyData.EnemyFightStyle.EnemySounds.SlowDownSoundBank);
		_soundController.SetVoiceOverBank(_enemyData.EnemyFightStyle.EnemySounds.VoiceOverSoundBank);
		_soundController.SetScreamsBank(_enemyData.EnemyFightStyle.EnemySounds.ScreamsSoundBank);
		_soundController.SetEffectsBank(_enemyData.EnemyFightStyle.EnemySounds.EffectsSoundBank);
		_soundController.SetCombatBank(_enemyData.EnemyFightStyle.EnemySounds.CombatSoundBank);
    }

	public void ForceIdle()
	{
		// FinishCinematics uses this when a non-intro cinematic is skipped.
		_fsm.SetNextState(StateIdle);	
	}

	public void Pause()
	{
		// Animation and the state machine stop together. _paused also keeps UpdatePerfectBreakQte
		// from advancing the timer or forcing the timeScale.
		_paused = true;
		this.AnimationUtil.Pause();
		_fsm.Pause();
	}
	
	public void Resume()
	{
		_paused = false;
		// Animation resumes only if CanAnimate still allows it, while the state machine resumes
		// regardless.
		if (_canAnimate)
		{
			this.AnimationUtil.Resume();
		}
		_fsm.Resume();
	}

	public void PausePerfectBreak()
	{
		// Only halts the QTE timer. The timeScale, the missed check and the window check in
		// UpdatePerfectBreakQte keep running against the frozen elapsed time.
		_perfectBreakPaused = true;
	}
	
	public void ResumePerfectBreak()
	{
		_perfectBreakPaused = false;
	}
    	
	// Use this for initialization
	void Start() {
        // Relies on Init having assigned _enemyData. Initialization listeners are told only after
        // the state machine exists.
        transform.localPosition = _enemyData.EnemyTransform.Position;
        transform.localEulerAngles = _enemyData.EnemyTransform.EulerAngles;
		InitStateMachine();
		
		if (EventEnemyInitialized != null) { EventEnemyInitialized(CombatEnums.Character.Enemy); }
	}

	
	#region StateMachine Methods

	public void InitStateMachine()
	{
		// States are created anew on every call, so Restart discards all per-state data, and the
		// State properties return the new instances afterwards.
		_stateIdle = new EnemyStateIdle();
		_stateAttack = new EnemyStateAttack();
		_stateBlock= new EnemyStateBlock();
		_stateSecondChance = new EnemyStateSecondChance();
		_stateVulnerable = new EnemyStateVulnerable();
		_stateTurn = new EnemyStateTurn();
		_stateCinematics = new EnemyStateCinematics();
		_stateVictory = new EnemyStateVictory();
		_stateDead = new EnemyStateDead();
		_stateSpecialAttack = new EnemyStateSpecialAttack();
		_stateBlank = new EnemyStateBlank();
	
		// The forwarding methods below cast the current state to EnemyState; a state that does not
		// derive from it would make those casts throw InvalidCastException.
		Fsm<EnemyController>.StateBase[] states = new Fsm<EnemyController>.StateBase[]
		{ 
			StateIdle,  
			StateAttack, 
			StateBlock, 
			StateSecondChance, 
			StateCinematics,
			StateVulnerable,
			StateTurn,
			StateVictory,
			StateDead,
			StateSpecialAttack,
			StateBlank
		};
		
		_fsm = new Fsm<EnemyController>(this, states, StateBlank);
	}

	public void Restart()
	{
		_isVictorious = false;
		// Reset here because UpdatePerfectBreakQte sets timeScale to the slowdown factor while a
		// perfect break is open.
		Time.timeScale = 1.0f;
		
		_animationUtil.Stop();
		_animationUtil.TimeScale = 1f;
		_rightWeaponTrail.DisableEffect();
		_leftWeaponTrail.DisableEffect();

		_currentHitPoints = _enemyData.EnemyStats.HitPoints;
		_currentStage = 0;
		
		InitStateMachine();

		// Listeners get a full-health update, with Weak as the attack type.
		if (EventHitPointsChanged != null) { EventHitPointsChanged(_currentHitPoints,_enemyData.EnemyStats.HitPoints,CombatEnums.AttackType.Weak); }
		
		_intro = true;
		_paused = false;
		_canUpdate = true;
		_canAnimate = true;
		_canExitIdleToAttack = true;
		_canExitSpecialAttackStunIdle = true;
		_queueTurn = false;
		_enemyImmortal = false;
		_additionalDamage = 0f;
		_currentDegAngle = 180.0f;
		_enemyDegAngle = 180.0f;
        transform.localPosition = _enemyData.EnemyTransform.Position;
        transform.localEulerAngles = _enemyData.EnemyTransform.EulerAngles;

		//Undo weapon detachments
		ChangeNode("AttachRightHand");
		// The right hand is reattached unconditionally. The left hand is reattached only when both
		// its object and its node exist, so a model without a left hand still restarts.
		if (_leftHandObject != null && _leftHandNode != null)
		{
			ChangeNode("AttachLeftHand");
		}
		
		if (EventEnemyInitialized != null) { EventEnemyInitialized(CombatEnums.Character.Enemy); }
    }
    #endregion
	
	// Update is called once per frame
	void Update() 
	{
		if (_canUpdate)
		{
			_fsm.Update();
			UpdateViolenceCfg();
			UpdatePerfectBreakQte();
		}	
    }
	
	public void StartCinematics()
	{
		_fsm.SetState(StateCinematics);	
	}
	
	public EnemyFightStyleData.EnemyCinematicsData GetIntroCinematics()
	{
		return _enemyData.EnemyFightStyle.EnemyIntro;
	}

	/// <summary>
	/// The index is not range-checked here; valid values run from 0 to GetCinematicsCount() - 1.
	/// </summary>
	public EnemyFightStyleData.EnemyCinematicsData GetCinematics(int index)
	{
		return _enemyData.EnemyFightStyle.EnemyCinematics[index];
	}
	
	public int GetCinematicsCount()
	{
		return _enemyData.EnemyFightStyle.EnemyCinematics.Length;
	}
	
	private void UpdateViolenceCfg()
	{
		// Acts only when the setting changes. Turning violence on re-evaluates the damage textures
		// of the attack and vulnerable states, turning it off clears them, and an unchanged
		// setting costs one comparison per frame.
		if (SettingsManager.Instance.ViolenceEnabled)
		{
			if (SettingsManager.Instance.ViolenceEnabled != _oldViolenceCfg)
			{
				_oldViolenceCfg = SettingsManager.Instance.ViolenceEnabled;
				StateAttack.ReEvalDamageTexture();
				StateVulnerable.ReEvalDamageTexture();
			}
		}
        else if (SettingsManager.Instance.ViolenceEnabled != _oldViolenceCfg)
        {
            _oldViolenceCfg = SettingsManager.Instance.ViolenceEnabled;
            StateAttack.ClearDamageTexture();
            StateVulnerable.ClearDamageTexture();
        }
	}
	
	private void UpdatePerfectBreakQte()
	{
		// Runs only while a perfect break is open and the enemy is not paused.
		if (IsOpenForPerfectBreak)
		{
			if (!_paused)
			{
				if (!_perfectBreakPaused)
				{
					ElapsedQteTime += Time.deltaTime;
				}
				
				// The slowdown is reapplied every frame for as long as the opportunity stays open.
				Time.timeScale = _playerController.GetPerfectBreakSlowdownFactor();

				// Configured times are multiplied by the slowdown factor because Time.deltaTime is
				// scaled by the timeScale just set. With QteRingDuration 2 and a factor of 0.5,
				// the ring ends when ElapsedQteTime reaches 1, about 2 unscaled seconds.
				if(ElapsedQteTime >= _enemyData.EnemyFightStyle.PerfectBreakQteConfig.QteRingDuration * _playerController.GetPerfectBreakSlowdownFactor())
				{
					PlayerMissedPerfectBreak();
				}
				
				// With QteWindowMinTime 1.2, QteWindowMaxTime 1.6 and a factor of 0.5, the window
				// covers elapsed times from 0.6 to 0.8 inclusive. ReachedPerfectBreakWindow is
				// raised on every frame inside that range, not only the first.
				if (ElapsedQteTime >= _enemyData.EnemyFightStyle.PerfectBreakQteConfig.QteWindowMinTime * _playerController.GetPerfectBreakSlowdownFactor() && ElapsedQteTime <= _enemyData.EnemyFightStyle.PerfectBreakQteConfig.QteWindowMaxTime * _playerController.GetPerfectBreakSlowdownFactor())
				{
					IsWithinQteWindow = true;
				
					if (ReachedPerfectBreakWindow != null)
					{
						ReachedPerfectBreakWindow();
					}
				}
				else
				{
					IsWithinQteWindow = false;
				}
			}		
		}
	}

	/// <summary>
	/// Reports the change as a Weak attack.
	/// </summary>
	public void ReduceHitPoints(float amount)
	{
		ReduceHitPoints(amount, CombatEnums.AttackType.Weak);
	}

	public void ReduceHitPoints(float amount, CombatEnums.AttackType attackType)
	{
		// Immortality zeroes the amount before the handlers run; handlers still receive it by
		// reference.
		if (_enemyImmortal)
		{
			amount = 0f;
		}
		
		RaiseEventReduceHitPoints(ref amount);
		
		// A zero or negative amount left after the handlers leaves hit points, stage and every
		// event untouched.
		if (amount > 0f)
		{
			_currentHitPoints -= amount;

			StateVulnerable.SetDamageTexture();

			// Anything below 1 counts as death; for example, 0.4 left after a hit becomes 0.
			if (_currentHitPoints < 1f)
			{
				_currentHitPoints = 0f;
				
				// On death, the player is told first, then EventEnemyDied fires, any queued
				// perfect break turn is forced, and the dead state is queued. The hit point, leech
				// and bleed events below still fire afterwards.
				_playerController.EnemyDied();
				
				if (EventEnemyDied != null) { EventEnemyDied(); }

				CancelPerfectBreak();
				_fsm.SetNextState(StateDead);
			}
			else
			{
				// Surviving hits can move the enemy to a later stage.
				VerifyStageChange();
			}

			if (EventHitPointsChanged != null) { EventHitPointsChanged(_currentHitPoints, _enemyData.EnemyStats.HitPoints, attackType); }
			
			if (EventLeech != null) { EventLeech(); }
			
			if (EventBleed != null) { EventBleed(); }
		}
	}
	
	//Store whether the player has the VORPAL weapon
	public void SetVorpalWeapon(bool ValueToSet, ItemWeapon.WeaponTypes type)
	{
		_shouldLoseHead = ValueToSet;
		_weaponTypeOnPlayer = type;
	}
	
	public void CombatStarted()
	{
		// Random.Range with ints excludes the upper bound, so the index runs from 0 to count - 1.
		CurrentCinematics = Random.Range(0, GetCinematicsCount());
		if (EventStartCinematics != null)
			EventStartCinematics(GetCinematics(CurrentCinematics), true);
		
	}
	
	/// <summary>
	/// Scans every stage and keeps the highest index whose HitPointsLostPercentage the lost
	/// fraction reaches. Example: 100 max hit points and 40 left give 0.6 lost, so thresholds 0,
	/// 0.5 and 0.8 select stage 1. With no match or no stages, the result is 0.
	/// </summary>
	public void VerifyStageChange()
	{
		int iCurrentStage = 0;
		float currentPercentage = 0.0f;
		
		for (int i = 0; i < _enemyData.EnemyStageVariation.Length; i++)
		{
			currentPercentage = (_enemyData.EnemyStats.HitPoints - _currentHitPoints) / _enemyData.EnemyStats.HitPoints;
			if (currentPercentage >= _enemyData.EnemyStageVariation[i].HitPointsLostPercentage)
			{
				iCurrentStage = i;
			}
		}

		if (_currentStage != iCurrentStage)
		{
			// This method only ever sets _changedStage to true. When the stage does not move, any
			// earlier true value stays in place.
			_changedStage = true;
		}
		_currentStage = iCurrentStage;
	}

	public void PlayerRevived()
	{
		_fsm.SetState(StateSecondChance);
	}
		
	//Called when player starts attacking - Reacts to player attack - Dodge, block or get hit
	public CombatEnums.AttackedResult Attacked(PlayerAttack playerAttack)
	{
		// The current state answers each call. The base EnemyState returns None, so states that do
		// not override it ignore attacks.
		return ((EnemyState)_fsm.CurrentState).Attacked(playerAttack);
	}

	//Called when the player starts its attack (before hiting or blocking)  - Used to check if the player is in range to apply damage and also avoid the attack safely
	public CombatEnums.AttackedResult PlayerStartedAttack(PlayerAttack playerAttack)
	{
		return ((EnemyState)_fsm.CurrentState).PlayerStartedAttack(playerAttack);
	}

	public void PlayerStartedBlock()
	{
		((EnemyState)_fsm.CurrentState).PlayerStartedBlock();
	}

	public float GetTotalHitPoints()
	{
		return _enemyData.EnemyStats.HitPoints;
	}
	
	public Transform GetEnemyTransform()
	{
		return gameObject.transform;
	}

	public Transform GetEnemyRootTransform()
	{
		return EnemyModelSpawner.ModelRootTransform;
	}

	public bool IsEnemyLastAttack()
	{
		return ((EnemyState)_fsm.CurrentState).IsEnemyLastAttack();
	}
	
	public void PlayerDied()
	{
		// _isVictorious is set only when the victory state is not already current. Any queued
		// perfect break turn is forced before the victory state is queued.
		if (_fsm.CurrentState != _stateVictory)
		{
			_isVictorious = true;
		}
		CancelPerfectBreak();
		_fsm.SetNextState(_stateVictory);
	}

	public void PlayerStartedSpecialAttack(CombatEnums.SpecialAttackType specialAttackType, int level)
	{
		PlayerMissedPerfectBreak();
		CancelPerfectBreak();
		// A special attack ends any open QTE and forces a queued turn; this line then switches
		// straight into the special attack state, and the next line forwards the details to it.
		_fsm.SetState(StateSpecialAttack);
		((EnemyState)_fsm.CurrentState).PlayerStartedSpecialAttack(specialAttackType, level);
	}
	
	public void PlayerFinishedSpecialAttack()
	{
		((EnemyState)_fsm.CurrentState).PlayerFinishedSpecialAttack();
	}

	public void PlayerSpecialAttackApplyDamage(PlayerAttack playerAttack)
	{
		((EnemyState)_fsm.CurrentState).PlayerSpecialAttackApplyDamage(playerAttack);
	}

	/// <summary>
	/// Flags the perfect break and queues a turn toward the dodge direction for CancelPerfectBreak
	/// to perform later. It then makes the enemy vulnerable: the cause and the avoidance percentage
	/// from the attack state are set while the blank state is current, before the vulnerable state
	/// is entered.
	/// </summary>
	public void PlayerStartedPerfectBreak(CombatEnums.DodgeDirection dodgeDirection)
	{
		StartedPerfectBreakLogic = true;
		QueueTurn = true;
		CurrentPerfectBreakDirection = dodgeDirection;	
		PerfectBreakStartTime = Time.deltaTime;
		
		_fsm.SetState(StateBlank);
		StateVulnerable.SetVulnerableCause(CombatEnums.VulnerableCause.PerfectBreak, StateAttack.PlayerAvoidancePercentage);
		_fsm.SetState(StateVulnerable);
	}

	public void PlayerMissedPerfectBreak()
	{
		// Closing the opportunity stops UpdatePerfectBreakQte from advancing the timer or setting
		// the timeScale from the next frame on.
		IsOpenForPerfectBreak = false;
		EndPerfectBreakQte();
	}

	public void OpenPerfectBreakOpportunity()
	{

		// Nothing opens unless the player controller reports it can handle a perfect break;
		// otherwise the timer and flags stay as they were.
		if (_playerController.CanHandlePerfectBreak)
		{
			IsOpenForPerfectBreak = true;
			ElapsedQteTime = 0f;
			if (_enemyData.EnemyFightStyle.PerfectBreakQteConfig.EnableRandomQte)
			{
				// Tutorial mode always uses case 2; otherwise Random.Range(1, 7) yields 1 to 6.
				// Cases 1 to 3 expect a left dodge and cases 4 to 6 a right dodge, each with its
				// own slash direction. The ring duration sent out is scaled by the slowdown
				// factor, as in the timer checks.
				int number = 2;
				
				if (!_perfectBreakTutorial)
				{
					number = Random.Range(1, 7);
				}
				
				switch (number)
				{
				case 1:
					StartPerfectBreakRandomQteSlash(_enemyData.EnemyFightStyle.PerfectBreakQteConfig.QteRingDuration * _playerController.GetPerfectBreakSlowdownFactor(), CombatEnums.Direction.DownLeft);
					PossiblePerfectBreakDirectionSlash = CombatEnums.Direction.DownLeft;
					PossiblePerfectBreakDirection = CombatEnums.DodgeDirection.Left;
					break;
				case 2:
					StartPerfectBreakRandomQteSlash(_enemyData.EnemyFightStyle.PerfectBreakQteConfig.QteRingDuration * _playerController.GetPerfectBreakSlowdownFactor(), CombatEnums.Direction.Left);
					PossiblePerfectBreakDirectionSlash = CombatEnums.Direction.Left;
					PossiblePerfectBreakDirection = CombatEnums.DodgeDirection.Left;
					break;
				case 3:
					StartPerfectBreakRandomQteSlash(_enemyData.EnemyFightStyle.PerfectBreakQteConfig.QteRingDuration * _playerController.GetPerfectBreakSlowdownFactor(), CombatEnums.Direction.UpLeft);
					PossiblePerfectBreakDirectionSlash = CombatEnums.Direction.UpLeft;
					PossiblePerfectBreakDirection = CombatEnums.DodgeDirection.Left;
					break;
				case 4:
					StartPerfectBreakRandomQteSlash(_enemyData.EnemyFightStyle.PerfectBreakQteConfig.QteRingDuration * _playerController.GetPerfectBreakSlowdownFactor(), CombatEnums.Direction.DownRight);
					PossiblePerfectBreakDirectionSlash = CombatEnums.Direction.DownRight;
					PossiblePerfectBreakDirection = CombatEnums.DodgeDirection.Right;
					break;
				case 5:
					StartPerfectBreakRandomQteSlash(_enemyData.EnemyFightStyle.PerfectBreakQteConfig.QteRingDuration * _playerController.GetPerfectBreakSlowdownFactor(), CombatEnums.Direction.Right);
					PossiblePerfectBreakDirectionSlash = CombatEnums.Direction.Right;
					PossiblePerfectBreakDirection = CombatEnums.DodgeDirection.Right;
					break;
				case 6:
					StartPerfectBreakRandomQteSlash(_enemyData.EnemyFightStyle.PerfectBreakQteConfig.QteRingDuration * _playerController.GetPerfectBreakSlowdownFactor(), CombatEnums.Direction.UpRight);
					PossiblePerfectBreakDirectionSlash = CombatEnums.Direction.UpRight;
					PossiblePerfectBreakDirection = CombatEnums.DodgeDirection.Right;
					break;
				default:
					break;
				}
			}
			else
			{
				// Without random QTEs, only the ring duration is sent, and no expected direction
				// is recorded.
				if (StartPerfectBreakQte != null) StartPerfectBreakQte(_enemyData.EnemyFightStyle.PerfectBreakQteConfig.QteRingDuration * _playerController.GetPerfectBreakSlowdownFactor());
			}
		}
	}
	
	public void FinishCinematics(bool intro, bool skiped)
	{
		// An intro reaches the current state only when it was skipped; an unskipped intro does
		// nothing here. Other cinematics always queue the idle state, and a skip forces idle
		// first.
		if (intro)
		{
			if (skiped)
			{
				((EnemyState)_fsm.CurrentState).FinishCinematics();
			}
		}
		else
		{
			if (skiped)
			{
				ForceIdle();
			}
			_fsm.SetNextState(StateIdle);
		}
	}

	public bool IsEnemyAlive()
	{
		// Matches ReduceHitPoints, which treats anything under 1 as dead.
		return _currentHitPoints >= 1f;
	}
	
	public string EnemyId()
	{
		return _enemyData.Id;
	}
	
	public void ForceTurn(CombatEnums.DodgeDirection dodgeDirection)
	{
		// Skips the state check done in Turn and hands the direction straight to the turn state
		// object, whichever state is current.
		StateTurn.ForceTurn(dodgeDirection);
	}
	
	public void Turn(CombatEnums.DodgeDirection dodgeDirection)
	{
		// A turn already in progress is not restarted. Otherwise the turn state is entered and
		// given the direction, and the perfect break timer is reset.
		if (_fsm.CurrentState != _stateTurn)
		{
			_fsm.SetState(StateTurn);
			((EnemyState)_fsm.CurrentState).Turn(dodgeDirection);

			ElapsedPerfectBreakTime = 0f;
		}
	}
	
	public void CancelPerfectBreak()
	{
		// Acts only while a turn is queued from PlayerStartedPerfectBreak, so repeated calls after
		// the first do nothing.
		if (QueueTurn)
		{
			QueueTurn = false;
			StartedPerfectBreakLogic = false;
			ForceTurn(CurrentPerfectBreakDirection);

			ElapsedPerfectBreakTime = 0f;
		}
	}
	
	
	/// <summary>
	/// Bleeding can never kill: hit points stop at 1, so 3 left minus 5 damage gives 1. No hit
	/// point event is raised from here.
	/// </summary>
	public void Bleed(float damage)
	{
		_currentHitPoints -= damage;
		if (_currentHitPoints < 1f)
		{
			_currentHitPoints = 1f;
			StateVulnerable.SetDamageTexture();
		}
		else
		{
			VerifyStageChange();
		}
	}

	public void LoseHead()
	{
		// Needs a head instance, violence enabled, and either the vorpal flag or one specific
		// enemy id. With a mace and a break node, the head moves onto that node without blood;
		// otherwise the lost node is used, with a head blood spill. If either node was used, the
		// head is then snapped to its new parent's origin.
		if (_modelSpawner.ModelHeadInstance != null)
		{
			if (SettingsManager.Instance.ViolenceEnabled)
			{
				if (_shouldLoseHead || _enemyData.Id == "10_06_Emperor_behead")
				{
					if (_weaponTypeOnPlayer == ItemWeapon.WeaponTypes.Mace && _goreHeadBreakNode != null)
					{
						_modelSpawner.ModelHeadInstance.gameObject.transform.parent = _goreHeadBreakNode.transform;
					}
					else if (_goreHeadLostNode != null)
					{
						_modelSpawner.ModelHeadInstance.gameObject.transform.parent = _goreHeadLostNode.transform;
						BloodSpill("Head");
					}
					_modelSpawner.ModelHeadInstance.gameObject.transform.localPosition = Vector3.zero;
					_modelSpawner.ModelHeadInstance.gameObject.transform.localRotation = Quaternion.identity;
				}
			}
		}
	}
	
	public void BloodSpill(string bodyPart)
	{
		if (SettingsManager.Instance.ViolenceEnabled)
		{
			// Unknown body parts, and a Head request without the vorpal flag, do nothing.
			switch (bodyPart)
			{
				case "Neck": 
					_effectsController.FlowEnemyBlood(_neckBloodSpawner.transform, "Neck");
					break;
				case "Head":
				if (_shouldLoseHead)
					_effectsController.FlowEnemyBlood(_neckBloodSpawner.transform, "Head");
					break;
			}
		}
	}

	public void ChangeNode(string nodeToChange)
	{
		// Release detaches the hand object to the scene root. Attach reparents it to its hand node
		// and snaps it to the node's origin. Unknown names are ignored, and the cached hand object
		// and node must exist for the chosen case.
		switch (nodeToChange)
		{
		case "ReleaseLeftHand":
			_leftHandObject.parent = null;
			break;
		case "ReleaseRightHand":
			_rightHandObject.parent = null;
			break;
		case "AttachRightHand":
			_rightHandObject.parent = _rightHandNode.transform;
			_rightHandObject.localPosition = Vector3.zero;
			_rightHandObject.localRotation = Quaternion.identity;
			break;
		case "AttachLeftHand":
			_leftHandObject.parent = _leftHandNode.transform;
			_leftHandObject.localPosition = Vector3.zero;
			_leftHandObject.localRotation = Quaternion.identity;
			break;
		}
	}

	public CombatEnums.FightStyles GetEnemyFightStyle()
	{
		// Falls back to WeaponAndShield when no enemy data is assigned.
		if (_enemyData != null)
		{
			return _enemyData.EnemyFightStyle.FightStyle;
		}
	
		return CombatEnums.FightStyles.WeaponAndShield;
	}

	/// <summary>
	/// Base for the enemy states. Every hook defaults to doing nothing or returning None or false,
	/// so a state overrides only the player actions it reacts to.
	/// </summary>
	public class EnemyState : Fsm<EnemyController>.StateBase
	{
		public override void Init(EnemyController owner, Fsm<EnemyController> fsm)
		{
			base.Init(owner, fsm);
		}

		public virtual CombatEnums.AttackedResult Attacked(PlayerAttack playerAttack)
		{
			return CombatEnums.AttackedResult.None;
		}

		public virtual CombatEnums.AttackedResult PlayerStartedAttack(PlayerAttack playerAttack)
		{
			return CombatEnums.AttackedResult.None;
		}
		
		public virtual void PlayerStartedBlock()
		{
		}

		public virtual void PlayerStartedSpecialAttack(CombatEnums.SpecialAttackType specialAttackType, int level)
		{
		}

		public virtual void PlayerFinishedSpecialAttack()
		{
		}

		public virtual void PlayerSpecialAttackApplyDamage(PlayerAttack playerAttack)
		{
		}

		public virtual void FinishCinematics()
		{
		}

		public virtual bool IsEnemyLastAttack()
		{
			return false;
		}
		
		public virtual bool CanPerformCinematics()
		{
			return false;
		}
		
		public virtual bool IsDamageAnimPlaying()
		{
			return false;
		}
		
		public virtual void Turn(CombatEnums.DodgeDirection dodgeDirection) {}
	}
	
	/// <summary>
	/// The ref parameter is what lets EventReduceHitPoints subscribers rewrite the damage before
	/// ReduceHitPoints applies it.
	/// </summary>
	public delegate void ReduceHitPointsHandler(ref float amount);		
	
}
