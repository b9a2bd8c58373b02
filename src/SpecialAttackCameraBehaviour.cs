/*
 * Moves the camera for a special attack. It saves the current pose, snaps to a preset target pose
 * rotated around the enemy by the combat angle, and holds that pose for HoldPositionTime seconds.
 * It then eases back to the saved pose with an accelerate, cruise and brake profile. Start(id,
 * angle, enemyPosition, controller) stores the enemy context and picks one of three presets.
 * Update must then run every frame to advance the phases and write the result into globalTransform
 * with HasGlobalOffset set, and StopBehaviour halts the move at once.
 */
using UnityEngine;

[System.Serializable]
public class SpecialAttackConfigData
{
    public CameraTransform _targetCamera;
    public float _holdPositionTime = 0.5f;
    public float _maxVel = 0.3f;
    public float _acceleration = 1.5f;
    public float _deceleration = 1.5f;

    public float HoldPositionTime { get { return _holdPositionTime; } }
    public float MaxVel { get { return _maxVel; } }
    public float Acceleration { get { return _acceleration; } }
    public float Deceleration { get { return _deceleration; } }

    public CameraTransform TargetCamera{get{return _targetCamera;}} 
}

[System.Serializable]
public class SpecialAttackCameraBehaviour : ICameraBehaviour
{

    public enum SpecialAttackConfig {SPECIAL_ATTACK_LVL_1,SPECIAL_ATTACK_LVL_2,SPECIAL_ATTACK_LVL_3};

    public SpecialAttackConfigData _specialAttackLvl1;
    public SpecialAttackConfigData _specialAttackLvl2;
    public SpecialAttackConfigData _specialAttackLvl3;

    /// <summary>
    /// Gates all of Update. It is set only by Start(config) and cleared either when the return
    /// finishes or by StopBehaviour.
    /// </summary>
    bool _active;

    /// <summary>
    /// Pose captured on the first active Update, with the global offset applied. It is restored
    /// exactly when the return ends.
    /// </summary>
    Vector3 _originalPosition;
    Vector3 _originalEye;

    /// <summary>
    /// Phase flags: hold runs first, then moveBack. While _saveInitialPosition is false, the pose
    /// still has to be captured.
    /// </summary>
    bool _saveInitialPosition;
    bool _holdPosition;
    bool _moveBack;

    /// <summary>
    /// _holdTimer counts down from HoldPositionTime; _moveBackTimer counts up from zero to
    /// _totalTime.
    /// </summary>
    float _holdTimer;
    float _moveBackTimer;

    float _t1;//Time accelerating
    float _t2;//Time constant velocity
    float _t3;//Time slowing down
    float _totalTime;//Total Time to travel
    float _s1;//Distance accelerating
    float _s2;//Distance constant velocity
    float _s3;//Distance slowing down

    /// <summary>
    /// Degrees added to each target point's angle around the enemy.
    /// </summary>
    float _angleCombat;

    //camera circle around enemy
    Vector3 _enemyPosition;

    SpecialAttackConfigData _config;

    CameraController _cameraController;

    /// <summary>
    /// Ignored while a move is running or when the preset has no target camera. Otherwise it resets
    /// to the hold phase and leaves pose capture to the next Update.
    /// </summary>
    public void Start(SpecialAttackConfigData config) 
    {
        if (!_active && config.TargetCamera != null)
        {

            _config = config;

            _holdTimer = _config.HoldPositionTime;
            _holdPosition = true;            
            _saveInitialPosition = false;
            _moveBack = false;
            _active = true;
        }
    }

    public void Start(SpecialAttackConfig id,float angle,Vector3 enemyPosition,CameraController cameraController)
    {
        // The context is stored before the preset is chosen. It is therefore overwritten even when
        // the preset Start ignores the call because a move is active.
        _angleCombat = angle;
        _enemyPosition = enemyPosition;
        _cameraController = cameraController;
        switch(id)
        {
            case SpecialAttackConfig.SPECIAL_ATTACK_LVL_1:
                Start(_specialAttackLvl1);
            break;
            case SpecialAttackConfig.SPECIAL_ATTACK_LVL_2:
                Start(_specialAttackLvl2);
            break;
            case SpecialAttackConfig.SPECIAL_ATTACK_LVL_3:
                Start(_specialAttackLvl3);
            break;
        }
    }
    
