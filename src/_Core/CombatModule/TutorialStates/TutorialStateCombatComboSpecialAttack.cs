/*
 * Scripts a guided combat lesson as a chain of steps, each held by one boolean flag. The player
 * blocks an enemy attack, waits for the special meter to fill, fires the special, then makes three
 * swipes before normal play is handed back. Update advances the steps that wait on time or a tap,
 * and the handlers subscribed in InitTutorial advance the steps that wait on player or enemy
 * events. Each step clears its own flag, sets the next one, pauses or resumes combat and swaps the
 * single screen held in _currentTutorialScreen. FinishTutorial clears every flag and detaches
 * every handler, so OnExitState ends the lesson from any step.
 */
using UnityEngine;

public class TutorialStateCombatComboSpecialAttack : TutorialManager.TutorialState
{ 
    /// <summary>
    /// Step flags in the order the lesson walks through them. Each step method clears its own flag
    /// before setting the next, so one is true at a time. After the final tap none is true, and
    /// every handler below then does nothing.
    /// </summary>
    private bool _waitTapAfterCombatIntroduction;
	private bool _waitEnemyFirstAttack;
	private bool _waitBlockEnemyFirstAttack;
	private bool _waitSpecialAttackCharge;
	private bool _waitPlayerSpecialAttack;
	private bool _waitEnemyVulnerableSpecial;
	private bool _waitTimeBeforePlayerFirstAttack;
	private bool _waitPlayerFirstAttack;
	private bool _waitPlayerFirstAttackBlend;
	private bool _waitTimeBeforePlayerSecondAttack;
	private bool _waitPlayerSecondAttack;
	private bool _waitPlayerSecondAttackBlend;
	private bool _waitTimeBeforePlayerThirdAttack;
	private bool _waitPlayerThirdAttack;
	private bool _waitEnemyBlockOrIdle;
	private bool _waitTapAfterEnemyBlockOrIdle;
	
	/// <summary>
	/// Points added to the special meter per real second while charging. At 25, a threshold of 50
	/// points is reached in about two seconds.
	/// </summary>
	private float _specialAttackChargeSpeed = 25f;
	/// <summary>
	/// The meter is forced to this value once the threshold is reached, whatever the last frame
	/// overshot by.
	/// </summary>
	private float _specialAttackChargedValue = 75f;
	/// <summary>
	/// Real seconds that the intro screen and the closing screen ignore input. A press that is
	/// still held when a screen appears cannot dismiss it at once.
	/// </summary>
	private float _combatIntroductionTapIgnoreTime = 1f;
	private float _combatEndTapIgnoreTime = 1f;
	/// <summary>
	/// Real seconds between a paused combo prompt appearing and gesture input opening.
	/// </summary>
	private float _beforePlayerAttackWaitTime = 1f;
	private float _tapToContinueTimer;
	private float _beforePlayerAttackWaitTimer;
	/// <summary>
	/// Damage forced onto the enemy during the special and combo steps; see EnemyReceiveDamage.
	/// </summary>
	private float _enemyFixedDamageAmount = 1f;
	/// <summary>
	/// The one live tutorial screen. Each screen a step instantiates is destroyed by the step that
	/// follows it.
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

	/// <summary>
	/// Only the steps that wait on time or a tap are polled here; the others advance from
	/// controller events. The else-if chain is enough because only one flag is set at a time.
	/// </summary>
	public override void Update()
	{
		if (_waitTapAfterCombatIntroduction)
		{
			ProcessWaitTapAfterCombatIntroduction();
		}
		else if (_waitSpecialAttackCharge)
		{
			ProcessWaitSpecialAttackCharge();
		}
		else if (_waitTimeBeforePlayerFirstAttack)
		{
			ProcessWaitTimeBeforePlayerFirstAttack();
		}
		else if (_waitTimeBeforePlayerSecondAttack)
		{
			ProcessWaitTimeBeforePlayerSecondAttack();
		}
		else if (_waitTimeBeforePlayerThirdAttack)
		{
			ProcessWaitTimeBeforePlayerThirdAttack();
		}
		else if (_waitTapAfterEnemyBlockOrIdle)
		{
			ProcessWaitTapAfterEnemyBlockOrIdle();
		}
	}
	
