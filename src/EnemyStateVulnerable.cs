/*
 * Runs the enemy's vulnerable window. A caller first picks the cause with one of the
 * SetVulnerableCause overloads, and OnEnterState reads it to choose the window length, the time
 * each damaging blow removes and the idle clip. Update restarts the idle loop whenever the current
 * clip ends and reports progress for block and parry. It counts the window down in combat real
 * time and then turns the enemy or hands it to StateIdle. Attacked applies damage, plays a
 * directional reaction and shortens the window. The blood methods swap the model's decal texture
 * as hit points fall past fixed fractions of the starting hit points.
 */
using UnityEngine;

/// <summary>
/// The enemy is open to the player's blows after its attack was blocked, dodged or parried,
/// after a perfect break or while the player's special attack stuns it. Every blow hurts
/// (Damage) and shortens the time left; when the time is over the enemy turns (after a
/// perfect break) or goes back to Idle.
/// </summary>
public class EnemyStateVulnerable : EnemyController.EnemyState
{
	/// <summary>
	/// Chooses the looping clip between blows: SetIdleAnim maps StunIdle to the parry idle clip and
	/// DamageIdle to the damage idle clip, each with its own play time.
	/// </summary>
	public enum VulnerableIdleAnimType
	{
		DamageIdle,
		StunIdle
	}

	EnemyFightStyleData.EnemyStateVulnerableData _vulnerableStateData;
	EnemyFightStyleData.EnemyStateCrossFadeData _crossFadeData;
	EnemyFightStyleData.EnemyStateTurnData _turnData;

	/// <summary>
	/// These cause fields are kept until the next SetVulnerableCause call; exiting the state does
	/// not reset them.
	/// </summary>
	CombatEnums.VulnerableCause _vulnerableCause;
	float _playerAvoidancePercentage;
	CombatEnums.SpecialAttackType _specialAttackType = CombatEnums.SpecialAttackType.None;
	int _specialAttackLevel;

	VulnerableIdleAnimType _vulnerableIdleAnim = VulnerableIdleAnimType.DamageIdle;
	AnimationClip _idleAnim;
	float _idleAnimTime;
	bool _damagePlaying;

	/// <summary>
	/// _vulnerableTime is the full window and _vulnerableTimer what is left of it. _subTime is
	/// removed per damaging blow. While _waitSpecialAttackEnd is set, the countdown is frozen until
	/// PlayerFinishedSpecialAttack.
	/// </summary>
	float _vulnerableTime;
	float _vulnerableTimer;
	float _subTime;
	bool _waitSpecialAttackEnd;

	bool[] _damageLevel;

	//
	// CONSTRUCTOR
	//
	public EnemyStateVulnerable()
	{
		// One flag per blood level. SetDamageTexture uses indices 1 to 14, so 15 entries cover the
		// highest. A set flag stops that level being applied again until the flags are cleared.
		_damageLevel = new bool[15];
	}

	public VulnerableIdleAnimType VulnerableIdleAnim { get { return _vulnerableIdleAnim; } }


	//
	// METHODS
	//
	public override void Init(EnemyController owner, Fsm<EnemyController> fsm)
	{
		base.Init(owner, fsm);

		// ClearDamageTexture may read fight-style data through GetData's fallback, which needs the
		// data wrapper.
		if (_owner.EnemyDataWrapper != null)
		{
			ClearDamageTexture();
		}
	}

	/// <summary>
	/// For avoidance causes, a percentage of 1 or more selects VulnerablePerfectTime for Block and
	/// Dodge. The special-attack fields are cleared so an earlier special attack's level does not
	/// carry over.
	/// </summary>
	public void SetVulnerableCause(CombatEnums.VulnerableCause cause, float playerAvoidancePercentage)
	{
		_vulnerableCause = cause;
		_playerAvoidancePercentage = playerAvoidancePercentage;
		_specialAttackType = CombatEnums.SpecialAttackType.None;
		_specialAttackLevel = 0;
	}

	public void SetVulnerableCause(CombatEnums.VulnerableCause cause, CombatEnums.SpecialAttackType specialAttackType, int specialAttackLevel)
	{
		_vulnerableCause = cause;
		_playerAvoidancePercentage = 0f;
		_specialAttackType = specialAttackType;
		_specialAttackLevel = specialAttackLevel;
	}

