// The host's part: the fight's end in the Combat scene: "ResultWindows" with the victory,
// defeat and second-chance windows' controllers (the victory window is a child, the others are prefabs WindowManager opens), and
// the pause overlay with its mini store. The overlay starts inactive: its Awake needs the list CombatController.Start gives it.
using UnityEngine;

public static partial class Scenes
{
	static void ResultWindows(GameObject uiCamera)
	{
		FightMotionBlur();

		GameObject go = FightScreen(uiCamera, "ResultWindows", 8f);
		go.AddComponent<ResultWindowsController>()._victoryFeedbackPrefab = Asset<GameObject>(Prefabs.VictoryFeedback);

		SecondChanceWindowController secondChance = go.AddComponent<SecondChanceWindowController>();
		secondChance._secondChanceWindowPrefab = Asset<GameObject>(Prefabs.SecondChanceWindow);
		secondChance._secondChanceTimmer = 10f;
		secondChance._secondChanceOffer = Asset<Offer>("OfferSecondChance");
		secondChance._secondChanceTitleId = "secondChanceTitle";
		secondChance._remotePurchaseSuccessfulTitleTextId = "secondChanceTitle";
		secondChance._remotePurchaseSuccessfulTextId = "secondChancePurchaseSuccessful";
		secondChance._remotePurchaseFailTitleTextId = "storeRemotePurchaseFailTitle";
		secondChance._remotePurchaseFailTextId = "storeRemotePurchaseFail";
		secondChance._remotePurchaseOKTextId = "buttonOk";

		CombatVictoryWindowController victory = go.AddComponent<CombatVictoryWindowController>();
		WindowSettings(victory);
		victory._resultVictoryWindow = VictoryWindow(go, out victory._scrollList);
		victory._itemCardPrefab = Asset<GameObject>(Prefabs.RewardCard);
		victory._xpRewardIconPrefab = Asset<GameObject>("RewardIconXp");
		victory._scRewardIconPrefab = Asset<GameObject>("RewardIconSc");
		victory._hcRewardIconPrefab = Asset<GameObject>("RewardIconHc");
		victory._rewardBoost = Asset<OfferRewardBoost>("OfferRewardBoost");
		victory._boostTitleTextId = "rewardBoostTitle";
		victory._boostDescriptionTextId = "rewardBoostDescription";
		victory._yesId = "buttonYes";
		victory._noId = "buttonNo";

		CombatDefeatWindowController defeat = go.AddComponent<CombatDefeatWindowController>();
		WindowSettings(defeat);
		defeat._resultDefeatWindowPrefab = Asset<GameObject>(Prefabs.ResultDefeatWindow);
		defeat._itemCardPrefab = Asset<GameObject>(Prefabs.ItemCard);
		defeat._consolationPrizeId = "defeatConsolationPrize";
		defeat._potionSugestionItemData = Asset<ItemData>("PackHealthPotions");
		defeat._fallbackSugestionItemData = Asset<ItemData>("TomeStrength");
	}