	/// <summary>
	/// An enemy attack start matters only before the block lesson. Later attacks fall through
	/// because their flag is already cleared.
	/// </summary>
	public void EnemyStartAttackExecution()
	{
		if (_waitEnemyFirstAttack)
		{
			ProcessWaitEnemyFirstAttack();
		}
	}

	public void PlayerSpecialAttack(int specialLevel)
	{
		if (_waitPlayerSpecialAttack)
		{
			ProcessWaitPlayerSpecialAttack(specialLevel);
		}
	}

	public void EnemyVulnerableSpecialStunLoop()
	{
		if (_waitEnemyVulnerableSpecial)
		{
			ProcessEnemyVulnerableSpecial();
		}
	}

	/// <summary>
	/// The step methods advance on any gesture that reaches them and never read the direction. What
	/// differs between the three swipes is the AttackDirectionFilter set before gestures are
	/// re-enabled.
	/// </summary>
	public void PlayerHandleGesture(CombatEnums.Direction direction)
	{
		if (_waitPlayerFirstAttack)
		{
			ProcessWaitPlayerFirstAttack(direction);
		}
		else if (_waitPlayerSecondAttack)
		{
			ProcessWaitPlayerSecondAttack(direction);
		}
		else if (_waitPlayerThirdAttack)
		{
			ProcessWaitPlayerThirdAttack(direction);
		}
	}

	/// <summary>
	/// After the first and second swipes, the next attack-blend event pauses combat for the
	/// following prompt. After the third swipe, the lesson waits on the enemy block or idle events
	/// instead.
	/// </summary>
	public void PlayerStartAttackBlend()
	{
		if (_waitPlayerFirstAttackBlend)
		{
			ProcessWaitPlayerFirstAttackOvershoot();
		}
		else if (_waitPlayerSecondAttackBlend)
		{
			ProcessWaitPlayerSecondAttackOvershoot();
		}
	}

	/// <summary>
	/// Both enemy events lead to the same final pause. Whichever fires first clears
	/// _waitEnemyBlockOrIdle, so the other one does nothing.
	/// </summary>
	public void EnemyEnterBlockIdle()
	{
		if (_waitEnemyBlockOrIdle)
		{
			ProcessEnemyBlockOrIdle();
		}
	}

	public void EnemyIdleLoop()
	{
		if (_waitEnemyBlockOrIdle)
		{
			ProcessEnemyBlockOrIdle();
		}
	}

	/// <summary>
	/// From the special attack through the last combo step, any hit on the enemy is replaced by
	/// _enemyFixedDamageAmount (1), whatever it would have dealt. Before and after these steps,
	/// damage passes through unchanged.
	/// </summary>
	public void EnemyReceiveDamage(ref float amount)
	{
		if (_waitPlayerSpecialAttack ||
		    _waitEnemyVulnerableSpecial ||
		    _waitPlayerFirstAttack ||
		    _waitPlayerFirstAttackBlend ||
		    _waitPlayerSecondAttack ||
		    _waitPlayerSecondAttackBlend ||
		    _waitPlayerThirdAttack ||
		    _waitEnemyBlockOrIdle)
		{
			amount = _enemyFixedDamageAmount;
		}
	}
	