	public override void OnEnterState()
	{
		_vulnerableStateData = _owner.EnemyDataWrapper.EnemyFightStyle.EnemyStateVulnerable;
		_crossFadeData = _owner.EnemyDataWrapper.EnemyFightStyle.EnemyStateCrossFade;
		_turnData = _owner.EnemyDataWrapper.EnemyFightStyle.EnemyStateTurn;
		EnemyData.EnemyStageVariationData stageVariationData = _owner.EnemyDataWrapper.EnemyStageVariation[_owner.CurrentStage];

		_damagePlaying = false;
		_waitSpecialAttackEnd = false;

		// For example, Block with a percentage of 0.5 gives VulnerableNotPerfectTime,
		// VulnerableBlockSubTime and StunIdle. SpecialAttack sets _subTime to 0, so blows do not
		// shorten its window.
		switch (_vulnerableCause)
		{
			case CombatEnums.VulnerableCause.Block:
				_vulnerableTime = GetAvoidanceTime(stageVariationData);
				_subTime = _vulnerableStateData.VulnerableBlockSubTime;
				SetIdleAnim(VulnerableIdleAnimType.StunIdle);
				break;

			case CombatEnums.VulnerableCause.Parry:
				_vulnerableTime = stageVariationData.VulnerableParryTime;
				_subTime = _vulnerableStateData.VulnerableParrySubTime;
				SetIdleAnim(VulnerableIdleAnimType.StunIdle);
				break;

			case CombatEnums.VulnerableCause.Dodge:
				_vulnerableTime = GetAvoidanceTime(stageVariationData);
				_subTime = _vulnerableStateData.VulnerableSubTime;
				SetIdleAnim(VulnerableIdleAnimType.DamageIdle);
				break;

			case CombatEnums.VulnerableCause.PerfectBreak:
				_vulnerableTime = stageVariationData.VulnerablePerfectTime + _owner.PerkPerfectBreakAddidionalTime;
				_subTime = _vulnerableStateData.VulnerableSubTime;
				SetIdleAnim(VulnerableIdleAnimType.DamageIdle);
				break;

			case CombatEnums.VulnerableCause.SpecialAttack:
				_vulnerableTime = GetSpecialAttackTime(stageVariationData);
				_subTime = 0f;
				_waitSpecialAttackEnd = true;
				if (_specialAttackType == CombatEnums.SpecialAttackType.Damage)
				{
					SetIdleAnim(VulnerableIdleAnimType.DamageIdle);
				}
				else
				{
					SetIdleAnim(VulnerableIdleAnimType.StunIdle);
				}
				break;
		}

		_vulnerableTimer = _vulnerableTime;

		// The blocked-blow reaction plays first. _damagePlaying keeps the state from ending until
		// Update sees the clip stop and starts the idle loop.
		if (_vulnerableCause == CombatEnums.VulnerableCause.Block && _vulnerableStateData.AnimDamageBlock != null)
		{
			_owner.AnimationUtil.CrossFade(_vulnerableStateData.AnimDamageBlock, _vulnerableStateData.DamageBlockAnimTime, _crossFadeData.AttackToVulnerableBlock);
			_damagePlaying = true;
		}
		else if (_vulnerableIdleAnim == VulnerableIdleAnimType.StunIdle)
		{
			_owner.AnimationUtil.CrossFade(_idleAnim, _idleAnimTime, _crossFadeData.VulnerableDamageToStun);
			// When entering for a special attack, _waitSpecialAttackEnd is still true, so no
			// stun-loop event is raised here.
			RaiseStunLoop();
		}
		else
		{
			_owner.AnimationUtil.CrossFade(_idleAnim, _idleAnimTime, _crossFadeData.VulnerableDamageTime);
		}
	}

	/// <summary>
	/// Clearing the data references makes GetData fall back to the owner's fight-style data while
	/// the state is inactive.
	/// </summary>
	public override void OnExitState()
	{
		_vulnerableStateData = null;
		_crossFadeData = null;
		_turnData = null;

		_damagePlaying = false;
		_waitSpecialAttackEnd = false;
		_vulnerableTimer = 0f;
		_vulnerableTime = 0f;
		_subTime = 0f;
	}

