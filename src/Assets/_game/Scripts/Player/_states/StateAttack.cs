/*
 * Drives the player's swings: Attack records each gesture direction, matches the direction history
 * against configured sequences to spot a finishing combo, asks the enemy for an early parry
 * answer, and picks clips and timings. Update steps the swing through preparation, execution,
 * overshoot and blend, deals damage once during execution after a real-time delay, and turns the
 * enemy's result into events, effects, sound, camera moves and special points. A finisher slows
 * Time.timeScale for a set real time and then resets the combo. Idle time between swings plays a
 * stance-out clip and later returns to idle.
 */
using UnityEngine;

/// <summary>
/// This state manages the player attacking
/// </summary>
public class PlayerStateAttack : PlayerController.State
{
	/// <summary>
	/// Attack data for the whole state. It is fetched on entry, and the texture methods fetch it
	/// themselves if they run before the first entry.
	/// </summary>
	private PlayerCombatData.AttackData _attackData;
	/// <summary>
	/// Current animation stage. Preparation through Blend count as running, while None, Start and
	/// Finished do not (see IsAttackAnimRunning).
	/// </summary>
	private CombatEnums.AnimStages _attackState;
	/// <summary>
	/// Clip and length for each stage. UpdateAttackAnim indexes these by the integer value of the
	/// stage, so the slots that SetAttackAnim and CopyAttackData fill (0 to 3) must line up with
	/// the stage values Preparation through Blend.
	/// </summary>
	private AnimationClip[] _attackAnimNames;
	private float[] _attackAnimLenghts;

	/// <summary>
	/// Scaled time spent in Execution while damage was still pending. Only OnEnterState clears it,
	/// so it keeps adding up over the swings of one visit. IsBlockable reads it.
	/// </summary>
	private float _executionElapsedTime;
	private float _timeToBlock;
	/// <summary>
	/// The blocked and parried clips and lengths are refreshed only by first and regular swings, so
	/// a finishing swing reuses those of the swing before it.
	/// </summary>
	private AnimationClip _attackBlockedAnimName;
	private float _attackBlockedAnimLenght;
	/// <summary>
	/// Set when the enemy blocked the hit. It stops the link timeout and makes Update wait for the
	/// blocked clip to end before returning to idle.
	/// </summary>
	private bool _attackBlocked;

	private AnimationClip _attackParriedAnimName;
	private float _attackParriedAnimLenght;

	/// <summary>
	/// Swings made since entry or since the last combo reset. A value of 1 selects the first-attack
	/// data and the first-attack camera config.
	/// </summary>
	private int _attackCounter;
	private float _attackLinkCurTime;
	/// <summary>
	/// Directions of the swings in the current chain, matched against the configured sequences. It
	/// is cleared on scratch, block, miss, parry, link timeout and at the end of a finisher's
	/// slowdown.
	/// </summary>
	private Gesture.GestureData _gestureData;
	private System.Collections.Generic.List<CombatEnums.Direction> _gestureHistory;
	/// <summary>
	/// Length of the configured sequence that the history completed, or 0 for an ordinary swing.
	/// Any nonzero value marks the hit as a finisher.
	/// </summary>
	private int _lastAttackSize;

	/// <summary>
	/// Real time after which CanOverride lets another action cut in. It is counted only in
	/// Overshoot and Blend, and is disabled for finishers and after a parry.
	/// </summary>
	private float _overrideTime;
	private float _overrideCurTime;
	private bool _isOverrideTimeEnabled;
	/// <summary>
	/// Set by the first link timeout. It also makes CanOverride return true while override is
	/// enabled.
	/// </summary>
	private bool _timeOut;

	/// <summary>
	/// Real-time delay into Execution before damage is dealt. The _applydamage flag keeps each
	/// swing to a single hit.
	/// </summary>
	private float _applyDamageTime;
	private float _applyDamageCurTime;
	private bool _applydamage;

