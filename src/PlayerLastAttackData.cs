/*
 * Extends PlayerAttackData with a slow-down time, a slow-down factor and a bonus damage factor,
 * each a public serialized field with a getter-only property.
 */
using UnityEngine;

[System.Serializable]
public class PlayerLastAttackData : PlayerAttackData
{
	public float _slowDownTime = 0.4f;
	public float _slowDownFactor = 0.1f;
	public float _bonusDamageFactor = 1f;

	#region
	public float BonusDamageFactor
	{
		get{return _bonusDamageFactor;}
	}
	public float SlowDownFactor
	{
		get{return _slowDownFactor;}
	}
	public float SlowDownTime
	{
		get{return _slowDownTime;}
	}
	#endregion
}
