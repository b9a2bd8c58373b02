/*
 * Serializable pair of XP and SC bonus values, exposed through read-write properties over the
 * public fields.
 */
using System;
using UnityEngine;

[Serializable]
public class FansBonus
{
	public float 			_bonusXp;
	public float			_bonusSc;
	
	public float BonusXp
	{
		get { return _bonusXp; }
		set { _bonusXp = value; }
	}
	
	public float BonusSc
	{
		get { return _bonusSc; }
		set { _bonusSc = value; }
	}
}
