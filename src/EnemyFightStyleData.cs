/*
 * Holds one enemy fight style's settings as a Unity ScriptableObject asset. It keeps one nested
 * Serializable data object per enemy state, then cinematics, a sounds asset and a soundtrack. Most
 * clip slots come as a set of three: a clip reference marked LateAttribute, a hidden string id,
 * and a read-only property that passes both to AssetId.Resolve and returns the result. Timing
 * values sit beside the clips as plain floats. Textures, the blood pool object, camera and light
 * data and the soundtrack skip AssetId.Resolve and are returned as stored. Nothing here runs logic
 * of its own; callers only read fields and properties.
 */
using UnityEngine;
using System;

/// <summary>
/// Because this is a ScriptableObject, instances live as assets and every component referencing the
/// same asset reads the same values, so changing a field at runtime affects all of them.
/// </summary>
public class EnemyFightStyleData : ScriptableObject
{

	public CombatEnums.FightStyles FightStyle;
  	
	/// <summary>
	/// Each state field holds an instance of the matching nested class below; Unity serializes it
	/// inline within this asset because that class is marked Serializable.
	/// </summary>
	public EnemyStateIdleData EnemyStateIdle;
	public EnemyStateBlockData EnemyStateBlock;
	public EnemyStateSecondChanceData EnemyStateSecondChance;
	public EnemyStateAttackData EnemyStateAttack;
	public EnemyStateVulnerableData EnemyStateVulnerable;
  public EnemyStateTurnData EnemyStateTurn;
	public EnemyStateSpecialAttackData EnemyStateSpecialAttack;
	public EnemyStateStageTransitionData EnemyStateStageTransition;
	public EnemyStateDeadData EnemyStateDead;	
	public EnemyStateVictoryData EnemyStateVictory;
	public EnemyStateCrossFadeData EnemyStateCrossFade;
  	
  /// <summary>
  /// Sits beside the state data rather than inside one state; its defaults are described on the
  /// nested class below.
  /// </summary>
  public PerfectBreakQteConfigData PerfectBreakQteConfig;
	
	public EnemyStateScratchData EnemyStateScratch;

	[Serializable]
	public class EnemyStateIdleData
	{
		/// <summary>
		/// This clip and the hidden _animIdleId further down form one pair, and the AnimIdle
		/// property reads both; the float after each clip is its matching duration.
		/// </summary>
		[LateAttribute] public AnimationClip _animIdle;
		public float AnimIdleTime;

		[LateAttribute] public AnimationClip _animStunIdleToIdle;
		public float AnimStunIdleToIdleTime;

		[LateAttribute] public AnimationClip _animDmgIdleToIdle;
		public float AnimDmgIdleToIdleTime;

		/// <summary>
		/// HideInInspector keeps these ids out of the Inspector, but as public fields Unity still
		/// serializes them, so they persist in the asset while only the clip slots are shown for
		/// editing.
		/// </summary>
		[HideInInspector] public string _animIdleId;
		[HideInInspector] public string _animStunIdleToIdleId;
		[HideInInspector] public string _animDmgIdleToIdleId;

		/// <summary>
		/// Each property calls AssetId.Resolve on every read, clip reference first and id second;
		/// no result is stored here, so each read repeats the call.
		/// </summary>
		public AnimationClip AnimIdle { get { return AssetId.Resolve<AnimationClip>(_animIdle, _animIdleId); } }
		public AnimationClip AnimStunIdleToIdle { get { return AssetId.Resolve<AnimationClip>(_animStunIdleToIdle, _animStunIdleToIdleId); } }
		public AnimationClip AnimDmgIdleToIdle { get { return AssetId.Resolve<AnimationClip>(_animDmgIdleToIdle, _animDmgIdleToIdleId); } }
	}
  
