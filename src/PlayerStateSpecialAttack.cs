/*
 * Runs a special attack. Entering selects the attack set for the current enemy fight style and
 * disables buttons, and nothing happens until SpecialAttackLevel starts a level with clip, camera,
 * effects and an enemy notice. Update drives the time scale from the level's curve, applies one
 * hit at ApplyDamageTime, reports the result, and returns to idle when no clip plays. Leaving
 * re-enables buttons, resets the time scale and tells the enemy the attack is over.
 */
using UnityEngine;

public class PlayerStateSpecialAttack : PlayerController.State
{
    private PlayerCombatData.SpecialAttackData _specialAttackData;
    /// <summary>
    /// -1 means no level has been chosen yet, which keeps Update from doing anything.
    /// </summary>
    private int _specialIndex;
    private float _specialCurTime;
    private bool _hitMoment;

    public PlayerStateSpecialAttack()
    {
        _specialIndex = -1;
    }

    public override void OnEnterState()
    {
        _specialIndex = -1;
        _hitMoment = false;
        _specialCurTime = 0.0f;
        _specialAttackData = _owner.PlayerCombatData.SpecialAttacks[_owner.CurrentEnemyFightStyleIndex];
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
        _specialIndex = -1;
        Time.timeScale = 1.0f;
        _owner.EnemyController.PlayerFinishedSpecialAttack();
    }

    public override void SpecialAttackLevel(int specialLevel)
    {
        // Levels are 1-based: level 1 uses SpecialLevel[0].
        _specialIndex = specialLevel - 1;

        _owner.SoundController.OnSpecialAttack();
        _owner.EffectsController.LongFlash();

        _owner.AnimationUtil.Play(_specialAttackData.SpecialLevel[_specialIndex].Animation, _specialAttackData.SpecialLevel[_specialIndex].AnimTime);
        _owner.CombatCamera.ExecuteSpecial(_specialAttackData.SpecialLevel[_specialIndex].SpecialCamera, _owner.CurrentPerfectBreakAngle(), _owner.EnemyController.GetEnemyTransform().position);
        _owner.EnemyController.PlayerStartedSpecialAttack(_specialAttackData.SpecialLevel[_specialIndex].Type, specialLevel);

        _owner.SoundController.OnSlowDown();
    }

    public override void Update()
    {
        if(_specialIndex != -1)
        {
            // Timed from the level's start with CombatTimeWrapper.DeltaTime; ApplyDamageTime is
            // compared against this.
            _specialCurTime += _owner.CombatTimeWrapper.DeltaTime;

            // The curve is applied only while the level's clip plays; after that, the last value
            // set stays until OnExitState resets it.
            if(_owner.AnimationUtil.IsPlaying(_specialAttackData.SpecialLevel[_specialIndex].Animation))
            {
                Time.timeScale = _specialAttackData.SpecialLevel[_specialIndex].SlowDown.Evaluate(_owner.AnimationUtil.GetNormalizedTime(_specialAttackData.SpecialLevel[_specialIndex].Animation));
            }

            //check for weapon hit moment
            if(!_hitMoment && _specialCurTime >= _specialAttackData.SpecialLevel[_specialIndex].ApplyDamageTime)
            {
                // _hitMoment makes the hit fire only once per level, even though the timer keeps
                // running past ApplyDamageTime.
                _hitMoment = true;
                
                float attackPower = 0.0f;
                float hitAngle = _specialAttackData.SpecialLevel[_specialIndex].FxAngle;
                CombatEnums.Direction damageDirection = _specialAttackData.SpecialLevel[_specialIndex].DamageDirection;
                // Damage and StunAndDamage scale attack power by BonusDamageFactor, while Stun
                // sends zero power. The perk factor then multiplies the result, for example 10 × 2
                // × 1.25 = 25.
                switch(_specialAttackData.SpecialLevel[_specialIndex].Type)
                {
                    case CombatEnums.SpecialAttackType.Damage:
                        attackPower = _owner.PlayerConfig.Stats.CurrentAttackPower * _specialAttackData.SpecialLevel[_specialIndex].BonusDamageFactor;
                        break;
                    case CombatEnums.SpecialAttackType.Stun:
                        attackPower = 0.0f;
                        break;
                    case CombatEnums.SpecialAttackType.StunAndDamage:
                        attackPower = _owner.PlayerConfig.Stats.CurrentAttackPower * _specialAttackData.SpecialLevel[_specialIndex].BonusDamageFactor;
                        break;                    
                }

                attackPower *= _owner.PerkSpecialDamageFactor;

                // Slash and Sparkle each pick an effect and a sound; any other Fx value plays
                // neither, but the attack is still sent.
                switch (_specialAttackData.SpecialLevel[_specialIndex].Fx)
                {
                    case CombatEnums.SpecialAttackFx.Slash:
                        _owner.EffectsController.SpecialAttackDamage(hitAngle, _specialAttackData.SpecialLevel[_specialIndex].SpecialCameraPosition);
                        _owner.SoundController.OnSpecialAttackWeaponHit();
                        break;
                    case CombatEnums.SpecialAttackFx.Sparkle:
                        _owner.EffectsController.SpecialAttackStun(hitAngle);
                        _owner.SoundController.OnSpecialAttackShieldHit();
                        break;
                }
                
                PlayerAttack playerAttack = new PlayerAttack(attackPower, 0.0f, CombatEnums.AttackType.Strong, damageDirection, 0.0f, 0.0f, false);               
                _owner.EnemyController.PlayerSpecialAttackApplyDamage(playerAttack);

                if (_owner.EventSpecialAttackResult != null)
                {
                    _owner.EventSpecialAttackResult(_specialIndex, _owner.EnemyController.IsEnemyAlive());
                }
                    
            }

            //check end of special attack
            if(!_owner.AnimationUtil.IsPlaying())
            {
                // Ends only when no clip is playing at all, not just the level's clip.
                _fsm.SetNextState(_owner.StateIdle);
            }
        }
        
    }
}
