/*
 * Runs a directional dodge as a small inner state machine driven by Dodge, Update and
 * InterruptState. A press in Start stores the direction and moves to In. Update then picks an
 * entry clip and camera move from the direction and the player's screen side, and waits in Hold
 * for a short or long time depending on whether the button is still held. It plays the exit clip
 * in Out and, after an override delay in Finished, returns to idle. Meanwhile _isDodgeActive marks
 * the window in which IsDodgeActive reports attacks as avoided.
 */
using UnityEngine;

public class PlayerStateDodge : PlayerController.State
{
    /// <summary>
    /// Steps run in declaration order. Start waits for a press, while In and Out each last a single
    /// Update.
    /// </summary>
    enum DodgeStates
    {        
        Start = 0,
        In,
        Hold,
        Out,
        Finished
    }
    private PlayerCombatData.DodgeData _dodgeData;
    private DodgeStates _dodgeState;
    private CombatEnums.DodgeDirection _dodgeDirection;
    /// <summary>
    /// Time spent in Hold after the entry clip stopped, counted with
    /// CombatTimeWrapper.RealDeltaTime.
    /// </summary>
    private float _dodgeHoldCurTime;
    /// <summary>
    /// Follows the button while in Hold: true selects DodgeHoldMaxTime and false selects
    /// DodgeHoldMinTime.
    /// </summary>
    private bool _dodgeHold;
    /// <summary>
    /// Time spent in Finished; once it reaches DodgeOverrideTime, the state returns to idle.
    /// </summary>
    private float _dodgeOverrideCurTime;
    //dodge active flag
    private bool _isDodgeActive;
    /// <summary>
    /// Reused for two windows: in Hold it delays activation, and in Finished it delays
    /// deactivation. It is reset to zero when Hold hands over to Out.
    /// </summary>
    private float _dodgeToleranceCurTime;

    public PlayerStateDodge()
    {

    }

    public override void OnEnterState()
    {
        _dodgeData = _owner.PlayerCombatData.Dodge;
        _dodgeState = DodgeStates.Start;
        _dodgeHoldCurTime = 0.0f;
        _dodgeOverrideCurTime = 0.0f;
        _isDodgeActive = false;
        _dodgeToleranceCurTime = 0.0f;
    }
    
    public override void OnExitState()
    {        
        // Leaving reports the dodge button as released, whatever step the dodge reached.
        if (_owner.EventDodgePressed != null)
        {
            _owner.EventDodgePressed(_dodgeDirection, false);
        }
        
        _dodgeHoldCurTime = 0.0f;
        _dodgeOverrideCurTime = 0.0f;
        _isDodgeActive = false;
        _dodgeToleranceCurTime = 0.0f;
    }

    /// <summary>
    /// Another state may replace this one in every step except In, and in Hold only after the entry
    /// clip has stopped playing.
    /// </summary>
    public override bool CanOverride()
    {
        bool canOverride = false;
        if (_dodgeState != DodgeStates.In)
        {
            if(_dodgeState == DodgeStates.Hold)
            {
                if(!_owner.AnimationUtil.IsPlaying())                    
                {
                    canOverride = true;
                }
            }
            else
            {
                canOverride = true;
            }
        }
        return canOverride;        
    }

