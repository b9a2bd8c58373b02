/*
 * Holds the four equipped items (armor, helmet, weapon, shield) in public fields that the
 * properties read and write directly, with no checks.
 */
using System;
using UnityEngine;

[Serializable]
public class PlayerEquipment
{
	public ItemArmor _armor;
	public ItemHelmet _helmet;
	public ItemWeapon _weapon;
	public ItemShield _shield;

	public ItemArmor Armor { 
		get { return _armor; }
		set { _armor = value; }
	}

	public ItemHelmet Helmet {
		get { return _helmet; }
		set { _helmet = value; }
	}

	public ItemShield Shield { 
		get { return _shield; }
		set { _shield = value; }
	}

	public ItemWeapon Weapon {
		get { return _weapon; }
		set { _weapon = value; }
	}
}
