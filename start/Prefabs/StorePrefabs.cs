// The host's part: the store's prefabs: the item card (ItemCardController, its labels, sprites and buttons with ButtonCard, the buy
// button's BuyEffectController, the text feedback), a filter tab (StoreFilterHandle), the set details window (SetDetailsController)
// and the card the currency suggestion (PopupManager's Purchase popup, PopupPrefabs.cs) shows its packs on.
using UnityEngine;

public static partial class Prefabs
{
	/// <summary>
	/// Registered name of the store card. SetDetailsWindow and the purchase popup's suggestion are
	/// handed the built prefab object itself, not this name.
	/// </summary>
	public const string ItemCard = "ItemCard";
	public const string StoreFilterTab = "StoreFilterTab";
	public const string SetDetailsWindow = "SetDetailsWindow";

	/// <summary>
	/// Register the item card first: the details window's delegate and the purchase popup both take
	/// the returned card. The popup is loaded by its registered name, so Popups() has to run before
	/// Store(), as Build() orders them; otherwise that name is not yet registered.
	/// </summary>
	static void Store()
	{
		// Register builds once and returns the prefab, so both users instantiate from this one
		// object.
		GameObject card = Register(ItemCard, BuildItemCard);
		// A filter tab is a panel holding the tab button with its name label, plus two empty
		// anchors at x -0.2 and x 0.2 for the filter's icon and tag.
		Register(StoreFilterTab, delegate
		{
			UIPanel panel = Scenes.Panel(null, StoreFilterTab, Vector3.zero);
			StoreFilterHandle tab = panel.gameObject.AddComponent<StoreFilterHandle>();
			tab._panel = panel;
			tab._filterButton = Scenes.Button(panel.transform, "ButtonTab", Vector3.zero, null, null);
			tab._filterButton.height = 0.12f;
			tab._filterName = Scenes.Label(tab._filterButton.transform, "LblName", Vector3.zero, "");
			tab._filterIconAnchor = Scenes.Child(panel.transform, "Icon", new Vector3(-0.2f, 0f, 0f));
			tab._filterTagAnchor = Scenes.Child(panel.transform, "Tag", new Vector3(0.2f, 0f, 0f));
			return panel.gameObject;
		});
		// This delegate runs inside Register, after the first line of Store() has set card, so
		// _cardPrefab receives the built card.
		Register(SetDetailsWindow, delegate
		{
			UIPanel panel = Scenes.Panel(null, SetDetailsWindow, Vector3.zero);
			Transform t = panel.transform;
			SetDetailsController details = panel.gameObject.AddComponent<SetDetailsController>();
			details._cardPrefab = card;
			details._itemName = Scenes.Label(t, "LblName", new Vector3(0f, 0.8f, -0.1f), "");
			// The scroll list lives on its own child left of the window's centre, apart from the
			// name label and the buttons.
			details._scrollList = Scenes.Child(t, "List", new Vector3(-0.6f, 0.1f, -0.1f)).AddComponent<UIScrollList>();
			details._btnClose = Scenes.Button(t, "ButtonClose", new Vector3(1f, 0.8f, -0.1f), null, null);
			// Neither details button gets the buy effect, so its ButtonCard._buyEffect is left
			// unset. Both titles read "Buy": "ButtonBuy" by trimming the prefix, and
			// "ButtonBuyIAP" by the special case in CardButton.
			details._btnBuy = CardButton(t, "ButtonBuy", new Vector3(0.6f, -0.8f, -0.1f), false);
			details._btnBuyIap = CardButton(t, "ButtonBuyIAP", new Vector3(0.8f, -0.8f, -0.1f), false);
			return panel.gameObject;
		});
		// PopupManager's Purchase popup shows the suggested currency packs on these cards
		Resources.Load<GameObject>(PopupOf(PopupManager.PopupType.Purchase)).GetComponent<CurrencySugestionController>()._cardPrefab = card;
	}