	/// <summary>
	/// Turns off the player's block, dodge, perfect break, gesture, special, queued attack and
	/// potion input, and stops the enemy leaving idle to attack. It then marks stats, pause and GUI
	/// as in a tutorial, subscribes the nine handlers that drive later steps and shows the first
	/// screen.
	/// </summary>
	public void InitTutorial()
	{
		_owner.EnemyControllerWrapper.CanExitIdleToAttack = false;

		_owner.PlayerControllerWrapper.CanHandleBlock = false;
		_owner.PlayerControllerWrapper.CanHandleDodge = false;
		_owner.PlayerControllerWrapper.CanHandlePerfectBreak = false;
		_owner.PlayerControllerWrapper.CanHandleGesture = false;
		_owner.PlayerControllerWrapper.CanHandleSpecialAttack = false;
		_owner.PlayerControllerWrapper.CanQueueAttack = false;
		_owner.PlayerControllerWrapper.CanHandlePotion = false;

		// These button states are changed step by step below and restored in the final tap step.
		_owner.PlayerControllerWrapper.SetBlockButtonState(true, false);
		_owner.PlayerControllerWrapper.SetDodgeButtonState(CombatEnums.DodgeDirection.Left, true, false);
		_owner.PlayerControllerWrapper.SetDodgeButtonState(CombatEnums.DodgeDirection.Right, true, false);
		_owner.PlayerControllerWrapper.SetSpecialAttackButtonState(false, false);
		_owner.PlayerControllerWrapper.SetPotionMenuButtonState(false, false);

		_owner.PlayerControllerWrapper.Statistics.CombatTutorialStepsStarted();

		_owner.InputControllerWrapper.CanPause = false;
		_owner.GuiControllerWrapper.IsTutorialOngoing = true;

		_owner.PlayerControllerWrapper.EventSpecialAttack += PlayerSpecialAttack;

		_owner.EnemyControllerWrapper.EventVulnerableSpecialStunLoop += EnemyVulnerableSpecialStunLoop;

		_owner.PlayerControllerWrapper.EventHandleGesture += PlayerHandleGesture;
		_owner.PlayerControllerWrapper.EventStartAttackBlend += PlayerStartAttackBlend;
		_owner.PlayerControllerWrapper.EventHandleBlock += PlayerHandleBlock;

		_owner.EnemyControllerWrapper.EventStartAttackExecution += EnemyStartAttackExecution;

		_owner.EnemyControllerWrapper.EventEnterBlockIdle += EnemyEnterBlockIdle;
		_owner.EnemyControllerWrapper.EventIdleLoop += EnemyIdleLoop;

		_owner.EnemyControllerWrapper.EventReduceHitPoints += EnemyReceiveDamage;

		// The intro screen stays up for at least _combatIntroductionTapIgnoreTime real seconds
		// before input can dismiss it.
		_tapToContinueTimer = _combatIntroductionTapIgnoreTime;
		_currentTutorialScreen = Object.Instantiate(_owner.TutorialData.Combat[2].TutorialUI[0]);
		_waitTapAfterCombatIntroduction = true;
	}

	/// <summary>
	/// Runs on exit from any step. It clears all flags, detaches all nine handlers and destroys any
	/// live screen, so nothing from the lesson keeps reacting after the state is left.
	/// </summary>
	public void FinishTutorial()
	{
		_waitTapAfterCombatIntroduction = false;
		_waitEnemyFirstAttack = false;
		_waitBlockEnemyFirstAttack = false;
		_waitSpecialAttackCharge = false;
		_waitPlayerSpecialAttack = false;
		_waitEnemyVulnerableSpecial = false;
		_waitTimeBeforePlayerFirstAttack = false;
		_waitPlayerFirstAttack = false;
		_waitPlayerFirstAttackBlend = false;
		_waitTimeBeforePlayerSecondAttack = false;
		_waitPlayerSecondAttack = false;
		_waitPlayerSecondAttackBlend = false;
		_waitTimeBeforePlayerThirdAttack = false;
		_waitPlayerThirdAttack = false;
		_waitEnemyBlockOrIdle = false;
		_waitTapAfterEnemyBlockOrIdle = false;

		_owner.PlayerControllerWrapper.EventSpecialAttack -= PlayerSpecialAttack;

		_owner.EnemyControllerWrapper.EventVulnerableSpecialStunLoop -= EnemyVulnerableSpecialStunLoop;

		_owner.PlayerControllerWrapper.EventHandleGesture -= PlayerHandleGesture;
		_owner.PlayerControllerWrapper.EventStartAttackBlend -= PlayerStartAttackBlend;

		_owner.PlayerControllerWrapper.EventHandleBlock -= PlayerHandleBlock;

		_owner.EnemyControllerWrapper.EventStartAttackExecution -= EnemyStartAttackExecution;

		_owner.EnemyControllerWrapper.EventEnterBlockIdle -= EnemyEnterBlockIdle;

		_owner.EnemyControllerWrapper.EventIdleLoop -= EnemyIdleLoop;

		_owner.EnemyControllerWrapper.EventReduceHitPoints -= EnemyReceiveDamage;

		_tapToContinueTimer = 0f;
		_beforePlayerAttackWaitTimer = 0f;

		// The screen is already gone if the lesson reached its end, hence the null check.
		if (_currentTutorialScreen != null)
		{
			Object.Destroy(_currentTutorialScreen);
			_currentTutorialScreen = null;
		}

		_owner.PlayerControllerWrapper.CanHandlePerfectBreak = true;
		// Reports completion to the Flurry analytics caller on every exit, whether or not the last
		// step was reached.
		FlurryManager.Instance.Caller.TutorialBattleCompleted(4, 7);
    }

