// The host's part: the fight's prefabs that the data names: a fighter's body with its nodes by name, the weapon, shield and
// helmet, the blob shadow, the blood pool, the effects, the perk icon and the full-screen texture of the HUD's fades and flashes.
using UnityEngine;

public static partial class Prefabs
{
	static void Fight()
	{
		Register("Model_Body", ModelBody);
		Register("Model_Weapon", delegate { return Hand("Model_Weapon"); });
		Register("Model_Shield", delegate { return Hand("Model_Shield"); });
		Register("Model_Helmet", delegate { return Piece("Model_Helmet"); });
		Register("BlobShadow", delegate { GameObject go = Piece("BlobShadow"); go.AddComponent<BlobShadow>(); return go; });
		Register("BloodPool", delegate { return Effect("BloodPool"); });
		Register("Effect", delegate { return Effect("Effect"); });
		Register("PerkIcon", delegate { GameObject go = new GameObject("PerkIcon"); go.AddComponent<PackedSprite>(); return go; });
		Register("ScreenTexture", delegate { GameObject go = new GameObject("ScreenTexture"); go.AddComponent<GUITexture>(); return go; });
	}

	// A fighter's body: the nodes the fight finds by name (ModelSpawner, the controllers and their effects).
	static GameObject ModelBody()
	{
		GameObject root = new GameObject("Model_Body");
		Node(root, "body").AddComponent<MeshRenderer>().material = DecalMaterial();
		GameObject rootM = Node(root, "Root_M", 0f, 1f, 0f);
		GameObject back = Node(rootM, "BackA_M", 0f, 0.4f, 0f);
		GameObject helmet = Node(back, "pos_helmet", 0f, 0.5f, 0f);
		Node(helmet, "gore_head_decapt");
		Node(back, "gore_neck_break", 0f, 0.4f, 0f);
		Node(back, "pos_bloodGore", 0f, 0.4f, 0f);
		Node(back, "BloodSpawner", 0f, 0.2f, 0.1f);
		Node(back, "pos_L_hand", -0.4f, 0f, 0.2f);
		Node(back, "pos_R_hand", 0.4f, 0f, 0.2f);
		Node(rootM, "Ankle_L", -0.15f, -0.9f, 0f);
		Node(rootM, "Ankle_R", 0.15f, -0.9f, 0f);
		Node(root, "pos_L_item", -0.5f, 0f, 0.3f);
		Node(root, "pos_R_item", 0.5f, 0f, 0.3f);
		Node(root, "pos_bloodPool");
		return root;
	}

	// The fighters' skin shader: its blood decal (_DecalMap) the fight sets as the wounds grow.
	static Material DecalMaterial()
	{
		Material material = new Material((Shader)null);
		material.SetTexture("_DecalMap", null);
		return material;
	}

	// A weapon or shield: a renderer (its blood decal) and the spawners and trail ends found in the hand.
	static GameObject Hand(string name)
	{
		GameObject root = Piece(name);
		Node(root, "SparkSpawner", 0f, 0.3f, 0f);
		Node(root, "ParrySpawner", 0f, 0.5f, 0f);
		Node(root, "WeaponTrailBase", 0f, 0.2f, 0f);
		Node(root, "WeaponTrailEdge", 0f, 0.9f, 0f);
		return root;
	}

	static GameObject Piece(string name)
	{
		GameObject root = new GameObject(name);
		root.AddComponent<MeshRenderer>().material = new Material((Shader)null);
		return root;
	}

	// An effect: a particle system and a renderer.
	static GameObject Effect(string name)
	{
		GameObject root = Piece(name);
		root.AddComponent<ParticleSystem>();
		return root;
	}

	static GameObject Node(GameObject parent, string name, float x = 0f, float y = 0f, float z = 0f)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		go.transform.localPosition = new Vector3(x, y, z);
		return go;
	}
}