	/// <summary>
	/// Real seconds that a finisher's reduced timeScale lasts before the combo resets.
	/// </summary>
	private float _slowDownCurtime;
	private float _slowDownTime;
	private bool _slowDownLastAttack;

	private bool _scratch;
	private bool _critical;


	private bool _weaponBlood;

	/// <summary>
	/// The history list is created once here and never recreated. It survives across visits to the
	/// state until one of the outcomes clears it.
	/// </summary>
	public PlayerStateAttack()
	{
		_gestureHistory = new System.Collections.Generic.List<CombatEnums.Direction>();
		
		_weaponBlood = false;
	}


	/// <summary>
	/// Resets the combo counters, timers and stage. The gesture history and the blood flag are left
	/// as they are.
	/// </summary>
	public override void OnEnterState()
	{
		_attackData = _owner.PlayerCombatData.Attack;
		_lastAttackSize = 0;
		_attackCounter = 0;
		_attackLinkCurTime = 0.0f;
		_overrideCurTime = 0.0f;
		_overrideTime = 0.0f;
		_overrideCurTime = 0.0f;
		_applyDamageTime = 0.0f;
		_applyDamageCurTime = 0.0f;

		_slowDownCurtime = 0.0f;
		_slowDownTime = 0.0f;
		_slowDownLastAttack = false;

		_applydamage = false;
		_timeOut = false;
		_attackBlocked = false;
		
		_executionElapsedTime = 0.0f;
		_timeToBlock = 0.0f;
		// Fresh arrays on each entry. Slots 0 to 3 are written by SetAttackAnim and CopyAttackData
		// before any stage plays.
		_attackAnimNames = new AnimationClip[5];
		_attackAnimLenghts = new float[5];
		_attackState = CombatEnums.AnimStages.None;
	}

	public override void OnExitState()
	{
		// Restores normal game speed in case the state is left while a finisher's slowdown is
		// still running.
		Time.timeScale = 1.0f;
		_attackState = CombatEnums.AnimStages.None;

	}

