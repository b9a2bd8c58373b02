using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Tilt values are in degrees, ranges jitter the target in x and z, and _time is the duration in
/// seconds.
/// </summary>
[System.Serializable]
public class PerfectBreakConfigData
{
	public float _tiltMin = 0.0f;
	public float _tiltMax = 0.0f;
	public float _rangeX = 0.0f;
	public float _rangeZ = 0.0f;

	public CameraTransform _initialCamera;
	public CameraCurvePoint _controlPoint1;
	public CameraCurvePoint _controlPoint2;
	public CameraTransform _target;
	public float _time = 1.0f;

	public float TiltMax
	{
		get
		{
			return _tiltMax;
		}
	}
	
	public float TiltMin
	{
		get
		{
			return _tiltMin;
		}
	}

	public float PerfectBreakTime
	{
		get
		{
			return _time;
		}
	}
	
	public float RangeX
	{
		get
		{
			return _rangeX;
		}
	}
	
	public float RangeZ
	{
		get
		{
			return _rangeZ;
		}
	}

	public CameraTransform InitialCamera
	{
		get
		{
			return _initialCamera;
		}
	}

	public CameraCurvePoint ControlPoint1
	{
		get
		{
			return _controlPoint1;
		}
	}

	public CameraCurvePoint ControlPoint2
	{
		get
		{
			return _controlPoint2;
		}
	}
	
	public CameraTransform Target
	{
		get
		{
			return _target;
		}
	}
}

/// <summary>
/// Moves the global camera along a Bezier path around the enemy while blending tilt and eye over
/// PerfectBreakTime. The final transform is kept for later use.
/// </summary>
[System.Serializable]
public class PerfectBreakCameraBehaviour : ICameraBehaviour
{
	public enum PerfectBreakConfig
	{
		MOVE_LEFT,
		MOVE_RIGHT
	}

	//--------------
	// Configurações para execução da Perfect Escape
	//--------------
	public PerfectBreakConfigData _perfectBreakLeft;
	public PerfectBreakConfigData _perfectBreakRight;

	//--------------
	// Variáveis para execução da animação
	//--------------
	AnimationCurve _curve = null;
	private PerfectBreakConfigData _config;
	private float _startTime = 0.0f;
	private bool _update = false;
	private Vector3 _originalEye;
	
	private float _angle = 0.0f;
	private float _angleFrom = 0.0f;
	private float _angleTo = 0.0f;
	
	private Vector3 _targetEye;
	private bool _initialized = false;
	
	List<Vector3> _points;
	
	//--------------
	// Variáveis para configuração dos pontos de controle de acordo com o ângulo do player
	//--------------
	private Transform _initialTransform;

	private Transform _controlPoint1Left;
	private Transform _controlPoint2Left;
	private Transform _targetTransformLeft; 
	private Transform _targetTransformEyeLeft;
	
	private Transform _controlPoint1Right;
	private Transform _controlPoint2Right;
	private Transform _targetTransformRight; 
	private Transform _targetTransformEyeRight;
	
	private float _initialAngle = 0.0f;
	
	private float _p1ControlAngle = 0.0f;
	private float _p2ControlAngle = 0.0f;
	
	private float _targetAngleLeft = 0.0f;
	private float _targetAngleRight = 0.0f;
	
	private float _eyeAngleLeft = 0.0f;
	private float _eyeAngleRight = 0.0f;
	
	/// <summary>
	/// Degrees passed to the latest Start. The next AdjustPointControls rotates the points by this
	/// amount.
	/// </summary>
	private float _lastAngle = 0.0f;
	
	private float _p1DistanceLeft = 0.0f;
	private float _p2DistanceLeft = 0.0f;
	
	private float _p1DistanceRight = 0.0f;
	private float _p2DistanceRight = 0.0f;
	
	private float _targetDistanceLeft = 0.0f;
	private float _targetDistanceRight = 0.0f;
	
	private float _eyeDistanceLeft = 0.0f;
	private float _eyeDistanceRight = 0.0f;
	
	private Transform _enemyTransform;
	
	private CameraTransform _currentCameraTransform;

	public PerfectBreakConfigData PerfectBreakLeft
	{
		get
		{
			return _perfectBreakLeft;
		}		
	}
	
	public PerfectBreakConfigData PerfectBreakRight
	{
		get
		{
			return _perfectBreakRight;
		}
	}
	
	public bool IsRunning
	{
		get
		{
			return _update;
		}
	}

	/// <summary>
	/// Setting this to false makes the next break re-place the helper transforms from config.
	/// </summary>
	public bool Initialized
	{
		get
		{
			return _initialized;
		}
		
		set
		{
			_initialized = value;
		}
	}
	
