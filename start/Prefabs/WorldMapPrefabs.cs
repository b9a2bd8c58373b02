// The host's part: the world map's prefabs. The flags an event shows in each of its states (named by WorldMapEventViewDataPrefab in
// src/Data/WorldMap), the five info panels WorldMapController opens over a flag (battle, comics, caravan, boss, side battle), the
// dotted line between battles, the HUD's waypoint button and its store badges.
using UnityEngine;

public static partial class Prefabs
{
	public const string InfoBattle = "InfoBattle";
	public const string InfoComics = "InfoComics";
	public const string InfoCaravan = "InfoCaravan";
	public const string InfoBoss = "InfoBoss";
	public const string InfoSideBattle = "InfoSideBattle";
	public const string MapTraceLine = "MapTraceLine";
	public const string MapWaypointButton = "MapWaypointButton";
	public const string BadgeGift = "BadgeGift";
	public const string BadgeNewSale = "BadgeNewSale";
	public const string BadgeNewItem = "BadgeNewItem";

	static void WorldMap()
	{
		// a flag looks the same in every state here (the data names it for each); its sprite's animation shows the state
		Register("FlagBattle", delegate { return Flag("FlagBattle", true); });
		Register("FlagBoss", delegate { return Flag("FlagBoss", true); });
		Register("FlagSideBattle", delegate { return Flag("FlagSideBattle", true); });
		Register("FlagComic", delegate { return Flag("FlagComic", false); });
		Register("FlagCaravan", delegate { return Flag("FlagCaravan", false); });
		Register("FlagActTitle", ActTitle);

		Register(InfoBattle, delegate { return InfoPanel(InfoBattle, true, false); });
		Register(InfoBoss, delegate { return InfoPanel(InfoBoss, true, false); });
		Register(InfoSideBattle, delegate { return InfoPanel(InfoSideBattle, true, true); });
		Register(InfoComics, delegate { return InfoPanel(InfoComics, false, false); });
		Register(InfoCaravan, delegate { return InfoPanel(InfoCaravan, false, false); });

		// where a battle's fighters stand (WorldMapActData.CombatData._combatPostion)
		Register("CombatPositionCenter", delegate { return new GameObject("CombatPositionCenter"); });
		Register(MapTraceLine, delegate
		{
			GameObject line = Scenes.Child(null, MapTraceLine, Vector3.zero);
			line.AddComponent<SimpleSprite>().width = 0.1f;
			line.GetComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
			return line;
		});
		Register(MapWaypointButton, delegate
		{
			UIButton button = Scenes.Button(null, MapWaypointButton, Vector3.zero, null, null);
			WorldMapWaypointButton waypoint = button.gameObject.AddComponent<WorldMapWaypointButton>();
			waypoint._mainSprite = Sprite(button.transform, "Sprite", 0.1f, "Select", "Deselect");
			waypoint._animNameSelect = "Select";
			waypoint._animNameDeselect = "Deselect";
			return button.gameObject;
		});
		// the HUD's store badges; a tap on the gift's or the sale's opens its store category, the new item's the item
		Register(BadgeGift, delegate { return Badge(BadgeGift, "Gift"); });
		Register(BadgeNewSale, delegate { return Badge(BadgeNewSale, "Featured"); });
		Register(BadgeNewItem, delegate { return Badge(BadgeNewItem, null); });
	}

	// A store badge: the offer (ButtonOffer) with its button as the hit area.
	static GameObject Badge(string name, string category)
	{
		UIButton button = Scenes.Button(null, name, Vector3.zero, null, null);
		ButtonOffer offer = button.gameObject.AddComponent<ButtonOffer>();
		offer._hitArea = button;
		offer._promoCategory = category;
		return button.gameObject;
	}

	// A flag: a 3D button with its label (the event's id or title, the caravan's timer), the banner panel that pops up on it,
	// its sprite (animations: disabled, enabled, mastered), the anchors its info panel hangs on and, for battles, the stars.
	static GameObject Flag(string name, bool battle)
	{
		UIButton3D button = Scenes.Button3D(null, name, Vector3.zero);
		Transform t = button.transform;
		Scenes.Label(t, "Label", new Vector3(0f, -0.06f, 0f), "");
		Scenes.Panel(t, "Banner", Vector3.zero);
		Sprite(t, "Sprite", 0.1f, "Disabled", "Enabled", "Mastered");
		WorldMapButtonController controller = button.gameObject.AddComponent<WorldMapButtonController>();
		controller._infoLeftAnchor = Scenes.Child(t, "InfoLeft", new Vector3(-0.08f, 0f, 0f)).transform;
		controller._infoRightAnchor = Scenes.Child(t, "InfoRight", new Vector3(0.08f, 0f, 0f)).transform;
		if (battle)
		{
			controller._starOne = Star(t, "Star1", -0.04f);
			controller._starTwo = Star(t, "Star2", 0f);
			controller._starThree = Star(t, "Star3", 0.04f);
		}
		return button.gameObject;
	}

