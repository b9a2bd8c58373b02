/*
 * Extends PlayerAttackData with parry, block and attack override times, each a public serialized
 * field with a getter-only property.
 */
using UnityEngine;

[System.Serializable]
public class PlayerRegularAttackData : PlayerAttackData
{
	public float _parryTime = 1f;
	public float _blockTime = 1f;
	public float _attackOverrideTime = 0.1f;

	#region
	public float ParryTime
	{
		get{return _parryTime;}
	}
	public float BlockTime
	{
		get{return _blockTime;}
	}
	public float AttackOverrideTime
	{
		get{return _attackOverrideTime;}
	}
	#endregion
}