	public CameraTransform CurrentCameraTransform
	{
		get
		{
			return _currentCameraTransform;
		}
	}

	public void Start(float angle, PerfectBreakConfig id, CameraController controller)
	{
		// This runs before _config and _lastAngle are replaced, so it reads the values left by the
		// previous Start or by SetConfig. SetConfig must therefore be called before the first
		// break.
		SetPointsConfiguration(id, controller);
		switch (id) {
		case PerfectBreakConfig.MOVE_LEFT:
			Start(angle, _perfectBreakLeft);
			break;
		case PerfectBreakConfig.MOVE_RIGHT:
			Start(angle, _perfectBreakRight);
			break;
		}
		_update = true;
	}

	public void SetConfig(PerfectBreakConfigData config)
	{
		_config = config;
	}
	
	public void SetControlPoints(Transform cpLeft1, Transform cpLeft2, Transform targetLeft, Transform targetEyeLeft, 
	                             Transform cpRight1, Transform cpRight2, Transform targetRight, Transform targetEyeRight, 
	                             Transform enemy)
	{
		_controlPoint1Left = cpLeft1;
		_controlPoint2Left = cpLeft2;
		_targetTransformLeft = targetLeft;
		_targetTransformEyeLeft = targetEyeLeft;
		
		_controlPoint1Right = cpRight1;
		_controlPoint2Right = cpRight2;
		_targetTransformRight = targetRight;
		_targetTransformEyeRight = targetEyeRight;
	
		_enemyTransform = enemy;
	}
	
	public void SetPointsConfiguration(PerfectBreakConfig id, CameraController controller)
	{	
		_points = new List<Vector3>();
		if (!_initialized) 
		{
			Camera mainCamera = Camera.mainCamera;

			// This keeps the camera's Transform itself, so the path's first point is wherever the
			// camera stands when the path is built.
			_initialTransform = mainCamera.transform;
		
			_controlPoint1Left.position = controller.ApplyGlobalOffset(_perfectBreakLeft.ControlPoint1.Position);
			_controlPoint2Left.position = controller.ApplyGlobalOffset(_perfectBreakLeft.ControlPoint2.Position);
			_targetTransformLeft.position = controller.ApplyGlobalOffset(_perfectBreakLeft.Target.Position);
			_targetTransformEyeLeft.position = controller.ApplyGlobalOffset(_perfectBreakLeft.Target.Eye);

			_controlPoint1Right.position = controller.ApplyGlobalOffset(_perfectBreakRight.ControlPoint1.Position);
			_controlPoint2Right.position = controller.ApplyGlobalOffset(_perfectBreakRight.ControlPoint2.Position);
			_targetTransformRight.position = controller.ApplyGlobalOffset(_perfectBreakRight.Target.Position);
			_targetTransformEyeRight.position = controller.ApplyGlobalOffset(_perfectBreakRight.Target.Eye);

			// Copia o Eye original da PerfectBreak Esquerda
			_originalEye = controller.ApplyGlobalOffset(_perfectBreakLeft.InitialCamera.Eye);

			//---------------------
			// Calcula as distâncias entre os pontos de controle até o inimigo;
			// como esses pontos não se alteram, calcula apenas uma vez
			//---------------------
			_p1DistanceLeft = Vector3.Distance(new Vector3(_controlPoint1Left.position.x, 
			                                               _enemyTransform.position.y, 
			                                               _controlPoint1Left.position.z), _enemyTransform.position);
			// Each distance substitutes the enemy's height, so only the x-z offset is measured.
			_p2DistanceLeft = Vector3.Distance(new Vector3(_controlPoint2Left.position.x, 
			                                               _enemyTransform.position.y, 
			                                               _controlPoint2Left.position.z), _enemyTransform.position);

			_p1DistanceRight = Vector3.Distance(new Vector3(_controlPoint1Right.position.x, 
			                                               _enemyTransform.position.y, 
			                                               _controlPoint1Right.position.z), _enemyTransform.position);
			_p2DistanceRight = Vector3.Distance(new Vector3(_controlPoint2Right.position.x, 
			                                               _enemyTransform.position.y, 
			                                               _controlPoint2Right.position.z), _enemyTransform.position);
			
			_targetDistanceLeft = Vector3.Distance(new Vector3(_targetTransformLeft.position.x, 
			                                                   _enemyTransform.position.y, 
			                                                   _targetTransformLeft.position.z), _enemyTransform.position);
			
			_targetDistanceRight = Vector3.Distance(new Vector3(_targetTransformRight.position.x, 
			                                                   _enemyTransform.position.y, 
			                                                   _targetTransformRight.position.z), _enemyTransform.position);
			
			_eyeDistanceLeft = Vector3.Distance(new Vector3(_targetTransformEyeLeft.position.x, 
			                                                _enemyTransform.position.y, 
			                                                _targetTransformEyeLeft.position.z), _enemyTransform.position);
			
			_eyeDistanceRight = Vector3.Distance(new Vector3(_targetTransformEyeRight.position.x, 
			                                                 _enemyTransform.position.y, 
			                                                 _targetTransformEyeRight.position.z), _enemyTransform.position);
			
			// From here on, the helper transforms are moved only by AdjustPointControls.
			_initialized = true;
		}
		else 
		{
			// Ajusta os pontos de controle de acordo com o ângulo de visão do player
			AdjustPointControls();
		}

		Vector3 target = Vector3.zero;
		// Four points are always added, so Update always takes the cubic branch.
		_points.Add(_initialTransform.position);

		if (id == PerfectBreakConfig.MOVE_LEFT) {
			//---------------------
			// Cria o caminho da PB para a esquerda
			//---------------------
			_points.Add(_controlPoint1Left.position);
			_points.Add(_controlPoint2Left.position);
			
			target = _targetTransformLeft.position;
			// The target is jittered within ±RangeX. For example, x 10 with RangeX 1 gives a value
			// from 9 to 11.
			target.x = (float)Random.Range( target.x - _config.RangeX, target.x + _config.RangeX);
			target.z = (float)Random.Range( target.z - _config.RangeZ, target.z + _config.RangeZ);

			_points.Add(target);

			_targetEye = _targetTransformEyeLeft.position;
		}
		else {
			//---------------------
			// Cria o caminho da PB para a direita
			//---------------------
			_points.Add(_controlPoint1Right.position);
			_points.Add(_controlPoint2Right.position);
			
			target = _targetTransformRight.position;
			target.x = (float)Random.Range( target.x - _config.RangeX, target.x + _config.RangeX);
			target.z = (float)Random.Range( target.z - _config.RangeZ, target.z + _config.RangeZ);

			_points.Add(target);

			_targetEye = _targetTransformEyeRight.position;
		}
	}
	