	public override void Update()
	{
		// The stage advances first, so a swing left in Start by Attack moves into Preparation
		// before the running check below and is never treated as idle.
		UpdateAttackAnim();

		if(IsAttackAnimRunning())
		{
			// Damage waits for the Execution stage and then for _applyDamageTime of unscaled time.
			// For example, with 0.1 s the hit lands on the first Execution frame after the counter
			// has reached 0.1 s.
			if(_applydamage && _attackState == CombatEnums.AnimStages.Execution)
			{
				_executionElapsedTime += _owner.CombatTimeWrapper.DeltaTime;
				if(_applyDamageCurTime < _applyDamageTime)
				{
					_applyDamageCurTime += _owner.CombatTimeWrapper.RealDeltaTime;
				}
				else
				{
					_applydamage = false;
					float attackPower = _owner.PlayerConfig.Stats.CurrentAttackPower;
					// Scratch damage is a fraction of attack power but never less than 1. For
					// example, power 10 and factor 0.05 give 0.5, which is raised to 1 before
					// additional damage is added.
					float attackPowerScratch = Mathf.Max(_owner.PlayerConfig.Stats.CurrentAttackPower * _owner.PlayerConfig.Stats.ScratchAttackPowerFactor, 1.0f);
					_critical = false;
					float attackSlowDown = 1.0f;
					CombatEnums.AttackType type = CombatEnums.AttackType.Weak;

					bool lastAttack = false;
					// A finisher multiplies power by the bonus of its 3, 4 or 5-hit data and then
					// by the combo perk factor. It is critical only while the enemy runs its
					// perfect-break logic. For example, power 10, bonus 2, perk 1.5 and critical
					// factor 2 give 60.
					if(_lastAttackSize > 0)
					{
						lastAttack = true;
						switch(_lastAttackSize)
						{
							case 3:
							{
								attackPower *= _attackData.LastAttack3Hits.BonusDamageFactor;
								attackSlowDown = _attackData.LastAttack3Hits.SlowDownFactor;
								break;
							}
							case 4:
							{
								attackPower *= _attackData.LastAttack4Hits.BonusDamageFactor;
								attackSlowDown = _attackData.LastAttack4Hits.SlowDownFactor;
								break;
							}
							case 5:
							{
								attackPower *= _attackData.LastAttack5Hits.BonusDamageFactor;
								attackSlowDown = _attackData.LastAttack5Hits.SlowDownFactor;
								break;
							}
						}

						attackPower *= _owner.PerkComboDamageFactor;
						if(_owner.EnemyController.StartedPerfectBreakLogic)
						{
							_critical = true;
							attackPower *= _owner.PlayerConfig.Stats.CriticalAttackPowerFactor;
						}
						
						// The slowdown starts here. It is undone by the timer below, by a block
						// result or by leaving the state.
						Time.timeScale = attackSlowDown;
						_slowDownLastAttack = true;
						type = CombatEnums.AttackType.Strong;
						_owner.SoundController.OnSlowDown();
					}
					else
					{
						// A roll at or below CriticalAttackChanceFactor makes the hit critical, so
						// a factor of 0.2 gives about a one-in-five chance. Perfect-break logic
						// forces a critical hit regardless of the roll.
						float rand = Random.Range(0.0f, 1.0f);
						if(_owner.EnemyController.StartedPerfectBreakLogic || rand <= _owner.PlayerConfig.Stats.CriticalAttackChanceFactor)
						{					
							attackPower *= _owner.PlayerConfig.Stats.CriticalAttackPowerFactor;
							_critical = true;
							type = CombatEnums.AttackType.Strong;
						}
					}


					attackPower += _owner.AdditionalDamage;
					attackPowerScratch += _owner.AdditionalDamage;

					PlayerAttack playerAttack = new PlayerAttack(	attackPower, attackPowerScratch,
																	type, _gestureData.direction,
																	_gestureData.angle,
																	_attackData.ParryAngleTolerance, lastAttack);
					// The enemy decides the outcome of the hit, and each case below handles one
					// result.
					CombatEnums.AttackedResult result = _owner.EnemyController.Attacked(playerAttack);

					_attackBlocked = false;
					switch(result)
					{
						case CombatEnums.AttackedResult.Damage:
						{
							if(lastAttack)
							{
								if(_owner.EventLastAttack != null)
									_owner.EventLastAttack(_lastAttackSize, _attackCounter, _owner.EnemyController.IsEnemyAlive(), _critical);
								
								_owner.EffectsController.LastAttack(_gestureData.angle, _gestureData.direction);
								_owner.SoundController.OnLastAttack();
								SetDamageTexture();
							}
							else
							{

								if(_owner.EventRegularAttack != null)
									_owner.EventRegularAttack(_attackCounter, _critical);
								
								if(_critical)
								{
									_owner.EffectsController.CriticalAttack(_gestureData.angle, _gestureData.direction);
									_owner.SoundController.OnCriticalAttack();
								}
								else
								{
									_owner.EffectsController.Attack(_gestureData.angle, _gestureData.direction);
									_owner.SoundController.OnAttack();
								}

							}

							// The camera uses the first-attack config only for the first swing of
							// a chain.
							if(_attackCounter == 1)
							{
								_owner.CombatCamera.ExecuteAttack(_gestureData.angle, _gestureData.direction, AttackCameraBehaviour.AttackConfig.FIRST_ATTACK);
							}
							else
							{
								_owner.CombatCamera.ExecuteAttack(_gestureData.angle, _gestureData.direction, AttackCameraBehaviour.AttackConfig.REGULAR_ATTACK);
							}

							// Special points come from the set for the current enemy fight style,
							// so that index must be valid for SpecialAttacks.
							_owner.SpecialAttackPoints += _owner.PlayerCombatData.SpecialAttacks[_owner.CurrentEnemyFightStyleIndex].Points.PlayerSuccessfulAttack;

							break;
						}
						case CombatEnums.AttackedResult.Scratch:
						{
							if(_owner.EventScratch != null)
							{
								_owner.EventScratch(_critical);
							}

							// With NoGrazeEnabled, a scratch looks and sounds like a normal hit.
							// The scratch event, points, history clear and queue reset still
							// apply.
							if(_owner.NoGrazeEnabled == true)
							{
								if(_critical)
								{
									_owner.EffectsController.CriticalAttack(_gestureData.angle, _gestureData.direction);
									_owner.SoundController.OnCriticalAttack();
								}
								else
								{
									_owner.EffectsController.Attack(_gestureData.angle, _gestureData.direction);
									_owner.SoundController.OnAttack();
								}

							}
							else
							{
								_owner.EffectsController.Scratch(_gestureData.angle, _gestureData.direction);
								_owner.SoundController.OnScratch();
							}

							_gestureHistory.Clear();
							_owner.SpecialAttackPoints += _owner.PlayerCombatData.SpecialAttacks[_owner.CurrentEnemyFightStyleIndex].Points.PlayerScratchAttack;
							_owner.ResetAttackQueue();
							break;
						}
						case CombatEnums.AttackedResult.Block:
						{
							if(_owner.EventAttackBlocked != null)
								_owner.EventAttackBlocked();
							
							Time.timeScale = 1.0f;
							_owner.EffectsController.SparkOnEnemy(_gestureData.angle, _gestureData.direction);
							_owner.SoundController.OnBlock();
							_attackBlocked = true;
							// The blocked clip crossfades over 1% of its length. Stage Finished
							// ends the running branch, and with _attackBlocked set, Update returns
							// to idle once this clip stops.
							_owner.AnimationUtil.CrossFade(_attackBlockedAnimName, _attackBlockedAnimLenght, _attackBlockedAnimLenght * 0.01f);
							_attackState = CombatEnums.AnimStages.Finished;
							_owner.ResetAttackQueue();

							_owner.CombatCamera.ExecuteDamage(DamageCameraBehaiour.DamageConfig.ENEMY_BLOCK);

							_gestureHistory.Clear();
							break;
						}
						case CombatEnums.AttackedResult.Miss:
						{
							if(_owner.EventAttackMissed != null)
								_owner.EventAttackMissed();

							_gestureHistory.Clear();
							_owner.SoundController.OnMiss();
							_owner.ResetAttackQueue();
							break;
						}
					}
				}
			}

			// Finisher slowdown timer. On its first frame it only moves off zero, so that frame's
			// delta is not counted. After that it adds unscaled time, so the slowdown lasts
			// _slowDownTime real seconds whatever timeScale is.
			if(_slowDownLastAttack == true)
			{
				if(_slowDownCurtime == 0.0f)
				{
					_slowDownCurtime += 0.0001f;
				}
				else
				if(_slowDownCurtime < _slowDownTime)
				{
					_slowDownCurtime += _owner.CombatTimeWrapper.RealDeltaTime;
				}
				else
				{
					// Ends the combo: normal speed, an empty history, and counters back to zero so
					// the next swing counts as the first.
					Time.timeScale = 1.0f;
					_slowDownLastAttack = false;
					_lastAttackSize = 0;
					_gestureHistory.Clear();
					_attackCounter = 0;
				}

  			}

			// The override timer runs only in Overshoot and Blend, and stops growing once it
			// passes _overrideTime.
			if(_isOverrideTimeEnabled && (_attackState == CombatEnums.AnimStages.Overshoot || _attackState == CombatEnums.AnimStages.Blend))
			{
				if(_overrideCurTime <= _overrideTime)
				{
					_overrideCurTime += _owner.CombatTimeWrapper.RealDeltaTime;
				}
			}
		}
		else
		if(_attackBlocked == false)
		{
			// Between swings the link timer counts real time. The first timeout plays the
			// stance-out clip, resets the combo and restarts the timer; a second full timeout goes
			// to idle. For example, with a 0.5 s timeout, stance-out plays after 0.5 s and the
			// state leaves after 1.0 s, unless Attack resets the timer first.
			_attackLinkCurTime += _owner.CombatTimeWrapper.RealDeltaTime;
			if(_attackLinkCurTime >= _attackData.AttackLinkTimeOut)
			{
				if(_timeOut == false)
				{
					_timeOut = true;
					_gestureHistory.Clear();
					_attackState = CombatEnums.AnimStages.None;
					_owner.AnimationUtil.Play(_attackData.AttackStanceOutAnim, _attackData.AttackStanceOutTime);
					_lastAttackSize = 0;
					_attackCounter = 0;
					_attackLinkCurTime = 0.0f;
					_overrideCurTime = 0.0f;
					_attackState = CombatEnums.AnimStages.None;
				}
				else
				{
					_fsm.SetNextState(_owner.StateIdle);
				}
			}
		}
		else
		if(_owner.AnimationUtil.IsPlaying() == false)
		{
			// After a blocked swing, wait for the blocked clip to finish, then go to idle.
			_fsm.SetNextState(_owner.StateIdle);
		}
	}

