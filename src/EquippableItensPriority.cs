/*
 * ScriptableObject asset holding an inspector-set priority for each equipment slot, defaulting to
 * Weapon 3, Armor 2, Shield 1 and Helmet 0.
 */
using UnityEngine;

public class EquippableItensPriority : ScriptableObject
{
    public int Helmet = 0;
    public int Weapon = 3;
	public int Armor = 2;
	public int Shield = 1;

    /// <summary>
    /// Maps a slot type to its field; any type not listed returns 0, the same as the default Helmet
    /// value.
    /// </summary>
    public int GetEquippamentPriority(ItemEquippable.EquipType type)
    {
        int priority = 0;

        switch(type)
        {
            case ItemEquippable.EquipType.Weapon: 
               priority = Weapon;  
            break;
            case ItemEquippable.EquipType.Armor: 
                priority = Armor;  
            break;
            case ItemEquippable.EquipType.Shield: 
                priority = Shield;  
            break;
            case ItemEquippable.EquipType.Helmet: 
                priority = Helmet;  
            break;
        }
    
        return priority;
    }
}