	public void Start(float angle, PerfectBreakConfigData config)
	{
		_lastAngle = angle;

		// Inicializa o timer da animação
		_startTime = Time.time;

		// Armazena a configuração passada para a classe
		_config = config;

		// Obtém a tilt da câmera
		_angle = Camera.mainCamera.transform.rotation.eulerAngles.z;

		// Gera um valor randômico para o ângulo entre as configurações
		float tilt = (float) Random.Range(_config.TiltMin, _config.TiltMax);

		// Prepara os dados para a animação
		_angleFrom = _angle * Mathf.Deg2Rad;
		_angleTo = tilt * Mathf.Deg2Rad;
		// This picks the shorter way round. From 350° (6.11 rad) to 10° (0.17 rad), z is 5.93 > π,
		// so _angleTo becomes 6.11 + 0.35 ≈ 6.46 rad, turning 20° forward instead of 340° back.
		float z = Mathf.Abs(_angleFrom - _angleTo);

		// Calcula "a volta"
		// Caso a variação do ângulo entre a câmera atual e a final seja maior do que 180, recalcula para não fazer "a volta".
		if (z > Mathf.PI)
		{
			if (_angleFrom > _angleTo)
			{
				_angleTo = _angleFrom + ((2 * Mathf.PI) - z);
			}
			else
			{
				_angleTo = _angleFrom - ((2 * Mathf.PI) - z);
			}
		}
	}
	
