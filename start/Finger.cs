// The host's part: a finger on the screen, as the typed commands tap, hold, release, swipe and touch.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Finger
{
	public static void Tap(string path)
	{
		Vector2? p = PointOf(path);
		if (!p.HasValue)
			return;
		Input.FingerDown(p.Value);
		Frame();
		Input.FingerUp();
		Frame();
		Frame();
	}

	public static void Hold(string path)
	{
		Vector2? p = PointOf(path);
		if (!p.HasValue)
			return;
		Input.FingerDown(p.Value);
		Frame();
		Frame();
	}

	public static void Release(string path)
	{
		Input.FingerUp();
		Frame();
		Frame();
	}

	public static void TouchScreen()
	{
		Input.FingerDown(new Vector2(2f, 2f));
		Frame();
		Input.FingerUp();
		Frame();
		Frame();
	}

	public static void Swipe(string direction)
	{
		Vector2 d;
		switch (direction.ToLowerInvariant())
		{
			case "up": d = new Vector2(0f, 1f); break;
			case "down": d = new Vector2(0f, -1f); break;
			case "left": d = new Vector2(-1f, 0f); break;
			case "right": d = new Vector2(1f, 0f); break;
			case "upleft": d = new Vector2(-0.7071f, 0.7071f); break;
			case "upright": d = new Vector2(0.7071f, 0.7071f); break;
			case "downleft": d = new Vector2(-0.7071f, -0.7071f); break;
			case "downright": d = new Vector2(0.7071f, -0.7071f); break;
			default: Console.WriteLine("unknown swipe direction: " + direction); return;
		}
		Vector2 start = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f) - d * 100f;
		Input.FingerDown(start);
		Frame();
		for (int i = 1; i <= 4; i++)
		{
			Input.FingerMove(start + d * (50f * i));
			Frame();
		}
		Input.FingerUp();
		Frame();
		Frame();
	}

	static void Frame() { EngineHost.Step(EngineHost.FrameTime); }

	// The screen point where a finger hits the object at this scene path, through the camera that shows it.
	static Vector2? PointOf(string path)
	{
		GameObject go = Find(path);
		Vector2 point;
		if (go != null && UIManager.FindScreenPoint(go, out point))
			return point;
		Console.WriteLine(go == null ? "nothing at " + path : "not on screen: " + path);
		return null;
	}

	// The object at a scene path ("root/child/child"): the first shown one. Where shown objects share a path (a flag of the map, a row of
	// a list), a label's text in brackets after the path picks the one that shows it: "UICamera/FlagBattle(Clone)[Battle2]"; where they
	// show no label, "#N" after the path picks the N-th shown one: "WorldMapUIController/Waypoints/MapWaypointButton(Clone)#2".
	public static GameObject Find(string path)
	{
		int index = 0;
		int hash = path.LastIndexOf('#');
		if (hash > 0 && int.TryParse(path.Substring(hash + 1), out index))
			path = path.Substring(0, hash);
		string text = null;
		int open = path.LastIndexOf('[');
		if (open > 0 && path.EndsWith("]"))
		{
			text = path.Substring(open + 1, path.Length - open - 2);
			path = path.Substring(0, open);
		}
		string[] names = path.Trim('/').Split('/');
		List<Transform> found = new List<Transform>();
		foreach (GameObject root in EngineHost.RootObjects())
			if (root.name == names[0] && root.activeInHierarchy)
				found.Add(root.transform);
		for (int i = 1; i < names.Length; i++)
		{
			List<Transform> next = new List<Transform>();
			foreach (Transform t in found)
				foreach (Transform child in t)
					if (child.name == names[i] && child.gameObject.activeInHierarchy)
						next.Add(child);
			found = next;
		}
		if (index > 0)
			return index <= found.Count ? found[index - 1].gameObject : null;
		foreach (Transform t in found)
		{
			if (text == null)
				return t.gameObject;
			foreach (SpriteText label in t.GetComponentsInChildren<SpriteText>())
				if (label.PlainText == text)
					return t.gameObject;
		}
		return null;
	}
}
