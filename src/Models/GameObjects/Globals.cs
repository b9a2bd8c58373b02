/// <summary>
/// Values shared by the whole game.
/// </summary>
public static class Globals
{
	/// <summary>
	/// The game's object layers (user layers start at 8).
	/// </summary>
	public enum Layers
	{
		Model = 9
	}
}
