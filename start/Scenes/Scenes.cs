// The host's part: the scenes, built in code in their plainest form (the objects, names, tags, components and fields the game looks up).
// One file a scene (BootScene.cs, WorldMapScene.cs, ...), each a part of this class registered in Register(); this file holds the
// small builders they share: the cameras, the UI manager, buttons, labels and panels, and the loaded assets by name or type.
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public static partial class Scenes
{
	/// <summary>
	/// The scene the game opens first.
	/// </summary>
	public const string First = GameManager.SCENE_BOOT;

	// the layer the UI camera sees (flags, panels, buttons); the main camera sees the others
	public const int UILayer = 8;

	public static void Register()
	{
		EngineHost.RegisterScene(GameManager.SCENE_BOOT, Boot);
		EngineHost.RegisterScene(GameManager.SCENE_WORLD_MAP, WorldMap);
		EngineHost.RegisterScene(GameManager.SCENE_COMIC, Comic);
		EngineHost.RegisterScene(GameManager.SCENE_COMBAT, Combat);
		EngineHost.RegisterScene(GameManager.SCENE_STORE, Store);
		EngineHost.RegisterScene(GameManager.SCENE_PLAYER_STATS, PlayerStats);
	}

	// The 3D camera (Camera.main), tagged "MainCamera".
	public static Camera MainCamera()
	{
		GameObject go = new GameObject("Main Camera");
		go.tag = "MainCamera";
		Camera camera = go.AddComponent<Camera>();
		camera.depth = 0f;
		// All layers but the UI layer: 1 << 8 is 256, and ~256 clears only that bit. UI objects
		// are then drawn once, by the UI camera alone.
		camera.cullingMask = ~(1 << UILayer);
		return camera;
	}

	// The UI camera: orthographic, tagged "UICamera", on the UI layer and drawn over the main camera.
	public static Camera UICamera()
	{
		GameObject go = new GameObject("UICamera");
		go.tag = "UICamera";
		go.layer = UILayer;
		Camera camera = go.AddComponent<Camera>();
		camera.orthographic = true;
		// Half the view height is 1 unit, so the view spans y -1 to 1. That is why the store's top
		// row sits at y 0.9.
		camera.orthographicSize = 1f;
		// Roots made by Child sit at z 10 (as StoreMain does), which lies inside 0.3 to 100.
		camera.nearClipPlane = 0.3f;
		camera.farClipPlane = 100f;
		// This is higher than the main camera's depth of 0, so the UI is drawn after the scene and
		// on top of it.
		camera.depth = 10f;
		camera.cullingMask = 1 << UILayer;
		return camera;
	}

	// The UI toolkit's manager, which turns touches into control events.
	public static UIManager UIManager()
	{
		return new GameObject("UIManager").AddComponent<UIManager>();
	}

	// An object under a parent (or a root), on its parent's layer (a root on the UI layer).
	public static GameObject Child(Transform parent, string name, Vector3 localPosition)
	{
		GameObject go = new GameObject(name);
		// Inheriting the parent's layer keeps a whole tree visible to the same camera.
		go.layer = parent != null ? parent.gameObject.layer : UILayer;
		// The parent is set before the local position. Assigning transform.parent keeps the world
		// position, so the other order would shift the object by its parent's offset.
		go.transform.parent = parent;
		go.transform.localPosition = localPosition;
		return go;
	}

	// A sprite button with a collider; on a tap it calls the script's method by name (when given).
	public static UIButton Button(Transform parent, string name, Vector3 localPosition, MonoBehaviour script, string method)
	{
		GameObject go = Child(parent, name, localPosition);
		// The collider is the same size as the button (0.1), so a touch hits exactly its area.
		Collider(go, 0.1f);
		UIButton button = go.AddComponent<UIButton>();
		button.width = 0.1f;
		button.height = 0.1f;
		button.scriptWithMethodToInvoke = script;
		// A null method is stored as an empty name, as for the store's filter background, which
		// has no target.
		button.methodToInvoke = method ?? "";
		return button;
	}

	// A button made of a 3D object, with a collider.
	public static UIButton3D Button3D(Transform parent, string name, Vector3 localPosition)
	{
		GameObject go = Child(parent, name, localPosition);
		Collider(go, 0.1f);
		return go.AddComponent<UIButton3D>();
	}

	public static BoxCollider Collider(GameObject go, float size)
	{
		BoxCollider collider = go.AddComponent<BoxCollider>();
		// The box is square in x and y and only 0.01 deep.
		collider.size = new Vector3(size, size, 0.01f);
		return collider;
	}

	// A text label.
	public static SpriteText Label(Transform parent, string name, Vector3 localPosition, string text)
	{
		SpriteText label = Child(parent, name, localPosition).AddComponent<SpriteText>();
		label.text = text ?? "";
		return label;
	}

	// A sprite, with the material its texture goes on.
	public static T Sprite<T>(Transform parent, string name, Vector3 localPosition) where T : SpriteRoot
	{
		T sprite = Child(parent, name, localPosition).AddComponent<T>();
		sprite.GetComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
		return sprite;
	}

	// A plain panel of controls.
	public static UIPanel Panel(Transform parent, string name, Vector3 localPosition)
	{
		return Child(parent, name, localPosition).AddComponent<UIPanel>();
	}

	// The loaded asset (src/Data or a prefab) of that name and type.
	public static T Asset<T>(string name) where T : Object
	{
		T asset = Resources.Load<T>(name);
		// Resources.Load gives null for a missing name. Throwing here stops the scene build and
		// names the type and the asset, instead of leaving a null field to fail later.
		if (asset == null)
			throw new InvalidOperationException("no " + typeof(T).Name + " named " + name + " in src/Data or the prefabs");
		return asset;
	}

	// Every loaded asset of that type.
	public static T[] Assets<T>() where T : Object
	{
		// Only objects already loaded are found, and none gives an empty array. The search is by
		// typeof(T), so every element is a T and Array.Copy's cast never fails.
		Object[] found = Resources.FindObjectsOfTypeAll(typeof(T));
		T[] assets = new T[found.Length];
		Array.Copy(found, assets, found.Length);
		return assets;
	}
}
