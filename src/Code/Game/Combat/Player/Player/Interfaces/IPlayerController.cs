/*
 * Declares the player's combat contract. Attacked turns an EnemyAttack into a
 * CombatEnums.AttackedResult, and the interface also exposes settable perfect-break and parry
 * flags and several tuning getters.
 */
using UnityEngine;

public interface IPlayerController
{
	#region PROPERTIES

	bool CanHandlePerfectBreak
	{
		get;
		set;
	}

	bool CanHandleParry
	{
		get;
		set;
	}

	#endregion
		
	#region METHODS
	
	CombatEnums.AttackedResult Attacked(EnemyAttack enemyAttack);
	void EnemyDied();

	void StartParry();

	float GetHitPointsFactor();

	Transform GetPlayerTransform();
	
	int GetQteMinSuccessesToActivate(int index);

	float GetPerfectBreakTurningAngle();

	float GetPerfectBreakSlowdownFactor();

	#endregion
}
