/*
 * Holds the player's combat tuning as nested serializable groups, one per combat state or system
 * (attack, block, dodge, perfect break, idle, damage, death, victory, cinematics, special attacks,
 * rewards, visuals), so the whole set is edited and stored as one object. Each group keeps public
 * fields for serialization and exposes them through get-only properties that add no checks and
 * return arrays and objects by reference. Clips marked Late are paired with a hidden string id,
 * and their getters return what Resolve gives for that pair rather than the raw field, so callers
 * should read clips through the properties.
 */
using UnityEngine;
using System;

/// <summary>
/// Serializable lets Unity store this plain class inline inside whatever asset or component
/// declares a field of it; the fields stay public because the properties below are get-only.
/// </summary>
[Serializable]
public class PlayerCombatData
{
	public VisualData _visual;
	public RewardSystemData _rewardSystem;
	public AttackData _attack;
	public BlockData _block;
	public DodgeData _dodge;
	public PerfectBreakData _perfectBreak;
	public IdleData _idle;
	public RecoverFromDeadData _recoverFromDead;
	public DamageData _damage;
	public DeadData _dead;
	public VictoryData _victory;
	public CinematicsData _intro;
	/// <summary>
	/// _intro is a single cinematic kept apart from the _cinematics array, though both use the same
	/// CinematicsData shape.
	/// </summary>
	public CinematicsData[] _cinematics;
	public SpecialAttackData[] _specialAttacks;
	
	/// <summary>
	/// These give callers a read-only route, but the public fields above can still be reassigned,
	/// and array getters return the stored arrays themselves, so writing an element changes the
	/// shared configuration for every reader.
	/// </summary>
	public VisualData Visual { get { return _visual; } }
	public RewardSystemData RewardSystem { get { return _rewardSystem; } }
	public AttackData Attack { get { return _attack; } }
	public BlockData Block { get { return _block; } }
	public DodgeData Dodge { get { return _dodge; } }
	public PerfectBreakData PerfectBreak { get { return _perfectBreak; } }
	public IdleData Idle { get { return _idle; } }
	public RecoverFromDeadData RecoverFromDead { get { return _recoverFromDead; } }
	public DamageData Damage { get { return _damage; } }
	public DeadData Dead { get { return _dead; } }
	public VictoryData Victory { get { return _victory; } }
	public CinematicsData Intro { get { return _intro; } }
	public CinematicsData[] Cinematics { get { return _cinematics; } }
	public SpecialAttackData[] SpecialAttacks { get { return _specialAttacks; } }
	
	[Serializable]
	public class AttackSequences
	{
		/// <summary>
		/// Each sequence is an ordered list of directions; AttackData holds several of them in
		/// _attackSequences.
		/// </summary>
		public CombatEnums.Direction[] _directions;

		public CombatEnums.Direction[] Directions { get { return _directions; } }
	}
	
	[Serializable]
	public class AttackData
	{
		/// <summary>
		/// The first hit and later regular hits have separate configs, and there are three
		/// finishing configs, one per combo length of 3, 4 or 5 hits; choosing among them is left
		/// to the code that reads this data.
		/// </summary>
		public PlayerRegularAttackData _firstAttack;
		public PlayerRegularAttackData _regularAttack;
		public PlayerLastAttackData _lastAttack3Hits;
		public PlayerLastAttackData _lastAttack4Hits;
		public PlayerLastAttackData _lastAttack5Hits;

		public AttackSequences[] _attackSequences;
		
		/// <summary>
		/// Clip and hidden id form a pair; the AttackStanceOutAnim getter hands the id to Resolve,
		/// so the id has to stay with its clip when this data is edited.
		/// </summary>
		[Late] public AnimationClip _attackStanceOutAnim;
		[HideInInspector] public string _attackStanceOutAnimId;
		/// <summary>
		/// Initializers such as 1.0f here and 60 below only seed new instances; once Unity has
		/// serialized a value, the stored value replaces the initializer.
		/// </summary>
		public float _attackStanceOutTime = 1.0f;
		public float _attackLinkTimeOut;
		
