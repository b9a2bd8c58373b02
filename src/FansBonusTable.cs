/*
 * ScriptableObject asset holding an array of FansBonus rows, exposed by Table.
 */
using UnityEngine;

public class FansBonusTable : ScriptableObject
{
	public FansBonus[] 		_table;
	
	public FansBonus[] Table
	{
		get { return _table; }
	}
}
