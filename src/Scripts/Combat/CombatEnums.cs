/// <summary>
/// Enumerations shared by the fight code.
/// </summary>
public static class CombatEnums
{
	/// <summary>
	/// Eight swipe/attack directions, clockwise from Up (used as indices 0-7;
	/// (dir + 4) % 8 is the opposite direction). None lies outside 0-7.
	/// </summary>
	public enum Direction
	{
		Up = 0,
		UpRight,
		Right,
		DownRight,
		Down,
		DownLeft,
		Left,
		UpLeft = 7,
		None
	}

	/// <summary>
	/// Stages of an attack animation; the first four index the stage clips.
	/// </summary>
	public enum AnimStages
	{
		Preparation = 0,
		Execution,
		Overshoot,
		Blend = 3,
		None,
		Start,
		Finished
	}

	public enum DodgeDirection
	{
		None,
		Left,
		Right
	}

	public enum AttackType
	{
		Weak,
		Strong
	}

	public enum AttackedResult
	{
		None,
		Damage,
		Block,
		Dodge,
		Scratch,
		Miss,
		ParrySuccess,
		ParryFail,
		Hit
	}

	public enum Buttons
	{
		Left,
		Right,
		Block,
		Pause
	}

	public enum Character
	{
		Player,
		Enemy
	}

	public enum CinematicsStates
	{
		In,
		Running,
		Finished
	}

	public enum EnemyComboType
	{
		Common,
		Uncommon,
		Rare
	}

	public enum FightStyles
	{
		WeaponAndShield,
		DualWeapon,
		Claws,
		Giant
	}

	public enum PlayerScreenPosition
	{
		None,
		Left,
		Center,
		Right
	}

	public enum SpecialAttackFx
	{
		Slash,
		Sparkle
	}

	public enum SpecialAttackType
	{
		None,
		Damage,
		Stun,
		StunAndDamage
	}

	public enum SpecialCameraPosition
	{
		Left,
		Center,
		Right
	}

	public enum VulnerableCause
	{
		Block,
		Dodge,
		Parry,
		PerfectBreak,
		SpecialAttack
	}
}