   /// <summary>
   /// Unlike the idle data, the timing values here are underscored fields with defaults and are
   /// exposed through read-only properties.
   /// </summary>
   [Serializable]
  public class EnemyStateTurnData
  {
    /// <summary>
    /// The id is declared just above its clip here, the reverse of the other nested classes; the
    /// pairing still comes only from the property that passes both.
    /// </summary>
    [HideInInspector] public string _animTurnLeftId;
    [LateAttribute] public AnimationClip _animTurnLeft;
    
    [HideInInspector] public string _animTurnRightId;
    [LateAttribute] public AnimationClip _animTurnRight;
    
    /// <summary>
    /// Defaults of 1 apply only when a new instance is created; values already saved in an asset
    /// override them on load.
    /// </summary>
    public float _animTurnLeftTime = 1f;
    public float _animTurnRightTime = 1f;
    
    /// <summary>
    /// Defaults to 3 and is read through EnemyWaitForTurnTime.
    /// </summary>
    public float _enemyWaitForTurnTime = 3f;

    public AnimationClip AnimTurnLeft { get { return AssetId.Resolve<AnimationClip>(_animTurnLeft, _animTurnLeftId); } }
    public AnimationClip AnimTurnRight { get { return AssetId.Resolve<AnimationClip>(_animTurnRight, _animTurnRightId); } }
    public float AnimTurnLeftTime {get {return _animTurnLeftTime;}}
    public float AnimTurnRightTime {get {return _animTurnRightTime;}}
    public float EnemyWaitForTurnTime {get {return _enemyWaitForTurnTime;}}
  }
	
  [Serializable]
  public class PerfectBreakQteConfigData
  {
    /// <summary>
    /// With defaults the ring lasts 3 and the window runs from 0, the float default for
    /// _qteWindowMinTime, to 3, so the window spans the whole ring. Keeping the minimum at or below
    /// the maximum is left to whoever edits the asset, since the getters return the raw values.
    /// </summary>
    public float _qteRingDuration =  3f;
    public float _qteWindowMinTime;
    public float _qteWindowMaxTime = 3f;
    public bool _enableRandomQte;
    
    public float QteRingDuration { get { return _qteRingDuration; }}
    public float QteWindowMinTime { get { return _qteWindowMinTime; }}
    public float QteWindowMaxTime { get { return _qteWindowMaxTime; }}
    public bool EnableRandomQte { get { return _enableRandomQte; }}

  }
  
	[Serializable]
	public class EnemyStateScratchData
	{
		/// <summary>
		/// Four head-direction clips, each paired by name with an id below and resolved through its
		/// own property.
		/// </summary>
		[LateAttribute] public AnimationClip _animHeadUp;
		[LateAttribute] public AnimationClip _animHeadDown;
		[LateAttribute] public AnimationClip _animHeadRight;
		[LateAttribute] public AnimationClip _animHeadLeft;
		
		[HideInInspector] public string _animHeadUpId;
		[HideInInspector] public string _animHeadDownId;
		[HideInInspector] public string _animHeadRightId;
		[HideInInspector] public string _animHeadLeftId;
		
		/// <summary>
		/// Defaults to 1 for new instances and, unlike most values in this class, is a plain field
		/// with no getter.
		/// </summary>
		public float TargetWeight = 1f;

		public AnimationClip AnimHeadUp { get { return AssetId.Resolve<AnimationClip>(_animHeadUp, _animHeadUpId); } }
		public AnimationClip AnimHeadDown { get { return AssetId.Resolve<AnimationClip>(_animHeadDown, _animHeadDownId); } }
		public AnimationClip AnimHeadRight { get { return AssetId.Resolve<AnimationClip>(_animHeadRight, _animHeadRightId); } }
		public AnimationClip AnimHeadLeft { get { return AssetId.Resolve<AnimationClip>(_animHeadLeft, _animHeadLeftId); } }
	}
  
	[Serializable]
	public class EnemyStateBlockData
	{
		/// <summary>
		/// Four clips and five floats; four floats match a clip by name, while BlockIdleTime has no
		/// clip of its own.
		/// </summary>
		[LateAttribute] public AnimationClip _animBlockStanceIn;
		[LateAttribute] public AnimationClip _animBlockStanceOut;
		[LateAttribute] public AnimationClip _animBlockIdle;
		[LateAttribute] public AnimationClip _animBlockDamage;		

