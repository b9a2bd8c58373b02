/*
 * Moves the camera sideways in a given direction and back again, as a small state machine driven
 * from Update. Start arms a delay timer; once the config's Delay passes, an ease-in-out curve
 * carries the offset out to Distance and holds it there. Stop arms a second timer, and after
 * BackDelay the offset eases back to zero. The four flags block a new Start until the whole cycle
 * is done.
 */
using UnityEngine;

[System.Serializable]
public class DodgeConfigData
{
	public bool _rotate = false;
	public float _delay = 0.05f;
	public float _time = 0.2f;
	public float _distance = 1.0f;
	public float _backDelay = 0.1f;
	public float _backTime = 0.1f;

	public float Delay
	{
		get
		{
			return _delay;
		}
	}
	
	public float DodgeTime
	{
		get
		{
			return _time;
		}
	}
	
	public float Distance
	{
		get
		{
			return _distance;
		}
	}

	public float BackDelay
	{
		get
		{
			return _backDelay;
		}
	}

	public float BackTime
	{
		get
		{
			return _backTime;
		}
	}

	public bool Rotate
	{
		get
		{
			return _rotate;
		}
	}
}

[System.Serializable]
public class DodgeCameraBehaviour : ICameraBehaviour {

	public DodgeConfigData _dodgeMove = null;
	public DodgeConfigData _dodgeRotate = null;

	public enum DodgeConfig
	{
		MOVE,
		ROTATE
	}
	
	private AnimationCurve _curve = null;
	private bool _updateDodgeForward = false;
	private bool _updateDodgeBackward = false;
	private float _moveAngle;
	private DodgeConfigData _config;

	private float _startTime = 0.0f;

	private float _nextMoveAngle;
	private bool _checkDodgeTime = false;
	private bool _checkDodgeBackTime = false;
	
	public void Start(float angle, DodgeConfig id)
	{
		switch (id) {
		case DodgeConfig.MOVE:
			Start(angle, _dodgeMove);
			break;
		case DodgeConfig.ROTATE:
			Start(angle, _dodgeRotate);
			break;
		}
	}

	public void Start(float angle, DodgeConfigData config)
	{
		// Ignored while any phase is pending or running, so a dodge cannot restart mid-cycle.
		if (!_updateDodgeBackward && !_updateDodgeForward && !_checkDodgeTime && !_checkDodgeBackTime) {
			_config = config;
			StartDodgeTimer(angle);
		}
	}

	private void StartDodge(float directionAngle)
	{
		if (!_updateDodgeBackward && !_updateDodgeForward)
		{
			if (!_updateDodgeForward)
			{
				CreateAnimationCurveForward();
			}
			_moveAngle = directionAngle;
			_updateDodgeForward = true;	
		}
	}

	private void StartDodgeTimer(float directionAngle)
	{
		_startTime = Time.time;
		_nextMoveAngle = directionAngle;
		_checkDodgeTime = true;
	}

	private void CheckDodge()
	{
		if (_checkDodgeTime && (Time.time - _startTime) > _config.Delay )
		{
			_checkDodgeTime = false;
			StartDodge(_nextMoveAngle);
		}
	}

	public void Stop()
	{
		// Only acts once the forward move has started; a Stop during the initial delay is ignored,
		// so the camera stays out until another Stop arrives.
		if (_updateDodgeForward && !_updateDodgeBackward && !_checkDodgeTime && !_checkDodgeBackTime)
		{
			StartDodgeBackTimer();
		}
	}

	private void StartBack()
	{
		_updateDodgeBackward = true;
	}

	private void StartDodgeBackTimer()
	{
		_startTime = Time.time;

		_checkDodgeBackTime = true;
	}
	
	private void CheckDodgeBack()
	{
		if (_checkDodgeBackTime && (Time.time - _startTime) > _config.BackDelay )
		{
			_checkDodgeBackTime = false;
			StartBack();
		}
	}

	public void Update(CameraTransform localTransform, CameraTransform globalTransform)
	{
		CheckDodge();
		CheckDodgeBack();

		if (_updateDodgeForward || _updateDodgeBackward)
		{
			float t = 0.0f;
			
			// Past the curve's last key, the forward phase holds the full Distance each frame
			// until the back phase is flagged, then swaps in the return curve; the back phase ends
			// after its final frame.
			if (Time.time > _curve[_curve.length - 1].time)
			{
				if (_updateDodgeForward) {
					t = _config.Distance;

					if (_updateDodgeBackward)
					{
						CreateAnimationCurveBackward();
						_updateDodgeForward = false;
					}
				}
				else if (_updateDodgeBackward) {
					_updateDodgeBackward = false;
				}
			}
			else
			{
				t = _curve.Evaluate(Time.time);
			}
			
			// The angle is in degrees measured from +y toward +x: 0 moves up, 90 moves right; e.g.
			// Distance 1 at 90 gives deltaX 1 and deltaY 0.
			float angle = Mathf.Deg2Rad * _moveAngle;
			float deltaX = t * Mathf.Sin(angle);
			float deltaY = t * Mathf.Cos(angle);
			
			Vector3 new_position = localTransform.Position;
			new_position.x += deltaX;
			new_position.y += deltaY;
			localTransform.Position = new_position;
			
			// Without rotation, the eye shifts by the same amount so the view direction is kept;
			// with rotation only the position moves and the camera turns.
			if (!_config.Rotate)
			{
				Vector3 new_eye = localTransform.Eye;
				new_eye.x += deltaX;
				new_eye.y += deltaY;
				localTransform.Eye = new_eye;
			}
		}
	}

	private void CreateAnimationCurveForward()
	{
		float time = Time.time;
		AnimationCurve curveMoveForward = AnimationCurve.EaseInOut(time, 0.0f, time + _config.DodgeTime, _config.Distance);
		_curve = new AnimationCurve(curveMoveForward.keys);
	}

	private void CreateAnimationCurveBackward()
	{
		float time = Time.time;
		// Starts at Distance and eases to 0 over BackTime from the current time.
		AnimationCurve curveMoveForward = AnimationCurve.EaseInOut(time, _config.Distance, time + _config.BackTime, 0.0f);
		_curve = new AnimationCurve(curveMoveForward.keys);
	}

	public void StopBehaviour()
	{
		_updateDodgeBackward = false;
		_updateDodgeForward = false;
		_checkDodgeTime = false;
		_checkDodgeBackTime = false;
	}
}
