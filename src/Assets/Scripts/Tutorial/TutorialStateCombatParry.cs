/*
 * Runs one combat tutorial step as a chain of waits, where exactly one wait flag is normally true
 * and each handler clears its own flag and sets the next one. Update drives the waits that depend
 * on time or a tap. Enemy and player events, subscribed in InitTutorial and removed in
 * FinishTutorial, drive the others. Along the way the step pauses and resumes combat, shows
 * tutorial screens 0 to 4 of Combat[4], and turns player abilities off and back on. Entering the
 * state must happen before any event arrives, because the handlers are only attached there.
 */
using UnityEngine;

/// <summary>
/// Tutorial step in combat regarding dodging and perfect dodges.
/// </summary>
public class TutorialStateCombatParry : TutorialManager.TutorialState
{
	/// <summary>
	/// Wait flags, in the order the step moves through them; every handler checks its own flag, so
	/// events that arrive out of turn are ignored.
	/// </summary>
	private bool _waitTapAfterCombatIntroduction = false;
	private bool _waitEnemyFirstAttack = false;
	private bool _waitTimeBeforePlayerFirstParry = false;
	private bool _waitPlayerFirstParry = false;
	private bool _waitEnemySecondAttack = false;
	private bool _waitTimeBeforePlayerSecondParry = false;
	private bool _waitPlayerSecondParry = false;
	private bool _waitEnemyVulnerableParry = false;
	private bool _waitPerfectDodge = false;
	private bool _waitSlashPerfectDodge = false;
	private bool _waitPlayerArrivePosition = false;
	private bool _waitEnemyBlockOrIdle = false;
	private bool _waitTapAfterEnemyBlockOrIdle = false;


	/// <summary>
	/// Real-time seconds during which the first screen ignores taps before continuing.
	/// </summary>
	private float _combatIntroductionTapIgnoreTime = 1.0f;
	private float _tapToContinueTimer = 0.0f;
	/// <summary>
	/// Real-time seconds each parry prompt stays up before gestures are accepted.
	/// </summary>
	private float _beforePlayerAttackWaitTime = 1.0f;
	private float _beforePlayerAttackWaitTimer = 0.0f;
	/// <summary>
	/// Enemy damage forced while the perfect dodge finishes; see EnemyReceiveDamage.
	/// </summary>
	private float _enemyFixedDamageAmount = 1.0f;

	/// <summary>
	/// The one tutorial screen on display; each step destroys it or replaces it before showing the
	/// next.
	/// </summary>
	private Object _currentTutorialScreen = null;


	public override void OnEnterState()
	{
		InitTutorial();
	}


	public override void OnExitState()
	{
		FinishTutorial();
	}


	/// <summary>
	/// Only the time-based waits are polled here; the other waits advance from event handlers.
	/// </summary>
	public override void Update()
	{
		if(_waitTapAfterCombatIntroduction)
		{
			ProcessWaitTapAfterCombatIntroduction();
		}
		else if(_waitTimeBeforePlayerFirstParry)
		{
			ProcessWaitTimeBeforePlayerFirstParry();
		}
		else if(_waitTimeBeforePlayerSecondParry)
		{
			ProcessWaitTimeBeforePlayerSecondParry();
		}
		else if(_waitTapAfterEnemyBlockOrIdle)
		{
			ProcessWaitTapAfterEnemyBlockOrIdle();
		}
	}


	/// <summary>
	/// Enemy attack events advance the step only while waiting for the first or second attack.
	/// </summary>
	public void EnemyStartAttackExecution()
	{
		if(_waitEnemyFirstAttack)
		{
			ProcessWaitEnemyFirstAttack();
		}
		else if(_waitEnemySecondAttack)
		{
			ProcessWaitEnemySecondAttack();
		}
	}


