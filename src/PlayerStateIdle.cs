/*
 * Keeps the idle clip looping. The first time the player has no clip after entering, the idle clip
 * fades in over a tenth of IdleTime; later times restart it with Play. ForceIdleAnim lets other
 * states start it at once.
 */
using UnityEngine;

public class PlayerStateIdle : PlayerController.State
{    
    private PlayerCombatData.IdleData _idleData;
    private bool _firstAnimPlayback;
    public PlayerStateIdle()
    {

    }

    public override void OnEnterState()
    {
        _idleData = _owner.PlayerCombatData.Idle;
        _firstAnimPlayback = true;
    }

    public override void OnExitState()
    {        
    }

    public override void ForceIdleAnim()
    {
        _owner.AnimationUtil.Play(_idleData.IdleAnim, _idleData.IdleTime);
    }

    public override void Update()
    {
        if (!_owner.AnimationUtil.IsPlaying())
        {
            if (_firstAnimPlayback)
            {
                _firstAnimPlayback = false;
                _owner.AnimationUtil.CrossFade(_idleData.IdleAnim, _idleData.IdleTime, _idleData.IdleTime * 0.1f);
            }
            else
            {
                _owner.AnimationUtil.Play(_idleData.IdleAnim, _idleData.IdleTime);
            }
        }
    }    
}
