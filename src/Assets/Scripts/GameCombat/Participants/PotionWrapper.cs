using UnityEngine;

/// <summary>
/// Runtime state of one potion for the current combat: a cooldown timer, a benefit and a stock
/// count, layered over the shared ItemPotion.
/// </summary>
public class PotionWrapper {
	//Here are stored the properties of the potions
	private ItemPotion _potion;
	private bool _usedOutsideCombat;
	
	//This wrap is used to store dynamic information;
	private bool _potionReachedFullCoolDown; //used to store if this potion wears off in the current combat -> so lets the player know
	private float _benefit; //how much this potion is beneficial this time-> depending on the applied skills and weapons
	private float _potionCurrentCoolDownTimmer; //Timer for cooldown
	private float _potionMaxCoolDownTimmer; //After reaching to the mac cooldown timmer the potion is coold downed
	private int _potionAmount;
	private bool _isUnlockedInTutorial = true; //Tutorial check -> store if the potion is presed on interface in the combat area;

	
	public ItemPotion Potion{get{return _potion;} set{_potion = value;}}
	public bool UsedOutsideCombat{get{return _usedOutsideCombat;} set{_usedOutsideCombat = value;}}
	
	public bool IsUnlockedInTutorial {get{return _isUnlockedInTutorial;} set{_isUnlockedInTutorial = value;}}
	public bool PotionReachedFullCoolDown {get{return _potionReachedFullCoolDown; } set{ _potionReachedFullCoolDown = value;}}
	public float Benefit {get{return _benefit; } set{ _benefit = value;}}
	public float PotionCurrentCoolDownTimmer {get{return _potionCurrentCoolDownTimmer; } set{ _potionCurrentCoolDownTimmer = value;}}
	public float PotionMaxCoolDownTimmer {get{return _potionMaxCoolDownTimmer; } set{ _potionMaxCoolDownTimmer = value;}}
	public int PotionAmount {get{return _potionAmount; } set{ _potionAmount = value;}}
	
	
	/// <summary>
	/// Potion must be set before this call. The timer starts at its maximum, so the potion is ready
	/// right away. Callers may overwrite UsedOutsideCombat afterwards; SetUpPotionSystem does.
	/// </summary>
	public void SetUpPotionWrapper()
	{
		_benefit = _potion.Benefit;
		_potionMaxCoolDownTimmer = _potion.Cooldown;
		_potionCurrentCoolDownTimmer = _potionMaxCoolDownTimmer;
		_usedOutsideCombat = _potion.Used;
	}
}
