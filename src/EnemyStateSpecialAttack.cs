/*
 * Handles the enemy's side of a player special attack. The attack's type and level are stored when
 * it starts. When its damage lands, the enemy switches into vulnerable with that cause, type and
 * level, and the hit is passed on.
 */
using UnityEngine;

public class EnemyStateSpecialAttack : EnemyController.EnemyState
{
	EnemyFightStyleData.EnemyStateSpecialAttackData _specialAttackStateData;
	int 	_specialAttackLevel;
	CombatEnums.SpecialAttackType _specialAttackType = CombatEnums.SpecialAttackType.None;

	//
	// CONSTRUCTOR
	//
	public EnemyStateSpecialAttack()
	{
	}
	

	//
	// METHODS
	//
	public override void OnEnterState()
	{
		_specialAttackStateData = _owner.EnemyDataWrapper.EnemyFightStyle.EnemyStateSpecialAttack;
		_owner.AnimationUtil.Play(_specialAttackStateData.AnimSpecialAttack, _specialAttackStateData.AnimSpecialAttackTime);
	}

	public override void OnExitState()
	{
		_specialAttackStateData 	= null;

		_specialAttackType			= CombatEnums.SpecialAttackType.None;
		_specialAttackLevel			= 0;
	}

	public override void PlayerStartedSpecialAttack(CombatEnums.SpecialAttackType specialAttackType, int level)
	{
		_specialAttackType = specialAttackType;
		_specialAttackLevel = level;
	}

	public override void PlayerSpecialAttackApplyDamage(PlayerAttack playerAttack)
	{
		// The cause is recorded before the switch and the hit is forwarded after it, so the
		// vulnerable state already holds the special attack's type and level when it handles the
		// damage.
		_owner.StateVulnerable.SetVulnerableCause(CombatEnums.VulnerableCause.SpecialAttack, _specialAttackType, _specialAttackLevel);
		_fsm.SetState(_owner.StateVulnerable);

		_owner.StateVulnerable.Attacked(playerAttack);
	}

    public override bool CanPerformCinematics()
    {
        return true;
    }
}
