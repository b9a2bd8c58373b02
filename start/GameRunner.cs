// The host's part: settings, data assets, scenes, the game's server stand-in, the frame loop and the typed commands.
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;

public class GameRunner : IDisposable
{
	// the game server's address the user set (GAME_UPDATE_URL), read once: without one, each runner points the game at its own server
	static readonly string UserUpdateUrl = Environment.GetEnvironmentVariable("GAME_UPDATE_URL");

	readonly UpdateServer _server;

	public GameRunner() : this(null)
	{
	}

	// updateUrl: the game server's address to use instead (a test's, e.g. a closed port)
	public GameRunner(string updateUrl)
	{
		EngineHost.Reset();
		string seed = Environment.GetEnvironmentVariable("GAME_SEED");
		UnityEngine.Random.seed = string.IsNullOrEmpty(seed) ? 1 : int.Parse(seed, CultureInfo.InvariantCulture);
		_server = new UpdateServer();
		_server.Start(Path.Combine(DataFolder, "Server"));
		string url = string.IsNullOrEmpty(UserUpdateUrl) ? _server.BaseUrl : UserUpdateUrl;
		Environment.SetEnvironmentVariable("GAME_UPDATE_URL", updateUrl ?? url);
		// assets first (unfilled), then the prefabs that may hold them, then the assets' fields, which may name the prefabs
		DataAssets.Create(DataFolder);
		SpriteText.Localize = LocaleManager.GetString;
		Prefabs.Build();
		DataAssets.Fill();
		Scenes.Register();
		Application.LoadLevel(Scenes.First);
		EngineHost.Step(EngineHost.FrameTime);
	}

	// src/Data, found upwards from the program's folder or the current one, else where the program was built from.
	public static string DataFolder
	{
		get
		{
			foreach (string start in new string[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
				for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
					if (Directory.Exists(Path.Combine(d.FullName, "src", "Data")))
						return Path.Combine(d.FullName, "src", "Data");
			foreach (AssemblyMetadataAttribute a in typeof(GameRunner).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>())
				if (a.Key == "DataFolder" && Directory.Exists(a.Value))
					return Path.GetFullPath(a.Value);
			throw new DirectoryNotFoundException("src/Data");
		}
	}

	// Runs one typed command; false on quit.
	public bool Execute(string line)
	{
		string[] parts = line.Trim().Split(new char[] { ' ', '\t' }, 2, StringSplitOptions.RemoveEmptyEntries);
		if (parts.Length == 0 || parts[0].StartsWith("#"))
			return true;
		string arg = parts.Length > 1 ? parts[1].Trim() : "";
		Console.WriteLine("> " + line.Trim());
		switch (parts[0])
		{
			case "wait": EngineHost.Run(float.Parse(arg, CultureInfo.InvariantCulture)); break;
			case "tap": Finger.Tap(arg); break;
			case "hold": Finger.Hold(arg); break;
			case "release": Finger.Release(arg); break;
			case "swipe": Finger.Swipe(arg); break;
			case "touch": Finger.TouchScreen(); break;
			case "back": Input.PressKey(KeyCode.Escape); EngineHost.Step(EngineHost.FrameTime); break;
			case "answer": AJavaTools.UI.Answer(int.Parse(arg, CultureInfo.InvariantCulture)); EngineHost.Step(EngineHost.FrameTime); break;
			case "pause": EngineHost.ApplicationPause(true); EngineHost.Step(EngineHost.FrameTime); break;
			case "resume": EngineHost.ApplicationPause(false); EngineHost.Step(EngineHost.FrameTime); break;
			case "screen": Console.WriteLine(Screen()); break;
			case "quit": return false;
			default: Console.WriteLine("unknown command: " + parts[0]); break;
		}
		return !EngineHost.QuitRequested;
	}

	// What the screen shows: the scene, the shown panels, labels and enabled buttons.
	public string Screen()
	{
		return UIManager.DescribeScreen();
	}

	public void Dispose()
	{
		_server.Stop();
	}
}