	public override void Update()
	{
		// AnimationUtil reports a non-looping clip as stopped once it reaches its end, so this
		// restarts the idle from its start.
		if (!_owner.AnimationUtil.IsPlaying())
		{
			// the damage (or blocked blow) reaction is over, or the idle loop ended: (re)start the idle loop
			_damagePlaying = false;
			_owner.AnimationUtil.Play(_idleAnim, _idleAnimTime);
			RaiseStunLoop();
		}

		if (_vulnerableCause == CombatEnums.VulnerableCause.Block)
		{
			// GetNormalizedTime gives the window's progress from 0 to 1. For example, a 2 second
			// window with 0.5 left reports 0.75.
			_owner.RaiseEventVulnerableBlock(GetNormalizedTime());
		}
		else if (_vulnerableCause == CombatEnums.VulnerableCause.Parry)
		{
			_owner.RaiseEventVulnerableParry(GetNormalizedTime());
		}

		// after a perfect break the enemy turns to face the player again
		if (_owner.QueueTurn)
		{
			// The elapsed time is kept on the owner, not in this state. Once it reaches the wait
			// time plus the perk bonus, the enemy turns and this frame's countdown is skipped.
			_owner.ElapsedPerfectBreakTime += _owner.CombatTimeWrapper.RealDeltaTime;
			if (_owner.ElapsedPerfectBreakTime >= _turnData.EnemyWaitForTurnTime + _owner.PerkPerfectBreakAddidionalTime)
			{
				TurnToPlayer();
				return;
			}
		}

		if (!_waitSpecialAttackEnd)
		{
			_vulnerableTimer -= _owner.CombatTimeWrapper.RealDeltaTime;
		}

		// The state ends only when the window is over and no reaction is playing, so a late blow
		// keeps the enemy here until its reaction finishes. A special-attack stun also waits for
		// the owner's CanExitSpecialAttackStunIdle and is checked again each frame.
		if (_vulnerableTimer <= 0f && !_damagePlaying && !_waitSpecialAttackEnd)
		{
			if (_vulnerableCause == CombatEnums.VulnerableCause.SpecialAttack && !_owner.CanExitSpecialAttackStunIdle)
			{
				return;
			}

			if (_owner.QueueTurn)
			{
				TurnToPlayer();
			}
			else
			{
				_fsm.SetNextState(_owner.StateIdle);
			}
		}
	}

	public override CombatEnums.AttackedResult Attacked(PlayerAttack playerAttack)
	{
		// A zero-power hit leaves hit points, sound and the timer untouched.
		if (playerAttack.AttackPower <= 0f)
		{
			// a stun without damage
			return CombatEnums.AttackedResult.None;
		}

		_owner.ReduceHitPoints(playerAttack.AttackPower, playerAttack.Type);

		if (playerAttack.Type == CombatEnums.AttackType.Strong)
		{
			_owner.SoundController.OnDamageStrong();
		}
		else
		{
			_owner.SoundController.OnDamageWeak();
		}

		// A blow that kills plays no reaction and does not change the timer, yet still reports
		// Damage.
		if (_owner.IsEnemyAlive())
		{
			PlayDamageAnim(playerAttack);

			// For example, a timer of 1.2 with a sub time of 0.5 leaves 0.7; a timer of 0.3 is
			// clamped to 0.
			_vulnerableTimer -= _subTime;
			if (_vulnerableTimer < 0f)
			{
				_vulnerableTimer = 0f;
			}
		}

		return CombatEnums.AttackedResult.Damage;
	}

	public override void PlayerFinishedSpecialAttack()
	{
		// The countdown resumes on the next Update. If a reaction is still playing, the stun-loop
		// event waits for Update to restart the idle.
		_waitSpecialAttackEnd = false;
		RaiseStunLoop();
	}

	public override bool IsDamageAnimPlaying()
	{
		return _damagePlaying;
	}

	private void TurnToPlayer()
	{
		// The owner's flag is cleared before turning toward CurrentPerfectBreakDirection.
		_owner.StartedPerfectBreakLogic = false;
		_owner.Turn(_owner.CurrentPerfectBreakDirection);
	}