		public float AnimStanceInTime;
		public float AnimStanceOutTime;
		public float AnimIdleTime;
		public float AnimDamageTime;
		public float BlockIdleTime;

		[HideInInspector] public string _animBlockStanceInId;
		[HideInInspector] public string _animBlockStanceOutId;
		[HideInInspector] public string _animBlockIdleId;		
		[HideInInspector] public string _animBlockDamageId;

		public AnimationClip AnimBlockStanceIn { get { return AssetId.Resolve<AnimationClip>(_animBlockStanceIn, _animBlockStanceInId); } }
		public AnimationClip AnimBlockStanceOut { get { return AssetId.Resolve<AnimationClip>(_animBlockStanceOut, _animBlockStanceOutId); } }
		public AnimationClip AnimBlockIdle { get { return AssetId.Resolve<AnimationClip>(_animBlockIdle, _animBlockIdleId); } }
		public AnimationClip AnimBlockDamage { get { return AssetId.Resolve<AnimationClip>(_animBlockDamage, _animBlockDamageId); } }
	}

	[Serializable]
	public class EnemyStateSecondChanceData
	{
		/// <summary>
		/// Array form of the clip and id pair: the clip array and the id array are handed together
		/// to LateList.
		/// </summary>
		[LateAttribute] public AnimationClip[] _animsReviveTaunts;		
		[HideInInspector] public string[] _animsReviveTauntsIds;		

		/// <summary>
		/// Each read constructs a new LateList from the two arrays, so two reads return two
		/// distinct LateList objects.
		/// </summary>
		public LateList<AnimationClip> AnimsReviveTaunts { get { return new LateList<AnimationClip>(_animsReviveTaunts, _animsReviveTauntsIds); } }
	}
  
	[Serializable]
	public class EnemyStateAttackData
	{
		[LateAttribute] public AnimationClip _animAttackStanceIn;
		[LateAttribute] public AnimationClip _animAttackStanceOut;
		public float AttackStanceInTime;
		public float AttackStanceOutTime;

		/// <summary>
		/// Dodge slowdown has a rate, an all time and an enemy time; parry slowdown below has only
		/// a rate and an all time.
		/// </summary>
		public float AttackDodgeSlowdownRate;
		public float AttackDodgeSlowdownAllTime;
		public float AttackDodgeSlowdownEnemyTime;

		public float AttackParrySlowdownRate;
		public float AttackParrySlowdownAllTime; 
    
    	public float AnimMiddleParryTime;
    	public float AnimLastParryTime;

		/// <summary>
		/// Parry clips cover eight directions in two strengths, weak and strong, plus one break
		/// clip. Adding a direction means adding the clip field, its id field and its property
		/// together, or the property will have nothing to pair.
		/// </summary>
		[LateAttribute] public AnimationClip _animParryWeakUp;
		[LateAttribute] public AnimationClip _animParryWeakUpRight;
		[LateAttribute] public AnimationClip _animParryWeakRight;
		[LateAttribute] public AnimationClip _animParryWeakDownRight;
		[LateAttribute] public AnimationClip _animParryWeakDown;
		[LateAttribute] public AnimationClip _animParryWeakDownLeft;
		[LateAttribute] public AnimationClip _animParryWeakLeft;
		[LateAttribute] public AnimationClip _animParryWeakUpLeft;

		[LateAttribute] public AnimationClip _animParryStrongUp;
		[LateAttribute] public AnimationClip _animParryStrongUpRight;
		[LateAttribute] public AnimationClip _animParryStrongRight;
		[LateAttribute] public AnimationClip _animParryStrongDownRight;
		[LateAttribute] public AnimationClip _animParryStrongDown;
		[LateAttribute] public AnimationClip _animParryStrongDownLeft;
		[LateAttribute] public AnimationClip _animParryStrongLeft;
		[LateAttribute] public AnimationClip _animParryStrongUpLeft;
      
