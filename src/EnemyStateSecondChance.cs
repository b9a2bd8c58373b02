/*
 * Plays one randomly chosen revive taunt, then marks the state as ready to leave and raises
 * EventNotifySecondChanceEnd. It never switches state itself; leaving is up to the code that reads
 * ReadyToLeaveState or handles the event.
 */
using UnityEngine;

public class EnemyStateSecondChance : EnemyController.EnemyState
{
    bool _readyToLeaveState;
    public System.Action EventNotifySecondChanceEnd;

    public bool ReadyToLeaveState
    {
        get { return _readyToLeaveState; }
    }

    public EnemyStateSecondChance()
    {
    }

    public override void OnEnterState()
    {
        int aniIndex = UnityEngine.Random.Range(0, _owner.EnemyDataWrapper.EnemyFightStyle.EnemyStateSecondChance.AnimsReviveTaunts.Count);
        _owner.AnimationUtil.CrossFade(_owner.EnemyDataWrapper.EnemyFightStyle.EnemyStateSecondChance.AnimsReviveTaunts[aniIndex]);
        _readyToLeaveState = false;
    }

    public override void OnExitState()
    {
    }

    public override void Update()
    {
        // Fires whenever no clip is playing, so the event and the idle cross-fade repeat each time
        // the idle clip ends, until another state takes over.
        if (!_owner.AnimationUtil.IsPlaying())
        {
            _readyToLeaveState = true;
            if (EventNotifySecondChanceEnd != null)
            {
                EventNotifySecondChanceEnd();
            }
            _owner.AnimationUtil.CrossFade(_owner.EnemyDataWrapper.EnemyFightStyle.EnemyStateIdle.AnimIdle);
        }
    }
}
