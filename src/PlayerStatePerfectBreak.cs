/*
 * Plays a perfect break. PerfectlyBreak, ignored while one is running, picks one of six direction
 * entries, sets the player's screen side and starts the clip. It also turns the stored player
 * angle by a fixed amount and informs enemy, sound and effects. Update drives Time.timeScale from
 * the entry's slow-down curve, applies one critical hit once PbDamageTime has passed, and when the
 * clip ends rotates the player around the enemy and returns to idle. Buttons stay disabled for the
 * whole state.
 */
using UnityEngine;
using System;

public class PlayerStatePerfectBreak : PlayerController.State
{
    private PlayerCombatData.PerfectBreakData _pbData;
    private bool _animPlaying;
    private Transform _enemyTransform;
    /// <summary>
    /// Raised on leaving the state, after the time scale is set back to 1.
    /// </summary>
    public Action EventSaveCamera;

    private AnimationCurve _slowDown;
    private AnimationClip _perfectBreakAnim;
    /// <summary>
    /// Elapsed time, counted with CombatTimeWrapper.DeltaTime, after which the single hit of this
    /// break is applied.
    /// </summary>
    private float _timeForPerfectBreakAttack;
    private float _elapsedPerfectBreakTime;
    private bool _didPbAttack;
    private CombatEnums.Direction _attackDirection;

    public PlayerStatePerfectBreak()
    {

    }

    public override void OnEnterState()
    {
        _pbData = _owner.PlayerCombatData.PerfectBreak;
        _animPlaying = false;
        _enemyTransform = _owner.EnemyController.GetEnemyTransform();

        _elapsedPerfectBreakTime = 0.0f;
        _didPbAttack = false;

        if (_owner.EventEnableButtons != null)
        {
            _owner.EventEnableButtons(false);     
        }
    }

    public override void OnExitState()
    {
        if (_owner.EventEnableButtons != null)
        {
            _owner.EventEnableButtons(true);
        }
        
        // Restores normal time, since Update may have left the slowed scale from the curve.
        Time.timeScale = 1.0f;
        if (EventSaveCamera != null)
        {
            EventSaveCamera();
        }
        _animPlaying = false;
    }

    public override void PerfectlyBreak(CombatEnums.Direction pbDirection)
    {
        //if we were not busy at the moment
        if(!_animPlaying)
        {
            // With fewer than six entries the index lookups below could go out of range, so the
            // request is dropped.
            if (_pbData.PbDirectionData.GetLength(0) < 6)
            {
                return;
            }

            int directionIndex = 0;
            //we determine the type of perfect break animation to play
            switch (pbDirection)
            {                    
                // Indices 0 to 2 are the left side and 3 to 5 the right side; Up, Down and any
                // other value fall back to entry 0.
                case CombatEnums.Direction.UpLeft:
                    directionIndex = 0;
                    break;
                case CombatEnums.Direction.Left:
                    directionIndex = 1;
                    break;
                case CombatEnums.Direction.DownLeft:
                    directionIndex = 2;
                    break;
                case CombatEnums.Direction.DownRight:
                    directionIndex = 3;
                    break;
                case CombatEnums.Direction.Right:
                    directionIndex = 4;
                    break;
                case CombatEnums.Direction.UpRight:
                    directionIndex = 5;
                    break;
                default:
                    directionIndex = 0;
                    break;
            }

            _animPlaying = true;
            _slowDown = _pbData.PbDirectionData[directionIndex].SlowDown;
            _perfectBreakAnim = _pbData.PbDirectionData[directionIndex].PbAnim;
            _timeForPerfectBreakAttack = _pbData.PbDirectionData[directionIndex].PbDamageTime;
            _attackDirection = _pbData.PbDirectionData[directionIndex].AttackDirection;

            //we play perfect break animation               
            _owner.CurrentDegAngle = _owner.PlayerDegAngle;
            // CurrentDegAngle was just set to the angle before the turn, so MoveArround can later
            // rotate by the difference.
            _owner.PlayerScreenPosition = _pbData.PbDirectionData[directionIndex].PlayerPos;

            _owner.AnimationUtil.CrossFade(_perfectBreakAnim, _pbData.PbDirectionData[directionIndex].PbAnimTime, _pbData.PbDirectionData[directionIndex].PbAnimTime*0.1f);

            // Example: with PlayerDegAngle 30 and PerfectBreakTurningAngle 45, a left-side break
            // sets it to 75 while CurrentDegAngle stays 30. The transform itself is not rotated
            // until the clip ends.
            if (directionIndex < 3)
            {
                _owner.PlayerDegAngle += _owner.PerfectBreakConfig.PerfectBreakTurningAngle;
                _owner.EnemyController.PlayerStartedPerfectBreak(CombatEnums.DodgeDirection.Left);
                _owner.SoundController.OnPerfectBreakLeft();
            }
            else
            {
                _owner.PlayerDegAngle -= _owner.PerfectBreakConfig.PerfectBreakTurningAngle;
                _owner.EnemyController.PlayerStartedPerfectBreak(CombatEnums.DodgeDirection.Right);
                _owner.SoundController.OnPerfectBreakRight();
            }

            _owner.EffectsController.EnableMotionBlur();
            _owner.SoundController.OnSlowDown();
        }
    }

