/*
 * Defines the attack camera nudge and the ScriptableObject that groups all the combat camera
 * behaviours. AttackCameraBehaviour turns an attack into a keyframed distance-over-time curve
 * anchored at Time.time. Each Update samples that curve and adds the result to the local eye along
 * an angle. CombatCameraConfig hooks the attack-end and damage-start events to the shake behaviour
 * and forwards each Execute call to its behaviour. Every frame it zeroes the controller's
 * LocalTransform before the behaviours add their offsets, and while a perfect break runs only that
 * behaviour updates. Init must run before an attack with a back shake ends, because that event is
 * raised without a null check.
 */
using System;
using UnityEngine;

#region AttackConfig

/// <summary>
/// Tuning for one kind of attack; times are in seconds, matching Time.time, and distances are in
/// eye-offset units.
/// </summary>
[Serializable]
public class AttackConfigData
{
    public float _moveDistance = 0.5f;
    public float _moveTime = 0.3f;
    public float _waitTime = 0.0f;
    public float _moveBackDistance = 0.1f;
    public float _moveBackTime = 0.2f;
    /// <summary>
    /// Scales the relax return phases; 1 leaves them unchanged.
    /// </summary>
    public float _backTimeMultiFactor = 1f;
    /// <summary>
    /// NONE means no shake is scheduled when the attack starts.
    /// </summary>
    public ShakeCameraBehaviour.ShakeConfig _backShake;

    public float MoveDistance
    {
        get { return _moveDistance; }
    }

    public float MoveTime
    {
        get { return _moveTime; }
    }

    public float WaitTime
    {
        get { return _waitTime; }
    }

    public float MoveBackDistance
    {
        get { return _moveBackDistance; }
    }

    public float MoveBackTime
    {
        get { return _moveBackTime; }
    }

    public float BackTimeMultiFactor
    {
        get { return _backTimeMultiFactor; }
    }

    public ShakeCameraBehaviour.ShakeConfig BackShake
    {
        get { return _backShake; }
    }
}

[Serializable]
public class AttackCameraBehaviour : ICameraBehaviour
{
    public enum AttackConfig
    {
        FIRST_ATTACK,
        REGULAR_ATTACK,
        ENEMY_ATTACK,
        ENEMY_BLOCKED
    }

    public AttackConfigData _firstAttack;
    public AttackConfigData _regularAttack;
    public AttackConfigData _enemyAttack;
    public AttackConfigData _enemyBlocked;

    /// <summary>
    /// Raised once with the config's BackShake when the scheduled time passes;
    /// CombatCameraConfig.Init points it at the shake behaviour.
    /// </summary>
    public delegate void AttackEnd(ShakeCameraBehaviour.ShakeConfig shake);
    public AttackEnd AttackEndDelegate;

    private float _moveBackTime = 0;
    private float _moveBackDistance = 0;
    /// <summary>
    /// Last sampled curve value; a same-direction attack and the fast return both start from it, so
    /// the camera does not jump.
    /// </summary>
    private float _currentDistance = 0;
    private float _waitTime = 0;
    private float _moveDistance = 0;

    private float _moveTime = 0;

    // for fluid effect during combos (too small for checking relax because of animation root motion)
    private float _moveTimeRelax = 0.6f;
    private float _moveBackTimeRelax = 0.4f;

    private float _moveAngle = 0;
    private CombatEnums.Direction _direction;
    private AnimationCurve _moveCurve;

    private bool _active = false;

    private bool _blockShake = false;
    private float _blockShakeStartTime = 0.0f;
    private ShakeCameraBehaviour.ShakeConfig _shakeType;

    /// <summary>
    /// A direction change while active stores the new attack here, and it plays once the fast
    /// return curve ends.
    /// </summary>
    private bool _processQueuedAngle = false;
    private float _queuedMoveAngle = 0;
    private CombatEnums.Direction _queuedDirection;
    private AttackConfigData _queuedConfig;

