// The host's part: the prefabs, built in code in their plainest form and registered by name with Resources, so that the data
// (src/Data) and the scenes can name them. One file an area (WorldMapPrefabs.cs, PopupPrefabs.cs, ...), each a part of this class
// called from Build(). They are built after the data assets are created and before they are filled: a prefab may hold a data
// asset (Scenes.Asset), and a data asset may name a prefab.
using System;
using UnityEngine;

public static partial class Prefabs
{
	public static void Build()
	{
		WorldMap();
		Popups();
		Items();
		Store();
		Fight();
		FightEnd();
		Quests();
		Perks();
		WelcomeBack();
		Tutorials();
	}

	// Builds a prefab (an object tree outside the scene, that Instantiate clones) and registers it under its name.
	public static GameObject Register(string name, Func<GameObject> build)
	{
		GameObject prefab = EngineHost.BuildPrefab(build);
		Resources.Register(name, prefab);
		return prefab;
	}

	// A sprite with named animations, one for each state it shows.
	public static PackedSprite Sprite(Transform parent, string name, float width, params string[] animations)
	{
		PackedSprite sprite = Scenes.Sprite<PackedSprite>(parent, name, Vector3.zero);
		sprite.width = width;
		sprite.height = width;
		sprite.animations = new UVAnimation[animations.Length];
		for (int i = 0; i < animations.Length; i++)
		{
			sprite.animations[i] = new UVAnimation();
			sprite.animations[i].name = animations[i];
		}
		return sprite;
	}
}
