/*
 * Plays a short hit reaction on the camera. Start picks a config, builds two ease-in-out curves
 * keyed on absolute game time, and reports any configured shake through the delegate. Each Update
 * then lifts the eye upward and moves the position along forward by the curve values until both
 * curves have passed their last key. A new Start is ignored while one is running.
 */
using UnityEngine;

[System.Serializable]
public class DamageCameraBehaiour : ICameraBehaviour {

	public DamageConfigData _playerLow = null;
	public DamageConfigData _playerHigh = null;
	public DamageConfigData _playerBlock = null;
	public DamageConfigData _enemyBlock = null;

	public enum DamageConfig
	{
		PLAYER_LOW,
		PLAYER_HIGH,
		PLAYER_BLOCK,
		ENEMY_BLOCK
	}

	public delegate void DamageStarted(ShakeCameraBehaviour.ShakeConfig shake);
	public DamageStarted DamageStartedDelegate;

	private DamageConfigData _config = null;
	private AnimationCurve _lookAtCurve = null;
	private AnimationCurve _positionCurve = null;

	private bool _active = false;

	public void Start(DamageConfigData config)
	{
		if (!_active) {
			_config = config;
			CreateAnimationCurve();
			
			if (_config.Shake != ShakeCameraBehaviour.ShakeConfig.NONE)
			{
				// A subscriber must be assigned before starting any config whose shake is not
				// NONE.
				DamageStartedDelegate(_config.Shake);
			}
			_active = true;
		}
	}

	public void Start(DamageConfig id)
	{
		switch (id) {
		case DamageConfig.PLAYER_LOW:
			Start(_playerLow);
			break;
		case DamageConfig.PLAYER_HIGH:
			Start(_playerHigh);
			break;
		case DamageConfig.PLAYER_BLOCK:
			Start(_playerBlock);
			break;
		case DamageConfig.ENEMY_BLOCK:
			Start(_enemyBlock);
			break;
		}
	}

	public void Update(CameraTransform localTransform, CameraTransform globalTransform)
	{
		if (_active)
		{
			float t = _lookAtCurve.Evaluate(Time.time);
			
			localTransform.Eye = localTransform.Eye + t * Vector3.up;

			t = _positionCurve.Evaluate(Time.time);

			localTransform.Position = localTransform.Position + t * Vector3.forward;
			
			// Both curves must be past their end before deactivating, since MoveUpTime and
			// MoveBackTime can differ.
			if (Time.time > _lookAtCurve[_lookAtCurve.length - 1].time)
			{
				if (Time.time > _positionCurve[_positionCurve.length - 1].time)
					_active = false;
			}
		}
	}

	public void CreateAnimationCurve()
	{
		float time = Time.time;
		// Each curve goes out and back over its full time: the first half eases from 0 to the
		// distance, the second half eases back to 0; e.g. MoveUpTime 0.4 at time 10 peaks at 10.2
		// and ends at 10.4.
		AnimationCurve moveUpLeft = AnimationCurve.EaseInOut(time, 0f, time + _config.MoveUpTime / 2.0f, _config.MoveUpDistance);
		
		time += _config.MoveUpTime / 2.0f;
		AnimationCurve moveUpRight = AnimationCurve.EaseInOut(time, _config.MoveUpDistance, time + _config.MoveUpTime / 2.0f, 0f);
		
		time = Time.time;
		AnimationCurve moveBackwardsLeft = AnimationCurve.EaseInOut(time, 0f, time + _config.MoveBackTime / 2.0f, -_config.MoveBackDistance);
		
		time += _config.MoveBackTime / 2.0f;
		AnimationCurve moveBackwardsRight = AnimationCurve.EaseInOut(time, -_config.MoveBackDistance, time + _config.MoveBackTime / 2.0f, 0f);

		// Look at
		_lookAtCurve = new AnimationCurve(moveUpLeft.keys);
		// Appends the second half's keys so one curve covers the whole move, evaluated directly
		// against Time.time.
		foreach (Keyframe key in moveUpRight.keys)
		{
			_lookAtCurve.AddKey(key);
		}

		// Position
		_positionCurve = new AnimationCurve(moveBackwardsLeft.keys);
		foreach(Keyframe key in moveBackwardsRight.keys)
		{
			_positionCurve.AddKey(key);
		}
	}

	public void StopBehaviour()
	{
		_active = false;
	}
}
