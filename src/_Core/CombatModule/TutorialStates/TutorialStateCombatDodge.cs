/*
 * Scripts a guided dodge lesson. After an intro screen, the enemy attacks twice, and each attack
 * start pauses combat until a dodge is pressed. A short real-time delay then leads to a paused
 * prompt for one attack, after which play is handed back. Steps are held by boolean flags: Update
 * polls the timed ones, and handlers subscribed in InitTutorial advance the event-driven ones.
 * Each step swaps the one screen kept in _currentTutorialScreen, and FinishTutorial detaches the
 * handlers and destroys any live screen when the state exits.
 */
using UnityEngine;

public class TutorialStateCombatDodge : TutorialManager.TutorialState
{ 
    /// <summary>
    /// Step flags in lesson order. Each step clears its own flag and sets the next.
    /// </summary>
    private bool _waitTapAfterCombatIntroduction;
	private bool _waitEnemyFirstAttack;
	private bool _waitDodgeEnemyFirstAttack;
	private bool _waitEnemySecondAttack;
	private bool _waitDodgeEnemySecondAttack;
	private bool _waitEnemyVulnerableDodge;
	private bool _waitPlayerFirstAttack;
	private bool _waitTimeBeforePlayerFirstAttack;
	
	/// <summary>
	/// Real seconds that the intro screen ignores input.
	/// </summary>
	private float _afterGameIntroductionTapIgnoreTime = 1f;
	private float _tapToContinueTimer;
	/// <summary>
	/// Real seconds that combat runs after the second dodge before the attack prompt pauses it.
	/// </summary>
	private float _beforePlayerAttackWaitTime = 2f;
	private float _beforePlayerAttackWaitTimer;
	/// <summary>
	/// Damage forced onto the enemy while the lesson waits on an enemy attack.
	/// </summary>
	private float _enemyFixedDamageAmount = 1f;
	private Object _currentTutorialScreen;

    public override void OnEnterState()
	{
		InitTutorial();
	}

	public override void OnExitState()
	{
		FinishTutorial();
	}

	/// <summary>
	/// Only the intro input and the pre-attack delay are time-driven; the other steps advance from
	/// events.
	/// </summary>
	public override void Update()
	{
		if (_waitTapAfterCombatIntroduction)
		{
			ProcessWaitTapAfterCombatIntroduction();
		}
		else if (_waitTimeBeforePlayerFirstAttack)
		{
			ProcessWaitTimeBeforePlayerFirstAttack();
		}
	}

	/// <summary>
	/// The first and second attack starts each trigger their own pause. Later attacks are ignored.
	/// </summary>
	public void EnemyStartAttackExecution()
	{
		if (_waitEnemyFirstAttack)
		{
			ProcessWaitEnemyFirstAttack();
		}
		else if (_waitEnemySecondAttack)
		{
			ProcessWaitEnemySecondAttack();
		}
	}

	/// <summary>
	/// The direction is not checked, so any dodge press advances the lesson; the step methods
	/// ignore releases.
	/// </summary>
	public void PlayerHandleDodge(CombatEnums.DodgeDirection direction, bool pressed)
	{
		if (_waitDodgeEnemyFirstAttack)
		{
			ProcessWaitDodgeEnemyFirstAttack(pressed);
		}
		else if (_waitDodgeEnemySecondAttack)
		{
			ProcessWaitDodgeEnemySecondAttack(pressed);
		}
	}

	public void PlayerHandleGesture(CombatEnums.Direction direction)
	{
		if (_waitPlayerFirstAttack)
		{
			ProcessWaitPlayerFirstAttack();
		}
	}

	/// <summary>
	/// While an enemy attack is awaited, any hit on the enemy is replaced by 1. In every other
	/// step, damage is unchanged.
	/// </summary>
	public void EnemyReceiveDamage(ref float amount)
	{
		if (_waitEnemyFirstAttack || _waitEnemySecondAttack)
		{
			amount = _enemyFixedDamageAmount;
		}
	}
	
