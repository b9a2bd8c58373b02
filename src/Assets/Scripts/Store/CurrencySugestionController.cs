/*
 * Runs a popup that offers up to two store items for purchase. Init must be called after Awake.
 * For each item it instantiates a card from the prefab, picks and labels a buy button by cost
 * type, and parents the card to its anchor. Taps on those buttons go to a BuyHelper created for
 * the given screen. Its completion callback, HandleBuyResult, closes popups or windows and raises
 * the success or close event depending on the screen and the result.
 */
using UnityEngine;

public class CurrencySugestionController : MonoBehaviour {

	/// <summary>
	/// Set by Init and bought by OnBuy1 and OnBuy2 respectively.
	/// </summary>
	private StoreData _storeItem1;
	private StoreData _storeItem2;
	private PlayerProfile _playerProfile;

	private BuyHelper _buyHelper;
	/// <summary>
	/// Decides, in HandleBuyResult, how windows and popups are closed after a successful purchase.
	/// </summary>
	private BuyHelper.ScreenID _screenID;

	public SpriteText _itemName;
	public GameObject _cardPrefab;

	public Transform _anchor1;
	public Transform _anchor2;

	public UIButton _btnClose;
	public UIButton _btnBuy1;
	public UIButton _btnBuy2;

	[TextId]
    public string _storeRemotePurchaseSuccessfulTitleId = "storeRemotePurchaseSuccessfulTitle";
    [TextId]
    public string _storeRemotePurchaseSuccessfulId = "storeRemotePurchaseSuccessful";
    [TextId]
    public string _storeRemotePurchaseFailId = "storeRemotePurchaseFail";
    [TextId]
    public string _storeRemotePurchaseFailTitleId = "storeRemotePurchaseFailTitle";

    /// <summary>
    /// Raised when the popup is closed with the close button or back key, when an IAP purchase is
    /// cancelled, and for results other than success or IAP failure.
    /// </summary>
    public System.Action EventCloseSugestionCurrency;
    public System.Action EventSuccessSugestionCurrency;

	/// <summary>
	/// Hides any buttons assigned in the inspector. Init then replaces both fields with buttons
	/// taken from the instantiated cards.
	/// </summary>
	public void Awake() {
		if (_btnClose != null) {
			_btnClose.AddInputDelegate(OnClose);
		}
		if (_btnBuy1 != null) {
			_btnBuy1.gameObject.SetActiveRecursively(false);
		}
        if (_btnBuy2 != null) {
            _btnBuy2.gameObject.SetActiveRecursively(false);
        }
	}
	
	public void Init(StoreData storeItem1, StoreData storeItem2, PlayerProfile playerProfile, BuyHelper.ScreenID screenId) {
		_storeItem1 = storeItem1;
		_storeItem2 = storeItem2;
		_playerProfile = playerProfile;
		_screenID = screenId;

		// Assigning the callback with "=" replaces any handler already on this helper rather than
		// adding to it.
		_buyHelper = BuyHelperFactory.Instance.Create(screenId);
		_buyHelper.EventBuyProcessCompleted = new System.Action<StoreData, BuyHelper.BuyResult>(HandleBuyResult);

        GameObject card = (GameObject)GameObject.Instantiate(_cardPrefab);
        ItemCardController controller = card.GetComponent<ItemCardController>();
        
        if ((_storeItem1 != null) && (_storeItem1.ItemData != null)) {
			controller.FillData(_storeItem1, _playerProfile, false);
			// Cost checks run in priority order: IAP, then hard currency, then soft currency.
			// Example: hard 0 and soft 50 shows a button set up as Setup(false, 50). If none
			// applies, no button is activated or wired.
			if(_storeItem1.IapCost.IsValid()) {
				_btnBuy1 = controller._btnBuyIAP;
                _btnBuy1.gameObject.SetActiveRecursively(true);
				// Without arguments, the button card shows only its title and no price.
				_btnBuy1.GetComponent<ButtonCard>().Setup();
				_btnBuy1.AddInputDelegate(OnBuy1);
			}
			else if (_storeItem1.BuyCost.HardCurrency > 0) {
                _btnBuy1 = controller._btnBuy;
				_btnBuy1.gameObject.SetActiveRecursively(true);
				_btnBuy1.GetComponent<ButtonCard>().Setup(true, _storeItem1.BuyCost.HardCurrency);
                _btnBuy1.AddInputDelegate(OnBuy1);
			}
			else if (_storeItem1.BuyCost.SoftCurrency > 0) {
				_btnBuy1 = controller._btnBuy;
                _btnBuy1 = controller._btnBuyIAP;
				_btnBuy1.gameObject.SetActiveRecursively(true);
				_btnBuy1.GetComponent<ButtonCard>().Setup(false, _storeItem1.BuyCost.SoftCurrency);
				_btnBuy1.AddInputDelegate(OnBuy1);
			}

			// Set a parent node for this game object
			controller.transform.parent = _anchor1;
			// Parenting first and then resetting the transform places the card exactly on the
			// anchor.
			Utils.ResetXform(controller.transform);

			// Now we can initialize it
			controller.CurrencySugestionCard();
		}
        else {
            Debug.LogWarning("CurrencySugestionController: All items of the set must have at least one store data!");
        }

		// Now creates the second item
		if (_storeItem2 != null) {
	        card = (GameObject)GameObject.Instantiate(_cardPrefab);
	        controller = card.GetComponent<ItemCardController>();
			// Uses the same cost priority as the first card.
			if(_storeItem2.IapCost.IsValid()) {
				_btnBuy2 = controller._btnBuyIAP;
                _btnBuy2.gameObject.SetActiveRecursively(true);
				_btnBuy2.GetComponent<ButtonCard>().Setup();
				_btnBuy2.AddInputDelegate(OnBuy2);
			}
			else if (_storeItem2.BuyCost.HardCurrency > 0) {
				_btnBuy2 = controller._btnBuy;
				_btnBuy2.gameObject.SetActiveRecursively(true);
				_btnBuy2.GetComponent<ButtonCard>().Setup(true, _storeItem2.BuyCost.HardCurrency);
				_btnBuy2.AddInputDelegate(OnBuy2);
			}
			else if (_storeItem2.BuyCost.SoftCurrency > 0) {
				_btnBuy2 = controller._btnBuy;
				_btnBuy2 = controller._btnBuyIAP;
				_btnBuy2.gameObject.SetActiveRecursively(true);
				_btnBuy2.GetComponent<ButtonCard>().Setup(false, _storeItem2.BuyCost.SoftCurrency);
				_btnBuy2.AddInputDelegate(OnBuy2);
			}
			controller.FillData(_storeItem2, _playerProfile, false);
			
			// Set a parent node for this game object
			controller.transform.parent = _anchor2;
			Utils.ResetXform(controller.transform);
			
			// Now we can initialize it
			controller.CurrencySugestionCard();
		}
        else {
            // With no second item, the first anchor is moved to world x = 0.
            Vector3 position = _anchor1.transform.position;
            position.x = 0;
            _anchor1.transform.position = position;
            Debug.LogWarning("CurrencySugestionController: All items of the set must have at least one store data!");
        }
	}

