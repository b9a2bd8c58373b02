/*
 * ScriptableObject asset naming the default armor, helmet, shield and weapon. Each slot pairs an
 * inspector reference with a hidden id string, and each read-only property returns whatever
 * AssetId.Resolve gives for that pair.
 */
using UnityEngine;

public class DefaultItemsTable : ScriptableObject
{
	[Late]
	public ItemArmor					_armor;
	[HideInInspector] public string		_armorId;
	[Late]
	public ItemHelmet					_helmet;
	[HideInInspector] public string		_helmetId;
	[Late]
	public ItemShield					_shield;
	[HideInInspector] public string		_shieldId;
	[Late]
	public ItemWeapon					_weapon;
	[HideInInspector] public string		_weaponId;

	public ItemArmor					Armor		{ get { return AssetId.Resolve(_armor,	_armorId); } }
	public ItemHelmet					Helmet		{ get { return AssetId.Resolve(_helmet,	_helmetId); } }
	public ItemShield					Shield		{ get { return AssetId.Resolve(_shield,	_shieldId); } }
	public ItemWeapon					Weapon		{ get { return AssetId.Resolve(_weapon,	_weaponId); } }
}