	public void PlayerHandleGesture(CombatEnums.Direction direction)
	{
		if(_waitPlayerFirstParry)
		{
			ProcessWaitPlayerFirstParry(direction);
		}
		else if(_waitPlayerSecondParry)
		{
			ProcessWaitPlayerSecondParry(direction);
		}
	}


	public void EnemyVulnerableParry(float normalizedTime)
	{
		if(_waitEnemyVulnerableParry)
		{
		}
	}


	/// <summary>
	/// Subscribed to the enemy's hit-point reduction and given the amount by ref, so it can
	/// overwrite the damage the caller applies while one of these waits is set.
	/// </summary>
	public void EnemyReceiveDamage(ref float amount)
	{
		if(_waitEnemyBlockOrIdle ||
			_waitPlayerArrivePosition)
		{
			amount = _enemyFixedDamageAmount;
		}
	}


	#region Functions

	/// <summary>
	/// Inits the tutorial.
	/// </summary>
	public void InitTutorial()
	{
		// Keeps the enemy in Idle until the player taps past the introduction screen.
		_owner.EnemyControllerWrapper.CanExitIdleToAttack = false;

		_owner.PlayerControllerWrapper.CanHandleBlock = false;
		_owner.PlayerControllerWrapper.CanHandleDodge = false;
		_owner.PlayerControllerWrapper.CanHandlePerfectBreak = false;
		_owner.PlayerControllerWrapper.CanHandleGesture = false;
		_owner.PlayerControllerWrapper.CanHandleSpecialAttack = false;
		_owner.PlayerControllerWrapper.CanQueueAttack = false;
		_owner.PlayerControllerWrapper.CanHandlePotion = false;

		// Perfect break is switched off with the rest above and then allowed again, so it stays
		// enabled for the whole step.
		_owner.PlayerControllerWrapper.CanHandlePerfectBreak = true;

		_owner.PlayerControllerWrapper.SetBlockButtonState(true, false);
		_owner.PlayerControllerWrapper.SetDodgeButtonState(CombatEnums.DodgeDirection.Left, true, false);
		_owner.PlayerControllerWrapper.SetDodgeButtonState(CombatEnums.DodgeDirection.Right, true, false);
		_owner.PlayerControllerWrapper.SetSpecialAttackButtonState(true, false);
		_owner.PlayerControllerWrapper.SetPotionMenuButtonState(true, false);

		_owner.PlayerControllerWrapper.Statistics.CombatTutorialStepsStarted();
		_owner.InputControllerWrapper.CanPause = false;
		_owner.GuiControllerWrapper.IsTutorialOngoing = true;

		// Every subscription here has a matching removal in FinishTutorial; adding one without the
		// other leaves the handler attached after the state exits.
		_owner.EnemyControllerWrapper.EventStartAttackExecution += EnemyStartAttackExecution;
		_owner.PlayerControllerWrapper.EventHandleGesture += PlayerHandleGesture;
		_owner.EnemyControllerWrapper.EventVulnerableParry += EnemyVulnerableParry;
		_owner.EnemyControllerWrapper.EventReduceHitPoints += EnemyReceiveDamage;
		_owner.EnemyControllerWrapper.StartPerfectBreakRandomQteSlash += RegisterSlashDirection;
		_owner.EnemyControllerWrapper.ReachedPerfectBreakWindow += ProcessWaitPerfectDodgePause;
		_owner.PlayerControllerWrapper.EventStartPerfectBreak += ProcessWaitPerfectDodgeSlash;
		_owner.PlayerControllerWrapper.EventEndPerfectBreak += ProcessPlayerArrivePosition;

		// Starts the ignore delay so a tap still held from earlier input does not dismiss the
		// first screen at once.
		_tapToContinueTimer = _combatIntroductionTapIgnoreTime;
		_currentTutorialScreen = Object.Instantiate(_owner.TutorialData.Combat[4].TutorialUI[0]);
		_waitTapAfterCombatIntroduction = true;
		_owner.EnemyControllerWrapper.PerfectBreakTutorial = true;
	}


