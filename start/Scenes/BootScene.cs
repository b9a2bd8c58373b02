// The host's part: the Boot scene (GameManager.SCENE_BOOT). The game's managers, which live on (DontDestroyOnLoad) into every screen:
// the root "GameManager" with GameManager first and the managers beside it, the popup and window managers, the ads wrapper, and
// "AppManager", whose version check starts the game (GameManager.StartGame).
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
	static void Boot()
	{
		UICamera();
		UIManager();
		BootScreen();

		// the root is built inactive and activated last, when its fields are set and AppManager is live
		GameObject root = new GameObject("GameManager");
		root.SetActive(false);
		GameManager game = root.AddComponent<GameManager>();
		game._playerDataBase = Asset<PlayerDataBase>("PlayerDataBase");
		List<ItemDataList> items = new List<ItemDataList>();
		List<ItemDataList> subscriptions = new List<ItemDataList>();
		foreach (ItemDataList list in Assets<ItemDataList>())
			(IsSubscriptionList(list) ? subscriptions : items).Add(list);
		game._itemDataLists = items.ToArray();
		game._subscriptionDataLists = subscriptions.ToArray();
		game._offerDataLists = Assets<OfferDataList>();
		RatemeData[] rateme = Assets<RatemeData>();
		game._ratemeData = rateme.Length > 0 ? rateme[0] : null;
		game._qualitySettingsConfig = Asset<QualitySettingsConfig>("QualitySettings");
		game._worldMapMusic = Asset<BGMData>("WorldMapMusic");
		game._GGNCollection = Collection(root.transform, "GGNCollection", "ButtonVIP", Vector3.zero);
		// on the map's left anchor, below the daily bonus
		game._ALVEVELCollection = Collection(root.transform, "ALVEVELCollection", "ButtonALVEVEL", new Vector3(0f, -0.2f, 0f));
		game._initialSoftCurrency = 500;
		game._initialHardCurrency = 10;
		game._softCurrencyValueToRestore = 0;
		game._hardCurrencyValueToRestore = 0;
		game._enableAutoStoreBoss = true;
		game._enableAutoStoreFrequency = true;
		game._storeOpeningFrequency = 5;

		root.AddComponent<FlurryManager>();
		WorldMapManager worldMap = root.AddComponent<WorldMapManager>();
		worldMap._worldMapActGroupData = Asset<WorldMapActGroupData>("WorldMap");
		worldMap._caravanMinutesInterval = 60;
		QuestsManager quests = root.AddComponent<QuestsManager>();
		quests._quests = Asset<QuestsDataList>("Quests");
		quests._maxStoryQuests = 3;
		quests._maxRandomQuests = 3;
		quests._randomQuestMinutesDuration = 1440;
		// the bonus for clearing a whole group of challenges, rolled between these
		quests._minRandomQuestGroupReward = new Reward { _xp = 50, _hardCurrency = 1 };
		quests._maxRandomQuestGroupReward = new Reward { _xp = 150, _hardCurrency = 3 };
		AchievementsManager achievements = root.AddComponent<AchievementsManager>();
		AchievementsManagerData achievementsData = Asset<AchievementsManagerData>("Achievements");
		achievements._achievSpecialAttackData = achievementsData._achievSpecialAttackData;
		achievements._achievLastAttackData = achievementsData._achievLastAttackData;
		achievements._achievFightStyleVictoryData = achievementsData._achievFightStyleVictoryData;
		achievements._achievDefeatEnemyData = achievementsData._achievDefeatEnemyData;
		achievements._achievLevelUpData = achievementsData._achievLevelUpData;
		achievements._leaderboardTable = achievementsData._leaderboardTable;
		TutorialManager tutorial = root.AddComponent<TutorialManager>();
		TutorialManagerData tutorialData = Asset<TutorialManagerData>("TutorialManager");
		tutorial._enableTutorial = tutorialData._enableTutorial;
		tutorial._tutorialPotion = tutorialData._tutorialPotion;
		tutorial._tutorialData = tutorialData._tutorialData;
		BuyHelperFactory buy = root.AddComponent<BuyHelperFactory>();
		buy._yes = "buttonYes";
		buy._no = "buttonNo";
		buy._remotePurchaseSuccessfulTitleTextId = "storeRemotePurchaseSuccessfulTitle";
		buy._remotePurchaseSuccessfulTextId = "storeRemotePurchaseSuccessful";
		buy._remotePurchaseFailTitleTextId = "storeRemotePurchaseFailTitle";
		buy._remotePurchaseFailTextId = "storeRemotePurchaseFail";
		buy._buyConfirmationTitleTextId = "storeBuyConfirmationTitle";
		buy._buyConfirmationTextId = "storeBuyConfirmation";
		buy._buyConfirmationGenericTextId = "storeBuyConfirmationGeneric";
		buy._softCurrencyNeededTextId = "storeSoftCurrencyNeeded";
		buy._hardCurrencyNeededTextId = "storeHardCurrencyNeeded";
		buy._currencySugestionTitleTextId = "storeCurrencySugestionTitle";
		buy._currencySugestionTextId = "storeCurrencySugestion";
		root.AddComponent<RemotePurchase>();
		root.AddComponent<WelcomeBackManager>()._dailyBonusDatabase = Asset<DailyBonusDatabase>("DailyBonus");
		root.AddComponent<EtceteraManagerWrapper>();
		root.AddComponent<Etcetera2ManagerWrapper>();

		new GameObject("PlayHavenManagerWrapper").AddComponent<PlayHavenManagerWrapper>();
		PopupManager popups = new GameObject("PopupManager").AddComponent<PopupManager>();
		popups._ok = "buttonOk";
		popups._cancel = "buttonNo";
		popups._popupPrefabs = new PopupManager.Popups[(int)PopupManager.PopupType.NumberOfPopupTypes];
		for (int i = 0; i < popups._popupPrefabs.Length; i++)
		{
			popups._popupPrefabs[i] = new PopupManager.Popups();
			popups._popupPrefabs[i]._comment = ((PopupManager.PopupType)i).ToString();
			popups._popupPrefabs[i]._popupWindow = Asset<GameObject>(Prefabs.PopupOf((PopupManager.PopupType)i));
		}
		Child(null, "WindowManager", Vector3.zero).AddComponent<WindowManager>();
		new GameObject("AppManager").AddComponent<AppManager>();

		root.SetActive(true);
	}

	// A list holds subscriptions when its items are ItemSubscription.
	static bool IsSubscriptionList(ItemDataList list)
	{
		return list.Items != null && list.Items.Length > 0 && list.Items[0] is ItemSubscription;
	}

	// A hidden holder of a template button that a screen clones by its name, at the button's place on the screen's anchor.
	static GameObject Collection(Transform parent, string name, string buttonName, Vector3 place)
	{
		GameObject collection = Child(parent, name, Vector3.zero);
		collection.layer = UILayer;
		Button(collection.transform, buttonName, place, null, null);
		collection.SetActive(false);
		return collection;
	}
}