	/// <summary>
	/// The back key behaves like tapping the close button.
	/// </summary>
	public void BackKey() {
		PopupManager.Instance.ClosePopup();
		if (EventCloseSugestionCurrency != null) {
			EventCloseSugestionCurrency();
		}
	}

	public void OnClose(ref POINTER_INFO inf) {
		// Only TAP events act, and all other pointer events are ignored.
		if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP) {
			PopupManager.Instance.ClosePopup();
			if (EventCloseSugestionCurrency != null) {
                EventCloseSugestionCurrency();
			}
		}
	}
	
	public void OnBuy1(ref POINTER_INFO inf) {
		if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP) {
			_buyHelper.BuyItem(_storeItem1);
		}
	}

	public void OnBuy2(ref POINTER_INFO inf) {
		if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP) {
			_buyHelper.BuyItem(_storeItem2);
		}
	}

	
	/// <summary>
	/// On success there are three cases. Screens other than CombatSecondChance and CombatResultLost
	/// raise the success event, close all windows and show a success popup. CombatResultLost closes
	/// two popups, raises success and shows the popup. CombatSecondChance closes two popups and
	/// raises success without a confirmation popup.
	/// </summary>
	private void HandleBuyResult(StoreData storeData, BuyHelper.BuyResult result) {
		if (result == BuyHelper.BuyResult.Success) {
            if ((_screenID != BuyHelper.ScreenID.CombatSecondChance) && (_screenID != BuyHelper.ScreenID.CombatResultLost)) {
                if (EventSuccessSugestionCurrency != null) {
                    EventSuccessSugestionCurrency();
                }
                WindowManager.Instance.CloseAllWindows();
				PopupManager.Instance.ShowSimplePopup(LocaleManager.GetString(_storeRemotePurchaseSuccessfulTitleId), LocaleManager.GetString(_storeRemotePurchaseSuccessfulId), PopupManager.PopupType.Small);
			}
			else if (_screenID == BuyHelper.ScreenID.CombatResultLost) {
                // The popups are closed before the success event is raised, so handlers run after
                // they are gone.
                PopupManager.Instance.ClosePopup();
                PopupManager.Instance.ClosePopup();
                if (EventSuccessSugestionCurrency != null) {
                    EventSuccessSugestionCurrency();
                }
				PopupManager.Instance.ShowSimplePopup(LocaleManager.GetString(_storeRemotePurchaseSuccessfulTitleId), LocaleManager.GetString(_storeRemotePurchaseSuccessfulId), PopupManager.PopupType.Small);
			}
			else {
                PopupManager.Instance.ClosePopup();
                PopupManager.Instance.ClosePopup();
                if (EventSuccessSugestionCurrency != null) {
                    EventSuccessSugestionCurrency();
                }
			}
		}
		else if (result == BuyHelper.BuyResult.FailedIAP || result == BuyHelper.BuyResult.FailedIAPCancelled) {
			PopupManager.Instance.ClosePopup();
			RemotePurchase.Instance.EndTransactions();
			if (result != BuyHelper.BuyResult.FailedIAPCancelled) {
				PopupManager.Instance.ShowSimplePopup(LocaleManager.GetString(_storeRemotePurchaseFailTitleId), LocaleManager.GetString(_storeRemotePurchaseFailId), PopupManager.PopupType.Small);
			}
			else {
                EventCloseSugestionCurrency();
			}
		}
		else {
			// Any other result closes the popup and raises the close event.
			PopupManager.Instance.ClosePopup();
            EventCloseSugestionCurrency();
		}
	}

	// Update is called once per frame
	public void Update () {
	
	}
}
