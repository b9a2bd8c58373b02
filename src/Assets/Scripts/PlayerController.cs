/*
 * Runs the player side of a duel. A finite-state machine of player states decides which input is
 * acted on: gestures, block, dodge, special attack and potions. Each input handler checks a
 * capability flag and IsAble, then a Can* predicate for the current state, and then switches state
 * and passes the input to the state object. Enemy hits arrive through Attacked, which tries dodge,
 * then block, then damage. Hit points and stamina live in the shared PlayerConfig.Stats, and
 * results are reported through public delegate fields. Init must run before Start, because Setup
 * reads the profile and model that Init assigns.
 */
using UnityEngine;
using System.Collections;

public class PlayerController : MonoBehaviour, IPlayerController, IPlayerInput
{
    #region Properties - Associations
    /// <summary>
    /// Built in Awake from all twelve state objects, with StateBlank passed as its third argument.
    /// Every Can* and IsAble check compares its CurrentState with the state fields by reference.
    /// </summary>
    private Fsm<PlayerController> _fsm;
    public PlayerStateIdle StateIdle { get { return _stateIdle; } }
    public PlayerStateAttack StateAttack { get { return _stateAttack; } }
    public PlayerStateBlock StateBlock { get { return _stateBlock; } }
    public PlayerStateDodge StateDodge { get { return _stateDodge; } }
    public PlayerStatePerfectBreak StatePerfectBreak { get { return _statePerfectBreak; } }
    public PlayerStateSpecialAttack StateSpecialAttack { get { return _stateSpecialAttack; } }
    public PlayerStateCinematics StateCinematics { get { return _stateCinematics; } }
    public PlayerStateDamage StateDamage { get { return _stateDamage; } }
    public PlayerStateVictory StateVictory { get { return _stateVictory; } }
    public PlayerStateDead StateDead { get { return _stateDead; } }
    public PlayerStateBlank StateBlank { get { return _stateBlank; } }
    public PlayerStateRecoverFromDead StateRecoverFromDead { get { return _stateRecoverFromDead; } }
    #endregion

    #region Fields - States
    /// <summary>
    /// Each state object is created once in Awake and reused afterwards. The public properties
    /// above return these same instances, so identity checks such as _fsm.CurrentState == StateIdle
    /// stay valid for the component's whole lifetime.
    /// </summary>
    private PlayerStateIdle _stateIdle;
    private PlayerStateAttack _stateAttack;
    private PlayerStateBlock _stateBlock;
    private PlayerStateDodge _stateDodge;
    private PlayerStatePerfectBreak _statePerfectBreak;
    private PlayerStateSpecialAttack _stateSpecialAttack;
    private PlayerStateCinematics _stateCinematics;
    private PlayerStateDamage _stateDamage;
    private PlayerStateVictory _stateVictory;
    private PlayerStateDead _stateDead;
    private PlayerStateBlank _stateBlank;
    private PlayerStateRecoverFromDead _stateRecoverFromDead;
    #endregion
    #region Events - Exposition
    public System.Action EventPlayerDied;
    public System.Action<CombatEnums.Character> EventPlayerInitialized;
    public System.Action<CombatEnums.Character> EventCinematicsFinished;
    #endregion
    #region Events - Reverse Call
    /// <summary>
    /// The amount is passed by ref so subscribers can change the damage before it is subtracted.
    /// ReduceHp passes its damage through this after immortality has already set it to zero. For
    /// example, a listener that halves the amount turns a 20-point hit into 10.
    /// </summary>
    public delegate void ReduceHitPointsHandler(ref float amount);

    public ReduceHitPointsHandler EventReduceHitPoints;

    /// <summary>
    /// With several subscribers, the multicast call passes the same ref variable along the chain.
    /// Each handler therefore sees the value left by the one before it, and ReduceHp subtracts
    /// whatever the last one leaves.
    /// </summary>
    public void RaiseEventReduceHitPoints(ref float amount)
    {
        if (EventReduceHitPoints != null)
        {
            EventReduceHitPoints(ref amount);
        }
    }
    #endregion
    #region Events - Action Buttons
    public System.Action<bool> EventEnableButtons;
    public System.Action<bool> EventEnableBlock;
    public System.Action<bool> EventEnableSpecialAttack;
    public System.Action<CombatEnums.DodgeDirection, bool> EventEnableDodge;
    public System.Action<bool> EventEnableButtonMenuPotion;
    public System.Action<ItemPotion.PotionType, bool> EventEnablePotion;
    public System.Action<bool> EventEnableHealthPotion;
    public System.Action<bool> EventEnableAttackPowerPotion;
    public System.Action<bool> EventEnableStaminaPotion;

    /// <summary>
    /// Each Set*ButtonState method pairs a visibility event from the Player Status region with an
    /// enable event from this region. Visibility is raised first, and either half is skipped when
    /// it has no subscriber.
    /// </summary>
    public void SetBlockButtonState(bool visible, bool enabled)
    {
        if (EventSetBlockVisible != null)
        {
            EventSetBlockVisible(visible);
        }
        if (EventEnableBlock != null)
        {
            EventEnableBlock(enabled);
        }
    }

    public void SetSpecialAttackButtonState(bool visible, bool enabled)
    {
        if (EventSetSpecialAttackVisible != null)
        {
            EventSetSpecialAttackVisible(visible);
        }
        if (EventEnableSpecialAttack != null)
        {
            EventEnableSpecialAttack(enabled);
        }
    }

    /// <summary>
    /// The direction goes to both events so that listeners can show or enable one dodge button
    /// without touching the other.
    /// </summary>
    public void SetDodgeButtonState(CombatEnums.DodgeDirection direction, bool visible, bool enabled)
    {
        if (EventSetDodgeVisible != null)
        {
            EventSetDodgeVisible(direction, visible);
        }
        if (EventEnableDodge != null)
        {
            EventEnableDodge(direction, enabled);
        }
    }

    public void SetPotionMenuButtonState(bool visible, bool enabled)
    {
        if (EventSetPotionMenuVisible != null)
        {
            EventSetPotionMenuVisible(visible);
        }
        if (EventEnableButtonMenuPotion != null)
        {
            EventEnableButtonMenuPotion(enabled);
        }
    }

    /// <summary>
    /// The potion type comes last in this method's parameters but first in both events it raises.
    /// </summary>
    public void SetPotionButtonState(bool visible, bool enabled, ItemPotion.PotionType type)
    {
        if (EventSetPotionVisible != null)
        {
            EventSetPotionVisible(type, visible);
        }
        if (EventEnablePotion != null)
        {
            EventEnablePotion(type, enabled);
        }
    }
    #endregion
    #region Events - Player Status
    public System.Action<bool> EventSetGuiVisible;
    public System.Action<bool> EventSetBlockVisible;
    public System.Action<bool> EventSetSpecialAttackVisible;
    public System.Action<CombatEnums.DodgeDirection, bool> EventSetDodgeVisible;
    public System.Action<bool> EventSetPotionMenuVisible;
    public System.Action<ItemPotion.PotionType, bool> EventSetPotionVisible;
    public System.Action<ItemPotion.PotionType, bool> EventSetBuffIconRender;
    public System.Action<CombatEnums.DodgeDirection, bool> EventDodgePressed;
    public System.Action<bool> EventBlockPressed;
    public System.Action EventBlockDamage;
    public System.Action<ItemPotion.PotionType> EventPotionPressed;
    public System.Action<ItemPotion.PotionType> EventUpdatePotionGui;
    public System.Action EventUpdatePotionGetMore;
    #endregion
    #region Events - Status Changed
    /// <summary>
    /// Raised with current HP, total HP and the attack type that caused the change. Restart and the
    /// health-potion bar update report Weak and Strong respectively, even though no attack
    /// happened.
    /// </summary>
    public System.Action<float, float, CombatEnums.AttackType> EventHitPointsChanged;
    public System.Action<float, float> EventStaminaChangedHandler;
    /// <summary>
    /// Raised by UpdateSpecialAttackBar with the points inside the current bar segment, the size of
    /// that segment, and the level index.
    /// </summary>
    public System.Action<float, float, int> EventSpecialAttackPointsChangedHandler;
    public System.Action<int> EventSpecialAttack;
    public System.Action<int, bool> EventSpecialAttackResult;
    public System.Action EventUpdateOutOfStamina;
    public System.Action<bool> EventOutOfStamina;
    #endregion
    #region Events - Combat Results
    public System.Action EventRegularBlockSuccessful;
    public System.Action EventRegularBlockFailed;
    public System.Action EventLastAttackBlockSuccessful;
    public System.Action EventLastAttackBlockFailed;
    public System.Action EventRegularDodgeSuccessful;
    public System.Action EventRegularDodgeFailed;
    public System.Action EventLastAttackDodgeSuccessful;
    public System.Action EventLastAttackDodgeFailed;
    public System.Action EventRegularParrySuccessful;
    public System.Action EventRegularParryFailed;
    public System.Action EventLastAttackParrySuccessful;
    public System.Action EventLastAttackParryFailed;
    public System.Action<bool> EventScratch;
    public System.Action<float, bool> EventRegularAttack;
    public System.Action<int, int, bool, bool> EventLastAttack;
    public System.Action EventAttackMissed;
    public System.Action EventAttackBlocked;
    #endregion
    #region Events - Victory & Defeat
    public System.Action<PlayerVictoryStageData, string, WorldMapActData.CombatData.EventMasteryLevel> EventVictory;
    public System.Action<PlayerLostStageData, string> EventLost;
    public System.Action<PlayerDeadStageData> EventPlayerCountDownFinished;
    #endregion
    #region Events - Potion Updates
    public System.Action<PotionWrapper> EventUpdatePotionAmount;
    public System.Action<PotionWrapper> EventUpdatePotionTimer;
    public System.Action EventDisableBuffIcons;
    public System.Action<bool> EventBuffStaminaBar;
    public System.Action<bool> EventBuffAttackPower;
    public System.Action EventFullHealthWarning;
    #endregion
    #region Events - UI/Input Reactions
    public System.Action<bool> EventHandleBlock;
    public System.Action<CombatEnums.Direction> EventHandleGesture;
    public System.Action<CombatEnums.DodgeDirection, bool> EventHandleDodge;
    public System.Action<bool> EventHandleSpecialAttack;
    #endregion
    #region Events - Battle Control
    public System.Action EventStartAttackPreparation;
    public System.Action EventStartAttackExecution;
    public System.Action EventStartAttackOvershoot;
    public System.Action EventStartAttackBlend;
    public System.Action EventStartPerfectBreak;
    public System.Action EventEndPerfectBreak;
    public System.Action EventPerfectBreakFailed;
    #endregion
    #region Events - Resurrection
    /// <summary>
    /// ReduceHp calls this when HP falls below 1 and treats a true result as a resurrection, which
    /// skips the whole death path. With several subscribers, only the last handler's return value
    /// is used.
    /// </summary>
    public System.Func<bool> EventResurrect;
    #endregion

