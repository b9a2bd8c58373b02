/*
 * Declares the combat visual-effects surface: settable spawn-point transforms, plus methods for
 * screen flashes, motion blur, sparks, parries, blood, potion and revive effects, and feedback
 * when an enemy is defenseless. Most hit methods take an angle together with a
 * CombatEnums.Direction. RotateEffectsPosition takes an angle and the enemy transform instead.
 */
using UnityEngine;

public interface IGeneralEffectsController 
{
	#region PROPERTIES
	
	/// <summary>
	/// Every spawner has a setter as well as a getter, so the anchor points can be assigned from
	/// outside the implementation.
	/// </summary>
	Transform EnemySparkSpawner			{ get; set; }
	Transform PlayerSparkSpawner		{ get; set; }
	
	Transform PlayerParrySpawner		{ get; set; }
	Transform EnemyParrySpawner			{ get; set; }
	
	Transform PlayerBloodSpawner		{ get; set; }
	
	Transform ReviveSpawn				{ get; set; }
	
	Transform PowerupSpawnUp			{ get; set; }
	Transform PowerupSpawnDown			{ get; set; }
	
	Transform EnemyBleedSpawner			{ get; set; }
	
	Transform EnemyDefenselessFeedbackSpawn { get; set; }
	#endregion

	#region METHODS

	void EnableMotionBlur();
	void DisableMotionBlur();
	
	void QuickFlash();
	void Flash();
	void LongFlash();
	
	void RotateEffectsPosition(float angle, Transform enemyTransform);
	
	void Drain(GameObject effect, AudioClip sfx);
	void Bleed(GameObject effect, AudioClip sfx);
	/// <summary>
	/// StopBleed takes no arguments, so it cannot name the effect or sound that Bleed was given.
	/// </summary>
	void StopBleed();

	void Scratch(float angle, CombatEnums.Direction direction);
	void Attack(float angle, CombatEnums.Direction direction);
	void LastAttack(float angle, CombatEnums.Direction direction);
	void CriticalAttack(float angle, CombatEnums.Direction direction);
	void SpecialAttackDamage(float angle, CombatEnums.SpecialCameraPosition specialCameraPosition);
	void SpecialAttackStun(float angle);
	
	void SparkOnEnemy(float angle, CombatEnums.Direction direction);
	void SparkOnPlayer(float angle, CombatEnums.Direction direction);
	
	void Parry(float angle, CombatEnums.Direction direction);
	void Damage(CombatEnums.Direction direction);
	
	void BloodPoolOnEnemy(Transform bloodPoolNode);
	void BloodPoolOnPlayer(Transform bloodPoolNode);
	/// <summary>
	/// Unlike BloodPoolOnPlayer, the fade takes no node.
	/// </summary>
	void FadeBloodPoolOnPlayer();
	void FlowEnemyBlood(Transform bloodFlowNode, string bodyPart);
	
	void SpawnPotionEffect(ItemPotion.PotionType type);
	void SpawnReviveEffect();

	/// <summary>
	/// Unlike the other spawners here, this takes an explicit world position, an effect type from
	/// EnemyEffectsController and a fight style.
	/// </summary>
	void SpawnEnemyDefenselessFeedBackEffect (Vector3 pos, EnemyEffectsController.EffectType type, CombatEnums.FightStyles fightStyle);
	
	bool CanSpawnCommonDefenselessFeedback ();
	
	#endregion
}