    public override void Update()
    {
        //if we are playing the animation
        if (_animPlaying)
        {
            _elapsedPerfectBreakTime += _owner.CombatTimeWrapper.DeltaTime;

            // The curve maps the clip's normalized progress to a time scale, so it shapes the slow
            // motion across the clip.
            Time.timeScale = _slowDown.Evaluate(_owner.AnimationUtil.GetNormalizedTime(_perfectBreakAnim));
            if(!_didPbAttack)
            {
                if(_elapsedPerfectBreakTime > _timeForPerfectBreakAttack)
                {
                    //Applying damage after PB
                    float attackPower = _owner.PlayerConfig.Stats.CurrentAttackPower * _owner.PlayerConfig.Stats.CriticalAttackPowerFactor;
                    // Power is current attack power times the critical factor, for example 20 ×
                    // 1.5 = 30. It is sent as a strong attack in the entry's direction.
                    PlayerAttack playerAttack = new PlayerAttack(attackPower, 0.0f, CombatEnums.AttackType.Strong, _attackDirection, 0.0f, 0.0f, false);
                    _owner.EnemyController.Attacked(playerAttack);
                    _didPbAttack = true;
                    _owner.EffectsController.CriticalAttack(180.0f, _attackDirection);
                    _owner.SoundController.OnCriticalAttack();
                }
            }

        }

        // This check runs after the hit check, so one frame can both apply the hit and end the
        // break. The end is detected by the break clip itself no longer playing.
        if(!_owner.AnimationUtil.IsPlaying(_perfectBreakAnim) && _animPlaying)
        {
            _animPlaying = false;

            //Effect
            _owner.EffectsController.DisableMotionBlur();

            // The rotation happens only once the clip has ended, so the break plays in place and
            // the player then snaps to the new angle around the enemy.
            MoveArround();
            _owner.StateIdle.ForceIdleAnim();
            if ( _owner.EventEndPerfectBreak != null)
            {
                _owner.EventEndPerfectBreak();
            }
            _fsm.SetNextState(_owner.StateIdle);
        }
    }

    /// <summary>
    /// Rotates around the enemy's vertical axis by the angle change. An increase turns about
    /// Vector3.up and a decrease turns about Vector3.down by its size; for example, going from 30
    /// to 75 turns 45 degrees about up. Equal angles leave the transform unchanged.
    /// </summary>
    public void MoveArround()
    {
        if( _owner.CurrentDegAngle < _owner.PlayerDegAngle )
        {
            float degreeAmount = _owner.PlayerDegAngle - _owner.CurrentDegAngle;
            _owner.CurrentDegAngle = _owner.PlayerDegAngle;
            _owner.GetPlayerTransform().RotateAround(_enemyTransform.position, Vector3.up, degreeAmount);
        }
        else if(_owner.CurrentDegAngle > _owner.PlayerDegAngle)
        {
            float degreeAmount = _owner.CurrentDegAngle - _owner.PlayerDegAngle;
            _owner.CurrentDegAngle = _owner.PlayerDegAngle;
            _owner.GetPlayerTransform().RotateAround(_enemyTransform.position, Vector3.down, degreeAmount);
        }
    }
}