		public float _parryAngleTolerance = 60;
		/// <summary>
		/// Attack blood textures are an array, while DamageData keeps four separate texture fields.
		/// </summary>
		public Texture2D[] _bloodTexture;
		
		public PlayerRegularAttackData FirstAttack { get { return _firstAttack; } }
		public PlayerRegularAttackData RegularAttack { get { return _regularAttack; } }
		public PlayerLastAttackData LastAttack3Hits { get { return _lastAttack3Hits; } }
		public PlayerLastAttackData LastAttack4Hits { get { return _lastAttack4Hits; } }
		public PlayerLastAttackData LastAttack5Hits { get { return _lastAttack5Hits; } }
		public AttackSequences[] AttackSequences { get { return _attackSequences; } }
		/// <summary>
		/// Each read calls Resolve again; this class caches nothing.
		/// </summary>
		public AnimationClip AttackStanceOutAnim { get { return _attackStanceOutAnim.Resolve(_attackStanceOutAnimId); } }
		public float AttackStanceOutTime { get { return _attackStanceOutTime; } }
		public float AttackLinkTimeOut { get { return _attackLinkTimeOut; } }

		
		public float ParryAngleTolerance { get { return _parryAngleTolerance; } }
		public Texture2D[] BloodTexture { get { return _bloodTexture; } }
	}
	
	[Serializable]
    public class BlockData
    {
		[Late] public AnimationClip _blockInAnim;
		[HideInInspector] public string _blockInAnimId;
		public float _blockInTime;
		[Late] public AnimationClip _blockOutAnim;
		[HideInInspector] public string _blockOutAnimId;
		public float _blockOutTime;
		[Late] public AnimationClip _blockIdleAnim;
		[HideInInspector] public string _blockIdleAnimId;
		public float _blockIdleTime;
		[Late] public AnimationClip _blockDamageAnim;
		[HideInInspector] public string _blockDamageAnimId;
		public float _blockDamageTime;

		/// <summary>
		/// Tolerances, minimum time and override time are plain floats with no range checks, so
		/// zero or negative values reach the readers unchanged.
		/// </summary>
		public float _blockInTolerance;
		public float _blockOutTolerance;
		public float _blockMinTime;

		public float _timeToOverrideAttack;
		public float _staminaRegenFactor;
		public float _staminaMinFactor;
		/// <summary>
		/// A plain flag read through DmgStaminaDepleted; its effect lives in the code that reads
		/// it.
		/// </summary>
		public bool _dmgStaminaDepleted;
		
		public AnimationClip BlockInAnim { get { return _blockInAnim.Resolve(_blockInAnimId); } }
		public AnimationClip BlockOutAnim { get { return _blockOutAnim.Resolve(_blockOutAnimId); } }
		public AnimationClip BlockIdleAnim { get { return _blockIdleAnim.Resolve(_blockIdleAnimId); } }
		public AnimationClip BlockDamageAnim { get { return _blockDamageAnim.Resolve(_blockDamageAnimId); } }
		public float BlockInTime { get { return _blockInTime; } }
		public float BlockOutTime { get { return _blockOutTime; } }
		public float BlockIdleTime { get { return _blockIdleTime; } }
		public float BlockDamageTime { get { return _blockDamageTime; } }
		public float BlockInTolerance { get { return _blockInTolerance; } }
		public float BlockOutTolerance { get { return _blockOutTolerance; } }
		public float BlockMinTime { get { return _blockMinTime; } }
		public float TimeToOverrideAttack { get { return _timeToOverrideAttack; } }
		public float StaminaRegenFactor { get { return _staminaRegenFactor; } }
		public float StaminaMinFactor { get { return _staminaMinFactor; } }
		public bool DmgStaminaDepleted { get { return _dmgStaminaDepleted; } }
    }
	