      	[LateAttribute] public AnimationClip _animParryBreak;
      
      	/// <summary>
      	/// Blood textures have no ids, so their getters return the fields as they are.
      	/// </summary>
      	public Texture2D _bloodTexture0;
		public Texture2D _bloodTexture1;

		[HideInInspector] public string _animAttackStanceInId;
		[HideInInspector] public string _animAttackStanceOutId;

		[HideInInspector] public string _animParryWeakUpId;
		[HideInInspector] public string _animParryWeakUpRightId;
		[HideInInspector] public string _animParryWeakRightId;
		[HideInInspector] public string _animParryWeakDownRightId;
		[HideInInspector] public string _animParryWeakDownId;
		[HideInInspector] public string _animParryWeakDownLeftId;
		[HideInInspector] public string _animParryWeakLeftId;
		[HideInInspector] public string _animParryWeakUpLeftId;

		[HideInInspector] public string _animParryStrongUpId;
		[HideInInspector] public string _animParryStrongUpRightId;
		[HideInInspector] public string _animParryStrongRightId;
		[HideInInspector] public string _animParryStrongDownRightId;
		[HideInInspector] public string _animParryStrongDownId;
		[HideInInspector] public string _animParryStrongDownLeftId;
		[HideInInspector] public string _animParryStrongLeftId;
		[HideInInspector] public string _animParryStrongUpLeftId;
      
      	[HideInInspector] public string _animParryBreakId;

		/// <summary>
		/// Every getter pairs a clip with the id field of the same name plus Id; a mismatched pair
		/// would resolve the wrong clip.
		/// </summary>
		public AnimationClip AnimAttackStanceIn { get { return AssetId.Resolve<AnimationClip>(_animAttackStanceIn,_animAttackStanceInId); } }
		public AnimationClip AnimAttackStanceOut { get { return AssetId.Resolve<AnimationClip>(_animAttackStanceOut,_animAttackStanceOutId); } }
		public AnimationClip AnimParryWeakUp { get { return AssetId.Resolve<AnimationClip>(_animParryWeakUp,_animParryWeakUpId); } }
		public AnimationClip AnimParryWeakUpRight { get { return AssetId.Resolve<AnimationClip>(_animParryWeakUpRight,_animParryWeakUpRightId); } }
		public AnimationClip AnimParryWeakRight { get { return AssetId.Resolve<AnimationClip>(_animParryWeakRight,_animParryWeakRightId); } }
		public AnimationClip AnimParryWeakDownRight { get { return AssetId.Resolve<AnimationClip>(_animParryWeakDownRight,_animParryWeakDownRightId); } }
		public AnimationClip AnimParryWeakDown { get { return AssetId.Resolve<AnimationClip>(_animParryWeakDown,_animParryWeakDownId); } }
		public AnimationClip AnimParryWeakDownLeft { get { return AssetId.Resolve<AnimationClip>(_animParryWeakDownLeft,_animParryWeakDownLeftId); } }
		public AnimationClip AnimParryWeakLeft { get { return AssetId.Resolve<AnimationClip>(_animParryWeakLeft,_animParryWeakLeftId); } }
		public AnimationClip AnimParryWeakUpLeft { get { return AssetId.Resolve<AnimationClip>(_animParryWeakUpLeft,_animParryWeakUpLeftId); } }
		public AnimationClip AnimParryStrongUp { get { return AssetId.Resolve<AnimationClip>(_animParryStrongUp,_animParryStrongUpId); } }
		public AnimationClip AnimParryStrongUpRight { get { return AssetId.Resolve<AnimationClip>(_animParryStrongUpRight,_animParryStrongUpRightId); } }
		public AnimationClip AnimParryStrongRight { get { return AssetId.Resolve<AnimationClip>(_animParryStrongRight,_animParryStrongRightId); } }
		public AnimationClip AnimParryStrongDownRight { get { return AssetId.Resolve<AnimationClip>(_animParryStrongDownRight,_animParryStrongDownRightId); } }
		public AnimationClip AnimParryStrongDown { get { return AssetId.Resolve<AnimationClip>(_animParryStrongDown,_animParryStrongDownId); } }
		public AnimationClip AnimParryStrongDownLeft { get { return AssetId.Resolve<AnimationClip>(_animParryStrongDownLeft,_animParryStrongDownLeftId); } }
		public AnimationClip AnimParryStrongLeft { get { return AssetId.Resolve<AnimationClip>(_animParryStrongLeft,_animParryStrongLeftId); } }
		public AnimationClip AnimParryStrongUpLeft { get { return AssetId.Resolve<AnimationClip>(_animParryStrongUpLeft,_animParryStrongUpLeftId); } }
		public AnimationClip AnimParryBreak { get { return AssetId.Resolve<AnimationClip>(_animParryBreak,_animParryBreakId); } }
		
