/*
 * Stores the settings of one player attack, all passed to the constructor and read back through
 * getter-only properties, so an instance cannot change after it is built.
 */
using UnityEngine;

/// <remarks>
/// this class is where player attack are configured
/// </remarks>
public class PlayerAttack
{
	private float _attackPower;
	/// <summary>
	/// Kept separate from _attackPower so either value can be read; nothing here derives one from
	/// the other.
	/// </summary>
	private float _attackPowerScratch;
	private CombatEnums.AttackType _type;
	private CombatEnums.Direction _direction;
	private float _angle;
	private float _parryAngleTolerance;
	private bool _lastAttack;

	/// <summary>
	/// Every argument is stored exactly as given, with no range or consistency check, so angle and
	/// tolerance values are in whatever units the caller uses.
	/// </summary>
	public PlayerAttack (float attackPower, float attackPowerScratch, CombatEnums.AttackType type, CombatEnums.Direction direction, float angle, float parryAngleTolerance, bool lastAttack)
	{
		_attackPower = attackPower;
		_attackPowerScratch = attackPowerScratch;
		_type = type;
		_direction = direction;
		_angle = angle;
		_parryAngleTolerance = parryAngleTolerance;
		_lastAttack = lastAttack;
	}

	#region
	public float AttackPower{
		get{ return _attackPower; }

	}
	public float AttackPowerScratch{
		get{ return _attackPowerScratch; }

	}
	public CombatEnums.Direction Direction{
		get{ return _direction; }

	}
	public CombatEnums.AttackType Type{
		get{ return _type; }

	}
	public float Angle{
		get{ return _angle; }

	}
	public float ParryAngleTolerance{
		get{ return _parryAngleTolerance; }
	}
	public bool LastAttack{
		get{ return _lastAttack; }

	}
	#endregion
}
