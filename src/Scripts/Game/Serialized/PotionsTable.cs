/*
 * An asset of potion items that returns the first potion whose Type matches, or null if none does.
 */
using UnityEngine;

public class PotionsTable : ScriptableObject
{
	public ItemPotion[] _avaiblePotions;

	public ItemPotion[] AvaiblePotions
	{
		get
		{
			return _avaiblePotions;
		}
	}

	public ItemPotion GetPotionOfType(ItemPotion.PotionType type)
	{
		for(int i = 0; i < _avaiblePotions.Length; i++)
		{
			if(_avaiblePotions[i].Type == type)
				return _avaiblePotions[i];
		}

		return null;
	}
}
