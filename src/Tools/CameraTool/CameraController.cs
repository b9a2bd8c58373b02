/*
 * Drives a Unity camera from two CameraTransform records: GlobalTransform is the base pose and
 * LocalTransform holds per-frame offsets added on top of it. Each Update places the camera at the
 * global position and looks at the eye. It then adds the local position as a translation, shifts
 * the look target sideways and up by the local eye, rolls by the summed tilt, and applies the
 * global fov when it is positive. MoveToTransform starts a tween of GlobalTransform toward a
 * target, and the tween advances at the end of every Update; JumpToTransform sets the pose at once
 * and cancels any tween.
 */
using System;
using UnityEngine;

public class CameraController : MonoBehaviour
{
    #region Components

    private Camera _cameraComponent;

    #endregion

    #region Interpolation

    private CameraTransform _interpolateFrom;
    private CameraTransform _interpolateTo;
    private bool _doInterpolation;
    private bool _isInitialized;
    private Interpolation _interpolation;
    /// <summary>
    /// Starts at 1 so MovimentProgress reads as finished before any move has begun.
    /// </summary>
    private float _currentFactor = 1.0f;
    /// <summary>
    /// Extra fov reached at the middle of a move; 0 means a straight blend from start fov to target
    /// fov.
    /// </summary>
    private float _fovZoomOutIn;

    public Action EventEndMove;

    /// <summary>
    /// The factor last read from _interpolation: 0 right after MoveToTransform, and 1 or more once
    /// the move has ended.
    /// </summary>
    public float MovimentProgress
    {
        get { return _currentFactor; }
    }

    #endregion

    #region Transformations

    private GameObject _anchorObject;

    #endregion

    #region Properties

    public CameraTransform GlobalTransform { get; set; }
    public CameraTransform LocalTransform { get; set; }

    /// <summary>
    /// Each set destroys the previous anchor and parents a new empty object to value, which
    /// ApplyGlobalOffset then uses; with a null value the anchor sits at the scene root and
    /// positions pass through unchanged.
    /// </summary>
    public Transform GlobalOffset
    {
        set
        {
            if (_anchorObject != null)
                Destroy(_anchorObject);

            _anchorObject = new GameObject();
            _anchorObject.transform.parent = value;
        }
    }

    public bool IsInitialized
    {
        get { return _isInitialized; }
    }

    #endregion

    #region MonoBehavious methods

    public void Awake()
    {
        // Update reads both transforms, so they must exist before the first frame; IsInitialized
        // reports that this has run.
        LocalTransform = ScriptableObject.CreateInstance<CameraTransform>();
        GlobalTransform = ScriptableObject.CreateInstance<CameraTransform>();

        _cameraComponent = GetComponent<Camera>();
        _isInitialized = true;
    }

    #endregion

    #region Public methods

    public void MoveToTransform(CameraTransform globalTransform, Interpolation interpolation, float fovZoom)
    {
        SetMoveToTransform(globalTransform, interpolation, fovZoom);
    }

    public void MoveToTransform(CameraTransform globalTransform, Interpolation interpolation)
    {
        SetMoveToTransform(globalTransform, interpolation, 0);
    }

    private void SetMoveToTransform(CameraTransform globalTransform, Interpolation interpolation, float fovZoom)
    {
        // Both ends are cloned because InterpolateCamera rewrites GlobalTransform every frame, and
        // a caller may keep editing its target.
        _interpolateFrom = GlobalTransform.Clone();
        _interpolateTo = globalTransform.Clone();

        _currentFactor = 0.0f;
        _fovZoomOutIn = fovZoom;
        _interpolation = interpolation;
        _interpolation.Reset();

        // Tilt is in radians; when the ends differ by more than PI the target is moved a full turn
        // so the lerp takes the short way, e.g. from 0.2 to 6.0 the difference is 5.8, so the
        // target becomes 0.2 - (6.283 - 5.8) ≈ -0.283.
        float tiltAbsDiff = Mathf.Abs(_interpolateFrom.Tilt - _interpolateTo.Tilt);
        if (tiltAbsDiff > Mathf.PI)
        {
            if (_interpolateFrom.Tilt > _interpolateTo.Tilt)
            {
                _interpolateTo.Tilt = _interpolateFrom.Tilt + (Mathf.PI*2 - tiltAbsDiff);
            }
            else
            {
                _interpolateTo.Tilt = _interpolateFrom.Tilt - (Mathf.PI*2 - tiltAbsDiff);
            }
        }

        _doInterpolation = true;
    }

