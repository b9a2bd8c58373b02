/*
 * Plays the player's hit reaction. On entering, it loads the damage settings and cuts short a
 * dodge in progress. Each incoming enemy attack then picks a weak or strong reaction clip by
 * direction and cross-fades it in, and Update returns to idle once no clip is playing. The blood
 * decal methods share the _damageLevel flags: SetDamageTexture runs after each hit,
 * ReEvalDamageTexture clears the flags and runs it again, and ClearDamageTexture puts
 * BloodTexture0 back on body and head.
 */
using UnityEngine;

public class PlayerStateDamage : PlayerController.State
{
    private PlayerCombatData.DamageData _damageData;
    /// <summary>
    /// Set when this state was entered straight from the dodge state. The next Damage call uses it
    /// for a longer blend and then clears it.
    /// </summary>
    private bool _wasDodging;
    private AnimationClip _damageAnimName;
    /// <summary>
    /// One flag per blood level, indexed by the level numbers SetDamageTexture passes (1 to 14). A
    /// flag is set the first time its level's decal is applied, so later hits don't apply it again.
    /// </summary>
    private bool[] _damageLevel;
    public PlayerStateDamage()
    {
        _damageLevel = new bool[15];
        for (int counter = 0; counter < _damageLevel.Length; counter++)
        {
            _damageLevel[counter] = false;
        }
    }

    public override void OnEnterState()
    {
        _damageData = _owner.PlayerCombatData.Damage;
        _wasDodging = false;
        // The dodge is interrupted so it moves to its exit and reports the dodge button as
        // released.
        if (_fsm.PreviousState == _owner.StateDodge)
        {
            _wasDodging = true;
            _owner.StateDodge.InterruptState();
        }
    }

    public override void Update()
    {
        if(!_owner.AnimationUtil.IsPlaying())
        {
            //transition to next state
            _fsm.SetNextState(_owner.StateIdle);
        }
    }

    public override void OnExitState()
    {
       
    }

    public override bool CanQueueAttack()
    {
        // Attacks can be queued once the current reaction clip is at least half played, at
        // normalized time 0.5.
        if( _owner.AnimationUtil.GetNormalizedTime( _damageAnimName ) >= 0.5f)
        {
            return true;
        }
        return false;
    }

    public override void Damage(EnemyAttack enemyAttack)
    {
        // The factor sets the blend length as a share of DamageTime. With DamageTime 0.8, a normal
        // hit blends over 0.08 and the first hit after a dodge blends over 0.4.
        float damageFactor = 0.1f;
        PlayerDamageData damageData;

        if (_wasDodging)
        {
            damageFactor = 0.5f;
            _wasDodging = false;
        }
        //we determine the attack type
        if (enemyAttack.AttackType == CombatEnums.AttackType.Weak)
        {
            damageData = _damageData.DamageWeak;
            _owner.CombatCamera.ExecuteDamage(DamageCameraBehaiour.DamageConfig.PLAYER_LOW);
        }
        else
        {
            damageData = _damageData.DamageStrong;
            _owner.CombatCamera.ExecuteDamage(DamageCameraBehaiour.DamageConfig.PLAYER_HIGH);               
        }

        //we determine what damage animation to use
        switch (enemyAttack.AttackDir)
        {
            // Up and Down use matching clips, while each sideways direction takes the clip for the
            // mirrored side; for example, an attack from UpRight plays DamageUpLeft.
            case CombatEnums.Direction.Up:
                _damageAnimName = damageData.DamageUp;
                break;
            case CombatEnums.Direction.UpRight:
                _damageAnimName = damageData.DamageUpLeft;
                break;
            case CombatEnums.Direction.Right:
                _damageAnimName = damageData.DamageLeft;
                break;
            case CombatEnums.Direction.DownRight:
                _damageAnimName = damageData.DamageDownLeft;
                break;
            case CombatEnums.Direction.Down:
                _damageAnimName = damageData.DamageDown;
                break;
            case CombatEnums.Direction.DownLeft:
                _damageAnimName = damageData.DamageDownRight;
                break;
            case CombatEnums.Direction.Left:
                _damageAnimName = damageData.DamageRight;
                break;
            case CombatEnums.Direction.UpLeft:
                _damageAnimName = damageData.DamageUpRight;
                break;
        }

        _owner.AnimationUtil.Stop(_damageAnimName);
        _owner.AnimationUtil.CrossFade(_damageAnimName, damageData.DamageTime, damageData.DamageTime * damageFactor);
        // Blood decals are re-checked after every hit, so any threshold the current hp now meets
        // gets its decal.
        SetDamageTexture();
    }