	[Serializable]
	public class DodgeData
	{
		/// <summary>
		/// Eight clips cover short or wide, left or right, in or out, each with its own hidden id
		/// for Resolve.
		/// </summary>
		[Late] public AnimationClip _dodgeShortLeftInAnim;
		[HideInInspector] public string _dodgeShortLeftInAnimId;
		[Late] public AnimationClip _dodgeShortLeftOutAnim;
		[HideInInspector] public string _dodgeShortLeftOutAnimId;
		[Late] public AnimationClip _dodgeWideLeftInAnim;
		[HideInInspector] public string _dodgeWideLeftInAnimId;
		[Late] public AnimationClip _dodgeWideLeftOutAnim;
		[HideInInspector] public string _dodgeWideLeftOutAnimId;
		[Late] public AnimationClip _dodgeShortRightInAnim;
		[HideInInspector] public string _dodgeShortRightInAnimId;
		[Late] public AnimationClip _dodgeShortRightOutAnim;
		[HideInInspector] public string _dodgeShortRightOutAnimId;
		[Late] public AnimationClip _dodgeWideRightInAnim;
		[HideInInspector] public string _dodgeWideRightInAnimId;
		[Late] public AnimationClip _dodgeWideRightOutAnim;
		[HideInInspector] public string _dodgeWideRightOutAnimId;

		/// <summary>
		/// All eight dodge clips share these timings; there is no per-direction or per-width
		/// timing.
		/// </summary>
		public float _dodgeInTime;
		public float _dodgeOutTime;
		public float _dodgeHoldMinTime;
		public float _dodgeHoldMaxTime;
		public float _dodgeOverrideTime;
		public float _dodgeInTolerance;
		public float _dodgeOutTolerance;
		
		/// <summary>
		/// Getters are ordered short-left, short-right, wide-left, wide-right, unlike the fields;
		/// each one pairs a clip with its own id by name, so a copy-paste slip here would return
		/// the wrong clip.
		/// </summary>
		public AnimationClip DodgeShortLeftInAnim { get { return _dodgeShortLeftInAnim.Resolve(_dodgeShortLeftInAnimId); } }
		public AnimationClip DodgeShortLeftOutAnim { get { return _dodgeShortLeftOutAnim.Resolve(_dodgeShortLeftOutAnimId); } }
		public AnimationClip DodgeShortRightInAnim { get { return _dodgeShortRightInAnim.Resolve(_dodgeShortRightInAnimId); } }
		public AnimationClip DodgeShortRightOutAnim { get { return _dodgeShortRightOutAnim.Resolve(_dodgeShortRightOutAnimId); } }
		public AnimationClip DodgeWideLeftInAnim { get { return _dodgeWideLeftInAnim.Resolve(_dodgeWideLeftInAnimId); } }
		public AnimationClip DodgeWideLeftOutAnim { get { return _dodgeWideLeftOutAnim.Resolve(_dodgeWideLeftOutAnimId); } }
		public AnimationClip DodgeWideRightInAnim { get { return _dodgeWideRightInAnim.Resolve(_dodgeWideRightInAnimId); } }
		public AnimationClip DodgeWideRightOutAnim { get { return _dodgeWideRightOutAnim.Resolve(_dodgeWideRightOutAnimId); } }
		public float DodgeInTime { get { return _dodgeInTime; } }
		public float DodgeOutTime { get { return _dodgeOutTime; } }
		public float DodgeHoldMinTime { get { return _dodgeHoldMinTime; } }
		public float DodgeHoldMaxTime { get { return _dodgeHoldMaxTime; } }
		public float DodgeOverrideTime { get { return _dodgeOverrideTime; } }
		public float DodgeInTolerance { get { return _dodgeInTolerance; } }
		public float DodgeOutTolerance { get { return _dodgeOutTolerance; } }
	}
	
