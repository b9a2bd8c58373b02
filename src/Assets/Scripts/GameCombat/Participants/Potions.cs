/*
 * Runs the player's potions in combat: setup, use, cooldowns and the UI events around them.
 * SetUpPotionSystem must be called first, because it creates the wrapper list every other member
 * reads; it makes one wrapper per saved PotionState and takes stock from the inventory. UsePotion
 * applies a potion's effect to the player's stats once its cooldown is full, consumes the potion
 * and restarts the timer. UpdatePotions, called each frame, advances the timers, auto-applies
 * non-health potions used outside combat and raises EventFinalizePotionBuff when a timer fills.
 * The GUI, 3D effects and buff endings are driven through the public delegate fields.
 */
using UnityEngine;
using System.Collections;
using System;

public class PlayerPotionSystem
{
	private bool _tutorialOn;
	private bool _combatStarted;
	private float _potionBlinkTime;
	/// <summary>
	/// Starts true, so cooldown timers stay frozen until SetPausePotions(false) is called.
	/// </summary>
	private bool _pausePotions = true;
	private System.Collections.ArrayList _potionWrappers;
	
	private PlayerInventory _playerInventory;
	private PlayerConfig _playerConfig;
	
	public System.Action<PotionWrapper, GuiController.GUIUpdateType> EventUIPotionUpdate;
	public System.Action<PotionWrapper> EventSpawn3DPotionEffect;
	public System.Action<ItemPotion> EventFinalizePotionBuff;
	public System.Action<ItemPotion.PotionType> EventPotionPressed;
	
	#region properties
	/// <summary>
	/// Setting this also sends the amount UI again for every wrapper, so SetUpPotionSystem must
	/// have run first.
	/// </summary>
	public bool TutorialOn{
		set { 
			_tutorialOn = value; 
			
			for(int i = 0; i < _potionWrappers.Count;i++)
			{
				PotionWrapper singlePotion = _potionWrappers[i] as PotionWrapper;
				
				//setup amount of potions:
				if(EventUIPotionUpdate != null)
				{
					EventUIPotionUpdate(singlePotion, GuiController.GUIUpdateType.PotionAmount);
				}
				
			}
		}
			get { return _tutorialOn; }
		}
	
	public bool CombatStarted{
		set { _combatStarted = value; }
	}
	
	public float PotionBlinkTime{ get{ return _potionBlinkTime;}
			set { _potionBlinkTime = value; }
		}
	
	//used in tutorial only
	public bool GetIsPotionEnabledInTutorial(ItemPotion.PotionType type)
	{
		return GetPotionWrapper(type).IsUnlockedInTutorial;
	}
	
	public void SetPotionUnlockedInTutorial(ItemPotion.PotionType type, bool valueToSet)
	{
		GetPotionWrapper(type).IsUnlockedInTutorial = valueToSet;
	}
	
	public bool GetPotionIsReseted(ItemPotion.PotionType type)
	{
		return GetPotionWrapper(type).PotionReachedFullCoolDown;
	}
	
	public float GetPotionCurrentTimmer(ItemPotion.PotionType type)
	{
		return GetPotionWrapper(type).PotionCurrentCoolDownTimmer;
	}
	
	public float GetPotionBenefit(ItemPotion.PotionType type)
	{
		return GetPotionWrapper(type).Benefit;
	}
	
	/// <summary>
	/// Reads the live inventory count, not the wrapper's cached PotionAmount.
	/// </summary>
	public int GetPotionAmount(ItemPotion.PotionType type)
	{
		return _playerInventory.GetPotionAmount(GetPotionWrapper(type).Potion);
	}
	
	public bool GetPotionUsedFromEnemySelection(ItemPotion.PotionType type)
	{
		return GetPotionWrapper(type).UsedOutsideCombat;
	}

	#endregion
	
	#region Public Functions
	
	public ArrayList GetPotionWrappers()
	{
		return _potionWrappers;
	}
	
	public void SetPausePotions(bool pause)
	{
		_pausePotions = pause;
	}
	