	/// <summary>
	/// Counts down in real seconds. Unity's deltaTime is scaled by timeScale, so dividing undoes
	/// the scaling: at timeScale 0.5, a frame reporting 0.01 subtracts 0.02. The division is
	/// skipped at timeScale 0, which freezes the timer.
	/// </summary>
	public void ProcessWaitTapAfterCombatIntroduction()
	{
		if (Time.timeScale > 0f)
		{
			_tapToContinueTimer -= Time.deltaTime / Time.timeScale;
		}

		// Input counts only once the timer has run out. Input.anyKey is true for held input, so a
		// press that continues past the delay also counts.
		if (_tapToContinueTimer <= 0 && Input.anyKey)
		{
			// Lets the enemy leave idle and attack; its attack start then triggers the block step.
			_owner.EnemyControllerWrapper.CanExitIdleToAttack = true;
			_waitTapAfterCombatIntroduction = false;
			_waitEnemyFirstAttack = true;
			Object.Destroy(_currentTutorialScreen);
			_currentTutorialScreen = null;
		}
	}

	/// <summary>
	/// Pauses at the start of the enemy attack and enables only block, so the next block press
	/// resumes the fight.
	/// </summary>
	private void ProcessWaitEnemyFirstAttack()
	{
		_owner.PauseCombat();

		_owner.PlayerControllerWrapper.CanHandleBlock = true;
		_waitEnemyFirstAttack = false;
		_waitBlockEnemyFirstAttack = true;
		_owner.PlayerControllerWrapper.SetBlockButtonState(true, true);
		_currentTutorialScreen = Object.Instantiate(_owner.TutorialData.Combat[2].TutorialUI[1]);
	}

	public void PlayerHandleBlock(bool pressed)
	{
		if (_waitBlockEnemyFirstAttack)
		{
			ProcessWaitBlockEnemyFirstAttack(pressed);
		}
	}

	/// <summary>
	/// Only a press advances the lesson; a release (pressed false) is ignored.
	/// </summary>
	private void ProcessWaitBlockEnemyFirstAttack(bool pressed)
	{
		if (pressed)
		{
			_owner.ResumeCombat();

			_owner.PlayerControllerWrapper.CanHandleBlock = false;
			Object.Destroy(_currentTutorialScreen);
			_currentTutorialScreen = null;

			// Keeps the enemy out of attacks for the rest of the lesson, until the final tap
			// allows them again.
			_owner.EnemyControllerWrapper.CanExitIdleToAttack = false;
			_waitBlockEnemyFirstAttack = false;
			_waitSpecialAttackCharge = true;
			_owner.PlayerControllerWrapper.SetSpecialAttackButtonState(true, true);
		}
	}

	/// <summary>
	/// Fills the special meter in real time and reads the threshold from GetSpecialTotalPoints(2)
	/// on every frame. At 25 points per second, a threshold of 50 is crossed after about two
	/// seconds. The meter is then set to 75 and special input opens.
	/// </summary>
	public void ProcessWaitSpecialAttackCharge()
	{
		if(Time.timeScale > 0f)
		{
			_owner.PlayerControllerWrapper.SpecialAttackPoints += _specialAttackChargeSpeed * Time.deltaTime / Time.timeScale;
			if (_owner.PlayerControllerWrapper.SpecialAttackPoints >= _owner.PlayerControllerWrapper.GetSpecialTotalPoints(2))
			{
				_owner.PlayerControllerWrapper.SpecialAttackPoints = _specialAttackChargedValue;
				_owner.PlayerControllerWrapper.CanHandleSpecialAttack = true;

				_waitSpecialAttackCharge = false;
				_waitPlayerSpecialAttack = true;
				_currentTutorialScreen = Object.Instantiate(_owner.TutorialData.Combat[2].TutorialUI[2]);
			}
		}
	}

	/// <summary>
	/// Any special activation advances the lesson, whatever its level. Setting
	/// CanExitSpecialAttackStunIdle to false holds the enemy in its stun idle until the stun loop
	/// event arrives.
	/// </summary>
	public void ProcessWaitPlayerSpecialAttack(float specialLevel)
	{
		_owner.PlayerControllerWrapper.CanHandleSpecialAttack = false;
		_owner.EnemyControllerWrapper.CanExitSpecialAttackStunIdle = false;

		_owner.PlayerControllerWrapper.SetSpecialAttackButtonState(true, false);

		_waitPlayerSpecialAttack = false;
		_waitEnemyVulnerableSpecial = true;

		Object.Destroy(_currentTutorialScreen);
		_currentTutorialScreen = null;
	}