	static GameObject Star(Transform parent, string name, float x)
	{
		GameObject star = Scenes.Sprite<SimpleSprite>(parent, name, new Vector3(x, 0.06f, 0f)).gameObject;
		star.SetActive(false);
		return star;
	}

	// The act's title on the map (no button): its labels show the act's description.
	static GameObject ActTitle()
	{
		GameObject title = Scenes.Child(null, "FlagActTitle", Vector3.zero);
		title.AddComponent<MultiText>();
		Scenes.Label(title.transform, "Label", Vector3.zero, "");
		return title;
	}

	// An info panel (EventInfoUI on a bistate panel): the enemy's name, rank, threat and fight style for battles, with the reward
	// of a side battle; the title, description and timer for comics and the caravan; the Fight (or play, or collect) button.
	static GameObject InfoPanel(string name, bool battle, bool reward)
	{
		GameObject panel = Scenes.Child(null, name, Vector3.zero);
		Transform t = panel.transform;
		Scenes.Collider(panel, 0.3f);
		panel.AddComponent<UIBistateInteractivePanel>();
		EventInfoUI info = panel.AddComponent<EventInfoUI>();
		info._threat = Scenes.Asset<ThreatLevelData>("ThreatLevels");
		info._background = Sprite(t, "Background", 0.3f, "Open", "Locked");
		info._buttonFight = Scenes.Button3D(t, "ButtonFight", new Vector3(0f, -0.08f, -0.1f));
		info._buttonPlay = Sprite(info._buttonFight.transform, "Play", 0.1f, "Play");
		info._lblLocked = Scenes.Label(t, "LblLocked", new Vector3(0f, -0.08f, -0.05f), "");
		if (battle)
		{
			info._lblBattleNumber = Scenes.Label(t, "LblBattle", new Vector3(0f, 0.1f, -0.05f), "");
			info._lblEnemyName = Scenes.Label(t, "LblEnemyName", new Vector3(0f, 0.06f, -0.05f), "");
			info._lblEnemyRank = Scenes.Label(t, "LblEnemyRank", new Vector3(0f, 0.02f, -0.05f), "");
			info._lblEnemyThreat = Scenes.Label(t, "LblEnemyThreat", new Vector3(0f, -0.02f, -0.05f), "");
			info._iconThreat = Sprite(t, "IconThreat", 0.05f, "Threat");
			info._enemyIcon = Scenes.Child(t, "EnemyIcon", new Vector3(-0.1f, 0.06f, -0.05f)).AddComponent<EnemyIconUI>();
			info._enemyIcon._enemyIcon = Scenes.Sprite<SimpleSprite>(info._enemyIcon.transform, "Icon", Vector3.zero);
			System.Array styles = System.Enum.GetValues(typeof(CombatEnums.FightStyles));
			info._enemyIcon._fightStyleIconList = new EnemyIconUI.FightStyleIcon[styles.Length];
			for (int i = 0; i < styles.Length; i++)
			{
				EnemyIconUI.FightStyleIcon icon = new EnemyIconUI.FightStyleIcon();
				icon._fightStyle = (CombatEnums.FightStyles)styles.GetValue(i);
				icon._iconTexture = new Texture2D(4, 4);
				icon._iconTexture.name = "Icon" + icon._fightStyle;
				info._enemyIcon._fightStyleIconList[i] = icon;
			}
		}
		else
		{
			info._lblTitle = Scenes.Label(t, "LblTitle", new Vector3(0f, 0.08f, -0.05f), "");
			info._lblDescription = Scenes.Label(t, "LblDescription", new Vector3(0f, 0.03f, -0.05f), "");
			info._lblTimer = Scenes.Label(t, "LblTimer", new Vector3(0f, -0.02f, -0.05f), "");
			info._iconItem = Sprite(t, "IconItem", 0.05f, "Ready", "Waiting");
		}
		if (reward)
		{
			info._rewardIconPos = Scenes.Child(t, "Reward", new Vector3(0.1f, 0.06f, -0.05f)).transform;
			info._lblRewardItemName = Scenes.Label(t, "LblReward", new Vector3(0.1f, 0.02f, -0.05f), "");
			info._rewardCheck = Scenes.Sprite<SimpleSprite>(t, "RewardCheck", new Vector3(0.1f, 0.06f, -0.06f)).gameObject;
		}
		return panel;
	}
}
