// The host's part: the prefabs of the fight's end: the victory feedback (defence rate and stars), the reward card and its icons,
// the windows WindowManager opens (second chance, defeat, level up) with the children the controllers find by path.
using UnityEngine;

public static partial class Prefabs
{
	/// <summary>
	/// Registration names, which are also the names given to the root objects the builders create.
	/// </summary>
	public const string VictoryFeedback = "VictoryFeedback";
	public const string RewardCard = "RewardCard";
	public const string SecondChanceWindow = "SecondChanceWindow";
	public const string ResultDefeatWindow = "ResultDefeatWindow";
	public const string CombatLevelUpWindow = "CombatLevelUpWindow";

	/// <summary>
	/// Gives each name a builder delegate; the builders below only create objects when they are
	/// called.
	/// </summary>
	static void FightEnd()
	{
		Register(VictoryFeedback, delegate
		{
			GameObject go = Scenes.Child(null, VictoryFeedback, Vector3.zero);
			VictoryFeedbackController feedback = go.AddComponent<VictoryFeedbackController>();
			feedback._defenceRateLabel = Scenes.Label(go.transform, "DefenceRate", new Vector3(0f, 0.2f, 0f), "");
			// Three stars at x -0.2, 0 and 0.2 under the feedback root, with the defence rate
			// label above them at y 0.2.
			feedback._stars = new PackedSprite[] { LitStar(go.transform, "Star1", -0.2f), LitStar(go.transform, "Star2", 0f), LitStar(go.transform, "Star3", 0.2f) };
			return go;
		});
		Register(RewardCard, BuildRewardCard);
		foreach (string icon in new string[] { "RewardIconXp", "RewardIconSc", "RewardIconHc" })
		{
			// Each delegate captures its own copy of the name. The three icons are bare
			// PackedSprites with no controller.
			string name = icon;
			Register(name, delegate { return Scenes.Sprite<PackedSprite>(null, name, Vector3.zero).gameObject; });
		}
		Register(SecondChanceWindow, BuildSecondChanceWindow);
		Register(ResultDefeatWindow, BuildResultDefeatWindow);
		Register(CombatLevelUpWindow, BuildLevelUpWindow);
	}

	// A star that its first animation lights.
	static PackedSprite LitStar(Transform parent, string name, float x)
	{
		PackedSprite star = Sprite(parent, name, 0.1f, "Lit");
		// The position is set after Sprite returns, so callers control it only through x.
		star.transform.localPosition = new Vector3(x, 0f, 0f);
		return star;
	}

	// A card of the victory window's list: name, icon, value or description, mastery stars, the boost's multiplier tag.
	static GameObject BuildRewardCard()
	{
		GameObject go = Scenes.Child(null, RewardCard, Vector3.zero);
		Transform t = go.transform;
		Scenes.Collider(go, 0.3f);
		RewardCardController card = go.AddComponent<RewardCardController>();
		card._nameLabel = Scenes.Label(t, "Name", new Vector3(0f, 0.12f, 0f), "");
		card._rewardIcon = Scenes.Child(t, "Icon", Vector3.zero).transform;
		card._valueLabel = Scenes.Label(t, "Value", new Vector3(0f, -0.08f, 0f), "");
		card._descriptionLabel = Scenes.Label(t, "Description", new Vector3(0f, -0.1f, 0f), "");
		card._stars = new PackedSprite[] { LitStar(t, "Star1", -0.08f), LitStar(t, "Star2", 0f), LitStar(t, "Star3", 0.08f) };
		// The multiplier label is a child of the tag, so showing, hiding or moving the tag carries
		// the label with it.
		card._multiplierTag = Scenes.Child(t, "MultiplierTag", new Vector3(0.1f, 0.1f, 0f));
		card._multiplierLabel = Scenes.Label(card._multiplierTag.transform, "Multiplier", Vector3.zero, "");
		card._animator = go.AddComponent<Animation>();
		// Each clip is loaded from Resources and added under its own name, so the card can play it
		// by that name.
		foreach (string clip in new string[] { "RewardCardPrepare", "RewardCardMove" })
			card._animator.AddClip(Resources.Load<AnimationClip>(clip), clip);
		return go;
	}

	// The second chance: the quests won in the fight, the hard currency owned, the title, the revive's price button, the countdown, give up.
	static GameObject BuildSecondChanceWindow()
	{
		UIPanel panel = Scenes.Panel(null, SecondChanceWindow, Vector3.zero);
		Transform t = panel.transform;
		GameObject quests = Scenes.Child(Scenes.Child(t, "QuestAnchor", new Vector3(0f, 0.5f, 0f)).transform, "QuestPannel", Vector3.zero);
		QuestCombatRewardController questList = quests.AddComponent<QuestCombatRewardController>();
		// Three quest rows stepping down by 0.06: Quest0 at y 0, Quest1 at -0.06 and Quest2 at
		// -0.12.
		questList._questTextFields = new SpriteText[3];
		for (int i = 0; i < 3; i++)
			questList._questTextFields[i] = Scenes.Label(quests.transform, "Quest" + i, new Vector3(0f, -0.06f * i, 0f), "");
		// No field keeps the counter, title, price button or countdown, so renaming any of these
		// children breaks the lookups by path.
		Scenes.Label(Scenes.Child(t, "HC_counter", new Vector3(0.8f, 0.8f, 0f)).transform, "HCAmount", Vector3.zero, "");
		Scenes.Label(t, "SecondChanceLabel", new Vector3(0f, 0.7f, 0f), "");
		CardButton(t, "ButtonSecondChance", new Vector3(0.3f, -0.3f, -0.01f), false);
		Scenes.Label(t, "Timmer", new Vector3(0f, 0.2f, 0f), "");
		// The give-up button is placed under LeftAnchor at x -0.6, away from the price button at x
		// 0.3.
		Scenes.Button(Scenes.Child(t, "LeftAnchor", new Vector3(-0.6f, 0f, 0f)).transform, "ButtonGiveUp", new Vector3(0f, -0.3f, -0.01f), null, null);
		return panel.gameObject;
	}

