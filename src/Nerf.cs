/*
 * Serializable pair of XP and SC nerf values, with read-write properties over the public fields.
 */
using System;
using UnityEngine;

[Serializable]
public class Nerf
{
	public float 			_xpNerf;
	public float			_scNerf;
	
	public float XpNerf
	{
		get { return _xpNerf; }
		set { _xpNerf = value; }
	}
	
	public float ScNerf
	{
		get { return _scNerf; }
		set { _scNerf = value; }
	}
}