	public void Update(CameraTransform localTransform, CameraTransform globalTransform)
	{
		if (_update)
		{
			globalTransform.HasGlobalOffset = true;
			Vector3 new_position = Vector3.zero;
			
			// Processa a animação até o tempo limite
			if (Time.time <= (_startTime + _config.PerfectBreakTime))
			{
				// Processa o ângulo atual
				float t = 0.0f;
				float currentTime = (Time.time - _startTime);
				// t runs from 0 to 1 over PerfectBreakTime.
				t = currentTime / _config.PerfectBreakTime;

				// Critério 2:
				// Faz a rotação Rz da cãmera ao longo da animação
				globalTransform.Tilt = Mathf.Lerp(_angleFrom, _angleTo, t);

				// Critério 3:
				// Faz uma interpolação nas posições do Eye da câmera, partindo da posição inicial
				// (Exit Point original) até a sua posição "Target".
				Vector3 eye = Vector3.Lerp(_originalEye, _targetEye, t);

				// Critério 1:
				// Aplica uma formula de aceleração de forma a fazer um
				// movimento de parada brusca da câmera com "overshoot".
				t = Interpolation(t, currentTime);

				// Critério 3:
				// De acordo com a quantidade de pontos de controle para
				// a curva, calcula o novo Exit Point resultante da variação
				// do tempo igual a "t".
				if(_points.Count <= 3)
				{
					new_position = CalcBezierQuadraticPoint(t, _points[0], _points[1], _points[2]);
				}
				else
				{
					new_position = CalcBezierCubicPoint(t, _points[0], _points[1], _points[2], _points[3]);
				}
				
				// Aplica as alterações calculadas na câmera principal.
				globalTransform.Position = new_position;
				globalTransform.Eye = eye;
			}
			else
			{
				// Caso o tempo da câmera ultrapasse o tempo limite
				// da PerfectBreak, realiza os cálculos com tempo = 1
				globalTransform.HasGlobalOffset = true;
				if(_points.Count <= 3)
				{
					new_position = CalcBezierQuadraticPoint(1.0f, _points[0], _points[1], _points[2]);
				}
				else
				{
					new_position = CalcBezierCubicPoint(1.0f, _points[0], _points[1], _points[2], _points[3]);
				}

				// Aplica a câmera global
				globalTransform.Position = new_position;
				// This may lie outside 0 to 2π after the wrap adjustment in Start.
				globalTransform.Tilt = _angleTo;
				globalTransform.Eye = _targetEye;

				// Armazena os valores finais da câmera global para que a PerfectBreak possa ser manipulada em uma frame lock
				_currentCameraTransform = globalTransform.Clone();
				
				// Sinaliza fim da animação
				_update = false;
			}
		}
		else
		{
			// While idle, this keeps tracking the current global eye, so the next break blends
			// from where the camera is looking.
			_originalEye = globalTransform.Eye;
		}
	}
	
	// Formula para calcular curva de Bezier com 1 ponto de controle
	public Vector3 CalcBezierQuadraticPoint(float t, Vector3 p0, Vector3 p1, Vector3 p2)
	{
		// t 0 gives p0 and t 1 gives p2. At t 0.5 the weights are 0.25, 0.5 and 0.25.
		Vector3 p = Mathf.Pow((1.0f - t), 2.0f) * p0 + (2.0f * (1.0f - t) * t * p1) + (Mathf.Pow(t, 2.0f) * p2);
		
		return p;
	}
	
	// Formula para calcular curva de Bezier com 2 pontos de controle
	public Vector3 CalcBezierCubicPoint(float t, Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3)
	{
		// At t 0.5 the weights are 0.125, 0.375, 0.375 and 0.125. The curve passes through p0 and
		// p3 only.
		Vector3 p = Mathf.Pow((1.0f - t), 3.0f) * p0 + (3.0f * Mathf.Pow((1.0f - t), 2.0f) * t * p1) + (3.0f * (1.0f - t) * Mathf.Pow(t, 2.0f) * p2) + (Mathf.Pow(t, 3.0f) * p3);
		
		return p;
	}
	
	public void StopBehaviour()
	{
		_update = false;
	}
	

	/// <summary>
	/// Passes t as both time and delta with duration 1, so the result is t times the back-out
	/// value. For example, t 0.5 gives 0.5 × 1.088 ≈ 0.54, and t 1 gives exactly 1.
	/// </summary>
	public float Interpolation(float time, float deltaTime)
	{
		float ret = InterpolationBackOut(time, 0.0f, time, 1.0f);
		return ret;
	}

	public float InterpolationBackOut(float time, float start,float delta, float duration, float overshootAmt)
	{
		// The time argument is rescaled in place to time/duration − 1. With overshootAmt 1.70158
		// and delta 1, the curve overshoots delta by about 10% before settling.
		return delta * ((time = time / duration - 1)* time * ((overshootAmt + 1) * time + overshootAmt) + 1) + start;
	}

	public float InterpolationBackOut(float time, float start,float delta, float duration)
	{
		return InterpolationBackOut(time, start, delta, duration, 1.70158f);
	}

