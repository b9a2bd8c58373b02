/// <summary>
/// This state won't do anything, useful for cutscenes or transitions.
/// </summary>
public class PlayerStateBlank : PlayerController.State
{

	public PlayerStateBlank()
	{

	}

	/// <summary>
	/// Every callback is empty, so nothing changes while this state is active.
	/// </summary>
	public override void OnEnterState()
	{

	}

	public override void OnExitState()
	{

	}

	public override void Update()
	{
	}
}
