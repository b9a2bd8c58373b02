/*
 * Holds the enemy in an idle loop for the current stage's idle time, then moves to attack once the
 * owner allows it. The entry animation depends on the previous state. A hit during idle costs
 * scratch damage, and a player starting an attack sends the enemy into block.
 */
using UnityEngine;

public class EnemyStateIdle : EnemyController.EnemyState
{
	EnemyFightStyleData.EnemyStateIdleData _idleStateData;
	EnemyData.EnemyStageVariationData _stageVariationData;
	EnemyFightStyleData.EnemyStateCrossFadeData _crossFadeData;

	float 	_idleTimer;

	//
	// CONSTRUCTOR
	//
	public EnemyStateIdle()
	{
	}
	

	//
	// METHODS
	//
	public override void OnEnterState()
	{
		_idleStateData = _owner.EnemyDataWrapper.EnemyFightStyle.EnemyStateIdle;
		_stageVariationData = _owner.EnemyDataWrapper.EnemyStageVariation[_owner.CurrentStage];
		_crossFadeData = _owner.EnemyDataWrapper.EnemyFightStyle.EnemyStateCrossFade;

		_idleTimer = _stageVariationData.IdleStateTime;

		if (_fsm.PreviousState == _owner.StateAttack)
		{
			_owner.AnimationUtil.CrossFade(_idleStateData.AnimIdle, _idleStateData.AnimIdleTime, _crossFadeData.AttackToIdleTime);
		}
		else if (_fsm.PreviousState == _owner.StateVulnerable)
		{
			// Coming out of vulnerable, the recovery clip that matches the vulnerable idle type
			// plays. The idle timer is raised to at least that clip's length, so the enemy cannot
			// attack mid-recovery. For example, an idle time of 0.5 and a clip of 1.2 give 1.2.
			// Any other type leaves animationTime at zero and starts no clip.
			float animationTime = 0f;
			switch(_owner.StateVulnerable.VulnerableIdleAnim)
			{
				case EnemyStateVulnerable.VulnerableIdleAnimType.DamageIdle:
					animationTime = _idleStateData.AnimDmgIdleToIdleTime;
					_owner.AnimationUtil.CrossFade(_idleStateData.AnimDmgIdleToIdle, animationTime, _crossFadeData.VulnerableToIdleTime);
					break;

				case EnemyStateVulnerable.VulnerableIdleAnimType.StunIdle:
					animationTime = _idleStateData.AnimStunIdleToIdleTime;
					_owner.AnimationUtil.CrossFade(_idleStateData.AnimStunIdleToIdle, animationTime, _crossFadeData.VulnerableToIdleTime);
					break;
			}

			if (_idleTimer < animationTime )
			{
				_idleTimer = animationTime;
			}
		}
		else
		{
			_owner.AnimationUtil.Play(_idleStateData.AnimIdle, _idleStateData.AnimIdleTime);
		}
	}

	public override void OnExitState()
	{
		_idleStateData = null;
		_stageVariationData = null;


		_idleTimer = 0f;
	}

	public override void Update()
	{
		// Each time the current clip ends, the idle loop restarts and a loop event fires.
		if (!_owner.AnimationUtil.IsPlaying())
		{
			_owner.AnimationUtil.Play(_idleStateData.AnimIdle, _idleStateData.AnimIdleTime);
			_owner.RaiseEventIdleLoop();
		}

		_idleTimer -= _owner.CombatTimeWrapper.RealDeltaTime;
		// After the timer runs out, the state leaves only when CanExitIdleToAttack allows it. The
		// timer keeps falling below zero while it waits.
		if (_idleTimer <= 0f && _owner.CanExitIdleToAttack)
		{
			_fsm.SetNextState(_owner.StateAttack);
		}
	}

	public override CombatEnums.AttackedResult Attacked(PlayerAttack playerAttack)
	{
		_owner.ReduceHitPoints(playerAttack.AttackPowerScratch, playerAttack.Type);
		return CombatEnums.AttackedResult.Scratch;
	}

	public override CombatEnums.AttackedResult PlayerStartedAttack(PlayerAttack playerAttack)
	{
		// Uau! Enemy got on Idle! Give him Block!
		_fsm.SetNextState(_owner.StateBlock);

		// A strong attack is reported as a scratch even though block is requested. Other attack
		// types report no effect.
		if (playerAttack.Type == CombatEnums.AttackType.Strong)
		{
			return CombatEnums.AttackedResult.Scratch;
		}

		return CombatEnums.AttackedResult.None;
	}
}
