/*
 * Runs the enemy's shield sequence: a stance-in clip, a looping block idle held by a countdown
 * timer, a stance-out that hands over to the attack state, and a damage reaction when hit
 * mid-block. Boolean flags choose which phase Update serves each frame. While idle, one random
 * roll per entry can mark the enemy for a counter-attack. When that happens, the stance-out is
 * skipped and the enemy goes straight to the attack state. ActiveCounterAttack can force that roll
 * to pass if it is called before the roll is made.
 */
using UnityEngine;

public class EnemyStateBlock : EnemyController.EnemyState 
{
	EnemyFightStyleData.EnemyStateBlockData	_blockStateData;
	EnemyFightStyleData.EnemyStateCrossFadeData _crossFadeData;

	float 	_blockTimer;
	bool 	_blockStanceIn;
	bool 	_blockStanceOut;
	bool 	_blockIdle;
	bool 	_blockDamage;
	float _counterAttackProbability; 
	/// <summary>
	/// A value of -1 means no roll has been made yet this entry. Update rolls only while the value
	/// is negative, so any value of zero or more stops further rolls.
	/// </summary>
	float _currentCounterAttackProbability = -1;
	private bool _counterActived;

	//
	// CONSTRUCTOR
	//
	public EnemyStateBlock()
	{
	}
	

	//
	// METHODS
	//
	public override void OnEnterState()
	{
		_blockStateData = _owner.EnemyDataWrapper.EnemyFightStyle.EnemyStateBlock;
		_crossFadeData = _owner.EnemyDataWrapper.EnemyFightStyle.EnemyStateCrossFade;

		_counterAttackProbability = _owner.EnemyDataWrapper.EnemyStageVariation[_owner.CurrentStage].EnemyStage.CounterAttackProbability;
		_counterAttackProbability = 1;
		_currentCounterAttackProbability = -1;

		if (_fsm.PreviousState == _owner.StateIdle)
		{
			_owner.AnimationUtil.CrossFade(_blockStateData.AnimBlockStanceIn, _blockStateData.AnimStanceInTime, _crossFadeData.IdleToBlockTime);
		}
		else if (_fsm.PreviousState == _owner.StateBlock)
		{
			_owner.AnimationUtil.CrossFade(_blockStateData.AnimBlockStanceIn, _blockStateData.AnimStanceInTime, _crossFadeData.VulnerableToBlockTime);
		}
		else if (_fsm.PreviousState == _owner.StateAttack)
		{
			_owner.AnimationUtil.CrossFade(_blockStateData.AnimBlockStanceIn, _blockStateData.AnimStanceInTime, _crossFadeData.AttackToBlock);
			if (_owner.IsCounterAttack)
			{
				// Setting zero means Update never rolls, so an enemy that came from a
				// counter-attack gets no new counter-attack during this block.
				_currentCounterAttackProbability = 0;
			}
		}
		else if (_fsm.PreviousState != _owner.StateAttack)
		{
			_owner.AnimationUtil.Play(_blockStateData.AnimBlockStanceIn, _blockStateData.AnimStanceInTime);
		}

		// The timer covers stance-in plus the idle hold and counts from entry. For example, 1.5 s
		// of idle plus 0.5 s of stance-in gives 2 s before stance-out may begin.
		_blockTimer = _blockStateData.BlockIdleTime + _blockStateData.AnimStanceInTime;
		_owner.IsCounterAttack = false;
		_blockStanceIn = true;
	}

	public override void OnExitState()
	{
		_blockStateData 	= null;
		_crossFadeData = null;

		_blockTimer 		= 0f;
		_blockStanceIn 		= false;
		_blockStanceOut 	= false;
		_blockIdle 			= false;
		_blockDamage 		= false;
		_counterActived = false;
	}