	/// <summary>
	/// Called for each recognized gesture. It resets the per-swing timers and extends the direction
	/// history. It then detects a finisher by taking the first configured sequence that ListSearch
	/// reports the history contains, and stores that sequence's length in _lastAttackSize.
	/// </summary>
	public override void Attack(ref Gesture.GestureData data)
	{
		_gestureData = data;

		_attackCounter += 1;
		
		
		_applydamage = true;
		_applyDamageCurTime = 0.0f;
		_attackLinkCurTime = 0.0f;
		_timeOut = false;
		_overrideCurTime = 0.0f;
		_slowDownCurtime = 0.0f;

		_lastAttackSize = 0;
		_gestureHistory.Add(_gestureData.direction);
		// The first match wins, so the order of the sequences in the data decides which one
		// applies when several match.
		for(int i=0;i<_attackData.AttackSequences.Length;i++)
		{
			System.Collections.Generic.List<CombatEnums.Direction> currentDirections = new System.Collections.Generic.List<CombatEnums.Direction>(_attackData.AttackSequences[i].Directions);
			if(ListSearch<CombatEnums.Direction>.Contains(_gestureHistory, currentDirections))
			{
				_lastAttackSize = currentDirections.Count;
				break;
			}
		}

		CombatEnums.AttackType type = CombatEnums.AttackType.Weak;
		bool holdParry = false;
		if(_lastAttackSize > 0)
		{
			type = CombatEnums.AttackType.Strong;
			holdParry = true;
		}

		//	Start parry check
		PlayerAttack playerAttack = new PlayerAttack(0.0f, 0.0f, type, _gestureData.direction, _gestureData.angle, _attackData.ParryAngleTolerance, holdParry);
		// This call carries zero damage. It only tells the enemy that a swing has started, so the
		// enemy can answer with a parry or a scratch before the hit lands. A finisher is sent as a
		// strong attack with the hold-parry flag set.
		CombatEnums.AttackedResult result = _owner.EnemyController.PlayerStartedAttack(playerAttack);

		// A scratch at the start cancels any finisher match and empties the history.
		if(result == CombatEnums.AttackedResult.Scratch)
		{
			_gestureHistory.Clear();
			_lastAttackSize = 0;
		}

		// The parry events depend on whether the enemy's current attack is its last one. Only a
		// successful parry earns special points.
		if(result == CombatEnums.AttackedResult.ParrySuccess)
		{
			if(_owner.EnemyController.IsEnemyLastAttack() == false)
			{
				if(_owner.EventRegularParrySuccessful != null)
					_owner.EventRegularParrySuccessful();
			}
			else
			{
				if(_owner.EventLastAttackParrySuccessful != null)
					_owner.EventLastAttackParrySuccessful();
			}

			_owner.SpecialAttackPoints += _owner.PlayerCombatData.SpecialAttacks[_owner.CurrentEnemyFightStyleIndex].Points.PlayerSuccessfulParry;
		}

		if(result == CombatEnums.AttackedResult.ParryFail)
		{
			if(_owner.EnemyController.IsEnemyLastAttack() == false)
			{
				if(_owner.EventRegularParryFailed != null)
					_owner.EventRegularParryFailed();
			}
			else
			{
				if(_owner.EventLastAttackParryFailed != null)
					_owner.EventLastAttackParryFailed();
			}
		}
		//	End parry check

		SetAttackAnim(_gestureData);

		// Start makes the next Update begin the Preparation stage.
		_attackState = CombatEnums.AnimStages.Start;
	}