	// A store card: every label, sprite and button ItemCardController shows or hides by the item's type.
	static GameObject BuildItemCard()
	{
		GameObject root = Scenes.Child(null, ItemCard, Vector3.zero);
		Transform t = root.transform;
		// The strings given to these fields have the same form as the text ids other prefabs set
		// (such as "perkLevelToUnlock"), not the words a label shows.
		ItemCardController c = root.AddComponent<ItemCardController>();
		c._statHp = "storeStatHp";
		c._statAttack = "storeStatAttack";
		c._statStamina = "storeStatStamina";
		c._statSkill = "storeStatSkill";
		c._bonusXp = "storeBonusXp";
		c._bonusSc = "storeBonusSc";
		c._bonusCritical = "storeBonusCritical";
		c._bonusNeckBreaker = "storeBonusNeckBreaker";
		c._bonusDecapitation = "storeBonusDecapitation";
		c._timerDay = "storeTimerDay";
		c._timerDays = "storeTimerDays";
		c._equippedTextId = "storeFeedbackEquipped";
		c._addedTextId = "storeFeedbackAdded";
		c._acquiredTextId = "storeFeedbackAcquired";

		// The background, at z 0.05, sits behind Bg at 0.04 and the parts at 0. Its size of 0.18
		// by 1.4 is repeated for the collider, which adds a depth of 0.01.
		c._background = Scenes.Sprite<SimpleSprite>(t, "Background", new Vector3(0f, 0f, 0.05f));
		c._background.width = 0.18f;
		c._background.height = 1.4f;
		// the card's face, behind its buttons: a finger that slides on it turns the list's page
		Scenes.Collider(c._background.gameObject, 0.18f).size = new Vector3(0.18f, 1.4f, 0.01f);
		// _bg takes an array, here holding a single sprite.
		c._bg = new PackedSprite[] { Scenes.Sprite<PackedSprite>(t, "Bg", new Vector3(0f, 0f, 0.04f)) };
		c._itemIconAnchor = Scenes.Child(t, "IconAnchor", new Vector3(0f, 0.35f, 0f)).transform;
		c._upperBanner = Scenes.Child(t, "UpperBanner", new Vector3(0f, 0.6f, 0f));
		Scenes.Label(c._upperBanner.transform, "LblRecommended", Vector3.zero, "Recommended");
		c._promoBadge = Scenes.Sprite<SimpleSprite>(t, "PromoBadge", new Vector3(0.07f, 0.55f, 0f)).gameObject;
		// The level lock is placed at z -0.02, apart from the labels at 0 and the buttons at
		// -0.01. Its label is its child, so it moves with it.
		c._levelLockBlocker = Scenes.Child(t, "LevelLock", new Vector3(0f, 0f, -0.02f));
		c._lblLevelLock = Scenes.Label(c._levelLockBlocker.transform, "LblLevelLock", Vector3.zero, "");
		c._lblItemName = Scenes.Label(t, "LblName", new Vector3(0f, 0.5f, 0f), "");
		c._lblSubtitle = Scenes.Label(t, "LblSubtitle", new Vector3(0f, 0.45f, 0f), "");
		c._lblCurrency = Scenes.Label(t, "LblCurrency", new Vector3(0f, 0.4f, 0f), "");
		c._lblStat = Scenes.Label(t, "LblStat", new Vector3(0f, 0.2f, 0f), "");
		c._lblStatValue = Scenes.Label(t, "LblStatValue", new Vector3(0f, 0.15f, 0f), "");
		c._lblOwned = Scenes.Label(t, "LblOwned", new Vector3(0f, 0.1f, 0f), "Owned");
		c._lblAmount = Scenes.Label(t, "LblAmount", new Vector3(0f, 0.05f, 0f), "");
		c._lblBonus1 = Scenes.Label(t, "LblBonus1", new Vector3(0f, 0f, 0f), "");
		c._lblBonus2 = Scenes.Label(t, "LblBonus2", new Vector3(0f, -0.05f, 0f), "");
		c._lblPromoTimer = Scenes.Label(t, "LblPromoTimer", new Vector3(0f, 0.62f, 0f), "");
		c._lblLimited = Scenes.Label(t, "LblLimited", new Vector3(0f, 0.65f, 0f), "Limited");
		c._lblWas = Scenes.Label(t, "LblWas", new Vector3(0f, -0.1f, 0f), "Was");
		c._lblPackAmount = Scenes.Label(t, "LblPackAmount", new Vector3(0f, 0.3f, 0f), "");
		c._lblSetItem = Scenes.Label(t, "LblSetItem", new Vector3(0f, 0.3f, 0f), "Set item");
		c._badgeSavingPercentage = Scenes.Sprite<SimpleSprite>(t, "BadgeSaving", new Vector3(-0.07f, 0.55f, 0f)).gameObject;
		c._lblSavingPercentage = Scenes.Label(c._badgeSavingPercentage.transform, "LblSaving", Vector3.zero, "");
		// StatUp and StatDown share one place, (0.06, 0.15), beside LblStatValue at y 0.15.
		c._statUp = Scenes.Sprite<PackedSprite>(t, "StatUp", new Vector3(0.06f, 0.15f, 0f));
		c._statDown = Scenes.Sprite<PackedSprite>(t, "StatDown", new Vector3(0.06f, 0.15f, 0f));
		c._lineRight = Scenes.Sprite<PackedSprite>(t, "LineRight", new Vector3(0.09f, 0f, 0f));
		c._vorpal = Scenes.Sprite<PackedSprite>(t, "Vorpal", new Vector3(-0.06f, 0.35f, 0f));
		c._giftCard = Scenes.Child(t, "GiftCard", Vector3.zero);
		Scenes.Sprite<SimpleSprite>(c._giftCard.transform, "GiftSprite", Vector3.zero);
		Scenes.Label(c._giftCard.transform, "LblGift", Vector3.zero, "Gifts coming soon");

		// the text that pops over the card after a purchase (its clip plays forwards to show, backwards to hide)
		GameObject feedback = Scenes.Child(t, "TextFeedback", new Vector3(0f, 0.25f, -0.03f));
		// This is the same clip that CardButton loads for the buy effect.
		feedback.AddComponent<Animation>().clip = Resources.Load<AnimationClip>("UI_TextFeedback");
		feedback.AddComponent<SpriteText>();
		feedback.AddComponent<AnimationUtil>();
		c._textFeedBack = feedback.AddComponent<TextFeedback>();

		// the buttons, one over another (each shows when the card asks for it)
		c._btnBuy = CardButton(t, "ButtonBuy", new Vector3(0f, -0.2f, -0.01f), true);
		// The buttons are stacked 0.12 apart, from y -0.2 down to -0.8. Only ButtonBuy, the first,
		// is built with the buy effect.
		c._btnBuyIAP = CardButton(t, "ButtonBuyIAP", new Vector3(0f, -0.32f, -0.01f), false);
		c._btnEquip = CardButton(t, "ButtonEquip", new Vector3(0f, -0.44f, -0.01f), false);
		c._btnEquipped = CardButton(t, "ButtonEquipped", new Vector3(0f, -0.56f, -0.01f), false);
		c._btnOwned = CardButton(t, "ButtonOwned", new Vector3(0f, -0.68f, -0.01f), false);
		c._btnCompare = CardButton(t, "ButtonCompare", new Vector3(0f, -0.8f, -0.01f), false);
		// This label is added next to the LblTitle that CardButton already gave the button, which
		// reads "Compare".
		c._lblBtnCompare = Scenes.Label(c._btnCompare.transform, "LblCompare", Vector3.zero, "More info");
		return root;
	}

