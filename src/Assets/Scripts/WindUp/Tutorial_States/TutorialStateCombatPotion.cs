/*
 * Runs a scripted combat tutorial that teaches the health potion, as a chain of boolean step
 * flags. Entering the state locks most player input and subscribes handlers to enemy attack,
 * player damage, potion press and potion menu events, and leaving it removes them. The event
 * handlers advance the event-driven steps (enemy attack phases, menu raise and lower, potion use),
 * while Update polls the timed steps. The enemy attacks once, with its damage rewritten to leave
 * the player at 30% health. Then only the health potion is offered with on-screen prompts, and a
 * final tap restores full combat control.
 */
using System;
using UnityEngine;

/// <summary>
/// State used to manage the Potions combat tutorial.
/// </summary>
public class TutorialStateCombatPotion : TutorialManager.TutorialState
{
	//Boolean member used to define when the state will be called.
	private bool _verifyPlayerLife;
	/// <summary>
	/// The Process methods set these step flags one after another. Each handler or Update branch
	/// acts only while its own flag is set, so events arriving outside that step are ignored.
	/// </summary>
	private bool _waitEnemyFirstAttackPreparation;
    private bool _waitEnemyApplyDamage;
	private bool _waitEnemyFirstAttackStanceOut;
	/// <summary>
	/// Set when the menu is lowered before a health potion is used. Update then counts
	/// _returnOpenMenuStepTimmer down from _returnOpenMenuStepTime (0.2 s of scaled time) before it
	/// shows the open-menu prompt again.
	/// </summary>
	private bool _returnOpenMenuStep = false;
	private float _returnOpenMenuStepTimmer = 0f;
	private float _returnOpenMenuStepTime = 0.2f;
    private bool _waitPlayerOpenPotionMenu;
    private bool _waitPlayerUseHealthPotion;
    private bool _waitPotionMenuHide;
	private bool _waitPotionFx;
    private bool _waitTapAfterTutorialEnd;

    //General constants of the Battle Potion Tutorial.
	private float _combatIntroductionTapIgnoreTime = 1.0f;
	private float _tapToContinueTimer;
    private float _combatEndTapIgnoreTime = 1.0f;
    private float _potionFxTime = 2.5f;
    /// <summary>
    /// The menu-hide and alternative-recovery paths reset this to _potionFxTime (2.5 s). The
    /// potion-use path sets _waitPotionFx without resetting it, so that wait runs from the current
    /// value, which is 1 s if it was never reset.
    /// </summary>
    private float _potionFxTimer = 1f;

    /// <summary>
    /// Number of enemy hits over which PlayerReceiveDamage spreads the scripted damage.
    /// InitTutorial copies it into _enemyRemainingHits.
    /// </summary>
    private int _enemyNumberOfHits = 1;
	
	private int _enemyRemainingHits;

    /// <summary>
    /// Fraction of total HP that the scripted hit drives the player down to. It is also the
    /// threshold below which the enemy attack is skipped entirely.
    /// </summary>
    private float _playerHpPercentage = 0.30f;
    //Object used to destroy the text when the transition is over.
    private UnityEngine.Object _currentTutorialScreen = null;
	
    /// <summary>
    /// This function resets the state of this object when the state starts.
    /// </summary>
    public override void OnEnterState()
    {
        //This set the initial state of the tutorial combat.
        this.InitTutorial();
    }

    /// <summary>
    /// This function shuts down the state when its time to exit it.
    /// </summary>
    public override void OnExitState()
    {
        this.FinishTutorial();
    }
    
