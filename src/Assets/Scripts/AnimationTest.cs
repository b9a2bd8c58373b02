/*
 * Cycles a spawned enemy model through the attack combo of the selected enemy visual pack, with a
 * player model standing opposite it that plays a hit animation when each attack lands. ResetEnemy
 * places both models at two fixed arena nodes and starts the enemy's stance-in clip. Each frame,
 * Update reads the clip and duration for the current phase through GetAttackDataInformation, which
 * takes them either from the enemy pack or from its easy or hard attack data. It then advances the
 * phase once the enemy's clip stops playing. Keyboard input switches the enemy, difficulty,
 * current combo attack and pause-on-hit, and resumes a paused attack.
 */
using UnityEngine;
using System.Collections;

public class AnimationTest : MonoBehaviour
{
    /// <summary>
    /// Enemy packs indexed by _currentEnemy; the arrow keys keep that index inside 0..Length-1 by
    /// wrapping.
    /// </summary>
    public EnemyVisualDataPack []       _visuals;
    public PlayerConfig.PlayerVisual    _playerVisual;
    public AnimationClip                _playerIdleAnimation;
    public AnimationClip                _playerHitAnimation;
    public SpriteText                   _dificultyText;
    public SpriteText                   _pauseText;

    private ModelSpawner _playerModelSpawner;
    private AnimationUtil _playerAnimUtil;
    
    private ModelSpawner _enemyModelSpawner;
    private AnimationUtil _enemyAnimUtil;

    /// <summary>
    /// Phases of one attack cycle, in the order Update steps through them; Blend can jump back to
    /// Execution when two attacks link.
    /// </summary>
    private enum AnimState
    {
        In,
        Preparation,
        Execution,
        Overshoot,
        Blend,
        Out
    };
    /// <summary>
    /// Names the phase whose clip starts when the current clip finishes, so it runs one step ahead
    /// of the screen: while it reads Overshoot, the execution clip is playing.
    /// </summary>
    private AnimState _animState = AnimState.Preparation;

    /// <summary>
    /// Fraction of the execution clip's duration after which the hit lands; it is compared with
    /// elapsed time divided by that duration.
    /// </summary>
    private float _applyDamagePercentage;
    private float _executionTimeElapsed;
    /// <summary>
    /// Used only in the Out phase: false until the stance-out clip has been started, then true
    /// until stance-in is played again.
    /// </summary>
    private bool _stanceOut = false;
    private int _currentEnemy = 0;
    private bool _hardMode = false;
    private bool _damageApplied;
    private bool _pauseEnabled;


    /// <summary>
    /// Coroutine that rebuilds the scene for _currentEnemy and restarts the cycle at stance-in. It
    /// is started from Awake and whenever the arrow keys change the enemy.
    /// </summary>
    IEnumerator ResetEnemy()
    {
        Transform enemyPos = GameObject.Find("Arena01CombatPosition/CombatPosNode01").transform;
        Transform playeryPos = GameObject.Find("Arena01CombatPosition/CombatPosNode06").transform;
        _animState = AnimState.Preparation;
        _stanceOut = false;
        _enemyAnimUtil = null;
        Destroy(_enemyModelSpawner.ModelInstance);
        Destroy(_enemyModelSpawner.ModelHeadInstance);
        Destroy(_enemyModelSpawner.ModelRightHandInstance);
        Destroy(_enemyModelSpawner.ModelLeftHandInstance);
        Destroy(_enemyModelSpawner.ModelRightFootInstance);
        Destroy(_enemyModelSpawner.ModelLeftFootInstance);
        // Unity's Destroy takes effect at the end of the frame, so waiting one frame removes the
        // old enemy parts before the new enemy is spawned.
        yield return null;
        // The player is spawned only the first time; later resets keep the existing player model.
        if (_playerModelSpawner.ModelInstance == null)
        {
            _playerModelSpawner.InitPlayer(_playerVisual, null);
            _playerAnimUtil = _playerModelSpawner.GetAnimationUtil();
            _playerAnimUtil.Play(_playerIdleAnimation, WrapMode.Loop);
            _playerModelSpawner.ModelInstance.transform.parent = playeryPos;
            _playerModelSpawner.ModelInstance.transform.localPosition = new Vector3(0, 0, 0);
            _playerModelSpawner.ModelInstance.transform.localRotation = new Quaternion(0, 0, 0, 0);
        }
        yield return null;
        if (_visuals.Length > _currentEnemy)
        {
            _enemyModelSpawner.InitEnemy(_visuals[_currentEnemy].EnemyVisual, null);
            _enemyModelSpawner.ModelInstance.transform.parent = enemyPos;
            _enemyModelSpawner.ModelInstance.transform.localPosition = new Vector3(0, 0, 0);
            _enemyModelSpawner.ModelInstance.transform.localRotation = new Quaternion(0, 0, 0, 0);
        }
        _visuals[_currentEnemy].AddAttacks();
        _enemyAnimUtil = _enemyModelSpawner.GetAnimationUtil();
        // Update stays in Preparation until this stance-in clip stops playing, then starts the
        // attack's preparation clip.
        _enemyAnimUtil.Play(_visuals[_currentEnemy].StanceIn, _visuals[_currentEnemy].StanceInTime);
        _animState = AnimState.Preparation;
    }

