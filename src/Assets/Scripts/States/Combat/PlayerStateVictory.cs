/*
 * Runs the player's victory sequence as a combat state. The state picks one paired intro/loop
 * animation, plays the intro and then keeps restarting the loop, and triggers the victory sound
 * the first time the loop starts. StartCameraTransition can be called from outside the update
 * loop. It flashes the screen, may briefly lower Time.timeScale, and raises EventVictory with
 * random stage data. Update then restores the normal time scale after that many real seconds.
 */
using UnityEngine;

public class PlayerStateVictory : PlayerController.State
{
    private enum VictoryStates { In, Loop, Finished }

    private PlayerCombatData.VictoryData  _victoryData = null;    

    private AnimationClip _selectedInVictory  = null;
    private AnimationClip _selectedLoopVictory = null;
    private int           _selectedIndice     =    0;

    /// <summary>
    /// Slow-motion timer state. _slowDownTime is the target duration in real seconds, and
    /// _slowDownCurtime is the time accumulated so far.
    /// </summary>
    bool  _slowDown         =     false;
    float _slowDownCurtime  =    0.0f;
    float _slowDownTime     =    0.0f;

    bool _soundPlayed = false;
    
    VictoryStates _state;
    
    public override void Init (PlayerController owner, Fsm<PlayerController> fsm)
    {
        base.Init(owner, fsm);

        // The random pick happens only while neither clip is chosen, so calling Init again keeps
        // the same pair. The same index reads both lists, so intro and loop clips stay matched.
        if (_selectedInVictory == null && _selectedLoopVictory == null)
        {
            int size = _owner.PlayerCombatData.Victory.VictoryInAnims.Count;
            _selectedIndice      = Random.Range(0,size);
            _selectedInVictory   = _owner.PlayerCombatData.Victory.VictoryInAnims       [_selectedIndice];
            _selectedLoopVictory = _owner.PlayerCombatData.Victory.VictoryLoopAnims     [_selectedIndice];
        }
    }

    public override void OnEnterState ()
    {
        _victoryData = _owner.PlayerCombatData.Victory;

        if (_owner.EventEnableButtons != null) _owner.EventEnableButtons(false);

        _soundPlayed   = false;

        _slowDown      = false;
        _slowDownTime  = 0.0f;

        // Entering the state clears any leftover slow motion from a previous entry.
        Time.timeScale = 1.0f;
        
        _state = VictoryStates.In; 
    }

    public override void OnExitState ()
    {
    }

    public override void Update ()
    {
        if (_slowDown)
        {
            // On the first counted frame the timer is only nudged off zero, so real-time
            // accumulation starts on the next frame.
            if (_slowDownCurtime == 0)    
            {
                _slowDownCurtime += 0.0001f; 
            }
            else if (_slowDownCurtime < _slowDownTime)
            {
                // Real (unscaled) delta is used because Time.timeScale is lowered during the
                // slowdown. For example, with SlowDownTime 1.5 the normal speed returns after
                // about 1.5 real seconds.
                _slowDownCurtime += _owner.CombatTimeWrapper.RealDeltaTime;
            }
            else
            {
                Time.timeScale = 1.0f;
                _slowDown      = false;
            }
        }
           
        switch (_state)
        {
            case VictoryStates.In:
                // The intro waits until whatever animation is currently playing has ended.
                if (!_owner.AnimationUtil.IsPlaying())
                {
                    _owner.AnimationUtil.Play(_selectedInVictory, _victoryData.VictoryInTimes(_selectedIndice));
                    _state = VictoryStates.Loop;
                }
            break;
            
            case VictoryStates.Loop:
                // The loop clip is restarted each time it finishes, so it repeats for as long as
                // the state stays in Loop.
                if (!_owner.AnimationUtil.IsPlaying())
                {
                    if (!_soundPlayed)
                    {
                        _soundPlayed = true;
                        _owner.SoundController.OnVictory();
                    }

                    _owner.AnimationUtil.Play(_selectedLoopVictory, _victoryData.VictoryLoopTimes(_selectedIndice));
                }
            break;
            
            case VictoryStates.Finished: 
            break;
        }
    }

    public void StartCameraTransition()
    {
        if (_victoryData == null)
        {
            _victoryData = _owner.PlayerCombatData.Victory;
        }

        _owner.EffectsController.LongFlash();

        if (_owner.EventVictory != null)
        {
        
            int index = Random.Range(0,_victoryData.VictoryStageData.Length);

            // The slowdown is skipped only when time is already scaled and the previous state was
            // the special attack.
            if (Mathf.Approximately(Time.timeScale, 1.0f) || _fsm.PreviousState != _owner.StateSpecialAttack)
            {
                _slowDown      = true;
                _slowDownTime  = _victoryData.VictoryStageData[index].SlowDownTime;
                Time.timeScale = _victoryData.VictoryStageData[index].SlowDownFactor;
            }

            WorldMapActData.CombatData.EventMasteryLevel mastery = _owner.Statistics.GetMastery(true);

            _owner.EventVictory(_victoryData.VictoryStageData[index], _owner.EnemyController.EnemyId(), mastery);
        }
    }
}
