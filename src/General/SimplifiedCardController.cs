/*
 * Fills an item card. It shows the item's name, places a copy of its thumbnail prefab under the
 * icon anchor, then dispatches on item type to set a stat label, a stat value and the up and down
 * arrows. Fill must run first because it stores the player profile, and the equippable branch
 * reads that profile for stat proportions and currently equipped items. Every branch only
 * deactivates arrows or text objects and never reactivates them, so the visible state depends on
 * the prefab's starting state.
 */
using UnityEngine;

public class SimplifiedCardController : MonoBehaviour {
	//stats names
	public string _statHp;
	public string _statAttack;
	public string _statStamina;
	public string _statSkill;
	//text
	public GameObject _itemName;
	public GameObject _itemStatName;
	public GameObject _itemStatNumber;
	public GameObject _arrowUp;
	public GameObject _arrowDown;
	
	/// <summary>
	/// The value text turns _statUpColor when an equippable beats the equipped one, and
	/// _statDownColor when it is worse; potions and tomes always use the up colour.
	/// </summary>
	public Color _statDownColor = Color.red;
	public Color _statUpColor = Color.blue;

	public GameObject _iconPosition;

	/// <summary>
	/// Instance of the item's thumbnail prefab, or null when the item has none.
	/// </summary>
	GameObject _itemIcon;

	PlayerProfile _playerProfile;
	
	/// <summary>
	/// The profile is stored before HandleItem because the equippable branch reads it.
	/// </summary>
	public void Fill(ItemData item, PlayerProfile playerProfile) {
		_playerProfile = playerProfile;
		HandleItem(item);
	}
	
	private void HandleItem(ItemData item){
		//text
		_itemName.GetComponent<SpriteText>().Text = item.Name;

		//icon
		if(item.ThumbImagePrefab){
			// The copy is moved to the anchor's world position before being parented, so it keeps
			// that position once it sits under the anchor.
			_itemIcon = Instantiate(item.ThumbImagePrefab) as GameObject;
			_itemIcon.transform.position = _iconPosition.transform.position;
			_itemIcon.transform.parent = _iconPosition.transform;
		}else{
			_itemIcon = null;
		}

		//update
		switch(ItemData.GetItemType(item)){
			case ItemData.ItemType.Equippable: 	
				HandleItemEquippable((ItemEquippable)item); 	 break;
			
			case ItemData.ItemType.StatsModifier:	
				HandleItemTomes((ItemStatsModifier)item); 	 	 break;
			
			case ItemData.ItemType.Potion:
				HandleItemPotion((ItemPotion)item); 	 		 break;
			
			case ItemData.ItemType.Currency:
				HandleItemBank((ItemCurrency)item);         	 break;

		}
	}
	
	/// <summary>
	/// The shown value is the raw stat times the profile's proportion for that stat, while the
	/// arrows and colour compare raw stats. For example, a weapon with Attack 12 against an
	/// equipped 10 with an AttackPower proportion of 2 shows 24 in _statUpColor and hides the down
	/// arrow.
	/// </summary>
	void HandleItemEquippable(ItemEquippable equippable) {
		string statName = string.Empty;
		string statValue = string.Empty;
		int compareToEquip = 0;
		int equippableValue = 0;
		ItemEquippable.EquipType type = ItemEquippable.GetEquipType(equippable);
		switch(type) {
			case ItemEquippable.EquipType.Armor: {
				statName = _statHp;
				statValue = (((ItemArmor)equippable).HitPoints * _playerProfile.StatsProportion.Hp).ToString();
				equippableValue = ((ItemArmor)equippable).HitPoints;
				// The profile's item in the same slot is cast to the card item's subtype, so the
				// comparison is always between like stats.
				compareToEquip = ((ItemArmor)_playerProfile.GetItemEquipped(type)).HitPoints;
			}
			break;
			case ItemEquippable.EquipType.Helmet: {
				statName = _statHp;
				statValue = (((ItemHelmet)equippable).HitPoints * _playerProfile.StatsProportion.Hp).ToString();
				equippableValue = ((ItemHelmet)equippable).HitPoints;
				compareToEquip = ((ItemHelmet)_playerProfile.GetItemEquipped(type)).HitPoints;
			}
			break;
			case ItemEquippable.EquipType.Weapon: {
				statName = _statAttack;
				statValue = (((ItemWeapon)equippable).Attack * _playerProfile.StatsProportion.AttackPower).ToString();
				equippableValue = ((ItemWeapon)equippable).Attack;
				compareToEquip = ((ItemWeapon)_playerProfile.GetItemEquipped(type)).Attack;
			}
			break;
			case ItemEquippable.EquipType.Shield: {
				statName = _statStamina;
				statValue = (((ItemShield)equippable).Stamina * _playerProfile.StatsProportion.Stamina).ToString();
				equippableValue = ((ItemShield)equippable).Stamina;
				compareToEquip = ((ItemShield)_playerProfile.GetItemEquipped(type)).Stamina;
			}
			break;
		}
	
		SpriteText textName = _itemStatName.GetComponent<SpriteText>();
		SpriteText textValue = _itemStatNumber.GetComponent<SpriteText>();

		// Equal stats hide both arrows and leave the text colour unchanged; otherwise only the
		// arrow for the direction of change stays active.
		if(equippableValue == compareToEquip) {
			_arrowUp.SetActiveRecursively(false);
			_arrowDown.SetActiveRecursively(false);
		}
		else if(equippableValue > compareToEquip) {
			textValue.Color = _statUpColor;
			_arrowDown.SetActiveRecursively(false);
		}
		else {
			textValue.Color = _statDownColor;
			_arrowUp.SetActiveRecursively(false);
		}
		
		textName.Text = statName;
		textValue.Text = statValue;
	}
	