	public override void Update()
	{
		// Stance-in counts as done once no clip plays. The idle loop then starts and block-idle
		// listeners are told.
		if (_blockStanceIn && !_owner.AnimationUtil.IsPlaying())
		{
			_owner.AnimationUtil.Play(_blockStateData.AnimBlockIdle, _blockStateData.AnimIdleTime);
			_blockStanceIn = false;
			_blockIdle = true;
			_owner.SoundController.OnRaiseShield();
			_owner.RaiseEventEnterBlockIdle();
		}

		if (_blockIdle)
		{
			if (_currentCounterAttackProbability < 0)
			{
				_currentCounterAttackProbability = Random.Range( 0, 1f );
				if (_currentCounterAttackProbability <=_counterAttackProbability || _counterActived)
				{
					// The counter-attack only takes hold when the current stage defines one.
					// Otherwise the roll is spent and the enemy keeps a normal block.
					if (_owner.EnemyDataWrapper.EnemyStageVariation[_owner.CurrentStage].EnemyStage.StageCounterAttack != null)
					{
						_blockIdle = false;
						_blockStanceOut = false;
						_blockStanceIn = false;
						_blockDamage = false;
						_owner.IsCounterAttack = true;
						_currentCounterAttackProbability = 0;
						// Zeroing the timer lets the check below switch to the attack state in
						// this same frame, with no stance-out.
						_blockTimer = 0;
						_counterActived =false;
					}
				}
			}
		
			// Restarts the idle loop whenever it ends, except while a counter-attack is pending.
			if (!_owner.AnimationUtil.IsPlaying() && !_owner.IsCounterAttack)
			{
				_owner.AnimationUtil.Play(_blockStateData.AnimBlockIdle, _blockStateData.AnimIdleTime);
			}

			if (_blockTimer <= 0f && !_owner.IsCounterAttack)
			{
				_owner.AnimationUtil.CrossFade(_blockStateData.AnimBlockStanceOut, _blockStateData.AnimStanceOutTime, _crossFadeData.BlockIdleToBlockStanceOutTime);
				_blockIdle = false;
				_blockStanceOut = true;
				_owner.SoundController.OnRaiseShield();
			}
			if (_blockTimer <= 0f && _owner.IsCounterAttack &&
			    _owner.EnemyDataWrapper.EnemyStageVariation[_owner.CurrentStage].EnemyStage.StageCounterAttack != null)
			{
				_fsm.SetNextState(_owner.StateAttack);
			}
		}

		// Once the hit reaction ends, the state returns to the idle loop. The timer keeps running
		// during the reaction.
		if (_blockDamage && !_owner.AnimationUtil.IsPlaying())
		{
			_owner.AnimationUtil.Play(_blockStateData.AnimBlockIdle, _blockStateData.AnimIdleTime);
			_blockDamage = false;
			_blockIdle = true;
			_owner.RaiseEventEnterBlockIdle();
		}

		if (_blockStanceOut)
		{
			// The stance-out hands over early and leaves BlockToAttackTime of the clip for the
			// attack cross-fade, but never sooner than the idle-to-stance-out fade. For example, a
			// clip of 1.0, a hand-over of 0.3 and a fade of 0.2 give 0.7.
			float animBlockStanceOutTime = _blockStateData.AnimStanceOutTime - _crossFadeData.BlockToAttackTime;
			if (animBlockStanceOutTime < _crossFadeData.BlockIdleToBlockStanceOutTime)
			{
				animBlockStanceOutTime = _crossFadeData.BlockIdleToBlockStanceOutTime;
			}

			if (!_owner.AnimationUtil.IsPlaying() || _owner.AnimationUtil.GetCurrentTime(_blockStateData.AnimBlockStanceOut, _blockStateData.AnimStanceOutTime) > animBlockStanceOutTime)
			{
				_blockStanceOut = false;
				_fsm.SetNextState(_owner.StateAttack);
			}
		}

		// Real combat time drives the countdown, which can go negative, so the phases test for <=
		// 0.
		_blockTimer -= _owner.CombatTimeWrapper.RealDeltaTime; 
	}

	public override CombatEnums.AttackedResult Attacked(PlayerAttack playerAttack)
	{
		// During stance-out the guard is down, so hits deal scratch damage.
		if (_blockStanceOut)
		{
			_owner.ReduceHitPoints(playerAttack.AttackPowerScratch, playerAttack.Type);
			return CombatEnums.AttackedResult.Scratch;
		}
		else if (_blockTimer >= 0f)
		{
			// While the timer has not run out, a hit stops and re-fades the block-damage clip and
			// suspends idle. Past zero, the hit is still reported as blocked but shows no
			// reaction.
			_owner.AnimationUtil.Stop(_blockStateData.AnimBlockDamage);
			_owner.AnimationUtil.CrossFade(_blockStateData.AnimBlockDamage, _blockStateData.AnimDamageTime, _crossFadeData.BlockDamageTime);
			_blockStanceIn = false;
			_blockIdle = false;
			_blockDamage = true;
		}

		return CombatEnums.AttackedResult.Block;
	}

	public override CombatEnums.AttackedResult PlayerStartedAttack(PlayerAttack playerAttack)
	{
		return CombatEnums.AttackedResult.None;
	}

	/// <summary>
	/// Only has an effect if it is set before Update makes its roll this entry.
	/// </summary>
	public void ActiveCounterAttack()
	{
		_counterActived = true;
	}
}