	/// <summary>
	/// Turns off every listed player input and the enemy's attacks, and sets PerfectBreakTutorial.
	/// It then subscribes the four handlers and shows the intro screen.
	/// </summary>
	private void InitTutorial()
	{
		_owner.EnemyControllerWrapper.CanExitIdleToAttack = false;
		_owner.EnemyControllerWrapper.PerfectBreakTutorial = true;

		_owner.PlayerControllerWrapper.CanHandleBlock = false;
		_owner.PlayerControllerWrapper.CanHandleParry = false;
		_owner.PlayerControllerWrapper.CanHandleDodge = false;
		_owner.PlayerControllerWrapper.CanHandlePerfectBreak = false;
		_owner.PlayerControllerWrapper.CanHandleGesture = false;
		_owner.PlayerControllerWrapper.CanHandleSpecialAttack = false;
		_owner.PlayerControllerWrapper.CanQueueAttack = false;
		_owner.PlayerControllerWrapper.CanHandlePotion = false;

		_owner.PlayerControllerWrapper.SetBlockButtonState(false, false);
		_owner.PlayerControllerWrapper.SetDodgeButtonState(CombatEnums.DodgeDirection.Left, false, false);
		_owner.PlayerControllerWrapper.SetDodgeButtonState(CombatEnums.DodgeDirection.Right, false, false);
		_owner.PlayerControllerWrapper.SetSpecialAttackButtonState(false, false);
		_owner.PlayerControllerWrapper.SetPotionMenuButtonState(false, false);
		
		_owner.PlayerControllerWrapper.Statistics.CombatTutorialStepsStarted();

		_owner.InputControllerWrapper.CanPause = false;
		_owner.GuiControllerWrapper.IsTutorialOngoing = true;

		_owner.EnemyControllerWrapper.EventStartAttackExecution += EnemyStartAttackExecution;
		_owner.PlayerControllerWrapper.EventHandleDodge += PlayerHandleDodge;
		_owner.PlayerControllerWrapper.EventHandleGesture += PlayerHandleGesture;
		_owner.EnemyControllerWrapper.EventReduceHitPoints += EnemyReceiveDamage;

		_tapToContinueTimer = _afterGameIntroductionTapIgnoreTime;
		_currentTutorialScreen = Object.Instantiate(_owner.TutorialData.Combat[1].TutorialUI[0]);
		_waitTapAfterCombatIntroduction = true;
	}

	/// <summary>
	/// Runs on exit. It detaches the handlers, destroys any remaining screen, clears
	/// PerfectBreakTutorial, turns parry on and perfect break off, and reports completion to Flurry
	/// analytics whether or not the lesson reached its end.
	/// </summary>
	private void FinishTutorial()
	{
		_waitTapAfterCombatIntroduction = false;
		_waitEnemyFirstAttack = false;
		_waitDodgeEnemyFirstAttack = false;
		_waitEnemySecondAttack = false;
		_waitDodgeEnemySecondAttack = false;

		_owner.EnemyControllerWrapper.PerfectBreakTutorial = false;

		_owner.EnemyControllerWrapper.EventStartAttackExecution -= EnemyStartAttackExecution;
		_owner.PlayerControllerWrapper.EventHandleDodge -= PlayerHandleDodge;
		_owner.PlayerControllerWrapper.EventHandleGesture -= PlayerHandleGesture;

		_owner.EnemyControllerWrapper.EventReduceHitPoints -= EnemyReceiveDamage;

		_tapToContinueTimer = 0f;
		_beforePlayerAttackWaitTimer = 0f;
		
		if (_currentTutorialScreen != null)
		{
			Object.Destroy(_currentTutorialScreen);
			_currentTutorialScreen = null;
		}

		_owner.PlayerControllerWrapper.CanHandlePerfectBreak = false;
		_owner.PlayerControllerWrapper.CanHandleParry = true;
		FlurryManager.Instance.Caller.TutorialBattleCompleted(1, 1);
    }

	/// <summary>
	/// Counts down in real seconds by undoing timeScale, and freezes at timeScale 0 to avoid
	/// dividing by zero. After the delay, any held or new input dismisses the intro and lets the
	/// enemy attack.
	/// </summary>
	void ProcessWaitTapAfterCombatIntroduction()
	{
		if (Time.timeScale > 0f)
		{
			_tapToContinueTimer -= Time.deltaTime / Time.timeScale;
		}

		if (_tapToContinueTimer <= 0 && Input.anyKey)
		{
			_owner.EnemyControllerWrapper.CanExitIdleToAttack = true;
			_waitTapAfterCombatIntroduction = false;
			_waitEnemyFirstAttack = true;
			Object.Destroy(_currentTutorialScreen);
			_currentTutorialScreen = null;
		}
	}

	/// <summary>
	/// Pauses as the first attack starts and enables dodge. The right button is set to (true,
	/// false) and the left to (true, true); the next dodge press sets the left back to (true,
	/// false).
	/// </summary>
	void ProcessWaitEnemyFirstAttack()
	{
		_owner.PauseCombat();

		_owner.PlayerControllerWrapper.CanHandleDodge = true;
		_waitEnemyFirstAttack = false;
		_waitDodgeEnemyFirstAttack = true;
		_owner.PlayerControllerWrapper.SetDodgeButtonState(CombatEnums.DodgeDirection.Right, true, false);
		_owner.PlayerControllerWrapper.SetDodgeButtonState(CombatEnums.DodgeDirection.Left, true, true);
		_currentTutorialScreen = Object.Instantiate(_owner.TutorialData.Combat[1].TutorialUI[1]);
	}

	void ProcessWaitDodgeEnemyFirstAttack(bool pressed)
	{
		if (pressed)
		{
			_owner.ResumeCombat();

			_owner.PlayerControllerWrapper.CanHandleDodge = false;
			Object.Destroy(_currentTutorialScreen);
			_currentTutorialScreen = null;
			_waitDodgeEnemyFirstAttack = false;
			_waitEnemySecondAttack = true;
			_owner.PlayerControllerWrapper.SetDodgeButtonState(CombatEnums.DodgeDirection.Left, true, false);
		}
	}

