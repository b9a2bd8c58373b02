using UnityEngine;

/// <summary>
/// Calls the player side makes on an enemy, plus queries of its state. The perfect-break flags have
/// public setters, so either side may change them.
/// </summary>
public interface IEnemyController {
	
	// Perfect Break
	bool IsOpenForPerfectBreak{get; set;}
	bool IsWithinQteWindow{get; set;}	
	bool StartedPerfectBreakLogic { get; set; }
	
	CombatEnums.DodgeDirection PossiblePerfectBreakDirection{get; set;}
	CombatEnums.Direction PossiblePerfectBreakDirectionSlash{get; set;}
	bool PerfectBreakTutorial { get; set; }
	
	// PlayerAttacked
	CombatEnums.AttackedResult Attacked(PlayerAttack playerAttack);
	
	// PlayerStartedAttack
	CombatEnums.AttackedResult PlayerStartedAttack(PlayerAttack playerAttack);
	
	// PlayerStartedBlock
	void PlayerStartedBlock();
	
	// PlayerDied
	void PlayerDied();
	
	// PlayerStartedPerfectBreak
	void PlayerStartedPerfectBreak(CombatEnums.DodgeDirection dodgeDirection);
	
	// PlayerMissedPerfectBreak
	void PlayerMissedPerfectBreak();
	
	// PlayerStartedSpecialAttack
	void PlayerStartedSpecialAttack(CombatEnums.SpecialAttackType specialAttackType, int level);	
	
	// PlayerFinishedSpecialAttack
	void PlayerFinishedSpecialAttack();
	
	// Special Attack Callbacks
	void PlayerSpecialAttackApplyDamage(PlayerAttack playerAttack);
	
	// Vorpal Weapon
	void	SetVorpalWeapon(bool valueToSet, ItemWeapon.WeaponTypes type);
	
	// Total num of variations for this stage (min and max included or does not matter)
	int 	TotalStageVariations();

	// Is this attack a boss's last attack?
	bool	IsEnemyLastAttack();
	
	// Is the enemy alive?
	bool	IsEnemyAlive();
	
	// GetTotalHitPoints now displays the current hp of the enemy
	float	GetTotalHitPoints(); 
	
	Transform GetEnemyTransform();
	
	// Get enemy ID
	string EnemyId();
	
	// Is this enemy a random QTE enemy?
	bool IsRandomQte();
	
	// Force the enemy to idle so it can do its cool down
	void ForceIdle();
	
	
}
