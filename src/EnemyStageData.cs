/*
 * Stage asset holding combos, counterattacks and probabilities; the three combo probability
 * defaults, 0.6, 0.3 and 0.1, sum to 1.
 */
using UnityEngine;

public class EnemyStageData : ScriptableObject
{
	public EnemyComboData CheckpointAnimation;
	public EnemyComboData[] StageCombos;
	public EnemyComboData[] StageCounterAttack;
	public float CommonComboProbability = 0.6f;
	public float UncommonComboProbability = 0.3f;
	public float RareComboProbability = 0.1f;
	public float CounterAttackProbability = 0.5f;
}