      	public Texture2D BloodTexture0 { get { return _bloodTexture0; } }
		public Texture2D BloodTexture1 { get { return _bloodTexture1; } }

	}

	[Serializable]
	public class EnemyStateVulnerableData
	{
		/// <summary>
		/// The three sub times and the VulnerableSpecialAttack array have no clips paired with them
		/// in this class.
		/// </summary>
		public float VulnerableSubTime;
		public float VulnerableBlockSubTime;
		public float VulnerableParrySubTime;
		public float[] VulnerableSpecialAttack;

		/// <summary>
		/// Damage times line up with damage clips by name: one weak time serves four weak clips,
		/// one strong time serves four strong clips and one side time serves two side clips, while
		/// idle, block and parry idle each have their own.
		/// </summary>
		public float DamageWeakAnimTime;
		public float DamageStrongAnimTime;
		public float DamageSideAnimTime;
		public float DamageIdleAnimTime;
		public float DamageBlockAnimTime;
		public float DamageParryIdleAnimTime;

		[LateAttribute] public AnimationClip _animDamageWeakLeft;
		[LateAttribute] public AnimationClip _animDamageWeakRight;
		[LateAttribute] public AnimationClip _animDamageWeakUp;
		[LateAttribute] public AnimationClip _animDamageWeakDown;
		[LateAttribute] public AnimationClip _animDamageStrongLeft;
		[LateAttribute] public AnimationClip _animDamageStrongRight;
		[LateAttribute] public AnimationClip _animDamageStrongUp;
		[LateAttribute] public AnimationClip _animDamageStrongDown;
		[LateAttribute] public AnimationClip _animDamageSideLeft;
		[LateAttribute] public AnimationClip _animDamageSideRight;
		[LateAttribute] public AnimationClip _animDamageIdle;
		[LateAttribute] public AnimationClip _animDamageBlock;
		[LateAttribute] public AnimationClip _animDamageParryIdle;

		/// <summary>
		/// Four blood textures here against two in the attack data, all returned directly.
		/// </summary>
		public Texture2D _bloodTexture0;
		public Texture2D _bloodTexture1;
		public Texture2D _bloodTexture2;
		public Texture2D _bloodTexture3;


		[HideInInspector] public string _animDamageWeakLeftId;
		[HideInInspector] public string _animDamageWeakRightId;
		[HideInInspector] public string _animDamageWeakUpId;
		[HideInInspector] public string _animDamageWeakDownId;
		[HideInInspector] public string _animDamageStrongLeftId;
		[HideInInspector] public string _animDamageStrongRightId;
		[HideInInspector] public string _animDamageStrongUpId;
		[HideInInspector] public string _animDamageStrongDownId;
		[HideInInspector] public string _animDamageSideLeftId;
		[HideInInspector] public string _animDamageSideRightId;
		[HideInInspector] public string _animDamageIdleId;
		[HideInInspector] public string _animDamageBlockId;
		[HideInInspector] public string _animDamageParryIdleId;

