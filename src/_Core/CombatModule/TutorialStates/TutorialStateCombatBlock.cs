/*
 * Runs the block tutorial as a chain of five wait flags, each step clearing its own flag as it
 * sets the next. Update handles the two tap-to-continue phases. The enemy-attack, block and
 * enemy-idle handlers that InitTutorial subscribes handle the rest, and they ignore events outside
 * their phase. The order is: intro screen and tap; the enemy may attack, and its first attack
 * pauses combat and enables only the block; the press resumes combat and keeps the enemy idle; its
 * idle loop pauses again for the end screen; the final tap restores the controls. FinishTutorial,
 * run on exit, clears every flag and unsubscribes.
 */
using UnityEngine;

/// <summary>
/// Tutorial step in combat regarding the block (TutorialData.Combat[0]).
/// Screens: TutorialUI[0] the introduction (tap to continue), TutorialUI[1] "block" shown when the
/// enemy's attack starts (the fight waits for the shield button), TutorialUI[2] the end (tap to continue).
/// </summary>
public class TutorialStateCombatBlock : TutorialManager.TutorialState
{
	/// <summary>
	/// At most one of these is true at a time, since every transition below clears one as it sets
	/// the next.
	/// </summary>
	private bool _waitTapAfterCombatIntroduction;
	private bool _waitEnemyFirstAttack;
	private bool _waitBlockEnemyFirstAttack;
	private bool _waitEnemyIdleAfterBlock;
	private bool _waitTapAfterEnemyIdle;

	/// <summary>
	/// Seconds of real time after a screen appears during which a key or touch cannot dismiss it.
	/// </summary>
	private float _combatIntroductionTapIgnoreTime = 1f;
	private float _combatEndTapIgnoreTime = 1f;
	private float _tapToContinueTimer;
	/// <summary>
	/// The screen of the current phase. It is destroyed when that phase ends, or by FinishTutorial
	/// if the state exits early.
	/// </summary>
	private Object _currentTutorialScreen;

	public override void OnEnterState()
	{
		InitTutorial();
	}

	public override void OnExitState()
	{
		FinishTutorial();
	}

	public override void Update()
	{
		if (_waitTapAfterCombatIntroduction)
		{
			ProcessWaitTapAfterCombatIntroduction();
		}
		else if (_waitTapAfterEnemyIdle)
		{
			ProcessWaitTapAfterEnemyIdle();
		}
	}

	public void EnemyStartAttackExecution()
	{
		if (_waitEnemyFirstAttack)
		{
			ProcessWaitEnemyFirstAttack();
		}
	}

	/// <summary>
	/// Called for presses and releases alike; only a press (pressed true) during the block phase
	/// advances the tutorial.
	/// </summary>
	public void PlayerHandleBlock(bool pressed)
	{
		if (_waitBlockEnemyFirstAttack)
		{
			ProcessWaitBlockEnemyFirstAttack(pressed);
		}
	}

	public void EnemyIdleLoop()
	{
		if (_waitEnemyIdleAfterBlock)
		{
			ProcessEnemyIdleAfterBlock();
		}
	}

	public void InitTutorial()
	{
		// Keeps the enemy in idle until the intro is tapped away, so its first attack cannot start
		// under the intro screen.
		_owner.EnemyControllerWrapper.CanExitIdleToAttack = false;
		_owner.EnemyControllerWrapper.PerfectBreakTutorial = true;

		// Every player action starts disabled; the block is enabled at the first attack, and the
		// rest in the final tap.
		_owner.PlayerControllerWrapper.CanHandleBlock = false;
		_owner.PlayerControllerWrapper.CanHandleParry = false;
		_owner.PlayerControllerWrapper.CanHandleDodge = false;
		_owner.PlayerControllerWrapper.CanHandlePerfectBreak = false;
		_owner.PlayerControllerWrapper.CanHandleGesture = false;
		_owner.PlayerControllerWrapper.CanHandleSpecialAttack = false;
		_owner.PlayerControllerWrapper.CanQueueAttack = false;
		_owner.PlayerControllerWrapper.CanHandlePotion = false;

		// The block button's second argument becomes true only when blocking is enabled at the
		// first attack.
		_owner.PlayerControllerWrapper.SetBlockButtonState(true, false);
		_owner.PlayerControllerWrapper.SetDodgeButtonState(CombatEnums.DodgeDirection.Left, false, false);
		_owner.PlayerControllerWrapper.SetDodgeButtonState(CombatEnums.DodgeDirection.Right, false, false);
		_owner.PlayerControllerWrapper.SetSpecialAttackButtonState(false, false);
		_owner.PlayerControllerWrapper.SetPotionMenuButtonState(false, false);

		_owner.PlayerControllerWrapper.Statistics.CombatTutorialStepsStarted();

		_owner.InputControllerWrapper.CanPause = false;
		_owner.GuiControllerWrapper.IsTutorialOngoing = true;

		// These three subscriptions are removed in FinishTutorial; without that, the handlers
		// would still run after the state exits.
		_owner.EnemyControllerWrapper.EventStartAttackExecution += EnemyStartAttackExecution;
		_owner.PlayerControllerWrapper.EventHandleBlock += PlayerHandleBlock;
		_owner.EnemyControllerWrapper.EventIdleLoop += EnemyIdleLoop;

		_tapToContinueTimer = _combatIntroductionTapIgnoreTime;
		_currentTutorialScreen = Object.Instantiate(_owner.TutorialData.Combat[0].TutorialUI[0]);
		_waitTapAfterCombatIntroduction = true;
	}