	//--------------
	// Ajuste dos pontos de controle para trocar a altura da exit Point de acordo com o ângulo do inmigo
	//--------------
	public void AdjustPointControls()
	{
		// Left point control
		_targetAngleLeft = Mathf.Atan2(_targetTransformLeft.position.x - _enemyTransform.position.x, 
		                               _targetTransformLeft.position.z - _enemyTransform.position.z) * Mathf.Rad2Deg;
		
		// Atan2(dx, dz) is the bearing from +z toward +x. Adding _lastAngle rotates each point
		// about the enemy, and because the moved positions are read again next time, rotations
		// accumulate across breaks.
		_targetAngleLeft += _lastAngle;
		
		_targetTransformLeft.position = GetWayPoint(_targetAngleLeft, _targetTransformLeft.position, _targetDistanceLeft);
		
		_p1ControlAngle = Mathf.Atan2(_controlPoint1Left.position.x - _enemyTransform.position.x, 
		                              _controlPoint1Left.position.z - _enemyTransform.position.z) * Mathf.Rad2Deg;
		
		_p1ControlAngle += _lastAngle;
		
		_controlPoint1Left.position = GetWayPoint(_p1ControlAngle, _controlPoint1Left.position, _p1DistanceLeft);
		
		_p2ControlAngle = Mathf.Atan2(_controlPoint2Left.position.x - _enemyTransform.position.x, 
		                              _controlPoint2Left.position.z - _enemyTransform.position.z) * Mathf.Rad2Deg;
		
		_p2ControlAngle += _lastAngle;
		
		_controlPoint2Left.position = GetWayPoint(_p2ControlAngle, _controlPoint2Left.position, _p2DistanceLeft);
		
		// Right point control
		_targetAngleRight = Mathf.Atan2(_targetTransformRight.position.x - _enemyTransform.position.x, 
		                                _targetTransformRight.position.z - _enemyTransform.position.z) * Mathf.Rad2Deg;
		
		_targetAngleRight += _lastAngle;
		
		_targetTransformRight.position = GetWayPoint(_targetAngleRight, _targetTransformRight.position, _targetDistanceRight);
		
		_p1ControlAngle = Mathf.Atan2(_controlPoint1Right.position.x - _enemyTransform.position.x, 
		                              _controlPoint1Right.position.z - _enemyTransform.position.z) * Mathf.Rad2Deg;
		
		_p1ControlAngle += _lastAngle;
		
		_controlPoint1Right.position = GetWayPoint(_p1ControlAngle, _controlPoint1Right.position, _p1DistanceRight);
		
		_p2ControlAngle = Mathf.Atan2(_controlPoint2Right.position.x - _enemyTransform.position.x, 
		                              _controlPoint2Right.position.z - _enemyTransform.position.z) * Mathf.Rad2Deg;
		
		_p2ControlAngle += _lastAngle;
		
		_controlPoint2Right.position = GetWayPoint(_p2ControlAngle, _controlPoint2Right.position, _p2DistanceRight);
		
		//Eye
		_eyeAngleLeft = Mathf.Atan2(_targetTransformEyeLeft.position.x - _enemyTransform.position.x, 
		                            _targetTransformEyeLeft.position.z - _enemyTransform.position.z) * Mathf.Rad2Deg;
		
		_eyeAngleLeft += _lastAngle;
		
		_targetTransformEyeLeft.position = GetWayPoint(_eyeAngleLeft, _targetTransformEyeLeft.position, _eyeDistanceLeft);
		
		_eyeAngleRight = Mathf.Atan2(_targetTransformEyeRight.position.x - _enemyTransform.position.x, 
		                             _targetTransformEyeRight.position.z - _enemyTransform.position.z) * Mathf.Rad2Deg;
		
		_eyeAngleRight += _lastAngle;
		
		_targetTransformEyeRight.position = GetWayPoint(_eyeAngleRight, _targetTransformEyeRight.position, _eyeDistanceRight);
	}
	
	/// <summary>
	/// Places p at radius from the enemy, on bearing playerAngle in the x-z plane, keeping p.y. For
	/// example, enemy at origin, angle 90 and radius 2 give (2, p.y, 0).
	/// </summary>
	public Vector3 GetWayPoint(float playerAngle, Vector3 p, float radius)
	{
		float angle = playerAngle * Mathf.Deg2Rad;

		// Caso radius seja igual a 0, calcula a distancia padrão
		if (radius <= 0.0f) 
		{
			// A cached distance of zero or less falls back to p's current horizontal distance from
			// the enemy.
			radius = Vector3.Distance(new Vector3(p.x, _enemyTransform.position.y, p.z), _enemyTransform.position);
		}

		float newZ = radius * Mathf.Cos(angle);
		float newX = radius * Mathf.Sin(angle);
		
		newZ = newZ + _enemyTransform.position.z;
		newX = newX + _enemyTransform.position.x;
		
		Vector3 v = new Vector3(newX, p.y, newZ);
		
		return v;
	}
}
