// The host's part: the PlayerStats scene (GameManager.SCENE_PLAYER_STATS). "StatsController" (the player-stats screen): the level, XP,
// currencies, HP, attack, stamina and the points to spend, a button to add a point to each stat, back and store, and the perk slots
// that open the perks overlay (Prefabs.PerksOverlay).
using UnityEngine;

public static partial class Scenes
{
	static void PlayerStats()
	{
		MainCamera();
		UICamera();
		UIManager();

		StatsController stats = Child(null, "StatsController", new Vector3(0f, 0f, 10f)).AddComponent<StatsController>();
		Transform t = stats.transform;
		Transform top = Child(t, "Top", new Vector3(0f, 0.9f, 0f)).transform;
		stats._lblLevel = Label(top, "LblLevel", new Vector3(-1.3f, 0f, 0f), "");
		stats._lblXpAmount = Label(top, "LblXp", new Vector3(-1.1f, 0f, 0f), "");
		stats._xpProgressBar = Child(top, "XpBar", new Vector3(-1.1f, -0.05f, 0f)).AddComponent<UIProgressBar>();
		stats._lblSoftCurrency = Label(top, "LblSoftCurrency", new Vector3(0.6f, 0f, 0f), "");
		stats._lblHardCurrency = Label(top, "LblHardCurrency", new Vector3(1.1f, 0f, 0f), "");

		Transform points = Child(t, "Stats", new Vector3(-0.5f, 0.3f, 0f)).transform;
		stats._lblHp = Label(points, "LblHp", new Vector3(0f, 0.2f, 0f), "");
		stats._btnAddHp = Button(points, "ButtonAddHp", new Vector3(0.3f, 0.2f, 0f), null, null);
		stats._lblAttack = Label(points, "LblAttack", new Vector3(0f, 0f, 0f), "");
		stats._btnAddAttack = Button(points, "ButtonAddAttack", new Vector3(0.3f, 0f, 0f), null, null);
		stats._lblStamina = Label(points, "LblStamina", new Vector3(0f, -0.2f, 0f), "");
		stats._btnAddStamina = Button(points, "ButtonAddStamina", new Vector3(0.3f, -0.2f, 0f), null, null);
		stats._lblStatPoints = Label(points, "LblStatPoints", new Vector3(0f, -0.4f, 0f), "");

		stats._btnBack = Button(t, "ButtonBack", new Vector3(-1.3f, 0.7f, 0f), null, null);
		stats._btnStore = Button(t, "ButtonStore", new Vector3(1.3f, 0.7f, 0f), null, null);

		stats._perksOverlayPrefab = Asset<GameObject>(Prefabs.PerksOverlay);
		Transform slots = Child(t, "PerkSlots", new Vector3(0f, -0.6f, 0f)).transform;
		stats._perkSlots = new PerkFrameController[Prefabs.PerkSlots];
		for (int i = 0; i < stats._perkSlots.Length; i++)
			stats._perkSlots[i] = Prefabs.PerkFrame(slots, "Slot" + i, new Vector3(-0.3f + 0.3f * i, 0f, 0f), false);
	}
}
