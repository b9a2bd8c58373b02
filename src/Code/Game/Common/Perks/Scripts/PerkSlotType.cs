/// <summary>
/// Perk slot kinds. count follows the ten perk kinds, so its value is 10; locked and none come
/// after it.
/// </summary>
public enum PerkSlotType
{
	leech,
	bleed,
	potionUpgrade,
	specialAttackDamage,
	specialAttackCharge,
	comboDamageBonus,
	baseRewardBonus,
	crowdRewardBonus,
	gloriousDodgeUpgrade,
	resurrection,
	count,
	locked,
	none,
}
