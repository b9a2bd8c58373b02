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
		_dataDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(_dataDir);
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", _dataDir);
		_tutorials = tutorials;
		_runner = new GameRunner(updateUrl);
		SwitchTutorials();
		if (answerFirstLaunch)
			Run("wait 0.5", "tap Popup(Clone)/ButtonTwo");
	}

	// Runs the commands, one a line; returns what the game printed.
	public string Run(params string[] commands)
	{
		TextWriter console = Console.Out;
		StringWriter output = new StringWriter();
		Console.SetOut(output);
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

	public void Dispose()
	{
		_runner.Dispose();
		EngineHost.Reset();
		try
		{
			Directory.Delete(_dataDir, true);
		}
		catch (IOException)
		{
		}
	}
}