	/// <summary>
	/// True once the override delay has run out or the link has timed out. It stays false while
	/// override is disabled, which is the case for a finisher and after a parry.
	/// </summary>
	public override bool CanOverride()
	{
		if(_isOverrideTimeEnabled == true && (_overrideCurTime >= _overrideTime || _timeOut == true))
		{
			return true;
		}

		return false;
	}

	private bool IsAttackAnimRunning()
	{
		return !(_attackState == CombatEnums.AnimStages.None || _attackState == CombatEnums.AnimStages.Start || _attackState == CombatEnums.AnimStages.Finished);
	}

	/// <summary>
	/// An ordinary swing may be queued unless the last one was blocked. During a finisher, only its
	/// Blend stage accepts a queued swing.
	/// </summary>
	public override bool CanQueueAttack()
	{
		if(_lastAttackSize == 0)
		{
			if(_attackBlocked == true)
			{
				return false;
			}

			return true;
		}
		else
		{
			if (_attackState == CombatEnums.AnimStages.Blend)
			{
				return true;
			}

			return false;
		}
	}

	/// <summary>
	/// Plays the parried clip as the Blend stage, so Update still runs the normal end of a swing.
	/// It clears the history and turns off override for the rest of this swing.
	/// </summary>
	public override void StartParry()
	{
		_owner.AnimationUtil.Play(_attackParriedAnimName, _attackParriedAnimLenght);
		_attackState = CombatEnums.AnimStages.Blend;
		_gestureHistory.Clear();
		_isOverrideTimeEnabled = false;

		_owner.StartCoroutine(HandleParryGFX());
	}