    /// <summary>
    /// Override of the update function from the parent.
    /// </summary>
    public override void Update()
    {
        // Only the first matching flag among these four is handled in a frame. The return-to-menu
        // timer is checked separately because it runs alongside the wait for a potion press.
        if (this._verifyPlayerLife)
        {
            this.ProcessVerifyPlayerLife();
        }
		else if (this._waitPotionFx)
        {
			this.ProcessWaitPotionFx();
        }
        else if (this._waitTapAfterTutorialEnd)
        {
            this.ProcessWaitTapAfterTutorialEnd();
        }
        else if (this._waitPlayerOpenPotionMenu)
        {
            // If the player regains health some other way while the open-menu prompt is shown, the
            // potion steps are skipped. With 100 total HP, a current HP of 96 gives 0.96 > 0.95
            // and takes the alternative path. Zero HP never does.
            float currentHp = _owner.PlayerControllerWrapper.PlayerConfig.Stats.CurrentHp;
            float hp = _owner.PlayerControllerWrapper.PlayerConfig.Stats.TotalHp;
            if (currentHp > 0.0f && currentHp / hp > 0.95f)
            {
                this.ProcessAlternativeHealthRecoveryPath();
            }
        }

        if (this._returnOpenMenuStep)
        {
            this.ProcessReturnOpenMenuStep();
        }
    }

    /// <summary>
    /// Called when the Enemy starts the attack preparation.
    /// </summary>
    public void EnemyStartAttackPreparation()
    {
        // Enemy events arrive for every attack, but each is acted on only during its one matching
        // step.
        if (this._waitEnemyFirstAttackPreparation)
        {
            this.ProcessWaitEnemyAttackPreparation();
        }
    }
    /// <summary>
    /// Raised when the enemy executes an attack. It only advances the tutorial after the
    /// preparation step has run.
    /// </summary>
    public void EnemyStartAttackExecution()
    {
        if (this._waitEnemyApplyDamage)
        {
            this.ProcessWaitEnemyApplyDamage();
        }
    }
    /// <summary>
    /// Raised when the enemy leaves its attack stance. This is where the potion part of the
    /// tutorial begins after the scripted hit.
    /// </summary>
    public void EnemyStartAttackStanceOut()
    {
        if (this._waitEnemyFirstAttackStanceOut)
        {
            this.ProcessWaitEnemyIdleAfterApplyDamage();
        }
    }

    /// <summary>
    /// Subscribed to the player's hit point reduction. During the scripted attack it rewrites the
    /// incoming amount by reference, so the player's remaining HP lands on _playerHpPercentage of
    /// total whatever the enemy's real damage is.
    /// </summary>
    public void PlayerReceiveDamage(ref float amount)
    {
        if ((this._waitEnemyApplyDamage ||
            this._waitEnemyFirstAttackStanceOut))
        {
            if (this._enemyRemainingHits > 0)
            {
                float currentHp = _owner.PlayerControllerWrapper.PlayerConfig.Stats.CurrentHp;
                float totalHp = _owner.PlayerControllerWrapper.PlayerConfig.Stats.TotalHp;
                // Spreads the distance to the target over the remaining hits. With total 200,
                // current 180 and one hit left, this gives (180 - 200 * 0.30) / 1 = 120, leaving
                // 60 HP.
                float defferentialAmount = ((currentHp - (totalHp * _playerHpPercentage)) / this._enemyRemainingHits);
                
                // If the player is already at or below the target, the difference is zero or
                // negative, so at least 1 point of damage is still applied.
                if (defferentialAmount < 1.0f)
                {
                    defferentialAmount = 1.0f;
                }
                amount = defferentialAmount;

                // Once the counter reaches zero, later hits in these steps keep their original
                // amount.
                this._enemyRemainingHits--;
            }
        }
    }
	
    #region GUI_RELATED

    /// <summary>
    /// Processes the Potion menu changed state [intervention from GUI].
    /// </summary>
    /// <param name="state" cref="PotionMenuController.PotionMenuState">Current state of the Potion menu.</param>
    public void GuiPotionMenuAction(PotionMenuController.PotionMenuState state)
    {
        // A raise only counts while the tutorial is waiting for the player to open the menu; later
        // raises are ignored.
        if (state == PotionMenuController.PotionMenuState.RaisingPanel)
        {
            if (this._waitPlayerOpenPotionMenu)
            {
                this.ProcessWaitPlayerOptionMenu();
            }
        }
        else if (state == PotionMenuController.PotionMenuState.LoweringPanel)
        {
            // Lowering the menu before a potion is used sends the tutorial back to the open-menu
            // prompt. Lowering it during the hide step starts the effect wait instead.
            if (this._waitPlayerUseHealthPotion)
            {
                this.ProcessMenuHideBeforePlayerUsePotion();
            }
            else if (this._waitPotionMenuHide)
            {
                this.ProcessWaitPotionMenuHide();
            }
        }
    }
	