	public void SetUpPotionSystem(PlayerProfile playerProfile)
	{
		_potionWrappers = new System.Collections.ArrayList();
		
		_playerInventory = playerProfile.PlayerInventory;
		_playerConfig = playerProfile.PlayerConfig;
		
		//CoupleOfPotions saved in new PotionSystem hold as type and boolean to check if the potion was used outside combat
		for(int i = 0; i < playerProfile.PotionsState.GetPotionsStateArray.Count;i++)
		{
			PotionState singlePotionSaved = playerProfile.PotionsState.GetPotionsStateArray[i] as PotionState;
			
			
			//this wraps is an internal mechanism of the potion wrapper. Do not copy any of this numbers back to the ScriptableConfig. (Knew mistake, but it was just quick...)
			//Exception being the available potions 
			PotionWrapper newPotionToSpawn = new PotionWrapper();
			
			newPotionToSpawn.Potion = playerProfile.PotionsTable.GetPotionOfType(singlePotionSaved.PotionType);
			// SetUpPotionWrapper starts the current timer at the maximum, so every potion is ready
			// when combat begins. The saved flag then overrides the value copied from the item.
			newPotionToSpawn.SetUpPotionWrapper();
			newPotionToSpawn.UsedOutsideCombat = singlePotionSaved.UsedOutsideCombat;
			newPotionToSpawn.PotionAmount = _playerInventory.GetPotionAmount(newPotionToSpawn.Potion);
			
			//Add potion
			_potionWrappers.Add(newPotionToSpawn);
			
			//Set the UI appearance
			if(newPotionToSpawn.PotionAmount <= 0 && EventUIPotionUpdate != null)
			{
				EventUIPotionUpdate(newPotionToSpawn, GuiController.GUIUpdateType.PotionAmount);
				EventUIPotionUpdate(newPotionToSpawn, GuiController.GUIUpdateType.PotionInactive);
			}
		}

		//Setup GUI for potions to show the amount of potions at the beginning of scene
		for(int i = 0; i < _potionWrappers.Count;i++)
		{
			PotionWrapper singlePotion = _potionWrappers[i] as PotionWrapper;
			
			//setup amount of potions:
			if(EventUIPotionUpdate != null)
			{
				EventUIPotionUpdate(singlePotion, GuiController.GUIUpdateType.PotionAmount);
				
				// Whether the potion shows as active or inactive follows the inventory count at
				// setup time.
				if(_playerInventory.GetPotionAmount(singlePotion.Potion) > 0)
				{
					EventUIPotionUpdate(singlePotion, GuiController.GUIUpdateType.PotionActive);
				}
				else
				{
					EventUIPotionUpdate(singlePotion, GuiController.GUIUpdateType.PotionInactive);
				}
			}
			
		}
	}
	
	public void RegisterPotionPressedEvent(System.Action<ItemPotion.PotionType> e)
	{
		// Assignment replaces any handler set earlier, including one set directly on the field.
		EventPotionPressed = e;
	}
	
	public void UpgradeAttackPotionCooldown(float additionalTime)
	{
		UpgradePotionCooldown(ItemPotion.PotionType.AttackPowerBuff, additionalTime);
	}
	
	public void UpgradeStaminaPotionCooldown(float additionalTime)
	{
		UpgradePotionCooldown(ItemPotion.PotionType.StaminaBuff, additionalTime);
	}
	
	public void UpgradePotionCooldown(ItemPotion.PotionType type, float additionalTime)
	{
		//Initialize potions -> the statik numbers from the playerprofile
		PotionWrapper potionStatic = GetPotionWrapper(type);
		
		// Both timers grow by the same amount, so a ready potion stays ready: current 10 and max
		// 10, plus 5, give 15 and 15.
		potionStatic.PotionMaxCoolDownTimmer += additionalTime;
		potionStatic.PotionCurrentCoolDownTimmer += additionalTime;
	}
	
	public void Reset()
	{
		for(int i = 0; i < _potionWrappers.Count; i++)
		{
			PotionWrapper singlePotion = _potionWrappers[i] as PotionWrapper;
			// Clears Used on each wrapper's ItemPotion, the value SetUpPotionWrapper copies into
			// UsedOutsideCombat.
			singlePotion.Potion.Used = false;
			
		}
	}
	#endregion
	