    public override void Update()
    {
        AnimationClip dodgeAnim = null;
        // Camera turn in degrees: -90 for a left dodge, switched to 90 below for a right one.
        float cameraDir = -90.0f;
        switch(_dodgeState)
        {
            case DodgeStates.In:
                //animation logic    
                switch(_dodgeDirection)
                {
                    case CombatEnums.DodgeDirection.Left:
                        // A dodge toward the side the player stands on, or from the center, uses
                        // the short clip and a camera move. A dodge across the screen uses the
                        // wide clip and a camera rotation; for example, a Left dodge at screen
                        // position Right plays DodgeWideLeftInAnim with ROTATE.
                        switch(_owner.PlayerScreenPosition)
                        {
                            case CombatEnums.PlayerScreenPosition.Left:
                                dodgeAnim = _dodgeData.DodgeShortLeftInAnim;
                                _owner.CombatCamera.ExecuteDodge(cameraDir, DodgeCameraBehaviour.DodgeConfig.MOVE);
                                break;
                            case CombatEnums.PlayerScreenPosition.Right:
                                dodgeAnim = _dodgeData.DodgeWideLeftInAnim;
                                _owner.CombatCamera.ExecuteDodge(cameraDir, DodgeCameraBehaviour.DodgeConfig.ROTATE);
                                break;
                            case CombatEnums.PlayerScreenPosition.Center:
                                dodgeAnim = _dodgeData.DodgeShortLeftInAnim;
                                _owner.CombatCamera.ExecuteDodge(cameraDir, DodgeCameraBehaviour.DodgeConfig.MOVE);
                                break;
                        }
                        break;
                    case CombatEnums.DodgeDirection.Right:
                        cameraDir = 90.0f;
                        switch (_owner.PlayerScreenPosition)
                        {
                            case CombatEnums.PlayerScreenPosition.Left:
                                dodgeAnim = _dodgeData.DodgeWideRightInAnim;
                                _owner.CombatCamera.ExecuteDodge(cameraDir, DodgeCameraBehaviour.DodgeConfig.ROTATE);
                                break;
                            case CombatEnums.PlayerScreenPosition.Right:
                                dodgeAnim = _dodgeData.DodgeShortRightInAnim;
                                _owner.CombatCamera.ExecuteDodge(cameraDir, DodgeCameraBehaviour.DodgeConfig.MOVE);
                                break;
                            case CombatEnums.PlayerScreenPosition.Center:
                                dodgeAnim = _dodgeData.DodgeShortRightInAnim;
                                _owner.CombatCamera.ExecuteDodge(cameraDir, DodgeCameraBehaviour.DodgeConfig.MOVE);
                                break;
                        }
                        break;
                }
                // The blend is half of DodgeInTime, for example 0.2 for an entry time of 0.4. In
                // lasts one Update: the next frame already runs Hold.
                _owner.AnimationUtil.CrossFade(dodgeAnim, _dodgeData.DodgeInTime, _dodgeData.DodgeInTime*0.5f);
                _dodgeState = DodgeStates.Hold;
                _owner.SoundController.OnDodge();
                break;
            case DodgeStates.Hold:
                // While the entry clip plays, activation is pending; once it has stopped, the hold
                // timer runs instead.
                if (!_owner.AnimationUtil.IsPlaying())
                {
                    float dodgeTime = 0.0f;

                    if (!_dodgeHold)
                    {
                        dodgeTime = _dodgeData.DodgeHoldMinTime;
                    }
                    else
                    {
                        dodgeTime = _dodgeData.DodgeHoldMaxTime;
                    }

                    // Example: with DodgeHoldMinTime 0.3 and the button released, Hold ends after
                    // about 0.3 of real time counted from when the entry clip stopped.
                    if (_dodgeHoldCurTime < dodgeTime)
                    {
                        _dodgeHoldCurTime += _owner.CombatTimeWrapper.RealDeltaTime;
                    }
                    else
                    {
                        //we start the tolerance time for leaving dodge pose
                        _dodgeToleranceCurTime = 0.0f;
                        _dodgeState = DodgeStates.Out;
                    }
                }
                else
                {
                    //if we are on hold and the dodge is still not active, we wait for tolerance time to end
                    if (!_isDodgeActive)
                    {
                        // The dodge becomes active DodgeInTolerance before the entry time runs
                        // out; with DodgeInTime 0.5 and DodgeInTolerance 0.15, that is after 0.35.
                        // The counter only advances while the entry clip is still playing.
                        if (_dodgeToleranceCurTime < (_dodgeData.DodgeInTime - _dodgeData.DodgeInTolerance))
                        {
                            _dodgeToleranceCurTime += _owner.CombatTimeWrapper.RealDeltaTime;
                        }
                        else
                        {
                            _isDodgeActive = true;
                        }
                    }
                }
                break;
            case DodgeStates.Out:
                //animation logic
                switch(_dodgeDirection)
                {
                    // The exit clip follows the same short or wide choice as the entry clip.
                    case CombatEnums.DodgeDirection.Left:
                        switch(_owner.PlayerScreenPosition)
                        {
                            case CombatEnums.PlayerScreenPosition.Left:
                                dodgeAnim = _dodgeData.DodgeShortLeftOutAnim;
                                break;
                            case CombatEnums.PlayerScreenPosition.Right:
                                dodgeAnim = _dodgeData.DodgeWideLeftOutAnim;
                                break;
                            case CombatEnums.PlayerScreenPosition.Center:
                                dodgeAnim = _dodgeData.DodgeShortLeftOutAnim;
                                break;
                        }
                        break;
                    case CombatEnums.DodgeDirection.Right:
                        switch (_owner.PlayerScreenPosition)
                        {
                            case CombatEnums.PlayerScreenPosition.Left:
                                dodgeAnim = _dodgeData.DodgeWideRightOutAnim;
                                break;
                            case CombatEnums.PlayerScreenPosition.Right:
                                dodgeAnim = _dodgeData.DodgeShortRightOutAnim;
                                break;
                            case CombatEnums.PlayerScreenPosition.Center:
                                dodgeAnim = _dodgeData.DodgeShortRightOutAnim;
                                break;
                        }
                        break;                        
                }
                // The camera is sent back as the exit clip starts; the exit blend is a tenth of
                // DodgeOutTime.
                _owner.CombatCamera.ExecuteDodgeBack();

                _owner.AnimationUtil.CrossFade(dodgeAnim, _dodgeData.DodgeOutTime, _dodgeData.DodgeOutTime*0.1f);
                _dodgeState = DodgeStates.Finished;

                break;

            case DodgeStates.Finished:
                //first the tolerance time from active to inactive
                if (_isDodgeActive)
                {
                    // After the exit starts, the dodge stays active for DodgeOutTolerance longer,
                    // counted from the zero set when Hold ended.
                    if (_dodgeToleranceCurTime < _dodgeData.DodgeOutTolerance)
                    {
                        _dodgeToleranceCurTime += _owner.CombatTimeWrapper.RealDeltaTime;
                    }
                    else
                    {
                        _isDodgeActive = false;
                    }
                }

                //we can override this state        
                if (_dodgeOverrideCurTime < _dodgeData.DodgeOverrideTime)
                {
                    _dodgeOverrideCurTime += _owner.CombatTimeWrapper.RealDeltaTime;
                }
                else
                {
                    // The return to idle depends only on DodgeOverrideTime; OnExitState clears the
                    // active flag in case the tolerance timer has not run out.
                    _fsm.SetNextState(_owner.StateIdle);
                }
                break;              
        }

    }

