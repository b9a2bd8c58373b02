// GameManager steers the states.
using System.Collections.Generic;
using Xunit;

public class GameManagerTests
{
	[Fact]
	public void StateChangeRaisesBeforeEnterThenExitThenEnter()
	{
		using (TestGame game = new TestGame())
		{
			game.Run("wait 3", "touch", "wait 1");
			// The handlers are attached only once the map is reached, so the launch's own state
			// changes are not recorded. The list must then hold exactly three events: before the
			// new state, exit of the old state, and enter of the new state.
			List<string> events = new List<string>();
			GameManager.Instance.EventBeforeEnterState += s => events.Add("before " + s);
			GameManager.Instance.EventOnExitState += s => events.Add("exit " + s);
			GameManager.Instance.EventOnEnterState += s => events.Add("enter " + s);
			game.Run("tap WorldMapUIController/AnchorLeft/ButtonStats", "wait 0.5");
			Assert.Equal(new[] { "before PLAYER_STATS", "exit WORLD_MAP", "enter PLAYER_STATS" }, events);
		}
	}
}