    //====================================== Blood ======================================
    public void ClearDamageTexture()
    {
        // _damageData is otherwise filled only in OnEnterState, so it is loaded here when this
        // runs before the state was ever entered.
        if (_damageData == null)
        {
            _damageData = _owner.PlayerCombatData.Damage;
        }
        
        _owner.ModelBody.renderer.materials[0].TrySetTexture("_DecalMap",_damageData.BloodTexture0);
        _owner.ModelHead.renderer.materials[0].TrySetTexture("_DecalMap",_damageData.BloodTexture0);
    }

    public void ReEvalDamageTexture()
    {
        // Clearing every flag lets SetDamageTexture apply again each level that the current hp
        // meets.
        for (int counter = 0; counter < _damageLevel.Length; counter++)
        {
            _damageLevel[counter] = false;
        }

        SetDamageTexture();
    }

    public void SetDamageTexture()
    {

        if (_damageData == null)
        {
            _damageData = _owner.PlayerCombatData.Damage;
        }

        // Levels run from high to low hp fraction, and several can qualify in one call; each later
        // one overwrites the same material, so the lowest threshold met decides the texture.
        // Levels 1 and 2 at 1.00 hold whenever CurrentHp is at most TotalHp. Example: with TotalHp
        // 100 and CurrentHp 30, body levels 1, 4, 7 and 10 apply, leaving BloodTexture2; head
        // levels 2, 5, 8 and 11 apply, leaving BloodTexture3.
        DamageLevel(1, 1.00f, 0, _owner.ModelBody, _damageData.BloodTexture0);
        DamageLevel(2, 1.00f, 0, _owner.ModelHead, _damageData.BloodTexture0);

        DamageLevel(4, 0.85f, 0, _owner.ModelBody, _damageData.BloodTexture1);
        DamageLevel(5, 0.80f, 0, _owner.ModelHead, _damageData.BloodTexture2);

        DamageLevel(7, 0.65f, 0, _owner.ModelBody, _damageData.BloodTexture2);
        DamageLevel(8, 0.60f, 0, _owner.ModelHead, _damageData.BloodTexture3);

        DamageLevel(10, 0.45f, 0, _owner.ModelBody, _damageData.BloodTexture2);
        DamageLevel(11, 0.40f, 0, _owner.ModelHead, _damageData.BloodTexture3);

        DamageLevel(13, 0.25f, 0, _owner.ModelBody, _damageData.BloodTexture3);
        DamageLevel(14, 0.20f, 0, _owner.ModelHead, _damageData.BloodTexture3);
    }

    private void DamageLevel(int levelIndex, float dmgHp, int materialIndex, Transform model, Texture2D tex)
    {
        // With violence disabled, nothing is applied and no flag is set, so a later
        // ReEvalDamageTexture can still apply the levels.
        if (SettingsManager.Instance.ViolenceEnabled)
        {
            if (model != null)
            {
                //compute hit point based on the hp percenteage
                dmgHp = dmgHp * _owner.PlayerConfig.Stats.TotalHp;
                // dmgHp now holds hit points rather than a fraction. For example, 0.85 × TotalHp
                // 200 = 170, so the level triggers once CurrentHp is 170 or below, and only while
                // its flag is still clear.
                if (_owner.PlayerConfig.Stats.CurrentHp <= dmgHp && _damageLevel[levelIndex] == false)
                {
                    _damageLevel[levelIndex] = true;
                    model.renderer.materials[materialIndex].TrySetTexture("_DecalMap", tex);
                }
            }
        }
    }
    //=========================================================================
}