	/// <summary>
	/// OnFinishTutorial.
	/// </summary>
	public void FinishTutorial()
	{
		// Clears the wait flags so a late event does nothing, even before the handlers are
		// unsubscribed.
		_waitTapAfterCombatIntroduction = false;
		_waitEnemyFirstAttack = false;
		_waitTimeBeforePlayerFirstParry = false;
		_waitPlayerFirstParry = false;
		_waitEnemySecondAttack = false;
		_waitTimeBeforePlayerSecondParry = false;
		_waitPlayerSecondParry = false;
		_waitEnemyVulnerableParry = false;
		_waitPerfectDodge = false;
		_waitPlayerArrivePosition = false;
		_waitEnemyBlockOrIdle = false;
		_waitTapAfterEnemyBlockOrIdle = false;

		_owner.EnemyControllerWrapper.EventStartAttackExecution -= EnemyStartAttackExecution;
		_owner.PlayerControllerWrapper.EventHandleGesture -= PlayerHandleGesture;
		_owner.EnemyControllerWrapper.EventVulnerableParry -= EnemyVulnerableParry;
		_owner.EnemyControllerWrapper.EventReduceHitPoints -= EnemyReceiveDamage;
		_owner.EnemyControllerWrapper.StartPerfectBreakRandomQteSlash -= RegisterSlashDirection;
		_owner.EnemyControllerWrapper.ReachedPerfectBreakWindow -= ProcessWaitPerfectDodgePause;
		_owner.PlayerControllerWrapper.EventStartPerfectBreak -= ProcessWaitPerfectDodgeSlash;
		_owner.PlayerControllerWrapper.EventEndPerfectBreak -= ProcessPlayerArrivePosition;

		_tapToContinueTimer = 0.0f;
		_beforePlayerAttackWaitTimer = 0.0f;
		// The screen may already be destroyed if the step ran to its end, hence the null check.
		if(_currentTutorialScreen != null)
		{
			Object.Destroy(_currentTutorialScreen);
			_currentTutorialScreen = null;
		}
		_owner.PlayerControllerWrapper.CanHandlePerfectBreak = true;
		_owner.EnemyControllerWrapper.PerfectBreakTutorial = false;

		// Reports completion of the step to analytics each time the state exits.
		FlurryManager.Instance.Caller.TutorialBattleCompleted(3,6);
		AStats.MobileAppTracking.TrackAction("tutorial_complete", new string[0]);
	}


	public void ProcessWaitTapAfterCombatIntroduction()
	{
		// deltaTime is scaled, so dividing by timeScale gives real elapsed time; at timeScale 0.5
		// a 0.008 frame subtracts 0.016. When timeScale is 0 the guard skips the division and the
		// timer holds.
		if(Time.timeScale > 0.0f)
		{
			_tapToContinueTimer -= Time.deltaTime / Time.timeScale;
		}

		// Input.anyKey is true while input is held, so the tap is accepted on the first frame
		// after the delay runs out.
		if(_tapToContinueTimer <= 0.0f && Input.anyKey)
		{
			// Allow the enemy to exit Idle
			_owner.EnemyControllerWrapper.CanExitIdleToAttack = true;

			Object.Destroy(_currentTutorialScreen);
			_currentTutorialScreen = null;
			_waitTapAfterCombatIntroduction = false;
			_waitEnemyFirstAttack = true;
		}
	}


	public void ProcessWaitEnemyFirstAttack()
	{
		// Freezes the fight as the first attack starts, so the player can read the parry prompt.
		_owner.PauseCombat();

		_currentTutorialScreen = Object.Instantiate(_owner.TutorialData.Combat[4].TutorialUI[1]);


		// Restarts the shared timer, which the second parry wait also reuses.
		_beforePlayerAttackWaitTimer = _beforePlayerAttackWaitTime;

		_waitEnemyFirstAttack = false;
		_waitTimeBeforePlayerFirstParry = true;
	}