    /// <summary>
    /// Called when the Player used a potion.
    /// </summary>
    /// <param name="type" cref="ItemPotion.PotionType">Type of potion used.</param>
    public void PlayerPotion(ItemPotion.PotionType type)
    {
        // Only a health potion press, made while its prompt is active, advances the tutorial.
        if (type == ItemPotion.PotionType.Health)
        {
            if (this._waitPlayerUseHealthPotion)
            {
                this.ProcessWaitPlayerUseHealthPotion();
            }
        }
    }

    #endregion 

    #region STATE_RELATED

    /// <summary>
    /// This function restarts things on the state for a new use.
    /// </summary>
    public void InitTutorial()
    {
        // Set here and cleared in FinishTutorial, so the flag is true only while this state is
        // active.
        GameManager.Instance.LifeRestoredWithTutorialPotion = true;

        //Load enemy settings
        this._owner.EnemyControllerWrapper.CanExitIdleToAttack = false;

        //Load the player parameters.
        this._owner.PlayerControllerWrapper.CanHandleBlock = false;
        this._owner.PlayerControllerWrapper.CanHandleDodge = false;
        this._owner.PlayerControllerWrapper.CanHandlePerfectBreak = false;
        this._owner.PlayerControllerWrapper.CanHandleGesture = false;
        this._owner.PlayerControllerWrapper.CanHandleSpecialAttack = false;
        this._owner.PlayerControllerWrapper.CanQueueAttack = false;
        this._owner.PlayerControllerWrapper.CanHandlePotion = false;
        // The same setters are called again with true in ProcessWaitTapAfterTutorialEnd. Perfect
        // break is restored only in FinishTutorial.
        this._owner.PlayerControllerWrapper.SetBlockButtonState(true, false);
        this._owner.PlayerControllerWrapper.SetDodgeButtonState(CombatEnums.DodgeDirection.Left, true, false);
        this._owner.PlayerControllerWrapper.SetDodgeButtonState(CombatEnums.DodgeDirection.Right, true, false);
        this._owner.PlayerControllerWrapper.SetSpecialAttackButtonState(true, false);
        this._owner.PlayerControllerWrapper.SetPotionMenuButtonState(false, false);

        //Load GUI settings.
        this._owner.GuiControllerWrapper.IsTutorialOngoing = true;
        // Switched to true when ProcessVerifyPlayerLife runs on the first Update.
        this._owner.GuiControllerWrapper.IsPotionTutorial = false;
        this._owner.PlayerControllerWrapper.PotionSystemWrapper.TutorialOn = true;
        this._owner.PlayerControllerWrapper.Statistics.CombatTutorialStepsStarted();
        this._owner.InputControllerWrapper.CanPause = false;

        //Delegates actions to the fights.
        this._owner.EnemyControllerWrapper.EventStartAttackPreparation += this.EnemyStartAttackPreparation;
        // Each subscription here has a matching removal in FinishTutorial. A handler left
        // subscribed would keep reacting after the state exits.
        this._owner.EnemyControllerWrapper.EventStartAttackExecution += this.EnemyStartAttackExecution;
        this._owner.EnemyControllerWrapper.EventStartAttackStanceOut += this.EnemyStartAttackStanceOut;
        this._owner.PlayerControllerWrapper.EventReduceHitPoints += this.PlayerReceiveDamage;
		this._owner.PlayerControllerWrapper.PotionSystemWrapper.EventPotionPressed += this.PlayerPotion;
		this._owner.InputControllerWrapper.EventHandlePotionMenu += this.GuiPotionMenuAction;
		this._tapToContinueTimer = this._combatIntroductionTapIgnoreTime;
		
		// Restores the hit budget so that PlayerReceiveDamage scripts the damage again on every
		// entry.
		this._enemyRemainingHits = this._enemyNumberOfHits;
		
        // The first Update picks this up and decides whether the enemy attack step is needed.
        this._verifyPlayerLife = true;
    }
	