    /// <summary>
    /// These public wrappers raise the matching battle-control event only when it has subscribers.
    /// HandleGesture itself uses the perfect-break ones.
    /// </summary>
    public void RaiseEventStartAttackPreparation()
    {
        if (EventStartAttackPreparation != null)
        {
            EventStartAttackPreparation();
        }
    }

    public void RaiseEventStartAttackExecution()
    {
        if (EventStartAttackExecution != null)
        {
            EventStartAttackExecution();
        }
    }

    public void RaiseEventStartAttackOvershoot()
    {
        if (EventStartAttackOvershoot != null)
        {
            EventStartAttackOvershoot();
        }
    }
    
    public void RaiseEventStartAttackBlend()
    {
        if (EventStartAttackBlend != null)
        {
            EventStartAttackBlend();
        }
    }
    
    public void RaiseEventStartPerfectBreak()
    {
        if (EventStartPerfectBreak != null)
        {
            EventStartPerfectBreak();
        }
    }
    
    public void RaiseEventPerfectBreakFailed()
    {
        if (EventPerfectBreakFailed != null)
        {
            EventPerfectBreakFailed();
        }
    }

    /// <summary>
    /// Found by scene object name in Init. Init also assigns its spark, parry, blood, revive and
    /// power-up spawn points from nodes on the spawned model.
    /// </summary>
    private IGeneralEffectsController _effectsController;
    public IGeneralEffectsController EffectsController { get { return _effectsController; } }

    private ICombatCamera _combatCamera;
    public ICombatCamera CombatCamera { get { return _combatCamera; } }

    /// <summary>
    /// Set in Init. HandleDodge, HandleGesture, ReduceHp, EnemyDied and FinishCinematics all
    /// dereference it, so input must not arrive before Init.
    /// </summary>
    public IEnemyController EnemyController { get; set; }

    private CombatTime _combatTime;
    public CombatTime CombatTimeWrapper { get { return _combatTime; } }

    private PlayerSoundController _soundController;
    public PlayerSoundController SoundController { get { return _soundController; } set { _soundController = value; } }

    /// <summary>
    /// These are filled by Init from the spawned model. Setup's ChangeNode calls need ModelSword,
    /// ModelShield and the hand nodes, which is why Init has to come first.
    /// </summary>
    public AnimationUtil AnimationUtil { get; private set; }
    public ModelSpawner ModelSpawner { get; private set; }
    public GameObject Node { get; private set; }
    public GameObject Model { get; private set; }
    public Transform ModelBody { get; private set; }
    public Transform ModelHead { get; private set; }
    public Transform ModelLeftHandObject { get; private set; }
    public Transform ModelRightHandObject { get; private set; }
    public GameObject ModelLeftHandNode { get; private set; }
    public GameObject ModelRightHandNode { get; private set; }
    public Transform ModelSword { get; private set; }
    public Transform ModelShield { get; private set; }

    private PlayerProfile _playerProfile;
    private PlayerConfig _playerConfig;
    public PlayerConfig PlayerConfig { get { return _playerConfig; } set { _playerConfig = value; } }

    private CombatEnums.PlayerScreenPosition _playerScreenPosition;
    public CombatEnums.PlayerScreenPosition PlayerScreenPosition { get { return _playerScreenPosition; } set { _playerScreenPosition = value; } }

    private PlayerPerks _playerPerks;
    public PlayerPerks PlayerPerks { get { return _playerPerks; } }  
    /// <summary>
    /// Nothing in this class assigns this field. Init, the special-attack code, Attacked and
    /// StaminaRegen all read it, so it must be filled before Init runs. Because it is public, Unity
    /// can serialize it.
    /// </summary>
    public PlayerCombatData _playerCombatData;
    public PlayerCombatData PlayerCombatData { get { return _playerCombatData; } }  
    /// <summary>
    /// This config is read but never assigned in this class. It supplies the QTE angle tolerance,
    /// the turning angle and the values returned by the getters below.
    /// </summary>
    public PerfectBreakConfig _perfectBreakConfig;
    public PerfectBreakConfig PerfectBreakConfig { get { return _perfectBreakConfig; } } 
    /// <summary>
    /// Init copies this into the profile's LifeLossProfile, and RestoreMinimumLife reads it from
    /// there.
    /// </summary>
    public PlayerLifeLossBehaviourConfig _lifeLossProfile;
    public PlayerLifeLossBehaviourConfig PlayerLossLifeProfile { get { return _lifeLossProfile; } }
    private PlayerPotionSystem _potionSystem;
    public PlayerPotionSystem PotionSystemWrapper { get { return _potionSystem; } }
    /// <summary>
    /// A one-slot attack queue in which Direction.None means empty. HandleGesture stores a gesture
    /// here when an attack cannot start yet, and Update replays it once CanAttack allows. A newer
    /// gesture overwrites an older one, and dodge presses, ResetAttackQueue and CanQueueAttack =
    /// false clear it.
    /// </summary>
    private Gesture.GestureData _nextAttack;

    private PlayerStatistics _statistics;
    public PlayerStatistics Statistics { get { return _statistics; } }

    /// <summary>
    /// _isPaused blocks IsAble and delays resuming animation. _isVictorious is set by EnemyDied and
    /// consumed in Update. _staminaDepleted is set by ReduceStamina and cleared by StaminaRegen.
    /// _queueCinematics is set by StartCinematics and cleared when Update enters StateCinematics,
    /// or by ForceIdle and RecoverFromDeath. All four are reset in Setup.
    /// </summary>
    private bool _isPaused = false;
    private bool _isVictorious = false;
    private bool _staminaDepleted = false;
    private bool _queueCinematics = false;
    public bool Intro { get; set; }
    /// <summary>
    /// Read from the equipped weapon in Init and handed to the enemy controller when the enemy
    /// dies.
    /// </summary>
    private bool _vorpalWeapon = false;

    /// <summary>
    /// The violence setting seen on the previous check. UpdateViolenceCfg compares it with
    /// SettingsManager every updating frame so that it reacts only when the setting changes.
    /// </summary>
    private bool _oldViolenceCfg = false;

    /// <summary>
    /// True from FinishCinematics of the intro until CombatStarted. During that window HandlePotion
    /// accepts potions even when IsAble would refuse them.
    /// </summary>
    private bool _isOnCombatPrepare = false;

    private float _specialAttackPoints = 0.0f;
    /// <summary>
    /// Every write, including the += in Attacked and Damage, goes through this setter. The setter
    /// recomputes the level, may clamp the value to the top threshold, and notifies the
    /// special-attack bar.
    /// </summary>
    public float SpecialAttackPoints
    {
        get { return _specialAttackPoints; }
        set 
        { 
            _specialAttackPoints = value;
            UpdateSpecialAttackLevel();
        }
    }

    private ItemWeapon.WeaponTypes _weaponType;
    
