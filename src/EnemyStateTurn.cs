/*
 * Turns the enemy after a player's dodge. A dodge shifts the target angle by the player's turning
 * angle, adding for left and subtracting for right, while the current angle keeps its old value. A
 * turn clip plays, and when it ends the transform rotates by the difference in one step and the
 * enemy goes back to idle. ForceTurn applies the same rotation at once, with no clip. Strong
 * attacks during the turn deal full damage; others are blocked.
 */
using UnityEngine;

public class EnemyStateTurn : EnemyController.EnemyState 
{

	EnemyFightStyleData.EnemyStateTurnData _turnData;

	bool _animPlaying;

	//
	// CONSTRUCTOR
	//
	public EnemyStateTurn()
	{
	}


	//
	// METHODS
	//

	public override void OnEnterState()
	{
		_turnData = _owner.EnemyDataWrapper.EnemyFightStyle.EnemyStateTurn;
		_animPlaying = false;
	}

	public override void OnExitState()
	{
		_owner.QueueTurn = false;
		_animPlaying = false;
	}

	public override void Turn(CombatEnums.DodgeDirection dodgeDirection)
	{
		// Further dodges are ignored while a turn clip plays, so each clip gives one turn.
		if(_animPlaying)
		{
			return;
		}

		if (dodgeDirection == CombatEnums.DodgeDirection.Left)
		{
			_owner.CurrentDegAngle = _owner.EnemyDegAngle;
			_owner.EnemyDegAngle += _owner.PlayerController.GetPerfectBreakTurningAngle();
			// The cross-fade takes a tenth of the clip time, so a 1 s clip fades in over 0.1 s.
			_owner.AnimationUtil.CrossFade(_turnData.AnimTurnLeft, _turnData.AnimTurnLeftTime, _turnData.AnimTurnLeftTime * 0.1f);
			_animPlaying = true;
		}
		else if (dodgeDirection == CombatEnums.DodgeDirection.Right)
		{
			_owner.CurrentDegAngle = _owner.EnemyDegAngle;
			_owner.EnemyDegAngle -= _owner.PlayerController.GetPerfectBreakTurningAngle();
			_owner.AnimationUtil.CrossFade(_turnData.AnimTurnRight, _turnData.AnimTurnRightTime, _turnData.AnimTurnRightTime * 0.1f);
			_animPlaying = true;
		}

	}

	private void Turn()
	{
		// Rotates around Y by the gap between the current and target angles, then makes them
		// equal. For example, a current angle of 0 and a target of 45 rotate by +45. Equal angles
		// rotate nothing.
		if (_owner.CurrentDegAngle < _owner.EnemyDegAngle)
		{
			float turn = _owner.EnemyDegAngle - _owner.CurrentDegAngle;
			_owner.CurrentDegAngle = _owner.EnemyDegAngle;
			Vector3 v = new Vector3(0f, turn, 0f);
			_owner.GetEnemyTransform().Rotate(v);
		}
		else if (_owner.CurrentDegAngle > _owner.EnemyDegAngle)
		{
			float turn = _owner.CurrentDegAngle - _owner.EnemyDegAngle;
			_owner.CurrentDegAngle = _owner.EnemyDegAngle;
			Vector3 v = new Vector3(0f, -turn, 0f);
			_owner.GetEnemyTransform().Rotate(v);
		}
	}

	public override void Update()
	{
		// Waits until neither turn clip plays. Only then is the rotation applied, so the model
		// snaps to its new facing at the end of the clip.
		if (!_owner.AnimationUtil.IsPlaying(_turnData.AnimTurnLeft) &&
		    !_owner.AnimationUtil.IsPlaying(_turnData.AnimTurnRight) &&
		    _animPlaying)
			{
				_animPlaying = false;
				Turn();
				_owner.ForceIdle();
				_fsm.SetNextState(_owner.StateIdle);
				
			}
	}
	
	public override CombatEnums.AttackedResult Attacked(PlayerAttack playerAttack)
	{
		CombatEnums.AttackedResult attackedResult = CombatEnums.AttackedResult.Block;
		if (playerAttack.Type == CombatEnums.AttackType.Strong)
		{
			attackedResult = CombatEnums.AttackedResult.Damage;
			_owner.ReduceHitPoints(playerAttack.AttackPower, playerAttack.Type);
			_owner.SoundController.OnDamageStrong();
		}
		return attackedResult;
	}

	public void ForceTurn(CombatEnums.DodgeDirection dodgeDirection)
	{
		if (dodgeDirection == CombatEnums.DodgeDirection.Left)
		{
			_owner.CurrentDegAngle = _owner.EnemyDegAngle;
			_owner.EnemyDegAngle += _owner.PlayerController.GetPerfectBreakTurningAngle();
		}
		else if (dodgeDirection == CombatEnums.DodgeDirection.Right)
		{
			_owner.CurrentDegAngle = _owner.EnemyDegAngle;
			_owner.EnemyDegAngle -= _owner.PlayerController.GetPerfectBreakTurningAngle();
		}
			
		// The signed difference covers both directions. For any other direction value, it applies
		// whatever gap is still pending.
		float turn = _owner.EnemyDegAngle - _owner.CurrentDegAngle;
		_owner.CurrentDegAngle = _owner.EnemyDegAngle;
		Vector3 v = new Vector3(0f, turn, 0f);
		_owner.GetEnemyTransform().Rotate(v);
		_animPlaying = false;
	}

	public override bool CanPerformCinematics()
	{
		return true;
	}
}
