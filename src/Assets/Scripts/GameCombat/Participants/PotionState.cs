/*
 * Records, for each potion type, whether the player used it outside combat, and saves and loads
 * that list. PlayerPotionsState holds the list as PotionState entries. Save writes each entry as a
 * two-item array of type number and flag under one key, and Load reads the items back in that
 * order. With no save object, Load instead builds one entry per available potion with the flag
 * cleared, so SetAvaiblePotions must be called first in that case.
 */
using UnityEngine;
using System.Collections;
using System;

public class PotionState
{	
	public ItemPotion.PotionType _potionType;
	
	public bool _usedOutsideCombat;
	
	public PotionState()
	{
		
	}
	
	public ItemPotion.PotionType PotionType
	{
		get{ return _potionType; }
		set{ _potionType = value; }
	}
	
	public bool UsedOutsideCombat
	{
		get{ return _usedOutsideCombat; }
		set{ _usedOutsideCombat = value; }
	}
	
}

public class PlayerPotionsState
{
	private const string SAVE_POTIONS_STATE = "PotionsState";
	
	public ArrayList _potionsStateArray;
	private PotionsTable _avaiblePotions; //current potions available
	
	public PlayerPotionsState()
	{
		
	}
	
	public void SetAvaiblePotions(PotionsTable potions)
	{
		_avaiblePotions = potions;
	}
	
	public ArrayList GetPotionsStateArray{
		get{ return _potionsStateArray; }
	}
	
	public void Save(SaveObject saveObject, SaveDocument document)
	{
		SaveArray saveSingleInfo = new SaveArray();
		//Conversion
		foreach (PotionState current in _potionsStateArray)
		{
			SaveArray single = new SaveArray();
			single.Add((int)current.PotionType);
			single.Add(current.UsedOutsideCombat);
			
			saveSingleInfo.Add(single);
		}

		saveObject[SAVE_POTIONS_STATE] = saveSingleInfo;
	}
	
	public void Load(SaveObject saveObject, SaveDocument document)
	{
		// The list is replaced on every load, so earlier entries are dropped.
		_potionsStateArray = new System.Collections.ArrayList();
		
		if(saveObject != null)
		{
			SaveArray saveArrayOnDevice = (SaveArray)saveObject[SAVE_POTIONS_STATE];
			
			foreach(SaveArray arrayFromSaveSingle in saveArrayOnDevice)
			{
				PotionState newSavePotionState = new PotionState();
				
				// Index 0 and index 1 must match the order Save adds them in: type first, then
				// flag.
				int readPotionType = (int)arrayFromSaveSingle[0];
				newSavePotionState.PotionType = (ItemPotion.PotionType)readPotionType;
				
				newSavePotionState.UsedOutsideCombat = (bool)arrayFromSaveSingle[1];
				
				_potionsStateArray.Add(newSavePotionState);
			}
			
		}
		else
		{
			//If it is not saved yet, set up
			foreach(ItemPotion current in _avaiblePotions.AvaiblePotions)
			{
				PotionState newSavePotionState = new PotionState();
				
				newSavePotionState.PotionType = current.Type;
				newSavePotionState.UsedOutsideCombat = false;
				
				_potionsStateArray.Add(newSavePotionState);
			}
		}
	}
	
	/// <summary>
	/// Returns the first entry of that type, or null when none exists.
	/// </summary>
	public PotionState GetPotionStateOfType(ItemPotion.PotionType type)
	{
		foreach(PotionState current in _potionsStateArray)
		{
			if(current.PotionType == type)
			{
				return current;
			}
		}
		
		return null;
	}
}