    void Awake ()
    {
        // Both spawners are added to this same GameObject and are told apart only by the field
        // that holds them.
        _enemyModelSpawner = gameObject.AddComponent<ModelSpawner>();
        _playerModelSpawner = gameObject.AddComponent<ModelSpawner>();

        if (_visuals.Length > _currentEnemy)
            StartCoroutine(ResetEnemy());
        _dificultyText.Text = "Easy Dificulty";
        _pauseText.Text = "Pause Disabled";
        _pauseEnabled = false;

        _visuals[_currentEnemy].AddAttacks();
    }

    /// <summary>
    /// Fills exactly one of the two outputs, as chosen by getAnimation, for the given phase. In and
    /// Out read the enemy pack's own stance clips. The other phases read the current combo attack's
    /// easy or hard data. The unused output stays null or 0.
    /// </summary>
    void GetAttackDataInformation(AnimState selectedState, out AnimationClip animation,out float time, bool getAnimation)
    {
        animation = null;
        time = 0;

        EnemyVisualDataPack visualData = _visuals[_currentEnemy];

        // Resolved for every phase, including In and Out, so the current combo attack index must
        // be valid even when its data is not used.
        EnemyAttackData attackData = GetCurrentDificultyAttackData(visualData.ComboToEdit.ComboAttacks[visualData.CurrentComboAttack]); 

        switch (selectedState)
        {
            case AnimState.In:
                if (getAnimation)
                    animation = visualData.StanceIn;
                else
                    time = visualData.StanceInTime;
                
                break;
            case AnimState.Preparation:
                if (getAnimation)
                    animation = attackData.AnimPreparation;
                else
                    time = attackData.PreparationTime;
                break;
            case AnimState.Execution:
                if (getAnimation)
                    animation = attackData.AnimExecution;
                else
                    time = attackData.ExecutionTime;
                break;
            case AnimState.Overshoot:
                if (getAnimation)
                    animation = attackData.AnimOvershoot;
                else
                    time = attackData.OvershootTime;
                break;
            case AnimState.Blend:
                if (getAnimation)
                    animation = attackData.AnimStanceOut;
                else
                    time = attackData.StanceOutTime;
                break;
            case AnimState.Out:
                if (getAnimation)
                    animation = visualData.StanceOut;
                else
                    time = visualData.StanceOutTime;
                break;
        }
    }

    /// <summary>
    /// Hard mode selects AttackHard and easy mode selects AttackEasy from the same attack entry.
    /// </summary>
    EnemyAttackData GetCurrentDificultyAttackData(EnemyAttackInterpolatorData enemyData)
    {
        EnemyAttackData data;
        if (_hardMode)
            data = enemyData.AttackHard;
        else
            data = enemyData.AttackEasy;
        return data;
    }

    float GetCurrentDificultyAnimationTime(AnimState selectedState)
    {
        float time = 0;
        AnimationClip animation = null;
        GetAttackDataInformation(selectedState, out animation, out time, false);
      
        return time;
    }

    AnimationClip GetCurrentDificultyAnimationClip(AnimState selectedState)
    {
        AnimationClip animation = new AnimationClip();
        float time = 0;
        GetAttackDataInformation(selectedState, out animation, out time, true);

        return animation;
    }