    public void Start(float angle, CombatEnums.Direction direction, AttackConfig id)
    {
        // An id outside these four cases starts nothing.
        switch (id)
        {
            case AttackConfig.FIRST_ATTACK:
                Start(angle, direction, _firstAttack);
                break;
            case AttackConfig.REGULAR_ATTACK:
                Start(angle, direction, _regularAttack);
                break;
            case AttackConfig.ENEMY_ATTACK:
                Start(angle, direction, _enemyAttack);
                break;
            case AttackConfig.ENEMY_BLOCKED:
                Start(angle, direction, _enemyBlocked);
                break;
        }
    }

    public void Start(float angle, CombatEnums.Direction direction, AttackConfigData config)
    {
        // While active, a different direction queues the attack and pulls the camera quickly back
        // to 0, while the same direction replaces the curve with one that continues from the
        // current distance.
        if (_active)
        {
            if (_direction != direction)
            {
                QueueAttack(angle, direction, config);
                CreateFastBackAnimationCurve();
            }
            else
            {
                // space left for stepping back before going to the next attack
                float moveDistanceLeft = Mathf.Clamp((config.MoveDistance - _currentDistance), 0, config.MoveDistance);
                // E.g. MoveDistance 0.5 with the current distance at 0.2 leaves 0.3, a ratio of
                // 0.6, so the move takes 0.3/2*0.6 = 0.09 s; a negative current distance (mid
                // step-back) clamps to the full move, a ratio of 1.
                float remainingPercentOfOneMoveAndWait = moveDistanceLeft/config.MoveDistance;
                
                _moveDistance = config.MoveDistance;
                _moveTime = (config.MoveTime / 2) * remainingPercentOfOneMoveAndWait;
                _moveBackTime = (config.MoveBackTime / 2);
                _moveBackDistance = config.MoveBackDistance;
                _waitTime = config.WaitTime;
                
                // for fluid effect during combos
                _moveTimeRelax = config.MoveTime;
                _moveBackTimeRelax = _moveBackTime*config.BackTimeMultiFactor;

                _moveAngle = angle;

                CreateAnimationCurveReaction();
            }
        }
        else
        {
            // Fresh start: move and move-back times are half the configured values, and the relax
            // move time equals the halved move time, unlike the combo branch above, which uses the
            // full MoveTime.
            _direction = direction;
            _moveDistance = config.MoveDistance;
            _moveTime = (config.MoveTime / 2);
            _moveBackTime = (config.MoveBackTime / 2);
            _moveBackDistance = config.MoveBackDistance;
            _waitTime = config.WaitTime;
            _moveTimeRelax = _moveTime;
            _moveBackTimeRelax = _moveBackTime*config.BackTimeMultiFactor;

            _moveAngle = angle;

            // A queued attack skips the backward wind-up and moves straight from the current
            // distance, which the fast return has brought to about 0.
            if (_processQueuedAngle)
            {
                _processQueuedAngle = false;
                CreateAnimationCurveReaction();
            }
            else
            {
                CreateAnimationCurve();
            }
        }

        // The shake fires after the move-back and move phases, e.g. 0.1 + 0.15 = 0.25 s after
        // Start with the default times.
        if (config.BackShake != ShakeCameraBehaviour.ShakeConfig.NONE)
        {
            _blockShake = true;
            _blockShakeStartTime = Time.time + _moveBackTime + _moveTime;
            _shakeType = config.BackShake;
        }

        _active = true;
    }