	// vulnerable time after a blocked or dodged combo: the longer one when the player avoided every blow
	private float GetAvoidanceTime(EnemyData.EnemyStageVariationData stageVariationData)
	{
		if (_playerAvoidancePercentage >= 1f)
		{
			return stageVariationData.VulnerablePerfectTime;
		}
		return stageVariationData.VulnerableNotPerfectTime;
	}

	// stun time of the special attack's level (levels start at 1)
	private float GetSpecialAttackTime(EnemyData.EnemyStageVariationData stageVariationData)
	{
		float[] times = _vulnerableStateData.VulnerableSpecialAttack;
		if (times == null || times.Length == 0)
		{
			return stageVariationData.VulnerablePerfectTime;
		}

		// Levels start at 1 and are clamped into the table. For example, level 0 reads index 0,
		// and level 5 with three entries reads index 2.
		int index = Mathf.Clamp(_specialAttackLevel - 1, 0, times.Length - 1);
		return times[index];
	}

	private float GetNormalizedTime()
	{
		// This guard avoids a division by zero when the window has no length.
		if (_vulnerableTime <= 0f)
		{
			return 1f;
		}
		return Mathf.Clamp01(1f - _vulnerableTimer / _vulnerableTime);
	}

	private void SetIdleAnim(VulnerableIdleAnimType type)
	{
		_vulnerableIdleAnim = type;
		if (type == VulnerableIdleAnimType.StunIdle)
		{
			_idleAnim = _vulnerableStateData.AnimDamageParryIdle;
			_idleAnimTime = _vulnerableStateData.DamageParryIdleAnimTime;
		}
		else
		{
			_idleAnim = _vulnerableStateData.AnimDamageIdle;
			_idleAnimTime = _vulnerableStateData.DamageIdleAnimTime;
		}
	}

	private void RaiseStunLoop()
	{
		// Update calls this on every idle restart, so the event fires at each start of the stun
		// loop.
		if (_vulnerableCause == CombatEnums.VulnerableCause.SpecialAttack && _vulnerableIdleAnim == VulnerableIdleAnimType.StunIdle && !_damagePlaying && !_waitSpecialAttackEnd)
		{
			_owner.RaiseEventVulnerableSpecialStunLoop();
		}
	}

	// the reaction to the blow: up and down blows bend the enemy back or forward, side blows push it the other way
	private void PlayDamageAnim(PlayerAttack playerAttack)
	{
		bool strong = playerAttack.Type == CombatEnums.AttackType.Strong;
		AnimationClip anim = null;
		float animTime = strong ? _vulnerableStateData.DamageStrongAnimTime : _vulnerableStateData.DamageWeakAnimTime;

		// Right and Left use the side clips and DamageSideAnimTime whatever the strength. Any
		// other direction finds no clip, plays nothing and leaves _damagePlaying as it was.
		switch (playerAttack.Direction)
		{
			case CombatEnums.Direction.Up:
				anim = strong ? _vulnerableStateData.AnimDamageStrongUp : _vulnerableStateData.AnimDamageWeakUp;
				break;
			case CombatEnums.Direction.Down:
				anim = strong ? _vulnerableStateData.AnimDamageStrongDown : _vulnerableStateData.AnimDamageWeakDown;
				break;
			case CombatEnums.Direction.UpRight:
			case CombatEnums.Direction.DownRight:
				anim = strong ? _vulnerableStateData.AnimDamageStrongLeft : _vulnerableStateData.AnimDamageWeakLeft;
				break;
			case CombatEnums.Direction.UpLeft:
			case CombatEnums.Direction.DownLeft:
				anim = strong ? _vulnerableStateData.AnimDamageStrongRight : _vulnerableStateData.AnimDamageWeakRight;
				break;
			case CombatEnums.Direction.Right:
				anim = _vulnerableStateData.AnimDamageSideLeft;
				animTime = _vulnerableStateData.DamageSideAnimTime;
				break;
			case CombatEnums.Direction.Left:
				anim = _vulnerableStateData.AnimDamageSideRight;
				animTime = _vulnerableStateData.DamageSideAnimTime;
				break;
		}

		if (anim == null)
		{
			return;
		}

		// A blow during a reaction fades in over the shorter cancel time. Stopping the clip first
		// makes a repeated blow from the same direction start the clip anew.
		float fadeTime = _damagePlaying ? _crossFadeData.VulnerableDamageCancelTime : _crossFadeData.VulnerableDamageTime;
		_owner.AnimationUtil.Stop(anim);
		_owner.AnimationUtil.CrossFade(anim, animTime, fadeTime);
		_damagePlaying = true;
	}