    private CombatEnums.FightStyles _currentEnemyFightStyle;
    /// <summary>
    /// The setter searches SpecialAttacks linearly for the first entry with this fight style and
    /// falls back to index 0 when none matches. Because it reads _playerCombatData, that data must
    /// be assigned before this property is set.
    /// </summary>
    public CombatEnums.FightStyles CurrentEnemyFightStyle
    {
        get { return _currentEnemyFightStyle; }
        set 
        { 
            _currentEnemyFightStyle = value;
            _currentEnemyFightStyleIndex = 0;
            for (int i = 0; i < _playerCombatData.SpecialAttacks.GetLength(0); i++)
            {
                if (_currentEnemyFightStyle == _playerCombatData.SpecialAttacks[i].EnemyFightStyle)
                {
                    _currentEnemyFightStyleIndex = i;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Selects which SpecialAttacks entry supplies the point rewards and level thresholds used
    /// throughout the class.
    /// </summary>
    private int _currentEnemyFightStyleIndex;
    public int CurrentEnemyFightStyleIndex { get { return _currentEnemyFightStyleIndex; } }


    #region Properties - Behaviour
    private bool _canUpdate = true;
    public bool CanUpdate { get { return _canUpdate; } set { _canUpdate = value; } }

    public bool _noGrazeEnabled = true;
    public bool NoGrazeEnabled { get { return _noGrazeEnabled; } set { _noGrazeEnabled = value; } }
    
    private bool _canAnimate = true;
    /// <summary>
    /// Turning animation on resumes it only when the game is not paused, and Resume in turn checks
    /// _canAnimate. AnimationUtil must therefore both allow animation and be unpaused to run. Setup
    /// writes the backing field directly and does not touch AnimationUtil.
    /// </summary>
    public bool CanAnimate
    {
        get { return _canAnimate; }
        set
        {
            if (value)
            {
                if (!_isPaused)
                {
                    AnimationUtil.Resume();
                }
            }
            else
            {
                AnimationUtil.Pause();
            }
            _canAnimate = value;
        }
    }

    /// <summary>
    /// These capability flags let outside code switch individual inputs off. Setup turns most of
    /// them back on, but it does not reset CanHandleParry or CanHandlePerfectBreak.
    /// </summary>
    private bool _canHandleBlock = true;
    public bool CanHandleBlock { get { return _canHandleBlock; } set { _canHandleBlock = value; } }

    private bool _canHandleParry = true;
    public bool CanHandleParry { get { return _canHandleParry; } set { _canHandleParry = value; } }

    private bool _canHandleDodge = true;
    public bool CanHandleDodge { get { return _canHandleDodge; } set { _canHandleDodge = value; } }

    private bool _canHandlePerfectBreak = true;
    public bool CanHandlePerfectBreak { get { return _canHandlePerfectBreak; } set { _canHandlePerfectBreak = value; } }

    private bool _canHandleGesture = true;
    public bool CanHandleGesture { get { return _canHandleGesture; } set { _canHandleGesture = value; } }

    private bool _canHandleSpecialAttack = true;
    public bool CanHandleSpecialAttack { get { return _canHandleSpecialAttack; } set { _canHandleSpecialAttack = value; } }

    private bool _canHandlePotion = true;
    public bool CanHandlePotion { get { return _canHandlePotion; } set { _canHandlePotion = value; } }

    private bool _canQueueAttack = true;
    /// <summary>
    /// Turning queuing off also empties any gesture already waiting in _nextAttack, so a stale
    /// attack cannot fire later.
    /// </summary>
    public bool CanQueueAttack
    {
        get { return _canQueueAttack; }
        set 
        { 
            _canQueueAttack = value;
            if (!value)
            {
                ResetAttackQueue();
            }
        }
    }

    /// <summary>
    /// These methods delegate to the potion system. That system is created in Setup, so they need
    /// Start (or Restart) to have run first.
    /// </summary>
    public bool GetTutorialPotionEnabledOfType(ItemPotion.PotionType type)
    {
        return _potionSystem.GetIsPotionEnabledInTutorial(type);
    }
    public void SetCanHandlePotionOfType(ItemPotion.PotionType type, bool valueToSet)
    {
        _potionSystem.SetPotionUnlockedInTutorial(type, valueToSet);
    }

    /// <summary>
    /// None lets every attack direction through. Any other value makes HandleGesture ignore
    /// gestures whose direction differs. DodgeDirectionFilter below restricts HandleDodge the same
    /// way.
    /// </summary>
    private CombatEnums.Direction _attackDirectionFilter = CombatEnums.Direction.None;
    public CombatEnums.Direction AttackDirectionFilter { get { return _attackDirectionFilter; } set { _attackDirectionFilter = value; } }

    private CombatEnums.DodgeDirection _dodgeDirectionFilter = CombatEnums.DodgeDirection.None;
    public CombatEnums.DodgeDirection DodgeDirectionFilter { get { return _dodgeDirectionFilter; } set { _dodgeDirectionFilter = value; } }
    #endregion
    #region Properties - Status
    /// <summary>
    /// These defaults are restored by Restart. FinishCinematics recomputes PlayerDegAngle from the
    /// player and enemy positions after non-intro cinematics.
    /// </summary>
    private float _playerDegAngle = 140.0f;
    public float PlayerDegAngle { get { return _playerDegAngle; } set { _playerDegAngle = value; } }

    private float _currentDegAngle = 180.0f;
    public float CurrentDegAngle { get { return _currentDegAngle; } set { _currentDegAngle = value; } }

    private Transform _combatPositionTransform;
    public Transform CombatPositionTransform { get { return _combatPositionTransform; } set { _combatPositionTransform = value; } }

    public Transform GetPlayerTransform()
    {
        return this.gameObject.transform;
    }

    public Transform GetPlayerRootTransform()
    {
        return this.ModelSpawner.ModelRootTransform;
    }

    /// <summary>
    /// The index is used on the config array without a bounds check.
    /// </summary>
    public int GetQteMinSuccessesToActivate(int index)
    {
        return _perfectBreakConfig.QteMinSuccessesToActivate[index];
    }

    public float GetPerfectBreakTurningAngle()
    {
        return _perfectBreakConfig.PerfectBreakTurningAngle;
    }

    public float GetPerfectBreakSlowdownFactor()
    {
        return _perfectBreakConfig.PerfectBreakSlowdownFactor;
    }

    /// <summary>
    /// Holds the signed sum of perfect-break turns: each break toward the left adds the turning
    /// angle and any other direction subtracts it. With a 30-degree angle, two left breaks give 60.
    /// Restart resets it to 0.
    /// </summary>
    private float _currentPerfectBreakAngle = 0.0f;
    public float CurrentPerfectBreakAngle() { return _currentPerfectBreakAngle; }

    /// <summary>
    /// When this is set, ReduceHp sets the damage to 0 before the ReduceHitPoints listeners see it.
    /// </summary>
    private bool _playerImmortal = false;
    public bool PlayerImmortal { get { return _playerImmortal; } set { _playerImmortal = value; } }

    private float _additionalDamage = 0.0f;
    public float AdditionalDamage { get { return _additionalDamage; } set { _additionalDamage = value; } }

    /// <summary>
    /// Both values are passed to the potion system's cooldown upgrades in Setup, so changing them
    /// afterwards has no effect until the next Setup.
    /// </summary>
    private float _perkAttackPotionAdditionalTime = 0.0f;
    public float PerkAttackPotionAdditionalTime { get { return _perkAttackPotionAdditionalTime; } set { _perkAttackPotionAdditionalTime = value; } }

    private float _perkStaminaPotionAdditionalTime = 0.0f;
    public float PerkStaminaPotionAdditionalTime { get { return _perkStaminaPotionAdditionalTime; } set { _perkStaminaPotionAdditionalTime = value; } }

    private float _perkSpecialDamageFactor = 1.0f;
    public float PerkSpecialDamageFactor { get { return _perkSpecialDamageFactor; } set { _perkSpecialDamageFactor = value; } }

    /// <summary>
    /// Scales every special-attack threshold in GetSpecialTotalPoints. A level needing 100 points
    /// with a factor of 1.5 needs 150.
    /// </summary>
    private float _perkSpecialChargeFactor = 1.0f;
    public float PerkSpecialChargeFactor { get { return _perkSpecialChargeFactor; } set { _perkSpecialChargeFactor = value; } }

    private float _perkComboDamageFactor = 1.0f;
    public float PerkComboDamageFactor { get { return _perkComboDamageFactor; } set { _perkComboDamageFactor = value; } }

    private float _perkBaseXpBonus = 0.0f;
    public float PerkBaseXpBonus { get { return _perkBaseXpBonus; } set { _perkBaseXpBonus = value; } }

    private float _perkBaseScBonus = 0.0f;
    public float PerkBaseScBonus { get { return _perkBaseScBonus; } set { _perkBaseScBonus = value; } }

    private float _perkCrowdXpBonus = 0.0f;
    public float PerkMasteryXpBonus { get { return _perkCrowdXpBonus; } set { _perkCrowdXpBonus = value; } }

    private float _perkCrowdScBonus = 0.0f;
    public float PerkMasteryScBonus { get { return _perkCrowdScBonus; } set { _perkCrowdScBonus = value; } }

    /// <summary>
    /// Returns the cumulative point threshold for a level index, which must be in the range 0 to
    /// SpecialLevel.Length - 1. Both UpdateSpecialAttackLevel and HandleSpecialAttack compare the
    /// raw point total against these values.
    /// </summary>
    public float GetSpecialTotalPoints(int level)
    {
        return _playerCombatData.SpecialAttacks[_currentEnemyFightStyleIndex].SpecialLevel[level].TotalPoints * _perkSpecialChargeFactor;
    }

    #endregion

    #region Unity Events
    /// <summary>
    /// Runs before Start, so the state machine already exists when Setup and Update first use it.
    /// </summary>
    private void Awake()
    {
        _stateIdle = new PlayerStateIdle();
        _stateAttack = new PlayerStateAttack();
        _stateBlock = new PlayerStateBlock();
        _stateDodge = new PlayerStateDodge();
        _statePerfectBreak = new PlayerStatePerfectBreak();
        _stateSpecialAttack = new PlayerStateSpecialAttack();
        _stateCinematics = new PlayerStateCinematics();
        _stateDamage = new PlayerStateDamage();
        _stateVictory = new PlayerStateVictory();
        _stateDead = new PlayerStateDead();
        _stateBlank = new PlayerStateBlank();
        _stateRecoverFromDead = new PlayerStateRecoverFromDead();
        // Every element of this array must derive from PlayerController.State, because the
        // controller casts CurrentState to State before calling any of its virtual methods.
        Fsm<PlayerController>.StateBase[] states = { StateIdle, StateAttack, StateBlock, StateDodge, StatePerfectBreak, StateSpecialAttack, StateCinematics, StateDamage, StateVictory, StateDead, StateRecoverFromDead, StateBlank };
        _fsm = new Fsm<PlayerController>(this, states, StateBlank);
    }

    private void Start()
    {
        Setup();
    }
    #endregion

    /// <summary>
    /// Start calls this, and so does Restart. Each call builds a fresh potion system, subscribes to
    /// it, resets the input and status flags, and then announces the player through
    /// EventPlayerInitialized. Restart calls Reset on this new system afterwards.
    /// </summary>
    private void Setup()
    {
        _potionSystem = new PlayerPotionSystem();
        _potionSystem.EventUIPotionUpdate += UpdatePotionGUI;
        _potionSystem.EventFinalizePotionBuff += FinalizePotionEffect;
        _potionSystem.EventSpawn3DPotionEffect += SpawnPotion3DEffect;
        _potionSystem.SetUpPotionSystem(_playerProfile);
        _potionSystem.RegisterPotionPressedEvent(EventPotionPressed);
        _potionSystem.UpgradeAttackPotionCooldown(PerkAttackPotionAdditionalTime);
        _potionSystem.UpgradeStaminaPotionCooldown(PerkStaminaPotionAdditionalTime);

        // Lets the cinematics state pause and unpause potion timers through the potion system,
        // without holding a reference to it.
        _stateCinematics.PausePotionsEvent = _potionSystem.SetPausePotions;

        // Both base stamina buffs take the same StaminaBuff benefit value.
        _playerConfig.Stats.BaseStaminaDrainBuff = _potionSystem.GetPotionBenefit(ItemPotion.PotionType.StaminaBuff);
        _playerConfig.Stats.BaseStaminaRegenerationBuff = _potionSystem.GetPotionBenefit(ItemPotion.PotionType.StaminaBuff);

        // Forces Unity's global time scale back to normal speed for the new fight.
        Time.timeScale = 1.0f;
        this.Intro = true;
        _nextAttack.direction = CombatEnums.Direction.None;
        _nextAttack.angle = 0.0f;
        _isVictorious = false;
        _isPaused = false;
        _staminaDepleted = false;
        _queueCinematics = false;
        _isOnCombatPrepare = false;
        // Goes through the property rather than the field so that the level is recomputed and the
        // bar listeners receive level 0.
        this.SpecialAttackPoints = 0.0f;
        _canUpdate = true;
        _canAnimate = true;
        _canHandleBlock = true;
        _canHandleDodge = true;
        _canHandlePotion = true;
        _canHandleGesture = true;
        _canHandleSpecialAttack = true;
        _canQueueAttack = true;
        _attackDirectionFilter = CombatEnums.Direction.None;
        _dodgeDirectionFilter = CombatEnums.DodgeDirection.None;
        _playerImmortal = false;
        _additionalDamage = 0.0f;

        // Capturing the current setting means UpdateViolenceCfg does nothing until the setting
        // actually changes after this point.
        _oldViolenceCfg = SettingsManager.Instance.ViolenceEnabled;

        StateDamage.ReEvalDamageTexture();
        StateAttack.ClearDamageTexture();
        // Snaps the sword and shield back to the hand nodes with zero offset, in case an earlier
        // fight released them.
        ChangeNode("AttachRightHand");
        ChangeNode("AttachLeftHand");

        if (EventPlayerInitialized != null)
        {
            EventPlayerInitialized(CombatEnums.Character.Player);
        }
    }

    /// <summary>
    /// Wires in the collaborators, spawns the model, finds the attachment and effect nodes, builds
    /// statistics, and reads the equipped weapon. Each call adds another ModelSpawner component.
    /// Restart does not call Init again.
    /// </summary>
    public void Init(IEnemyController enemyController, ICombatCamera combatCamera, PlayerProfile playerProfile, CombatTime combatTime, Transform combatPosition)
    {
        this.EnemyController = enemyController;
        _combatTime = combatTime;
        _combatPositionTransform = combatPosition;
        _combatCamera = combatCamera;

        _playerProfile = playerProfile;
        _playerConfig = _playerProfile.PlayerConfig;
        _playerPerks = _playerProfile.PlayerPerks;

        this.ModelSpawner = this.gameObject.AddComponent<ModelSpawner>();
        // The blob shadows and equipment colour animations are copied into the visual config
        // before InitPlayer, so the spawner sees them.
        _playerConfig.Visual.ModelLeftBlobShadow = _playerCombatData.Visual.LeftBlobShadow;
        _playerConfig.Visual.ModelRightBlobShadow = _playerCombatData.Visual.RightBlobShadow;
        _playerConfig.Visual.EquipmentColorAnim = _playerCombatData.Visual.EquipamentColorAnimation;
        _playerConfig.Visual.EquipmentDefaultColorAnim = _playerCombatData.Visual.EquipamentDefaultColorAnimation;
        this.ModelSpawner.InitPlayer(_playerConfig.Visual, combatPosition);

        this.Model = this.ModelSpawner.ModelInstance;
        // Transform.Find returns null when the model has no child named "body", and ModelBody then
        // stays null.
        this.ModelBody = this.Model.transform.Find("body");
        this.ModelHead = this.ModelSpawner.ModelHeadInstance.transform;
        this.ModelSword = this.ModelSpawner.ModelRightHandInstance.transform;
        this.ModelShield = this.ModelSpawner.ModelLeftHandInstance.transform;
        this.ModelLeftHandNode = this.ModelSpawner.GetLeftHandNode();
        this.ModelRightHandNode = this.ModelSpawner.GetRightHandNode();

        this.AnimationUtil = this.Model.GetComponent<AnimationUtil>();
        this.AnimationUtil.Init(true);

        this.Node = this.gameObject;
        _soundController = this.GetComponent<PlayerSoundController>();

        // Requires a scene object with this exact name that carries a GeneralEffectsController.
        _effectsController = GameObject.Find("GeneralEffectsController").GetComponent<GeneralEffectsController>();
        _effectsController.PlayerSparkSpawner = this.ModelSpawner.GetLeftHandNode("SparkSpawner").transform;
        _effectsController.PlayerParrySpawner = this.ModelSpawner.GetRightHandNode("ParrySpawner").transform;
        _effectsController.PlayerBloodSpawner = this.ModelSpawner.GetNode("BloodSpawner").transform;

        Transform effectSpawnPointUp = this.ModelSpawner.GetNode("pos_helmet").transform;
        Transform effectSpawnPointDown = this.ModelSpawner.GetNode("Ankle_R").transform;

        Transform reviveSpawner = this.ModelSpawner.GetNode("Root_M").transform;
        _effectsController.ReviveSpawn = reviveSpawner;

        _effectsController.PowerupSpawnUp = effectSpawnPointUp;
        _effectsController.PowerupSpawnDown = effectSpawnPointDown;

        this.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
        this.transform.localEulerAngles = new Vector3(0.0f, 0.0f, 0.0f);

        _statistics = new PlayerStatistics();
        _statistics.Init(this.PlayerCombatData.RewardSystem);

        // The weapon slot must hold an ItemWeapon, because the next two lines read its fields
        // directly.
        ItemWeapon equippedWeapon = _playerProfile.GetItemEquipped(ItemEquippable.EquipType.Weapon) as ItemWeapon;
        _weaponType = equippedWeapon.WeaponType;
        _vorpalWeapon = equippedWeapon.Vorpal;
        
        // The stamina bar starts full. HP is not touched here and keeps whatever the profile
        // holds.
        _playerConfig.Stats.CurrentStamina = _playerConfig.Stats.TotalStamina;

        _playerProfile.LifeLossProfile = _lifeLossProfile;
    }

    /// <summary>
    /// Refills stamina, restores the angles and transform, reruns Setup, resets potions, animation
    /// and statistics, and finally pushes HP and stamina to the UI. HP is not refilled, so the HP
    /// event reports the value the profile already has.
    /// </summary>
    public void Restart()
    {
        _playerConfig.Stats.CurrentStamina = _playerConfig.Stats.TotalStamina;
        _currentPerfectBreakAngle = 0.0f;        
        _playerDegAngle = 140.0f;
        _currentDegAngle = 180.0f;
        this.transform.localPosition = new Vector3(0.0f, 0.0f,0.0f);
        this.transform.localEulerAngles = new Vector3(0.0f, 0.0f, 0.0f);

        Setup();
        _potionSystem.Reset();
        
        AnimationUtil.Stop();

        Statistics.Reset();

        if (EventHitPointsChanged != null)
        {
            EventHitPointsChanged(_playerConfig.Stats.CurrentHp, _playerConfig.Stats.TotalHp, CombatEnums.AttackType.Weak);
        }
        if (EventStaminaChangedHandler != null)
        {
            EventStaminaChangedHandler(_playerConfig.Stats.CurrentStamina, _playerConfig.Stats.TotalStamina);
        }
    }

    /// <summary>
    /// Returns the state object's ToString, which is its type name unless the state class overrides
    /// it.
    /// </summary>
    public string GetCurrentStateName()
    {
        return _fsm.CurrentState.ToString();
    }

    /// <summary>
    /// The base class for player states. It supplies neutral defaults: no block or dodge is active,
    /// nothing is blockable, attacks cannot be overridden, queuing is allowed, and every action
    /// does nothing. A state overrides only what it reacts to.
    /// </summary>
    public class State : Fsm<PlayerController>.StateBase
    {
        public override void Init(PlayerController owner, Fsm<PlayerController> fsm)
        {
            base.Init(owner, fsm);
        }

        public virtual void SpecialAttackLevel(int specialLevel)
        { }

        public virtual bool IsBlockActive()
        {
            return false;
        }

        public virtual void Block(bool pressed)
        { }

        public virtual bool IsDodgeActive(
            CombatEnums.Direction attackDirection)
        {
            return false;
        }

        public virtual void Dodge(
            CombatEnums.DodgeDirection dodgeDirection, 
            bool pressed)
        { }

        public virtual void InterruptState()
        { }

        public virtual bool IsBlockable()
        {
            return false;
        }

        public virtual void PerfectlyBreak(CombatEnums.Direction pbDirection)
        { }

        public virtual bool CanOverride()
        {
            return false;
        }

        public virtual bool CanQueueAttack()
        {
            return true;
        }

        public virtual void Attack(ref Gesture.GestureData data)
        { }

        public virtual void StartParry()
        { }

        public virtual void Attacked()
        { }

        public virtual void Damage(EnemyAttack enemyAttack)
        { }

        public virtual void ForceIdleAnim()
        { }

        public virtual void FinishCinematics()
        { }
    }

    /// <summary>
    /// Each frame advances the state machine, regenerates stamina, updates potions (except during
    /// cinematics), replays a queued attack and checks the violence setting. All of this is skipped
    /// when _canUpdate is false. The pending victory and cinematics switches below run regardless
    /// of that flag.
    /// </summary>
    private void Update()
    {
        if (_canUpdate)
        {
            _fsm.Update();

            StaminaRegen();

            if(_fsm.CurrentState != StateCinematics)
            {
            
                _potionSystem.UpdatePotions();
            }

            // The queued gesture is replayed only when CanAttack allows it, and the slot is then
            // cleared. If CanAttack is false it stays queued for a later frame, and CanAttack may
            // interrupt a cancellable dodge to make room for it.
            if (_nextAttack.direction != CombatEnums.Direction.None)
            {
                if (CanAttack())
                {
                    HandleGesture(_nextAttack);
                    _nextAttack.direction = CombatEnums.Direction.None;                    
                }
            }
            
            UpdateViolenceCfg();
        }

        if (_isVictorious)
        {
            // Victory waits until the player is idle. The flag stays set, and IsAble keeps
            // refusing input, until that happens.
            if (CanVictory())
            {
                _isVictorious = false;
                _fsm.SetState(StateVictory);
            }
        }

        if (_queueCinematics)
        {
            if (CanPerformCinematics())
            {
                _queueCinematics = false;
                _fsm.SetState(StateCinematics);
            }
        }
    }

    /// <summary>
    /// Starts from a Damage result. A dodge counts only in StateDodge when the state reports the
    /// dodge as active for this direction and the attack allows dodging. A block then needs the
    /// current state's IsBlockActive, PlayerCanBlock and enough stamina. Damage is applied only if
    /// neither succeeded. Every call records avoided or not avoided in Statistics.
    /// </summary>
    public CombatEnums.AttackedResult Attacked(EnemyAttack enemyAttack)
    {
        CombatEnums.AttackedResult result = CombatEnums.AttackedResult.Damage;

        if (_fsm.CurrentState == StateDodge)
        {
            if (((State)_fsm.CurrentState).IsDodgeActive(enemyAttack.AttackDir))
            {
                if (enemyAttack.PlayerCanDodge)
                {
                    result = CombatEnums.AttackedResult.Dodge;
                    if (!enemyAttack.EnemyLastAttack)
                    {
                        if (EventRegularDodgeSuccessful != null)
                        {
                            EventRegularDodgeSuccessful();
                        }
                    }
                    else
                    {
                        if (EventLastAttackDodgeSuccessful != null)
                        {
                            EventLastAttackDodgeSuccessful();
                        }
                    }

                    // A successful dodge earns the points configured for the current enemy fight
                    // style. This goes through the SpecialAttackPoints setter, so the bar updates.
                    SpecialAttackPoints += _playerCombatData.SpecialAttacks[_currentEnemyFightStyleIndex].Points.PlayerSuccessfulDodge;
                }
                else
                {
                    if (!enemyAttack.EnemyLastAttack)
                    {
                        if (EventRegularDodgeFailed != null)
                        {
                            EventRegularDodgeFailed();
                        }
                    }
                    else
                    {
                        if (EventLastAttackDodgeFailed != null)
                        {
                            EventLastAttackDodgeFailed();
                        }
                    }
                }
            }
            else
            {
                if (!enemyAttack.EnemyLastAttack)
                {
                    if (EventRegularDodgeFailed != null)
                    {
                        EventRegularDodgeFailed();
                    }
                }
                else
                {
                    if (EventLastAttackDodgeFailed != null)
                    {
                        EventLastAttackDodgeFailed();
                    }
                }
            }
        }

        // The block check uses the current state's IsBlockActive, so any state that overrides it
        // can block, not only StateBlock.
        if (((State)_fsm.CurrentState).IsBlockActive())
        {
            if (enemyAttack.PlayerCanBlock)
            {
                // ReduceStamina returns false both when stamina is already below 1 and when this
                // drain empties the bar. The hit that empties the bar is therefore not a
                // successful block.
                if (ReduceStamina(enemyAttack.StaminaDrain))
                {
                    result = CombatEnums.AttackedResult.Block;
                    ((State)_fsm.CurrentState).Damage(enemyAttack);
                    if (!enemyAttack.EnemyLastAttack)
                    {
                        if (EventRegularBlockSuccessful != null)
                        {
                            EventRegularBlockSuccessful();
                        }
                    }
                    else
                    {
                        if (EventLastAttackBlockSuccessful != null)
                        {
                            EventLastAttackBlockSuccessful();
                        }
                    }
                    SpecialAttackPoints += _playerCombatData.SpecialAttacks[_currentEnemyFightStyleIndex].Points.PlayerSuccessfulBlock;
                }
                else
                {
                    // When DmgStaminaDepleted is off, a block that runs out of stamina still
                    // counts as a Block and only interrupts the state. When it is on, the result
                    // stays Damage and the hit lands.
                    if (!_playerCombatData.Block.DmgStaminaDepleted)
                    {
                        result = CombatEnums.AttackedResult.Block;
                        ((State)_fsm.CurrentState).InterruptState();
                    }
                    SoundController.OnStaminaOut();
                    if (EventOutOfStamina != null)
                    {
                        EventOutOfStamina(true);
                    }
                }
            }
            else
            {
                if (!enemyAttack.EnemyLastAttack)
                {
                    if (EventRegularBlockFailed != null)
                    {
                        EventRegularBlockFailed();
                    }
                }
                else
                {
                    if (EventLastAttackBlockFailed != null)
                    {
                        EventLastAttackBlockFailed();
                    }
                }
            }
            // The spark and block sound play whenever a block was active, including when the block
            // failed.
            EffectsController.SparkOnPlayer(0.0f, enemyAttack.AttackDir);
            _soundController.OnBlock();
        }

        // Damage also requires IsAble. In states such as SpecialAttack or Cinematics, no HP is
        // lost, but the attack is still recorded as not avoided.
        if (result == CombatEnums.AttackedResult.Damage)
        {
            Damage(enemyAttack);
        }

        if (result == CombatEnums.AttackedResult.Block || result == CombatEnums.AttackedResult.Dodge)
        {
            Statistics.EnemyAttackAvoided(true);
        }
        else
        {
            Statistics.EnemyAttackAvoided(false);
        }

        return result;
    }

    /// <summary>
    /// Marks victory and starts the camera transition. The actual switch to StateVictory waits in
    /// Update until the player is idle. Once in StateVictory, further calls are ignored.
    /// </summary>
    public void EnemyDied()
    {
        if (_fsm.CurrentState != StateVictory)
        {
            _isVictorious = true;
            StateVictory.StartCameraTransition();
            this.EnemyController.SetVorpalWeapon(_vorpalWeapon, _weaponType);
        }



    }

    /// <summary>
    /// A parry starts only from StateAttack, and it counts as an avoided attack before the state
    /// receives it.
    /// </summary>
    public void StartParry()
    {
        if (IsAble())
        {
            if (_fsm.CurrentState == StateAttack)
            {
                Statistics.EnemyAttackAvoided(true);
                ((State)_fsm.CurrentState).StartParry();
            }
        }

    }

    /// <summary>
    /// Block and dodge are interrupted when input is allowed, and then cinematics are always
    /// queued. While queued, IsAble and the Can* checks refuse input until Update moves the machine
    /// into StateCinematics.
    /// </summary>
    public void StartCinematics()
    {
        if (IsAble())
        {
            if (_fsm.CurrentState == StateBlock ||
                _fsm.CurrentState == StateDodge)
            {
                ((State)_fsm.CurrentState).InterruptState();
            }
        }

        _queueCinematics = true;
    }

    /// <summary>
    /// Gives the share of HP left, for example 50 of 200 gives 0.25. If TotalHp is 0, the float
    /// division yields NaN or infinity instead of throwing.
    /// </summary>
    public float GetHitPointsFactor()
    {
        return _playerConfig.Stats.CurrentHp / _playerConfig.Stats.TotalHp;
    }

    /// <summary>
    /// The level is the index of the first threshold still above the points, or the number of
    /// levels if none is. For thresholds of 100, 250 and 450, 180 points give level 1. 500 points
    /// give level 3 and are clamped to 450, so the bar cannot overfill.
    /// </summary>
    private void UpdateSpecialAttackLevel()
    {
        int totalLevels = _playerCombatData.SpecialAttacks[_currentEnemyFightStyleIndex].SpecialLevel.Length;
        int level = totalLevels;
        for (int i = 0; i < totalLevels; i++)
        {
            if (_specialAttackPoints < GetSpecialTotalPoints(i))
            {
                level = i;
                break;
            }
        }
        if (level == totalLevels)
        {
            _specialAttackPoints = GetSpecialTotalPoints(totalLevels - 1);
        }
        UpdateSpecialAttackBar(level);
    }

    /// <summary>
    /// Converts the cumulative points into progress within one bar segment. With thresholds of 100,
    /// 250 and 450: 60 points at level 0 give 60/100, 180 points at level 1 give 80/150, and a full
    /// bar at level 3 gives 200/200.
    /// </summary>
    private void UpdateSpecialAttackBar(int level)
    {
        float pointsOnSelectedBar;
        float totalPointsOnSelectedBar;

        if (level == 0)
        {
            pointsOnSelectedBar = this.SpecialAttackPoints;
            totalPointsOnSelectedBar = GetSpecialTotalPoints(level);
        }
        else if (level == _playerCombatData.SpecialAttacks[_currentEnemyFightStyleIndex].SpecialLevel.Length)
        {
            // The full-bar branch reads level - 2, so it assumes at least two special levels are
            // configured.
            pointsOnSelectedBar = GetSpecialTotalPoints(level - 1)            
                                        - GetSpecialTotalPoints(level - 2);
            totalPointsOnSelectedBar = GetSpecialTotalPoints(level - 1)            
                                        - GetSpecialTotalPoints(level - 2);
        }
        else
        {
            pointsOnSelectedBar = this.SpecialAttackPoints - GetSpecialTotalPoints(level - 1);
            totalPointsOnSelectedBar = GetSpecialTotalPoints(level)
                                        - GetSpecialTotalPoints(level - 1);
        }

        if (EventSpecialAttackPointsChangedHandler != null)
        {
            EventSpecialAttackPointsChangedHandler(pointsOnSelectedBar, totalPointsOnSelectedBar, level);
        }
    }

    /// <summary>
    /// Spends the whole bar on the highest level reached. With thresholds of 100, 250 and 450, 180
    /// points fall in the band from 100 to 250 and give level 1, 470 points give level 3, and fewer
    /// than 100 give level 0, which does nothing. The points are reset through the setter, so the
    /// bar drops to level 0.
    /// </summary>
    public void HandleSpecialAttack()
    {
        if (_canHandleSpecialAttack)
        {
            if (IsAble())
            {
                int level = 0;
                for (int i = 0; i < _playerCombatData.SpecialAttacks[_currentEnemyFightStyleIndex].SpecialLevel.Length; i++)
                {
                    // Every level except the last needs the points to lie between its threshold
                    // and the next one. The last level needs only its own threshold, because
                    // nothing above it can be reached after clamping.
                    if (i != _playerCombatData.SpecialAttacks[_currentEnemyFightStyleIndex].SpecialLevel.Length - 1)
                    {
                        if (this.SpecialAttackPoints >= GetSpecialTotalPoints(i)
                            && this.SpecialAttackPoints < GetSpecialTotalPoints(i + 1)
                            )
                        {
                            this.SpecialAttackPoints = 0.0f;
                            level = i + 1;
                            break;
                        }
                    }
                    else
                    {
                        if (this.SpecialAttackPoints >= GetSpecialTotalPoints(i))
                        {
                            this.SpecialAttackPoints = 0.0f;
                            level = i + 1;
                        }
                    }
                }
                // The level event fires before the state switch. SpecialAttackLevel is then called
                // on whatever CurrentState is after SetState.
                if (level > 0)
                {
                    if (EventSpecialAttack != null)
                    {
                        EventSpecialAttack(level);
                    }
                    if (_fsm.CurrentState != StateSpecialAttack)
                    {
                        _fsm.SetState(StateSpecialAttack);
                    }
                    ((State)_fsm.CurrentState).SpecialAttackLevel(level);
                }
            }
        }
    }

    /// <summary>
    /// Releasing the button re-arms the out-of-stamina click, so the click sounds at most once per
    /// press. A press from a blockable state interrupts that state first, then enters StateBlock if
    /// CanBlock allows it. Presses and releases are forwarded only while in StateBlock.
    /// </summary>
    public void HandleBlock(bool pressed)
    {
        if (pressed == false)
        {
            _shouldPlayStaminaOutClickSound = true;
        }

        if (_canHandleBlock)
        {
            if (IsAble())
            {
                if (_fsm.CurrentState != StateBlock)
                {
                    if (pressed)
                    {
                        if (((State)_fsm.CurrentState).IsBlockable())
                        {
                            ((State)_fsm.CurrentState).InterruptState();
                        }
                    }
                }
                if (CanBlock())
                {
                    if (_fsm.CurrentState != StateBlock)
                    {
                        if (pressed)
                        {
                            _fsm.SetState(StateBlock);
                        }
                    }
                    if (_fsm.CurrentState == StateBlock)
                    {
                        if (EventHandleBlock != null)
                        {
                            EventHandleBlock(pressed);
                        }
                        ((State)_fsm.CurrentState).Block(pressed);
                    }
                }
                else
                {
                    // This branch is reached when CanBlock refuses the block. The click sound
                    // plays only when the cause is depleted stamina.
                    if(_staminaDepleted && _shouldPlayStaminaOutClickSound)
                    {
                        SoundController.OnStaminaOutClick();
                        _shouldPlayStaminaOutClickSound = false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// While the enemy is open for a perfect break, dodge input is ignored entirely. Otherwise it
    /// passes the capability flag, the direction filter and IsAble, and then enters and feeds
    /// StateDodge in the same way HandleBlock does for blocking.
    /// </summary>
    public void HandleDodge(CombatEnums.DodgeDirection dodgeDirection, bool pressed, bool isTap)
    {
        if (EnemyController.IsOpenForPerfectBreak)
        {
            if (isTap) { }
        }
        else
        {
            if (_canHandleDodge)
            {
                if (_dodgeDirectionFilter == CombatEnums.DodgeDirection.None || _dodgeDirectionFilter == dodgeDirection)
                {
                    if (IsAble())
                    {
                        if (_fsm.CurrentState != StateDodge)
                        {
                            if (pressed)
                            {
                                // Pressing dodge always drops a queued attack, even if the dodge
                                // itself cannot start.
                                _nextAttack.direction = CombatEnums.Direction.None;
                            }
                        }
                        if (CanDodge())
                        {
                            if (_fsm.CurrentState != StateDodge)
                            {
                                if (pressed)
                                {
                                    _fsm.SetState(StateDodge);
                                }
                            }
                            if (_fsm.CurrentState == StateDodge)
                            {
                                if (EventHandleDodge != null)
                                {
                                    EventHandleDodge(dodgeDirection, pressed);
                                }
                                ((State)_fsm.CurrentState).Dodge(dodgeDirection, pressed);
                            }
                        }
                    }
                }
            }
        }

    }



    /// <summary>
    /// Routes a swipe either into a perfect break or into a normal attack. While the enemy is open
    /// and inside its QTE window, a random QTE needs a matching slash and a non-random one accepts
    /// any swipe. Open but outside the window counts as a miss and falls through to a normal
    /// attack. Otherwise the swipe attacks if possible, or is queued.
    /// </summary>
    public void HandleGesture(Gesture.GestureData data)
    {
        if (_canHandleGesture)
        {
            if (_attackDirectionFilter == CombatEnums.Direction.None || _attackDirectionFilter == data.direction)
            {
                if (IsAble())
                {
                    if (this.EnemyController.IsOpenForPerfectBreak)
                    {
                        if (this.EnemyController.IsWithinQteWindow)
                        {
                            if (this.EnemyController.IsRandomQte())
                            {
                                if (IsValidPerfectBreakSlash(data, this.EnemyController.PossiblePerfectBreakDirectionSlash))
                                {
                                    if (this._fsm.CurrentState != StatePerfectBreak)
                                    {
                                        _fsm.SetState(StatePerfectBreak);
                                        // Closing the window here stops a second swipe from
                                        // starting another perfect break.
                                        EnemyController.IsOpenForPerfectBreak = false;
                                        EnemyController.PlayerMissedPerfectBreak();
                                    }
                                    if (_fsm.CurrentState == StatePerfectBreak)
                                    {
                                        RaiseEventStartPerfectBreak();
                                        ((State)_fsm.CurrentState).PerfectlyBreak(EnemyController.PossiblePerfectBreakDirectionSlash);

                                        // apply the turnings here.
                                        if (EnemyController.PossiblePerfectBreakDirection == CombatEnums.DodgeDirection.Left)
                                          {

                                              // A left break turns the camera by the positive
                                              // angle, adds it to the running total and rotates
                                              // the effect positions around the enemy. Any other
                                              // direction uses the negative angle.
                                              _combatCamera.ExecutePerfectBreak(_perfectBreakConfig.PerfectBreakTurningAngle, PerfectBreakCameraBehaviour.PerfectBreakConfig.MOVE_LEFT);
                                              _currentPerfectBreakAngle += _perfectBreakConfig.PerfectBreakTurningAngle;
                                              _effectsController.RotateEffectsPosition(_perfectBreakConfig.PerfectBreakTurningAngle, EnemyController.GetEnemyTransform());
                                          }
                                          else
                                          {
                                              _combatCamera.ExecutePerfectBreak(-_perfectBreakConfig.PerfectBreakTurningAngle, PerfectBreakCameraBehaviour.PerfectBreakConfig.MOVE_RIGHT);
                                              _currentPerfectBreakAngle -= _perfectBreakConfig.PerfectBreakTurningAngle;
                                              _effectsController.RotateEffectsPosition(-_perfectBreakConfig.PerfectBreakTurningAngle, EnemyController.GetEnemyTransform());
                                          }
                                    }
                                }
                                else
                                {
                                    // A wrong slash in the perfect-break tutorial does nothing, so
                                    // the player can try again. Outside the tutorial it counts as
                                    // a miss and the swipe becomes a normal attack.
                                    if(!EnemyController.PerfectBreakTutorial)
                                    {
                                        EnemyController.PlayerMissedPerfectBreak();
                                        RaiseEventPerfectBreakFailed();
                                        if (CanAttack())
                                        {
                                            if (_fsm.CurrentState != StateAttack)
                                            {
                                                _fsm.SetState(StateAttack);
                                            }
                                            
                                            if (EventHandleGesture != null)
                                            {
                                                EventHandleGesture(data.direction);
                                            }

                                            ((State)(_fsm.CurrentState)).Attack(ref data);
                                        }
                                        else if (_canQueueAttack && ((State)_fsm.CurrentState).CanQueueAttack())
                                        {
                                            // Queuing needs both the controller flag and the
                                            // current state's consent. A newer swipe overwrites an
                                            // older queued one.
                                            _nextAttack = data;
                                        }
                                    }

                                }
                            }
                            else
                            {
                                // A non-random QTE accepts any swipe inside the window, without
                                // checking its angle.
                                if ( this._fsm.CurrentState != StatePerfectBreak )
                                {
                                    _fsm.SetState(StatePerfectBreak);
                                    EnemyController.IsOpenForPerfectBreak = false;
                                    EnemyController.PlayerMissedPerfectBreak();
                                }
                                if (this._fsm.CurrentState == StatePerfectBreak)
                                {
                                    ((State)_fsm.CurrentState).PerfectlyBreak(EnemyController.PossiblePerfectBreakDirectionSlash);
                                    RaiseEventStartPerfectBreak();
                                    // apply the turnings here.
                                    if (EnemyController.PossiblePerfectBreakDirection == CombatEnums.DodgeDirection.Left)
                                    {

                                        _combatCamera.ExecutePerfectBreak(_perfectBreakConfig.PerfectBreakTurningAngle, PerfectBreakCameraBehaviour.PerfectBreakConfig.MOVE_LEFT);
                                        _currentPerfectBreakAngle += _perfectBreakConfig.PerfectBreakTurningAngle;
                                        _effectsController.RotateEffectsPosition(_perfectBreakConfig.PerfectBreakTurningAngle, EnemyController.GetEnemyTransform());
                                    }
                                    else
                                    {
                                        _combatCamera.ExecutePerfectBreak(-_perfectBreakConfig.PerfectBreakTurningAngle, PerfectBreakCameraBehaviour.PerfectBreakConfig.MOVE_RIGHT);
                                        _currentPerfectBreakAngle -= _perfectBreakConfig.PerfectBreakTurningAngle;
                                        _effectsController.RotateEffectsPosition(-_perfectBreakConfig.PerfectBreakTurningAngle, EnemyController.GetEnemyTransform());
                                    }
                                }
                            }
                        }
                        else
                        {
                            EnemyController.PlayerMissedPerfectBreak();
                            if (CanAttack())
                            {
                                if (_fsm.CurrentState != StateAttack)
                                {
                                    _fsm.SetState(StateAttack);
                                }
                                if (EventHandleGesture != null)
                                {
                                    EventHandleGesture(data.direction);
                                }

                                ((State)(_fsm.CurrentState)).Attack(ref data);
                            }
                            else if (_canQueueAttack && ((State)_fsm.CurrentState).CanQueueAttack())
                            {
                                _nextAttack = data;
                            }
                        }
                    }
                    else
                    {
                        // This is the normal path with no perfect break pending. The swipe
                        // direction is passed to the state by ref, so the state can change the
                        // gesture data.
                        if (CanAttack())
                        {
                            if (_fsm.CurrentState != StateAttack)
                            {
                                _fsm.SetState(StateAttack);
                            }
                            if (EventHandleGesture != null)
                            {
                                EventHandleGesture(data.direction);
                            }

                            ((State)(_fsm.CurrentState)).Attack(ref data);
                        }
                        else if (_canQueueAttack && ((State)_fsm.CurrentState).CanQueueAttack())
                        {
                            _nextAttack = data;
                        }
                    }
                }
            }
        }
            
    }

    /// <summary>
    /// Empties the one-slot queue. Update and HandleGesture treat Direction.None as "nothing
    /// queued".
    /// </summary>
    public void ResetAttackQueue()
    {
        _nextAttack.direction = CombatEnums.Direction.None;
        _nextAttack.angle = 0.0f;
    }

    private bool ReduceHp(float damage)
    {
        return ReduceHp(damage, CombatEnums.AttackType.Weak);
    }

    /// <summary>
    /// Returns true if the player survives or is resurrected, and false on death or if HP was
    /// already negative. The threshold is 1, not 0: 15 HP minus 14.5 leaves 0.5, which counts as
    /// death unless EventResurrect returns true. A resurrection leaves HP as it is and raises no HP
    /// event here.
    /// </summary>
    private bool ReduceHp(float damage, CombatEnums.AttackType attackType)
    {
        if (_playerImmortal)
        {
            damage = 0.0f;
        }
        RaiseEventReduceHitPoints(ref damage);
        if (_playerConfig.Stats.CurrentHp >= 0.0f)
        {
            _playerConfig.Stats.CurrentHp -= damage;
            if (_playerConfig.Stats.CurrentHp < 1.0f)
            {
                bool isResurrecting = false;
                if (EventResurrect != null)
                {
                    isResurrecting = EventResurrect();
                }

                if (!isResurrecting)
                {
                    // On death HP is pinned to 0, the HP event fires, the death texture and sound
                    // play, StateDead is entered, and both listeners and the enemy are told.
                    _playerConfig.Stats.CurrentHp = 0.0f;
                    if (EventHitPointsChanged != null)
                    {
                        EventHitPointsChanged(_playerConfig.Stats.CurrentHp, _playerConfig.Stats.TotalHp, attackType);
                    }
                    StateDamage.SetDamageTexture();
                    _soundController.OnDamageStrong(); 
                    _fsm.SetState(StateDead);
                    if (EventPlayerDied != null)
                    {
                        EventPlayerDied();
                    }
                    EnemyController.PlayerDied();
                    return false;
                }
            }
            else
            {
                if (EventHitPointsChanged != null)
                {
                    EventHitPointsChanged(_playerConfig.Stats.CurrentHp, _playerConfig.Stats.TotalHp, attackType);
                }
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Uses the life-loss profile that Init stored on the player profile. A total of 200 HP with a
    /// fraction of 0.25 restores 50 HP, and the game is saved immediately.
    /// </summary>
    public void RestoreMinimumLife()
    {
        _playerProfile.PlayerConfig.Stats.CurrentHp = _playerProfile.PlayerConfig.Stats.TotalHp * _playerProfile.LifeLossProfile.PercentageLifeAfterDeath;
        GameManager.Instance.SaveImmediately();
    }

    public void RestoreLastValidLife()
    {
        _playerProfile.PlayerConfig.Stats.CurrentHp = _playerProfile.PlayerConfig.Stats.StartingHp;
        GameManager.Instance.SaveImmediately();
    }

    /// <summary>
    /// Divides the drain by the drain buff, so a buff of 2 halves it. At 30 stamina, a drain of 20
    /// leaves 10 and returns true. The next drain of 20 drops below 1, pins stamina to 0, marks it
    /// depleted and returns false. Entering with less than 1 returns false and raises no event.
    /// </summary>
    private bool ReduceStamina(float staminaDrain)
    {
        if (_playerConfig.Stats.CurrentStamina >= 1.0f)
        {
            _playerConfig.Stats.CurrentStamina -= staminaDrain / _playerConfig.Stats.StaminaDrainBuff;

            if (_playerConfig.Stats.CurrentStamina < 1.0f)
            {
                _playerConfig.Stats.CurrentStamina = 0.0f;
                _staminaDepleted = true;                
            }
            if (EventStaminaChangedHandler != null)
            {
                EventStaminaChangedHandler(_playerConfig.Stats.CurrentStamina, _playerConfig.Stats.TotalStamina);
            }

            // This also returns false when an earlier depletion has not yet cleared. In that case
            // the drain is still subtracted.
            if (_staminaDepleted)
            {
                return false;
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Applies an enemy hit only while input is allowed. On survival the player enters StateDamage,
    /// earns special points by attack type and passes the hit to the state. The damage effect plays
    /// even when the hit was fatal.
    /// </summary>
    private void Damage(EnemyAttack enemyAttack)
    {
        if (IsAble())
        {
            if (ReduceHp(enemyAttack.AttackPower, enemyAttack.AttackType))
            {
                if (_fsm.CurrentState != StateDamage)
                {
                    _fsm.SetState(StateDamage);
                }
                if (enemyAttack.AttackType == CombatEnums.AttackType.Weak)
                {
                    SpecialAttackPoints += _playerCombatData.SpecialAttacks[_currentEnemyFightStyleIndex].Points.EnemyWeakAttack;
                    _soundController.OnDamageWeak(); 
                }
                else
                {
                    SpecialAttackPoints += _playerCombatData.SpecialAttacks[_currentEnemyFightStyleIndex].Points.EnemyStrongAttack;
                    _soundController.OnDamageStrong(); 
                }
                ((State)_fsm.CurrentState).Damage(enemyAttack);
            }
            
            EffectsController.Damage(enemyAttack.AttackDir);
        }
    }

    

    /// <summary>
    /// Refills stamina each frame, except in Block and Cinematics, by Total × RegenFactor ×
    /// RegenerationBuff × real delta time. With a total of 100, a factor of 0.2 and a buff of 1,
    /// that is 20 per second. A depletion clears once stamina reaches the ceiling of Total ×
    /// MinFactor, for example 30 when MinFactor is 0.3.
    /// </summary>
    private void StaminaRegen()
    {
        if (IsAble())
        {
            if (_fsm.CurrentState != StateBlock &&
                _fsm.CurrentState != StateCinematics)
            {
                if (_playerConfig.Stats.CurrentStamina < _playerConfig.Stats.TotalStamina)
                {
                    _playerConfig.Stats.CurrentStamina += _playerConfig.Stats.TotalStamina * 
                                        _playerCombatData.Block.StaminaRegenFactor *
                                        _playerConfig.Stats.StaminaRegenerationBuff * 
                                        CombatTimeWrapper.RealDeltaTime;
                    if (_playerConfig.Stats.CurrentStamina > _playerConfig.Stats.TotalStamina)
                    {
                        _playerConfig.Stats.CurrentStamina = _playerConfig.Stats.TotalStamina;
                    }
                    if (EventStaminaChangedHandler != null)
                    {
                        EventStaminaChangedHandler(_playerConfig.Stats.CurrentStamina, _playerConfig.Stats.TotalStamina);
                    }
                }
            }
            if (_staminaDepleted)
            {
                float staminaEnough = Mathf.Ceil(_playerConfig.Stats.TotalStamina * _playerCombatData.Block.StaminaMinFactor);
                if(_playerConfig.Stats.CurrentStamina >= staminaEnough)
                {
                    _staminaDepleted = false;
                    if (EventOutOfStamina != null)
                    {
                        EventOutOfStamina(false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Potions are accepted whenever IsAble allows, and also during the pre-combat window after the
    /// intro. The damage texture is refreshed because a health potion can change HP.
    /// </summary>
    public void HandlePotion(ItemPotion.PotionType type)
    {
        if (IsAble() || _isOnCombatPrepare)
        {
            _potionSystem.UsePotion(type);
            StateDamage.ReEvalDamageTexture();
        }
    }

    /// <summary>
    /// Called by the potion system when a buff ends. The button is re-enabled if stock remains or
    /// the tutorial is on, and then the buff is undone. Attack power returns to its total, and both
    /// stamina multipliers return to 1. Health has nothing to undo.
    /// </summary>
    public void FinalizePotionEffect(ItemPotion potion)
    {
        if (_playerProfile.PlayerInventory.GetPotionAmount(potion) > 0 || _potionSystem.TutorialOn)
        {
            if (EventEnablePotion != null)
            {
                EventEnablePotion(potion.Type, true);
            }
        }

        switch (potion.Type)
        {
            case ItemPotion.PotionType.Health:
                break;
            case ItemPotion.PotionType.AttackPowerBuff:              
                _playerConfig.Stats.CurrentAttackPower = _playerConfig.Stats.TotalAttackPower;
                if (EventBuffAttackPower != null)
                {
                    EventBuffAttackPower(false);
                }               
                break;
            case ItemPotion.PotionType.StaminaBuff:               
                _playerConfig.Stats.StaminaDrainBuff = 1.0f;
                _playerConfig.Stats.StaminaRegenerationBuff = 1.0f;
                if (EventBuffStaminaBar != null)
                {
                    EventBuffStaminaBar(false);
                }             
                break;
        }
    }
    
    /// <summary>
    /// Re-reads each potion's stock from the inventory into its wrapper, and then pushes amount,
    /// timer and active-state updates for every wrapper.
    /// </summary>
    public void PotionBought()
    {
        PotionWrapper wrapper = null;
        ArrayList potionWrappers = _potionSystem.GetPotionWrappers();
        for (int i = 0; i < potionWrappers.Count; i++ ) 
        {
            wrapper = (PotionWrapper)potionWrappers[i];       
            wrapper.PotionAmount = _playerProfile.PlayerInventory.GetPotionAmount(wrapper.Potion);
            UpdatePotionGUI(wrapper, GuiController.GUIUpdateType.PotionAmount);
            UpdatePotionGUI(wrapper, GuiController.GUIUpdateType.PotionTimmer);
            UpdatePotionGUI(wrapper, GuiController.GUIUpdateType.PotionActive);
        }
    }

    /// <summary>
    /// Translates the potion system's update kinds into the controller's UI events. Kinds without a
    /// case are ignored.
    /// </summary>
    public void UpdatePotionGUI(PotionWrapper potionWrapper, GuiController.GUIUpdateType typeOfUi)
    {
        switch (typeOfUi)
        {            
            case GuiController.GUIUpdateType.GuiVisible:
                if (this.EventSetGuiVisible != null)
                {
                    EventSetGuiVisible(true);
                }
                break;

            case GuiController.GUIUpdateType.GuiInvisible:
                if (this.EventSetGuiVisible != null)
                {
                    EventSetGuiVisible(false);
                }
                break;

            case GuiController.GUIUpdateType.HealthPotionBarChange:
                if (EventHitPointsChanged != null)
                {
                    EventHitPointsChanged(_playerConfig.Stats.CurrentHp, _playerConfig.Stats.TotalHp, CombatEnums.AttackType.Strong);
                }
                break;

            case GuiController.GUIUpdateType.FullHealth:
                if (EventFullHealthWarning != null)
                {
                    EventFullHealthWarning();
                }
                break;
            
            case GuiController.GUIUpdateType.StaminaBuff:     
                if (EventBuffStaminaBar != null)
                {
                    EventBuffStaminaBar(true);
                }
                break;
            
            case GuiController.GUIUpdateType.AttackPowerBuff:
                if (EventBuffAttackPower != null)
                {
                    EventBuffAttackPower(true);
                }
                break;

            // The button is enabled only when stock remains and the potion system reports the
            // potion as reset. Otherwise nothing is raised and the button keeps its current state.
            case GuiController.GUIUpdateType.PotionActive:
                if (_potionSystem.GetPotionAmount(potionWrapper.Potion.Type) > 0 &&
                    _potionSystem.GetPotionIsReseted(potionWrapper.Potion.Type))
                {
                    if (EventEnablePotion != null)
                    {
                        EventEnablePotion(potionWrapper.Potion.Type, true);
                    }
                }
                break;

            case GuiController.GUIUpdateType.PotionInactive:
                if (EventEnablePotion != null)
                {
                    EventEnablePotion(potionWrapper.Potion.Type, false);
                }
                break;
            case GuiController.GUIUpdateType.PotionVisible:
                if (this.EventSetBuffIconRender != null)
                {
                    EventSetBuffIconRender(potionWrapper.Potion.Type, true);
                }
                break;
            case GuiController.GUIUpdateType.PotionInvisible:
                if (this.EventSetBuffIconRender != null)
                {
                    EventSetBuffIconRender(potionWrapper.Potion.Type, false);
                }
                break;
            case GuiController.GUIUpdateType.PotionPressedButton:
                if (EventUpdatePotionGui != null)
                {
                    EventUpdatePotionGui(potionWrapper.Potion.Type);
                }
                if (EventEnablePotion != null)
                {
                    EventEnablePotion(potionWrapper.Potion.Type, false);
                }
                // The get-more prompt is updated only for potions used during combat.
                if (EventUpdatePotionGetMore != null && potionWrapper.UsedOutsideCombat == false)
                {
                    EventUpdatePotionGetMore();
                }
                break;

            case GuiController.GUIUpdateType.PotionAmount:
                if (EventUpdatePotionAmount != null)
                {
                    EventUpdatePotionAmount(potionWrapper);
                }
                break;

            case GuiController.GUIUpdateType.PotionTimmer:
                if (EventUpdatePotionTimer != null)
                {
                    EventUpdatePotionTimer(potionWrapper);
                }
                break;
        }
    }

    public void SpawnPotion3DEffect(PotionWrapper potionWrapper)
    {
        SoundController.OnPotion();
        _effectsController.SpawnPotionEffect(potionWrapper.Potion.Type);
    }

    /// <summary>
    /// Reacts only when the violence setting has changed since the last frame. Turning violence off
    /// clears the damage textures on the attack and damage states, and turning it on re-evaluates
    /// them.
    /// </summary>
    private void UpdateViolenceCfg()
    {
        if (SettingsManager.Instance.ViolenceEnabled == false)
        {
            if (SettingsManager.Instance.ViolenceEnabled != _oldViolenceCfg)
            {
                _oldViolenceCfg = SettingsManager.Instance.ViolenceEnabled;
                StateAttack.ClearDamageTexture();
                StateDamage.ClearDamageTexture();
            }
        }
        else
        {
            if (SettingsManager.Instance.ViolenceEnabled != _oldViolenceCfg)
            {
                _oldViolenceCfg = SettingsManager.Instance.ViolenceEnabled;
                StateAttack.ReEvalDamageTexture();
                StateDamage.ReEvalDamageTexture();
            }
        }
    }

    /// <summary>
    /// Cancels any queued cinematics, so Update does not switch away from idle straight afterwards.
    /// ForceIdleAnim is called on the state the machine reports after SetState.
    /// </summary>
    public void ForceIdle()
    {
        if (_fsm.CurrentState != StateIdle)
        {
            _queueCinematics = false;
            _fsm.SetState(StateIdle);
            ((State)_fsm.CurrentState).ForceIdleAnim();
        }
    }

    public void RecoverFromDeath()
    {
        if (_fsm.CurrentState != this.StateRecoverFromDead)
        {
            _queueCinematics = false;
            _fsm.SetState(this.StateRecoverFromDead);
        }
    }

    public void PlayFinalDeathAnim()
    {
        _stateDead.PlayFinalDeathAnim();
    }

    /// <summary>
    /// Cinematics can start only from these states. Attack, special attack, damage, perfect break,
    /// victory and recovery keep the request queued until the player leaves them.
    /// </summary>
    private bool CanPerformCinematics()
    {
        if (_fsm.CurrentState == StateIdle ||
            _fsm.CurrentState == StateBlock ||
            _fsm.CurrentState == StateDodge ||
            _fsm.CurrentState == StateCinematics ||
            _fsm.CurrentState == StateBlank ||
            _fsm.CurrentState == StateDead
            )
        { 
                return true;
        }
        return false;
    }

    private bool CanVictory()
    {
        if (_fsm.CurrentState == StateIdle)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Blocking can start or continue only from Idle or Block, with no cinematics queued and
    /// stamina not depleted.
    /// </summary>
    private bool CanBlock()
    {
        if (_fsm.CurrentState == StateIdle || _fsm.CurrentState == StateBlock)
        {
            if (!_queueCinematics)
            {
                return !_staminaDepleted;
            }
        }
        return false;
    }

    /// <summary>
    /// Unlike CanBlock, dodging does not check stamina.
    /// </summary>
    private bool CanDodge()
    {
        if (_fsm.CurrentState == StateIdle || _fsm.CurrentState == StateDodge)
        {
            if (!_queueCinematics)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Attacks are allowed from Idle and Block, and from Attack only when the current attack can be
    /// overridden. In a cancellable dodge this method interrupts the dodge but still returns false.
    /// The queued swipe is then replayed by Update once the state has changed.
    /// </summary>
    private bool CanAttack()
    {
        if (_fsm.CurrentState == StateIdle || _fsm.CurrentState == StateAttack || _fsm.CurrentState == StateBlock)
        {
            if (!_queueCinematics)
            {
                if (_fsm.CurrentState == StateAttack)
                {
                    return ((State)_fsm.CurrentState).CanOverride();
                }
                return true;
            }
        }
        if (_fsm.CurrentState == StateDodge)
        {
            if (((State)_fsm.CurrentState).CanOverride())
            {
                ((State)_fsm.CurrentState).InterruptState();
            }
        }

        return false;
    }

    /// <summary>
    /// The common gate for all player actions. It refuses input during death, special attack,
    /// cinematics, victory and perfect break, and while victory or cinematics are pending or the
    /// game is paused.
    /// </summary>
    private bool IsAble()
    {
        if (_fsm.CurrentState == StateDead || 
            _fsm.CurrentState == StateSpecialAttack ||
            _fsm.CurrentState == StateCinematics ||
            _fsm.CurrentState == StateVictory ||
            _fsm.CurrentState == StatePerfectBreak ||
            _isVictorious ||
            _isPaused ||
            _queueCinematics
            )
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// After a skipped intro, the current state is told to finish its cinematics, and potions
    /// become usable before combat starts. After other cinematics, the player is forced idle when
    /// skipped, faces the enemy again, loses any queued attack and returns to Idle through
    /// SetNextState.
    /// </summary>
    public void FinishCinematics(bool intro, bool skiped)
    {
        if (intro)
        {
            if (skiped)
            {
                ((State)_fsm.CurrentState).FinishCinematics();
            }
            _isOnCombatPrepare = true;
        }
        else
        {
            if (skiped)
            {
                ForceIdle();
            }
            // Atan2(dx, dz) gives the bearing from the enemy to the player in degrees. A player at
            // (0, 0, -5) with the enemy at the origin gives Atan2(0, -5), which is 180.
            float deg = Mathf.Atan2(GetPlayerTransform().position.x - this.EnemyController.GetEnemyTransform().position.x,
                                    GetPlayerTransform().position.z - this.EnemyController.GetEnemyTransform().position.z) * Mathf.Rad2Deg;

            this.PlayerDegAngle = deg;
            this.ResetAttackQueue();
            _fsm.SetNextState(StateIdle);
        }
    }

    /// <summary>
    /// Closes the pre-combat potion window and tells the potion system that combat is live.
    /// </summary>
    public void CombatStarted()
    {
        _isOnCombatPrepare = false;
        _potionSystem.CombatStarted = true;
    }

    /// <summary>
    /// Stops input through _isPaused, and freezes potion timers, animation and the state machine
    /// together. Resume undoes each of these.
    /// </summary>
    public void Pause()
    {
        _isPaused = true;
        _potionSystem.SetPausePotions(true);
        this.AnimationUtil.Pause();
        _fsm.Pause();
    }

    public void Resume()
    {
        _isPaused = false;
        _potionSystem.SetPausePotions(false);
        if (_canAnimate)
        {
            this.AnimationUtil.Resume();
        }
        // A block held when pausing is released through HandleBlock(false). _isPaused is cleared
        // first so that HandleBlock's IsAble check lets the release through.
        if (_fsm.CurrentState == StateBlock)
        {
            HandleBlock(false);
        }
        _fsm.Resume();
    }

    /// <summary>
    /// Unknown command strings are ignored. Releasing sets the parent to null, and Unity keeps the
    /// object's world pose. Attaching snaps it to the hand node with zero local offset and
    /// rotation.
    /// </summary>
    public void ChangeNode(string nodeToChange)
    {
        switch (nodeToChange)
        {
            case "ReleaseRightHand":
                ModelSword.parent = null;
                break;
            case "ReleaseLeftHand":
                ModelShield.parent = null;
                break;
            case "AttachRightHand":
                ModelSword.parent = ModelRightHandNode.transform;
                ModelSword.localPosition = Vector3.zero;
                ModelSword.localRotation = Quaternion.identity;
                break;
            case "AttachLeftHand":
                ModelShield.parent = ModelLeftHandNode.transform;
                ModelShield.localPosition = Vector3.zero;
                ModelShield.localRotation = Quaternion.identity;
                break;
        }
    }

    /// <summary>
    /// Maps the swipe angle onto a 0–360 scale, subtracting positive angles from 360 and negating
    /// the rest, and compares it with the QTE direction's ideal angle. An angle of 30 becomes 330,
    /// which is within a 20-degree tolerance of UpRight at 315. DeltaAngle handles the wrap, so 350
    /// is 10 degrees from Up. Directions not listed leave -1 and always fail.
    /// </summary>
    public bool IsValidPerfectBreakSlash(Gesture.GestureData data, CombatEnums.Direction qteSlash)
    {
        bool isValidSlash = false;

        float inputSlash = data.angle;
        if (inputSlash > 0.0f)
        {
            inputSlash = 360.0f - inputSlash;
        }
        else
        {
            inputSlash = -inputSlash;
        }
        float idealSlash = -1.0f;

        float margin = _perfectBreakConfig.QteAngleTorelance;

        switch (qteSlash)
        {
            case CombatEnums.Direction.Up:
                idealSlash = 0.0f;
                break;

            case CombatEnums.Direction.UpLeft:
                idealSlash = 45.0f;
                break;

            case CombatEnums.Direction.UpRight:
                idealSlash = 315.0f;
                break;

            case CombatEnums.Direction.Down:
                idealSlash = 180.0f;
                break;

            case CombatEnums.Direction.DownLeft:
                idealSlash = 135.0f;
                break;

            case CombatEnums.Direction.DownRight:
                idealSlash = 225.0f;
                break;

            case CombatEnums.Direction.Left:
                idealSlash = 90.0f;
                break;

            case CombatEnums.Direction.Right:
                idealSlash = 270.0f;
                break;
        }

        if (idealSlash >= 0)
        {
            // The tolerance is a strict bound, so a swipe exactly QteAngleTorelance degrees away
            // is rejected.
            if (Mathf.Abs(Mathf.DeltaAngle(inputSlash, idealSlash)) < margin)
            {
                isValidSlash = true;
            }
        }

        return isValidSlash;
    }

    /// <summary>
    /// Limits the out-of-stamina click to one per press. HandleBlock clears it after playing the
    /// click and sets it again on every release.
    /// </summary>
    private bool _shouldPlayStaminaOutClickSound = true;
}
