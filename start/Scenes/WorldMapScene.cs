// The host's part: the WorldMap scene (GameManager.SCENE_WORLD_MAP). The map camera (Camera.main with WorldMapCameraController) over
// the ground where the events stand, the UI camera the flags hang on, "WorldMapController" (flags, info panels, caravan),
// "WorldMapUIController" (the HUD: currencies, level, counters and the buttons to options, store, stats, currencies, daily bonus,
// achievements), the options screen (hidden until shown) and "Quest_panel" (looked up by the tutorial).
using UnityEngine;

public static partial class Scenes
{
	static void WorldMap()
	{
		Camera main = MainCamera();
		// The camera sits 52 units up and pitched 60 degrees down, so it looks forward along +z at
		// the ground where the events stand.
		main.transform.position = new Vector3(24f, 52f, -12f);
		main.transform.rotation = Quaternion.Euler(60f, 0f, 0f);
		WorldMapCameraController cameraController = main.gameObject.AddComponent<WorldMapCameraController>();
		// The bounds form a box 60 wide in x and flat in y and z, centred on x 30 at the camera's
		// own height and depth. Its x span runs from 0 to 60, and the starting x of 24 lies inside
		// it.
		cameraController._worldBoundsCenter = new Vector3(30f, 52f, -12f);
		cameraController._worldBoundsSize = new Vector3(60f, 0f, 0f);
		Camera ui = UICamera();
		UIManager();

		// The options screen is built before the map controller and the HUD because both of them
		// receive this same OptionsController instance.
		OptionsController options = Options();

		WorldMapController map = Child(null, "WorldMapController", Vector3.zero).AddComponent<WorldMapController>();
		map._uiCamera = ui;
		map._cameraController = cameraController;
		map._optionsController = options;
		// The two anchors sit 1.4 to either side of the UI camera's centre and 25 in front of it,
		// so the flags hang in the UI camera's view rather than the map camera's.
		map._leftAnchor = Child(ui.transform, "AnchorMapLeft", new Vector3(-1.4f, 0f, 25f)).transform;
		map._rightAnchor = Child(ui.transform, "AnchorMapRight", new Vector3(1.4f, 0f, 25f)).transform;
		// in MapEventType order: Battle, Comics, Caravan, Boss, SideBattle
		map._infoPrefabs = new GameObject[]
		{
			Asset<GameObject>(Prefabs.InfoBattle), Asset<GameObject>(Prefabs.InfoComics), Asset<GameObject>(Prefabs.InfoCaravan),
			Asset<GameObject>(Prefabs.InfoBoss), Asset<GameObject>(Prefabs.InfoSideBattle)
		};
		map._traceLinePrefab = Asset<GameObject>(Prefabs.MapTraceLine);
		map._caravanPopupTitle = "caravanPopupTitle";
		map._caravanPopupDesc = "caravanPopupDesc";
		// The star colours run bronze, silver and gold as RGB values. Unfinished battles are white
		// in the current act and gray in a later one.
		map._oneStarColor = new Color(0.8f, 0.5f, 0.2f, 1f);
		map._twoStarColor = new Color(0.75f, 0.75f, 0.75f, 1f);
		map._threeStarColor = new Color(1f, 0.85f, 0f, 1f);
		map._unfinishedSameActBattleColor = Color.white;
		map._unfinishedForwardActBattleColor = Color.gray;
		map._auraColor = Color.yellow;
		map._caravanAuraColor = Color.green;

		// The HUD gets the same options instance as the map controller, so both open one shared
		// screen.
		WorldMapHud(options);
		MapScenery();
		WelcomeBackScreen();

		QuestPanel();
	}