	/// <summary>
	/// Delays the parry effect and sound by one frame.
	/// </summary>
	private System.Collections.IEnumerator HandleParryGFX()
	{
		yield return null;

		_owner.EffectsController.Parry(_gestureData.angle, _gestureData.direction);
		_owner.SoundController.OnParry();
	}

	/// <summary>
	/// The first swing always uses the FirstAttack data, even if the history already matches a
	/// sequence. Later swings use the 3, 4 or 5-hit finisher data, or the regular data for any
	/// other size.
	/// </summary>
	private void SetAttackAnim(Gesture.GestureData data)
	{
		PlayerAttackData.Animations copyAttackData = null;

		if(_attackCounter == 1)
		{
			copyAttackData = CopyAttackData(data.direction, _attackData.FirstAttack, false);
			_attackBlockedAnimName = copyAttackData.AnimBlock;
			_attackParriedAnimName = copyAttackData.AnimParry;
		}
		else
		{
			switch(_lastAttackSize)
			{
				case 3:
				{
					copyAttackData = CopyAttackData(data.direction, _attackData.LastAttack3Hits, true);
					break;
				}
				case 4:
				{
					copyAttackData = CopyAttackData(data.direction, _attackData.LastAttack4Hits, true);
					break;
				}
				case 5:
				{
					copyAttackData = CopyAttackData(data.direction, _attackData.LastAttack5Hits, true);
					break;
				}
				default:
				{
					copyAttackData = CopyAttackData(data.direction, _attackData.RegularAttack, false);
					_attackBlockedAnimName = copyAttackData.AnimBlock;
					_attackParriedAnimName = copyAttackData.AnimParry;
					break;
				}
			}
		}

		// Stores the four stage clips in stage order. CopyAttackData has already written the
		// matching lengths.
		_attackAnimNames[0] = copyAttackData.AnimPreparation;
		_attackAnimNames[1] = copyAttackData.AnimExecution;
		_attackAnimNames[2] = copyAttackData.AnimOvershoot;
		_attackAnimNames[3] = copyAttackData.AnimBlend;
	}