    void UpdateInput()
    {
         // Wraps at both ends: with three packs, Left from 0 goes to 2 and Right from 2 goes to 0.
         // Both then reset the scene.
         if (Input.GetKeyDown(KeyCode.LeftArrow ) )
        {
            _currentEnemy--;
            if (_currentEnemy < 0)
                _currentEnemy = _visuals.Length - 1;
            StartCoroutine(ResetEnemy());
        }

         if (Input.GetKeyDown(KeyCode.RightArrow))
         {
             _currentEnemy++;
             if (_currentEnemy == _visuals.Length)
                 _currentEnemy = 0;
             StartCoroutine(ResetEnemy());
         }

         if (Input.GetKeyDown(KeyCode.H))
         {
             _hardMode = !_hardMode;
             if (_hardMode)
                 _dificultyText.Text = "Hard Dificulty";
             else
                 _dificultyText.Text = "Easy Dificulty";
         }

         // A and D step the current combo attack with the same wrap-around. They do not restart
         // the cycle, so the new index takes effect the next time a phase reads it.
         if (Input.GetKeyDown(KeyCode.A))
         {
             _visuals[_currentEnemy].CurrentComboAttack--;
             if (_visuals[_currentEnemy].CurrentComboAttack < 0)
                 _visuals[_currentEnemy].CurrentComboAttack = _visuals[_currentEnemy].ComboToEdit.ComboAttacks.Length - 1;
         }

         if (Input.GetKeyDown(KeyCode.D))
         {
             _visuals[_currentEnemy].CurrentComboAttack++;
             if (_visuals[_currentEnemy].CurrentComboAttack >= _visuals[_currentEnemy].ComboToEdit.ComboAttacks.Length )
                 _visuals[_currentEnemy].CurrentComboAttack = 0;
         }

         if (Input.GetKeyDown(KeyCode.P))
         {
             _pauseEnabled = !_pauseEnabled;
             if (_pauseEnabled)
                 _pauseText.Text = "Pause Enabled";
             else
                 _pauseText.Text = "Pause Disabled";
         }

         // Undoes the pause applied when a hit lands while pause-on-hit is on.
         if (Input.GetKeyDown(KeyCode.Return) )
         {
             _enemyAnimUtil.Resume();
         }
    }