	/// <summary>
	/// Potion types other than these three leave both strings empty.
	/// </summary>
	void HandleItemPotion(ItemPotion potion) {
		string statName = string.Empty; 
		string statValue = string.Empty;
		switch(potion.Type) {
			case ItemPotion.PotionType.Health: {
				statName = _statHp;
				statValue = potion.Benefit.ToString();
			}
			break;
			case ItemPotion.PotionType.StaminaBuff: {
				statName = _statStamina;
				statValue = potion.Benefit.ToString();
			}
			break;
			case ItemPotion.PotionType.AttackPowerBuff: {
				statName = _statAttack;
				statValue = potion.Benefit.ToString();
			}
			break;
		}
		
		SpriteText textName = _itemStatName.GetComponent<SpriteText>();
		SpriteText textValue = _itemStatNumber.GetComponent<SpriteText>();
		
		textName.Text = statName;
		textValue.Text = statValue ;
		textValue.Color = _statUpColor;
		// After the texts are set, the stat name, stat number and both arrows are deactivated, so
		// a potion card shows only its name and icon.
		_itemStatNumber.SetActiveRecursively(false);
		_itemStatName.SetActiveRecursively(false);
		_arrowDown.SetActiveRecursively(false);
		_arrowUp.SetActiveRecursively(false);
	}
	
	/// <summary>
	/// Respec tomes hide only the up arrow and leave the stat text empty. Other tomes show the
	/// first positive bonus in the order attack, stamina, hit points, and fall back to skill points
	/// even when that value is zero. The down arrow is hidden in every case.
	/// </summary>
	void HandleItemTomes(ItemStatsModifier scroll) {
		string statName = string.Empty; 
		string statValue = string.Empty;

		if(scroll.RespecPoints) {
			_arrowUp.SetActiveRecursively(false);
		}
		else {
			if(scroll.Attack > 0) {
				statName = _statAttack;
				statValue = scroll.Attack.ToString();
			}
			else if(scroll.Stamina > 0) {
				statName = _statStamina;
				statValue = scroll.Stamina.ToString();
			}
			else if(scroll.HitPoints > 0) {
				statName = _statHp;
				statValue = scroll.HitPoints.ToString();
			}
			else{
				statName = _statSkill;
				statValue = scroll.SkillPoints.ToString();
			}
		}
		
		SpriteText textName = _itemStatName.GetComponent<SpriteText>();
		SpriteText textValue = _itemStatNumber.GetComponent<SpriteText>();
		
		textName.Text = statName;
		textValue.Text = statValue;
		textValue.Color = _statUpColor;
		_arrowDown.SetActiveRecursively(false);
	}
	
	/// <summary>
	/// Currency packs clear both stat texts and hide both arrows.
	/// </summary>
	void HandleItemBank(ItemCurrency pack) {
		string statName = string.Empty; 
		string statValue = string.Empty;
		
		SpriteText textName = _itemStatName.GetComponent<SpriteText>();
		SpriteText textValue = _itemStatNumber.GetComponent<SpriteText>();

		textName.Text = statName;
		textValue.Text = statValue;
		
		_arrowUp.SetActiveRecursively(false);
		_arrowDown.SetActiveRecursively(false);
	}
}
