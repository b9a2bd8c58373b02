/*
 * Plays the enemy's death animation and, once it has finished, spawns a single blood pool at the
 * model's pool node.
 */
using UnityEngine;

public class EnemyStateDead : EnemyController.EnemyState
{
	EnemyFightStyleData.EnemyStateDeadData _stateDeadData;
	bool	_bloodPool;
	AnimationClip _selectedDeadAnimation;
	int _selectedAnimationIndice;

	//
	// CONSTRUCTOR
	//
	public EnemyStateDead()
	{
	}


	//
	// METHODS
	//

	public override void Init(EnemyController owner, Fsm<EnemyController> fsm)
	{
		base.Init(owner, fsm);

		// The clip is picked at random only on the first Init and kept afterwards, so later Inits
		// reuse it. Its index also picks the matching duration on entry.
		if (_selectedDeadAnimation == null)
		{
			int animationsCount = _owner.EnemyDataWrapper.EnemyFightStyle.EnemyStateDead.AnimsDead.Count;
			_selectedAnimationIndice = Random.Range(0, animationsCount);
			_selectedDeadAnimation = _owner.EnemyDataWrapper.EnemyFightStyle.EnemyStateDead.AnimsDead[_selectedAnimationIndice];;
		}
	}

	public override void OnEnterState()
	{
		_owner.EffectsController.StopBleed();

		_stateDeadData = _owner.EnemyDataWrapper.EnemyFightStyle.EnemyStateDead;
		_owner.AnimationUtil.CrossFade(_selectedDeadAnimation, _stateDeadData.AnimDeadTimes[_selectedAnimationIndice], 0.1f);

		_bloodPool = false;
	}
	
	public override void OnExitState()
	{
		_stateDeadData 		= null;
	}

	public override void Update()
	{
		// _bloodPool limits the effect to one spawn per entry.
		if (!_owner.AnimationUtil.IsPlaying() && !_bloodPool)
		{
			_bloodPool = true;
			_owner.EffectsController.BloodPoolOnEnemy(_owner.EnemyModelSpawner.GetNode("pos_bloodPool").transform);
		}
	}
}
