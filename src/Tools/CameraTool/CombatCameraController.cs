/*
 * A Unity component that sits beside a CameraController and drives it through a
 * CombatCameraConfig. Execute calls go straight to the current configuration, and the controller
 * is passed along where a behaviour needs it. Each frame Update has the configuration rebuild the
 * controller's local offsets, unless updating is disabled or paused. SetCameraConfig swaps
 * configurations and runs their Init, and Restart resets the current one and turns updating back
 * on.
 */
using UnityEngine;

[RequireComponent(typeof (CameraController))]
public class CombatCameraController : MonoBehaviour, ICombatCamera
{
    /// <summary>
    /// Used at Awake, and whenever SetCameraConfig receives null.
    /// </summary>
    public CombatCameraConfig _defaultCameraConfiguration;

    private CameraController _controller;

    private CombatCameraConfig _currentCameraConfiguration;
    private CombatTime _combatTime;

    private CameraTransform _currentCameraTransform;

    /// <summary>
    /// Update needs _pause false and _canUpdate true; Pause and Resume toggle the first, CanUpdate
    /// sets the second, and Restart sets both to running.
    /// </summary>
    private bool _pause = false;
    private bool _canUpdate = true;

    public CombatTime CombatTimeWrapper
    {
        get { return _combatTime; }
    }

    public CombatCameraConfig CurrentCameraConfiguration
    {
        get { return _currentCameraConfiguration; }
    }

    public bool CanUpdate
    {
        get { return _canUpdate; }
        set { _canUpdate = value; }
    }

    public void Awake()
    {
        _pause = false;
        _controller = GetComponent<CameraController>();
        // Awake does not run Init on the default configuration; only SetCameraConfig does, so the
        // shake delegates stay unhooked until it is called.
        _currentCameraConfiguration = _defaultCameraConfiguration;
        _currentCameraTransform = ScriptableObject.CreateInstance<CameraTransform>();
    }

    /// <summary>
    /// Null falls back to the default, and each call runs Init again, which adds the delegate
    /// handlers a second time when the same configuration is set twice.
    /// </summary>
    public void SetCameraConfig(CombatCameraConfig cameraConfiguration)
    {
        if (cameraConfiguration == null)
        {
            _currentCameraConfiguration = _defaultCameraConfiguration;
        }
        else
        {
            _currentCameraConfiguration = cameraConfiguration;
        }

        if (_currentCameraConfiguration !=null)
        {
            _currentCameraConfiguration.Init();
            _currentCameraTransform = _currentCameraConfiguration.GetCurrentCameraTransform();
        }
    }

    public void SetPerfectBreakControlPoints(Transform cpLeft1, Transform cpLeft2, Transform targetLeft, Transform eyeLeft, Transform cpRight1, Transform cpRight2, Transform targetRight, Transform eyeRight, Transform enemy)
    {
        _currentCameraConfiguration.SetPerfectBreakControlPoints(cpLeft1, cpLeft2, targetLeft, eyeLeft, cpRight1, cpRight2, targetRight, eyeRight, enemy);
    }

    #region Public methods

    public void Init(CombatTime combatTime)
    {
        _combatTime = combatTime;
    }

    public void Pause()
    {
        _pause = true;
    }

    public void Resume()
    {
        _pause = false;
    }

    /// <summary>
    /// When skipped, LocalTransform is not reset, so the controller keeps applying the last offsets
    /// instead of dropping them.
    /// </summary>
    public void Update()
    {
        if (_canUpdate)
        {
            if ((!_pause))
            {
                _currentCameraConfiguration.UpdateConfig(_controller);
            }
        }
    }

    #endregion

    #region ICombat Camera implementation

    public void ExecuteIdle(IdleCameraBehaviour.IdleConfig id)
    {
        _currentCameraConfiguration.ExecuteIdle(id);
    }

    public void ExecuteAttack(float angle, CombatEnums.Direction direction, AttackCameraBehaviour.AttackConfig id)
    {
        _currentCameraConfiguration.ExecuteAttack(angle, direction, id);
    }

    public void ExecuteShake(ShakeCameraBehaviour.ShakeConfig id)
    {
        _currentCameraConfiguration.ExecuteShake(id);
    }

    public void ExecuteDodge(float angle, DodgeCameraBehaviour.DodgeConfig id)
    {
        _currentCameraConfiguration.ExecuteDodge(angle, id);
    }

    public void ExecuteDodgeBack()
    {
        _currentCameraConfiguration.ExecuteDodgeBack();
    }

    public void ExecuteDamage(DamageCameraBehaiour.DamageConfig id)
    {
        _currentCameraConfiguration.ExecuteDamage(id);
    }

    public void ExecuteSpecial(SpecialAttackCameraBehaviour.SpecialAttackConfig id, float angle, Vector3 enemyPosition)
    {
        _currentCameraConfiguration.ExecuteSpecial(id, angle, enemyPosition, _controller);
    }

    public void ExecuteSpecialStop()
    {
        _currentCameraConfiguration.ExecuteSpecialStop();
    }

    public void ExecutePerfectBreak(float angle, PerfectBreakCameraBehaviour.PerfectBreakConfig id)
    {
        _currentCameraConfiguration.ExecutePerfectBreak(angle, id, _controller);
    }

    public void ExecutePerfectBreakStop()
    {
        _currentCameraConfiguration.ExecutePerfectBreakStop();
    }

    /// <summary>
    /// Clears the pause, stops every behaviour through the configuration, then re-enables updates.
    /// </summary>
    public void Restart()
    {
        _pause = false;
        _currentCameraConfiguration.Reset(_controller);
        _canUpdate = true;
    }

    /// <summary>
    /// Refreshes the cached transform from the configuration before returning it.
    /// </summary>
    public CameraTransform GetCurrentCameraTransform()
    {
        _currentCameraTransform = _currentCameraConfiguration.GetCurrentCameraTransform();
        return _currentCameraTransform;
    }

    public bool IsPerfectBreakCameraInitialized()
    {
        return _currentCameraConfiguration.IsPerfectBreakCameraInitialized();
    }

    #endregion
}