	//====================================== Blood ======================================
	public void ClearDamageTexture()
	{
		// Clearing the flags and resetting both models to BloodTexture0 lets every level apply
		// again.
		for (int counter = 0; counter < _damageLevel.Length; counter++)
		{
			_damageLevel[counter] = false;
		}

		if (_owner.EnemyModelSpawner == null)
		{
			return;
		}

		EnemyFightStyleData.EnemyStateVulnerableData data = GetData();
		SetTexture(_owner.EnemyModelSpawner.ModelBodyInstance, data.BloodTexture0);
		SetTexture(_owner.EnemyModelSpawner.ModelHeadInstance, data.BloodTexture0);
	}

	public void ReEvalDamageTexture()
	{
		for (int counter = 0; counter < _damageLevel.Length; counter++)
		{
			_damageLevel[counter] = false;
		}

		// Within SetDamageTexture, later calls have lower thresholds, so each model ends on the
		// texture of the lowest level reached.
		SetDamageTexture();
	}

	public void SetDamageTexture()
	{
		if (_owner.EnemyModelSpawner == null)
		{
			return;
		}

		EnemyFightStyleData.EnemyStateVulnerableData data = GetData();

		// Thresholds are fractions of InitialHitPoints. For example, with 200 initial and 130
		// current, body levels 1, 4 and 7 apply, the last one to set it being BloodTexture2. Head
		// levels 2 and 5 apply but 8 (120) does not, so the head ends on BloodTexture2.
		DamageLevel(1, 1.00f, _owner.EnemyModelSpawner.ModelBodyInstance, data.BloodTexture0);
		DamageLevel(2, 1.00f, _owner.EnemyModelSpawner.ModelHeadInstance, data.BloodTexture0);

		DamageLevel(4, 0.85f, _owner.EnemyModelSpawner.ModelBodyInstance, data.BloodTexture1);
		DamageLevel(5, 0.80f, _owner.EnemyModelSpawner.ModelHeadInstance, data.BloodTexture2);

		DamageLevel(7, 0.65f, _owner.EnemyModelSpawner.ModelBodyInstance, data.BloodTexture2);
		DamageLevel(8, 0.60f, _owner.EnemyModelSpawner.ModelHeadInstance, data.BloodTexture3);

		DamageLevel(10, 0.45f, _owner.EnemyModelSpawner.ModelBodyInstance, data.BloodTexture2);
		DamageLevel(11, 0.40f, _owner.EnemyModelSpawner.ModelHeadInstance, data.BloodTexture3);

		DamageLevel(13, 0.25f, _owner.EnemyModelSpawner.ModelBodyInstance, data.BloodTexture3);
		DamageLevel(14, 0.20f, _owner.EnemyModelSpawner.ModelHeadInstance, data.BloodTexture3);
	}

	private EnemyFightStyleData.EnemyStateVulnerableData GetData()
	{
		if (_vulnerableStateData != null)
		{
			return _vulnerableStateData;
		}
		return _owner.EnemyDataWrapper.EnemyFightStyle.EnemyStateVulnerable;
	}

	private void DamageLevel(int levelIndex, float dmgHp, GameObject model, Texture2D tex)
	{
		// With violence off, no flag is set, so a later ReEvalDamageTexture applies every level
		// already crossed.
		if (SettingsManager.Instance.ViolenceEnabled)
		{
			if (model != null)
			{
				//compute hit point based on the hp percentage
				dmgHp = dmgHp * _owner.InitialHitPoints;
				if (_owner.CurrentHitPoints <= dmgHp && _damageLevel[levelIndex] == false)
				{
					_damageLevel[levelIndex] = true;
					SetTexture(model, tex);
				}
			}
		}
	}

	private void SetTexture(GameObject model, Texture2D tex)
	{
		if (model != null && model.renderer != null)
		{
			// Only materials that have a _DecalMap property are changed. Renderer.material gives
			// this renderer its own material instance.
			model.renderer.material.TrySetTexture("_DecalMap", tex);
		}
	}
	//=========================================================================
}