	// The defeat window: the consolation prize, the currencies, more games, back to the map, restart, a potion and an item to buy.
	static GameObject BuildResultDefeatWindow()
	{
		UIPanel panel = Scenes.Panel(null, ResultDefeatWindow, Vector3.zero);
		Transform left = Scenes.Child(panel.transform, "AnchorLeft", new Vector3(-0.8f, 0f, 0f)).transform;
		// The left and right anchors sit at x -0.8 and 0.8; every child below takes its position
		// relative to one of them.
		Transform right = Scenes.Child(panel.transform, "AnchoRight", new Vector3(0.8f, 0f, 0f)).transform;
		Transform currency = Scenes.Child(left, "currency_tab", new Vector3(0f, 0.4f, 0f)).transform;
		Scenes.Label(currency, "ConsolationPrizeLabel", Vector3.zero, "");
		Scenes.Label(currency, "AmountLabel", new Vector3(0f, -0.1f, 0f), "");
		Scenes.Button(left, "buttonMoreGames", new Vector3(0f, -0.7f, -0.01f), null, null);
		Scenes.Label(right, "coinLabel", new Vector3(0f, 0.8f, 0f), "");
		Scenes.Label(right, "HCLabel", new Vector3(0.2f, 0.8f, 0f), "");
		Scenes.Button(right, "buttonQuitTournament", new Vector3(0f, -0.7f, -0.01f), null, null);
		Scenes.Button(right, "buttonRestartBattle", new Vector3(-0.3f, -0.7f, -0.01f), null, null);
		// Nothing is built under these two anchors here.
		Scenes.Child(right, "PotionAnchor", new Vector3(-0.9f, 0.1f, 0f));
		Scenes.Child(right, "ItemCardAnchor", new Vector3(-0.6f, 0.1f, 0f));
		return panel.gameObject;
	}

	// The level up: the new level, the stat points and hard currency won (with their multipliers), the perk or item unlocked.
	static GameObject BuildLevelUpWindow()
	{
		UIPanel panel = Scenes.Panel(null, CombatLevelUpWindow, Vector3.zero);
		Transform t = panel.transform;
		// The window's fields are filled straight from the children built below, so they need no
		// lookup by name.
		CombatLevelUpWindow w = panel.gameObject.AddComponent<CombatLevelUpWindow>();
		w._lblPlayerLevel = Scenes.Label(t, "LblLevel", new Vector3(0f, 0.7f, 0f), "");
		w._statsPointsGroup = Scenes.Child(t, "StatsPoints", Vector3.zero);
		w._lblStatsPoints = Scenes.Label(w._statsPointsGroup.transform, "LblStatsPoints", Vector3.zero, "");
		// Both groups have a child named LblMultiplier; only the parent group tells the stat
		// points label from the currency label.
		w._lblStatsPointsMultiplier = Scenes.Label(w._statsPointsGroup.transform, "LblMultiplier", new Vector3(0f, -0.06f, 0f), "");
		w._currencyGroup = Scenes.Child(t, "Currency", Vector3.zero);
		w._lblCurrency = Scenes.Label(w._currencyGroup.transform, "LblCurrency", Vector3.zero, "");
		w._lblCurrencyMultiplier = Scenes.Label(w._currencyGroup.transform, "LblMultiplier", new Vector3(0f, -0.06f, 0f), "");
		w._perkUnlockedGroup = Scenes.Child(t, "PerkUnlocked", Vector3.zero);
		w._perkIconAnchor = Scenes.Child(w._perkUnlockedGroup.transform, "Icon", Vector3.zero).transform;
		// Starts with the text levelUpMoreUnlocked, like LblMoreItems in the item group.
		w._lblMorePerks = Scenes.Label(w._perkUnlockedGroup.transform, "LblMorePerks", new Vector3(0f, -0.1f, 0f), "levelUpMoreUnlocked");
		w._perkStars = new PackedSprite[] { LitStar(w._perkUnlockedGroup.transform, "Star1", -0.08f), LitStar(w._perkUnlockedGroup.transform, "Star2", 0f), LitStar(w._perkUnlockedGroup.transform, "Star3", 0.08f) };
		w._itemUnlockedGroup = Scenes.Child(t, "ItemUnlocked", Vector3.zero);
		w._itemIconAnchor = Scenes.Child(w._itemUnlockedGroup.transform, "Icon", Vector3.zero).transform;
		w._lblMoreItems = Scenes.Label(w._itemUnlockedGroup.transform, "LblMoreItems", new Vector3(0f, -0.1f, 0f), "levelUpMoreUnlocked");
		w._threeRewardsAnchor = new Transform[3];
		for (int i = 0; i < 3; i++)
			w._threeRewardsAnchor[i] = Scenes.Child(t, "ThreeRewards" + i, new Vector3(-0.6f + 0.6f * i, 0f, 0f)).transform;
		w._twoRewardsAnchor = new Transform[2];
		for (int i = 0; i < 2; i++)
			w._twoRewardsAnchor[i] = Scenes.Child(t, "TwoRewards" + i, new Vector3(-0.3f + 0.6f * i, 0f, 0f)).transform;
		// Stored as the back button. Like every button in this file, it sits at z -0.01, just off
		// the panel's plane.
		w._backButton = Scenes.Button(t, "ButtonContinue", new Vector3(0.8f, -0.7f, -0.01f), null, null);
		return panel.gameObject;
	}
}
