/*
 * Runs the player's defeat. On entering, it picks a blend factor, cancels a running dodge and
 * disables the buttons. Update first plays the defeat-in clip and raises EventLost, then keeps
 * looping the defeat clip. Once PlayFinalDeathAnim has been called, it waits for the death clip to
 * end and then spawns a blood pool under the player.
 */
using UnityEngine;

public class PlayerStateDead : PlayerController.State
{
    private PlayerCombatData.DeadData _deadData;
    private bool _processDead;
    private float _crossfadeTime;
    private bool _defeatOngoing;
    private bool _bloodPool;
    public PlayerStateDead()
    {

    }

    public override void OnEnterState()
    {
        _deadData = _owner.PlayerCombatData.Dead;
        _processDead = false;
        _defeatOngoing = false;
        _bloodPool = false;

        if (_fsm.PreviousState == _owner.StateDodge)
        {
            _owner.StateDodge.InterruptState();
            // Used as a share of DeathTime in PlayFinalDeathAnim. With DeathTime 2, the blend
            // lasts 0.4 after a dodge and 0.2 otherwise.
            _crossfadeTime = 0.2f;
        }
        else
        {
            _crossfadeTime = 0.1f;
        }

        if (_owner.EventEnableButtons != null)
        {
            _owner.EventEnableButtons(false);    
        }
    }

    public override void Update()
    {
        if (!_defeatOngoing)
        {
            _owner.CombatCamera.ExecuteDamage(DamageCameraBehaiour.DamageConfig.PLAYER_LOW);
            _owner.AnimationUtil.CrossFade(_deadData.DefeatInAnim);
            if (_owner.EventLost != null)
            {
                _owner.EventLost(_deadData.LostStageData[0],_owner.EnemyController.EnemyId());
            }
            _defeatOngoing = true;


        }
        else
            if (_defeatOngoing && !_processDead)
            {

                // Each time a clip ends, the defeat clip is faded in again, which keeps it looping
                // until the final death is requested.
                if (!_owner.AnimationUtil.IsPlaying())
                {
                    _owner.AnimationUtil.CrossFade(_deadData.DefeatAnim);
                }
            }
            else
                if (_processDead)
                {
                    if (!_owner.AnimationUtil.IsPlaying() && !_bloodPool)
                    {
                        // The flag limits the blood pool to one spawn per visit to this state.
                        _bloodPool = true;
                        _owner.EffectsController.BloodPoolOnPlayer(_owner.ModelSpawner.GetNode("pos_bloodPool").transform);
                    }
                }
    }    

    public override void OnExitState()
    {

    }

    public void PlayFinalDeathAnim()
    {
        _processDead = true;
        _owner.AnimationUtil.CrossFade(_deadData.DeathAnim, _deadData.DeathTime, _deadData.DeathTime * _crossfadeTime);

        if (_owner.EventPlayerCountDownFinished != null)
        {
            _owner.EventPlayerCountDownFinished(_deadData.DeadStageData[0]);
        }
    }
}