	static void WorldMapHud(OptionsController options)
	{
		// The HUD root sits at z 10, and its parts are placed relative to it.
		WorldMapUIController hud = Child(null, "WorldMapUIController", new Vector3(0f, 0f, 10f)).AddComponent<WorldMapUIController>();
		Transform t = hud.transform;
		hud._optionsController = options;
		hud._addSoftCurrencyItem = Asset<ItemData>("CurrencyPackSC");
		hud._addHardCurrencyItem = Asset<ItemData>("CurrencyPackHC");
		hud._storeOfferData = Asset<StoreOfferBannersData>("StoreOfferBanners");
		// in front of the HUD and the flags: the tutorials lock the map with it
		hud._inputBlocker = Collider(Child(t, "InputBlocker", new Vector3(0f, 0f, -5f)), 4f);
		// The blocker starts disabled, so taps reach the map and the HUD until a tutorial turns it
		// on.
		hud._inputBlocker.enabled = false;

		// The HUD reads its labels, bars and buttons through this one UIComponents object, so each
		// field below must be set on c before the scene runs.
		WorldMapUIController.UIComponents c = new WorldMapUIController.UIComponents();
		hud._uiComponents = c;
		// The top row holds level, XP and currencies at y 0.9. The counters row mirrors it at y
		// -0.9.
		Transform top = Child(t, "Top", new Vector3(0f, 0.9f, 0f)).transform;
		c._lblLevel = Label(top, "LblLevel", new Vector3(-1.3f, 0f, 0f), "");
		c._lblXpAmount = Label(top, "LblXp", new Vector3(-1.1f, 0f, 0f), "");
		// The XP bar shares the XP label's x of -1.1 and sits 0.05 below it.
		c._xpProgressBar = Child(top, "XpBar", new Vector3(-1.1f, -0.05f, 0f)).AddComponent<UIProgressBar>();
		c._lblSoftCurrency = Label(top, "LblSoftCurrency", new Vector3(0.6f, 0f, 0f), "");
		c._lblHardCurrency = Label(top, "LblHardCurrency", new Vector3(1.1f, 0f, 0f), "");
		Transform counters = Child(t, "Counters", new Vector3(0f, -0.9f, 0f)).transform;
		c._lblTotalBattles = Label(counters, "LblBattles", new Vector3(-0.6f, 0f, 0f), "");
		c._lblOneStarMastery = Label(counters, "LblOneStar", new Vector3(-0.3f, 0f, 0f), "");
		c._lblTwoStarsMastery = Label(counters, "LblTwoStars", new Vector3(0f, 0f, 0f), "");
		c._lblThreeStarsMastery = Label(counters, "LblThreeStars", new Vector3(0.3f, 0f, 0f), "");

		// the buttons call the controller's handlers by name
		Transform left = Child(t, "AnchorLeft", new Vector3(-1.3f, 0f, 0f)).transform;
		// The left column steps down by 0.2, from y 0.6 to y 0. These buttons are not kept in the
		// components because the HUD only needs their handlers.
		Button(left, "ButtonOptions", new Vector3(0f, 0.6f, 0f), hud, "OnShowOptionsDown");
		Button(left, "ButtonStats", new Vector3(0f, 0.4f, 0f), hud, "OnPlayerStatsDown");
		Button(left, "ButtonAchievements", new Vector3(0f, 0.2f, 0f), hud, "OnAchievementsDown");
		Button(left, "ButtonDailyBonus", new Vector3(0f, 0f, 0f), hud, "OnDailyBonusDown");
		Transform right = Child(t, "AnchorRight", new Vector3(1.3f, 0f, 0f)).transform;
		// Of the six right-hand buttons, only the store and friends buttons are stored in the
		// components. The column runs from y 0.6 down to -0.4.
		c._storeBtn = Button(right, "ButtonStore", new Vector3(0f, 0.6f, 0f), hud, "OnStoreDown").gameObject;
		Button(right, "ButtonAddHC", new Vector3(0f, 0.4f, 0f), hud, "OnAddHCDown");
		Button(right, "ButtonAddSC", new Vector3(0f, 0.2f, 0f), hud, "OnAddSCDown");
		c._friendsBtn = Button(right, "ButtonFriends", new Vector3(0f, 0f, 0f), hud, "OnFriendsDown").gameObject;
		Button(right, "ButtonOffers", new Vector3(0f, -0.2f, 0f), hud, "TapJoyShowOffers");
		Button(right, "ButtonMoreGames", new Vector3(0f, -0.4f, 0f), hud, "PlayHavenMoreGames");
		// The badge sits at y 0.45, just above the stats button at 0.4 and slightly right of it.
		// It is kept as a one-element array.
		c._statsPointsAvaliable = new GameObject[] { Sprite<SimpleSprite>(left, "StatPointsBadge", new Vector3(0.05f, 0.45f, -0.1f)).gameObject };

		// the store badges (gift, new sale, new item) go on these anchors when there is one to show
		c._storeBadges = new WorldMapUIController.UIComponents.StoreBadges();
		// The three badge anchors share x -0.15 and step down by 0.15, from y 0.6 to 0.3.
		c._storeBadges._anchor = new Transform[] { Child(right, "Badge1", new Vector3(-0.15f, 0.6f, 0f)).transform,
			Child(right, "Badge2", new Vector3(-0.15f, 0.45f, 0f)).transform, Child(right, "Badge3", new Vector3(-0.15f, 0.3f, 0f)).transform };
		c._storeBadges._giftPrefab = Asset<GameObject>(Prefabs.BadgeGift);
		c._storeBadges._newSalePrefab = Asset<GameObject>(Prefabs.BadgeNewSale);
		c._storeBadges._newItemPrefab = Asset<GameObject>(Prefabs.BadgeNewItem);

		// one waypoint button for each act, centred on the bar
		c._btnWaypointPrefab = Asset<GameObject>(Prefabs.MapWaypointButton);
		c._btnWaypointAnchor = Child(t, "Waypoints", new Vector3(0f, -0.75f, 0f)).transform;
		// The waypoint x values of 15 and 45 are the midpoints of the two halves of the camera's 0
		// to 60 span: 60 / 4 = 15 and 3 × 15 = 45.
		c._mapWaypoints = new Vector3[] { new Vector3(15f, 0f, 18f), new Vector3(45f, 0f, 18f) };
	}

