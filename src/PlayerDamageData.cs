/*
 * Holds a damage animation clip for each of eight directions plus a damage time. Each clip is
 * stored twice, as a direct reference marked LateAttribute and as a hidden string id, and every
 * clip property passes both to AssetId.Resolve and returns its result.
 */
using UnityEngine;
using System;

///<remarks>
/// this class is where the player damage animations are configured
///</remarks>

[System.Serializable]
public class PlayerDamageData
{
	//atribute
	[LateAttribute]
	public AnimationClip _damageUp;
	[LateAttribute]
	public AnimationClip _damageUpRight;
	[LateAttribute]
	public AnimationClip _damageRight;
	[LateAttribute]
	public AnimationClip _damageDownRight;
	[LateAttribute]
	public AnimationClip _damageDown;
	[LateAttribute]
	public AnimationClip _damageDownLeft;
	[LateAttribute]
	public AnimationClip _damageLeft;
	[LateAttribute]
	public AnimationClip _damageUpLeft;

	/// <summary>
	/// Hidden from the inspector but still public and serialized, so these ids are saved with the
	/// asset; each pairs with the clip field of the same direction name.
	/// </summary>
	[HideInInspector]
	public string _damageUpId;
	[HideInInspector]
	public string _damageUpRightId;
	[HideInInspector]
	public string _damageRightId;
	[HideInInspector]
	public string _damageDownRightId;
	[HideInInspector]
	public string _damageDownId;
	[HideInInspector]
	public string _damageDownLeftId;
	[HideInInspector]
	public string _damageLeftId;
	[HideInInspector]
	public string _damageUpLeftId;

	/// <summary>
	/// Returned unchanged by DamageTime; 1 is only the default for a newly created instance.
	/// </summary>
	public float _damageTime = 1f;

	#region
	public AnimationClip DamageDown
	{
		get{ return AssetId.Resolve<AnimationClip>(_damageDown,_damageDownId); }
	}
	public AnimationClip DamageDownLeft
	{
		get{ return AssetId.Resolve<AnimationClip>(_damageDownLeft,_damageDownLeftId); }
	}
	public AnimationClip DamageDownRight
	{
		get{ return AssetId.Resolve<AnimationClip>(_damageDownRight,_damageDownRightId); }
	}
	public AnimationClip DamageLeft
	{
		get{ return AssetId.Resolve<AnimationClip>(_damageLeft,_damageLeftId); }
	}
	public AnimationClip DamageRight
	{
		get{ return AssetId.Resolve<AnimationClip>(_damageRight,_damageRightId); }
	}
	public AnimationClip DamageUp
	{
		get{ return AssetId.Resolve<AnimationClip>(_damageUp,_damageUpId); }
	}
	public AnimationClip DamageUpLeft
	{
		get{ return AssetId.Resolve<AnimationClip>(_damageUpLeft,_damageUpLeftId); }
	}
	public AnimationClip DamageUpRight
	{
		get{ return AssetId.Resolve<AnimationClip>(_damageUpRight,_damageUpRightId); }
	}
	public float DamageTime
	{
		get{ return _damageTime; }
	}
	#endregion
}