	#region Private
	
	/// <summary>
	/// Linear search by type that returns null when no wrapper matches. The getters above use the
	/// result directly, so the type must be present.
	/// </summary>
	public PotionWrapper GetPotionWrapper(ItemPotion.PotionType type)
	{
		for(int i = 0; i < _potionWrappers.Count;i++)
		{
			PotionWrapper singlePotion = _potionWrappers[i] as PotionWrapper;
			
			if(singlePotion.Potion.Type == type)
			{
				return singlePotion;
			}
		}
		return null;
	}
	
	//Using Potions
	//tutorial
	public bool UsePotion(ItemPotion.PotionType type)
	{
		bool failedToPressed = true;
		
		bool used = false;
		
		PotionWrapper selectedPotion = GetPotionWrapper(type);
		
		bool reachedFullCooldown = false;
		
		// A potion can be used only when its cooldown is full and it either has stock left, the
		// tutorial is running, or its outside-combat flag is set.
		if(selectedPotion.PotionCurrentCoolDownTimmer >= selectedPotion.PotionMaxCoolDownTimmer)
		{
			if(_playerInventory.GetItemAmount(selectedPotion.Potion.Id) > 0 || _tutorialOn || selectedPotion.UsedOutsideCombat)
			{
				reachedFullCooldown = true;
			}
		}
		
		if(reachedFullCooldown)
		{
			switch(type)
			{
			case ItemPotion.PotionType.Health:
				{
					if(selectedPotion.IsUnlockedInTutorial)
					{
						if(_playerConfig.Stats.CurrentHp < _playerConfig.Stats.TotalHp)
						{
							used = true;
							// The value is set, not added: TotalHp 200 with Benefit 0.75 gives
							// CurrentHp 150 whatever it was before. At full health nothing is used
							// and FullHealth is reported instead.
							_playerConfig.Stats.CurrentHp = _playerConfig.Stats.TotalHp * selectedPotion.Benefit;
							
							//if the combat has not started yet, the healed hp becomes the starting hp
							if(_tutorialOn == false && _combatStarted == false)
							{
								_playerConfig.Stats.StartingHp = _playerConfig.Stats.CurrentHp;
							}
							
							if(EventUIPotionUpdate != null)
							{
								EventUIPotionUpdate(selectedPotion, GuiController.GUIUpdateType.HealthPotionBarChange);
							}
						}
						else
						{
							if(EventUIPotionUpdate != null)
							{
								EventUIPotionUpdate(selectedPotion, GuiController.GUIUpdateType.FullHealth);
							}	
						}
					}
				}
				break;
			case ItemPotion.PotionType.StaminaBuff:
				{
					if(selectedPotion.IsUnlockedInTutorial)
					{
						used = true;
						_playerConfig.Stats.StaminaDrainBuff = selectedPotion.Benefit;
						_playerConfig.Stats.StaminaRegenerationBuff = selectedPotion.Benefit;
						
						if(EventUIPotionUpdate != null)
						{
							EventUIPotionUpdate(selectedPotion, GuiController.GUIUpdateType.StaminaBuff);
						}
					}
				}
				break;
			case ItemPotion.PotionType.AttackPowerBuff:
				{
					if(selectedPotion.IsUnlockedInTutorial)
					{
						used = true;
						// TotalAttackPower 40 with Benefit 1.5 gives 60.
						_playerConfig.Stats.CurrentAttackPower = _playerConfig.Stats.TotalAttackPower * selectedPotion.Benefit;
						
						if(EventUIPotionUpdate != null)
						{
							EventUIPotionUpdate(selectedPotion, GuiController.GUIUpdateType.AttackPowerBuff);
						}
					}
				}
				break;
			}
		}
		
		if(used)
		{
			// A potion already applied outside combat is neither consumed again nor reported as
			// pressed. In the tutorial the potion is reported but not consumed.
			if(selectedPotion.UsedOutsideCombat == false )
			{
				if(_tutorialOn == false)
				{
					_playerInventory.ConsumeItemPotion(selectedPotion.Potion);
				}
				
				if(EventPotionPressed != null)
				{
					EventPotionPressed(selectedPotion.Potion.Type);
				}
			}
			//else, only potion applied thus out of combat is not used now
			
			//hack to not let the potions go to waste
			if(_tutorialOn == false)
			{
				selectedPotion.PotionAmount = _playerInventory.GetPotionAmount(selectedPotion.Potion);
			}
			else
			{
				selectedPotion.PotionAmount = 99;
			}
			
			// Raised without a null check, so a handler must be assigned before any potion is
			// used.
			EventSpawn3DPotionEffect(selectedPotion);
			
			// Restarting the timer and clearing the flag let UpdatePotions fire
			// EventFinalizePotionBuff again once the cooldown fills.
			selectedPotion.PotionCurrentCoolDownTimmer = 0;
			
			selectedPotion.PotionReachedFullCoolDown = false;
			
			if(EventUIPotionUpdate != null)
			{
				EventUIPotionUpdate(selectedPotion, GuiController.GUIUpdateType.PotionAmount);
				EventUIPotionUpdate(selectedPotion, GuiController.GUIUpdateType.PotionPressedButton);
			}
		}
		
		return failedToPressed;
	}
	
