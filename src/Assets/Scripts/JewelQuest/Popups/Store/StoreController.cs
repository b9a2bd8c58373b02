/*
 * Builds and runs the store screen. Init copies the store database and applies per-player
 * visibility, gift and recommendation changes to the copy. It then keeps a filtered list of
 * entries sorted by Order, which a paged scroll list draws through the FillCardData and
 * FreeCardData callbacks. Start wires the list, filters and buy helper only when that list already
 * exists, so Init has to run first; Start also builds a table from category to list index for
 * jumping. Purchases go through a BuyHelper whose result callback, BuyResult, redraws cards and
 * currencies and releases the one-purchase-at-a-time guard. Filter taps, offer banner taps and the
 * currency add buttons all end by scrolling the list to a category or item index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public class StoreController : MonoBehaviour
{
	private const int _labelCurrencyMaxValue = 9999999;
	
	public StoreCategoryDataList _storeCategoryDataList;
	public UIPageScrollList _list;
	public FilterController _filterController;
	public Action EventGoToWorldMap;
	public Action EventPlayerStats;
	public SpriteText _softCurrencyLabel;
	public SpriteText _hardCurrencyLabel;
	
	public UIButton _btnBack;
	public GameObject _offerBanner;
	private ButtonOffer _btnOfferBanner;
	
	public AudioClip[] _equipItemSfx;
	public AudioClip[] _buyItemSfx;
	public AudioClip _categoryDropDownSfx;
	public AudioClip _categoryTabSfx;
	public GameObject _setDetailsWindowPrefab;
	/// <summary>
	/// True while the set details window is open. The buy, equip and back paths close that window
	/// first through WindowManager.
	/// </summary>
	private bool _setDetailsWindowVisible = false;
	public float _recommendedItemDiscount = 0.1f;
	
	/// <summary>
	/// BuyItem sets this to ignore further buy taps. In this class only the coroutine started at
	/// the end of BuyResult clears it.
	/// </summary>
	private bool _purchaseOngoing = false;
	
	[TextId] public string _respecTitle;
	[TextId] public string _respecDescription;
	[TextId] public string _respecBtnYes;
	[TextId] public string _respecBtnNo;
	public GameObject _respecIcon;

	[TextId] public string _purchaseFailTextId;
	[TextId] public string _notEnoughLevel;

	private PlayerProfile _playerProfile;
	private string _initialCategory;
	private string _initialItem;
	private Dictionary<string, int> _categoryIndexes;
	private List<StoreData> _storeItemList;
	
	private GameObject _setDetailsWindow;
	
	private BuyHelper _buyHelper;
	private bool _tutorialStoreOn = false;

	public UIPageScrollList ListWrapper
	{
		get
		{
			return _list;
		}
	}

	public BuyHelper BuyHelperWrapper
	{
		get
		{
			return _buyHelper;
		}
	}
	public bool TutorialStoreOn
	{
		get
		{
			return _tutorialStoreOn;
		}
		set
		{
			_tutorialStoreOn = value;
		}
	}

	public void Init(PlayerProfile playerProfile, StoreDatabase storeDatabase, float nextEnemyScore)
	{
		_playerProfile = playerProfile;

		_nextEnemyScore = nextEnemyScore;

		// The processing below changes entries of this copy: visibility, gift id suffixes and
		// badges. The store list is built from the copy, not from storeDatabase.
		StoreDatabase _storeDatabaseCopy = storeDatabase.DeepCopy() as StoreDatabase;

		ProcessVisibilityList(_storeDatabaseCopy);

		ProcessGiftList(_storeDatabaseCopy);

		// Takes both databases because suggestions point at entries of the original and are mapped
		// to the copy by index.
		ProcessRecommendedList(storeDatabase, _storeDatabaseCopy);

		// An entry is listed if it is visible, or if it is an equippable the player owns that is
		// flagged to stay visible when owned. OrderBy is stable, so entries with equal Order keep
		// their database order.
		var filteredStoreData = _storeDatabaseCopy
			.Where(i => 
				i.VisibleOnStore || 
				(i.KeepVisibleOnStoreIfOwned && 
				 ItemData.GetItemType(i.ItemData) == ItemData.ItemType.Equippable && 
				 _playerProfile.PlayerInventory.GetItemAmount(i.ItemData) > 0))
			.OrderBy(i => i.Order);

		_storeItemList = new List<StoreData>();
		_storeItemList.AddRange(filteredStoreData);
		// Subscription plans are appended only where subscriptions are supported. The call passes
		// false because the scroll list is initialised later, in Start.
		if (AInAppPurchase.SubscriptionSupported)
			RefreshList(false);

		// Runs after the list is built because it removes entries from it.
		DeactivateItemSets(_storeDatabaseCopy);

		_playerProfile.JustUnlockedItems = false;
		// Re-arms the one-time bank notification in ChangeCurrentCategoryName.
		_showBankPlayHaven = true;

		if (_inputBlocker)
			_inputBlocker.enabled = false;
	}

	/// <summary>
	/// Re-reads the available subscription plans. With refresh, old subscription entries are
	/// removed first, the list is re-sorted, and the scroll list total drops by the net removal.
	/// Example: 40 entries with 3 subscriptions and 2 plans now available gives 39 entries, so
	/// beforeRemove is 40 - 39 = 1 and the total drops by 1. A negative value raises the total
	/// instead.
	/// </summary>
	public void RefreshList(bool refresh = true)
	{
		int beforeRemove = _storeItemList.Count;
		if(refresh)
		{
			_storeItemList.RemoveAll(i => ItemData.GetItemType(i.ItemData) == ItemData.ItemType.Subscription);
		}
		_storeItemList.AddRange(GameManager.Instance.SubscriptionDatabase.Where(i => GWalletHelper.IsPlanAvailable((i.ItemData as ItemSubscription).SubscriptionID)));
		// Any pair that includes a non-subscription compares by Order. Only two subscriptions are
		// ordered by GWalletHelper.PlanOrder.
		_storeItemList.Sort((x, y) => {
			ItemData.ItemType xItemType = ItemData.GetItemType(x.ItemData);
			ItemData.ItemType yItemType = ItemData.GetItemType(y.ItemData);
			if(xItemType != ItemData.ItemType.Subscription || yItemType != ItemData.ItemType.Subscription)
			{
				if (x.Order > y.Order)
		            return 1;
		        if (x.Order < y.Order)
		            return -1;
		        return 0;
			}
			return GWalletHelper.PlanOrder((x.ItemData as ItemSubscription).SubscriptionID, (y.ItemData as ItemSubscription).SubscriptionID);
			
		});
		beforeRemove -= _storeItemList.Count;
		if (refresh)
		{
			_list.ResetTotal(_list._totalItens - beforeRemove);
			_list.RefreshListItems();
		}
	}

	public void SetInitialCategory(string category)
	{
		_initialCategory = category;
	}

	public void SetInitialItem(string itemName)
	{
		_initialItem = itemName;
	}

	/// <summary>
	/// Maps each category to the list index the scroller jumps to. The list is walked in order and
	/// a category is recorded where its run of entries begins, so each category's entries are
	/// expected to be contiguous. A category that shows up again later is overwritten with the
	/// later start.
	/// </summary>
	private void BuildCategoryTable()
	{
		if (_categoryIndexes == null)
		{
			_categoryIndexes = new Dictionary<string, int>();
		}

		int i = 0;
		string tableKey = string.Empty;

		bool _equppiedItemHasPriority = false;

		for (int j = 0; j < _storeItemList.Count; j++)
		{
			if(tableKey != _storeItemList[j].Category)
			{
				tableKey = _storeItemList[j].Category;
				_categoryIndexes[tableKey] = i;
				_equppiedItemHasPriority = false;
			}

			// In categories flagged IsAlignedByEquipped, the first equipped entry moves the jump
			// index to the entry after it when that entry is in the same category, and otherwise
			// to the equipped entry itself. Example: a category spanning indexes 3 to 7 with the
			// equipped item at 5 maps to 6; with the equipped item at 7 it maps to 7.
			if (_playerProfile.IsEquipped(_storeItemList[j].ItemData) && !_equppiedItemHasPriority)
			{
				foreach (StoreCategoryData data in _storeCategoryDataList.Categories)
				{
					if (data.CategoryId == _storeItemList[j].Category && data.IsAlignedByEquipped)
					{
						_equppiedItemHasPriority = true;
						if(j + 1 < _storeItemList.Count && _storeItemList[j+1].Category == tableKey)
							_categoryIndexes[tableKey] = i + 1;
						else
							_categoryIndexes[tableKey] = i;
						break;
					}
				}
			}
			i++;
		}
	}

	public void Awake()
	{
		// Created here so the helper exists before Start subscribes to its events.
		_buyHelper = BuyHelperFactory.Instance.Create(BuyHelper.ScreenID.Store);
		// Does nothing until Init has set the profile.
		PlayerStatsChanged();

		if (_offerBanner != null)
		{			
			// The banner is instantiated without a parent. Its hit area sends taps to OnOfferTap.
			GameObject _offerButton = Instantiate(_offerBanner) as GameObject;
			_btnOfferBanner = _offerButton.GetComponent<ButtonOffer>();
			_btnOfferBanner.HitArea.AddInputDelegate(OnOfferTap);
		}

		if (GWallet.IsDeviceSupported())
		{
			// Clones the VIP button from the shared collection and parents it under the back
			// button anchor. The local position captured before reparenting is restored, so the
			// clone keeps its offset relative to the new parent.
			GameObject instantialtedObject = Instantiate(GameManager.Instance._GGNCollection.transform.Find("ButtonVIP").gameObject) as GameObject;
		
			Transform instantiantedTransform = instantialtedObject.transform;
			Vector3 localPosition = instantiantedTransform.localPosition;
			GameObject parentObject = GameObject.Find("/StoreMain/buttonBackAnchor");
			instantiantedTransform.parent = parentObject.transform;
			instantiantedTransform.localPosition = localPosition;
		}
	}
	
	public void Start()
	{
		// Skips all wiring when Init has not run before Start.
		if (_storeItemList != null)
		{
			BuildCategoryTable();
			// A mismatch only logs a warning; categories missing from the table simply cannot be
			// jumped to.
			if (_categoryIndexes.Count != _storeCategoryDataList.Categories.Count())
			{
				Debug.LogWarning("_categoryIndexes.Count != _storeCategoryDataList.Categories.Count");
			}

			_list.Init(_storeItemList.Count());
			_filterController.CreateFilters(_storeCategoryDataList.Categories);
			_list.EventFillData = FillCardData;
			_list.EventFreeData = FreeCardData;
			_list.EventItemEnterVisibleArea = ChangeCurrentCategoryName;
			_filterController.EventFilterSelected = FilterSelected;
			_filterController.EventShowFilter = ShowFilterPressed;
			// The label starts on the first category until a visible-area event updates it.
			_filterController.SetCurrentFilterName(_storeCategoryDataList.Categories[0].CategoryName);
			FlurryManager.Instance.Caller.StoreChangeCurrentCategoryName(_storeCategoryDataList.Categories[0].CategoryName);

			// For the first view, a requested category wins over a requested item; with neither,
			// the filter panel is opened.
			if(!string.IsNullOrEmpty(_initialCategory))
			{
				CategorySelected(_initialCategory);
			}
			else if(!string.IsNullOrEmpty(_initialItem))
			{
				ScrollToItem(_initialItem);
			}
			else
			{
				_filterController.ShowFilter();
			}

			_buyHelper.EventBuyProcessCompleted += BuyResult;
			_buyHelper.EventSucessfullPopupDismissed += SucessfullPopupDismissed;
		}
	}

	public void PlayerStatsChanged()
	{
		if (_playerProfile != null)
		{
			GuiPlayerStats.UpdateCurrencies(_playerProfile, _softCurrencyLabel, _hardCurrencyLabel, false);
		}
	}

	private bool _showBankPlayHaven;

	/// <summary>
	/// Called as entries enter the visible area; itemIndex indexes _storeItemList. The bank hooks
	/// fire at most once per Init because _showBankPlayHaven is cleared on first use.
	/// </summary>
	private void ChangeCurrentCategoryName(IUIListObject obj, int itemIndex)
	{
		StoreData item_data = _storeItemList.ElementAt(itemIndex);
		_filterController.SetCurrentFilterName(_storeCategoryDataList.GetCategoryName(item_data.Category));
		if(_showBankPlayHaven && item_data.Category == _bankId)
		{
			_showBankPlayHaven = false;
			PlayHavenManagerWrapper.Instance.ShowOnBank(true);
			GameManager.Instance.ShowGWalletNotification("BANK");
		}
		FlurryManager.Instance.Caller.StoreChangeCurrentCategoryName(_storeCategoryDataList.GetCategoryName(item_data.Category));
	}

	private void FillCardData(IUIListObject itemObject, int itemIndex)
    {
		if (_playerProfile != null)
		{
			ItemCardController itemController = itemObject.gameObject.GetComponent<ItemCardController>();
			// _success is set by a successful purchase or equip and cleared on each new result and
			// on cancel. It chooses which fill variant every card gets on the next refresh.
			if(_success)
				itemController.FillDataSuccess(_storeItemList.ElementAt(itemIndex), _playerProfile);
			else
				itemController.FillData(_storeItemList.ElementAt(itemIndex), _playerProfile);
	
			itemController.EventBuy = BuyItem;
			itemController.EventNotEnoughCurrency = NotEnoughCurrency;
			itemController.EventEquip = Equip;
			itemController.EventDetailPopup = DetailPopup;
		}
	}

    private void FreeCardData(IUIListObject itemObject, int itemIndex)
    {
		ItemCardController itemController = itemObject.gameObject.GetComponent<ItemCardController>();
        itemController.FreeData();
    }

	private void BuyItem(StoreData storeData)
	{
		// Taps that arrive while a purchase is in progress are ignored.
		if (!_purchaseOngoing)
		{
			_purchaseOngoing = true;

			if (_setDetailsWindowVisible)
			{
				WindowManager.Instance.CloseWindow();
				_setDetailsWindowVisible = false;
			}

			// ConfirmBuyRespecTome acts only on a buffered entry, and that entry is set below only
			// for respec items.
			_storeDataBuffer = null;

			if(ItemData.GetItemType(storeData.ItemData) == ItemData.ItemType.StatsModifier)
			{
				// Items that grant respec points ask for confirmation first and the entry is
				// buffered. The popup calls ConfirmBuyRespecTome or CancelBuyRespecTome by method
				// name on this object, so renaming either method breaks the popup.
				if((storeData.ItemData as ItemStatsModifier).RespecPoints)
				{
					_storeDataBuffer = storeData;

					PopupManager.Instance.ShowTwoButtonIconPopup(_respecTitle, _respecDescription, PopupManager.PopupType.BigIcon, _respecBtnYes, "ConfirmBuyRespecTome", this, _respecBtnNo, "CancelBuyRespecTome", this, _respecIcon);
					return;
				}
			}
			_buyHelper.BuyItem(storeData);
		}
	}

	private StoreData _storeDataBuffer = null;

	private void ConfirmBuyRespecTome()
	{
		WindowManager.Instance.CloseWindow();
		if (_storeDataBuffer != null)
		{
			// Buys the buffered entry with the extra flag set to true; only this confirmed path
			// sets it.
			_buyHelper.BuyItem(_storeDataBuffer, true);
			Debug.Log("ConfirmBuyItem " + _storeDataBuffer.Id);
		}
	}

	private void CancelBuyRespecTome()
	{
		WindowManager.Instance.CloseWindow();
		_success = false;
		// Reports the cancel to the buy helper and redraws the cards with the normal fill.
		_buyHelper.BuyFailed(BuyHelper.BuyResult.FailedCancel);
		_list.RefreshListItems();
	}

	/// <summary>
	/// Unlike BuyItem, this neither checks nor sets _purchaseOngoing and passes the entry straight
	/// to the buy helper. The currency type and needed amount are not used here.
	/// </summary>
	private void NotEnoughCurrency(StoreData storeData, ItemCardController.CurrencyType currencyType, float needed)
	{
		if (_setDetailsWindowVisible)
		{
			WindowManager.Instance.CloseWindow();
			_setDetailsWindowVisible = false;
		}

		_buyHelper.BuyItem(storeData);
	}

	private void Equip(ItemData itemData)
	{
		_success = false;

		if(_setDetailsWindowVisible)
		{
			WindowManager.Instance.CloseWindow();
			_setDetailsWindowVisible = false;
		}

		// Only equippables are equipped, and _success stays true so cards redraw with the success
		// fill. The table is rebuilt because the equipped item can shift its category's jump
		// index. The sound plays for every item type.
		if(ItemData.GetItemType(itemData) == ItemData.ItemType.Equippable)
		{
			_success = true;
			_playerProfile.EquipItem(itemData as ItemEquippable);
			BuildCategoryTable();
			_list.RefreshListItems();
		}

		SoundManager.Instance.PlayRandomSoundEffect(_equipItemSfx);
	}
	
	void DetailPopup(StoreData storeItemData)
	{
		// Opens at most one details window; its close callback is OnCloseSetDetailsWindow.
		if(!_setDetailsWindowVisible)
		{
			_setDetailsWindow = WindowManager.Instance.CreateWindow(_setDetailsWindowPrefab);
			SetDetailsController setDetailsControl = _setDetailsWindow.GetComponent<SetDetailsController>();
			setDetailsControl.Init(storeItemData, _playerProfile);
			setDetailsControl.EventCloseSetDetails = OnCloseSetDetailsWindow;
			_setDetailsWindowVisible = true;
		}
	}

	public void OnCloseSetDetailsWindow()
	{
		if (_setDetailsWindowVisible)
		{
			// Closes every window, not only the details one, then redraws the cards and the
			// currency labels.
			WindowManager.Instance.CloseAllWindows();
			_setDetailsWindowVisible = false;
			_list.RefreshListItems();
			PlayerStatsChanged();
		}
	}

	public void BackKey()
	{
		// The back key handles an open filter first by calling ShowFilter again, then an open
		// details window, and only then leaves the store.
		if (_filterController.FilterActive)
		{
			_filterController.ShowFilter();
		}
		else if (_setDetailsWindowVisible)
		{
			OnCloseSetDetailsWindow();
		}
		else
		{
			Back();
		}
	}

	public void Back()
	{
		// Does nothing unless a listener is set. The list is cleared before control passes to the
		// world map.
		if (EventGoToWorldMap != null)
		{
			_list.ClearList(true);
			FlurryManager.Instance.Caller.StoreSession();
			EventGoToWorldMap();
		}
	}

	public void PlayerStats()
	{
		if (EventPlayerStats != null)
		{
			_list.ClearList(true);
			EventPlayerStats();
		}
	}

	public void CategorySelected(string category)
	{
		// Categories not in the table are ignored.
		if (_categoryIndexes.ContainsKey(category))
		{
			// The gift check ignores case and only adds an analytics event.
			if (category.ToLower() == "Gift".ToLower())
			{
				FlurryManager.Instance.Caller.GiftStoreCategoryEvent(_hasGifts);
			}
			_list.ScrollToItemIndex(_categoryIndexes[category], 4f);
			if (_categoryTabSfx != null)
			{
				SoundManager.Instance.PlaySoundEffect(_categoryTabSfx);
			}
		}
	}

	public void FilterSelected(string category, string tagName)
	{
		FlurryManager.Instance.Caller.StoreFilterTagClick(category, tagName);
		CategorySelected(category);
	}

	public void ShowFilterPressed()
	{
		if(_categoryDropDownSfx != null)
		{
			SoundManager.Instance.PlaySoundEffect(_categoryDropDownSfx);
		}
	}

	/// <summary>
	/// Scrolls to the first entry whose item Id equals itemName, skipping entries without an item.
	/// When nothing matches it scrolls to index 0.
	/// </summary>
	public void ScrollToItem(string itemName)
	{
		int count = 0;
		bool found = false;
		foreach (StoreData storeData in _storeItemList)
		{
			ItemData itemData = storeData.ItemData;
			if (itemData && itemData.Id == itemName)
			{
				found = true;
				break;
			}
			count++;
		}

		if (found)
		{
			_list.ScrollToItemIndex(count, 4f);
		}
		else
		{
			_list.ScrollToItemIndex(0, 4f);
		}
	}

	private bool _success = false;

	/// <summary>
	/// Clears the purchase guard one frame later, because yield return null resumes on the next
	/// frame. The guard therefore holds for the rest of the frame that delivered the result.
	/// </summary>
	IEnumerator FinishPurchaseOngoing()
	{
		yield return null;
		_purchaseOngoing = false;
	}

	private string _cardFeedbackText;
	public string _bankId;
	public GameObject _giftTagPrefab;
	public LocaleTexture.Textures[] _giftBadgeTextures;
	public BoxCollider _inputBlocker;
    
	public GameObject _righArrow;
	public GameObject _leftArrow;
	private bool _hasGifts = false;

	public void BuyResult(StoreData storeData, BuyHelper.BuyResult result)
	{
		// Only Success and FailedMinimumLevel get special handling. Every result sets or clears
		// _success, updates currencies, redraws cards and starts the guard release.
		_success = false;
		switch(result)
		{
			case BuyHelper.BuyResult.Success:
				_success = true;

				if (ItemData.GetItemType(storeData.ItemData) == ItemData.ItemType.StatsModifier)
				{
					// A successful respec purchase switches to the player stats screen, which
					// clears the list.
					if ((storeData.ItemData as ItemStatsModifier).RespecPoints)
						PlayerStats();
				}

				BuildCategoryTable();
				
				// Plays the buy animation on the current cards that show this exact entry, except
				// entries whose Id is IAP.
				var cards = CardControllerList();
				for (int i = 0; i < cards.Length; i++)
				{
					if (cards[i].StoreItemData == storeData && cards[i].StoreItemData.Id != "IAP")
						cards[i].BtnBuy.GetComponent<ButtonCard>().PlayBuyAnimation();
				}

				SoundManager.Instance.PlayRandomSoundEffect(_buyItemSfx);
				break;
			case BuyHelper.BuyResult.FailedMinimumLevel:
				PopupManager.Instance.ShowSimplePopup(_purchaseFailTextId, _notEnoughLevel, PopupManager.PopupType.Small);
				break;
		}
		PlayerStatsChanged();
		_list.RefreshListItems();

		StartCoroutine(FinishPurchaseOngoing());
	}

	public ItemCardController[] CardControllerList()
	{
		// Returns the active card controllers found under the list object and its children.
		return _list.GetComponentsInChildren<ItemCardController>();
	}

	public void ShowOffers()
	{
		// Blocks input while the offer wall opens. EnableAllButtons is invoked by name after 1.5
		// seconds, so renaming it stops the unblock.
		TapjoyManagerWrapper.Instance.ShowOffers();

		if(_inputBlocker)
			_inputBlocker.enabled = true;
		Invoke("EnableAllButtons", 1.5f);
	}

	public void OnOfferTap(ref POINTER_INFO inf)
	{
		// A banner tap resolves in order: promoted item, then promoted category, then web link. A
		// banner with none of these does nothing.
		if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			if (_btnOfferBanner.PromoItem != null)
			{
				FlurryManager.Instance.Caller.StoreOfferBannerClick("Store", _btnOfferBanner.PromoId);
				ScrollToItem(_btnOfferBanner.PromoItem.Id);
			}
			else if (!string.IsNullOrEmpty(_btnOfferBanner.PromoCategory))
			{
				FlurryManager.Instance.Caller.StoreOfferBannerClick("Store", _btnOfferBanner.PromoCategory);
				CategorySelected(_btnOfferBanner.PromoCategory);
			}
			else if (!string.IsNullOrEmpty(_btnOfferBanner.UrlWeb))
			{
				FlurryManager.Instance.Caller.StoreOfferBannerClick("Store", _btnOfferBanner.UrlWeb);
				Application.OpenURL(_btnOfferBanner.UrlWeb);
			}
		}
	}
	private void DeactivateItemSets(StoreDatabase storeDatabase)
	{
		if(_storeItemList != null)
		{
			// Removes from the store list each visible set that has at least one element the
			// player owns as an equippable. Sets with no owned element stay.
			IOrderedEnumerable<StoreData> filteredStoreData = storeDatabase.Where(i => i.VisibleOnStore && ItemData.GetItemType(i.ItemData) == ItemData.ItemType.Set).OrderBy(i => i.Order);

			List<StoreData> toDeactivate = new List<StoreData>();
			foreach (StoreData storeData in filteredStoreData)
			{
				ItemSet set = storeData.ItemData as ItemSet;
				bool _hasAnyItem = false;
				foreach (ItemData item in set.Elements)
				{
					if (ItemData.GetItemType(item) == ItemData.ItemType.Equippable && _playerProfile.PlayerInventory.GetItemAmount(item) > 0)
					{
						_hasAnyItem = true;
					}
				}

				if(_hasAnyItem)
				{
					toDeactivate.Add(storeData);
				}
			}

			foreach(StoreData storeData in toDeactivate)
			{
				_storeItemList.Remove(storeData);
			}
		}
	}

	private void ProcessVisibilityList(StoreDatabase database)
	{
		// Each timed visibility entry overrides VisibleOnStore on copy entries that match both its
		// item id and its store entry id.
		List<TimedItemVisibility> visibilityList = _playerProfile.GetItemVisibilityList();

		foreach(var item in visibilityList)
		{
			foreach(var storeData in database)
			{
				if(storeData.ItemData != null && item.ItemId == storeData.ItemData.Id && storeData.Id == item.StoreDataId)
				{
					storeData.VisibleOnStore = item.Visible;
				}
			}
		}
	}

	private void ProcessGiftList(StoreDatabase database)
	{		
		List<TimedItemGift> giftList = _playerProfile.GetGiftsList();
		List<string> listOfConsumablesConsumed = _playerProfile.PlayerInventory.GetListOfOneTimeConsumables();

		int giftsCount = 0;

		foreach(var item in giftList)
		{
			foreach(var storeData in database)
			{
				// Only entries whose Id is the gift store id take part. The Id gets the gift's
				// suffix, and that suffixed Id is part of the key searched for in the consumed
				// one-time list.
				if(storeData.ItemData != null && item.ItemId == storeData.ItemData.Id && storeData.Id == StoreData.GiftId)
				{
					storeData.AddIdSuffix(item.Id);

					string compareString = item.ItemId + StoreData.OneTimeSeparator + storeData.Id;

					bool consumedItem = false;

					storeData.PromoBadge = LocaleTexture.GetTexture(_giftBadgeTextures);

					foreach(string s in listOfConsumablesConsumed)
					{
						// For each consumed-list entry, the gift counts as consumed if that entry
						// equals its key or if it is an equippable the player already owns.
						if(compareString == s || (ItemData.GetItemType(storeData.ItemData) == ItemData.ItemType.Equippable && _playerProfile.PlayerInventory.GetItemAmount(storeData.ItemData) > 0))
						{
							consumedItem = true;
						}
					}

					// Consumed gifts are hidden and get the plain gift id back. Pending gifts stay
					// visible as one-time purchases and are counted.
					storeData.VisibleOnStore = !consumedItem;
					storeData.OneTimeConsumable = !consumedItem;

					if(consumedItem)
					{
						storeData.RestoreGiftId();
					}
					else
					{
						giftsCount++;
					}
				}
			}
		}

		// The last category's tag is reset on every Init and gets the gift tag only while gifts
		// are pending. Pending gifts also hide every filler entry.
		_storeCategoryDataList.Categories.Last().TagPrefab = null;

		if(giftsCount > 0)
		{
			_hasGifts = true;
			_storeCategoryDataList.Categories.Last().TagPrefab = _giftTagPrefab;
			foreach(var storeData in database)
			{
				if(ItemData.GetItemType(storeData.ItemData) == ItemData.ItemType.Filler)
					storeData.VisibleOnStore = false;
			}
		}
	}

	private float _nextEnemyScore = 0;
	
	public void ProcessRecommendedList(StoreDatabase database, StoreDatabase databaseCopy)
	{
		ArrayList itens = new ArrayList();
		// Falls back to a health potion suggestion when none are returned. At least one suggestion
		// is needed, since itens[0] on an empty ArrayList throws.
		ItemSugestionController.GetAllSuggestedItens(ref itens, _playerProfile, _nextEnemyScore, true, null);

		if (itens.Count == 0)
			ItemSugestionController.GetPotionSugestion(ref itens, ItemPotion.PotionType.Health, false);

		StoreData storeData_ = itens[0] as StoreData;

		// Suggestions point at entries of the original database, so the entry is found there and
		// the same index is read from the copy. This relies on DeepCopy keeping element order.
		int index = database.GetElementIndex(storeData_);

		storeData_ = databaseCopy.GetElementAtIndex(index);

		storeData_.Recommend(_recommendedItemDiscount, database, databaseCopy);
	}
	
	public ItemData _addSoftCurrencyItem;
	public ItemData _addHardCurrencyItem;

	/// <summary>
	/// The currency add buttons scroll to the item configured for that currency.
	/// </summary>
	public void OnAddHCDown()
	{
		ScrollToItem(_addHardCurrencyItem.Id);
	}

	public void OnAddSCDown()
	{
		ScrollToItem(_addSoftCurrencyItem.Id);
	}


	public void EnableAllButtons() 
	{
		_inputBlocker.enabled = false;
	}

	public void DisableAllButtons()
	{
		_inputBlocker.enabled = true;
	}

	public void OnApplicationPause(bool pause)
	{
		// On iPhone, a pause change unblocks input unless the store tutorial is running.
		if(Application.platform == RuntimePlatform.IPhonePlayer && !_tutorialStoreOn)
		{
			_inputBlocker.enabled = false;
		}
	}

	public void SucessfullPopupDismissed(StoreData storeData)
	{
		var cards = CardControllerList();
		for (int i = 0; i < cards.Length; i++)
		{
			if (cards[i].StoreItemData == storeData)
				cards[i].BtnBuy.GetComponent<ButtonCard>().PlayBuyAnimation();
		}
	}
    public void Update()
    {
        // The scroll position is treated as 0 to 1. At or past either end, the arrow pointing
        // further out is hidden; in between, both arrows show.
        if (_list.ScrollPosition >= 1f)
        {
            _righArrow.renderer.enabled = false;
            _leftArrow.renderer.enabled = true;
        }
        else if (_list.ScrollPosition <= 0f)
        {
            _righArrow.renderer.enabled = true;
            _leftArrow.renderer.enabled = false;
        }
        else
        {
            _righArrow.renderer.enabled = true;
            _leftArrow.renderer.enabled = true;
        }
    }
}
