/*
 * A do-nothing enemy state: entering, leaving and updating change nothing, and player attacks or
 * attack starts are reported as having no effect.
 */
using UnityEngine;

public class EnemyStateBlank : EnemyController.EnemyState 
{
	//
	// CONSTRUCTOR
	//
	public EnemyStateBlank()
	{
	}


	//
	// METHODS
	//

	public override void OnEnterState()
	{
	}

	public override void OnExitState()
	{
	}

	public override void Update()
	{
	}

	public override CombatEnums.AttackedResult Attacked(PlayerAttack playerAttack)
	{
		return CombatEnums.AttackedResult.None;
	}

	public override CombatEnums.AttackedResult PlayerStartedAttack(PlayerAttack playerAttack)
	{
		return CombatEnums.AttackedResult.None;
	}

}
