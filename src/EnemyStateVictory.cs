/*
 * Plays the enemy's victory clip with a long flash and fires the pre-victory sound once, 30% into
 * the clip.
 */
using UnityEngine;

public class EnemyStateVictory : EnemyController.EnemyState
{
	EnemyFightStyleData.EnemyStateVictoryData _stateVictoryData;

	bool _victorySound;

	//
	// CONSTRUCTOR
	//
	public EnemyStateVictory()
	{
	}
	

	//
	// METHODS
	//
	public override void OnEnterState()
	{
		_stateVictoryData = _owner.EnemyDataWrapper.EnemyFightStyle.EnemyStateVictory;
		_victorySound = false;

		_owner.AnimationUtil.Stop(_stateVictoryData.AnimVictory);
		_owner.AnimationUtil.CrossFade(_stateVictoryData.AnimVictory, _stateVictoryData.AnimVictoryTime, 0.3f);

		_owner.EffectsController.LongFlash();
	}

	public override void OnExitState()
	{
		_stateVictoryData = null;
	}

	public override void Update()
	{
		if (!_victorySound && _owner.AnimationUtil.GetNormalizedTime(_stateVictoryData.AnimVictory) >= 0.3f)
		{
			_victorySound = true;
			_owner.SoundController.OnPreVictory();
		}
		// Replays the idle clip whenever nothing is playing, first when the victory clip ends.
		if (!_owner.AnimationUtil.IsPlaying())
		{
			_owner.AnimationUtil.Play(_stateVictoryData.IdleAnim, _stateVictoryData.AnimIdleTime);
		}
	}
}
