/*
 * Drifts the camera in a slow Lissajous-like loop while idle. Update offsets the position by two
 * sines with radii from the config and sets the eye to that same point, then advances the x and y
 * phases at the speed times 2 and 3, scaled by frame time. Every CurrentSpeedTimeOut seconds the
 * speed is redrawn between the minimum and maximum.
 */
using UnityEngine;

[System.Serializable]
public class IdleConfigData 
{
	public float _currentSpeedTimeOut = 8.0f;
	public float _movementSpeedMin = 0.15f;
	public float _movementSpeedMax = 0.25f;
	public float _radiusXDistance = 0.15f;
	public float _radiusYDistance = 0.05f;

	public float CurrentSpeedTimeOut
	{
		get
		{
			return _currentSpeedTimeOut;
		}
	}

	public float MovementSpeedMin
	{
		get
		{
			return _movementSpeedMin;
		}
	}

	public float MovementSpeedMax
	{
		get
		{
			return _movementSpeedMax;
		}
	}

	public float RadiusXDistance
	{
		get
		{
			return _radiusXDistance;
		}
	}

	public float RadiusYDistance
	{
		get
		{
			return _radiusYDistance;
		}
	}
}

[System.Serializable]
public class IdleCameraBehaviour : ICameraBehaviour {

	public enum IdleConfig
	{
		SLOW,
		FAST
	}

	public IdleConfigData _slow = null;
	public IdleConfigData _fast = null;

	public static readonly float FUNCTION_MULT_FACTOR_A = 2.0f;
	public static readonly float FUNCTION_MULT_FACTOR_B = 3.0f;

	private bool _active = false;

	private float _speedChangeStartTime = 0.0f;
	private float _currentSpeed = 0.0f;

	private float _currentXAngle = 0.0f;
	private float _currentYAngle = 0.0f;

	private IdleConfigData _config = null;

	public void Start(IdleConfigData config)
	{
		// Restarting resets both phases to zero and the speed to the minimum, so the motion begins
		// from the rest point.
		_config = config;
		_active = true;
		_speedChangeStartTime = Time.time;
		_currentSpeed = _config.MovementSpeedMin;
		_currentXAngle = 0.0f;
		_currentYAngle = 0.0f;
	}

	public void Start(IdleConfig id)
	{
		switch (id) {
		case IdleConfig.SLOW:
			Start(_slow);
			break;
		case IdleConfig.FAST:
			Start(_fast);
			break;
		}
	}

	public void Update(CameraTransform localTransform, CameraTransform globalTransform)
	{
		if (_active)
		{
			float x = _config.RadiusXDistance * Mathf.Sin(_currentXAngle);
			float y = _config.RadiusYDistance * Mathf.Sin(_currentYAngle);
			
			Vector3 new_position = localTransform.Position;
			new_position.x += x;
			new_position.y += y;
			localTransform.Position = new_position;
			localTransform.Eye = new_position;
			
			// Phases grow by speed times factor per second; e.g. speed 0.2 gives 0.4 rad/s on x
			// and 0.6 rad/s on y, so x repeats about every 15.7 s.
			_currentXAngle += (Time.deltaTime * (_currentSpeed * IdleCameraBehaviour.FUNCTION_MULT_FACTOR_A));
			_currentYAngle += (Time.deltaTime * (_currentSpeed * IdleCameraBehaviour.FUNCTION_MULT_FACTOR_B));
			
			UpdateSpeed();
		}
	}

	private void UpdateSpeed()
	{
		// The float Random.Range includes both ends; the timer restarts from the moment of change.
		if ((Time.time - _speedChangeStartTime) > _config.CurrentSpeedTimeOut) {
			_currentSpeed = Random.Range(_config.MovementSpeedMin, _config.MovementSpeedMax);
			_speedChangeStartTime = Time.time;
		}
	}

	public void StopBehaviour()
	{
		_active = false;
	}
}