    public void JumpToTransform(CameraTransform globalTransform)
    {
        // Clearing the flag stops a running tween, so the new pose is not overwritten on the next
        // frame.
        GlobalTransform = globalTransform.Clone();
        _doInterpolation = false;
    }

    /// <summary>
    /// Places v in the anchor's local space and returns the resulting world position; with no
    /// anchor, v is returned as is.
    /// </summary>
    public Vector3 ApplyGlobalOffset(Vector3 v)
    {
        if (_anchorObject != null)
        {
            _anchorObject.transform.localPosition = v;
            return _anchorObject.transform.position;
        }

        return v;
    }

    #endregion

    #region MonoBehaviours methods

    public void Update()
    {
        Vector3 position = ApplyGlobalOffset(GlobalTransform.Position);
        Vector3 eye = ApplyGlobalOffset(GlobalTransform.Eye);

        // A transform flagged as already offset uses its raw values instead of the anchored ones.
        if (GlobalTransform.HasGlobalOffset)
        {
            position = GlobalTransform.Position;
            eye = GlobalTransform.Eye;
        }

        transform.position = position;
        transform.LookAt(eye);
        // Translate works in the camera's own axes by default, so the local position moves the
        // camera relative to where it now faces.
        transform.Translate(LocalTransform.Position);

        // right is horizontal and perpendicular to the view; the local eye x slides the look
        // target along it, and the local eye y raises it in world up.
        Vector3 forward = eye - position;
        Vector3 right = Vector3.Cross(Vector3.up, forward);
        right.Normalize();

        eye += LocalTransform.Eye.x*right;
        eye.y += LocalTransform.Eye.y;

        transform.LookAt(eye);
        // Rolls around the view axis by the global plus local tilt, both in radians.
        transform.RotateAroundLocal(transform.forward, GlobalTransform.Tilt + LocalTransform.Tilt);

        // A fov of 0 or less leaves the camera's field of view alone; CameraTransform.Reset sets
        // it to 0.
        if (GlobalTransform.Fov > 0 && _cameraComponent.fieldOfView != GlobalTransform.Fov)
        {
            _cameraComponent.fieldOfView = GlobalTransform.Fov;
        }

        // The tween runs after the pose has been applied, so its new values show on the next
        // frame.
        InterpolateCamera();
    }

    #endregion

    private void InterpolateCamera()
    {
        if (_doInterpolation)
        {
            // Each lerp uses the factor read on the previous frame, so the first frame of a move
            // shows the start pose.
            GlobalTransform.Position = Vector3.Lerp(_interpolateFrom.Position, _interpolateTo.Position, _currentFactor);


            if (_interpolateTo.HasGlobalOffset)
            {
                GlobalTransform.HasGlobalOffset = true;
            }

            GlobalTransform.Eye = Vector3.Lerp(_interpolateFrom.Eye, _interpolateTo.Eye, _currentFactor);

            // With a zoom amount, fov goes from start to start+zoom over the first half and then
            // to the target; e.g. from 60 to 50 with zoom 10, factor 0.25 gives lerp(60,70,0.5)=65
            // and factor 0.75 gives lerp(70,50,0.5)=60.
            if (_fovZoomOutIn != 0)
            {
                if (_currentFactor <= 0.5f)
                {
                    GlobalTransform.Fov = Mathf.Lerp(_interpolateFrom.Fov, _interpolateFrom.Fov + _fovZoomOutIn,
                        _currentFactor*2);
                }
                else
                {
                    GlobalTransform.Fov = Mathf.Lerp(_interpolateFrom.Fov + _fovZoomOutIn, _interpolateTo.Fov,
                        (_currentFactor - 0.5f)*2);
                }
            }
            else
            {
                GlobalTransform.Fov = Mathf.Lerp(_interpolateFrom.Fov, _interpolateTo.Fov, _currentFactor);
            }

            GlobalTransform.Tilt = Mathf.Lerp(_interpolateFrom.Tilt, _interpolateTo.Tilt, _currentFactor);

            _currentFactor = _interpolation.Current();

            // On reaching 1, the exact target is copied in, which removes any shortfall left by
            // the last lerp, and EventEndMove is raised once.
            if (_currentFactor >= 1)
            {
                _doInterpolation = false;
                JumpToTransform(_interpolateTo);

                if (EventEndMove != null)
                    EventEndMove();
            }
        }
    }
}
