/*
 * Serializable table of integer point amounts, one per combat event such as enemy attacks, player
 * successes and breaks, each read through a getter-only property. No field has an initializer, so
 * any amount not set in the inspector stays 0.
 */
using UnityEngine;

/// <remarks>
/// this class is where the qte points are configured on how much a special qte gives
/// </remarks>
[System.Serializable]
public class PlayerSpecialAttackPointsData 
{
	//player special qte points
	public int _enemyWeakAttack;
	public int _enemyStrongAttack;
	public int _playerScratchAttack;

	/// <summary>
	/// Signed ints, so a negative amount can be stored; nothing here limits the range.
	/// </summary>
	public int _playerSuccessfulAttack;
	public int _playerSuccessfulBlock;
	public int _playerSuccessfulDodge;
	public int _playerSuccessfulParry;

	public int _playerBlockBreak;
	public int _playerDodgeBreak;
	public int _playerParryBreak;

	#region
	public int EnemyWeakAttack
	{
		get{ return _enemyWeakAttack; }
	}
	public int EnemyStrongAttack
	{
		get{ return _enemyStrongAttack; }
	}
	public int PlayerScratchAttack
	{
		get{ return _playerScratchAttack; }
	}
	public int PlayerSuccessfulAttack
	{
		get{ return _playerSuccessfulAttack; }
	}
	public int PlayerSuccessfulBlock
	{
		get{ return _playerSuccessfulBlock; }
	}
	public int PlayerSuccessfulDodge
	{
		get{ return _playerSuccessfulDodge; }
	}
	public int PlayerSuccessfulParry
	{
		get{ return _playerSuccessfulParry; }
	}
	public int PlayerBlockBreak
	{
		get{ return _playerBlockBreak; }
	}
	public int PlayerDodgeBreak
	{
		get{ return _playerDodgeBreak; }
	}
	public int PlayerParryBreak
	{
		get{ return _playerParryBreak; }
	}
	#endregion
}
