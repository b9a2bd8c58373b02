/*
 * Serializable set of four editable integers, one per equipment slot (armor, weapon, helmet and
 * shield), each read and written through a matching property.
 */
using UnityEngine;

[System.Serializable]
public class StatToPowerTable
{
	public int _armor;
	public int _weapon;
	public int _helmet;
	public int _shield;
	
	public int Armor
	{
		get { return _armor; }
		set { _armor = value; }
	}
	
	public int Weapon
	{
		get { return _weapon; }
		set { _weapon = value; }
	}
	
	public int Helmet
	{
		get { return _helmet; }
		set { _helmet = value; }
	}
	
	public int Shield 
	{
		get { return _shield; }
		set { _shield = value; }
	}
}