    /// <summary>
    /// Adds distance*sin(angle) to the eye x and distance*cos(angle) to the eye y, with the angle
    /// in degrees, so 0 nudges up and 90 nudges right; e.g. 0.5 at 30 degrees gives x 0.25 and y ≈
    /// 0.433.
    /// </summary>
    public void Update(CameraTransform localTransform, CameraTransform globalTransform)
    {
        if (_active)
        {
            _currentDistance = _moveCurve.Evaluate(Time.time);

            float radAngle = Mathf.Deg2Rad*_moveAngle;
            float x = _currentDistance*Mathf.Sin(radAngle);
            float z = _currentDistance*Mathf.Cos(radAngle);

            Vector3 vector = localTransform.Eye;
            vector.x += x;
            vector.y += z;
            localTransform.Eye = vector;

            // The move ends after the last keyframe; with _active already cleared, a queued attack
            // takes the fresh-start path in Start.
            if (Time.time > _moveCurve[_moveCurve.length - 1].time)
            {
                _active = false;
                _currentDistance = 0;

                if (_processQueuedAngle)
                {
                    Start(_queuedMoveAngle, _queuedDirection, _queuedConfig);
                }
            }

            // The shake check only runs while active, and AttackEndDelegate needs a subscriber at
            // this point.
            if (_blockShake)
            {
                if (Time.time > _blockShakeStartTime)
                {
                    AttackEndDelegate(_shakeType);
                    _blockShake = false;
                    _blockShakeStartTime = 0;
                }
            }
        }
    }

    private void QueueAttack(float angle, CombatEnums.Direction direction, AttackConfigData config)
    {
        _processQueuedAngle = true;
        _queuedMoveAngle = angle;
        _queuedDirection = direction;
        _queuedConfig = config;
    }

    /// <summary>
    /// Phases: ease back to -MoveBackDistance, ease forward to MoveDistance, hold for WaitTime,
    /// ease back to -MoveBackDistance over both relax times, then settle to 0; with the defaults
    /// these take 0.1, 0.25, 0, 0.25 and 0.1 s.
    /// </summary>
    private void CreateAnimationCurve()
    {
        float time = Time.time;
       
        // for fluid effect during combos
        AnimationCurve moveBackStartCurve = AnimationCurve.EaseInOut(time, 0, time + _moveBackTime, -_moveBackDistance);
        time += _moveBackTime;
        AnimationCurve moveForwardCurve = AnimationCurve.EaseInOut(time, -_moveBackDistance, time + _moveTime + _moveBackTime, _moveDistance);
        time += _moveTime + _moveBackTime;
        AnimationCurve delayTravelCurve = AnimationCurve.Linear(time, _moveDistance, time + _waitTime, _moveDistance);
        time += _waitTime;
        AnimationCurve backToStartCurve = AnimationCurve.EaseInOut(time, _moveDistance, time + _moveTimeRelax + _moveBackTimeRelax, -_moveBackDistance);
        time += _moveTimeRelax + _moveBackTimeRelax;
        AnimationCurve backToBaseCurve = AnimationCurve.EaseInOut(time, -_moveBackDistance, time + _moveBackTimeRelax, 0);

        // Adjacent segments share a boundary time, and AddKey refuses a second key at a time that
        // already has one, so each boundary keeps the earlier segment's key.
        _moveCurve = new AnimationCurve(moveBackStartCurve.keys);

        foreach (Keyframe key in moveForwardCurve.keys)
        {
            _moveCurve.AddKey(key);
        }

        foreach (Keyframe key in delayTravelCurve.keys)
        {
            _moveCurve.AddKey(key);
        }

        foreach (Keyframe key in backToStartCurve.keys)
        {
            _moveCurve.AddKey(key);
        }

        foreach (Keyframe key in backToBaseCurve.keys)
        {
            _moveCurve.AddKey(key);
        }
    }