    // Update is called once per frame
	void Update ()
    {
        // Read before input is handled, so both values belong to the phase and settings at the
        // start of this frame.
        AnimationClip animation = GetCurrentDificultyAnimationClip(_animState);
        float time = GetCurrentDificultyAnimationTime(_animState);
        UpdateInput();

        if (_enemyAnimUtil != null)
        {
            // Any exception thrown while advancing the phases is caught and logged with the
            // current combo and attack names, and the frame carries on.
            try
            {
                switch (_animState)
                {
                    case AnimState.Preparation:
                        // Starts the preparation clip and sets up damage tracking for the coming
                        // execution.
                        if (_enemyAnimUtil.IsPlaying() == false)
                        {
                            _enemyAnimUtil.Play(animation, time);
                            _animState = AnimState.Execution;
                            _executionTimeElapsed = 0;
                            _damageApplied = false;

                            EnemyAttackData attackData = GetCurrentDificultyAttackData(_visuals[_currentEnemy].ComboToEdit.ComboAttacks[_visuals[_currentEnemy].CurrentComboAttack]);
                            // The damage point comes from the attack being started, at the
                            // difficulty active right now.
                            _applyDamagePercentage = attackData.ApplyDamageTime;
                        }
                        break;
                    case AnimState.Execution:
                        if (_enemyAnimUtil.IsPlaying() == false)
                        {
                            _enemyAnimUtil.Play(animation, time);
                            _animState = AnimState.Overshoot;
                        }
                        break;
                    case AnimState.Overshoot:
                        if (_enemyAnimUtil.IsPlaying() == false)
                        {
                            _enemyAnimUtil.Play(animation, time);
                            _animState = AnimState.Blend;
                        }
                        else if (!_damageApplied)
                        {
                            // Example: with an execution time of 0.8 and an ApplyDamageTime of
                            // 0.5, the player's hit plays once more than 0.4 seconds have passed.
                            // The divisor is read again each frame, so a difficulty change
                            // mid-attack rescales the ratio.
                            _executionTimeElapsed += Time.deltaTime;
                            float currElapsedTime = _executionTimeElapsed / GetCurrentDificultyAnimationTime(AnimState.Execution);
                            if (currElapsedTime > _applyDamagePercentage)
                            {
                                _damageApplied = true;
                                _playerAnimUtil.Stop();
                                _playerAnimUtil.Play(_playerHitAnimation);
                                if (_pauseEnabled)
                                    _enemyAnimUtil.Pause();
                            }
                        }
                        break;
                    case AnimState.Blend:
                        if (_enemyAnimUtil.IsPlaying() == false)
                        {
                           
                            // The overshoot clip has just ended. If another attack follows and
                            // both preparation links from this overshoot exist, the link clip is
                            // played and the cycle goes straight back to Execution. Otherwise the
                            // attack's stance-out clip plays and the cycle returns to Preparation.
                            EnemyAttackInterpolatorData prevEnemyAttack = _visuals[_currentEnemy].ComboToEdit.ComboAttacks[_visuals[_currentEnemy].CurrentComboAttack];
                            if (_visuals[_currentEnemy].CurrentComboAttack < _visuals[_currentEnemy].ComboToEdit.ComboAttacks.Length - 1)
                            {
                                EnemyAttackInterpolatorData nextEnemyAttack = _visuals[_currentEnemy].ComboToEdit.ComboAttacks[_visuals[_currentEnemy].CurrentComboAttack + 1];
                                EnemyAttackData.EnemyAttackLinkData prevAttackData = nextEnemyAttack.GetAnimPreparationLink(prevEnemyAttack.GetAnimOvershoot(), 0);
                                EnemyAttackData.EnemyAttackLinkData nextAttackData = nextEnemyAttack.GetAnimPreparationLink(prevEnemyAttack.GetAnimOvershoot(), 1);
                                //esta el caso normal
                                if (prevAttackData != null && nextAttackData != null)
                                {
                                    // Easy mode uses link part 0 and hard mode uses part 1 to get
                                    // the link clip's duration.
                                    int attackLinkPart = 0;
                                    if (_hardMode)
                                        attackLinkPart = 1;
                                    float animTime = nextEnemyAttack.GetAnimLinkTime(attackLinkPart, prevAttackData, nextAttackData);
                                    _enemyAnimUtil.Play(prevAttackData.AnimPreparation, animTime);
                                    _animState = AnimState.Execution;
                                    _executionTimeElapsed = 0;
                                    _damageApplied = false;
                                    // The damage point is taken from the next attack, because its
                                    // execution clip plays next.
                                    _applyDamagePercentage = GetCurrentDificultyAttackData(nextEnemyAttack).ApplyDamageTime;
                                }
                                else  //continua por el preparation normal del siguiente ataque.
                                {
                                    // The attack's stance-out clip, for this frame's phase, plays
                                    // before the normal preparation of the next attack.
                                    _enemyAnimUtil.Play(animation, time);
                                    _animState = AnimState.Preparation;
                                }
                            }
                            else //continua por el preparation normal del siguiente ataque.
                            {
                                _enemyAnimUtil.Play(animation, time);
                                _animState = AnimState.Preparation;
                            }

                            // Runs after either branch. When the attack just finished was the last
                            // one in the combo, the index returns to 0 and the phase becomes Out,
                            // overriding the phase set above. Otherwise the index moves on to the
                            // next attack.
                            if ( (_visuals[_currentEnemy].CurrentComboAttack + 1) >= _visuals[_currentEnemy].ComboToEdit.ComboAttacks.Length)
                            {
                                _visuals[_currentEnemy].CurrentComboAttack = 0;
                                _animState = AnimState.Out;
                            }
                            else
                            {
                                _visuals[_currentEnemy].CurrentComboAttack++;
                            }
                        }
                        break;
                    case AnimState.Out:
                        // Two steps: first wait for the current clip to end and start stance-out.
                        // Then wait for stance-out to end, play stance-in and begin the combo
                        // again from Preparation.
                        if (_stanceOut == false)
                        {
                            if (_enemyAnimUtil.IsPlaying() == false)
                            {
                                _stanceOut = true;
                                _enemyAnimUtil.Play(_visuals[_currentEnemy].StanceOut, _visuals[_currentEnemy].StanceOutTime);
                            }
                        }
                        else
                        {
                            if (_enemyAnimUtil.IsPlaying() == false)
                            {
                                _enemyAnimUtil.Play(_visuals[_currentEnemy].StanceIn, _visuals[_currentEnemy].StanceInTime);
                                _stanceOut = false;
                                _animState = AnimState.Preparation;
                            }
                            //si ha terminado el stanceOut colocamos la pose de inicio y pasamos a preparation.
                        }
                        break;
                }
            }
            catch
            {
                Debug.Log("Problem with combo: " + _visuals[_currentEnemy].ComboToEdit.name + " on attack " + _visuals[_currentEnemy].ComboToEdit.ComboAttacks[_visuals[_currentEnemy].CurrentComboAttack].name);
            } 
        }
	}
}