    public void Update(CameraTransform localTransform,CameraTransform globalTransform)
    {
        
        if (_active)
        {

            // If the incoming pose lacks the global offset, the controller applies it. This keeps
            // the saved pose in the same space as the target poses built below.
            if (!_saveInitialPosition)
            {
                _saveInitialPosition = true;
                if (globalTransform.HasGlobalOffset)
                {
                    _originalPosition = globalTransform.Position;
                    _originalEye = globalTransform.Eye;
                }
                else
                {
                    _originalPosition = _cameraController.ApplyGlobalOffset(globalTransform.Position);
                    _originalEye = _cameraController.ApplyGlobalOffset(globalTransform.Eye);
                    globalTransform.HasGlobalOffset = true;
                }
                
            }

            // This block runs before the hold block, so the first return step happens on the frame
            // after the hold ends.
            if (_moveBack)
            {
                _moveBackTimer += Time.deltaTime;

                if (_moveBackTimer >= _totalTime)
                {
                    // On arrival all phase flags clear, so the next Start captures a fresh pose.
                    _moveBackTimer = 0.0f;
                    _moveBack = false;
                    _saveInitialPosition = false;
                    _active = false;

                    globalTransform.Position = _originalPosition; 
                    globalTransform.Eye = _originalEye;
                    globalTransform.HasGlobalOffset = true;
     
                }
                else
                {
                    // augmentedDistance is progress along the return: 0 at the target pose and 1
                    // at the saved pose. The three branches integrate the accelerate, cruise and
                    // brake phases, whose distances s1+s2+s3 add up to 1.
                    float t = 0.0f;
                    float augmentedDistance = 0.0f;

                    if (_moveBackTimer < _t1)
                    {//Accelerate
                        t = _moveBackTimer;
                       
                        augmentedDistance =  _config.Acceleration * t * t / 2.0f;
                     
                     }
                     else if (_moveBackTimer < _t1 + _t2)
                     {//Constant Velocity
                        t = _moveBackTimer - _t1;
                        
                        augmentedDistance = _s1 + _config.MaxVel * t;
                     }
                     else
                     {//Slow Down Acceleration
                        t = _moveBackTimer - _t1 - _t2;
                       
                        augmentedDistance =  _s1 + _s2 + _config.MaxVel * t - _config.Deceleration * t * t / 2.0f;
                     }
                   

                    // The target is rebuilt every frame from the current global offset and enemy
                    // context, so the return path follows them as they change.
                    CameraTransform targetTransform = _config.TargetCamera.Clone();
                    targetTransform.Position = _cameraController.ApplyGlobalOffset(targetTransform.Position);
                    targetTransform.Eye = _cameraController.ApplyGlobalOffset(targetTransform.Eye);
                    Vector3 targetCameraPosition = ConvertCameraTransformPositionToCurrentWorldPosition(targetTransform,true);
                    Vector3 targetCameraEye = ConvertCameraTransformPositionToCurrentWorldPosition(targetTransform,false);

                    // The eye slides linearly from the target eye to the saved eye, and Lerp
                    // clamps progress to 0..1. The camera's distance to the eye is interpolated
                    // the same way. The camera then sits along the direction from the eye toward
                    // the matching point on the line from the target position to the saved
                    // position.
                    Vector3 eyePoint = Vector3.Lerp(targetCameraEye, _originalEye, augmentedDistance);
                    float targetDistance = (targetCameraPosition - eyePoint).magnitude;
                    float originalDistance = (_originalPosition - eyePoint).magnitude;

                    float distanceToGo = targetDistance + (originalDistance - targetDistance) * augmentedDistance;

                    Vector3 originalDirection = _originalPosition - targetCameraPosition;

                    Vector3 oppositeDirection = targetCameraPosition + augmentedDistance * originalDirection - eyePoint;
                    oppositeDirection.Normalize();
 
                    globalTransform.Position = eyePoint + distanceToGo * oppositeDirection;
                    globalTransform.Eye = eyePoint;
                    globalTransform.HasGlobalOffset = true;
                }

            }

            // Every held frame rebuilds the target pose, so the camera tracks changes in the
            // offset, the enemy position and the combat angle during the hold.
            if(_holdPosition)
            {
                CameraTransform targetTransform = _config.TargetCamera.Clone();
                targetTransform.Position = _cameraController.ApplyGlobalOffset(targetTransform.Position);
                targetTransform.Eye = _cameraController.ApplyGlobalOffset(targetTransform.Eye);
                Vector3 eyePosition = ConvertCameraTransformPositionToCurrentWorldPosition(targetTransform,false);
                Vector3 position = ConvertCameraTransformPositionToCurrentWorldPosition(targetTransform,true);
                
                globalTransform.Position = position;
                globalTransform.Eye = eyePosition;
                globalTransform.HasGlobalOffset = true;

                _holdTimer -= Time.deltaTime;
                if (_holdTimer <= 0.0f)
                {  
                    _holdTimer = 0.0f;
                    _holdPosition = false;
                    _moveBack = true;

                    // Sets up the profile for a path of length 1. With the defaults (MaxVel 0.3,
                    // Acceleration and Deceleration 1.5): t1 = 0.2, s1 = 0.03, t3 = 0.2, s3 =
                    // 0.03, s2 = 0.94, t2 ≈ 3.133, and the total is about 3.533 seconds.
                    _t1 = _config.MaxVel / _config.Acceleration;
                    _s1 = _config.Acceleration * _t1 * _t1 / 2.0f;
                    _t3 = _config.MaxVel / _config.Deceleration;
                    _s3 = _config.MaxVel * _t3 - _config.Deceleration * _t3 * _t3 / 2.0f;
                    _s2 = 1.0f - _s3 - _s1;
                    _t2 = _s2 / _config.MaxVel;
                    _totalTime = _t1 + _t2 + _t3;

                    _moveBackTimer = 0.0f;
                }

            }

        }

    }

