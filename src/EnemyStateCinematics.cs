/*
 * Plays one cinematic clip for the enemy through an In, Running, Finished sequence driven by
 * Update. The first time the intro flag is set, the clip comes from the intro data and the flag is
 * cleared. Otherwise it is the cinematic the owner currently names. Only the intro plays a sound,
 * once, 20% into the clip. When the clip ends, listeners receive the enemy as the finished
 * character, and an after-cinematic clip then repeats until the state is left.
 */
using UnityEngine;

public class EnemyStateCinematics : EnemyController.EnemyState 
{
	EnemyFightStyleData.EnemyCinematicsData			_cinematicsData;

	CombatEnums.CinematicsStates 			_state;

	bool _introSoundPlayed;

	//
	// CONSTRUCTOR
	//
	public EnemyStateCinematics()
	{
	}
	

	//
	// METHODS
	//
	public override void OnEnterState()
	{
		if (_owner.Intro)
		{
			_cinematicsData = _owner.GetIntroCinematics();
			_owner.Intro = false;
			_introSoundPlayed = false;
		}
		else
		{
			_cinematicsData = _owner.GetCinematics(_owner.CurrentCinematics);
			_introSoundPlayed = true;
		}
		_state = CombatEnums.CinematicsStates.In;
	}

	public override void OnExitState()
	{
		_cinematicsData = null;
		_owner.SoundController.StopSFX();
	}

	public override void Update()
	{
		switch(_state)
		{
			case CombatEnums.CinematicsStates.In:
				_owner.AnimationUtil.Play(_cinematicsData.Anim, _cinematicsData.AnimTime);
				_state = CombatEnums.CinematicsStates.Running;
				break;

			case CombatEnums.CinematicsStates.Running:
				if (!_introSoundPlayed && _owner.AnimationUtil.GetNormalizedTime(_cinematicsData.Anim) >= 0.2f)
				{
					_introSoundPlayed = true;
					_owner.SoundController.OnIntro();
				}
				if (!_owner.AnimationUtil.IsPlaying())
				{
					_state = CombatEnums.CinematicsStates.Finished;
					if (_owner.EventCinematicsFinished != null)
					{
						_owner.EventCinematicsFinished(CombatEnums.Character.Enemy);
					}
				}
				break;

			case CombatEnums.CinematicsStates.Finished:
				if (!_owner.AnimationUtil.IsPlaying())
				{
					_owner.AnimationUtil.Play(_cinematicsData.AfterCinematicsAnim, _cinematicsData.AfterCinematicsAnimTime);
				}
				break;

		}
	}

	/// <summary>
	/// Jumps to the end without raising the finished event and starts the after-cinematic clip at
	/// once.
	/// </summary>
	public override void FinishCinematics()
	{
		_state = CombatEnums.CinematicsStates.Finished;
		_owner.AnimationUtil.Play(_cinematicsData.AfterCinematicsAnim, _cinematicsData.AfterCinematicsAnimTime);
	}
}