	/// <summary>
	/// On the stun loop, pauses combat, allows the enemy to leave the stun idle again and starts
	/// the delay before the first swipe.
	/// </summary>
	public void ProcessEnemyVulnerableSpecial()
	{
		_owner.PauseCombat();

		_owner.EnemyControllerWrapper.CanExitSpecialAttackStunIdle = true;
		_currentTutorialScreen = Object.Instantiate(_owner.TutorialData.Combat[2].TutorialUI[3]);
		_beforePlayerAttackWaitTimer = _beforePlayerAttackWaitTime;

		_waitEnemyVulnerableSpecial = false;
		_waitTimeBeforePlayerFirstAttack = true;
	}

	/// <summary>
	/// Uses the same real-time countdown as the tap timer. On expiry, gestures open with the filter
	/// set to Left for the first swipe.
	/// </summary>
	public void ProcessWaitTimeBeforePlayerFirstAttack()
	{
		if (Time.timeScale > 0f)
		{
			_beforePlayerAttackWaitTimer -= Time.deltaTime / Time.timeScale;
		}

		if (_beforePlayerAttackWaitTimer <= 0)
		{
			_owner.PlayerControllerWrapper.CanHandleGesture = true;
			_owner.PlayerControllerWrapper.AttackDirectionFilter = CombatEnums.Direction.Left;
			_waitTimeBeforePlayerFirstAttack = false;
			_waitPlayerFirstAttack = true;
		}
	}

	/// <summary>
	/// Any gesture that reaches here resumes combat and closes gesture input until the blend event
	/// pauses again.
	/// </summary>
	public void ProcessWaitPlayerFirstAttack(CombatEnums.Direction direction)
	{
		_owner.ResumeCombat();
		
		_owner.PlayerControllerWrapper.CanHandleGesture = false;
		Object.Destroy(_currentTutorialScreen);
		_currentTutorialScreen = null;
		_waitPlayerFirstAttack = false;
		_waitPlayerFirstAttackBlend = true;
	}

	/// <summary>
	/// Pauses at the blend after the first swipe, shows the prompt for the second and restarts the
	/// one-second delay.
	/// </summary>
	public void ProcessWaitPlayerFirstAttackOvershoot()
	{
		_owner.PauseCombat();

		_currentTutorialScreen = Object.Instantiate(_owner.TutorialData.Combat[2].TutorialUI[4]);
		_beforePlayerAttackWaitTimer = _beforePlayerAttackWaitTime;
		_waitPlayerFirstAttackBlend = false;
		_waitTimeBeforePlayerSecondAttack = true;
	}

	/// <summary>
	/// The second swipe is filtered to Right.
	/// </summary>
	public void ProcessWaitTimeBeforePlayerSecondAttack()
	{
		if (Time.timeScale > 0f)
		{
			_beforePlayerAttackWaitTimer -= Time.deltaTime / Time.timeScale;
		}

		if (_beforePlayerAttackWaitTimer <= 0)
		{
			_owner.PlayerControllerWrapper.CanHandleGesture = true;
			_owner.PlayerControllerWrapper.AttackDirectionFilter = CombatEnums.Direction.Right;
			_waitTimeBeforePlayerSecondAttack = false;
			_waitPlayerSecondAttack = true;
		}
	}

	public void ProcessWaitPlayerSecondAttack(CombatEnums.Direction direction)
	{
		_owner.ResumeCombat();
		
		_owner.PlayerControllerWrapper.CanHandleGesture = false;
		Object.Destroy(_currentTutorialScreen);
		_currentTutorialScreen = null;
		_waitPlayerSecondAttack = false;
		_waitPlayerSecondAttackBlend = true;
	}

	public void ProcessWaitPlayerSecondAttackOvershoot()
	{
		_owner.PauseCombat();

		_currentTutorialScreen = Object.Instantiate(_owner.TutorialData.Combat[2].TutorialUI[5]);
		_beforePlayerAttackWaitTimer = _beforePlayerAttackWaitTime;
		_waitPlayerSecondAttackBlend = false;
		_waitTimeBeforePlayerThirdAttack = true;
	}

