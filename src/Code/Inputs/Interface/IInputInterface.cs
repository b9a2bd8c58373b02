/// <summary>
/// Declares the input contract: it receives gesture data, button presses and releases, and stamina
/// updates. It also covers enable and pressed toggles for buttons, dodge and block, block damage,
/// and notice of handled inputs.
/// </summary>
public interface IInputInterface 
{
	void setGestureData(Gesture.GestureData data);
	
	void buttonPressed(CombatEnums.Buttons buttonType);
	void buttonReleased();

	void StaminaChangedHandler(float curStamina, float maxStamina);

	void EnableButtons(bool enable);
	
	void EnableDodge(CombatEnums.DodgeDirection direction, bool enable);
	void EnableBlock(bool enable);
	void DodgePressed(CombatEnums.DodgeDirection direction, bool pressed);
	void BlockPressed(bool pressed);
	void BlockDamage();
	
	void handledInput(InputController.PossibleInputs input);
}