	public void ProcessWaitTimeBeforePlayerFirstParry()
	{
		if(Time.timeScale > 0.0f)
		{
			_beforePlayerAttackWaitTimer -= Time.deltaTime / Time.timeScale;
		}

		// Gestures are enabled only now, and the filter is set to Left for this first parry.
		if(_beforePlayerAttackWaitTimer <= 0.0f)
		{
			_owner.PlayerControllerWrapper.CanHandleGesture = true;
			_owner.PlayerControllerWrapper.AttackDirectionFilter = CombatEnums.Direction.Left;

			_waitTimeBeforePlayerFirstParry = false;
			_waitPlayerFirstParry = true;
		}
	}


	public void ProcessWaitPlayerFirstParry(CombatEnums.Direction direction)
	{
		// Any accepted gesture counts; the direction argument is not checked here.
		_owner.ResumeCombat();

		_owner.PlayerControllerWrapper.CanHandleGesture = false;
		_owner.PlayerControllerWrapper.AttackDirectionFilter = CombatEnums.Direction.None;

		Object.Destroy(_currentTutorialScreen);
		_currentTutorialScreen = null;

		// Hands over to the second attack; combat is running again, so the enemy's next attack
		// raises the event.
		_waitPlayerFirstParry = false;
		_waitEnemySecondAttack = true;
	}


	public void ProcessWaitEnemySecondAttack()
	{
		_owner.PauseCombat();

		// Same pause and prompt sequence as the first attack, but showing screen 2 and, once the
		// timer runs out, using the UpRight filter.
		_currentTutorialScreen = Object.Instantiate(_owner.TutorialData.Combat[4].TutorialUI[2]);

		_beforePlayerAttackWaitTimer = _beforePlayerAttackWaitTime;

		_waitEnemySecondAttack = false;
		_waitTimeBeforePlayerSecondParry = true;
	}


	public void ProcessWaitTimeBeforePlayerSecondParry()
	{
		if(Time.timeScale > 0.0f)
		{
			_beforePlayerAttackWaitTimer -= Time.deltaTime / Time.timeScale;
		}

		if(_beforePlayerAttackWaitTimer <= 0.0f)
		{
			_owner.PlayerControllerWrapper.CanHandleGesture = true;
			_owner.PlayerControllerWrapper.AttackDirectionFilter = CombatEnums.Direction.UpRight;

			_waitTimeBeforePlayerSecondParry = false;
			_waitPlayerSecondParry = true;
		}
	}


	public void ProcessWaitPlayerSecondParry(CombatEnums.Direction direction)
	{
		// _waitPlayerSecondParry stays set here; RegisterSlashDirection clears it once the enemy
		// starts its perfect-break slash.
		_owner.ResumeCombat();

		_owner.PlayerControllerWrapper.CanHandleGesture = false;
		_owner.PlayerControllerWrapper.AttackDirectionFilter = CombatEnums.Direction.None;

		Object.Destroy(_currentTutorialScreen);
		_currentTutorialScreen = null;
	}


	public void RegisterSlashDirection(float duration, CombatEnums.Direction direction)
	{
		// Only the first slash after the second parry starts the perfect dodge wait; the duration
		// and direction are not used.
		if(_waitPlayerSecondParry)
		{
			_waitPlayerSecondParry = false;
			_waitPerfectDodge = true;
		}
	}


	public void ProcessWaitPerfectDodgePause()
	{
		if(_waitPerfectDodge)
		{
			// Pauses when the enemy reaches the perfect-break window and swaps screen 3 in for the
			// current one.
			_owner.PauseCombat();

			Object.Destroy(_currentTutorialScreen);
			_currentTutorialScreen = Object.Instantiate(_owner.TutorialData.Combat[4].TutorialUI[3]);

			_waitPerfectDodge = false;
			_waitSlashPerfectDodge = true;

			_owner.PlayerControllerWrapper.CanHandlePerfectBreak = true;
			_owner.PlayerControllerWrapper.CanHandleGesture = true;
		}
	}


