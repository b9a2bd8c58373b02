/*
 * ScriptableObject asset holding an array of Nerf rows, exposed by Table.
 */
using UnityEngine;

public class NerfTable : ScriptableObject
{
	public Nerf[] 		_table;
	
	public Nerf[] Table
	{
		get { return _table; }
	}
}