	[Serializable]
	public class PerfectBreakDirectionData
	{
		/// <summary>
		/// _name is the first string field, so Unity's inspector labels each element of
		/// _pbDirectionData with it.
		/// </summary>
		public string _name;
		[HideInInspector] public string _pbAnimId;
		[Late] public AnimationClip _pbAnim;
		/// <summary>
		/// With the defaults, damage lands at 0.65 while the animation time is 1.0, so the hit
		/// comes before the animation time ends.
		/// </summary>
		public float _pbAnimTime = 1.0f;
		public float _pbDamageTime = 0.65f;
		public CombatEnums.PlayerScreenPosition _playerPos;
		public CombatEnums.Direction _attackDirection;
		/// <summary>
		/// The curve is returned by reference; changing its keys at runtime changes it for every
		/// later read.
		/// </summary>
		public AnimationCurve _slowDown;
		
		public AnimationClip PbAnim { get { return _pbAnim.Resolve(_pbAnimId); } }
		public float PbAnimTime { get { return _pbAnimTime; } }
		public float PbDamageTime { get { return _pbDamageTime; } }
		public CombatEnums.PlayerScreenPosition PlayerPos { get { return _playerPos; } }
		public CombatEnums.Direction AttackDirection { get { return _attackDirection; } }
		public AnimationCurve SlowDown { get { return _slowDown; } }
	}
	
	[Serializable]
	public class PerfectBreakData
	{
		/// <summary>
		/// One entry per player screen position and attack direction pair; finding the right entry
		/// by PlayerPos and AttackDirection is up to the caller.
		/// </summary>
		public PerfectBreakDirectionData[] _pbDirectionData;

		public PerfectBreakDirectionData[] PbDirectionData { get { return _pbDirectionData; } }
	}
	
	[Serializable]
	public class IdleData 
	{
		[Late] public AnimationClip _idleAnim;
		[HideInInspector] public string _idleAnimId;
		public float _idleTime;
		
		public AnimationClip IdleAnim { get { return _idleAnim.Resolve(_idleAnimId); } }
		public float IdleTime { get { return _idleTime; } }
	}
	
	[Serializable]
	public class RecoverFromDeadData
	{
		[Late] public AnimationClip _recoverFromDeadAnim;
		[HideInInspector] public string _recoverFromDeadAnimId;
		/// <summary>
		/// Both stages' camera settings are public fields without properties, so callers read them
		/// directly; only the clip and the stage-two camera transform have getters.
		/// </summary>
		public float HoldCameraTimeStage1;
		public float CameraMaxVelocityStage1;
		public float CameraAccelerationStage1;
		public float CameraDecelerationStage1;
		
		public CameraTransform _recoverFromDeadCamera;
		public float CameraMaxVelocityStage2;
		public float CameraAccelerationStage2;
		public float CameraDecelerationStage2;
		
		public AnimationClip RecoverFromDeadAnim { get { return _recoverFromDeadAnim.Resolve(_recoverFromDeadAnimId); } }
		public CameraTransform RecoverFromDeadCamera { get { return _recoverFromDeadCamera; } }
	}
	
	[Serializable]
	public class DamageData
	{
		public PlayerDamageData _damageWeak;
		public PlayerDamageData _damageStrong;
		/// <summary>
		/// Exactly four fixed blood textures, each read through its own getter.
		/// </summary>
		public Texture2D _bloodTexture0;
		public Texture2D _bloodTexture1;
		public Texture2D _bloodTexture2;
		public Texture2D _bloodTexture3;

		/// <summary>
		/// Getter order is strong then weak, the reverse of the fields; each still returns the
		/// field of the same name.
		/// </summary>
		public PlayerDamageData DamageStrong { get { return _damageStrong; } }
		public PlayerDamageData DamageWeak { get { return _damageWeak; } }
		
		public Texture2D BloodTexture0 { get { return _bloodTexture0; } }
		public Texture2D BloodTexture1 { get { return _bloodTexture1; } }
		public Texture2D BloodTexture2 { get { return _bloodTexture2; } }
		public Texture2D BloodTexture3 { get { return _bloodTexture3; } }
	}
	