		/// <summary>
		/// Same Resolve pattern: each damage clip pairs with the id of the same name plus Id.
		/// </summary>
		public AnimationClip AnimDamageWeakLeft { get { return AssetId.Resolve<AnimationClip>(_animDamageWeakLeft, _animDamageWeakLeftId); } }
		public AnimationClip AnimDamageWeakRight { get { return AssetId.Resolve<AnimationClip>(_animDamageWeakRight, _animDamageWeakRightId); } }
		public AnimationClip AnimDamageWeakUp { get { return AssetId.Resolve<AnimationClip>(_animDamageWeakUp, _animDamageWeakUpId); } }
		public AnimationClip AnimDamageWeakDown { get { return AssetId.Resolve<AnimationClip>(_animDamageWeakDown, _animDamageWeakDownId); } }
		public AnimationClip AnimDamageStrongLeft { get { return AssetId.Resolve<AnimationClip>(_animDamageStrongLeft, _animDamageStrongLeftId); } }
		public AnimationClip AnimDamageStrongRight { get { return AssetId.Resolve<AnimationClip>(_animDamageStrongRight, _animDamageStrongRightId); } }
		public AnimationClip AnimDamageStrongUp { get { return AssetId.Resolve<AnimationClip>(_animDamageStrongUp, _animDamageStrongUpId); } }
		public AnimationClip AnimDamageStrongDown { get { return AssetId.Resolve<AnimationClip>(_animDamageStrongDown, _animDamageStrongDownId); } }
		public AnimationClip AnimDamageSideLeft { get { return AssetId.Resolve<AnimationClip>(_animDamageSideLeft, _animDamageSideLeftId); } }
		public AnimationClip AnimDamageSideRight { get { return AssetId.Resolve<AnimationClip>(_animDamageSideRight, _animDamageSideRightId); } }
		public AnimationClip AnimDamageIdle { get { return AssetId.Resolve<AnimationClip>(_animDamageIdle, _animDamageIdleId); } }
		public AnimationClip AnimDamageBlock { get { return AssetId.Resolve<AnimationClip>(_animDamageBlock, _animDamageBlockId); } }
		public AnimationClip AnimDamageParryIdle { get { return AssetId.Resolve<AnimationClip>(_animDamageParryIdle, _animDamageParryIdleId); } }


		public Texture2D BloodTexture0 { get { return _bloodTexture0; } }
		public Texture2D BloodTexture1 { get { return _bloodTexture1; } }
		public Texture2D BloodTexture2 { get { return _bloodTexture2; } }
		public Texture2D BloodTexture3 { get { return _bloodTexture3; } }
	}

	[Serializable]
	public class EnemyStateSpecialAttackData
	{
		/// <summary>
		/// A single clip with its time and id, resolved the same way as the others.
		/// </summary>
		[LateAttribute] public AnimationClip _animSpecialAttack;
		public float AnimSpecialAttackTime;

		[HideInInspector] public string _animSpecialAttackId;

		public AnimationClip AnimSpecialAttack { get { return AssetId.Resolve<AnimationClip>(_animSpecialAttack, _animSpecialAttackId); } }
	}

	[Serializable]
	public class EnemyStateStageTransitionData
	{
	}

	[Serializable]
	public class EnemyStateDeadData
	{
		/// <summary>
		/// AnimDeadTimes and _animsDead are separate arrays; nothing here makes their lengths
		/// match, so pairing a time with a clip by index depends on how the asset is edited.
		/// </summary>
		public float[] AnimDeadTimes;
		[LateAttribute] public AnimationClip[] _animsDead;
		[HideInInspector] public string[] _animsDeadIds;
		public GameObject _bloodPool;
		/// <summary>
		/// Like the revive taunts, each read builds a new LateList; BloodPool below is returned
		/// directly.
		/// </summary>
		public LateList<AnimationClip> AnimsDead { get { return new LateList<AnimationClip>(_animsDead, _animsDeadIds); } }
		public GameObject BloodPool { get { return _bloodPool; } }
	}
	