	//Save
	 public void ResetUsedOutsideCombat(PlayerProfile playerProfile)
	{
		//Reset the "UsedOutside combat" variable in the PotionState of the saveObject of the PlayerProfile
		for(int i = 0; i < playerProfile.PotionsState.GetPotionsStateArray.Count;i++)
		{
			PotionState singlePotionSaved = playerProfile.PotionsState.GetPotionsStateArray[i] as PotionState;
			singlePotionSaved.UsedOutsideCombat = false;
		}
		
		// Clears the flags only in the profile's saved state, not in the live wrappers, then
		// writes the save at once.
		GameManager.Instance.SaveImmediately();
	}


	//UPDATE
	public void UpdatePotions()
	{
		//Potion one gets checked here how much time passed since last used or if potion ready to use
		for(int i = 0; i < _potionWrappers.Count;i++)
		{
			PotionWrapper singlePotion = _potionWrappers[i] as PotionWrapper;
			
			// Health potions are excluded. Any other potion flagged as used outside combat is
			// applied on the first update: its timer is forced to full so UsePotion passes the
			// cooldown check, its button is hidden, and the flag is cleared so this happens once.
			if(singlePotion.UsedOutsideCombat == true && singlePotion.Potion.Type != ItemPotion.PotionType.Health)
			{	
				singlePotion.PotionCurrentCoolDownTimmer = singlePotion.PotionMaxCoolDownTimmer;
				
				UsePotion(singlePotion.Potion.Type);

				if(EventUIPotionUpdate != null)
				{
					EventUIPotionUpdate(singlePotion, GuiController.GUIUpdateType.PotionInvisible);
				}
				
				singlePotion.UsedOutsideCombat = false;
			}
			
			//Potions UI update
			if(EventUIPotionUpdate != null)
			{
				EventUIPotionUpdate(singlePotion, GuiController.GUIUpdateType.PotionTimmer);
			}
			

			
			// On the first update every wrapper already has a full timer and a false flag, so
			// EventFinalizePotionBuff fires once for each potion straight away.
			if(singlePotion.PotionCurrentCoolDownTimmer >= singlePotion.PotionMaxCoolDownTimmer && singlePotion.PotionReachedFullCoolDown == false)
			{
				singlePotion.PotionReachedFullCoolDown = true;
				
				if(EventFinalizePotionBuff != null)
				{
					EventFinalizePotionBuff(singlePotion.Potion);
				}
			}
			
			
			if(_pausePotions == false)
			{
				// Timers keep counting past the maximum; only the >= test against it matters.
				singlePotion.PotionCurrentCoolDownTimmer += Time.deltaTime;
			}
		}
	}
	#endregion
}
