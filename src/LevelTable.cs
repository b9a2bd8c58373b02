/*
 * ScriptableObject asset holding the array of Level rows, read through Table.
 */
using UnityEngine;

public class LevelTable : ScriptableObject
{
	public Level[]      _table;
    
    public Level[] Table
    {
        get { return _table; }
    }
}
