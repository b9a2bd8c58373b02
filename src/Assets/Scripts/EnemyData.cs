using System;
using UnityEngine;

/// <summary>
/// Clip and prefab properties pair a [Late] reference with a hidden id and read through
/// AssetId.Resolve. Read them through the properties, not the raw fields.
/// </summary>
public class EnemyData : ScriptableObject
{
	// Collection of members that defines the enemy statitics
	[Serializable]
	public class EnemyStatsData
	{
		public float Score;

		[TextId]
		public string NameTextId;

		/// <summary>
		/// These defaults only seed new assets. Saved assets keep their serialized values.
		/// </summary>
		public float HitPoints = 1000;
		
		// Enemy attack power for weak strikes
		public float AttackPowerWeak = 100;
		
		// Enemy attack power for strong strikes
		public float AttackPowerStrong = 200;
		
		// Enemy stamina additive when you weak strikes him
		public float StaminaDrainWeak = 10;
		
		// Enemy stamina additive when you strong strikes him
		public float StaminaDrainStrong = 20;

		[TextId]
		public string EnemyRank = "Set Rank";
	}

	/// Collection of members that defines the positions of the enemy in the scene 
	[Serializable]
	public class EnemyTransformData
	{
		/// <summary>
		/// The default places the enemy 3 units along +Z. Turned 180 degrees about Y, it faces back
		/// toward the origin.
		/// </summary>
		public Vector3 Position = new Vector3(0, 0, 3);
		public Vector3 EulerAngles = new Vector3(0, 180, 0);
	}

	/// Collection of members that defines the enemy visuals 
	[Serializable]
	public class EnemyVisualData
	{
		public Vector3 BodyScale = new Vector3(1, 1, 1);
		public Vector3 HelmetScale = new Vector3(1, 1, 1);
		public Vector3 LeftHandScale = new Vector3(1, 1, 1);
		public Vector3 RightHandScale = new Vector3(1, 1, 1);
		public Vector3 LeftBlobShadowScale = new Vector3(1, 1, 1);
		public Vector3 RightBlobShadowScale = new Vector3(1, 1, 1);
		[Late] public GameObject _enemyBody;
		[Late] public GameObject _enemyHelmet;
		[Late] public GameObject _enemyLeftHand;
		[Late] public GameObject _enemyRightHand;
		[Late] public GameObject _enemyLeftBlobShadow;
		[Late] public GameObject _enemyRightBlobShadow;

		[HideInInspector] public string _enemyBodyId;
		[HideInInspector] public string _enemyHelmetId;
		[HideInInspector] public string _enemyLeftHandId;
		[HideInInspector] public string _enemyRightHandId;
		[HideInInspector] public string _enemyLeftBlobShadowId;
		[HideInInspector] public string _enemyRightBlobShadowId;

		public GameObject EnemyBody
		{
			get
			{
				return AssetId.Resolve(_enemyBody, _enemyBodyId);
			}
		}

		public GameObject EnemyHelmet
		{
			get
			{
				return AssetId.Resolve(_enemyHelmet, _enemyHelmetId);
			}
		}

		public GameObject EnemyLeftHand
		{
			get
			{
				return AssetId.Resolve(_enemyLeftHand, _enemyLeftHandId);
			}
		}

		public GameObject EnemyRightHand
		{
			get
			{
				return AssetId.Resolve(_enemyRightHand, _enemyRightHandId);
			}
		}

		public GameObject EnemyLeftBlobShadow
		{
			get
			{
				return AssetId.Resolve(_enemyLeftBlobShadow, _enemyLeftBlobShadowId);
			}
		}

		public GameObject EnemyRightBlobShadow
		{
			get
			{
				return AssetId.Resolve(_enemyRightBlobShadow, _enemyRightBlobShadowId);
			}
		}
	}
	
	/// Collection of members the defines Enemy Stage Variation. 	
	/// Variations represents the monster behaviors along its life ie.	
	/// if hero has damaged him 10%, go to variation 1, if hero has damaged him 20%, go to variation 2.
	[Serializable]
	public class EnemyStageVariationData
	{
		/// <summary>
		/// The getter resolves this with _enemyStageDataId. There is no setter, so assign the field
		/// directly.
		/// </summary>
		[Late] public EnemyStageData _enemyStageData;

		[HideInInspector] public string _enemyStageDataId;

		public EnemyStageData EnemyStage
		{
			get
			{
				return AssetId.Resolve(_enemyStageData, _enemyStageDataId);
			}
		}
        
		/// <summary>
		/// Per the class comment, this threshold picks the variation as the hero damages the enemy.
		/// </summary>
		public float HitPointsLostPercentage;
		public float Difficulty;
		public float IdleStateTime;
		public float VulnerableNotPerfectTime;
		public float VulnerablePerfectTime;
		public float VulnerableParryTime;
	}

	public string _id;
	public EnemyStatsData EnemyStats;
	public EnemyTransformData EnemyTransform;
	public EnemyVisualData EnemyVisual;
	public EnemyStageVariationData[] EnemyStageVariation;
	public CombatCameraConfig _cameraConfig; 
	/// <summary>
	/// Resolved through EnemyFightStyle together with _enemyFightStyleId, which has no setter.
	/// </summary>
	[Late] public EnemyFightStyleData _enemyFightStyle;
	[HideInInspector] public string _enemyFightStyleId;
	public BGMData _soundTrack;
	public SoundFxBank _soundBank;

	public string Id
	{
		get
		{
			return _id;
		}
		set
		{
			_id = value;
		}
	}
	
	public CombatCameraConfig CameraConfig
	{
		get
		{
			return _cameraConfig;
		}
	}


	public EnemyFightStyleData EnemyFightStyle
	{
		get
		{
			return AssetId.Resolve(_enemyFightStyle, _enemyFightStyleId);
		}
	}
	
	public BGMData SoundTrack
	{
		get
		{
			return _soundTrack;
		}
	}
	
	[Serializable]
	public class SoundFxBank{
		[Late] public AudioClip[] _introClip;
		[HideInInspector] public string[] _introClipIds;
		
		/// <summary>
		/// A new LateList is built over the clip and id arrays on every read. It is not cached.
		/// </summary>
		public LateList<AudioClip> IntroClip{
			get {
				return new LateList<AudioClip>(_introClip, _introClipIds);
			}
		}
		[Late] public AudioClip[] _preVictory;
		[HideInInspector] public string[] _preVictoryIds;
		/// <summary>
		/// Built the same way as IntroClip, on each read.
		/// </summary>
		public LateList<AudioClip> PreVictory{
			get {
				return new LateList<AudioClip>(_preVictory, _preVictoryIds);
			}
		}
	}

	public SoundFxBank SoundBank
	{
		get
		{
			return _soundBank;
		}
	}
}
