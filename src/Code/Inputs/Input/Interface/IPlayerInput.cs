/// <summary>
/// Receives player actions: special attack, block presses, dodge direction with press and tap
/// state, gestures and potion use.
/// </summary>
public interface IPlayerInput
{
	void HandleSpecialAttack();
	void HandleBlock(bool pressed);
	void HandleDodge(CombatEnums.DodgeDirection dodgeDirection, bool pressed, bool isTap);
	void HandleGesture(Gesture.GestureData data);
	void HandlePotion(ItemPotion.PotionType type);
}
