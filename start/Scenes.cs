// The host's part: the scenes, built in code in their plainest form (the objects, names, tags, components and fields the game looks up).
using UnityEngine;

public static class Scenes
{
	public const string First = "Boot";

	public static void Register()
	{
		EngineHost.RegisterScene("Boot", Boot);
	}

	static void Boot()
	{
		GameObject ui = new GameObject("UIManager");
		ui.AddComponent<UIManager>();
	}
}