	/// <summary>
	/// Called every frame. From Start it begins Preparation at once, crossfading over half the
	/// clip's length. Each later stage waits for the current clip to stop before playing the next,
	/// and Blend ends in Finished.
	/// </summary>
	private void UpdateAttackAnim()
	{
		int index = 0;
		switch(_attackState)
		{
			case CombatEnums.AnimStages.Start:
			{
				_attackState = CombatEnums.AnimStages.Preparation;
				index = (int)_attackState;
				_owner.AnimationUtil.CrossFade(_attackAnimNames[index], _attackAnimLenghts[index], _attackAnimLenghts[index] * 0.5f);

				_owner.RaiseEventStartAttackPreparation();
				break;
			}
			case CombatEnums.AnimStages.Preparation:
			{
				if(!_owner.AnimationUtil.IsPlaying())
				{
					_attackState = CombatEnums.AnimStages.Execution;
					index = (int)_attackState;
					_owner.AnimationUtil.Play(_attackAnimNames[index], _attackAnimLenghts[index]);

					_owner.RaiseEventStartAttackExecution();
				}
				break;
			}
			case CombatEnums.AnimStages.Execution:
			{
				if(!_owner.AnimationUtil.IsPlaying())
				{
					_attackState = CombatEnums.AnimStages.Overshoot;
					index = (int)_attackState;
					_owner.AnimationUtil.Play(_attackAnimNames[index], _attackAnimLenghts[index]);
					
					_owner.RaiseEventStartAttackOvershoot();
				}
				break;
			}
			case CombatEnums.AnimStages.Overshoot:
			{
				if(!_owner.AnimationUtil.IsPlaying())
				{
					_attackState = CombatEnums.AnimStages.Blend;
					index = (int)_attackState;
					_owner.AnimationUtil.Play(_attackAnimNames[index], _attackAnimLenghts[index]);

					_owner.RaiseEventStartAttackBlend();
				}
				break;
			}
			case CombatEnums.AnimStages.Blend:
			{
				if(!_owner.AnimationUtil.IsPlaying())
				{
					_attackState = CombatEnums.AnimStages.Finished;
				}
				break;
			}
		}
	}