	[Serializable]
	public class EnemyStateVictoryData
	{		
		/// <summary>
		/// Two clips with two times; the idle clip here is separate from the idle clip in
		/// EnemyStateIdleData.
		/// </summary>
		public float AnimIdleTime;		
		public float AnimVictoryTime;
		[LateAttribute] public AnimationClip _animVictory;
		[LateAttribute] public AnimationClip _idleAnim;
		[HideInInspector] public string _animVictoryId;
		[HideInInspector] public string _idleAnimId;
		public AnimationClip AnimVictory { get { return AssetId.Resolve<AnimationClip>(_animVictory, _animVictoryId); } }
		public AnimationClip IdleAnim { get { return AssetId.Resolve<AnimationClip>(_idleAnim, _idleAnimId); } }
	}
	
	[Serializable]
	public class EnemyStateCrossFadeData
	{
		/// <summary>
		/// Only floats, grouped by the state being left: idle, attack, block and vulnerable. Some
		/// names end in Time and some do not, and three are named as percentages; no range or unit
		/// is enforced here.
		/// </summary>
		public float IdleToAttackTime;
		public float IdleToBlockTime;
		
		public float AttackToIdleTime;
		public float AttackStanceInToAttackTime;
		public float AttackToVulnerableBlock;
		public float AttackToBlock;
		
		public float MiddleAttackBlendPercentage;
		public float LastAttackBlendPercentage;
      	public float AttackParryPercentage;
      	
		public float BlockToAttackTime;
		public float BlockIdleToBlockStanceOutTime;
		public float BlockDamageTime;
		
		public float VulnerableToIdleTime;
		public float VulnerableToBlockTime;
		public float VulnerableDamageTime;
		public float VulnerableDamageCancelTime;
		public float VulnerableDamageToStun;
	}


		[Serializable]
		public class EnemyCinematicsData
		{
			/// <summary>
			/// Pairs a cinematic clip and its time with a clip and time that follow it, plus camera
			/// and light data; both clips go through AssetId.Resolve, while the times and camera
			/// data are returned as stored.
			/// </summary>
			[LateAttribute] public AnimationClip _anim;
			[HideInInspector] public string _animId;
			public float _animTime;
			[LateAttribute] public AnimationClip _afterCinematicsAnim;
			[HideInInspector] public string _afterCinematicsAnimId;
			public float _afterCinematicsAnimTime;
			public EnemyCameraAndLightData _cameraAndLight;
			public AnimationClip Anim { get { return AssetId.Resolve<AnimationClip>(_anim, _animId); } }
			public float AnimTime { get { return _animTime; } }
			public AnimationClip AfterCinematicsAnim { get { return AssetId.Resolve<AnimationClip>(_afterCinematicsAnim, _afterCinematicsAnimId); } }
			public float AfterCinematicsAnimTime { get { return _afterCinematicsAnimTime; } }
			public EnemyCameraAndLightData CameraAndLight { get { return _cameraAndLight; } }
		}
		
		/// <summary>
		/// One intro entry plus an array of further cinematics; EnemyCinematics returns the array
		/// itself, so a caller changing its elements changes this asset's data.
		/// </summary>
		public EnemyCinematicsData _enemyIntro;
		public EnemyCinematicsData[] _enemyCinematics;
		public EnemyCinematicsData EnemyIntro { get { return _enemyIntro; } }
		public EnemyCinematicsData[] EnemyCinematics { get { return _enemyCinematics; } }
		
		
		/// <summary>
		/// The sounds asset uses the same LateAttribute and hidden id pairing as the clips,
		/// resolved as EnemySoundsData instead of AnimationClip.
		/// </summary>
		[LateAttribute]
		public EnemySoundsData _enemySounds;
      	[HideInInspector]
      	public string _enemySoundsId;
		public EnemySoundsData EnemySounds { get { return AssetId.Resolve<EnemySoundsData>(_enemySounds, _enemySoundsId); } }

  
      	/// <summary>
      	/// Unlike the sounds asset, the soundtrack has no id and is returned directly.
      	/// </summary>
      	public BGMData _soundTrack;      
		public BGMData SoundTrack { get { return _soundTrack; } }
}
