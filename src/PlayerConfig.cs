/*
 * Holds a player's serializable configuration in two nested parts: PlayerStats, with HP, attack,
 * stamina and the factors and buffs around them, and PlayerVisual, with model objects, color
 * animation clips and per-part scales. A new PlayerConfig builds a default instance of each part,
 * and the Stats and Visual properties hand out or replace those same instances by reference. Unity
 * serializes the public underscored fields, so those are the ones set in the inspector.
 */
using UnityEngine;
using System;

///<remarks>
/// this class is the PlayerConfig where attributes and behaviours of player entities are stored
///</remarks>

[System.Serializable]
public class PlayerConfig
{
	//player stats
	public PlayerStats _stats;

	//player visual
	public PlayerVisual _visual;

	/// <summary>
	/// Creating both parts here means Stats and Visual are never null on a freshly built config,
	/// though a later setter may still assign null.
	/// </summary>
	public PlayerConfig ()
	{
		_stats = new PlayerStats ();
		_visual = new PlayerVisual ();
	}

	#region
	public PlayerStats Stats{
		get{return _stats; }
		// Stores the given object itself, so later edits through either reference affect both;
		// pass new PlayerStats(source) to get an independent copy.
		set{_stats = value; }
	}
	public PlayerVisual Visual{
		get{return _visual; }
		set{_visual = value; }
	}
	#endregion


	[System.Serializable]
	public class PlayerStats
	{
		//HP
		private float _currentHp;
		/// <summary>
		/// Only the public fields, such as this total, are kept by Unity's serializer; the private
		/// current and starting HP around it are not saved with the configuration.
		/// </summary>
		public float _totalHp;
		private float _startingHp;

		//Attack
		private float _currentAttackPower;
		public float _totalAttackPower;

		//Stamina
		private float _currentStamina;
		public float _totalStamina;

		//Damage Factors
		public float _scratchAttackPowerFactor = 0.2f;
		/// <summary>
		/// These two keep their initializer values, 0.2 and 1.2, on a new PlayerStats because the
		/// default constructor does not assign them.
		/// </summary>
		public float _criticalAttackPowerFactor =  1.2f;
		public float _criticalAttackChanceFactor;

		//Bonus factors
		public float _xpBonusFactor;
		public float _softCurrencyBonusFactor;

		//Stamina Drain buff
		public float _staminaDrainBuff;
		public float _baseStaminaDrainBuff;

		//Stamina Regeneration buff
		public float _staminaRegenerationBuff;
		public float _baseStaminaRegenerationBuff;


		/// <summary>
		/// Sets every HP, attack, stamina, chance and bonus value to 0 and the four stamina buff
		/// fields to 1; a new field needs a decision here and in the copy constructor.
		/// </summary>
		public PlayerStats ()
		{
			_currentHp = 0; 
			_totalHp = 0;
			_startingHp = 0;
			_currentAttackPower = 0;
			_totalAttackPower = 0;
			_currentStamina = 0;
			_totalStamina = 0;
			_criticalAttackChanceFactor = 0.0f;
			_xpBonusFactor = 0.0f;
			_softCurrencyBonusFactor = 0.0f;
			_staminaDrainBuff = 1;
			_baseStaminaDrainBuff = 1;
			_staminaRegenerationBuff = 1;
			_baseStaminaRegenerationBuff = 1;
		}

		/// <summary>
		/// Copies each of the sixteen float fields through the public properties, so the result
		/// shares no state with the source; a null argument throws NullReferenceException.
		/// </summary>
		public PlayerStats(PlayerStats stats)
		{
			_currentHp = stats.CurrentHp; 
			_totalHp = stats.TotalHp;
			_startingHp = stats.StartingHp;
			_currentAttackPower = stats.CurrentAttackPower;
			_totalAttackPower = stats.TotalAttackPower;
			_currentStamina = stats.CurrentStamina;
			_totalStamina = stats.TotalStamina;
			_scratchAttackPowerFactor = stats.ScratchAttackPowerFactor;
			_criticalAttackPowerFactor = stats.CriticalAttackPowerFactor;
			_criticalAttackChanceFactor = stats.CriticalAttackChanceFactor;
			_xpBonusFactor = stats.XpBonusFactor;
			_softCurrencyBonusFactor = stats.SoftCurrencyBonusFactor;
			_staminaDrainBuff = stats.StaminaDrainBuff;
			_baseStaminaDrainBuff = stats.BaseStaminaDrainBuff;
			_staminaRegenerationBuff = stats.StaminaRegenerationBuff;
			_baseStaminaRegenerationBuff = stats.BaseStaminaRegenerationBuff;
		}

		#region

		public float CurrentHp{
			get{ return _currentHp; }
			set{ _currentHp = value; }
		}
		public float TotalHp{
			get{ return _totalHp; }
			set{ _totalHp = value; }
		}
		public float StartingHp{
			get{ return _startingHp; }
			set{ _startingHp = value; }
		}

