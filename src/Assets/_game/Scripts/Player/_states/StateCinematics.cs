/*
 * Plays the player's cinematic: the intro data while Intro is set, otherwise a random entry from
 * the cinematics list. Update crossfades the clip in, raises EventCinematicsFinished when it
 * stops, then loops the after-cinematics clip, and FinishCinematics jumps straight to that loop.
 * Potion handling is paused on entry and resumed on exit through PausePotionsEvent.
 */
using UnityEngine;

/// <summary>
/// This state manages the pre intro, intro and post intro cinematics for the player
/// </summary>
public class PlayerStateCinematics : PlayerController.State
{
	private PlayerCombatData.CinematicsData _cinematicsData;

	public System.Action<bool> PausePotionsEvent;

	private CombatEnums.CinematicsStates _state;

	public PlayerStateCinematics()
	{
	}

	public override void OnEnterState()
	{
		if(_owner.Intro == true)
		{
			_cinematicsData = _owner.PlayerCombatData.Intro;
		}
		else
		{
			// Integer Random.Range excludes the maximum, so any index from 0 to Length - 1 can be
			// picked.
			int index = Random.Range(0, _owner.PlayerCombatData.Cinematics.Length);
			_cinematicsData = _owner.PlayerCombatData.Cinematics[index];
		}

		_state = CombatEnums.CinematicsStates.In;

		if(PausePotionsEvent != null)
			PausePotionsEvent(true);
	}

	public override void OnExitState()
	{
		if(_owner.Intro == true)
		{
			// Clearing Intro makes later entries choose a random cinematic instead.
			_owner.Intro = false;
		}

		if(PausePotionsEvent != null)
			PausePotionsEvent(false);

		_owner.SoundController.StopSFX();
	}

	public override void Update()
	{
		float time = _cinematicsData.AnimTime;
		switch(_state)
		{
			case CombatEnums.CinematicsStates.In:
			{
				_owner.AnimationUtil.CrossFade(_cinematicsData.Anim, time, time * 0.1f);
				_state = CombatEnums.CinematicsStates.Running;
				break;
			}
			case CombatEnums.CinematicsStates.Running:
			{
				if(!_owner.AnimationUtil.IsPlaying())
				{
					_state = CombatEnums.CinematicsStates.Finished;
					
					if(_owner.EventCinematicsFinished != null)
						_owner.EventCinematicsFinished(CombatEnums.Character.Player);
				}
				break;
			}
			// Restarts the after-cinematics clip each time it ends, until the state is left.
			case CombatEnums.CinematicsStates.Finished:
			{
				if(!_owner.AnimationUtil.IsPlaying())
				{
					_owner.AnimationUtil.Play(_cinematicsData.AfterCinematicsAnim, _cinematicsData.AfterCinematicsAnimTime);
				}
				break;
			}
		}
	}

	public override void FinishCinematics()
	{
		_state = CombatEnums.CinematicsStates.Finished;
		_owner.AnimationUtil.Play(_cinematicsData.AfterCinematicsAnim, _cinematicsData.AfterCinematicsAnimTime);
	}
}
