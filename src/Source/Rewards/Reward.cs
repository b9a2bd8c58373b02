/*
 * Holds two reward containers. Reward is a serializable set of XP, hard currency, soft currency
 * and an optional item, all readable and writable. RewardInfo splits XP and soft currency into
 * mastery, base and bonus parts and adds them up on demand.
 */
using UnityEngine;

[System.Serializable]
/// <summary>
/// Class to store rewards.
/// </summary>
public class Reward
{
	public int _xp;
	public int _hardCurrency;
	public int _softCurrency;
	public ItemData _item;
	
	#region Properties
	public int XP 
	{ 
		get { return _xp; }
		set { _xp = value; }
	}
	
	public int HardCurrency 
	{ 
		get { return _hardCurrency; } 
		set { _hardCurrency = value; }
	}

	public int SoftCurrency 
	{ 
		get { return _softCurrency; }
		set { _softCurrency = value; }
	}

	public ItemData Item 
	{ 
		get { return _item; }
		set { _item = value; }
	}
	#endregion

}

public class RewardInfo
{
	public WorldMapActData.CombatData.EventMasteryLevel MasteryLevel
	{ get; set; }
	
	public float MasteryPerformanceFactor
	{ get; set; }
	
	public int MasteryXp
	{ get; set; }
	
	public int MasterySc
	{ get; set; }
	
	public int BaseXp
	{ get; set; }
	
	public int BaseSc
	{ get; set; }
	
	public int BonusXp
	{ get; set; }
	
	public int BonusSc
	{ get; set; }
	
	/// <summary>
	/// Recomputed on every read, so 50 mastery, 100 base and 20 bonus XP give 170.
	/// </summary>
	public int TotalXp
	{ get { return MasteryXp + BaseXp + BonusXp; } }
	
	public int TotalSc
	{ get { return MasterySc + BaseSc + BonusSc; } }
	
	public ItemData Item
	{ get; set; }
}