    /// <summary>
    /// Like CreateAnimationCurve, but the first phase is a straight line from the current distance
    /// to MoveDistance over the move time, with no step back.
    /// </summary>
    private void CreateAnimationCurveReaction()
    {
        float time = Time.time;

        // for fluid effect during combos
        AnimationCurve moveFromCurrentCurve = AnimationCurve.Linear(time, _currentDistance, time + _moveTime, _moveDistance);
        time += _moveTime;
        AnimationCurve delayTravelCurve = AnimationCurve.Linear(time, _moveDistance, time + _waitTime, _moveDistance);
        time += _waitTime;
        AnimationCurve backToStartCurve = AnimationCurve.EaseInOut(time, _moveDistance, time + _moveTimeRelax + _moveBackTimeRelax, -_moveBackDistance);
        time += _moveTimeRelax + _moveBackTimeRelax;
        AnimationCurve backToBaseCurve = AnimationCurve.EaseInOut(time, -_moveBackDistance, time + _moveBackTimeRelax, 0);

        _moveCurve = new AnimationCurve(moveFromCurrentCurve.keys);

        foreach (Keyframe key in delayTravelCurve.keys)
        {
            _moveCurve.AddKey(key);
        }

        foreach (Keyframe key in backToStartCurve.keys)
        {
            _moveCurve.AddKey(key);
        }

        foreach (Keyframe key in backToBaseCurve.keys)
        {
            _moveCurve.AddKey(key);
        }
    }

    /// <summary>
    /// Returns linearly to 0 over a share of the move time in proportion to the distance left, e.g.
    /// 0.25 of 0.5 with a move time of 0.15 takes 0.075 s.
    /// </summary>
    private void CreateFastBackAnimationCurve()
    {
        float time = Time.time;
        _moveCurve = AnimationCurve.Linear(time, _currentDistance, time + (_moveTime*(_currentDistance/_moveDistance)), 0);
    }

    #region Works-with-every-behaviour methods

    /// <summary>
    /// Only clears the active flag; the curve, any queued attack and any pending shake stay stored
    /// but are no longer processed.
    /// </summary>
    public void StopBehaviour()
    {
        _active = false;
    }

    #endregion
}

#endregion

#region CombatCameraConfig

[Serializable]
public class CombatCameraConfig : ScriptableObject, ICombatCameraConfig
{
    public IdleCameraBehaviour _idleCamera;
    public AttackCameraBehaviour _attackCamera;
    public ShakeCameraBehaviour _shakeCamera;
    public DodgeCameraBehaviour _dodgeCamera;
    public DamageCameraBehaiour _damageCamera;
    public SpecialAttackCameraBehaviour _specialCamera;
    public PerfectBreakCameraBehaviour _perfectBreakCamera;

    /// <summary>
    /// Cached transform, seeded from a clone of the left perfect break's initial camera and
    /// replaced once the perfect break behaviour reports one.
    /// </summary>
    private CameraTransform _currentCameraTransform;

    /// <summary>
    /// Each call adds the handlers again, so calling Init twice starts every shake twice.
    /// </summary>
    public void Init()
    {
        _attackCamera.AttackEndDelegate += _shakeCamera.Start;
        _damageCamera.DamageStartedDelegate += _shakeCamera.Start;
        _perfectBreakCamera.Initialized = false;
        _currentCameraTransform = _perfectBreakCamera.PerfectBreakLeft.InitialCamera.Clone();
    }

    public void SetPerfectBreakControlPoints(Transform cpLeft1, Transform cpLeft2, Transform targetLeft, Transform eyeLeft, Transform cpRight1, Transform cpRight2, Transform targetRight, Transform eyeRight, Transform enemy)
    {
		_perfectBreakCamera.SetControlPoints(cpLeft1, cpLeft2, targetLeft, eyeLeft, cpRight1, cpRight2, targetRight, eyeRight, enemy);
    }

    #region ICombatCameraConfig implementation

    public void ExecuteIdle(IdleCameraBehaviour.IdleConfig id)
    {
        _idleCamera.Start(id);
    }

    public void ExecuteAttack(float angle, CombatEnums.Direction direction, AttackCameraBehaviour.AttackConfig id)
    {
        _attackCamera.Start(angle, direction, id);
    }

    public void ExecuteShake(ShakeCameraBehaviour.ShakeConfig id)
    {
        _shakeCamera.Start(id);
    }

    public void ExecuteDodge(float angle, DodgeCameraBehaviour.DodgeConfig id)
    {
        _dodgeCamera.Start(angle, id);
    }