	public void FinishTutorial()
	{
		_waitTapAfterCombatIntroduction = false;
		_waitEnemyFirstAttack = false;
		_waitBlockEnemyFirstAttack = false;
		_waitEnemyIdleAfterBlock = false;
		_waitTapAfterEnemyIdle = false;

		_owner.EnemyControllerWrapper.PerfectBreakTutorial = false;

		_owner.EnemyControllerWrapper.EventStartAttackExecution -= EnemyStartAttackExecution;
		_owner.PlayerControllerWrapper.EventHandleBlock -= PlayerHandleBlock;
		_owner.EnemyControllerWrapper.EventIdleLoop -= EnemyIdleLoop;

		_tapToContinueTimer = 0f;

		// The screen may already be gone if the last phase finished, so it is only destroyed when
		// still held.
		if (_currentTutorialScreen != null)
		{
			Object.Destroy(_currentTutorialScreen);
			_currentTutorialScreen = null;
		}

		// Whatever phase the tutorial stopped in, perfect break ends disabled and parry enabled.
		_owner.PlayerControllerWrapper.CanHandlePerfectBreak = false;
		_owner.PlayerControllerWrapper.CanHandleParry = true;
		// the block comes before the dodge (tutorial level 1, general step 1)
		FlurryManager.Instance.Caller.TutorialBattleCompleted(0, 0);
	}

	public void ProcessWaitTapAfterCombatIntroduction()
	{
		if (Time.timeScale > 0f)
		{
			// Dividing by timeScale gives real seconds: at timeScale 0.5 and deltaTime 0.01, 0.02
			// s is removed. At timeScale 0 the division has no finite value, so the timer does not
			// move.
			_tapToContinueTimer -= Time.deltaTime / Time.timeScale;
		}

		// Input.anyKey is true while any key or mouse button is held, so a press lasting into the
		// end of the ignore window also counts.
		if (_tapToContinueTimer <= 0 && Input.anyKey)
		{
			// The enemy's next attack start now fires EnemyStartAttackExecution, which opens the
			// block phase.
			_owner.EnemyControllerWrapper.CanExitIdleToAttack = true;
			_waitTapAfterCombatIntroduction = false;
			_waitEnemyFirstAttack = true;
			Object.Destroy(_currentTutorialScreen);
			_currentTutorialScreen = null;
		}
	}

	private void ProcessWaitEnemyFirstAttack()
	{
		// Combat is paused as the attack starts, leaving the fight waiting while the block screen
		// is shown.
		_owner.PauseCombat();

		_owner.PlayerControllerWrapper.CanHandleBlock = true;
		_waitEnemyFirstAttack = false;
		_waitBlockEnemyFirstAttack = true;
		_owner.PlayerControllerWrapper.SetBlockButtonState(true, true);
		_currentTutorialScreen = Object.Instantiate(_owner.TutorialData.Combat[0].TutorialUI[1]);
	}

	private void ProcessWaitBlockEnemyFirstAttack(bool pressed)
	{
		if (pressed)
		{
			_owner.ResumeCombat();

			Object.Destroy(_currentTutorialScreen);
			_currentTutorialScreen = null;

			// the enemy ends this attack against the shield, then waits
			_owner.EnemyControllerWrapper.CanExitIdleToAttack = false;
			_waitBlockEnemyFirstAttack = false;
			_waitEnemyIdleAfterBlock = true;
		}
	}

	private void ProcessEnemyIdleAfterBlock()
	{
		// Runs on the first idle loop after the block; CanExitIdleToAttack is false, so the enemy
		// cannot attack before this.
		_owner.PauseCombat();

		// The ignore window restarts for the end screen.
		_tapToContinueTimer = _combatEndTapIgnoreTime;
		_currentTutorialScreen = Object.Instantiate(_owner.TutorialData.Combat[0].TutorialUI[2]);
		_waitEnemyIdleAfterBlock = false;
		_waitTapAfterEnemyIdle = true;
	}

	private void ProcessWaitTapAfterEnemyIdle()
	{
		if (Time.timeScale > 0f)
		{
			_tapToContinueTimer -= Time.deltaTime / Time.timeScale;
		}

		if (_tapToContinueTimer <= 0 && Input.anyKey)
		{
			// Resumes combat and restores block, dodge, gestures and queued attacks. Special
			// attack and potion stay disabled here, and parry is enabled only by FinishTutorial.
			_owner.ResumeCombat();

			_owner.EnemyControllerWrapper.CanExitIdleToAttack = true;

			_owner.PlayerControllerWrapper.CanHandleBlock = true;
			_owner.PlayerControllerWrapper.CanHandleDodge = true;
			_owner.PlayerControllerWrapper.CanHandleGesture = true;
			_owner.PlayerControllerWrapper.AttackDirectionFilter = CombatEnums.Direction.None;
			_owner.PlayerControllerWrapper.CanQueueAttack = true;

			_owner.GuiControllerWrapper.IsTutorialOngoing = false;

			_owner.CombatController.EnableActivePerks();

			_owner.PlayerControllerWrapper.SetBlockButtonState(true, true);
			_owner.PlayerControllerWrapper.SetDodgeButtonState(CombatEnums.DodgeDirection.Left, true, true);
			_owner.PlayerControllerWrapper.SetDodgeButtonState(CombatEnums.DodgeDirection.Right, true, true);

			_owner.InputControllerWrapper.CanPause = true;

			// Pairs with CombatTutorialStepsStarted in InitTutorial; it is reached only when the
			// final tap happens.
			_owner.PlayerControllerWrapper.Statistics.CombatTutorialStepsCompleted();

			Object.Destroy(_currentTutorialScreen);
			_currentTutorialScreen = null;
			_waitTapAfterEnemyIdle = false;
		}
	}
}
