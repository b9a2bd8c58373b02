/*
 * Displays the contents of an item set in a scroll list and lets the player buy the whole set.
 * Awake hides both buy buttons and creates a store buy helper whose completion callback is
 * HandleBuyResult. Init then sets the name, shows one buy button chosen by the price type and adds
 * a card for each set element. A successful purchase raises EventCloseSetDetails and shows a
 * confirmation popup.
 */
using System;
using UnityEngine;

public class SetDetailsController : MonoBehaviour
#region public fields
	{
	public SpriteText _itemName;
	public GameObject _cardPrefab;
	public UIScrollList _scrollList;
	
	public UIButton _btnClose;
	public UIButton _btnBuy;
	public UIButton _btnBuyIap;
	
	
	#endregion
	
	
	#region delegates
	public Action EventCloseSetDetails;
	#endregion
	#region private fields
		
	private StoreData _storeItem;
	private PlayerProfile _playerProfile;
	
	BuyHelper _buyHelper;
	#endregion

	#region localizable strings
	[TextId] public string _storeRemotePurchaseSuccessfulTitleId = "storeRemotePurchaseSuccessfulTitle";
	[TextId] public string _storeRemotePurchaseSuccessfulId = "storeRemotePurchaseSuccessful";
	#endregion

	#region unity methods
	public void Awake()
	{
		if (_btnClose != null)
			_btnClose.AddInputDelegate(OnClose);
		if (_btnBuy != null)
			_btnBuy.gameObject.SetActiveRecursively(false);
		if (_btnBuyIap != null)
			_btnBuyIap.gameObject.SetActiveRecursively(false);

		_buyHelper = BuyHelperFactory.Instance.Create(BuyHelper.ScreenID.Store);
		_buyHelper.EventBuyProcessCompleted = HandleBuyResult;
	}
	#endregion
	
	#region public methods

	public void Init(StoreData storeItem, PlayerProfile playerProfile)
	{
		_storeItem	  = storeItem;
		_playerProfile = playerProfile;
		
		// Init expects the store entry to wrap an ItemSet; the element loop reads its Elements.
		ItemSet item = _storeItem.ItemData as ItemSet;

		_itemName.Text = item.Name;
		
		// Setup button
		if (_storeItem.IapCost.IsValid()) {
			_btnBuyIap.gameObject.SetActiveRecursively(true);
			_btnBuyIap.GetComponent<ButtonCard>().Setup();

			_btnBuyIap.AddInputDelegate(OnBuy);
		} else if (_storeItem.BuyCost.HardCurrency > 0) {
			_btnBuy.gameObject.SetActiveRecursively(true);
			_btnBuy.GetComponent<ButtonCard>().Setup(true, _storeItem.BuyCost.HardCurrency);
						
			_btnBuy.AddInputDelegate(OnBuy);		
		} else if (_storeItem.BuyCost.SoftCurrency > 0) {
			_btnBuy.gameObject.SetActiveRecursively(true);
			_btnBuy.GetComponent<ButtonCard>().Setup(false, _storeItem.BuyCost.SoftCurrency);
						
			_btnBuy.AddInputDelegate(OnBuy);
		}
		
		for(int i = 0; i < item.Elements.Length; ++i)
		{
			GameObject go = Instantiate(_cardPrefab) as GameObject;
			ItemCardController itemCard = go.GetComponent<ItemCardController>();
			// Each element is shown through its first store entry; elements that are null or whose
			// first entry is null are logged instead of listed.
			if (item.Elements[i] != null && item.Elements[i].StoreData[0] != null) {
				itemCard.FillData(item.Elements[i].StoreData[0], _playerProfile, false);
			
				_scrollList.AddItem(go);
				itemCard.SetDetailsMode();
			} else {
				Debug.LogWarning("SetDetailsController: All items of the set must have at least one store data!");
			}
		}
	}
	
	#endregion

	#region event handler
	public void OnClose(ref POINTER_INFO inf)
	{
		if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			if (EventCloseSetDetails != null)
				EventCloseSetDetails();
		}
	}

	public void OnBuy(ref POINTER_INFO inf)
	{
		if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			_buyHelper.BuyItem(_storeItem);
		}
	}

	void HandleBuyResult (StoreData storeData, BuyHelper.BuyResult result)
	{
		if ( result == BuyHelper.BuyResult.Success ) {
			// Invoked without a null check, so a listener must be attached to EventCloseSetDetails
			// when a purchase succeeds.
			EventCloseSetDetails();
			PopupManager.Instance.ShowSimplePopup(LocaleManager.GetString(_storeRemotePurchaseSuccessfulTitleId), LocaleManager.GetString(_storeRemotePurchaseSuccessfulId), PopupManager.PopupType.Small);
		}
	}
	#endregion

	public void Update() { }
}
