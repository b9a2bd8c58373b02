/*
 * Moves the world map camera over the ground plane. Each frame, touch input records a drag. While
 * no target move is pending, Update turns the drag into an acceleration, and Integrate turns that
 * into damped, capped speed and a bounds-clamped position. MoveToPosition glides to a point and
 * JumpToPosition snaps there; both end with EventMovedToTarget, and drag is not applied until they
 * finish. Releasing a touch reports the swipe length through EventUserDidSwipe.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class WorldMapCameraController : MonoBehaviour
{
	//Serialized Fields
	public float _damping = 5.0f;
	public float _accelerationSmoother = 0.6f;
	public Vector3 _worldBoundsCenter;
	public Vector3 _worldBoundsSize = new Vector3(100, 100, 100);
	public float _moveToTargetSpeed = 4.0f;
	/// <summary>
	/// Within this distance of the target, the glide snaps to it and ends.
	/// </summary>
	public float _minClampDistance = 0.05f;
    /// <summary>
    /// When set, target moves also take the target's z and drag acceleration loses its z part;
    /// otherwise, targets change only x.
    /// </summary>
    public bool _ignoreHorizontal = false;

    private bool _inputEnable = true;
    private float _maxSpeed = 70.0f;
    private float _maxAcceleration = 3500.0f;
    /// <summary>
    /// Applied to the camera every frame, with a floor of 1.
    /// </summary>
    private float _fov = 55;
    private Vector3 _perspPos = new Vector3(24.0f, 52.0f, -12.0f);

	//Fields
	private bool _hasTouched;
	/// <summary>
	/// Screen pixels: _lastPointerPosition is the pointer one control step earlier, and
	/// _initialPosition is where the current gesture began.
	/// </summary>
	private Vector3 _pointerPosition;
	private Vector3 _lastPointerPosition;
	
	private Vector3 _targetPosition;
	private bool _movingToTarget = false;
    private bool _jumpingToTarget = false;
    private Vector3 _initialPosition;
	public bool MovingToTarget { get { return _movingToTarget; } }
	
	private Vector3 _speed;
	private Vector3 _acceleration;

    public System.Action EventMovedToTarget;
    public System.Action<float> EventUserDidSwipe;
	
	//OBS: Mudar o sorting order da camera no componenete camera, o padrão é 1.
	public Vector3 WorldBoundsCenter { 
		get { return _worldBoundsCenter; } 
		set{ _worldBoundsCenter = value ; }
	}
	
	public Vector3 WorldBoundsSize{ 
		get { return _worldBoundsSize; }
		set{ _worldBoundsSize = value; }
	}
	
	void Awake()
	{
		_hasTouched = false;
	}

    void Start()
    {
        // camera is this object's own Camera, so this places the object itself at _perspPos
        // relative to its parent.
        camera.transform.localPosition = _perspPos;

        EventUserDidSwipe += FlurryManager.Instance.Caller.PlayerDidSwipe;
    }

    /// <summary>
    /// An ordinary method, not Unity's OnDestroy, so it must be called to remove the swipe handler
    /// added in Start.
    /// </summary>
    public void Destroy()
    {
        EventUserDidSwipe -= FlurryManager.Instance.Caller.PlayerDidSwipe;
    }

	//Methods
	public void MoveToPosition(Vector3 position)
	{
        // y always stays the camera's own; z comes from the target only when _ignoreHorizontal is
        // set.
        if (_ignoreHorizontal)
        {
            _targetPosition = new Vector3(position.x, transform.position.y, position.z);
        }
        else
        {
            _targetPosition = new Vector3(position.x, transform.position.y, transform.position.z);
        }
		_movingToTarget = true;

        // Zeroing speed keeps drag inertia from carrying on after the move ends.
        _speed = Vector3.zero;
	}

    public void JumpToPosition(Vector3 position)
    {
        if (_ignoreHorizontal)
        {
            _targetPosition = new Vector3(position.x, transform.position.y, position.z);
        }
        else
        {
            _targetPosition = new Vector3(position.x, transform.position.y, transform.position.z);
        }
        _movingToTarget = false;
        // The next MoveToTargetUpdate snaps straight to the target.
        _jumpingToTarget = true;

        _speed = Vector3.zero;
    }

    public void EnableInput()
    {
        _inputEnable = true;
    }

    public void DisableInput()
    {
        _inputEnable = false;
    }
	
	void Update()
	{
        // Only touch tracking is gated; target moves and coasting still run while input is
        // disabled.
        if (_inputEnable)
        {
            if (Input.touches.Length > 0)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Began)
                {
                    _pointerPosition = Input.GetTouch(0).position;
                    // Set only on the first Began since the last release, so the swipe spans the
                    // whole gesture.
                    if (!_hasTouched)
                    {
                        _initialPosition = _pointerPosition;
                    }
                    _hasTouched = true;
                    _lastPointerPosition = _pointerPosition;
                }
            }
            if (Input.touches.Length > 0)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Ended || Input.GetTouch(0).phase == TouchPhase.Canceled)
                {
                    if (_hasTouched && EventUserDidSwipe != null)
                    {
                        // Reports the screen distance from the gesture's start to the pointer last
                        // used by ControlUpdate: a drag from (100,200) to (400,600) reports 500.
                        EventUserDidSwipe(System.Math.Abs((_initialPosition - _lastPointerPosition).magnitude));
                    }
                    _hasTouched = false;
                }
            }

            if (_hasTouched)
            {
                _pointerPosition = Input.GetTouch(0).position;
            }
        }

        if (_fov < 1)
        {
            camera.fov = 1;
        }
        else
        {
            camera.fov = _fov;
        }

		// While a glide or jump is pending, drag input is not applied.
		if(_movingToTarget || _jumpingToTarget)
		{
			MoveToTargetUpdate();
		}
		else
		{
			ControlUpdate();
		}
	}
	
	void MoveToTargetUpdate()
	{
		Bounds worldBounds = new Bounds(_worldBoundsCenter,_worldBoundsSize);
		// The target is clamped first, so a target outside the bounds still ends the move at the
		// nearest edge.
		_targetPosition = ClampToBounds(_targetPosition, worldBounds);
		
		Vector3 deltaTarget = _targetPosition - transform.position;
		float deltaTargetDistance = deltaTarget.magnitude;
		
		if(deltaTargetDistance < _minClampDistance || _jumpingToTarget)
		{
			transform.position = _targetPosition;
			
			if(EventMovedToTarget != null)
				EventMovedToTarget();
			
			_movingToTarget = false;
            _jumpingToTarget = false;
			return;
		}
		
		// Each frame covers _moveToTargetSpeed * deltaTime of the remaining gap, about 6.7% at 60
		// fps, so the approach slows down until the snap above ends it.
		transform.position += deltaTarget * _moveToTargetSpeed * Time.deltaTime;
	}
	
	void ControlUpdate()
	{
		// Acceleration:
		// If touching screen we apply acceleration pushing towards the target.
		_acceleration = Vector3.zero;
		
		if(_hasTouched)
		{
			// Old and new pointer positions are projected onto the ground; old minus new moves the
			// camera against the finger, so the map follows the drag.
			Vector3 worldPointerPosition = RaycastIntoPlane(_lastPointerPosition);
			Vector3 worldTargetPosition = RaycastIntoPlane(_pointerPosition);
			
			Vector3 deltaPosition = worldPointerPosition - worldTargetPosition;
			
			_lastPointerPosition = _pointerPosition;
			
			// targetSpeed would cover the drag in one frame. The acceleration closes the gap to it
			// in one frame, scaled by _accelerationSmoother and capped at _maxAcceleration.
			// Without a touch it stays zero and the camera coasts.
			Vector3 targetSpeed = deltaPosition * (1.0f / Time.deltaTime);
			
			_acceleration = (targetSpeed - _speed) * (1.0f / Time.deltaTime);
			
			_acceleration *= _accelerationSmoother;
			
			// Acceleration clamps.
			
			if(_acceleration.magnitude > _maxAcceleration)
			{
				_acceleration = (_maxAcceleration / _acceleration.magnitude) * _acceleration;
			}

            if (_ignoreHorizontal)
            {
                _acceleration = new Vector3(_acceleration.x, _acceleration.y, 0);
            }
		}
		
		// Movement:
		// Integrate acceleration into velocity and apply damping.
		Integrate();
	}
	
	/// <summary>
	/// Speed is updated before position. Position is clamped to the bounds while speed is left as
	/// is. Damping and the 70 cap then apply to the following frame's step.
	/// </summary>
	void Integrate()
	{
		Bounds worldBounds = new Bounds(_worldBoundsCenter, _worldBoundsSize);
		
		// Speed integration.
		
		_speed += _acceleration * Time.deltaTime;
		transform.position = ClampToBounds(transform.position + (_speed * Time.deltaTime), worldBounds);
		
		_speed -= _speed * Time.deltaTime * _damping;
		
		if(_speed.magnitude > _maxSpeed)
		{
			_speed = (_maxSpeed / _speed.magnitude) * _speed;
		}
	}
	
	Vector3 ClampToBounds(Vector3 position, Bounds bounds)
	{
		// Per-axis clamp: with center 0 and size 100 the box spans -50 to 50, so (70, 10, -80)
		// becomes (50, 10, -50).
		return Vector3.Max(bounds.min, Vector3.Min(position, bounds.max));
	}
	
	Vector3 RaycastIntoPlane(Vector3 pointerPosition)
	{
		// Ground plane at y = 0 with an upward normal; the method returns the point where the
		// screen ray meets it.
		Plane plane = new Plane(new Vector3(0.0f,1.0f,0.0f), 0.0f);
		
		float distance;
		Ray ray = camera.ScreenPointToRay(pointerPosition);
		
		plane.Raycast(ray, out distance);
		
		return ray.GetPoint(distance);
	}
}
