/*
 * Declares player attack effects. Scratch, Attack and LastAttack each have two overloads: one
 * placed by a CombatEnums.Direction and one by an explicit Vector3 position.
 */
using UnityEngine;

public interface IPlayerEffectsController
{
	void Scratch(float angle, CombatEnums.Direction direction);
	void Scratch(float angle, Vector3 position);
	void Attack(float angle, CombatEnums.Direction direction);
	void Attack(float angle, Vector3 position);
	void LastAttack(float angle, CombatEnums.Direction direction);
	void LastAttack(float angle, Vector3 position);
	void SpecialAttackDamage(float angle, CombatEnums.SpecialCameraPosition specialCameraPosition);

	void RotateEffectsPosition(float angle, Transform enemyTransform);
}
