using UnityEngine;

// EnemyComboData   
// The ComboAttacks Array order   
// ----------------------------   
// ComboAttackType.StrikeLeft    
// ComboAttackType.StrikeRight   
// ComboAttackType.StrikeMiddle   
// ComboAttackType.StrikeLeftRight   
// ComboAttackType.StrikeLeftMiddle   
// ComboAttackType.StrikeRightMiddle   
// ComboAttackType.StrikeLefTrightMiddle   
// ComboAttackType.CounterAttack
// ---------------------------- 

public class EnemyComboData : ScriptableObject
{
	// Id of this Combo.
	public CombatEnums.EnemyComboType ComboType;

	// Attacks of the combo ComboStrikeEasyHard interpolation
	public EnemyAttackInterpolatorData[] ComboAttacks = null;
}
