/*
 * Drives an enemy's attack as one finite-state-machine state: on entry it chooses a combo, which
 * is a checkpoint combo after a stage change, a counter-attack combo or a weighted random pick,
 * then replays that combo's attacks one by one. Update runs a chain of boolean phase flags
 * (stance-in, start, preparation, execution, overshoot, blend, stance-out) alongside independent
 * timers for the parry window, parry slowdown and dodge slowdown, which scale Time.timeScale and
 * the enemy's animation time scale. The player's actions arrive through PlayerStartedAttack (parry
 * attempts, leaving stance-out) and Attacked (hits landed while the enemy attacks). The state
 * leaves to idle, vulnerable or block, and OnExitState restores every flag and time scale it may
 * have changed.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Attack state of the enemy. Most fields hold per-combo progress and are only meaningful between
/// OnEnterState and OnExitState. The last-used stage and combo and the weapon-blood flags are never
/// cleared by OnExitState, so they carry over from one entry to the next.
/// </summary>
public class EnemyStateAttack : EnemyController.EnemyState
{
    /// <summary>
    /// Fight-style attack settings: stance clips, parry clips, slowdown rates and durations, and
    /// blood textures. Null outside the state, except when a damage-texture method loads it on
    /// demand.
    /// </summary>
    private EnemyFightStyleData.EnemyStateAttackData _attackStateData;
    private EnemyFightStyleData.EnemyStateCrossFadeData _crossFadeData;

    /// <summary>
    /// Difficulty of the current stage, passed to every interpolator getter so timings scale with
    /// the stage.
    /// </summary>
    private float _attackDifficulty;
    /// <summary>
    /// Index into _comboData.ComboAttacks of the attack being played. It goes from 0 up to Length -
    /// 1, and several methods treat Length - 1 as the last attack.
    /// </summary>
    private int _currentAttack;
    private EnemyData.EnemyStatsData _statsData;
    private EnemyStageData _stageData;
    private EnemyComboData _comboData;
    /// <summary>
    /// Attack data for the phase being played; it is read through _currentAttack from
    /// _comboData.ComboAttacks. ProcessAttackOvershoot sets it one step ahead of _currentAttack
    /// before it increments the index.
    /// </summary>
    private EnemyAttackInterpolatorData _nextAttackIterpolatorData;
    /// <summary>
    /// Stance-in plays once before the first attack; stance-out plays once after the last.
    /// </summary>
    private bool _attackStanceIn, _attackStanceOut;
    /// <summary>
    /// Per-attack phase flags that Update tests in a fixed order; each Process method clears its
    /// own flag and sets the next one.
    /// </summary>
    private bool _attackStart, _attackPreparation, _attackExecution, _attackOvershoot, _attackBlend;
    /// <summary>
    /// Guards the damage check so the player is hit at most once per execution; it is reset
    /// whenever a new preparation or execution starts.
    /// </summary>
    private bool _appliedAttackDamage;
    /// <summary>
    /// The counter counts attacks the player dodged, blocked or parried in this combo. The
    /// percentage is that counter divided by the combo length, and it is handed to the vulnerable
    /// state.
    /// </summary>
    private float _playerAvoidanceCounter, _playerAvoidancePercentage;
    /// <summary>
    /// Set from outside before entry to request a combo from StageCounterAttack; OnExitState clears
    /// it.
    /// </summary>
    private bool _isCounterAttack;

    /// <summary>
    /// Whether each hand's weapon currently shows BloodTexture1. These flags stop SetDamageTexture
    /// from applying it again and tell ReEvalDamageTexture what to restore.
    /// </summary>
    private bool _weaponBloodRight, _weaponBloodLeft;
    
    /// <summary>
    /// Dodging the last attack starts a two-stage slowdown: first the whole game is slowed (All),
    /// then only the enemy's animation (Enemy). The timers count down with
    /// CombatTimeWrapper.RealDeltaTime.
    /// </summary>
    private bool _attackDodgeSlowdownAll;
    private bool _attackDodgeSlowdownEnemy;
    private float _attackDodgeSlowdownAllTimer;
    private float _attackDodgeSlowdownEnemyTimer;
    /// <summary>
    /// After the last attack is dodged, the next player hit sends the enemy straight to the
    /// vulnerable state (see Attacked).
    /// </summary>
    private bool _attackVulnerableDodge;

    /// <summary>
    /// Set when a parry succeeded on a non-final attack (middle) or on the final attack (last), so
    /// Update runs the follow-up step.
    /// </summary>
    private bool _attackMiddleParry;
    private bool _attackLastParry;
    /// <summary>
    /// The parry window opens when the start timer reaches zero and stays open for the duration
    /// timer. PlayerStartedAttack can judge a parry only while it is open.
    /// </summary>
    private float _parryWindowStartTimer;
    private float _parryWindowDurationTimer;
    private bool _parryWindowBeforeOpen;
    private bool _parryWindowOpen;
    /// <summary>
    /// Slowdown started by any parry attempt; _parrySuccess decides what happens when it expires.
    /// </summary>
    private bool _parrySlowdown;
    private float _parrySlowdownTimer;
    private bool _parrySuccess;

    /// <summary>
    /// Index of the stage and combo last chosen by GetRandomCombo or OverrideSelectedCombo. They
    /// persist across entries so the next random pick can skip the previous combo.
    /// </summary>
    private int _lastUsedStage = -1;
    private int _lastUsedCombo = -1;

    /// <summary>
    /// The first flag means the common defenseless effect has been spawned for the current attack.
    /// The second means the block or dodge effect has; only one of the two types can appear per
    /// attack.
    /// </summary>
    private bool _spawnedDefenselessFeedback;
    private bool _spawnedDefenselessType;

    public EnemyStateAttack()
    {
    }

    public float PlayerAvoidancePercentage 
    { 
        get { return _playerAvoidancePercentage; } 
    }

    public bool IsCounterAttack 
    { 
        get { return _isCounterAttack; } 
        set { _isCounterAttack = value; } 
    }

    /// <summary>
    /// Once the enemy has data, resets the weapon decals to BloodTexture0 and then drops the attack
    /// data again, so OnEnterState always reads it fresh.
    /// </summary>
    public override void Init(EnemyController owner, Fsm<EnemyController> fsm)
    {
        base.Init(owner, fsm);

        if (_owner.EnemyDataWrapper != null)
        {
            _attackStateData = _owner.EnemyDataWrapper.EnemyFightStyle.EnemyStateAttack;
            ClearDamageTexture();
            _attackStateData = null;
        }
    }

    public override void OnEnterState()
    {
        _attackStateData = _owner.EnemyDataWrapper.EnemyFightStyle.EnemyStateAttack;
        _crossFadeData = _owner.EnemyDataWrapper.EnemyFightStyle.EnemyStateCrossFade;

        // Difficulty and stage data are both indexed by CurrentStage, so CurrentStage must be a
        // valid index into EnemyStageVariation.
        _attackDifficulty = _owner.EnemyDataWrapper.EnemyStageVariation[_owner.CurrentStage].Difficulty;

        _currentAttack = 0;
        _statsData = _owner.EnemyDataWrapper.EnemyStats;
        _stageData = _owner.EnemyDataWrapper.EnemyStageVariation[_owner.CurrentStage].EnemyStage;

        // Priority of combo sources: a stage change comes first (its checkpoint combo, if any),
        // then a normal random pick, and last the counter-attack list when _isCounterAttack is
        // set. Any missing, empty or null counter entry falls back to GetRandomCombo.
        if (_owner.ChangedStage)
        {
            // Consumed here so the checkpoint combo plays only on the first attack after the stage
            // changes.
            _owner.ChangedStage = false;
            if (_stageData.CheckpointAnimation != null)
            {
                _comboData = _stageData.CheckpointAnimation;
                if (_owner.EventEnemyStageChanged != null) 
                    _owner.EventEnemyStageChanged();
            }
            else
            {
                _comboData = GetRandomCombo();
            }
        }
        else if (!_isCounterAttack)
        {
            _comboData = GetRandomCombo();
        }
        else if (_stageData.StageCounterAttack != null)
        {
            if (_stageData.StageCounterAttack.GetLength(0) > 0)
            {
                // Picks a uniformly random entry of the counter-attack array; Random.Range with
                // int arguments excludes the upper bound, so rand stays within 0..Length-1.
                int rand = Random.Range(0, _stageData.StageCounterAttack.GetLength(0));
                if (_stageData.StageCounterAttack[rand] != null)
                {
                    _comboData = _stageData.StageCounterAttack[rand];
                }
                else
                {
                    _comboData = GetRandomCombo();
                }
            }
            else
            {
                _comboData = GetRandomCombo();
            }
        }
        else
        {
            _comboData = GetRandomCombo();
        }

        // Raised before the first attack is read from _comboData, so a handler that calls
        // OverrideSelectedCombo changes which combo actually plays.
        _owner.RaiseEventSelectNextCombo();

        _nextAttackIterpolatorData = _comboData.ComboAttacks[_currentAttack];
        // With no stance-in clip, or when the first attack asks to skip it, ProcessAttackStart
        // runs on this frame's Update and crossfades straight into preparation.
        if (_attackStateData.AnimAttackStanceIn == null || _nextAttackIterpolatorData.GetSkipAttackStanceIn())
        {
            _attackStanceIn = false;
            _attackStart = true;
        }
        else
        {
            _attackStanceIn = true;
            // The crossfade length into stance-in depends on the state the machine came from. From
            // any state other than idle or block the clip is played without a crossfade.
            if (_fsm.PreviousState == _owner.StateIdle)
            {
                _owner.AnimationUtil.CrossFade(_attackStateData.AnimAttackStanceIn, _attackStateData.AttackStanceInTime, _crossFadeData.IdleToAttackTime);
            }
            else if (_fsm.PreviousState == _owner.StateBlock)
            {
                _owner.AnimationUtil.CrossFade(_attackStateData.AnimAttackStanceIn, _attackStateData.AttackStanceInTime, _crossFadeData.BlockToAttackTime);
            }
            else
            {
                _owner.AnimationUtil.Play(_attackStateData.AnimAttackStanceIn, _attackStateData.AttackStanceInTime);
            }
        }

        // Per-combo counters read by the perfect-break check: AvoidedAttacksCount is compared with
        // the player's QTE minimum for CurrentComboSize.
        _owner.AvoidedAttacksCount = 0;
        _owner.CurrentComboSize = _comboData.ComboAttacks.Length;
        _owner.IsOpenForPerfectBreak = false;

        // Defenseless feedback flags start cleared, so the first attack of the combo can show its
        // effect.
        _spawnedDefenselessFeedback = false;
        _spawnedDefenselessType = false;
    }

    /// <summary>
    /// Clears every phase flag and timer and sets Time.timeScale and the animation time scale back
    /// to 1. Leaving during a dodge or parry slowdown would otherwise keep the game slowed. Weapon
    /// trails are switched off in case the state ends during an execution.
    /// </summary>
    public override void OnExitState()
    {
        _attackStateData = null;
        _crossFadeData = null;

        _attackDifficulty = 0f;

        _currentAttack = 0;
        _statsData = null;
        _stageData = null;
        _comboData = null;
        _nextAttackIterpolatorData = null;
        _attackStanceIn = false;
        _attackStanceOut = false;
        _attackStart = false;
        _attackPreparation = false;
        _attackExecution = false;
        _attackOvershoot = false;
        _attackBlend = false;
        _appliedAttackDamage = false;
        _playerAvoidanceCounter = 0f;
        _playerAvoidancePercentage = 0f;
        Time.timeScale = 1f;
        _owner.AnimationUtil.TimeScale = 1f;

        _attackDodgeSlowdownAll = false;
        _attackDodgeSlowdownEnemy = false;
        _attackDodgeSlowdownAllTimer = 0;
        _attackDodgeSlowdownEnemyTimer = 0;
        _attackVulnerableDodge = false;

        ResetParry();

        _owner.RightWeaponTrail.DisableEffect();
        _owner.LeftWeaponTrail.DisableEffect();

        _isCounterAttack = false;

        _spawnedDefenselessFeedback = false;
        _spawnedDefenselessType = false;
    }

    /// <summary>
    /// True while the attack at index Length - 1 is playing; for a one-attack combo that is always
    /// the case.
    /// </summary>
    public override bool IsEnemyLastAttack()
    {
        return _currentAttack ==  _comboData.ComboAttacks.Length - 1;
    }

    /// <summary>
    /// Weighted random pick among the stage's combos that excludes the combo used last in the same
    /// stage. Combos are grouped by ComboType, and a group's probability counts only if the group
    /// is non-empty. Example: probabilities 0.6/0.3/0.1 with the only rare combo used last give a
    /// total of 0.9; Random.value * 0.9 = 0.7 is above 0.6 and at most 0.9, so a random uncommon
    /// combo is chosen.
    /// </summary>
    private EnemyComboData GetRandomCombo()
    {
        if (_stageData.StageCombos.Length == 0)
        {
            Debug.LogError("EnemyStateAttack.GetRandomCombo(): Stage[" + _owner.CurrentStage + "] has zero combos.");
        }

        int result = -1;
        // The exclusion applies only within one stage; after a stage change any combo may be
        // picked, including index _lastUsedCombo of the old stage.
        if (_lastUsedStage != _owner.CurrentStage)
        {
            _lastUsedCombo = -1;
            _lastUsedStage = _owner.CurrentStage;
        }

        // With a single combo there is nothing to exclude, so it is returned even if it played
        // last time.
        if (_stageData.StageCombos.Length == 1)
        {
            _lastUsedCombo = 0;
            return _stageData.StageCombos[0];
        }

        List<int> common = new List<int>();
        List<int> uncommon = new List<int>();
        List<int> rare = new List<int>();

        for (int i = 0; i < _stageData.StageCombos.Length; i++)
        {
            // Combos whose ComboType is none of Common, Uncommon or Rare land in no list and can
            // only be returned through the index-0 fallbacks.
            if (i != _lastUsedCombo)
            {
                if (_stageData.StageCombos[i].ComboType == CombatEnums.EnemyComboType.Common)
                {
                    common.Add(i);
                }

                if (_stageData.StageCombos[i].ComboType == CombatEnums.EnemyComboType.Uncommon)
                {
                    uncommon.Add(i);
                }

                if (_stageData.StageCombos[i].ComboType == CombatEnums.EnemyComboType.Rare)
                {
                    rare.Add(i);
                }
            }
        }

        float commonP = 0;
        float uncommonP = 0;
        float rareP = 0;

        if (common.Count > 0)
            commonP = _stageData.CommonComboProbability;

        if (uncommon.Count > 0)
            uncommonP = _stageData.UncommonComboProbability;

        if (rare.Count > 0)
            rareP = _stageData.RareComboProbability;

        float res = commonP + uncommonP + rareP;

        // When every usable group has zero probability, for example all weights are 0 or the only
        // non-empty group has weight 0, the first combo is used and a warning is logged.
        if (res > 0)
        {
            // Random.value lies in [0, 1], so selectSize lies in [0, res] and one of the three
            // cumulative thresholds below always matches.
            float selectSize = Random.value * res;

            if (selectSize <= commonP)
            {
                result = common[Random.Range(0, common.Count)];
            }
            else if (selectSize <= commonP + uncommonP)
            {
                result = uncommon[Random.Range(0, uncommon.Count)];
            }
            else if (selectSize <= commonP + uncommonP + rareP)
            {
                result = rare[Random.Range(0, rare.Count)];
            }
        }
        else
        {
            Debug.LogWarning("Check the enemy stage[" + _owner.CurrentStage + "] combo probabilities.");
            _lastUsedCombo = 0;
            return _stageData.StageCombos[0];
        }

        //We don't want to play the same combo twice in a row, so we save for the current state what combo we played last
        _lastUsedCombo = result;
        return _stageData.StageCombos[result];
    }

    /// <summary>
    /// Replaces the selected combo by index and records it as last used, so the next random pick
    /// avoids it. Indices at or beyond the combo count are rejected with a warning and leave
    /// _comboData unchanged.
    /// </summary>
    public void OverrideSelectedCombo(int comboIndex)
    {
        if (_stageData.StageCombos.Length > comboIndex)
        {
            _lastUsedCombo = comboIndex;
            _comboData = _stageData.StageCombos[comboIndex];
        }
        else
        {
            Debug.LogWarning("Check combo override index.");
        }
    }

    /// <summary>
    /// Runs every active step once per frame in a fixed order. A step that sets a later flag lets
    /// that step run in the same frame: stance-in ending sets _attackStart, whose step sets
    /// _attackPreparation, which is then processed immediately. The parry window's open step is
    /// checked before its before-open step, so a window that opens this frame starts counting down
    /// on the next frame.
    /// </summary>
    public override void Update()
    {
        if (_attackStanceIn)
        {
            ProcessAttackStanceIn();
        }

        if (_attackDodgeSlowdownEnemy)
        {
            ProcessDodgeSlowdownEnemy();
        }

        if (_attackDodgeSlowdownAll)
        {
            ProcessDodgeSlowdownAll();
        }

        if (_parryWindowOpen)
        {
            ProcessParryWindowOpen();
        }

        if (_parryWindowBeforeOpen)
        {
            ProcessParryWindowBeforeOpen();
        }

        if (_parrySlowdown)
        {
            ProcessParrySlowdown();
        }

        if (_attackStart)
        {
            ProcessAttackStart();
        }

        if (_attackPreparation)
        {
            ProcessAttackPreparation();
        }

        if (_attackExecution)
        {
            ProcessAttackExecution();
        }

        if (_attackOvershoot)
        {
            ProcessAttackOvershoot();
        }

        if (_attackBlend)
        {
            ProcessAttackBlend();
        }

        if (_attackMiddleParry)
        {
            ProcessAttackMiddleParry();
        }

        if (_attackLastParry)
        {
            ProcessAttackLastParry();
        }

        if (_attackStanceOut)
        {
            ProcessAttackStanceOut();
        }
    }

    /// <summary>
    /// Ends stance-in early so the crossfade into preparation overlaps its tail. Example:
    /// AttackStanceInTime 1.0 and AttackStanceInToAttackTime 0.3 give 0.7, so the step ends once
    /// 70% of the clip has played. If the entry crossfade from idle or block is longer, for example
    /// 0.8, the threshold is raised to 0.8 so stance-in is not cut before its own blend-in has
    /// finished.
    /// </summary>
    public void ProcessAttackStanceIn()
    {
        float animLeftTime = _attackStateData.AttackStanceInTime - _crossFadeData.AttackStanceInToAttackTime;

        float crossFadeTime = 0;
        if (_fsm.PreviousState == _owner.StateIdle)
        {
            crossFadeTime = _crossFadeData.IdleToAttackTime;
        }
        else if (_fsm.PreviousState == _owner.StateBlock)
        {
            crossFadeTime = _crossFadeData.BlockToAttackTime;
        }

        if (animLeftTime < crossFadeTime) animLeftTime = crossFadeTime;

        // Elapsed seconds are the normalized time multiplied by the configured clip length. A
        // stopped animation also ends the step.
        if (!_owner.AnimationUtil.IsPlaying() || _owner.AnimationUtil.GetNormalizedTime(_attackStateData.AnimAttackStanceIn) * _attackStateData.AttackStanceInTime > animLeftTime)
        {
            _attackStanceIn = false;
            _attackStart = true;
        }
    }

    /// <summary>
    /// Begins the current attack: crossfades into its preparation clip, turns the combat camera
    /// toward its direction, and arms the parry window when both the attack and the player allow
    /// parrying. It is used only for the first attack of a combo; later attacks are started from
    /// overshoot, blend or middle-parry.
    /// </summary>
    public void ProcessAttackStart()
    {
        float crossFadeTime = _crossFadeData.AttackStanceInToAttackTime;
        _owner.AnimationUtil.CrossFade(_nextAttackIterpolatorData.GetAnimPreparation(), _nextAttackIterpolatorData.GetPreparationTime(_attackDifficulty), crossFadeTime);
        AnimateCamera(_nextAttackIterpolatorData.GetAttackDir());

        if (_nextAttackIterpolatorData.GetPlayerCanParry() && _owner.PlayerController.CanHandleParry)
        {
            _parryWindowBeforeOpen = true;
            int selectedAttack = 0;
            // For the first attack the attack itself is passed as the "previous" attack, because
            // index -1 does not exist.
            if (_currentAttack > 0) selectedAttack = _currentAttack - 1;
            _parryWindowStartTimer = _nextAttackIterpolatorData.GetParryWindowStart(_attackDifficulty, _comboData.ComboAttacks[selectedAttack]);

            // Both hand checks may apply; when both are enabled the left spawner is assigned last
            // and wins.
            if (_nextAttackIterpolatorData.GetEnableRightHandParryFx())
            {
                _owner.EffectsController.EnemyParrySpawner = _owner.EnemyRightParrySpawner;
            }
            if (_nextAttackIterpolatorData.GetEnableLeftHandParryFx())
            {
                _owner.EffectsController.EnemyParrySpawner = _owner.EnemyLeftParrySpawner;
            }
        }

        _appliedAttackDamage = false;
        _attackStart = false;
        _attackPreparation = true;

        // An attack that cannot be blocked or cannot be dodged shows the common defenseless effect
        // once; the specific Block or Dodge effect follows later in ProcessAttackPreparation.
        if (!_nextAttackIterpolatorData.GetPlayerCanBlock() || !_nextAttackIterpolatorData.GetPlayerCanDodge())
        {
            if (!_spawnedDefenselessFeedback)
            {
                _spawnedDefenselessFeedback = true;
                if (_owner.EffectsController.CanSpawnCommonDefenselessFeedback())
                {
                    _owner.EffectsController.SpawnEnemyDefenselessFeedBackEffect(_owner.EnemyModelSpawner.ModelInstance.transform.position, EnemyEffectsController.EffectType.Common, _owner.EnemyDataWrapper.EnemyFightStyle.FightStyle);
                }
            }
        }

        _owner.RaiseEventStartAttackPreparation();
    }

    /// <summary>
    /// Waits for the preparation clip to finish, then plays execution, enables the configured
    /// weapon trails and plays the attack sound. Below that it spawns the defenseless feedback.
    /// RaiseEventLastAttackStart fires on every frame spent preparing the final attack, not just
    /// once.
    /// </summary>
    public void ProcessAttackPreparation()
    {
        if (IsEnemyLastAttack())
        {
            _owner.RaiseEventLastAttackStart();
        }

        if (!_owner.AnimationUtil.IsPlaying() || _owner.AnimationUtil.GetNormalizedTime(_nextAttackIterpolatorData.GetAnimPreparation()) >= 1f)
        {
            _owner.AnimationUtil.Play(_nextAttackIterpolatorData.GetAnimExecution(), _nextAttackIterpolatorData.GetExecutionTime(_attackDifficulty));

            _appliedAttackDamage = false;
            _attackPreparation = false;
            _attackExecution = true;

            _owner.RaiseEventStartAttackExecution();

            if (_nextAttackIterpolatorData.GetEnableRightTrailFx())
            {
                _owner.RightWeaponTrail.EnableEffect();
            }
            if (_nextAttackIterpolatorData.GetEnableLeftTrailFx())
            {
                _owner.LeftWeaponTrail.EnableEffect();
            }

            var type = _nextAttackIterpolatorData.GetAttackType();

            if (type == CombatEnums.AttackType.Strong)
            {
                _owner.SoundController.OnStrongAttack();
            }
            else
            {
                _owner.SoundController.OnWeakAttack();
            }
        }

        // Once the common effect exists, the Block effect appears when preparation has run past
        // the unbreakable time. Example: normalized 0.6 × PreparationTime 1.5 = 0.9 s, which is
        // past an unbreakable time of 0.8 s, so the effect spawns. When an attack can be neither
        // blocked nor dodged, the block branch runs first and claims _spawnedDefenselessType, so
        // only the Block effect appears.
        if (!_nextAttackIterpolatorData.GetPlayerCanBlock())
        {
            if (!_spawnedDefenselessFeedback)
            {
                _spawnedDefenselessFeedback = true;
                if (_owner.EffectsController.CanSpawnCommonDefenselessFeedback())
                {
                    _owner.EffectsController.SpawnEnemyDefenselessFeedBackEffect(_owner.EnemyModelSpawner.ModelInstance.transform.position, EnemyEffectsController.EffectType.Common, _owner.EnemyDataWrapper.EnemyFightStyle.FightStyle);   
                }
            }
            else if (!_spawnedDefenselessType)
            {
                float completePreparationTime = _owner.AnimationUtil.GetNormalizedTime(_nextAttackIterpolatorData.GetAnimPreparation());
                completePreparationTime *= _nextAttackIterpolatorData.GetPreparationTime(_attackDifficulty);

                if (completePreparationTime > _nextAttackIterpolatorData.GetUnbreakableEffectTime(_attackDifficulty))
                {
                    _owner.EffectsController.SpawnEnemyDefenselessFeedBackEffect(_owner.EnemyModelSpawner.ModelInstance.transform.position, EnemyEffectsController.EffectType.Block, _owner.EnemyDataWrapper.EnemyFightStyle.FightStyle);   
                    _spawnedDefenselessType = true;
                }
            }
        }

        if (!_nextAttackIterpolatorData.GetPlayerCanDodge())
        {
            if (!_spawnedDefenselessFeedback)
            {
                _spawnedDefenselessFeedback = true;
                if (_owner.EffectsController.CanSpawnCommonDefenselessFeedback())
                {
                    _owner.EffectsController.SpawnEnemyDefenselessFeedBackEffect(_owner.EnemyModelSpawner.ModelInstance.transform.position, EnemyEffectsController.EffectType.Common, _owner.EnemyDataWrapper.EnemyFightStyle.FightStyle);
                }
            }
            else if (!_spawnedDefenselessType)
            {
                float completePreparationTime = _owner.AnimationUtil.GetNormalizedTime(_nextAttackIterpolatorData.GetAnimPreparation());
                completePreparationTime *= _nextAttackIterpolatorData.GetPreparationTime(_attackDifficulty);

                if (completePreparationTime > _nextAttackIterpolatorData.GetUnbreakableEffectTime(_attackDifficulty))
                {
                    _owner.EffectsController.SpawnEnemyDefenselessFeedBackEffect(_owner.EnemyModelSpawner.ModelInstance.transform.position, EnemyEffectsController.EffectType.Dodge, _owner.EnemyDataWrapper.EnemyFightStyle.FightStyle);   
                    _spawnedDefenselessType = true;
                }
            }
        }
    }

    /// <summary>
    /// Applies the attack's result once the execution reaches its damage time, then moves to
    /// overshoot when the execution clip ends.
    /// </summary>
    public void ProcessAttackExecution()
    {
        // Clearing these flags lets the next attack of the combo show its own defenseless
        // feedback.
        if (!_nextAttackIterpolatorData.GetPlayerCanParry() || !_nextAttackIterpolatorData.GetPlayerCanDodge())
        {
            _spawnedDefenselessFeedback = false;
            _spawnedDefenselessType = false;
        }

        // A successful parry cancels the hit for this attack; the parry slowdown then takes over
        // the flow.
        if (!_appliedAttackDamage && !_parrySuccess)
        {
            float animCurrentTime;

            // A stopped animation counts as a fully played execution, so damage is still applied.
            if (!_owner.AnimationUtil.IsPlaying())
            {
                animCurrentTime = _nextAttackIterpolatorData.GetExecutionTime(_attackDifficulty);
            }
            else
            {
                animCurrentTime = _owner.AnimationUtil.GetNormalizedTime(_nextAttackIterpolatorData.GetAnimExecution());
                animCurrentTime *= _nextAttackIterpolatorData.GetExecutionTime(_attackDifficulty);
            }

            // Example: normalized 0.5 × ExecutionTime 0.8 = 0.4 s elapsed, which passes a damage
            // time of 0.35 s, so the player is attacked on this frame.
            if (animCurrentTime > _nextAttackIterpolatorData.GetDamageTimeInExecution(_attackDifficulty))
            {
                if (!_nextAttackIterpolatorData.GetCausesNoDamage())
                {
                    EnemyAttack attack = GetCurrentAttackData();

                    CombatEnums.AttackedResult result = CombatEnums.AttackedResult.None;
                    result = _owner.PlayerController.Attacked(attack);

                    if (result == CombatEnums.AttackedResult.Damage)
                    {
                        // Weapon blood is added on a damaging strong hit, or on any damaging hit
                        // once the player's hit-point factor is 0.5 or less.
                        if (attack.AttackType == CombatEnums.AttackType.Strong || _owner.PlayerController.GetHitPointsFactor() <= 0.5f)
                        {
                            SetDamageTexture();
                        }
                    }

                    // Dodges, blocks and successful parries all count as avoided, toward both the
                    // avoidance percentage and the perfect-break threshold.
                    if (result == CombatEnums.AttackedResult.Dodge || result == CombatEnums.AttackedResult.Block || result == CombatEnums.AttackedResult.ParrySuccess)
                    {
                        _playerAvoidanceCounter += 1f;
                        _owner.AvoidedAttacksCount++;
                    }

                    // Only the final attack turns a dodge or block into an opening. A dodged final
                    // attack starts the global slowdown and opens the dodge vulnerability window.
                    // A blocked one sends the enemy to vulnerable on the next state change.
                    // Example: 3 of 4 attacks avoided gives a percentage of 0.75.
                    if (_currentAttack == _comboData.ComboAttacks.Length - 1)
                    {
                        if (result == CombatEnums.AttackedResult.Dodge)
                        {
                            if (_owner.PlayerController.GetQteMinSuccessesToActivate(_owner.CurrentComboSize) <= _owner.AvoidedAttacksCount)
                            {
                                _owner.OpenPerfectBreakOpportunity();
                            }

                            _attackDodgeSlowdownAll = true;
                            _attackDodgeSlowdownAllTimer = _attackStateData.AttackDodgeSlowdownAllTime;
                            Time.timeScale = _attackStateData.AttackDodgeSlowdownRate;

                            _playerAvoidancePercentage = _playerAvoidanceCounter / _comboData.ComboAttacks.Length;
                            _attackVulnerableDodge = true;

                            _owner.SoundController.OnSlowDown();
                        }
                        if (result == CombatEnums.AttackedResult.Block)
                        {
                            if (_owner.PlayerController.GetQteMinSuccessesToActivate(_owner.CurrentComboSize) <= _owner.AvoidedAttacksCount)
                            {
                                _owner.OpenPerfectBreakOpportunity();
                            }

                            _playerAvoidancePercentage = _playerAvoidanceCounter / _comboData.ComboAttacks.Length;
                            _owner.StateVulnerable.SetVulnerableCause(CombatEnums.VulnerableCause.Block, _playerAvoidancePercentage);
                            _fsm.SetNextState(_owner.StateVulnerable);
                        }
                    }
                }
                
                // Set even for attacks that cause no damage, so the damage-time check stops
                // repeating for this execution.
                _appliedAttackDamage = true;
            }
        }

        // Whether or not damage was applied, the end of the execution clip moves the attack to
        // overshoot and turns off both weapon trails.
        if (!_owner.AnimationUtil.IsPlaying() || _owner.AnimationUtil.GetNormalizedTime(_nextAttackIterpolatorData.GetAnimExecution()) >= 1f)
        {
            _owner.AnimationUtil.Play(_nextAttackIterpolatorData.GetAnimOvershoot(), _nextAttackIterpolatorData.GetOvershootTime(_attackDifficulty));

            _attackExecution = false;
            _attackOvershoot = true;

            _owner.RaiseEventStartAttackOvershoot();

            _owner.RightWeaponTrail.DisableEffect();
            _owner.LeftWeaponTrail.DisableEffect();
        }
    }

    /// <summary>
    /// After the overshoot, if more attacks remain and the next attack defines both link clips for
    /// this overshoot, it plays link 1 as the next preparation and advances _currentAttack.
    /// Otherwise it plays a stance-out clip and goes to blend, which later crossfades into the next
    /// attack or into the final stance-out.
    /// </summary>
    public void ProcessAttackOvershoot()
    {
        if (!_owner.AnimationUtil.IsPlaying() || _owner.AnimationUtil.GetNormalizedTime(_nextAttackIterpolatorData.GetAnimOvershoot()) >= 1f)
        {
            if (_currentAttack < _comboData.ComboAttacks.Length - 1)
            {
                EnemyAttackInterpolatorData currentAttackIterpolatorData = _nextAttackIterpolatorData;
                _nextAttackIterpolatorData = _comboData.ComboAttacks[_currentAttack + 1];

                EnemyAttackData.EnemyAttackLinkData linkAnim1 = _nextAttackIterpolatorData.GetAnimPreparationLink(currentAttackIterpolatorData.GetAnimOvershoot(), 0);
                EnemyAttackData.EnemyAttackLinkData linkAnim2 = _nextAttackIterpolatorData.GetAnimPreparationLink(currentAttackIterpolatorData.GetAnimOvershoot(), 1);

                if (linkAnim1 != null && linkAnim2 != null)
                {
                    _owner.AnimationUtil.Play(linkAnim1.AnimPreparation, _nextAttackIterpolatorData.GetAnimLinkTime(_attackDifficulty, linkAnim1, linkAnim2));
                    AnimateCamera(_nextAttackIterpolatorData.GetAttackDir());

                    _appliedAttackDamage = false;
                    _attackOvershoot = false;
                    _attackPreparation = true;

                    if (_nextAttackIterpolatorData.GetPlayerCanParry() && _owner.PlayerController.CanHandleParry)
                    {
                        _parryWindowBeforeOpen = true;
                        // _currentAttack is incremented only below, so
                        // ComboAttacks[_currentAttack] here is still the attack just finished,
                        // matching the previous-attack argument used in the other paths.
                        _parryWindowStartTimer = _nextAttackIterpolatorData.GetParryWindowStart(_attackDifficulty, _comboData.ComboAttacks[_currentAttack]);
                        if (_nextAttackIterpolatorData.GetEnableRightHandParryFx())
                        {
                            _owner.EffectsController.EnemyParrySpawner = _owner.EnemyRightParrySpawner;
                        }
                        if (_nextAttackIterpolatorData.GetEnableLeftHandParryFx())
                        {
                            _owner.EffectsController.EnemyParrySpawner = _owner.EnemyLeftParrySpawner;
                        }
                    }

                    _currentAttack++;

                    _owner.RaiseEventStartAttackPreparation();
                }
                else
                {
                    _owner.AnimationUtil.Play(currentAttackIterpolatorData.GetAnimStanceOut(), currentAttackIterpolatorData.GetStanceOutTime(_attackDifficulty));

                    _attackOvershoot = false;
                    _attackBlend = true;

                    _owner.RaiseEventStartAttackBlend();
                }
            }
            else
            {
                _owner.AnimationUtil.Play(_nextAttackIterpolatorData.GetAnimStanceOut(), _nextAttackIterpolatorData.GetStanceOutTime(_attackDifficulty));

                _attackOvershoot = false;
                _attackBlend = true;

                _owner.RaiseEventStartAttackBlend();
            }
        }
    }

    /// <summary>
    /// Ends the stance-out clip early and uses the clip's remaining time as the crossfade length
    /// into what follows. Example: a blend percentage of 0.2 moves on once more than 80% of the
    /// clip has played, so the remaining 20% becomes the crossfade. Middle attacks flagged for an
    /// increased crossfade use MiddleAttackBlendPercentage instead of LastAttackBlendPercentage.
    /// </summary>
    public void ProcessAttackBlend()
    {
        float percentageToUse = _crossFadeData.LastAttackBlendPercentage;
        if (_nextAttackIterpolatorData.GetIncreasedMiddleAttackCrossfade() && !IsEnemyLastAttack())
        {
            percentageToUse = _crossFadeData.MiddleAttackBlendPercentage;
        }

        if (!_owner.AnimationUtil.IsPlaying() || _owner.AnimationUtil.GetNormalizedTime(_nextAttackIterpolatorData.GetAnimStanceOut()) > 1 - percentageToUse)
        {
            // Each new attack starts with a clean parry state and a time scale of 1.
            ResetParry();

            float remainingTime = _owner.AnimationUtil.GetRemainingTime(_nextAttackIterpolatorData.GetAnimStanceOut(), _nextAttackIterpolatorData.GetStanceOutTime(_attackDifficulty));
            if (_currentAttack < _comboData.ComboAttacks.Length - 1)
            {
                _currentAttack++;
                _nextAttackIterpolatorData = _comboData.ComboAttacks[_currentAttack];

                _owner.AnimationUtil.CrossFade(_nextAttackIterpolatorData.GetAnimPreparation(), _nextAttackIterpolatorData.GetPreparationTime(_attackDifficulty), remainingTime);
                AnimateCamera(_nextAttackIterpolatorData.GetAttackDir());
                
                if (_nextAttackIterpolatorData.GetPlayerCanParry() && _owner.PlayerController.CanHandleParry)
                {
                    _parryWindowBeforeOpen = true;
                    _parryWindowStartTimer = _nextAttackIterpolatorData.GetParryWindowStart(_attackDifficulty, _comboData.ComboAttacks[_currentAttack - 1]);
                    if (_nextAttackIterpolatorData.GetEnableRightHandParryFx())
                    {
                        _owner.EffectsController.EnemyParrySpawner = _owner.EnemyRightParrySpawner;
                    }
                    if (_nextAttackIterpolatorData.GetEnableLeftHandParryFx())
                    {
                        _owner.EffectsController.EnemyParrySpawner = _owner.EnemyLeftParrySpawner;
                    }
                }

                _appliedAttackDamage = false;
                _attackBlend = false;
                _attackPreparation = true;
                _owner.RaiseEventStartAttackPreparation();
            }
            else
            {
                // With no stance-out clip, the current animation keeps playing and
                // ProcessAttackStanceOut waits for it to stop before going idle.
                if (_attackStateData.AnimAttackStanceOut != null) _owner.AnimationUtil.CrossFade(_attackStateData.AnimAttackStanceOut, _attackStateData.AttackStanceOutTime, remainingTime);
                _owner.RaiseEventStartAttackStanceOut();
                _attackBlend = false;
                _attackStanceOut = true;
            }
        }
    }

    /// <summary>
    /// Follows a successful parry of a non-final attack: once the parry clip is within
    /// AttackParryPercentage of its end, it crossfades into the next attack's preparation using the
    /// clip's remaining time. The flag is set only when the parried attack was not the last, so
    /// _currentAttack + 1 stays inside the combo. ResetParry clears the flag so this step runs only
    /// once.
    /// </summary>
    public void ProcessAttackMiddleParry()
    {
        if (!_owner.AnimationUtil.IsPlaying() || _owner.AnimationUtil.GetNormalizedTime(GetParryAnim()) > 1 - _crossFadeData.AttackParryPercentage)
        {
            ResetParry();
            float remainingTime = _owner.AnimationUtil.GetRemainingTime(GetParryAnim(), GetParryAnimTime());
            _currentAttack++;
            _nextAttackIterpolatorData = _comboData.ComboAttacks[_currentAttack];

            _owner.AnimationUtil.CrossFade(_nextAttackIterpolatorData.GetAnimPreparation(), _nextAttackIterpolatorData.GetPreparationTime(_attackDifficulty), remainingTime);
            AnimateCamera(_nextAttackIterpolatorData.GetAttackDir());

            if (_nextAttackIterpolatorData.GetPlayerCanParry() && _owner.PlayerController.CanHandleParry)
            {
                _parryWindowBeforeOpen = true;
                _parryWindowStartTimer = _nextAttackIterpolatorData.GetParryWindowStart(_attackDifficulty, _comboData.ComboAttacks[_currentAttack - 1]);
                if (_nextAttackIterpolatorData.GetEnableRightHandParryFx())
                {
                    _owner.EffectsController.EnemyParrySpawner = _owner.EnemyRightParrySpawner;
                }
                if (_nextAttackIterpolatorData.GetEnableLeftHandParryFx())
                {
                    _owner.EffectsController.EnemyParrySpawner = _owner.EnemyLeftParrySpawner;
                }
            }

            _appliedAttackDamage = false;
            _attackBlend = false;
            _attackPreparation = true;
            _owner.RaiseEventStartAttackPreparation();
        }
    }

    /// <summary>
    /// One-shot follow-up to a parry of the final attack: checks for a perfect break, then asks for
    /// the vulnerable state with cause Parry and the avoidance percentage.
    /// </summary>
    public void ProcessAttackLastParry()
    {
        _attackLastParry = false;
        if (_owner.PlayerController.GetQteMinSuccessesToActivate(_owner.CurrentComboSize) <= _owner.AvoidedAttacksCount)
        {
            _owner.OpenPerfectBreakOpportunity();
        }

        _playerAvoidancePercentage = _playerAvoidanceCounter / _comboData.ComboAttacks.Length;
        _owner.StateVulnerable.SetVulnerableCause(CombatEnums.VulnerableCause.Parry, _playerAvoidancePercentage);
        _fsm.SetNextState(_owner.StateVulnerable);
    }

    /// <summary>
    /// Leaves for idle only after the stance-out animation has stopped. A player attack before then
    /// moves to block instead (see PlayerStartedAttack).
    /// </summary>
    public void ProcessAttackStanceOut()
    {
        if (!_owner.AnimationUtil.IsPlaying())
        {
            _attackStanceOut = false;

            _fsm.SetNextState(_owner.StateIdle);
        }
    }

    /// <summary>
    /// Second dodge-slowdown stage: once its timer runs out, the enemy's animations return to
    /// normal speed.
    /// </summary>
    public void ProcessDodgeSlowdownEnemy()
    {
        _attackDodgeSlowdownEnemyTimer -= _owner.CombatTimeWrapper.RealDeltaTime;
        if (_attackDodgeSlowdownEnemyTimer <= 0)
        {
            _attackDodgeSlowdownEnemy = false;
            _owner.AnimationUtil.TimeScale = 1f;
        }
    }

    /// <summary>
    /// First dodge-slowdown stage: when it expires, the game returns to normal speed while the
    /// enemy's animation stays at the same slow rate for AttackDodgeSlowdownEnemyTime. Example:
    /// AllTime 0.5, rate 0.2 and EnemyTime 1.0 mean 0.5 s of everything at 0.2 speed, then 1.0 s of
    /// only the enemy at 0.2 speed.
    /// </summary>
    public void ProcessDodgeSlowdownAll()
    {
        _attackDodgeSlowdownAllTimer -= _owner.CombatTimeWrapper.RealDeltaTime;
        if (_attackDodgeSlowdownAllTimer <= 0)
        {
            _attackDodgeSlowdownAll = false;
            Time.timeScale = 1f;
            _owner.AnimationUtil.TimeScale = _attackStateData.AttackDodgeSlowdownRate;
            _attackDodgeSlowdownEnemyTimer = _attackStateData.AttackDodgeSlowdownEnemyTime;
            _attackDodgeSlowdownEnemy = true;
        }
    }

    /// <summary>
    /// Closes the parry window when its duration has elapsed; a parry attempt closes it earlier.
    /// </summary>
    public void ProcessParryWindowOpen()
    {
        _parryWindowDurationTimer -= _owner.CombatTimeWrapper.RealDeltaTime;
        if (_parryWindowDurationTimer <= 0)
        {
            _parryWindowOpen = false;
        }
    }

    public void ProcessParryWindowBeforeOpen()
    {
        _parryWindowStartTimer -= _owner.CombatTimeWrapper.RealDeltaTime;
        if (_parryWindowStartTimer <= 0)
        {
            // Duration is read from the current attack with null link arguments.
            _parryWindowDurationTimer = _nextAttackIterpolatorData.GetParryWindowDuration(_attackDifficulty, null, null);
            _parryWindowBeforeOpen = false;
            _parryWindowOpen = true;
        }
    }

    /// <summary>
    /// Runs the slowdown that follows any parry attempt. While Time.timeScale is 0 the timer does
    /// not advance. On the first tick the timer still equals its start value and loses only 0.001,
    /// so the full real-time countdown starts on the next frame. When it expires, time returns to
    /// normal; after a success the attack phases stop, the parry clip plays and the middle or last
    /// follow-up is chosen.
    /// </summary>
    public void ProcessParrySlowdown()
    {
        if (Time.timeScale > 0)
        {
            if (_parrySlowdownTimer == _attackStateData.AttackParrySlowdownAllTime)
            {
                _parrySlowdownTimer -= 0.001f;
            }
            else
            {
                _parrySlowdownTimer -= _owner.CombatTimeWrapper.RealDeltaTime;
            }
        }

        if (_parrySlowdownTimer <= 0)
        {
            _parrySlowdown = false;
            Time.timeScale = 1f;

            if (_parrySuccess)
            {
                _parrySuccess = false;

                _attackStart = false;
                _attackPreparation = false;
                _attackExecution = false;
                _attackOvershoot = false;
                _attackBlend = false;

                _owner.AnimationUtil.Play(GetParryAnim(), GetParryAnimTime());

                // The player starts its parry response at the same moment the enemy's parry clip
                // begins.
                _owner.PlayerController.StartParry();

                _owner.RightWeaponTrail.DisableEffect();
                _owner.LeftWeaponTrail.DisableEffect();

                // AvoidedAttacksCount was already raised in PlayerStartedAttack; only the
                // percentage counter is raised here.
                _playerAvoidanceCounter++;

                if (_currentAttack == _comboData.ComboAttacks.Length - 1)
                {
                    _attackLastParry = true;
                }
                else
                {
                    _attackMiddleParry = true;
                }
            }
        }
    }

    /// <summary>
    /// Builds the hit sent to the player from the current attack and the enemy's stats. Any attack
    /// type other than Weak uses the strong power and stamina drain, and AdditionalDamage is added
    /// to either power.
    /// </summary>
    public EnemyAttack GetCurrentAttackData()
    {
        EnemyAttack attack = new EnemyAttack();
        attack.AttackType = _nextAttackIterpolatorData.GetAttackType();
        if (attack.AttackType == CombatEnums.AttackType.Weak)
        {
            attack.AttackPower = _statsData.AttackPowerWeak + _owner.AdditionalDamage;
            attack.StaminaDrain = _statsData.StaminaDrainWeak;
        }
        else
        {
            attack.AttackPower = _statsData.AttackPowerStrong + _owner.AdditionalDamage;
            attack.StaminaDrain = _statsData.StaminaDrainStrong;
        }

        attack.PlayerCanBlock = _nextAttackIterpolatorData.GetPlayerCanBlock();
        attack.PlayerCanDodge = _nextAttackIterpolatorData.GetPlayerCanDodge();
        attack.PlayerCanParry = _nextAttackIterpolatorData.GetPlayerCanParry();
        attack.PlayerCanMiss = _nextAttackIterpolatorData.GetPlayerCanMiss();
        
        if (_currentAttack == _comboData.ComboAttacks.Length - 1)
        {
            attack.EnemyLastAttack = true;
        }
        else
        {
            attack.EnemyLastAttack = false;
        }

        attack.AttackDir = _nextAttackIterpolatorData.GetAttackDir();

        return attack;
    }

    /// <summary>
    /// Handles a player hit while the enemy attacks. The checks run in order: Miss while preparing
    /// an attack that allows missing; the dodge vulnerability window; a graze at full attack power
    /// when NoGrazeEnabled is set; otherwise a scratch using AttackPowerScratch. The cast requires
    /// the owner's PlayerController to be of type PlayerController, or it throws
    /// InvalidCastException.
    /// </summary>
    public override CombatEnums.AttackedResult Attacked(PlayerAttack playerAttack)
    {
        //Miss
        if (_attackPreparation && _nextAttackIterpolatorData.GetPlayerCanMiss())
            return CombatEnums.AttackedResult.Miss;


        //Dodge Vulnerability Window
        if (_attackVulnerableDodge)
        {
            // SetState switches immediately rather than on the next change, so the same player
            // attack can be passed on to the vulnerable state and resolved there.
            _owner.StateVulnerable.SetVulnerableCause(CombatEnums.VulnerableCause.Dodge, _playerAvoidancePercentage);
            _fsm.SetState(_owner.StateVulnerable);
            return _owner.StateVulnerable.Attacked(playerAttack);
        }


        //Graze
        if (((PlayerController)_owner.PlayerController).NoGrazeEnabled)
        {
            // This path uses the full AttackPower, while the default path below uses
            // AttackPowerScratch; both report Scratch.
            _owner.ReduceHitPoints(playerAttack.AttackPower, playerAttack.Type);

            AnimationClip hitReactionAnim = null;
            if (playerAttack.Direction == CombatEnums.Direction.Up || playerAttack.Direction == CombatEnums.Direction.UpLeft || playerAttack.Direction == CombatEnums.Direction.UpRight)
            {
                hitReactionAnim = _owner.EnemyDataWrapper.EnemyFightStyle.EnemyStateScratch.AnimHeadUp;
            }
            // Side directions are mirrored: a hit from the player's Left plays the head-right
            // reaction and Right plays head-left. Directions with no listed case leave no reaction
            // clip.
            if (playerAttack.Direction == CombatEnums.Direction.Left)
            {
                hitReactionAnim = _owner.EnemyDataWrapper.EnemyFightStyle.EnemyStateScratch.AnimHeadRight;
            }
            if (playerAttack.Direction == CombatEnums.Direction.Right)
            {
                hitReactionAnim = _owner.EnemyDataWrapper.EnemyFightStyle.EnemyStateScratch.AnimHeadLeft;
            }
            if (playerAttack.Direction == CombatEnums.Direction.Down || playerAttack.Direction == CombatEnums.Direction.DownLeft || playerAttack.Direction == CombatEnums.Direction.DownRight)
            {
                hitReactionAnim = _owner.EnemyDataWrapper.EnemyFightStyle.EnemyStateScratch.AnimHeadDown;
            }

            if (playerAttack.Type == CombatEnums.AttackType.Strong)
            {
                _owner.SoundController.OnDamageStrong();
            }
            else
            {
                _owner.SoundController.OnDamageWeak();
            }

            // The reaction is mixed over the back node with a 0.25 fade and the fight style's
            // TargetWeight, and only when both the clip and the node exist.
            if (hitReactionAnim != null && _owner.EnemyModelSpawner.GetBackNode() != null)
            {
                _owner.AnimationUtil.PlayMixing(hitReactionAnim, 0.25f, _owner.EnemyDataWrapper.EnemyFightStyle.EnemyStateScratch.TargetWeight, _owner.EnemyModelSpawner.GetBackNode().transform);
            }

            return CombatEnums.AttackedResult.Scratch;
        }

        _owner.ReduceHitPoints(playerAttack.AttackPowerScratch, playerAttack.Type);

        return CombatEnums.AttackedResult.Scratch;
    }

    /// <summary>
    /// Called when the player begins an attack. An open perfect-break opportunity is reported as
    /// missed. An open parry window, before damage is applied, is used up by any attempt, success
    /// or failure, and starts the parry slowdown. During stance-out the enemy switches to block.
    /// </summary>
    public override CombatEnums.AttackedResult PlayerStartedAttack(PlayerAttack playerAttack)
    {
        if (_owner.IsOpenForPerfectBreak)
        {
            _owner.PlayerMissedPerfectBreak();
        }

        if (_parryWindowOpen && !_appliedAttackDamage)
        {
            _parryWindowOpen = false;
            Time.timeScale = _attackStateData.AttackParrySlowdownRate;
            _parrySlowdownTimer = _attackStateData.AttackParrySlowdownAllTime;

            // Only a success counts toward AvoidedAttacksCount; the follow-up animation waits
            // until the slowdown ends in ProcessParrySlowdown.
            if (CheckParrySuccess(playerAttack))
            {
                _parrySlowdown = true;
                _parrySuccess = true;
                _owner.AvoidedAttacksCount++;
                return CombatEnums.AttackedResult.ParrySuccess;
            }
            else
            {
                _parrySlowdown = true;
                return CombatEnums.AttackedResult.ParryFail;
            }
        }

        if (_attackStanceOut)
        {
            //If we were using a non-damaging combo animation as a counter, make sure to inform the enemy blocking state so he can actually do the counter
            if (_nextAttackIterpolatorData.GetCausesNoDamage())
            {
                _owner.StateBlock.ActiveCounterAttack();
            }

            _fsm.SetNextState(_owner.StateBlock);
        }

        return CombatEnums.AttackedResult.None;
    }

    /// <summary>
    /// Maps the attack direction to a camera angle going around from Down at 0: DownRight 45, Right
    /// 90, UpRight 135, Up 180, UpLeft 225, Left 270, DownLeft 315. A direction with no case keeps
    /// 0.
    /// </summary>
    public void AnimateCamera(CombatEnums.Direction attackDir)
    {
        var angle = 0f;
        switch (attackDir)
        {
            case CombatEnums.Direction.Right:
                angle = 90;
                break;
            case CombatEnums.Direction.UpRight:
                angle = 90 + 45;
                break;
            case CombatEnums.Direction.Up:
                angle = 90 + 90;
                break;
            case CombatEnums.Direction.UpLeft:
                angle = 90 + 90 + 45;
                break;
            case CombatEnums.Direction.Left:
                angle = 270;
                break;
            case CombatEnums.Direction.DownLeft:
                angle = 270 + 45;
                break;
            case CombatEnums.Direction.Down:
                angle = 0;
                break;
            case CombatEnums.Direction.DownRight:
                angle = 45;
                break;
        }

        _owner.CombatCamera.ExecuteAttack(angle, attackDir, AttackCameraBehaviour.AttackConfig.ENEMY_ATTACK);
    }

    /// <summary>
    /// Clears all parry flags and timers and also restores Time.timeScale, so it ends any parry
    /// slowdown; it is called at every new attack and on exit.
    /// </summary>
    private void ResetParry()
    {
        _attackMiddleParry = false;
        _attackLastParry = false;
        _parryWindowStartTimer = 0;
        _parryWindowDurationTimer = 0;
        _parryWindowBeforeOpen = false;
        _parryWindowOpen = false;
        _parrySlowdown = false;
        _parrySlowdownTimer = 0;
        _parrySuccess = false;
        Time.timeScale = 1f;
    }

    /// <summary>
    /// Maps the player's swipe angle into [0, 360): a positive a becomes 360 - a and any other
    /// value is negated. It then compares this with the angle expected for the attack direction,
    /// using the shorter way around the circle. Example: angle 90 becomes 270, which equals Right's
    /// 270, so the difference is 0. Expected 0 against 350 gives 350, wrapped to 10, which passes
    /// with a tolerance of 10 or more because the check is inclusive.
    /// </summary>
    private bool CheckParrySuccess(PlayerAttack playerAttack)
    {
        var angle = playerAttack.Angle;
        if (angle > 0)
        {
            angle = 360 - angle;
        }
        else
        {
            angle = -angle;
        }

        var tolerance = playerAttack.ParryAngleTolerance;
        var parryAngle = 0f;
        var attackDir = _nextAttackIterpolatorData.GetAttackDir();

        switch (attackDir)
        {
            case CombatEnums.Direction.Up:
                parryAngle = 180f;
                break;

            case CombatEnums.Direction.UpRight:
                parryAngle = 225f;
                break;

            case CombatEnums.Direction.Right:
                parryAngle = 270f;
                break;
                
            case CombatEnums.Direction.DownRight:
                parryAngle = 315f;
                break;
                
            case CombatEnums.Direction.Down:
                parryAngle = 0f;
                break;
                
            case CombatEnums.Direction.DownLeft:
                parryAngle = 45f;
                break;
                
            case CombatEnums.Direction.Left:
                parryAngle = 90f;
                break;

            case CombatEnums.Direction.UpLeft:
                parryAngle = 135f;
                break;
        }

        var diff = Mathf.Abs(parryAngle - angle);
        if (diff > 180f)
        {
            diff = 360 - diff;
        }

        if (diff <= tolerance)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Chooses the parry clip: the attack's own clip comes first, then the break clip for the final
    /// attack, then a clip by attack type and direction from the fight-style data. Any other
    /// combination yields null and logs an error.
    /// </summary>
    private AnimationClip GetParryAnim()
    {
        AnimationClip ret = null;

        if (_nextAttackIterpolatorData.GetAnimParry() != null)
        {
            ret = _nextAttackIterpolatorData.GetAnimParry();
        }
        else
        {
            if (_currentAttack == _comboData.ComboAttacks.Length - 1)
            {
                ret = _attackStateData.AnimParryBreak;
            }
            else
            {
                if (_nextAttackIterpolatorData.GetAttackType() == CombatEnums.AttackType.Weak)
                {
                    switch (_nextAttackIterpolatorData.GetAttackDir())
                    {
                        case CombatEnums.Direction.Up:
                            ret = _attackStateData.AnimParryWeakUp;
                            break;
                        case CombatEnums.Direction.UpRight:
                            ret = _attackStateData.AnimParryWeakUpRight;
                            break;
                        case CombatEnums.Direction.Right:
                            ret = _attackStateData.AnimParryWeakRight;
                            break;
                        case CombatEnums.Direction.DownRight:
                            ret = _attackStateData.AnimParryWeakDownRight;
                            break;
                        case CombatEnums.Direction.Down:
                            ret = _attackStateData.AnimParryWeakDown;
                            break;
                        case CombatEnums.Direction.DownLeft:
                            ret = _attackStateData.AnimParryWeakDownLeft;
                            break;
                        case CombatEnums.Direction.Left:
                            ret = _attackStateData.AnimParryWeakLeft;
                            break;
                        case CombatEnums.Direction.UpLeft:
                            ret = _attackStateData.AnimParryWeakUpLeft;
                            break;
                    }
                }
                if (_nextAttackIterpolatorData.GetAttackType() == CombatEnums.AttackType.Strong)
                {
                    switch (_nextAttackIterpolatorData.GetAttackDir())
                    {
                        case CombatEnums.Direction.Up:
                            ret = _attackStateData.AnimParryStrongUp;
                            break;
                        case CombatEnums.Direction.UpRight:
                            ret = _attackStateData.AnimParryStrongUpRight;
                            break;
                        case CombatEnums.Direction.Right:
                            ret = _attackStateData.AnimParryStrongRight;
                            break;
                        case CombatEnums.Direction.DownRight:
                            ret = _attackStateData.AnimParryStrongDownRight;
                            break;
                        case CombatEnums.Direction.Down:
                            ret = _attackStateData.AnimParryStrongDown;
                            break;
                        case CombatEnums.Direction.DownLeft:
                            ret = _attackStateData.AnimParryStrongDownLeft;
                            break;
                        case CombatEnums.Direction.Left:
                            ret = _attackStateData.AnimParryStrongLeft;
                            break;
                        case CombatEnums.Direction.UpLeft:
                            ret = _attackStateData.AnimParryStrongUpLeft;
                            break;
                    }
                }
            }
        }

        if (ret == null)
        {
            Debug.LogError("EnemyStateAttack - Missing parry animation.");
        }

        return ret;
    }

    /// <summary>
    /// Duration that matches GetParryAnim's choice: the attack's own parry time, else the
    /// last-parry or middle-parry time by position in the combo.
    /// </summary>
    private float GetParryAnimTime()
    {
        if (_nextAttackIterpolatorData.GetAnimParry() != null)
        {
            return _nextAttackIterpolatorData.GetParryTime();
        }

        if (_currentAttack == _comboData.ComboAttacks.Length - 1)
        {
            return _attackStateData.AnimLastParryTime;
        }
        else
        {
            return _attackStateData.AnimMiddleParryTime;
        }
    }

    /// <summary>
    /// A hand counts as equipped only when its model instance exists and has a renderer whose
    /// material can take the decal.
    /// </summary>
    private bool IsWeaponRightEquipped()
    {
        if (_owner.EnemyModelSpawner.ModelRightHandInstance != null && 
            _owner.EnemyModelSpawner.ModelRightHandInstance.renderer != null)
        {
            return true;
        }
        return false;
    }

    private bool IsWeaponLeftEquipped()
    {
        if (_owner.EnemyModelSpawner.ModelLeftHandInstance != null && 
            _owner.EnemyModelSpawner.ModelLeftHandInstance.renderer != null)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Puts BloodTexture0 on the _DecalMap slot of each equipped weapon. The left hand is handled
    /// only for the Claws, DualWeapon and Giant fight styles. It loads the attack data if it is not
    /// already held, so it also works from Init before the state is entered.
    /// </summary>
    public void ClearDamageTexture()
    {
        if (_attackStateData == null)
        {
            _attackStateData = _owner.EnemyDataWrapper.EnemyFightStyle.EnemyStateAttack;
        }

        if (IsWeaponRightEquipped())
        {
            _owner.EnemyModelSpawner.ModelRightHandInstance.renderer.material.TrySetTexture("_DecalMap", _attackStateData.BloodTexture0);
        }

        if (IsWeaponLeftEquipped())
        {
            if (_owner.EnemyDataWrapper.EnemyFightStyle.FightStyle == CombatEnums.FightStyles.Claws ||
                _owner.EnemyDataWrapper.EnemyFightStyle.FightStyle == CombatEnums.FightStyles.DualWeapon ||
                _owner.EnemyDataWrapper.EnemyFightStyle.FightStyle == CombatEnums.FightStyles.Giant)
            {
                _owner.EnemyModelSpawner.ModelLeftHandInstance.renderer.material.TrySetTexture("_DecalMap", _attackStateData.BloodTexture0);
            }
        }
    }

    /// <summary>
    /// Re-applies BloodTexture1 to each hand flagged as bloody, using the same left-hand
    /// fight-style rule; nothing changes when violence is disabled in settings.
    /// </summary>
    public void ReEvalDamageTexture()
    {
        if (SettingsManager.Instance.ViolenceEnabled)
        {
            if (_attackStateData == null)
            {
                _attackStateData = _owner.EnemyDataWrapper.EnemyFightStyle.EnemyStateAttack;
            }

            if (_weaponBloodRight)
            {
                _owner.EnemyModelSpawner.ModelRightHandInstance.renderer.material.TrySetTexture("_DecalMap", _attackStateData.BloodTexture1);
            }
            if (_weaponBloodLeft)
            {
                if (_owner.EnemyDataWrapper.EnemyFightStyle.FightStyle == CombatEnums.FightStyles.Claws ||
                    _owner.EnemyDataWrapper.EnemyFightStyle.FightStyle == CombatEnums.FightStyles.DualWeapon ||
                    _owner.EnemyDataWrapper.EnemyFightStyle.FightStyle == CombatEnums.FightStyles.Giant)
                {
                    _owner.EnemyModelSpawner.ModelLeftHandInstance.renderer.material.TrySetTexture("_DecalMap", _attackStateData.BloodTexture1);
                }
            }
        }
    }

    /// <summary>
    /// Marks and textures each hand at most once. A hand is affected only when the current attack
    /// enables that hand's weapon trail and the weapon is equipped, so only the striking weapon
    /// receives blood.
    /// </summary>
    public void SetDamageTexture()
    {
        if (SettingsManager.Instance.ViolenceEnabled)
        {
            if (_attackStateData == null)
            {
                _attackStateData = _owner.EnemyDataWrapper.EnemyFightStyle.EnemyStateAttack;
            }

            if (!_weaponBloodRight)
            {
                if (_nextAttackIterpolatorData.GetEnableRightTrailFx() && IsWeaponRightEquipped())
                {
                    _weaponBloodRight = true;
                    _owner.EnemyModelSpawner.ModelRightHandInstance.renderer.material.TrySetTexture("_DecalMap", _attackStateData.BloodTexture1);
                }
            }
            if (!_weaponBloodLeft)
            {
                // The left hand is considered only for the Claws, DualWeapon and Giant fight
                // styles, the same rule as in ClearDamageTexture.
                if (_owner.EnemyDataWrapper.EnemyFightStyle.FightStyle == CombatEnums.FightStyles.Claws ||
                    _owner.EnemyDataWrapper.EnemyFightStyle.FightStyle == CombatEnums.FightStyles.DualWeapon ||
                    _owner.EnemyDataWrapper.EnemyFightStyle.FightStyle == CombatEnums.FightStyles.Giant)
                {
                    if (_nextAttackIterpolatorData.GetEnableLeftTrailFx() && IsWeaponLeftEquipped())
                    {
                        _weaponBloodLeft = true;
                        _owner.EnemyModelSpawner.ModelLeftHandInstance.renderer.material.TrySetTexture("_DecalMap", _attackStateData.BloodTexture1);
                    }
                }
            }
        }
    }
}