    public void StopBehaviour()
    {

        // Only clears _active. The phase flags and the saved pose stay as they are until the next
        // Start resets them.
        _active = false;
    }

    /// <summary>
    /// Places a point at radius from the enemy in the horizontal plane, at playerAngle degrees
    /// measured from +z toward +x, keeping p's height. A radius of zero or less falls back to p's
    /// horizontal distance from the enemy.
    /// </summary>
    Vector3 GetWayPoint(float playerAngle,Vector3 p,float radius)
    {
        float playerRadAngle = playerAngle * Mathf.Deg2Rad;
        
        if(radius <= 0.0f)
        {
            radius = Vector3.Distance(new Vector3(p.x,_enemyPosition.y,p.z),_enemyPosition);
        }
        
        float z = radius * Mathf.Cos(playerRadAngle);
        float x = radius * Mathf.Sin(playerRadAngle); 
        z += _enemyPosition.z;
        x += _enemyPosition.x;
        
        Vector3 expectedNewPlayerPosition = new Vector3(x,p.y,z);
        
        return expectedNewPlayerPosition;
    }
    
    /// <summary>
    /// Rotates the chosen point (Position or Eye) around the enemy by _angleCombat. Example: with
    /// the enemy at the origin, point (0,2,5) and angle 90, Atan2(0,5) = 0 and the new angle is 90.
    /// The radius is √29 ≈ 5.39, a straight-line distance that includes height, so the result is
    /// about (5.39, 2, 0).
    /// </summary>
    Vector3 ConvertCameraTransformPositionToCurrentWorldPosition(CameraTransform cameraTransform,bool isPosition)
    {
        Vector3 _playerPosition = Vector3.zero;
        
        if (isPosition)
        {
            _playerPosition = cameraTransform.Position;
        }
        else
        {
            _playerPosition = cameraTransform.Eye;
        }
        
        float radius = Vector3.Distance(_playerPosition,_enemyPosition);
        
        float playerAngle = Mathf.Atan2(_playerPosition.x - _enemyPosition.x,_playerPosition.z - _enemyPosition.z) * Mathf.Rad2Deg;
        
        playerAngle += _angleCombat;
        
        return GetWayPoint(playerAngle,_playerPosition,radius);
    }
}
