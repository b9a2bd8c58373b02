/*
 * Same combat camera events as ICombatCamera, except that ExecuteSpecial and ExecutePerfectBreak
 * also receive a CameraController as their last argument, alongside the config, angle and, for
 * specials, the enemy position.
 */
using UnityEngine;

public interface ICombatCameraConfig {

	void ExecuteIdle(IdleCameraBehaviour.IdleConfig id);
	
	void ExecuteAttack(float angle, CombatEnums.Direction direction, AttackCameraBehaviour.AttackConfig id);
	
	void ExecuteShake(ShakeCameraBehaviour.ShakeConfig id);
	
	void ExecuteDodge(float angle, DodgeCameraBehaviour.DodgeConfig id);
	
	void ExecuteDodgeBack();
	
	void ExecuteDamage(DamageCameraBehaiour.DamageConfig id);
	
	void ExecuteSpecial(SpecialAttackCameraBehaviour.SpecialAttackConfig id, float angle, Vector3 enemyPosition, CameraController cameraController);

	void ExecuteSpecialStop();
	
	void ExecutePerfectBreak(float angle, PerfectBreakCameraBehaviour.PerfectBreakConfig id, CameraController controller);
}