	public void ProcessWaitPerfectDodgeSlash()
	{
		if(_waitSlashPerfectDodge)
		{
			// Both the player's perfect-break time and combat are resumed once the player starts
			// the perfect break.
			_owner.ResumePlayerPerfectBreakTime();
			_owner.ResumeCombat();

			Object.Destroy(_currentTutorialScreen);
			_currentTutorialScreen = null;

			_waitSlashPerfectDodge = false;
			_waitPlayerArrivePosition = true;
		}
	}


	public void ProcessPlayerArrivePosition()
	{
		if(_waitPlayerArrivePosition)
		{
			// Reached when the player's perfect break ends; while this flag was set,
			// EnemyReceiveDamage held each hit at the fixed amount.
			_waitPlayerArrivePosition = false;
			_waitEnemyVulnerableParry = true;
			// Passes a fixed 0.5, which is above the 0.4 limit, so the final screen always opens
			// right away.
			ProcessEnemyVulnerableParry(0.5f);
		}
	}


	public void ProcessEnemyVulnerableParry(float normalizedTime)
	{
		// Below 0.4 nothing happens and the wait flag stays set.
		if(normalizedTime > 0.4f)
		{
			_owner.PauseCombat();

			_currentTutorialScreen = Object.Instantiate(_owner.TutorialData.Combat[4].TutorialUI[4]);

			_waitEnemyVulnerableParry = false;
			_waitTapAfterEnemyBlockOrIdle = true;
		}
	}


	public void ProcessWaitTapAfterEnemyBlockOrIdle()
	{
		if(Time.timeScale > 0.0f)
		{
			_tapToContinueTimer -= Time.deltaTime / Time.timeScale;
		}

		// _tapToContinueTimer was not reset after the introduction and is already at or below
		// zero, so here any held input ends the tutorial with no ignore delay.
		if(_tapToContinueTimer <= 0.0f && Input.anyKey)
		{
			_owner.ResumeCombat();

			_owner.EnemyControllerWrapper.CanExitIdleToAttack = true;

			_owner.PlayerControllerWrapper.CanHandleBlock = true;
			_owner.PlayerControllerWrapper.CanHandleDodge = true;
			_owner.PlayerControllerWrapper.CanHandleGesture = true;
			_owner.PlayerControllerWrapper.AttackDirectionFilter = CombatEnums.Direction.None;
			_owner.PlayerControllerWrapper.CanQueueAttack = true;
			_owner.PlayerControllerWrapper.CanHandlePotion = true;
			_owner.GuiControllerWrapper.IsTutorialOngoing = false;
			_owner.PlayerControllerWrapper.CanHandleSpecialAttack = true;

			// From here on the fight runs normally: abilities, buttons, perks and pause are all
			// restored.
			_owner.CombatController.EnableActivePerks();

			_owner.PlayerControllerWrapper.SetBlockButtonState(true, true);
			_owner.PlayerControllerWrapper.SetDodgeButtonState(CombatEnums.DodgeDirection.Left, true, true);
			_owner.PlayerControllerWrapper.SetDodgeButtonState(CombatEnums.DodgeDirection.Right, true, true);
			_owner.PlayerControllerWrapper.SetPotionMenuButtonState(true, true);
			_owner.PlayerControllerWrapper.SetSpecialAttackButtonState(true, true);

			_owner.InputControllerWrapper.CanPause = true;
			// Matches the CombatTutorialStepsStarted call in InitTutorial.
			_owner.PlayerControllerWrapper.Statistics.CombatTutorialStepsCompleted();

			Object.Destroy(_currentTutorialScreen);
			_currentTutorialScreen = null;
			_waitTapAfterEnemyBlockOrIdle = false;
		}
	}
	#endregion
}