    /// <summary>
    /// This function close the tutorial and remove pendencies.
    /// </summary>
    public void FinishTutorial()
    {
        GameManager.Instance.LifeRestoredWithTutorialPotion = false;


        // Clearing these step flags stops Update and the event handlers from advancing the
        // sequence after exit.
        this._verifyPlayerLife = false;
        this._waitEnemyApplyDamage = false;
		this._waitEnemyFirstAttackStanceOut = false;
		this._waitPlayerOpenPotionMenu = false;
        this._waitPlayerUseHealthPotion = false;
        this._waitPotionMenuHide = false;
		this._waitPotionFx = false;
        this._waitTapAfterTutorialEnd = false;

        //Remove delegates actions from the fights.
        this._owner.EnemyControllerWrapper.EventStartAttackPreparation -= this.EnemyStartAttackPreparation;
        this._owner.EnemyControllerWrapper.EventStartAttackExecution -= this.EnemyStartAttackExecution;
        this._owner.EnemyControllerWrapper.EventStartAttackStanceOut -= this.EnemyStartAttackStanceOut;
        this._owner.PlayerControllerWrapper.EventReduceHitPoints -= this.PlayerReceiveDamage;
		this._owner.PlayerControllerWrapper.PotionSystemWrapper.EventPotionPressed -= this.PlayerPotion;
		this._owner.InputControllerWrapper.EventHandlePotionMenu -= this.GuiPotionMenuAction;
		
        // The final tap may already have destroyed the prompt, so it is only destroyed here if it
        // is still referenced.
        if (this._currentTutorialScreen != null)
        {
            UnityEngine.GameObject.Destroy(this._currentTutorialScreen);
            this._currentTutorialScreen = null;
        }

        this._owner.PlayerControllerWrapper.CanHandlePerfectBreak = true;
        // The completion report is sent on every exit, whether or not the final tap was reached.
        FlurryManager.Instance.Caller.TutorialBattleCompleted(
            2, 
            4);
    }

    /// <summary>
    /// Verifies the player life to decide how the tutorial starts.
    /// </summary>
    public void ProcessVerifyPlayerLife()
    {
        float currentHp = _owner.PlayerControllerWrapper.PlayerConfig.Stats.CurrentHp;
        float hp = _owner.PlayerControllerWrapper.PlayerConfig.Stats.TotalHp;
        
		this._owner.GuiControllerWrapper.IsPotionTutorial = true;
        // If the player is already below the target (for example 25 of 100 HP against 30), the
        // enemy attack is skipped and the potion step starts at once. Otherwise the enemy is
        // allowed one attack.
        if (currentHp < (hp * this._playerHpPercentage))
        {
            this.ProcessWaitEnemyIdleAfterApplyDamage();
        }
        else
        {
            //Enemy settings to first attack
            this._owner.EnemyControllerWrapper.CanExitIdleToAttack = true;
            this._waitEnemyFirstAttackPreparation = true;
        }
        // Cleared so that this check runs only once per entry.
        this._verifyPlayerLife = false;
    }
    /// <summary>
    /// Processes the enemy attack preparation.
    /// </summary>
    public void ProcessWaitEnemyAttackPreparation()
    {
        // Runs on attack preparation; the next event the tutorial expects is the attack execution.
        this._owner.CombatController.SetCinematicsGui(true, false, false);
        this._waitEnemyFirstAttackPreparation = false;
        this._waitEnemyApplyDamage = true;
    }

    /// <summary>
    /// This function will be called when the enemy executes the attack.
    /// </summary>
    public void ProcessWaitEnemyApplyDamage()
    {
        // Stops the enemy from starting another attack, so only this one scripted hit reaches the
        // player.
        this._owner.EnemyControllerWrapper.CanExitIdleToAttack = false;
        this._waitEnemyApplyDamage = false;
        this._waitEnemyFirstAttackStanceOut = true;
    }