    public void ExecuteDodgeBack()
    {
        _dodgeCamera.Stop();
    }

    public void ExecuteDamage(DamageCameraBehaiour.DamageConfig id)
    {
        _damageCamera.Start(id);
    }

    public void ExecuteSpecial(SpecialAttackCameraBehaviour.SpecialAttackConfig id, float angle, Vector3 enemyPosition, CameraController cameraController)
    {
        _specialCamera.Start(id, angle, enemyPosition, cameraController);
    }

    public void ExecuteSpecialStop()
    {
        _specialCamera.StopBehaviour();
    }

    /// <summary>
    /// Stops the dodge, special, damage and attack behaviours, then picks the left config for
    /// MOVE_LEFT and the right config for any other id.
    /// </summary>
    public void ExecutePerfectBreak(float angle, PerfectBreakCameraBehaviour.PerfectBreakConfig id, CameraController controller)
    {
        _dodgeCamera.StopBehaviour();
        _specialCamera.StopBehaviour();
        _damageCamera.StopBehaviour();
        _attackCamera.StopBehaviour();

        if (id == PerfectBreakCameraBehaviour.PerfectBreakConfig.MOVE_LEFT)
        {
            _perfectBreakCamera.SetConfig(_perfectBreakCamera.PerfectBreakLeft);
        }
        else
        {
            _perfectBreakCamera.SetConfig(_perfectBreakCamera.PerfectBreakRight);
        }

        _perfectBreakCamera.Start(angle, id, controller);
    }

    public void ExecutePerfectBreakStop()
    {
        _perfectBreakCamera.StopBehaviour();
    }

    /// <summary>
    /// LocalTransform is zeroed first, so every behaviour adds to a clean offset this frame; the
    /// perfect break behaviour always updates last, and it is the only one updated while it runs.
    /// </summary>
    public void UpdateConfig(CameraController _controller)
    {
        _controller.LocalTransform.Reset();

        if (!_perfectBreakCamera.IsRunning)
        {
            _idleCamera.Update(_controller.LocalTransform, _controller.GlobalTransform);
            _attackCamera.Update(_controller.LocalTransform, _controller.GlobalTransform);
            _shakeCamera.Update(_controller.LocalTransform, _controller.GlobalTransform);
            _dodgeCamera.Update(_controller.LocalTransform, _controller.GlobalTransform);
            _damageCamera.Update(_controller.LocalTransform, _controller.GlobalTransform);
            _specialCamera.Update(_controller.LocalTransform, _controller.GlobalTransform);
        }

        _perfectBreakCamera.Update(_controller.LocalTransform, _controller.GlobalTransform);
    }

    /// <summary>
    /// Stops all seven behaviours and re-seeds the cached transform as Init does, but leaves the
    /// delegate handlers hooked.
    /// </summary>
    public void Reset(CameraController _controller)
    {
        _controller.LocalTransform.Reset();
        _idleCamera.StopBehaviour();
        _attackCamera.StopBehaviour();
        _shakeCamera.StopBehaviour();
        _dodgeCamera.StopBehaviour();
        _damageCamera.StopBehaviour();
        _specialCamera.StopBehaviour();
        _perfectBreakCamera.StopBehaviour();
        _perfectBreakCamera.Initialized = false;
        _currentCameraTransform = _perfectBreakCamera.PerfectBreakLeft.InitialCamera.Clone();
    }

    /// <summary>
    /// Returns the perfect break behaviour's current transform when it has one; otherwise it
    /// returns the last cached value.
    /// </summary>
    public CameraTransform GetCurrentCameraTransform()
    {
        if (_perfectBreakCamera.CurrentCameraTransform != null)
        {
            _currentCameraTransform = _perfectBreakCamera.CurrentCameraTransform;
        }

        return _currentCameraTransform;
    }

    public bool IsPerfectBreakCameraInitialized()
    {
        return _perfectBreakCamera.Initialized;
    }

    #endregion
}

#endregion