		public float CurrentAttackPower{
			get{ return _currentAttackPower; }
			set{ _currentAttackPower = value; }
		}
		public float TotalAttackPower{
			get{ return _totalAttackPower; }
			set{ _totalAttackPower = value; }
		}
		public float CurrentStamina{
			get{ return _currentStamina; }
			set{ _currentStamina = value; }
		}
		public float TotalStamina{
			get{ return _totalStamina; }
			set{ _totalStamina = value; }
		}
		/// <summary>
		/// Read-only as a property, but the public field behind it can still be set directly or
		/// through the inspector.
		/// </summary>
		public float ScratchAttackPowerFactor{
			get{ return _scratchAttackPowerFactor; }
		}
		public float CriticalAttackPowerFactor{
			get{ return _criticalAttackPowerFactor; }
		}
		public float CriticalAttackChanceFactor{
			get{ return _criticalAttackChanceFactor; }
			set{ _criticalAttackChanceFactor = value; }
		}
		public float XpBonusFactor{
			get{ return _xpBonusFactor; }
			set{ _xpBonusFactor = value; }
		}
		public float SoftCurrencyBonusFactor{
			get{ return _softCurrencyBonusFactor; }
			set{ _softCurrencyBonusFactor = value; }
		}
		public float BaseStaminaDrainBuff{
			get{ return _baseStaminaDrainBuff; }
			set{ _baseStaminaDrainBuff = value; }
		}
		public float StaminaDrainBuff{
			get{ return _staminaDrainBuff; }
			set{ _staminaDrainBuff = value; }
		}
		public float BaseStaminaRegenerationBuff{
			get{ return _baseStaminaRegenerationBuff; }
			set{ _baseStaminaRegenerationBuff = value; }
		}
		public float StaminaRegenerationBuff{
			get{ return _staminaRegenerationBuff; }
			set{ _staminaRegenerationBuff = value; }
		}
		#endregion
	}

	/// <summary>
	/// Model objects default to null and every scale defaults to Vector3.one, so an unset part has
	/// no object and a scale of one on each axis.
	/// </summary>
	[System.Serializable]
	public class PlayerVisual
	{
		public GameObject _modelBody;
		public GameObject _modelHead;
		public GameObject _modelLeftHand;
		public GameObject _modelRightHand;
		public GameObject _modelLeftBlobShadow;
		public GameObject _modelRightBlobShadow;

		/// <summary>
		/// Unity matches saved data by field name, so renaming these two fields, for instance to
		/// match the EquipmentColorAnim property names, would drop their assigned clips.
		/// </summary>
		public AnimationClip _equipamentColorAnimation;
		public AnimationClip _equipamentDefaultColorAnimation;

		public Vector3 _bodyScale = Vector3.one;
		public Vector3 _headScale = Vector3.one;
		public Vector3 _leftHandScale = Vector3.one;
		public Vector3 _rightHandScale = Vector3.one;
		public Vector3 _leftBlobShadowScale = Vector3.one;
		public Vector3 _rightBlobShadowScale = Vector3.one;

		public PlayerVisual (){}

		#region
		public GameObject ModelBody{
			get{return _modelBody; }
			set{_modelBody = value; }
		}
		public GameObject ModelHead{
			get{return _modelHead; }
			set{_modelHead = value; }
		}
		public GameObject ModelLeftHand{
			get{return _modelLeftHand; }
			set{_modelLeftHand = value; }
		}
		public GameObject ModelRightHand{
			get{return _modelRightHand; }
			set{_modelRightHand = value; }
		}
		public GameObject ModelLeftBlobShadow{
			get{return _modelLeftBlobShadow; }
			set{_modelLeftBlobShadow = value; }
		}
		public GameObject ModelRightBlobShadow{
			get{return _modelRightBlobShadow; }
			set{_modelRightBlobShadow = value; }
		}
		public AnimationClip EquipmentColorAnim{
			get{return _equipamentColorAnimation; }
			set{_equipamentColorAnimation = value; }
		}
		public AnimationClip EquipmentDefaultColorAnim{
			get{return _equipamentDefaultColorAnimation; }
			set{_equipamentDefaultColorAnimation = value; }
		}
		/// <summary>
		/// Vector3 is a struct, so each scale getter returns a copy; change a scale by assigning a
		/// whole new vector through the setter.
		/// </summary>
		public Vector3 BodyScale{
			get{return _bodyScale; }
			set{_bodyScale = value; }
		}
		public Vector3 HeadScale{
			get{return _headScale; }
			set{_headScale = value; }
		}
		public Vector3 LeftHandScale{
			get{return _leftHandScale; }
			set{_leftHandScale = value; }
		}
		public Vector3 RightHandScale{
			get{return _rightHandScale; }
			set{_rightHandScale = value; }
		}
		public Vector3 LeftBlobShadowScale{
			get{return _leftBlobShadowScale; }
			set{_leftBlobShadowScale = value; }
		}
		public Vector3 RightBlobShadowScale{
			get{return _rightBlobShadowScale; }
			set{_rightBlobShadowScale = value; }
		}
		#endregion
	}

}