    /// <summary>
    /// This function will be called when the enemy leaves the attack stance, activates the input of potions.
    /// </summary>
    public void ProcessWaitEnemyIdleAfterApplyDamage()
    {
        // Reached either after the scripted hit or directly from ProcessVerifyPlayerLife when HP
        // is already low.
        this._owner.CombatController.SetCinematicsGui(false, false, true);
        this._waitEnemyFirstAttackStanceOut = false;

        this._owner.InputControllerWrapper.CanPause = false;

        this._owner.PlayerControllerWrapper.CanHandlePotion = true;
		this._owner.PlayerControllerWrapper.SetPotionMenuButtonState(true, true);
		// Health is the one potion given true as the second argument here. The two buff potions
		// get false.
		this._owner.PlayerControllerWrapper.SetPotionButtonState(true, true, ItemPotion.PotionType.Health);
		this._owner.PlayerControllerWrapper.SetPotionButtonState(true, false, ItemPotion.PotionType.AttackPowerBuff);
		this._owner.PlayerControllerWrapper.SetPotionButtonState(true, false, ItemPotion.PotionType.StaminaBuff);
		// Only the health potion is marked unlocked for the tutorial at this step. All three are
		// unlocked at the final tap.
		this._owner.PlayerControllerWrapper.PotionSystemWrapper.SetPotionUnlockedInTutorial(ItemPotion.PotionType.Health, true);
		this._owner.PlayerControllerWrapper.PotionSystemWrapper.SetPotionUnlockedInTutorial(ItemPotion.PotionType.AttackPowerBuff, false);
		this._owner.PlayerControllerWrapper.PotionSystemWrapper.SetPotionUnlockedInTutorial(ItemPotion.PotionType.StaminaBuff, false);

		// Refreshes the GUI counters for all three potion types after their button states change.
		PotionWrapper potion = this._owner.PlayerControllerWrapper.PotionSystemWrapper.GetPotionWrapper(ItemPotion.PotionType.Health);
        this._owner.GuiControllerWrapper.UpdatePotionAmount(potion);
		
		potion = this._owner.PlayerControllerWrapper.PotionSystemWrapper.GetPotionWrapper(ItemPotion.PotionType.AttackPowerBuff);
        this._owner.GuiControllerWrapper.UpdatePotionAmount(potion);
		
		potion = this._owner.PlayerControllerWrapper.PotionSystemWrapper.GetPotionWrapper(ItemPotion.PotionType.StaminaBuff);
        this._owner.GuiControllerWrapper.UpdatePotionAmount(potion);
		
		UnityEngine.Object.Destroy(this._currentTutorialScreen);
		this._currentTutorialScreen = null;
		// In Combat[3].TutorialUI, index 0 is shown while waiting for the menu to open, index 1
		// while waiting for the potion, and index 2 at the end.
		this._currentTutorialScreen = UnityEngine.GameObject.Instantiate(_owner.TutorialData.Combat[ 3 ].TutorialUI[0]);
		
        this._owner.InputControllerWrapper.EnableBlocker(false);
        this._waitPlayerOpenPotionMenu = true;
    }
	
    /// <summary>
    /// This function will be called when the player opens the potion menu.
    /// </summary>
    public void ProcessWaitPlayerOptionMenu()
    {
		// The previous prompt is replaced rather than stacked, so only one prompt is held at a
		// time.
		UnityEngine.Object.Destroy(this._currentTutorialScreen);
		this._currentTutorialScreen = null;
		this._currentTutorialScreen = UnityEngine.GameObject.Instantiate(_owner.TutorialData.Combat[ 3 ].TutorialUI[1]);
		
        // The wait for a health potion starts now. Lowering the menu instead leads to
        // ProcessMenuHideBeforePlayerUsePotion.
        this._waitPlayerOpenPotionMenu = false;
        this._waitPlayerUseHealthPotion = true;
    }
	
    /// <summary>
    /// This function activates a call to the potion menu to use health potion.
    /// </summary>
    public void ProcessMenuHideBeforePlayerUsePotion()
    {
		// The open-menu prompt is not shown again at once. _waitPlayerUseHealthPotion stays set
		// until the delay ends, so a potion pressed in that window still counts.
		UnityEngine.Object.Destroy(this._currentTutorialScreen);
		this._currentTutorialScreen = null;
		
        this._returnOpenMenuStepTimmer = this._returnOpenMenuStepTime;
        this._returnOpenMenuStep = true;
    }
	
