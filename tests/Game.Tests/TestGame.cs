// A game started as `dotnet run --project start` starts it, in a fresh GAME_DATA_DIR, driven by the same typed commands.
using System;
using System.IO;
using UnityEngine;
using Xunit;

// the engine stand-in is static: one game at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class TestGame : IDisposable
{
	readonly string _dataDir;
	readonly bool _tutorials;
	GameRunner _runner;

	// a new player who answers the boot screen's first-launch question (push notifications) with No
	public TestGame() : this(null, true)
	{
	}

	// tutorials: the game as shipped, its tutorials on (the other tests play with them switched off, TutorialManager._enableTutorial)
	public TestGame(bool tutorials) : this(null, true, tutorials)
	{
	}

	// updateUrl: the game server's address instead of the runner's own; answerFirstLaunch: say No to the push question
	public TestGame(string updateUrl, bool answerFirstLaunch) : this(updateUrl, answerFirstLaunch, false)
	{
	}

	TestGame(string updateUrl, bool answerFirstLaunch, bool tutorials)
	{
		// A fresh folder per game, so no save or PlayerPrefs carry over between tests. "N" gives
		// 32 hex digits with no dashes.
		_dataDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(_dataDir);
		// This is set before the runner exists, so the game starts on this folder; Restart relies
		// on it still being set.
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", _dataDir);
		_tutorials = tutorials;
		_runner = new GameRunner(updateUrl);
		// This must come before any command runs: the map, and with it the tutorials, are only
		// entered by later commands.
		SwitchTutorials();
		// ButtonTwo is the push question's No.
		if (answerFirstLaunch)
			Run("wait 0.5", "tap Popup(Clone)/ButtonTwo");
	}

	// Runs the commands, one a line; returns what the game printed.
	public string Run(params string[] commands)
	{
		TextWriter console = Console.Out;
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		// The console is restored even when a command throws. The output captured so far is then
		// lost, not returned.
		try
		{
			foreach (string command in commands)
				_runner.Execute(command);
		}
		finally
		{
			Console.SetOut(console);
		}
		return output.ToString();
	}

	// What `screen` prints.
	public string Screen()
	{
		return _runner.Screen();
	}

	// The program quits and starts again on the same data folder (save file and PlayerPrefs).
	public void Restart()
	{
		_runner.Dispose();
		_runner = new GameRunner();
		// The restarted game gets the same tutorial setting before any command runs.
		SwitchTutorials();
	}

	// before the game starts (the boot scene is built, the map not yet entered)
	void SwitchTutorials()
	{
		((TutorialManager)UnityEngine.Object.FindObjectOfType(typeof(TutorialManager)))._enableTutorial = _tutorials;
	}

	public GameManager.State State
	{
		get { return GameManager.Instance.CurrentState; }
	}

	// From the start to the map, with the first battle's panel (shown by the map itself) closed by a tap on empty screen.
	public static TestGame OnMap()
	{
		TestGame game = new TestGame();
		game.Run("wait 3", "touch", "wait 1");
		Assert.Equal(GameManager.State.WORLD_MAP, game.State);
		return game;
	}

	// A tenth of a second at a time until the condition holds; fails once the seconds have passed.
	public void Until(Func<bool> condition, float seconds)
	{
		// The time is counted, not measured: with 6 seconds, about 60 waits of 0.1 s, give or take
		// one from float drift.
		for (float t = 0f; !condition(); t += 0.1f)
		{
			// The condition is checked before each wait, so a condition that already holds costs
			// no wait.
			Assert.True(t < seconds, "timed out");
			Run("wait 0.1");
		}
	}

	// The fight in the combat scene, and its two fighters.
	public static CombatController Combat
	{
		get { return GameObject.Find("CombatController").GetComponent<CombatController>(); }
	}

	public static PlayerController Player { get { return Combat.PlayerControllerWrapper; } }
	public static EnemyController Enemy { get { return Combat.EnemyControllerWrapper; } }

	// From the map: the first battle's flag and Fight, the intro plays. beforeFight: what is done to the profile on the map first.
	public void EnterFight(Action<PlayerProfile> beforeFight = null)
	{
		if (beforeFight != null)
			beforeFight(GameManager.Instance.PlayerProfile);
		Run("tap UICamera/FlagBattle(Clone)[Battle1]", "wait 1", "tap WorldMapController/InfoBattle(Clone)/ButtonFight", "wait 0.5");
		Assert.Equal(GameManager.State.COMBAT, State);
	}

	// Fight on the prepare screen once it shows: the fight-start cinematic, then both fighters stand ready.
	public void FightOnPrepareScreen()
	{
		Until(() => Screen().Contains("UICamera/CombatPrepare/Fight/Label"), 6f);
		Run("tap UICamera/CombatPrepare/Fight");
		Until(() => Player.GetCurrentStateName() == "PlayerStateIdle", 4f);
	}

	// From the map into the first battle, until both fighters stand ready.
	public void StartFight(Action<PlayerProfile> beforeFight = null)
	{
		EnterFight(beforeFight);
		FightOnPrepareScreen();
	}

	public const string VictoryWindow = "UICamera/ResultWindows/ResultVictoryWindow/";
	bool _attackRaised;

	// From the map: the first battle (Varro) won by swipes alone, until the victory window shows. Before the first fight the player
	// has spent stat points on attack (the stats screen's job). beforeFight: what is done to the profile on the map first.
	public void WinFight(Action<PlayerProfile> beforeFight = null)
	{
		// The 85 attack points are spent only once per game. If AddPointsAttack returns false,
		// they are tried again at the next fight.
		StartFight(p =>
		{
			if (!_attackRaised)
				_attackRaised = p.AddPointsAttack(85);
			if (beforeFight != null)
				beforeFight(p);
		});
		// At most 30 swipes, 9 s of waits, before the assert fails.
		for (int i = 0; i < 30 && Enemy.CurrentHitPoints > 0; i++)
			Run("swipe right", "wait 0.3");
		Assert.True(Enemy.CurrentHitPoints <= 0);
		// The trailing newline matches the button's own line, not a child path under it.
		Until(() => Screen().Contains(VictoryWindow + "AnchoRight/buttonBack\n"), 20f);
		Run("wait 2");
	}

	// From the start to the map, and the first battle won there.
	public static TestGame WinFirstFight(Action<PlayerProfile> beforeFight = null)
	{
		TestGame game = OnMap();
		game.WinFight(beforeFight);
		return game;
	}

	// The victory window's Continue, then (after a level up) the level-up window's and the stats screen's, back on the map; its
	// battle panel closed as OnMap does.
	public void BackToMap()
	{
		Run("tap " + VictoryWindow + "AnchoRight/buttonBack", "wait 1");
		// Still in COMBAT after Continue means a level-up window came next.
		if (State == GameManager.State.COMBAT)
			Run("tap CombatLevelUpWindow(Clone)/ButtonContinue", "wait 1", "tap StatsController/ButtonBack", "wait 1");
		Assert.Equal(GameManager.State.WORLD_MAP, State);
		Run("touch", "wait 1");
	}

	public void Dispose()
	{
		_runner.Dispose();
		EngineHost.Reset();
		try
		{
			// A folder still in use is left behind rather than failing the test.
			Directory.Delete(_dataDir, true);
		}
		catch (IOException)
		{
		}
	}
}