	[Serializable]
	public class DeadData 
	{
		[Late] public AnimationClip _defeatInAnim;
		[HideInInspector] public string _defeatInAnimId;
		[Late] public AnimationClip _defeatAnim;
		[HideInInspector] public string _defeatAnimId;
		[Late] public AnimationClip _deathAnim;
		[HideInInspector] public string _deathAnimId;
		public float _deathTime;
		public GameObject _bloodPool;
		/// <summary>
		/// Lost-stage and dead-stage entries are separate arrays, returned as stored.
		/// </summary>
		public PlayerLostStageData[] _lostStageData;
		public PlayerDeadStageData[] _deadStageData;

		public AnimationClip DefeatInAnim { get { return _defeatInAnim.Resolve(_defeatInAnimId); } }
		public AnimationClip DefeatAnim { get { return _defeatAnim.Resolve(_defeatAnimId); } }
		public AnimationClip DeathAnim { get { return _deathAnim.Resolve(_deathAnimId); } }
		public float DeathTime { get { return _deathTime; } }
		public GameObject BloodPool { get { return _bloodPool; } }
		public PlayerLostStageData[] LostStageData { get { return _lostStageData; } }
		public PlayerDeadStageData[] DeadStageData { get { return _deadStageData; } }
	}
	
	[Serializable]
	public class VictoryData
	{
		/// <summary>
		/// Clips, ids and times are three parallel arrays per phase, for the in phase and the loop
		/// phase alike.
		/// </summary>
		[Late] public AnimationClip[] _victoryInAnims;
		[HideInInspector] public string[] _victoryInAnimsIds;
		public float[] _victoryInTimes;
		[Late] public AnimationClip[] _victoryLoopAnims;
		[HideInInspector] public string[] _victoryLoopAnimsIds;
		public float[] _victoryLoopTimes;

		public PlayerVictoryStageData[] _victoryStageData;

		/// <summary>
		/// Each read builds a new LateList from the clip array and its id array, so repeated reads
		/// allocate; hold the returned list instead of re-reading it in a loop.
		/// </summary>
		public LateList<AnimationClip> VictoryInAnims { get { return new LateList<AnimationClip>(_victoryInAnims, _victoryInAnimsIds); } }
		public LateList<AnimationClip> VictoryLoopAnims { get { return new LateList<AnimationClip>(_victoryLoopAnims, _victoryLoopAnimsIds); } }
		/// <summary>
		/// indice is used as given, with no bounds check: an index past the end of _victoryInTimes
		/// throws IndexOutOfRangeException, and nothing here keeps the time arrays as long as the
		/// clip arrays.
		/// </summary>
		public float VictoryInTimes(int indice) { return _victoryInTimes[indice]; }
		public float VictoryLoopTimes(int indice) { return _victoryLoopTimes[indice]; }
		public PlayerVictoryStageData[] VictoryStageData { get { return _victoryStageData; } }
	}
	
	[Serializable]
	public class SpecialAttackType
	{
		public CombatEnums.SpecialAttackType _type;
        public CombatEnums.SpecialAttackFx _fx;
		[Late] public AnimationClip _animation;
		[HideInInspector] public string _animationId;
		/// <summary>
		/// Stored as int but exposed as float by TotalPoints, so a serialized 150 reads as 150f.
		/// </summary>
		public int _totalPoints;
		public float _animTime;
		public AnimationCurve _slowDown;
		public float _applyDamageTime;
		public float _bonusDamageFactor;
		public CombatEnums.Direction _damageDirection;
		public CombatEnums.SpecialCameraPosition _specialCameraPosition;
		public float _fxAngle;
		/// <summary>
		/// Camera settings for the special attack, using SpecialAttackCameraBehaviour's config
		/// type.
		/// </summary>
		public SpecialAttackCameraBehaviour.SpecialAttackConfig _specialCamera;