    /// <summary>
    /// This function processes the step to make the player feel the potion interactions.
    /// </summary>
    private void ProcessReturnOpenMenuStep()
    {
        // Counts scaled time, so at timeScale 0 the delay never ends. At timeScale 1 and 60 fps,
        // the 0.2 s delay takes about 12 frames.
        if (this._returnOpenMenuStepTimmer <= 0.0f)
        {
		// No Destroy is needed first, because the previous prompt was destroyed when the menu was
		// lowered.
		this._currentTutorialScreen = UnityEngine.GameObject.Instantiate(_owner.TutorialData.Combat[ 3 ].TutorialUI[0]);
		
            this._returnOpenMenuStep = false;
			this._waitPlayerUseHealthPotion = false;
			// Returns to waiting for the menu to open, where the full-health check in Update
			// applies again.
			this._waitPlayerOpenPotionMenu = true;
        }
        else
        {
            this._returnOpenMenuStepTimmer -= Time.deltaTime;
        }
    }

    /// <summary>
    /// This function will be called when the player uses the health potion.
    /// </summary>
    public void ProcessWaitPlayerUseHealthPotion()
    {
		// The health potion gets false as the second argument once it has been used, like the buff
		// potions.
		this._owner.PlayerControllerWrapper.SetPotionButtonState(true, false, ItemPotion.PotionType.Health);
		
		UnityEngine.Object.Destroy(this._currentTutorialScreen);
		this._currentTutorialScreen = null;
		
        // Cancels any pending return delay, so it cannot later show the open-menu prompt and
        // revert the flags after the potion was used.
        this._returnOpenMenuStep = false;
		this._waitPlayerUseHealthPotion = false;
        this._waitPotionFx = true;
    }

    /// <summary>
    /// This function will be called when the potion menu is hiding.
    /// </summary>
    public void ProcessWaitPotionMenuHide()
    {
        // Reached when the menu is lowered while _waitPotionMenuHide is set. It stops potion input
        // and starts the 2.5 s effect wait.
        this._owner.PlayerControllerWrapper.CanHandlePotion = false;

        this._owner.PlayerControllerWrapper.SetPotionMenuButtonState(true, false);
        this._potionFxTimer = this._potionFxTime;
        this._waitPotionMenuHide = false;
        this._waitPotionFx = true;
    }

    /// <summary>
    /// This function will be called when the player life is recovered without the potion.
    /// </summary>
    public void ProcessAlternativeHealthRecoveryPath()
    {
        // Unity's implicit bool check treats a destroyed object as false, so only a live prompt is
        // destroyed.
        if (this._currentTutorialScreen)
        {
            UnityEngine.Object.Destroy(this._currentTutorialScreen);
            this._currentTutorialScreen = null;
        }

        this._owner.PlayerControllerWrapper.CanHandlePotion = false;

        this._owner.PlayerControllerWrapper.SetPotionMenuButtonState(true, false);
        this._potionFxTimer = this._potionFxTime;
        // Cleared so that the high-HP check in Update is not reached again after the effect wait
        // ends.
        this._waitPlayerOpenPotionMenu = false;
        this._waitPotionMenuHide = false;
        this._waitPotionFx = true;
    }
	
