/*
 * Runs one store purchase at a time for a screen. It checks the price against the player's
 * balances, asks for confirmation, routes real-money items through RemotePurchase, and grants the
 * bought contents to PlayerProfile. The pending order is held in _storeData, which doubles as the
 * busy flag. BuySuccessed and BuyFailed report the order through EventBuyProcessCompleted and the
 * FlurryManager caller and then clear it; the exception is when BuyFailed switches into suggestion
 * mode and keeps the order open. Popup and RemotePurchase callbacks carry control between steps,
 * and each popup handler unsubscribes before it continues. When the player cannot afford an item,
 * a currency pack just large enough to cover the shortfall is looked up and offered instead.
 */
using Zenmetor.MobileAppTracking;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BuyHelper
{
    /// <summary>
    /// BuySuccessed reports only Success or SugestedItemSuccess. BuyFailed is public and passes on
    /// whatever value it is given, including SugestedItemSuccess when the suggestion controller
    /// reports success.
    /// </summary>
    public enum BuyResult
    {
        Success = 0,
        SugestedItemSuccess = 1,
        FailedMinimumLevel = 2,
        FailedRequiredTags = 3,
        FailedExcludedTags = 4,
        FailedCostSoftCurrency = 5,
        FailedCostHardCurrency = 6,
        FailedCancel = 7,
        FailedSugestedItemCancel = 8,
        FailedIAP = 9,
        FailedIAPCancelled = 10,
        FailedAnotherOrderInProgress = 11
    }

    /// <summary>
    /// Identifies the calling screen; here it is only forwarded to the FlurryManager caller and to
    /// the suggestion controller.
    /// </summary>
    public enum ScreenID
    {
        Store,
        CombatResultWin,
        CombatResultLost,
        CombatSecondChance,
        CombatPrepare,
        MiniStore,
        WorldMap,
        WelcomeBack,
        PlayerStats,
        PlayHaven,
        PrestitialPopup,
        Recover
    }

    /// <summary>
    /// Raised when an order finishes, with that order's StoreData and outcome. It is also raised
    /// for a rejected overlapping request, carrying the rejected item rather than the pending one.
    /// </summary>
    public Action<StoreData, BuyResult> EventBuyProcessCompleted;

    /// <summary>
    /// Raised when the success popup of a store purchase is confirmed, carrying the item that was
    /// bought.
    /// </summary>
    public Action<StoreData> EventSucessfullPopupDismissed;

    private ScreenID _screenId;

    private PlayerProfile _playerProfile;

    /// <summary>
    /// The order in progress. A non-null value means busy, so BuyItem rejects new requests until a
    /// success or failure path sets this back to null.
    /// </summary>
    private StoreData _storeData;

    /// <summary>
    /// Kept after _storeData is cleared so that dismissing the success popup can still report which
    /// item was bought.
    /// </summary>
    private StoreData _boughtStoreData;

    /// <summary>
    /// First suggested pack: the smallest pack covering the shortfall.
    /// </summary>
    private StoreData _storeDataSugestion1;

    /// <summary>
    /// Second suggested pack: the smallest pack covering the shortfall plus the first pack's
    /// amount, or null if there is none.
    /// </summary>
    private StoreData _storeDataSugestion2;

    /// <summary>
    /// Candidate store entries for pack suggestions. The sequence is stored as given and enumerated
    /// on every FindPackNeeded call.
    /// </summary>
    private IEnumerable<StoreData> _currencyItemList;

    private string _buyConfirmationTextId;

    private string _buyConfirmationTitleTextId;

    private string _buyConfirmationGenericTextId;

    private string _remotePurchaseSuccessfulTextId;

    private string _remotePurchaseSuccessfulTitleTextId;

    private string _remotePurchaseFailTextId;

    private string _remotePurchaseFailTitleTextId;

    private string _softCurrencyNeededTextId;

    private string _hardCurrencyNeededTextId;

    private string _currencySugestionTitleTextId;

    private string _currencySugestionTextId;

    private string _yes;

    private string _no;

    /// <summary>
    /// Set when suggestion mode starts and reset at each BuyItemInternal. A purchase that completes
    /// while it is set reports SugestedItemSuccess instead of Success.
    /// </summary>
    private bool _sugested;

    /// <summary>
    /// Stores the screen, the profile, the candidate list and the text ids that later popups use.
    /// </summary>
    public BuyHelper(ScreenID screenId, PlayerProfile playerProfile, IEnumerable<StoreData> storeDataList, string buyConfirmationTextId, string buyConfirmationGenericTextId, string buyConfirmationTitleTextId, string remotePurchaseSuccessfulTextId, string remotePurchaseSuccessfulTitleTextId, string remotePurchaseFailTextId, string remotePurchaseFailTitleTextId, string softCurrencyNeededTextId, string hardCurrencyNeededTextId, string currencySugestionTitleTextId, string currencySugestionTextId, string yes, string no, float infoPopupTime, GameObject softCurrency, GameObject hardCurrency)
    {
        _screenId = screenId;
        _playerProfile = playerProfile;
        _buyConfirmationTextId = buyConfirmationTextId;
        _buyConfirmationGenericTextId = buyConfirmationGenericTextId;
        _buyConfirmationTitleTextId = buyConfirmationTitleTextId;
        _remotePurchaseSuccessfulTextId = remotePurchaseSuccessfulTextId;
        _remotePurchaseSuccessfulTitleTextId = remotePurchaseSuccessfulTitleTextId;
        _remotePurchaseFailTextId = remotePurchaseFailTextId;
        _remotePurchaseFailTitleTextId = remotePurchaseFailTitleTextId;
        _softCurrencyNeededTextId = softCurrencyNeededTextId;
        _hardCurrencyNeededTextId = hardCurrencyNeededTextId;
        _currencySugestionTitleTextId = currencySugestionTitleTextId;
        _currencySugestionTextId = currencySugestionTextId;
        _yes = yes;
        _no = no;
        _currencyItemList = storeDataList;
    }

    /// <summary>
    /// Compares each part of the cost with the player's balance and ORs in one flag per shortfall,
    /// so both flags can be set together. For example, hard 10 and soft 500 against a balance of 5
    /// and 600 yields FailedHardCurrency only. An amount equal to the balance passes.
    /// </summary>
    public Cost.CheckResult CheckCost(Cost cost)
    {
        Cost.CheckResult checkResult = Cost.CheckResult.Success;
        if (cost.HardCurrency > _playerProfile.CurrentHardCurrency)
        {
            checkResult |= Cost.CheckResult.FailedHardCurrency;
        }
        if (cost.SoftCurrency > _playerProfile.CurrentSoftCurrency)
        {
            checkResult |= Cost.CheckResult.FailedSoftCurrency;
        }
        return checkResult;
    }

    public void BuyItem(StoreData storeData)
    {
        BuyItem(storeData, false);
    }

    /// <summary>
    /// Accepts a request only when no order is pending. Otherwise the new item is reported as
    /// FailedAnotherOrderInProgress and the pending order continues untouched. Passing
    /// externalConfirmation as true skips the confirmation popup.
    /// </summary>
    public void BuyItem(StoreData storeData, bool externalConfirmation)
    {
        if (_storeData == null)
        {
            _storeData = storeData;
            BuyItemInternal(externalConfirmation);
        }
        else
        {
            if (EventBuyProcessCompleted != null)
            {
                EventBuyProcessCompleted(storeData, BuyResult.FailedAnotherOrderInProgress);
            }
            FlurryManager.Instance.Caller.BuyProcessCompleted(storeData, BuyResult.FailedAnotherOrderInProgress, _screenId);
        }
    }

    private void BuyItemInternal(bool externalConfirmation)
    {
        // Resets suggestion mode so a fresh order never reports SugestedItemSuccess.
        _sugested = false;
        // Items with a valid IAP cost skip the currency check and go straight to the store flow.
        if (_storeData.IapCost.IsValid())
        {
            ProcessRemotePurchase();
        }
        else
        {
            Cost.CheckResult checkResult;
            // A promo price applies only when it has a non-zero part and the current time lies
            // inside the promo window, with both ends included.
            if (_storeData.PromoBuyCost.SoftCurrency != 0 || _storeData.PromoBuyCost.HardCurrency != 0)
            {
                DateTime start = new DateTime();
                DateTime end = new DateTime();
                // TryParse leaves DateTime.MinValue on failure. An unparsable end therefore fails
                // the window test and the regular price is checked, while an unparsable start
                // alone leaves the window open from the earliest date.
                DateTime.TryParse(_storeData.PromoStartDate + " " + _storeData.PromoStartTime, out start);
                DateTime.TryParse(_storeData.PromoEndDate + " " + _storeData.PromoEndTime, out end);
                if (TimeWrapper.Instance.Now(true) >= start && TimeWrapper.Instance.Now(true) <= end)
                {
                    checkResult = CheckCost(_storeData.PromoBuyCost);
                }
                else
                {
                    checkResult = CheckCost(_storeData.BuyCost);
                }
            }
            else
            {
                checkResult = CheckCost(_storeData.BuyCost);
            }
            // The hard-currency flag is tested first, so when both currencies are short the
            // failure is reported as FailedCostHardCurrency.
            if ((checkResult & Cost.CheckResult.FailedHardCurrency) != Cost.CheckResult.Success)
            {
                BuyFailed(BuyResult.FailedCostHardCurrency);
            }
            else if ((checkResult & Cost.CheckResult.FailedSoftCurrency) != Cost.CheckResult.Success)
            {
                BuyFailed(BuyResult.FailedCostSoftCurrency);
            }
            else if (SettingsManager.Instance.BuyingConfirmation && !externalConfirmation && !_storeData.OneTimeConsumable)
            {
                // Subscribed before the popup opens. PopupConfirmed and PopupNotConfirmed each
                // remove both handlers, so a later popup does not act on this order.
                PopupManager.Instance.EventPopupConfirmed += PopupConfirmed;
                PopupManager.Instance.EventPopupNotConfirmed += PopupNotConfirmed;
                // With item data, the item's localized name is inserted into the confirmation
                // text; without it, the generic text id is shown.
                if (_storeData.ItemData != null)
                {
                    PopupManager.Instance.ShowConfirmationPopup(_buyConfirmationTitleTextId, string.Format(LocaleManager.GetString(_buyConfirmationTextId), LocaleManager.GetString(_storeData.ItemData.Name)), PopupManager.PopupType.Small, _yes, _no);
                }
                else
                {
                    PopupManager.Instance.ShowConfirmationPopup(_buyConfirmationTitleTextId, _buyConfirmationGenericTextId, PopupManager.PopupType.Small, _yes, _no);
                }
            }
            else
            {
                BuySuccessed();
            }
        }
    }

    /// <summary>
    /// Marks the order as suggested, builds the offer text from the item name, price and shortfall,
    /// then opens a purchase popup and hooks the suggestion controller. The order stays in
    /// _storeData, so BuyItem rejects further requests until a suggestion handler ends it.
    /// </summary>
    private void StartSugestionMode(BuyResult result, int needed, StoreData storeData, StoreData firstSugestionStoreData, StoreData secondSugestionStoreData)
    {
        FlurryManager.Instance.Caller.BuyStartSuggestionMode();
        _sugested = true;
        string empty = string.Empty;
        string text;
        // Entries without item data use the store description as the text key.
        if (storeData.ItemData != null)
        {
            text = storeData.ItemData.Name;
        }
        else
        {
            text = storeData.Description;
        }
        // One text id serves both currencies. Format slots {1} and {3} receive ">" for soft
        // currency and "<" for hard, and the other slots receive the item text, the listed price
        // in that currency and the shortfall.
        empty = ((result != BuyResult.FailedCostSoftCurrency) ? string.Format(LocaleManager.GetString(_currencySugestionTextId), LocaleManager.GetString(text), "<", storeData.BuyCost.HardCurrency, "<", needed) : string.Format(LocaleManager.GetString(_currencySugestionTextId), LocaleManager.GetString(text), ">", storeData.BuyCost.SoftCurrency, ">", needed));
        // These handlers remove each other on every exit path, mirroring the plain confirmation
        // popup.
        PopupManager.Instance.EventPopupConfirmed += SugestionPopupConfirmed;
        PopupManager.Instance.EventPopupNotConfirmed += SugestionPopupNotConfirmed;

        PopupManager.Instance.ShowConfirmationIconPopup(_currencySugestionTitleTextId, empty, PopupManager.PopupType.Purchase, _yes, _no, null);
        // The controller is looked up on the window WindowManager holds after the popup is shown.
        // When none is present, only the popup's confirm and cancel handlers can end the
        // suggestion.
        CurrencySugestionController currencySugestionController = WindowManager.Instance.Window.GetComponent<CurrencySugestionController>();
        if (currencySugestionController != null)
        {
            currencySugestionController.Init(_storeDataSugestion1, _storeDataSugestion2, _playerProfile, _screenId);
            // Closing the controller cancels the order just as declining the popup does; its
            // success event ends the order with SugestedItemSuccess.
            currencySugestionController.EventCloseSugestionCurrency += SugestionPopupNotConfirmed;
            currencySugestionController.EventSuccessSugestionCurrency += UpSellPopupConfirmed;
        }
    }

    /// <summary>
    /// Ignores every popup type other than Info. On an Info close it unsubscribes itself and starts
    /// the store flow.
    /// </summary>
    private void PopupClosed(PopupManager.PopupType type)
    {
        if (type == PopupManager.PopupType.Info)
        {
            PopupManager.Instance.EventPopupClosed -= PopupClosed;
            ProcessRemotePurchase();
        }
    }

    /// <summary>
    /// Accepting the offer starts the store flow for the order still held in _storeData, with
    /// _sugested still set.
    /// </summary>
    private void SugestionPopupConfirmed()
    {
        PopupManager.Instance.EventPopupConfirmed -= SugestionPopupConfirmed;
        PopupManager.Instance.EventPopupNotConfirmed -= SugestionPopupNotConfirmed;
        ProcessRemotePurchase();
    }

    private void SugestionPopupNotConfirmed()
    {
        PopupManager.Instance.EventPopupConfirmed -= SugestionPopupConfirmed;
        PopupManager.Instance.EventPopupNotConfirmed -= SugestionPopupNotConfirmed;
        // Ends the order as FailedSugestedItemCancel through the generic branch of BuyFailed.
        BuyFailed(BuyResult.FailedSugestedItemCancel);
    }

    /// <summary>
    /// Reported through BuyFailed, whose final branch raises EventBuyProcessCompleted with
    /// SugestedItemSuccess and clears the order without granting anything here.
    /// </summary>
    private void UpSellPopupConfirmed()
    {
        PopupManager.Instance.EventPopupConfirmed -= SugestionPopupConfirmed;
        PopupManager.Instance.EventPopupNotConfirmed -= SugestionPopupNotConfirmed;
        BuyFailed(BuyResult.SugestedItemSuccess);
    }

    private void PopupConfirmed()
    {
        PopupManager.Instance.EventPopupConfirmed -= PopupConfirmed;
        PopupManager.Instance.EventPopupNotConfirmed -= PopupNotConfirmed;
        BuySuccessed();
    }

    private void PopupNotConfirmed()
    {
        PopupManager.Instance.EventPopupConfirmed -= PopupConfirmed;
        PopupManager.Instance.EventPopupNotConfirmed -= PopupNotConfirmed;
        BuyFailed(BuyResult.FailedCancel);
    }

    /// <summary>
    /// Runs on PopupManager's coroutine host, because this class is not a MonoBehaviour. After the
    /// delay it fails with FailedIAP if any order is still pending; that path closes the loading
    /// popup, ends store transactions and unpauses.
    /// </summary>
    private IEnumerator PurchaseTimeout(float time)
    {
        yield return new WaitForSeconds(time);
        if (_storeData != null)
        {
            BuyFailed(BuyResult.FailedIAP);
        }
    }

    /// <summary>
    /// Unsubscribes first. _boughtStoreData is cleared only when a listener received it.
    /// </summary>
    private void SucessfullPopupDismissed()
    {
        PopupManager.Instance.EventPopupConfirmed -= SucessfullPopupDismissed;
        if (EventSucessfullPopupDismissed != null)
        {
            EventSucessfullPopupDismissed(_boughtStoreData);
            _boughtStoreData = null;
        }
    }

    /// <summary>
    /// On iPhone and Android it installs the five RemotePurchase callbacks by assignment, which
    /// replaces whatever handlers were set before. It then pauses the game with the IAP reason and
    /// asks whether payments are possible; the answer arrives in RemoteCanMakePaiments. On any
    /// other platform the purchase is granted immediately through BuySuccessed.
    /// </summary>
    private void ProcessRemotePurchase()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
        {
            RemotePurchase.Instance.EventPurchaseSucessfull = RemotePurchaseSucessfull;
            RemotePurchase.Instance.EventPurchaseFail = RemotePurchaseFail;
            RemotePurchase.Instance.EventProductDataReceived = RemoteProductDataReceived;
            RemotePurchase.Instance.EventProductDataFail = RemoteProductDataFail;
            RemotePurchase.Instance.EventCanMakePaiments = RemoteCanMakePaiments;
            GameManager.Instance.PauseInvoker = GameManager.PauseReason.IAP;
            // Builds that pass this build-type check show a loading popup and arm a 15-second
            // timeout; other builds rely only on the store callbacks.
            if (AJavaTools.Properties.GetBuildType() != "amazon")
            {
                PopupManager.Instance.ShowLoadingPopup();
            }
            if (AJavaTools.Properties.GetBuildType() != "amazon")
            {
                PopupManager.Instance.StartCoroutine(PurchaseTimeout(15f));
            }
            RemotePurchase.Instance.CanMakePaiments();
        }
        else
        {
            BuySuccessed();
        }
    }

    /// <summary>
    /// Delegates directly to RemotePurchase, with no order bookkeeping.
    /// </summary>
    public void RestoreTransactions()
    {
        RemotePurchase.Instance.RestoreTransactions();
    }

    /// <summary>
    /// Among suggested real-money currency packs, returns the one whose amount of the short
    /// currency is the smallest that still covers needed. Example: needed 300 with packs of 250,
    /// 500 and 1200 keeps 500 and 1200 and returns 500. On a tie the earlier pack is kept; when
    /// nothing qualifies, null is returned.
    /// </summary>
    private StoreData FindPackNeeded(BuyResult result, float needed)
    {
        List<StoreData> list = new List<StoreData>();
        foreach (StoreData item in _currencyItemList)
        {
            if (ItemData.GetItemType(item.ItemData) == ItemData.ItemType.Currency && item.IapCost.IsValid() && item.SugestedItem)
            {
                ItemCurrency itemCurrency = (ItemCurrency)item.ItemData;
                float num = 0f;
                // Any result other than FailedCostSoftCurrency measures hard currency.
                num = ((result != BuyResult.FailedCostSoftCurrency) ? itemCurrency.HardCurrency : itemCurrency.SoftCurrency);
                if (num >= needed)
                {
                    list.Add(item);
                }
            }
        }
        float num2 = float.MaxValue;
        StoreData result2 = null;
        foreach (StoreData item2 in list)
        {
            ItemCurrency itemCurrency2 = (ItemCurrency)item2.ItemData;
            float num3 = 0f;
            num3 = ((result != BuyResult.FailedCostSoftCurrency) ? itemCurrency2.HardCurrency : itemCurrency2.SoftCurrency);
            if (num3 < num2)
            {
                num2 = num3;
                result2 = item2;
            }
        }
        return result2;
    }

    /// <summary>
    /// Deducts the in-game price when there is no IAP cost, grants the contents by item type, wraps
    /// up a store transaction, reports the result, clears the order and saves. Passing data while
    /// no order is pending adopts it as the order and skips the store wrap-up and success popup.
    /// Passing data while an order is pending ignores it and completes the pending order.
    /// </summary>
    public void BuySuccessed(StoreData data = null)
    {
        bool flag = false;
        if (data != null && _storeData == null)
        {
            flag = true;
            _storeData = data;
        }
        // Copied before _storeData is cleared so SucessfullPopupDismissed can still report the
        // item.
        _boughtStoreData = _storeData;
        if (!_storeData.IapCost.IsValid())
        {
            // The spend is recorded under the item id, or under the store id when the entry has no
            // item data.
            string id = (_storeData.ItemData == null) ? _storeData.Id : _storeData.ItemData.Id;
            // Repeats the promo-window choice from BuyItemInternal against the current time.
            if (_storeData.PromoBuyCost.SoftCurrency != 0 || _storeData.PromoBuyCost.HardCurrency != 0)
            {
                DateTime start = new DateTime();
                DateTime end = new DateTime();
                DateTime.TryParse(_storeData.PromoStartDate + " " + _storeData.PromoStartTime, out start);
                DateTime.TryParse(_storeData.PromoEndDate + " " + _storeData.PromoEndTime, out end);
                if (TimeWrapper.Instance.Now(true) >= start && TimeWrapper.Instance.Now(true) <= end)
                {
                    _playerProfile.ApplyCost(_storeData.PromoBuyCost, id);
                }
                else
                {
                    _playerProfile.ApplyCost(_storeData.BuyCost, id);
                }
            }
            else
            {
                _playerProfile.ApplyCost(_storeData.BuyCost, id);
            }
        }
        if (_storeData.ItemData != null)
        {
            switch (ItemData.GetItemType(_storeData.ItemData))
            {
                // Equipment is added to the inventory and equipped at once.
                case ItemData.ItemType.Equippable:
                    _playerProfile.PlayerInventory.AddItem(_storeData);
                    _playerProfile.EquipItem((ItemEquippable)_storeData.ItemData);
                    break;
                case ItemData.ItemType.StatsModifier:
                    {
                        ItemStatsModifier itemStatsModifier = (ItemStatsModifier)_storeData.ItemData;
                        _playerProfile.AddPointsStamina(itemStatsModifier.Stamina);
                        _playerProfile.AddPointsHP(itemStatsModifier.HitPoints);
                        _playerProfile.AddPointsAttack(itemStatsModifier.Attack);
                        _playerProfile.AddPointsStatPoints(itemStatsModifier.SkillPoints);
                        // The respec is applied after the point grants above.
                        if (itemStatsModifier.RespecPoints)
                        {
                            _playerProfile.RespecStatPoints();
                        }
                        break;
                    }
                case ItemData.ItemType.ConsumablePack:
                    {
                        // Only the consumable type equal to the enum's default (zero) value is
                        // stored in the inventory; packs of any other type add nothing here.
                        ItemConsumablePack.ConsumableType type = ((ItemConsumablePack)_storeData.ItemData).Type;
                        if (type == default(ItemConsumablePack.ConsumableType))
                        {
                            _playerProfile.PlayerInventory.AddItem(_storeData);
                        }
                        break;
                    }
                case ItemData.ItemType.Currency:
                    {
                        ItemCurrency itemCurrency = (ItemCurrency)_storeData.ItemData;
                        FlurryManager.Instance.Caller.HCReceivedSource = "CurrencyPack";
                        // The source label is "Gift - " plus the store id for one-time
                        // consumables, and otherwise the lowercased, trimmed Android IAP id. Only
                        // one-time consumables pass the award tag with hard currency.
                        _playerProfile.AddSoftCurrency(itemCurrency.SoftCurrency, _storeData.OneTimeConsumable ? ("Gift - " + _storeData.Id) : _storeData.IapCost.IapIdAndroid.ToLower().Trim());
                        _playerProfile.AddHardCurrency(itemCurrency.HardCurrency, _storeData.OneTimeConsumable ? ("Gift - " + _storeData.Id) : _storeData.IapCost.IapIdAndroid.ToLower().Trim(), _storeData.OneTimeConsumable ? "CREDIT_IN_GAME_AWARD" : null);
                        // One-time consumables are also added to the inventory.
                        if (_storeData.OneTimeConsumable)
                        {
                            _playerProfile.PlayerInventory.AddItem(_storeData);
                        }
                        break;
                    }
                case ItemData.ItemType.Set:
                    {
                        ItemSet itemSet = (ItemSet)_storeData.ItemData;
                        // Each element of a set is granted by the same rules as a single item. The
                        // difference is that currency labels always use the store id and hard
                        // currency always carries the award tag.
                        foreach (ItemData element in itemSet.Elements)
                        {
                            if (ItemData.GetItemType(element) == ItemData.ItemType.Equippable)
                            {
                                _playerProfile.PlayerInventory.AddItem(element);
                                _playerProfile.EquipItem((ItemEquippable)element);
                            }
                            if (ItemData.GetItemType(element) == ItemData.ItemType.ConsumablePack && ((ItemConsumablePack)element).Type == default(ItemConsumablePack.ConsumableType))
                            {
                                _playerProfile.PlayerInventory.AddItem(element);
                            }
                            if (ItemData.GetItemType(element) == ItemData.ItemType.Currency)
                            {
                                FlurryManager.Instance.Caller.HCReceivedSource = "CurrencyPack";
                                ItemCurrency itemCurrency2 = (ItemCurrency)element;
                                _playerProfile.AddSoftCurrency(itemCurrency2.SoftCurrency, (_storeData.OneTimeConsumable ? "Gift - " : string.Empty) + _storeData.Id);
                                _playerProfile.AddHardCurrency(itemCurrency2.HardCurrency, (_storeData.OneTimeConsumable ? "Gift - " : string.Empty) + _storeData.Id, "CREDIT_IN_GAME_AWARD");
                            }
                            if (ItemData.GetItemType(element) == ItemData.ItemType.StatsModifier)
                            {
                                ItemStatsModifier itemStatsModifier2 = (ItemStatsModifier)element;
                                _playerProfile.AddPointsStamina(itemStatsModifier2.Stamina);
                                _playerProfile.AddPointsHP(itemStatsModifier2.HitPoints);
                                _playerProfile.AddPointsAttack(itemStatsModifier2.Attack);
                                _playerProfile.AddPointsStatPoints(itemStatsModifier2.SkillPoints);
                                if (itemStatsModifier2.RespecPoints)
                                {
                                    _playerProfile.RespecStatPoints();
                                }
                            }
                        }
                        if (_storeData.OneTimeConsumable)
                        {
                            _playerProfile.PlayerInventory.AddItem(_storeData);
                        }
                        break;
                    }
            }
        }
        // Store purchases close the loading popup and end the store transaction on mobile, then
        // unpause the game. Builds that pass the build-type check also show a success popup whose
        // confirmation raises EventSucessfullPopupDismissed.
        if (_storeData.IapCost.IsValid() && !flag)
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
            {
                if (AJavaTools.Properties.GetBuildType() != "amazon")
                {
                    PopupManager.Instance.ClosePopup();
                }
                RemotePurchase.Instance.EndTransactions();
            }
            GameManager.Instance.PauseInvoker = GameManager.PauseReason.Unpaused;
            if (AJavaTools.Properties.GetBuildType() != "amazon")
            {
                PopupManager.Instance.ShowSingleConfirmationPopup(_remotePurchaseSuccessfulTitleTextId, _remotePurchaseSuccessfulTextId, PopupManager.PopupType.Small);
                PopupManager.Instance.EventPopupConfirmed += SucessfullPopupDismissed;
            }
            MobileAppTracking.TrackAction("IAPCompleted");
        }
        // After suggestion mode the outcome is SugestedItemSuccess. Clearing _storeData in either
        // branch is what lets BuyItem accept the next order.
        if (_sugested)
        {
            if (EventBuyProcessCompleted != null)
            {
                EventBuyProcessCompleted(_storeData, BuyResult.SugestedItemSuccess);
            }
            FlurryManager.Instance.Caller.BuyProcessCompleted(_storeData, BuyResult.SugestedItemSuccess, _screenId);
            QuestsManager.Instance.OnItemBought(_storeData.ItemData.Id);
            _storeData = null;
        }
        else
        {
            if (EventBuyProcessCompleted != null)
            {
                EventBuyProcessCompleted(_storeData, BuyResult.Success);
            }
            FlurryManager.Instance.Caller.BuyProcessCompleted(_storeData, BuyResult.Success, _screenId);
            if (_storeData.ItemData != null)
            {
                QuestsManager.Instance.OnItemBought(_storeData.ItemData.Id);
            }
            _storeData = null;
        }
        // Requests an immediate save after granting; skipped when no GameManager instance exists.
        if (GameManager.Instance != null)
        {
            GameManager.Instance.SaveImmediately();
        }
    }

    /// <summary>
    /// Logs the failure, then either opens suggestion mode for a currency shortfall or ends the
    /// order with the given result. The two currency branches read _storeData, so they expect a
    /// pending order.
    /// </summary>
    public void BuyFailed(BuyResult result)
    {
        if (_storeData != null)
        {
            FlurryManager.Instance.Caller.BuyFailed(_storeData, result, _screenId);
        }
        if (result == BuyResult.FailedCostSoftCurrency)
        {
            // The shortfall is measured against the regular price. Example: a price of 800 with
            // 500 owned gives 300. With a first pack of 500, the second lookup needs 300 + 500 =
            // 800 and returns the smallest pack of at least 800, or null.
            int needed = _storeData.BuyCost.SoftCurrency - _playerProfile.CurrentSoftCurrency;
            _storeDataSugestion1 = FindPackNeeded(result, needed);
            if (_storeDataSugestion1 != null)
            {
                float needed2 = needed + ((ItemCurrency)_storeDataSugestion1.ItemData).SoftCurrency;
                _storeDataSugestion2 = FindPackNeeded(result, needed2);
                // Returns with the order still pending; the suggestion handlers finish it later.
                StartSugestionMode(result, needed, _storeData, _storeDataSugestion1, _storeDataSugestion2);
                return;
            }
            // When no pack covers the shortfall, the needed amount is shown and the order ends
            // here.
            PopupManager.Instance.ShowSimplePopup(_remotePurchaseFailTitleTextId, string.Format(LocaleManager.GetString(_softCurrencyNeededTextId), needed), PopupManager.PopupType.Small);
            if (EventBuyProcessCompleted != null)
            {
                EventBuyProcessCompleted(_storeData, result);
            }
            FlurryManager.Instance.Caller.BuyProcessCompleted(_storeData, result, _screenId);
            _storeDataSugestion1 = null;
            _storeData = null;
        }
        else if (result == BuyResult.FailedCostHardCurrency)
        {
            int needed3 = _storeData.BuyCost.HardCurrency - _playerProfile.CurrentHardCurrency;
            _storeDataSugestion1 = FindPackNeeded(result, needed3);
            if (_storeDataSugestion1 != null)
            {
                // Same two-step lookup as the soft branch, using hard-currency amounts.
                float needed4 = needed3 + ((ItemCurrency)_storeDataSugestion1.ItemData).HardCurrency;
                _storeDataSugestion2 = FindPackNeeded(result, needed4);
                StartSugestionMode(result, needed3, _storeData, _storeDataSugestion1, _storeDataSugestion2);
                return;
            }
            PopupManager.Instance.ShowSimplePopup(_remotePurchaseFailTitleTextId, string.Format(LocaleManager.GetString(_hardCurrencyNeededTextId), needed3), PopupManager.PopupType.Small);
            if (EventBuyProcessCompleted != null)
            {
                EventBuyProcessCompleted(_storeData, result);
            }
            if (_storeData != null)
            {
                FlurryManager.Instance.Caller.BuyProcessCompleted(_storeData, result, _screenId);
            }
            _storeDataSugestion1 = null;
            _storeData = null;
        }
        else
        {
            // Store failures undo what ProcessRemotePurchase set up: the loading popup, the open
            // transaction and the IAP pause. A user cancellation gets no failure popup.
            if (result == BuyResult.FailedIAP || result == BuyResult.FailedIAPCancelled)
            {
                if (AJavaTools.Properties.GetBuildType() != "amazon")
                {
                    PopupManager.Instance.ClosePopup();
                }
                RemotePurchase.Instance.EndTransactions();
                GameManager.Instance.PauseInvoker = GameManager.PauseReason.Unpaused;
                if (AJavaTools.Properties.GetBuildType() != "amazon" && result != BuyResult.FailedIAPCancelled)
                {
                    PopupManager.Instance.ShowSimplePopup(_remotePurchaseFailTitleTextId, _remotePurchaseFailTextId, PopupManager.PopupType.Small);
                }
            }
            if (EventBuyProcessCompleted != null)
            {
                EventBuyProcessCompleted(_storeData, result);
            }
            if (_storeData != null)
            {
                FlurryManager.Instance.Caller.BuyProcessCompleted(_storeData, result, _screenId);
            }
            _storeData = null;
        }
    }

    /// <summary>
    /// Completes the pending order only when productId equals the order's platform IAP id in lower
    /// case. Only the local id is lowercased, so productId must match it exactly. Any other
    /// product, or a callback that arrives with no pending order, goes to
    /// GameManager.HandleAsyncIAP.
    /// </summary>
    private void RemotePurchaseSucessfull(string productId, int quantity)
    {
        Debug.Log("RemotePurchaseSucessfull " + productId);
        if (_storeData != null)
        {
            string empty = string.Empty;
            // On platforms other than iPhone and Android the id stays empty, so it matches only an
            // empty productId.
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                empty = _storeData.IapCost.IapId;
            }
            else if (Application.platform == RuntimePlatform.Android)
            {
                empty = _storeData.IapCost.IapIdAndroid;
            }
            if (empty.ToLower() == productId)
            {
                BuySuccessed();
            }
            else
            {
                GameManager.Instance.HandleAsyncIAP(productId);
            }
        }
        else
        {
            GameManager.Instance.HandleAsyncIAP(productId);
        }
    }

    /// <summary>
    /// Only the exact error "purchase.cancelled" counts as a cancellation. Every other error,
    /// including the fixed codes passed in below, ends as FailedIAP.
    /// </summary>
    private void RemotePurchaseFail(string error)
    {
        FlurryManager.Instance.Caller.BuyIapFailedError(error);
        if ("purchase.cancelled" == error)
        {
            BuyFailed(BuyResult.FailedIAPCancelled);
        }
        else
        {
            BuyFailed(BuyResult.FailedIAP);
        }
    }

    /// <summary>
    /// An empty list is treated as an invalid identifier. Otherwise only the first product is used:
    /// its price is logged and one unit is purchased.
    /// </summary>
    private void RemoteProductDataReceived(List<RemotePurchase.ProductData> list)
    {
        if (list.Count == 0)
        {
            RemotePurchaseFail("request.datalist.invalidIdentifier");
            return;
        }
        RemotePurchase.ProductData productData = list[0];
        FlurryManager.Instance.Caller.OpenIAPBuyPopup(_storeData, productData.CurrencySymbol + " " + productData.Price);
        Debug.Log("product data sucessfull retrived. purchasing: " + productData.Identifier + " " + productData.Title + " " + productData.Price);
        RemotePurchase.Instance.PurchaseProduct(productData.Identifier, 1);
    }

    private void RemoteProductDataFail(string error)
    {
        // The store's error text is dropped in favour of a fixed code.
        RemotePurchaseFail("request.datalist.fail");
    }

    /// <summary>
    /// Requests the purchase by the lowercased Android IAP id with quantity 0 on both mobile
    /// platforms. The outcome arrives in RemotePurchaseSucessfull or RemotePurchaseFail.
    /// </summary>
    private void RemoteCanMakePaiments(bool supported)
    {
        if (supported)
        {
            RemotePurchase.Instance.PurchaseProduct(_storeData.IapCost.IapIdAndroid.ToLower(), 0);
        }
        else
        {
            RemotePurchaseFail("payment.supported.no");
        }
    }
}