	/// <summary>
	/// The third swipe is filtered to Left again.
	/// </summary>
	public void ProcessWaitTimeBeforePlayerThirdAttack()
	{
		if (Time.timeScale > 0f)
		{
			_beforePlayerAttackWaitTimer -= Time.deltaTime / Time.timeScale;
		}

		if (_beforePlayerAttackWaitTimer <= 0)
		{
			_owner.PlayerControllerWrapper.CanHandleGesture = true;
			_owner.PlayerControllerWrapper.AttackDirectionFilter = CombatEnums.Direction.Left;
			_waitTimeBeforePlayerThirdAttack = false;
			_waitPlayerThirdAttack = true;
		}
	}

	/// <summary>
	/// After the third swipe, the direction filter is cleared and attack queuing opens. The player
	/// can then chain attacks freely until the enemy blocks or idles.
	/// </summary>
	public void ProcessWaitPlayerThirdAttack(CombatEnums.Direction direction)
	{
		_owner.ResumeCombat();

		_owner.PlayerControllerWrapper.CanQueueAttack = true;
		_owner.PlayerControllerWrapper.AttackDirectionFilter = CombatEnums.Direction.None;
		Object.Destroy(_currentTutorialScreen);
		_currentTutorialScreen = null;
		_waitPlayerThirdAttack = false;
		_waitEnemyBlockOrIdle = true;
	}

	/// <summary>
	/// Pauses combat, closes gesture and queued attacks, and shows the closing screen with its own
	/// tap delay.
	/// </summary>
	public void ProcessEnemyBlockOrIdle()
	{
		_owner.PauseCombat();

		_owner.PlayerControllerWrapper.CanHandleGesture = false;
		_owner.PlayerControllerWrapper.CanQueueAttack = false;

		_tapToContinueTimer = _combatEndTapIgnoreTime;
		_currentTutorialScreen = Object.Instantiate(_owner.TutorialData.Combat[2].TutorialUI[6]);
		_waitEnemyBlockOrIdle = false;
		_waitTapAfterEnemyBlockOrIdle = true;
	}

	/// <summary>
	/// Final step. On input, it resumes combat, restores the enemy's attacks, player inputs,
	/// buttons and perks, ends the tutorial GUI mode and records the steps as completed. The potion
	/// menu button keeps the state InitTutorial gave it. All flags are false afterwards, so the
	/// state does nothing until it is exited.
	/// </summary>
	public void ProcessWaitTapAfterEnemyBlockOrIdle()
	{
		if (Time.timeScale > 0f)
		{
			_tapToContinueTimer -= Time.deltaTime / Time.timeScale;
		}

		if (_tapToContinueTimer <= 0 && Input.anyKey)
		{
			_owner.ResumeCombat();

			_owner.EnemyControllerWrapper.CanExitIdleToAttack = true;

			_owner.PlayerControllerWrapper.CanHandleBlock = true;
			_owner.PlayerControllerWrapper.CanHandleDodge = true;
			_owner.PlayerControllerWrapper.CanHandleGesture = true;
			_owner.PlayerControllerWrapper.AttackDirectionFilter = CombatEnums.Direction.None;
			_owner.PlayerControllerWrapper.CanHandleSpecialAttack = true;
			_owner.PlayerControllerWrapper.CanQueueAttack = true;
			_owner.PlayerControllerWrapper.CanHandlePotion = true;

			_owner.GuiControllerWrapper.IsTutorialOngoing = false;

			_owner.CombatController.EnableActivePerks();

			_owner.PlayerControllerWrapper.SetBlockButtonState(true, true);
			_owner.PlayerControllerWrapper.SetDodgeButtonState(CombatEnums.DodgeDirection.Left, true, true);
			_owner.PlayerControllerWrapper.SetDodgeButtonState(CombatEnums.DodgeDirection.Right, true, true);
			_owner.PlayerControllerWrapper.SetSpecialAttackButtonState(true, true);
			_owner.PlayerControllerWrapper.SetPotionMenuButtonState(false, false);

			_owner.InputControllerWrapper.CanPause = true;

			_owner.PlayerControllerWrapper.Statistics.CombatTutorialStepsCompleted();

			Object.Destroy(_currentTutorialScreen);
			_currentTutorialScreen = null;
			_waitTapAfterEnemyBlockOrIdle = false;
		}
	}
}