	// The options screen, hidden until the HUD shows it: the tabs, the settings' toggles and the content of each tab.
	static OptionsController Options()
	{
		// The options root sits at z 2, and every tab, panel and button below is parented under
		// it.
		GameObject root = Child(null, "Options", new Vector3(0f, 0f, 2f));
		Transform t = root.transform;
		OptionsController options = root.AddComponent<OptionsController>();
		options._settingList = Child(t, "List", Vector3.zero);
		options._settingList.AddComponent<UIScrollList>();
		options._settingsButton = Tab(t, "TabSettings", 0);
		options._helpButton = Tab(t, "TabHelp", 1);
		options._comboButton = Tab(t, "TabCombo", 2);
		options._potionsButton = Tab(t, "TabPotions", 3);
		options._perksButton = Tab(t, "TabPerks", 4);
		options._creditsButton = Tab(t, "TabCredits", 5);
		options._aboutButton = Tab(t, "TabAbout", 6);
		// The OK button is built with no target or method name, unlike the HUD buttons.
		options._okButton = Button(t, "ButtonOk", new Vector3(1.2f, 0.8f, -0.1f), null, null);
		options._settingsPannelContent = TabContent(t, "Settings");
		Transform settings = options._settingsPannelContent.transform;
		// Each Toggle call returns the button and, through out, writes the matching image field of
		// the controller directly.
		options._bgMusicButton = Toggle(settings, "ButtonMusic", 0, out options._bgMusicImage);
		options._crowdButton = Toggle(settings, "ButtonCrowd", 1, out options._crowdImage);
		options._soundButton = Toggle(settings, "ButtonSound", 2, out options._soundImage);
		options._intermissionButton = Toggle(settings, "ButtonIntermission", 3, out options._intermissionImage);
		options._gameButton = Toggle(settings, "ButtonGame", 4, out options._gameImage);
		options._communityButton = Toggle(settings, "ButtonCommunity", 5, out options._communityImage);
		options._friendsButton = Toggle(settings, "ButtonFriends", 6, out options._friendsImage);
		// Violence gets only an on/off image, with no button of its own.
		options._violenceImage = ToggleImage(settings, "ImageViolence");
		options._moreGamesButton = Button(settings, "ButtonMoreGames", new Vector3(0.6f, 0.3f, -0.1f), null, null);
		options._appRateButton = Button(settings, "ButtonAppRate", new Vector3(0.6f, 0.1f, -0.1f), null, null);
		options._helpPannelContent = TabContent(t, "Help");
		options._creditsPannelContent = TabContent(t, "Credits");
		options._aboutPannelContent = TabContent(t, "About");
		options._comboContent = TabContent(t, "Combo");
		options._potionsContent = TabContent(t, "Potions");
		options._morePotionsButton = Button(options._potionsContent.transform, "ButtonMorePotions", new Vector3(0f, -0.3f, -0.1f), null, null);
		options._perksContent = TabContent(t, "Perks");
		options._onTextId = "optionsOn";
		options._offTextId = "optionsOff";
		// This runs after every panel field is assigned.
		OptionsContent(options);
		// The root is deactivated only after everything is attached, so the whole tree, including
		// what OptionsContent added, starts hidden with it.
		root.SetActive(false);
		return options;
	}

	/// <summary>
	/// A tab's y is 0.6 - index × 0.15: index 0 gives 0.6 and index 6 gives -0.3, so the seven tabs
	/// form a column on the left at x -1.2.
	/// </summary>
	static UIRadioBtn Tab(Transform parent, string name, int index)
	{
		GameObject go = Child(parent, name, new Vector3(-1.2f, 0.6f - index * 0.15f, -0.1f));
		// The collider is added before the radio button, on the same object.
		Collider(go, 0.1f);
		return go.AddComponent<UIRadioBtn>();
	}

	/// <summary>
	/// Each content panel sits 0.05 in front of the options root. All panels share one position, so
	/// which one shows depends on what is active.
	/// </summary>
	static GameObject TabContent(Transform parent, string name)
	{
		GameObject content = Child(parent, name, new Vector3(0f, 0f, -0.05f));
		content.AddComponent<UIListItemContainer>();
		return content;
	}

	static UIButton Toggle(Transform parent, string name, int index, out PackedSprite image)
	{
		// A toggle's y is 0.5 - index × 0.15: index 0 gives 0.5 and index 6 gives -0.4, so the
		// seven toggles form a column at x -0.3.
		UIButton button = Button(parent, name, new Vector3(-0.3f, 0.5f - index * 0.15f, -0.1f), null, null);
		// The image is a child of the button, so it moves and hides with it.
		image = ToggleImage(button.transform, "Image");
		return button;
	}

	// The on/off picture of a setting, with its "on"/"off" text.
	static PackedSprite ToggleImage(Transform parent, string name)
	{
		PackedSprite image = Prefabs.Sprite(parent, name, 0.1f, "On", "Off");
		// The label is a child of the sprite and starts with empty text.
		Label(image.transform, "Label", Vector3.zero, "");
		return image;
	}
}
