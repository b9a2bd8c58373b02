/*
 * Runs the player's shield raise, hold and lower. Block input starts the sequence, and Update
 * moves it through In, InFinished, Hold, Out and Finished, returning to idle once the lowering
 * clip ends. The block counts as active from shortly before the raise clip ends until a tolerance
 * after lowering starts, and IsBlockActive reports this. Damage taken while blocking plays a hit
 * clip and falls back to Hold, and InterruptState forces the lowering.
 */
using UnityEngine;

/// <summary>
/// This state manages the player blocking
/// </summary>
public class PlayerStateBlock : PlayerController.State
{
	/// <summary>
	/// Start waits for Block(true). In and Out each last one frame, just long enough to start their
	/// clip.
	/// </summary>
	private enum BlockStates
	{
		Start=0,
		In,
		InFinished,
		Hold,
		Out,
		Finished,
	}

	private PlayerCombatData.BlockData _blockData;
	private BlockStates _blockState;
	private float _blockHoldCurTime;
	private bool _blockHold;
	private bool _isBlockActive;
	private float _blockToleranceCurTime;

	private float _blockMinTime;

	public PlayerStateBlock()
	{

	}

	public override void OnEnterState()
	{
		_blockData = _owner.PlayerCombatData.Block;
		_blockState = BlockStates.Start;
		_blockHoldCurTime = 0.0f;
		_isBlockActive = false;
		_blockToleranceCurTime = 0.0f;

		// The enemy is told about the block as soon as the state is entered, before any Block
		// input arrives.
		_owner.EnemyController.PlayerStartedBlock();
	}

	public override void OnExitState()
	{
		if(_owner.EventBlockPressed != null)
			_owner.EventBlockPressed(false);
	}

	public override void Update()
	{
		switch(_blockState)
		{
			case BlockStates.In:
			{
				_owner.AnimationUtil.CrossFade(_blockData.BlockInAnim, _blockData.BlockInTime, _blockData.BlockInTime * 0.8f);
				_blockState = BlockStates.InFinished;
				_owner.SoundController.OnRaiseShield();
				break;
			}
			case BlockStates.InFinished:
			{	
				if(!_isBlockActive)
				{
					// The block activates BlockInTolerance before the raise clip's length. For
					// example, a 0.3 s raise and a 0.1 s tolerance activate it after 0.2 s of real
					// time.
					if(_blockToleranceCurTime < (_blockData.BlockInTime - _blockData.BlockInTolerance))
					{
						_blockToleranceCurTime += _owner.CombatTimeWrapper.RealDeltaTime;
					}
					else
					{
						_blockToleranceCurTime = 0.0f;
						_isBlockActive = true;
					}
				}

				if(!_owner.AnimationUtil.IsPlaying())
				{
					_blockState = BlockStates.Hold;
				}
				break;
			}
			case BlockStates.Hold:
			{	
				if(!_owner.AnimationUtil.IsPlaying())
				{
					_owner.AnimationUtil.Play(_blockData.BlockIdleAnim, _blockData.BlockIdleTime);
				}

				// Once released, the block lowers after _blockMinTime of real time. A press while
				// in Hold resets that timer and keeps the block up.
				if(!_blockHold)
				{
					if(_blockHoldCurTime < _blockMinTime)
					{
						_blockHoldCurTime += _owner.CombatTimeWrapper.RealDeltaTime;
					}
					else
					{
						_blockState = BlockStates.Out;
					}
				}
				break;
			}
			case BlockStates.Out:
			{		
				_owner.AnimationUtil.CrossFade(_blockData.BlockOutAnim, _blockData.BlockOutTime, _blockData.BlockOutTime * 0.1f);
				_blockState = BlockStates.Finished;
				_owner.SoundController.OnRaiseShield();
				break;
			}
			case BlockStates.Finished:
			{
				if(_isBlockActive)
				{
					// The block stays active for BlockOutTolerance real seconds after lowering
					// starts. This timer was zeroed when the block turned active.
					if(_blockToleranceCurTime < _blockData.BlockOutTolerance)
					{
						_blockToleranceCurTime += _owner.CombatTimeWrapper.RealDeltaTime;
					}
					else
					{
						_isBlockActive = false;
					}
				}

				if(!_owner.AnimationUtil.IsPlaying())
				{
					_fsm.SetNextState(_owner.StateIdle);
				}
				break;
			}
		}
	}

	public override void Damage(EnemyAttack enemyAttack)
	{
		if(_owner.EventBlockDamage != null)
			_owner.EventBlockDamage();
		
		// Returning to Hold lets the idle clip resume once the hit clip ends.
		_blockState = BlockStates.Hold;
		_owner.AnimationUtil.CrossFade(_blockData.BlockDamageAnim, _blockData.BlockDamageTime, _blockData.BlockDamageTime * 0.1f);

		_owner.CombatCamera.ExecuteDamage(DamageCameraBehaiour.DamageConfig.PLAYER_BLOCK);
	}

	public override bool IsBlockActive()
	{
		return _isBlockActive;
	}

	public override void Block(bool pressed)
	{
		if(pressed)
		{
			if(_owner.EventBlockPressed != null)
				_owner.EventBlockPressed(true);

			// Pressing while in Start or Finished restarts the raise with fresh timers.
			if(_blockState == BlockStates.Start || _blockState == BlockStates.Finished)
			{
				_blockHoldCurTime = 0.0f;
				_isBlockActive = false;
				_blockToleranceCurTime = 0.0f;
				_blockState = BlockStates.In;
				_blockMinTime = _blockData.BlockMinTime;
			}
			else
			if(_blockState == BlockStates.Hold)
			{
				_blockHoldCurTime = 0.0f;
				_blockHold = true;
			}
		}
		else
		{
			if(_blockState == BlockStates.Hold)
			{
				_blockHold = false;
				_blockHoldCurTime = 0.0f;
				// After a release, the block lowers after a fixed 0.15 s instead of BlockMinTime.
				_blockMinTime = 0.15f;
			}
		}
	}

	public override void InterruptState()
	{
		_blockHold = false;
		_blockState = BlockStates.Out;
	}
}
