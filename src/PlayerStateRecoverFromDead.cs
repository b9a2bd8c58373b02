/*
 * Plays the revive sequence. Entering spawns the revive effect and starts the recovery clip.
 * Update plays the potion sound once at 60% of the clip; once no clip plays, it sets
 * ReadyToLeaveState, raises EventNotifySecondChanceEnd and starts idle. Leaving raises
 * FinishReviveCinematics.
 */
using UnityEngine;
using System;

public class PlayerStateRecoverFromDead : PlayerController.State
{    
    private PlayerCombatData.RecoverFromDeadData _recoverFromDeadData;
    private bool _readyToLeaveState;

    public Action FinishReviveCinematics;
    public Action EventNotifySecondChanceEnd;
    public bool _reviveSfxPlayed;
    public PlayerStateRecoverFromDead()
    {

    }

    public bool ReadyToLeaveState
    {
        get{
            return _readyToLeaveState;
        }
    }

    public override void OnEnterState()
    {
        _recoverFromDeadData = _owner.PlayerCombatData.RecoverFromDead;
        _owner.EffectsController.SpawnReviveEffect();
        ForceRecoverFromDeadAnim();
        _readyToLeaveState = false;
        _reviveSfxPlayed = false;
    }

    public override void OnExitState()
    {
        if (FinishReviveCinematics != null)
        {
            FinishReviveCinematics();
        }
    }

    public void ForceRecoverFromDeadAnim()
    {
        _owner.AnimationUtil.Play(_recoverFromDeadData.RecoverFromDeadAnim);
    }

    public override void Update()
    {
        if(!_reviveSfxPlayed)
        {
            if (_owner.AnimationUtil.GetNormalizedTime(_recoverFromDeadData.RecoverFromDeadAnim) >= 0.6f)
            {
                _reviveSfxPlayed = true;
                _owner.SoundController.OnPotion();
            }
        }

        // The state does not leave on its own: this block runs on every Update after the clip
        // ends, raising the event and restarting idle each time, until other code switches state.
        if(!_owner.AnimationUtil.IsPlaying())
        {
            _readyToLeaveState = true;
            if (EventNotifySecondChanceEnd != null)
            {
                EventNotifySecondChanceEnd(); 
            }           
            _owner.StateIdle.ForceIdleAnim();
        }
    }
}
