// The host's part: the Store scene (GameManager.SCENE_STORE). "StoreMain" holds what the store shows: the currencies, the back
// anchor "/StoreMain/buttonBackAnchor" (where the wallet's VIP button goes) with the back button, the stats and add-currency buttons,
// the paging list of item cards (UIPageScrollList), the category filter (FilterController) and the scroll arrows; "StoreController"
// holds the StoreController with its data and prefabs (GameManager calls its Init).
using UnityEngine;

public static partial class Scenes
{
	static void Store()
	{
		// The cameras and UI manager come first, so every control below has a camera and a touch
		// manager.
		MainCamera();
		UICamera();
		UIManager();

		StoreController store = new GameObject("StoreController").AddComponent<StoreController>();
		store._storeCategoryDataList = Asset<StoreCategoryDataList>("StoreCategories");
		store._setDetailsWindowPrefab = Asset<GameObject>(Prefabs.SetDetailsWindow);
		store._recommendedItemDiscount = 0.1f;
		store._respecTitle = "storeRespecTitle";
		store._respecDescription = "storeRespecDescription";
		store._respecBtnYes = "buttonYes";
		store._respecBtnNo = "buttonNo";
		store._respecIcon = Asset<GameObject>(Prefabs.ItemThumb);
		store._purchaseFailTextId = "storeRemotePurchaseFailTitle";
		store._notEnoughLevel = "storeNotEnoughLevel";
		store._bankId = "Bank";
		// These are empty arrays rather than null: no gift badges and no equip or buy sounds.
		store._giftBadgeTextures = new LocaleTexture.Textures[0];
		store._addSoftCurrencyItem = Asset<ItemData>("CurrencyPackSC");
		store._addHardCurrencyItem = Asset<ItemData>("CurrencyPackHC");
		store._equipItemSfx = new AudioClip[0];
		store._buyItemSfx = new AudioClip[0];

		// This is a root, so it goes on the UI layer. At z 10 it lies inside the UI camera's clip
		// range.
		Transform main = Child(null, "StoreMain", new Vector3(0f, 0f, 10f)).transform;
		store._softCurrencyLabel = Label(main, "LblSoftCurrency", new Vector3(0.4f, 0.9f, 0f), "");
		store._hardCurrencyLabel = Label(main, "LblHardCurrency", new Vector3(0.8f, 0.9f, 0f), "");
		Transform backAnchor = Child(main, "buttonBackAnchor", new Vector3(-1.2f, 0.9f, 0f)).transform;
		store._btnBack = Button(backAnchor, "ButtonBack", Vector3.zero, store, "Back");
		// The store's methods are called by name when tapped. A renamed method breaks these
		// buttons without any compile error.
		Button(main, "ButtonStats", new Vector3(-1f, 0.9f, 0f), store, "PlayerStats");
		Button(main, "ButtonAddSC", new Vector3(0.55f, 0.9f, 0f), store, "OnAddSCDown");
		Button(main, "ButtonAddHC", new Vector3(0.95f, 0.9f, 0f), store, "OnAddHCDown");
		Button(main, "ButtonOffers", new Vector3(-0.6f, 0.9f, 0f), store, "ShowOffers");
		store._leftArrow = Sprite<PackedSprite>(main, "ArrowLeft", new Vector3(-1.3f, 0f, 0f)).gameObject;
		store._righArrow = Sprite<PackedSprite>(main, "ArrowRight", new Vector3(1.3f, 0f, 0f)).gameObject;
		// At z -1 this sits nearer the UI camera than the store's controls, so when enabled it
		// catches every touch first. At 4 units it is taller than the 2-unit view. It starts
		// disabled.
		store._inputBlocker = Collider(Child(main, "InputBlocker", new Vector3(0f, 0f, -1f)), 4f);
		store._inputBlocker.enabled = false;

		// At z 0.5 the list sits behind the labels and buttons.
		UIPageScrollList list = Child(main, "List", new Vector3(-0.37f, 0.1f, 0.5f)).AddComponent<UIPageScrollList>();
		list._itemPrefab = Asset<GameObject>(Prefabs.ItemCard);
		list._itemsPerPage = 4;
		store._list = list;

		// the category filter: a button that drops the tabs down, the tabs, and a background that closes them when touched
		FilterController filter = Child(main, "Filter", new Vector3(0.9f, 0.75f, 0f)).AddComponent<FilterController>();
		Transform f = filter.transform;
		filter._filterPrefab = Asset<GameObject>(Prefabs.StoreFilterTab);
		// At z -0.8 the dropped tabs sit in front of the rest of the store.
		filter._filterAnchor = Child(f, "Tabs", new Vector3(0f, 0f, -0.8f));
		filter._currentFilterName = Label(f, "LblCategory", new Vector3(-0.3f, 0f, 0f), "");
		filter._featureIcon = Sprite<PackedSprite>(f, "FeatureIcon", new Vector3(0.2f, 0f, 0f));
		Button(f, "ButtonShowFilter", new Vector3(0f, 0.1f, 0f), filter, "OnShowFilterPress");
		filter._filterBg = Child(f, "FilterBg", Vector3.zero);
		filter._filterBgButton = Button(f, "ButtonFilterBg", Vector3.zero, null, null);
		// The collider is widened after Button has set it to 0.1, so the background catches
		// touches anywhere around the tabs.
		filter._filterBgButton.GetComponent<BoxCollider>().size = new Vector3(4f, 4f, 0.01f);
		store._filterController = filter;
	}
}