		public CombatEnums.SpecialAttackType Type { get { return _type; } }
		public CombatEnums.SpecialAttackFx Fx { get { return _fx; } }
		public AnimationClip Animation { get { return _animation.Resolve(_animationId); } }
		/// <summary>
		/// Implicit int-to-float conversion; values stay exact up to 16777216.
		/// </summary>
		public float TotalPoints { get { return _totalPoints; } }
		public float AnimTime { get { return _animTime; } }
		public AnimationCurve SlowDown { get { return _slowDown; } }
		public float ApplyDamageTime { get { return _applyDamageTime; } }
		public float BonusDamageFactor { get { return _bonusDamageFactor; } }
		public CombatEnums.Direction DamageDirection { get { return _damageDirection; } }
		public CombatEnums.SpecialCameraPosition SpecialCameraPosition { get { return _specialCameraPosition; } }
		public float FxAngle { get { return _fxAngle; } }
		public SpecialAttackCameraBehaviour.SpecialAttackConfig SpecialCamera { get { return _specialCamera; } }
	}
	
	[Serializable]
	public class SpecialAttackData
	{
		/// <summary>
		/// As the first string field, this name labels each element of _specialAttacks in Unity's
		/// inspector; no getter exposes it.
		/// </summary>
		public string _specialAttackDataName;
		public CombatEnums.FightStyles _enemyFightStyle;
		public PlayerSpecialAttackPointsData _points;
		/// <summary>
		/// One SpecialAttackType per level; which index is read is decided by the caller.
		/// </summary>
		public SpecialAttackType[] _specialLevel;

		public PlayerSpecialAttackPointsData Points { get { return _points; } }
		public SpecialAttackType[] SpecialLevel { get { return _specialLevel; } }
		public CombatEnums.FightStyles EnemyFightStyle { get { return _enemyFightStyle; } }
	}

	[Serializable]
    public class CinematicsData
    {
		/// <summary>
		/// Holds the cinematic clip and a follow-up clip, each with its own time and hidden id.
		/// </summary>
		public float _animTime;
		[HideInInspector] public string _animId;
		[Late] public AnimationClip _anim;
		
		public float _afterCinematicsAnimTime;
		[HideInInspector] public string _afterCinematicsAnimId;
		[Late] public AnimationClip _afterCinematicsAnim;
		
		public float AnimTime { get { return _animTime; } }
		public AnimationClip Anim { get { return _anim.Resolve(_animId); } }
		public float AfterCinematicsAnimTime { get { return _afterCinematicsAnimTime; } }
		public AnimationClip AfterCinematicsAnim { get { return _afterCinematicsAnim.Resolve(_afterCinematicsAnimId); } }
	}
	
	[Serializable]
	public class RewardSystemData  
	{
		/// <summary>
		/// Nothing here ties the lengths of these arrays together, so code that indexes them in
		/// step relies on the asset data being consistent.
		/// </summary>
		public float[] _damageAvoidedFactor;
		public float[] _damageAvoidedRewardFactor;
		public WorldMapActData.CombatData.EventMasteryLevel[] _masteryLevel;
		public float _victoryBaseFactor;
        public float _defeatBaseFactor;

		public float[] DamageAvoidedFactor { get { return _damageAvoidedFactor; } }
		public float[] DamageAvoidedRewardFactor { get { return _damageAvoidedRewardFactor; } }
		public WorldMapActData.CombatData.EventMasteryLevel[] MasteryLevel { get { return _masteryLevel; } }
		public float VictoryBaseFactor { get { return _victoryBaseFactor; } }
        public float DefeatBaseFactor { get { return _defeatBaseFactor; } }
	}
	
	[Serializable]
	public class VisualData  
	{
		public GameObject _leftBlobShadow;
		public GameObject _rightBlobShadow;
		/// <summary>
		/// Unlike the other clips, these have no Late mark or id pair, and their getters return the
		/// fields directly without Resolve.
		/// </summary>
		public AnimationClip _equipamentColorAnimation;
		public AnimationClip _equipamentDefaultColorAnimation;

		public GameObject LeftBlobShadow { get { return _leftBlobShadow; } }
		public GameObject RightBlobShadow { get { return _rightBlobShadow; } }

		public AnimationClip EquipamentColorAnimation { get { return _equipamentColorAnimation; } }
		public AnimationClip EquipamentDefaultColorAnimation { get { return _equipamentDefaultColorAnimation; } }
	}
}
