/*
 * Spawns a defenseless-attack effect of a given type, using a spawner transform plus an initial
 * position and rotation.
 */
using UnityEngine;

public interface IEnemyEffectsController
{
	void SpawnDefenselessAttackEffect (Transform spawnerPosition, Vector3 initialPos, Quaternion initialRot, EnemyEffectsController.EffectType type);
}