	/// <summary>
	/// Returns the clip set for the swing direction. As a side effect it loads the swing's timings,
	/// block timing and override or slowdown settings into this state's fields.
	/// </summary>
	public PlayerAttackData.Animations CopyAttackData(CombatEnums.Direction direction, PlayerAttackData attackData, bool lastAttack)
	{
		PlayerAttackData.Animations animations = null;
		switch(direction)
		{
			case CombatEnums.Direction.Up:			{ animations = attackData.Up;		break; }
			case CombatEnums.Direction.UpRight:		{ animations = attackData.UpRight;	break; }
			case CombatEnums.Direction.Right:		{ animations = attackData.Right;	break; }
			case CombatEnums.Direction.DownRight:	{ animations = attackData.DownRight;	break; }
			case CombatEnums.Direction.Down:		{ animations = attackData.Down;		break; }
			case CombatEnums.Direction.DownLeft:	{ animations = attackData.DownLeft;	break; }
			case CombatEnums.Direction.Left:		{ animations = attackData.Left;		break; }
			case CombatEnums.Direction.UpLeft:		{ animations = attackData.UpLeft;	break; }
		}

		//	animations
		_attackAnimLenghts[0] = attackData.PreparationTime;
		_attackAnimLenghts[1] = attackData.ExecutionTime;
		_attackAnimLenghts[2] = attackData.OvershootTime;
		_attackAnimLenghts[3] = attackData.BlendTime;

		//	animation override
		_applyDamageTime = attackData.ApplyDamageTime;
		// The block timing comes from the block data, not from the attack data.
		_timeToBlock = _owner.PlayerCombatData.Block.TimeToOverrideAttack;

		// The data must be PlayerLastAttackData when lastAttack is set and PlayerRegularAttackData
		// otherwise, or the casts throw. Finishers keep override off and set the slowdown length.
		if(lastAttack)
		{
			_slowDownTime = ((PlayerLastAttackData) attackData).SlowDownTime;
			_isOverrideTimeEnabled = false;
			_overrideTime = 0.0f;
		}
		else
		{
			_isOverrideTimeEnabled = true;
			_overrideTime = ((PlayerRegularAttackData) attackData).AttackOverrideTime;
			_attackBlockedAnimLenght = ((PlayerRegularAttackData) attackData).BlockTime;
			_attackParriedAnimLenght = ((PlayerRegularAttackData) attackData).ParryTime;
		}

		

		return animations;
	}

	/// <summary>
	/// CHANGE TO DEFAULT TEXTURE
	/// </summary>
	public void ClearDamageTexture()
	{
		// Falls back to the combat data when the texture is reset before the state was ever
		// entered.
		if(_attackData == null)
		{
			_attackData = _owner.PlayerCombatData.Attack;
		}

		// Slot 0 of BloodTexture is the clean decal and slot 1 is the bloodied one.
		_owner.ModelSword.renderer.material.TrySetTexture("_DecalMap", _attackData.BloodTexture[0]);
	}	

	/// <summary>
	/// CHANGE TO HURT TEXTURE IF VIOLENCE IS ENABLED AND WEAPON IS BLOODED
	/// </summary>
	public void ReEvalDamageTexture()
	{
		// Reapplies the blood decal only when the weapon is already bloodied and violence is on.
		// It never sets the blood flag itself.
		if(SettingsManager.Instance.ViolenceEnabled == true && _weaponBlood == true)
		{
			if(_attackData == null)
			{
				_attackData = _owner.PlayerCombatData.Attack;
			}

			_owner.ModelSword.renderer.material.TrySetTexture("_DecalMap", _attackData.BloodTexture[1]);
		}
	}

	/// <summary>
	/// CHANGE TO HURT TEXTURE IF VIOLENCE IS ENABLED AND WEAPON IS BLOODED
	/// </summary>
	public void SetDamageTexture()
	{
		// Only the first call marks the weapon as bloodied. If violence is off at that moment no
		// decal is set, and ReEvalDamageTexture can apply it later.
		if(_weaponBlood == false)
		{
			_weaponBlood = true;

			if(SettingsManager.Instance.ViolenceEnabled == true)
			{
				if(_attackData == null)
				{
					_attackData = _owner.PlayerCombatData.Attack;
				}

				_owner.ModelSword.renderer.material.TrySetTexture("_DecalMap", _attackData.BloodTexture[1]);
			}
		}
	}

	public override void InterruptState()
	{
		_fsm.SetNextState(_owner.StateIdle);
	}

	/// <summary>
	/// True once the scaled execution time exceeds the block data's TimeToOverrideAttack. For
	/// example, a value of 0.2 s needs more than 0.2 s spent in Execution with damage pending.
	/// </summary>
	public override bool IsBlockable()
	{
		if(_executionElapsedTime > _timeToBlock)
		{
			return true;
		}

		return false;
	}
}
