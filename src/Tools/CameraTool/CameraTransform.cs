/*
 * Stores one camera pose as serialized fields: position, the eye point it looks at, rotation,
 * field of view, a roll tilt in radians, and a flag marking that the position already includes a
 * global offset. Forward and Right are derived from position and eye when read. Clone, Reset and
 * Approximately copy, clear and compare these values, and CameraController reads and tweens them
 * every frame.
 */
using System;
using UnityEngine;

public class CameraTransform : ScriptableObject
{
    #region Variables in editor

    [HideInInspector]
    public float _tilt;

    [HideInInspector]
    public float _fov;

    [HideInInspector]
    public Vector3 _position;

    [HideInInspector]
    public Vector3 _eye;

    [HideInInspector]
    public Quaternion _rotation;

    [HideInInspector]
    public bool _hasGlobalOffset;

    /// <summary>
    /// Only readable here; Clone does not copy it, so a clone keeps the default None.
    /// </summary>
    public CombatEnums.PlayerScreenPosition _playerScreenPosition = CombatEnums.PlayerScreenPosition.None;

    #endregion

    #region Properties

    public CombatEnums.PlayerScreenPosition PlayerScreenPosition
    {
        get { return _playerScreenPosition; }
    }

    public float Tilt
    {
        get { return _tilt; }
        set { _tilt = value; }
    }

    public float Fov
    {
        get { return _fov; }
        set { _fov = value; }
    }

    public Vector3 Position
    {
        get { return _position; }
        set { _position = value; }
    }

    public Quaternion Rotation
    {
        get { return _rotation; }
        set { _rotation = value; }
    }

    public Vector3 Eye
    {
        get { return _eye; }
        set { _eye = value; }
    }

    public bool HasGlobalOffset
    {
        get { return _hasGlobalOffset; }
        set { _hasGlobalOffset = value; }
    }

    /// <summary>
    /// Unit vector from position to eye; it is zero when the two points coincide, since Normalize
    /// returns zero for a near-zero vector.
    /// </summary>
    public Vector3 Forward
    {
        get
        {
            Vector3 vector = Eye - Position;
            vector.Normalize();
            return vector;
        }
    }

    /// <summary>
    /// Horizontal right axis from world up crossed with Forward; it is zero when looking straight
    /// up or down.
    /// </summary>
    public Vector3 Right
    {
        get
        {
            Vector3 vector = Vector3.Cross(Vector3.up, Forward);
            vector.Normalize();
            return vector;
        }
    }

    #endregion

    #region Public methods

    public CameraTransform()
    {
        Position = Vector3.zero;
        Eye = Vector3.zero;
        Rotation = Quaternion.identity;
    }

    public void Init(Transform transform, Vector3 eye, float fov)
    {
        Position = transform.position;
        Rotation = transform.rotation;
        Eye = eye;
        Fov = fov;
        // The local z euler angle is turned into radians, so 90 degrees becomes about 1.571,
        // matching the PI-based checks in CameraController.
        Tilt = transform.localRotation.eulerAngles.z*Mathf.Deg2Rad;
    }

    public void Reset()
    {
        Position = Vector3.zero;
        Eye = Vector3.zero;
        Rotation = Quaternion.identity;
        Fov = 0;
        Tilt = 0;
        HasGlobalOffset = false;
    }

    public static CameraTransform Create(Transform transform, Vector3 eye, float fov)
    {
        CameraTransform cameraTransform = new CameraTransform();
        cameraTransform.Init(transform, eye, fov);
        return cameraTransform;
    }

    /// <summary>
    /// Copies every pose field and the offset flag, but not PlayerScreenPosition.
    /// </summary>
    public CameraTransform Clone()
    {
        CameraTransform config = ScriptableObject.CreateInstance<CameraTransform>();

        config.Position = Position;
        config.Rotation = Rotation;
        config.Eye = Eye;
        config.Tilt = Tilt;
        config.Fov = Fov;
        config.HasGlobalOffset = HasGlobalOffset;

        return config;
    }

    /// <summary>
    /// Position, eye, fov and tilt must each lie within 0.0001; rotation and the offset flag are
    /// not compared.
    /// </summary>
    public bool Approximately(CameraTransform b)
    {
        float epsilon = 0.0001f;

        return Mathf.Abs(Position.x - b.Position.x) < epsilon &&
               Mathf.Abs(Position.y - b.Position.y) < epsilon &&
               Mathf.Abs(Position.z - b.Position.z) < epsilon &&
               Mathf.Abs(Eye.x - b.Eye.x) < epsilon &&
               Mathf.Abs(Eye.y - b.Eye.y) < epsilon &&
               Mathf.Abs(Eye.z - b.Eye.z) < epsilon &&
               Mathf.Abs(Fov - b.Fov) < epsilon &&
               Mathf.Abs(Tilt - b.Tilt) < epsilon;
    }

    #endregion
}