    /// <summary>
    /// This function waits for the potion effect to end.
    /// </summary>
    public void ProcessWaitPotionFx()
    {
        // Dividing by timeScale turns scaled deltaTime back into real seconds, so slow motion does
        // not stretch the wait: at timeScale 0.5, a 0.01 s delta counts as 0.02 s. At timeScale 0
        // the timer pauses, which also avoids dividing by zero.
        if (Time.timeScale > 0.0f)
        {
            this._potionFxTimer -= Time.deltaTime / Time.timeScale;
        }

        if (this._potionFxTimer <= 0.0f)
        {
		this._currentTutorialScreen = UnityEngine.GameObject.Instantiate(_owner.TutorialData.Combat[ 3 ].TutorialUI[2]);
		
            // Taps are ignored for _combatEndTapIgnoreTime (1 s), so input already held when the
            // end screen appears does not dismiss it at once.
            this._tapToContinueTimer = this._combatEndTapIgnoreTime;
            this._waitPotionFx = false;
            this._waitTapAfterTutorialEnd = true;
        }
    }
    /// <summary>
    /// This function will be called when the tutorial is completed.
    /// </summary>
    public void ProcessWaitTapAfterTutorialEnd()
    {
        // Uses the same real-time countdown as ProcessWaitPotionFx.
        if (Time.timeScale > 0.0f)
        {
            this._tapToContinueTimer -= Time.deltaTime / Time.timeScale;
        }
		
        if (this._tapToContinueTimer <= 0.0f)
        {
            // Input.anyKey is true while any key or mouse button is held, including on the first
            // frame after the ignore time.
            if (UnityEngine.Input.anyKey)
            {
                this._owner.EnemyControllerWrapper.CanExitIdleToAttack = true;
                this._owner.PlayerControllerWrapper.CanHandleBlock = true;
                this._owner.PlayerControllerWrapper.CanHandleDodge = true;
                this._owner.PlayerControllerWrapper.CanHandleSpecialAttack = true;
                this._owner.PlayerControllerWrapper.CanHandleGesture = true;
                this._owner.PlayerControllerWrapper.CanQueueAttack = true;
                this._owner.PlayerControllerWrapper.CanHandlePotion = true;

                this._owner.GuiControllerWrapper.IsTutorialOngoing = false;
                this._owner.CombatController.EnableActivePerks();
                this._owner.PlayerControllerWrapper.SetBlockButtonState(true, true);
                this._owner.PlayerControllerWrapper.SetDodgeButtonState(CombatEnums.DodgeDirection.Left, true, true);
                this._owner.PlayerControllerWrapper.SetDodgeButtonState(CombatEnums.DodgeDirection.Right, true, true);
                this._owner.PlayerControllerWrapper.SetSpecialAttackButtonState(true, true);

                this._owner.PlayerControllerWrapper.SetPotionMenuButtonState(true, true);
                // Potion buttons are re-enabled only for types whose GetPotionIsReseted check
                // passes. All three types are unlocked below regardless.
                if (this._owner.PlayerControllerWrapper.PotionSystemWrapper.GetPotionIsReseted(ItemPotion.PotionType.Health))
                {
                    this._owner.PlayerControllerWrapper.SetPotionButtonState(true, true, ItemPotion.PotionType.Health);
                }

                if (this._owner.PlayerControllerWrapper.PotionSystemWrapper.GetPotionIsReseted(ItemPotion.PotionType.AttackPowerBuff))
                {
                    this._owner.PlayerControllerWrapper.SetPotionButtonState(true, true, ItemPotion.PotionType.AttackPowerBuff);
                }

                if (this._owner.PlayerControllerWrapper.PotionSystemWrapper.GetPotionIsReseted(ItemPotion.PotionType.StaminaBuff))
                {
                    this._owner.PlayerControllerWrapper.SetPotionButtonState(true, true, ItemPotion.PotionType.StaminaBuff);
                }

                this._owner.PlayerControllerWrapper.PotionSystemWrapper.SetPotionUnlockedInTutorial(ItemPotion.PotionType.Health, true);
                this._owner.PlayerControllerWrapper.PotionSystemWrapper.SetPotionUnlockedInTutorial(ItemPotion.PotionType.AttackPowerBuff, true);
                this._owner.PlayerControllerWrapper.PotionSystemWrapper.SetPotionUnlockedInTutorial(ItemPotion.PotionType.StaminaBuff, true);

                // Pause was blocked for the whole tutorial and is allowed again from this point.
                this._owner.InputControllerWrapper.CanPause = true;
                this._owner.PlayerControllerWrapper.Statistics.CombatTutorialStepsCompleted();

                UnityEngine.Object.Destroy(this._currentTutorialScreen);
                this._currentTutorialScreen = null;
				
				this._owner.GuiControllerWrapper.EnableButtons(true);
				
                // Clearing the last flag in the chain leaves Update with nothing to do until the
                // state exits.
                this._waitTapAfterTutorialEnd = false;
            }
        }
    }
	#endregion 
}
