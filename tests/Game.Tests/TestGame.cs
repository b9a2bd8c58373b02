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
	readonly GameRunner _runner;

	public TestGame()
	{
		_dataDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(_dataDir);
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", _dataDir);
		_runner = new GameRunner();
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