	// The effects' motion blur (the perfect break's; a restart resets it): the image effect on the main camera, eased in and out
	// by GeneralEffectsController's MotionBlurController, which CombatController.Restart needs there.
	static void FightMotionBlur()
	{
		Camera.main.gameObject.AddComponent<MotionBlur>();
		MotionBlurController blur = GameObject.Find("GeneralEffectsController").AddComponent<MotionBlurController>();
		blur._enableEasing = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.3f, 1f));
		blur._disableEasing = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(0.3f, 0f));
	}

	// What the victory and defeat windows share: the XP bar's and the coins' counting speeds (percent of the reward a second), the level-up window.
	static void WindowSettings(CombatWindowController window)
	{
		window._progressBarSpeed = 100f;
		window._softCurrencySpeed = 100f;
		window._xpTextId = "xpBarSuffix";
		window._levelUpPrefab = Asset<GameObject>(Prefabs.CombatLevelUpWindow);
	}

	// The victory window (found by path): continue, more games, the currencies, the reward cards' list and its arrows, the boost, the XP bar.
	static GameObject VictoryWindow(GameObject resultWindows, out UIScrollList cards)
	{
		GameObject window = FightChild(resultWindows, "ResultVictoryWindow");
		GameObject right = FightChild(window, "AnchoRight", 4f * Unit, 0f, 0f);
		GameObject left = FightChild(window, "AnchorLeft", -4f * Unit, 0f, 0f);
		PackedSprite sprite;
		HudButton(right, "buttonBack", 1f, -3f, out sprite);
		HudButton(left, "buttonMoreGames", -1f, -3f, out sprite);
		FightLabel(right, "coinLabel", "");
		FightLabel(right, "HCLabel", "");
		FightSprite(right, "ScrollArrow");
		FightSprite(left, "ScrollArrow");
		HudButton(FightChild(window, "DoubleReward", 0f, -3f * Unit, 0f), "buttonBoost", 0f, 0f, out sprite);
		GameObject xp = FightChild(window, "iconXP", 0f, 3f * Unit, 0f);
		FightBar(xp, "XPbar");
		FightLabel(xp, "LevelLabel", "");
		FightLabel(xp, "XPAmountLabel", "");
		GameObject list = FightChild(window, "RewardCards", -3f * Unit, 0f, 0f);
		list.layer = UILayer;
		Collider(list, Unit);
		cards = list.AddComponent<UIScrollList>();
		return window;
	}

	static PauseOverlay PauseOverlay(GameObject uiCamera)
	{
		GameObject go = FightScreen(uiCamera, "PauseOverlay", 9f);
		PauseOverlay pause = go.AddComponent<PauseOverlay>();
		PackedSprite sprite;
		pause._restartObject = HudButton(go, "Restart", -2f, 2f, out sprite).gameObject;
		pause._surrenderObject = HudButton(go, "Surrender", 0f, 2f, out sprite).gameObject;
		pause._unpauseObject = HudButton(go, "Resume", 2f, 2f, out sprite).gameObject;
		pause._settingsObject = HudButton(go, "Options", 4f, 2f, out sprite).gameObject;
		pause._optionsObject = PauseOptions(pause);
		pause._softCurrencyLabel = FightLabel(go, "SoftCurrency", "").gameObject;
		pause._hardCurrencyLabel = FightLabel(go, "HardCurrency", "").gameObject;
		UIPageScrollList miniStore = FightChild(go, "MiniStore", -4f * Unit, -1f * Unit, 0f).AddComponent<UIPageScrollList>();
		miniStore._itemPrefab = Asset<GameObject>(Prefabs.ItemCard);
		miniStore._itemsPerPage = 3;
		pause._UIList = miniStore;
		pause._righArrow = FightSprite(go, "RightArrow").gameObject;
		pause._leftArrow = FightSprite(go, "LeftArrow").gameObject;
		pause._questsAnchor = FightChild(go, "Quests");
		pause._disableQuests = true;
		pause._warningTextId = "pauseWarningTitle";
		pause._restartWarningTextId = "pauseRestartWarning";
		pause._surrenderWarningTextId = "pauseSurrenderWarning";
		pause._okTextId = "buttonOk";
		pause._cancelTextId = "buttonNo";
		pause._remotePurchaseSuccessfulTitleTextId = "storeRemotePurchaseSuccessfulTitle";
		pause._remotePurchaseSuccessfulTextId = "storeRemotePurchaseSuccessful";
		pause._remoteRestartBattleTextId = "pauseRestartAfterPurchase";
		pause._remotePurchaseFailTitleTextId = "storeRemotePurchaseFailTitle";
		pause._remotePurchaseFailTextId = "storeRemotePurchaseFail";
		go.active = false;
		return pause;
	}
}