	// A card's button with its title (its name's word; the real-money button's says "Buy" too), subtitle, price and old price
	// labels; the buy button plays an effect on a purchase.
	static UIButton CardButton(Transform parent, string name, Vector3 localPosition, bool buyEffect)
	{
		// Every caller passes a name beginning with "Button". The title is cut from that name, so
		// a shorter name would make Substring throw.
		UIButton button = Scenes.Button(parent, name, localPosition, null, null);
		ButtonCard card = button.gameObject.AddComponent<ButtonCard>();
		// Example: "ButtonEquip" with the 6-character prefix removed gives "Equip". "ButtonBuyIAP"
		// would give "BuyIAP", so it is replaced by "Buy".
		card._lblTitle = Scenes.Label(button.transform, "LblTitle", Vector3.zero, name == "ButtonBuyIAP" ? "Buy" : name.Substring("Button".Length));
		// Every card button's subtitle starts as "Free", until the card's controller changes it.
		card._lblSubTitle = Scenes.Label(button.transform, "LblSubTitle", Vector3.zero, "Free");
		card._lblValue = Scenes.Label(button.transform, "LblValue", Vector3.zero, "");
		card._lblOldValue = Scenes.Label(button.transform, "LblOldValue", Vector3.zero, "");
		// This is only true for the item card's ButtonBuy. The details window's buttons and the
		// card's other buttons pass false.
		if (buyEffect)
		{
			GameObject effect = Scenes.Child(button.transform, "BuyEffect", Vector3.zero);
			BuyEffectController controller = effect.AddComponent<BuyEffectController>();
			Animation animation = effect.AddComponent<Animation>();
			animation.clip = Resources.Load<AnimationClip>("UI_TextFeedback");
			// The controller gets one animation, an empty particle array rather than null, and one
			// sparkle sprite.
			controller._animations = new Animation[] { animation };
			controller._particles = new ParticleSystem[0];
			controller._sprites = new PackedSprite[] { Scenes.Sprite<PackedSprite>(effect.transform, "Sparkle", Vector3.zero) };
			card._buyEffect = controller;
		}
		return button;
	}
}