    /// <summary>
    /// Only counts while the window is open. Up and Down attacks are avoided by either dodge;
    /// Right, DownRight and UpLeft only by a right dodge; UpRight, DownLeft and Left only by a left
    /// dodge. Example: an attack from Left during a right dodge returns false.
    /// </summary>
    public override bool IsDodgeActive(CombatEnums.Direction attackDirection)
    {
        bool isDodgeActive = false;
        if(_isDodgeActive)
        {
            switch (attackDirection)
            {
                case CombatEnums.Direction.Up:
                case CombatEnums.Direction.Down:
                    isDodgeActive = true;
                    break;
                case CombatEnums.Direction.Right:
                case CombatEnums.Direction.DownRight:
                case CombatEnums.Direction.UpLeft:
                    if(_dodgeDirection == CombatEnums.DodgeDirection.Right)
                    {
                        isDodgeActive = true;
                    }
                    break;
                case CombatEnums.Direction.UpRight:
                case CombatEnums.Direction.DownLeft: 
                case CombatEnums.Direction.Left:
                    if(_dodgeDirection == CombatEnums.DodgeDirection.Left)
                    {
                        isDodgeActive = true;
                    }
                    break;
            }

        }
        
        return isDodgeActive;
    }

    public override void Dodge(CombatEnums.DodgeDirection dodgeDirection, bool pressed)
    {
        if (pressed)
        {
            // A dodge starts only from Start, so further presses during a dodge neither restart it
            // nor change its direction.
            if (_dodgeState == DodgeStates.Start)
            {
                _dodgeDirection = dodgeDirection;
                _dodgeState = DodgeStates.In;

                if (_owner.EventDodgePressed != null)
                {
                    _owner.EventDodgePressed(_dodgeDirection, true);
                }
            }

            // The hold flag changes only during Hold; presses and releases in other steps leave it
            // as it is.
            if (_dodgeState == DodgeStates.Hold)
            {
                _dodgeHold = true;                        
            }
        }
        else
        {
            if (_dodgeState == DodgeStates.Hold)
            {
                _dodgeHold = false;
            }
            
        }
    }

    public override void InterruptState()
    {
        // Only a dodge in Hold is cut short, moving to Out and sending the camera back. In any
        // other step, only the release event below fires.
        if( _dodgeState == DodgeStates.Hold )
        {
            _dodgeState = DodgeStates.Out;
            _owner.CombatCamera.ExecuteDodgeBack();
            // The exit clip starts here only when no clip is running; if the entry clip is still
            // playing, no exit clip is started.
            if (!_owner.AnimationUtil.IsPlaying())                    
            {
                AnimationClip dodgeAnim = null;
                switch(_dodgeDirection)
                {
                    case CombatEnums.DodgeDirection.Left:
                        switch(_owner.PlayerScreenPosition)
                        {
                            case CombatEnums.PlayerScreenPosition.Left:
                                dodgeAnim = _dodgeData.DodgeShortLeftOutAnim;
                                break;
                            case CombatEnums.PlayerScreenPosition.Right:
                                dodgeAnim = _dodgeData.DodgeWideLeftOutAnim;
                                break;
                            case CombatEnums.PlayerScreenPosition.Center:
                                dodgeAnim = _dodgeData.DodgeShortLeftOutAnim;
                                break;
                        }
                        break;
                    case CombatEnums.DodgeDirection.Right:
                        switch (_owner.PlayerScreenPosition)
                        {
                            case CombatEnums.PlayerScreenPosition.Left:
                                dodgeAnim = _dodgeData.DodgeWideRightOutAnim;
                                break;
                            case CombatEnums.PlayerScreenPosition.Right:
                                dodgeAnim = _dodgeData.DodgeShortRightOutAnim;
                                break;
                            case CombatEnums.PlayerScreenPosition.Center:
                                dodgeAnim = _dodgeData.DodgeShortRightOutAnim;
                                break;
                        }
                        break;    
                }

                // Play is used rather than a cross-fade, so the exit clip starts without a blend.
                _owner.AnimationUtil.Play(dodgeAnim, _dodgeData.DodgeOutTime);
            }
        }

        if (_owner.EventDodgePressed != null)
        {
            _owner.EventDodgePressed(_dodgeDirection, false);
        }        
    }
}