	/// <summary>
	/// For the second attack, uses the same pause, now with the right button set to (true, true).
	/// </summary>
	void ProcessWaitEnemySecondAttack()
	{
		_owner.PauseCombat();

		_owner.PlayerControllerWrapper.CanHandleDodge = true;
		_owner.PlayerControllerWrapper.SetDodgeButtonState(CombatEnums.DodgeDirection.Right, true, true);
		_currentTutorialScreen = Object.Instantiate(_owner.TutorialData.Combat[1].TutorialUI[2]);
		_waitEnemySecondAttack = false;
		_owner.PlayerControllerWrapper.CanHandleGesture = false;
		_waitDodgeEnemySecondAttack = true;
	}

	/// <summary>
	/// Calls the vulnerable step directly, right after setting its flag. That step therefore
	/// completes in this call instead of waiting on another event.
	/// </summary>
	void ProcessWaitDodgeEnemySecondAttack(bool pressed)
	{
		if (pressed)
		{
			_owner.ResumeCombat();

			_owner.PlayerControllerWrapper.CanHandleDodge = false;
			_owner.PlayerControllerWrapper.SetDodgeButtonState(CombatEnums.DodgeDirection.Right, true, false);
			Object.Destroy(_currentTutorialScreen);
			_currentTutorialScreen = null;
			_waitDodgeEnemySecondAttack = false;
			_waitEnemyVulnerableDodge = true;
			ProcessWaitEnemyVulnerableDodge();
		}
	}

	/// <summary>
	/// Starts the real-time delay with enemy attacks blocked and gestures off. Combat runs for
	/// _beforePlayerAttackWaitTime seconds before the attack prompt appears.
	/// </summary>
	void ProcessWaitEnemyVulnerableDodge()
	{
		if (_waitEnemyVulnerableDodge)
		{
			_beforePlayerAttackWaitTimer = _beforePlayerAttackWaitTime;
			_owner.PlayerControllerWrapper.CanQueueAttack = true;
			_owner.EnemyControllerWrapper.CanExitIdleToAttack = false;
			_owner.PlayerControllerWrapper.CanHandleGesture = false;
			_waitEnemyVulnerableDodge = false;
			_waitTimeBeforePlayerFirstAttack = true;
		}
	}

	/// <summary>
	/// Final step. Any gesture resumes combat, restores the enemy's attacks, player inputs, buttons
	/// and perks, ends the tutorial GUI mode and records completion.
	/// </summary>
	void ProcessWaitPlayerFirstAttack()
	{
		_waitPlayerFirstAttack = false;
		_owner.ResumeCombat();
		Object.Destroy(_currentTutorialScreen);
		_currentTutorialScreen = null;
		_waitEnemyVulnerableDodge = false;
		_owner.EnemyControllerWrapper.CanExitIdleToAttack = true;
		_owner.PlayerControllerWrapper.CanHandleGesture = true;
		_owner.PlayerControllerWrapper.CanHandleBlock = true;
		_owner.PlayerControllerWrapper.CanHandleDodge = true;
		_owner.PlayerControllerWrapper.CanQueueAttack = true;
		_owner.GuiControllerWrapper.IsTutorialOngoing = false;

		_owner.PlayerControllerWrapper.SetBlockButtonState(true, true);
		_owner.InputControllerWrapper.CanPause = true;
		_owner.PlayerControllerWrapper.Statistics.CombatTutorialStepsCompleted();
		Object.Destroy(_currentTutorialScreen);
		_currentTutorialScreen = null;
		_owner.EnemyControllerWrapper.PerfectBreakTutorial = false;
		_owner.PlayerControllerWrapper.SetDodgeButtonState(CombatEnums.DodgeDirection.Left, true, true);
		_owner.PlayerControllerWrapper.SetDodgeButtonState(CombatEnums.DodgeDirection.Right, true, true);

		_owner.CombatController.EnableActivePerks();
	}

	/// <summary>
	/// On expiry, pauses combat, shows the attack prompt and opens gesture input. The next gesture
	/// then reaches ProcessWaitPlayerFirstAttack.
	/// </summary>
	void ProcessWaitTimeBeforePlayerFirstAttack()
	{
		if (Time.timeScale > 0f)
		{
			_beforePlayerAttackWaitTimer -= Time.deltaTime / Time.timeScale;
		}

		if (_beforePlayerAttackWaitTimer <= 0)
		{
			_owner.PauseCombat();
			Object.Destroy(_currentTutorialScreen);
			_currentTutorialScreen = null;
			_currentTutorialScreen = Object.Instantiate(_owner.TutorialData.Combat[1].TutorialUI[3]);
			_owner.PlayerControllerWrapper.CanHandleGesture = true;
			_waitTimeBeforePlayerFirstAttack = false;
			_waitPlayerFirstAttack = true;
		}
	}
}
