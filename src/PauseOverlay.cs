/*
 * Runs the in-combat pause screen: its restart, surrender, settings and unpause buttons, plus a
 * scrolling mini store of suggested items. Callers set enemy data and then the player profile,
 * which builds the buy helper and fills the suggestion list. Awake sizes the UI list from that
 * list's count, so the list must be filled or assigned before the object first wakes. Button taps
 * open confirmation popups whose OK choice names a private handler here, and those handlers raise
 * the public Action events. Purchase outcomes come back through BuyResult, which shows a popup,
 * records the bought item and refreshes the cards.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class PauseOverlay : MonoBehaviour
{
    public GameObject _restartObject;
    public GameObject _surrenderObject;
    public GameObject _settingsObject;
    public GameObject _unpauseObject;
    public GameObject _softCurrencyLabel;
    public GameObject _hardCurrencyLabel;
    public ItemData _addSoftCurrencyItem;
    public ItemData _addHardCurrencyItem;
    [TextId] public string _warningTextId;
    [TextId] public string _restartWarningTextId;
    [TextId] public string _okTextId;
    [TextId] public string _cancelTextId;
    [TextId] public string _surrenderWarningTextId;
    [TextId] public string _quitWarningTextId;
    [TextId] public string _remotePurchaseSuccessfulTitleTextId;
    [TextId] public string _remoteRestartBattleTextId;
    [TextId] public string _remotePurchaseSuccessfulTextId;
    [TextId] public string _remotePotionPurchaseSuccessfulTextId;
    [TextId] public string _remotePurchaseFailTitleTextId;
    [TextId] public string _remotePurchaseFailTextId;

    public GameObject _optionsObject;
    public UIPageScrollList _UIList;
    public GameObject _righArrow;
    public GameObject _leftArrow;

    public GameObject _questsAnchor;
    public bool _disableQuests;

    private UIButton _restartButton;
    private UIButton _surrenderButton;
    private UIButton _settingsButton;
    /// <summary>
    /// Suggested StoreData entries in display order; the UI list's card index maps straight into
    /// it.
    /// </summary>
    private ArrayList _suggestedItens;
    /// <summary>
    /// Item from the last successful purchase, matched by reference in EventPurchasePopupOk to
    /// animate its card.
    /// </summary>
    StoreData _boughtStoreData;

    private UIButton _unpauseButton;

    /// <summary>
    /// Set by Enable and Disable; Update drives the scroll arrows only while this is true.
    /// </summary>
    public bool IsEnabled
    { get; private set; }

    public Action EventRestart;
    public Action EventRestartFromMiniStore;
    public Action EventGoToLeagueMenu;
    public Action EventSettings;
    public Action EventPotionBought;
    public Action EventSurrender;
    public Action<WorldMapActData.CombatData.EventMasteryLevel, bool> EventCombatEnd;
    public Action EventUnpause;

    /// <summary>
    /// Raised one frame after Enable, from StoreListInitializated.
    /// </summary>
    public Action EventStoreInitializated;

    public ArrayList SuggestedItens
    {
        get
        {
            return _suggestedItens;
        }

        set
        {
            _suggestedItens = value;
        }
    }

    public ItemCardController[] CardControllerList()
    {
        // Passing true includes cards that sit on inactive objects.
        return _UIList.gameObject.GetComponentsInChildren<ItemCardController>(true);
    }

    public void EnableListDrag()
    {
        _UIList.CanScroll = true;
    }

    public void DisableListDrag()
    {
        // Resets to the start before locking, so a locked list shows its first items.
        _UIList.ScrollPosition = 0;
        _UIList.CanScroll = false;
    }

    void Awake()
    {
        _restartButton = _restartObject.GetComponent<UIButton>();
        _restartButton.AddInputDelegate(OnRestart);

        _surrenderButton = _surrenderObject.GetComponent<UIButton>();
        _surrenderButton.AddInputDelegate(OnSurrender);

        _unpauseButton = _unpauseObject.GetComponent<UIButton>();
        _unpauseButton.AddInputDelegate(OnUnpause);

        _settingsButton = _settingsObject.GetComponent<UIButton>();
        _settingsButton.AddInputDelegate(OnSettings);

        // These callbacks let the list fill and free card views by index.
        _UIList.EventFillData = FillCardData;
        _UIList.EventFreeData = FreeCardData;

        // _suggestedItens must already be non-null here, as its Count sets the number of list
        // entries.
        _UIList.Init(_suggestedItens.Count);
    }

    void Start()
    {

    }

    IEnumerator StoreListInitializated()
    {
        // yield return null resumes on the next frame, so subscribers run after Enable's
        // activation has taken effect.
        yield return null;

        if (EventStoreInitializated != null)
        {
            EventStoreInitializated();
        }
    }

    void OnDestroy()
    {
        _restartButton.RemoveInputDelegate(OnRestart);
        _surrenderButton.RemoveInputDelegate(OnSurrender);
        _unpauseButton.RemoveInputDelegate(OnUnpause);
    }

    public void Update()
    {
        if (IsEnabled)
        {
            // Three or fewer items need no arrows. Otherwise ScrollPosition 0 is the start and 1
            // the end, so at 0 only the right arrow shows, at 1 only the left, and at 0.5 both.
            if (_UIList.Count <= 3)
            {
                _righArrow.renderer.enabled = false;
                _leftArrow.renderer.enabled = false;
            }
            else if (_UIList.ScrollPosition >= 1)
            {
                _righArrow.renderer.enabled = false;
                _leftArrow.renderer.enabled = true;
            }
            else if (_UIList.ScrollPosition <= 0)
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

    #region Mini Store

    public void InitBuyHelper()
    {
        _buyHelper = BuyHelperFactory.Instance.Create(BuyHelper.ScreenID.MiniStore);
        // BuyResult receives every outcome the helper reports for this screen.
        _buyHelper.EventBuyProcessCompleted = BuyResult;
    }

    public void InitMiniStore()
    {
        InitBuyHelper();

        if (_suggestedItens == null)
            _suggestedItens = new ArrayList();

        // These calls run in this order on the same list, which keeps its earlier contents if it
        // was already non-null.
        ItemSugestionController.GetPotionSugestion(ref _suggestedItens, ItemPotion.PotionType.Health, false);
        ItemSugestionController.GetPotionSugestion(ref _suggestedItens, ItemPotion.PotionType.AttackPowerBuff, false);
        ItemSugestionController.GetPotionSugestion(ref _suggestedItens, ItemPotion.PotionType.StaminaBuff, false);

        ItemSugestionController.GetPotionPackSugestion(ref _suggestedItens, false);
        // SetEnemyData must have run before this, since _enemyData is read here.
        ItemSugestionController.GetAllSuggestedItens(ref _suggestedItens, _mainPlayerProfile, _enemyData.EnemyStats.Score, false, _enemyThreat);
        ItemSugestionController.GetCurrenciesPacks(ref _suggestedItens, false);

        FillCurrencyValues();
    }

    PlayerProfile _mainPlayerProfile;
    EnemyData _enemyData;
    ThreatLevelData _enemyThreat;

    public void SetEnemyData(EnemyData data, ThreatLevelData threat)
    {
        _enemyData = data;
        _enemyThreat = threat;
    }

    public void SetPlayerPorifle(PlayerProfile profile)
    {
        _mainPlayerProfile = profile;
        // Setting the profile rebuilds the mini store at once, so enemy data must be set before
        // this call.
        InitMiniStore();
    }

    public void HideQuitBattle()
    {
        _surrenderButton.gameObject.SetActiveRecursively(false);
    }

    private void FillCardData(IUIListObject card, int index)
    {
        // The index is the entry's position in _suggestedItens; each card is wired back to BuyItem
        // and NotEnoughCurrency.
        StoreData storeData = _suggestedItens[index] as StoreData;
        card.gameObject.GetComponent<ItemCardController>().FillData(storeData, _mainPlayerProfile, false);
        card.gameObject.GetComponent<ItemCardController>().EventBuy = BuyItem;
        card.gameObject.GetComponent<ItemCardController>().EventNotEnoughCurrency = NotEnoughCurrency;
    }

    /// <summary>
    /// Forwards straight to the buy helper; unlike BuyItem, it does not consult _blockPurchase.
    /// </summary>
    public void NotEnoughCurrency(StoreData storeData, ItemCardController.CurrencyType currencyType, float needed)
    {
        _buyHelper.BuyItem(storeData);
    }

    private void FreeCardData(IUIListObject card, int index)
    {
        card.gameObject.GetComponent<ItemCardController>().FreeData();
    }

    public void BuyItem(StoreData storeData)
    {
        // _blockPurchase is true between DisableAllButtons and the next EnableAllButtons, so taps
        // in that span are dropped.
        if (!_blockPurchase)
        {
            _buyHelper.BuyItem(storeData);
        }
    }

    private BuyHelper _buyHelper;

    public void BuyResult(StoreData storeData, BuyHelper.BuyResult result)
    {
        // Only FailedMinimumLevel and the two success results are handled; any other result shows
        // nothing.
        switch (result)
        {
            case BuyHelper.BuyResult.FailedMinimumLevel:
                PopupManager.Instance.ShowSimplePopup(_remotePurchaseFailTitleTextId, _remotePurchaseFailTextId, PopupManager.PopupType.Small);
                break;

            case BuyHelper.BuyResult.Success:
            case BuyHelper.BuyResult.SugestedItemSuccess:
                // Kept so EventPurchasePopupOk can find this item's card after the popup closes.
                _boughtStoreData = storeData;

                ItemConsumablePack pack = (storeData.ItemData as ItemConsumablePack);
                // Potion packs and item sets get the plain success popup and raise
                // EventPotionBought. Any other item gets the restart-battle text, and its OK runs
                // EventSurrenderStorePopUp.
                if (pack != null && pack.Type == ItemConsumablePack.ConsumableType.Potion)
                {
                    // The handler is passed by name together with this object, so renaming
                    // EventPurchasePopupOk means updating this string.
                    PopupManager.Instance.ShowSingleButtonPopup(
                        _remotePurchaseSuccessfulTitleTextId,
                        _remotePurchaseSuccessfulTextId,
                        PopupManager.PopupType.Small,
                        _okTextId, "EventPurchasePopupOk", this);

                    if (EventPotionBought != null)
                        EventPotionBought();
                }
                else if (storeData.ItemData as ItemSet != null)
                {
                    PopupManager.Instance.ShowSingleButtonPopup(
                        _remotePurchaseSuccessfulTitleTextId,
                        _remotePurchaseSuccessfulTextId,
                        PopupManager.PopupType.Small,
                        _okTextId, "EventPurchasePopupOk", this);

                    if (EventPotionBought != null)
                        EventPotionBought();
                }
                else
                {
                    PopupManager.Instance.ShowSingleButtonPopup(
                        _remotePurchaseSuccessfulTitleTextId,
                        _remoteRestartBattleTextId,
                        PopupManager.PopupType.Small,
                        _okTextId, "EventSurrenderStorePopUp", this);
                }

                // Refreshes the cards and currency labels only while the overlay is showing.
                if (this.gameObject.active)
                    RefreshSuggestedList();

                break;
        }
    }

    public void RemoveItemFromList(int index)
    {
        // The views are cleared before the entry is removed and rebuilt afterwards with the new
        // count; for example, removing index 2 from 6 items leaves 5 entries.
        _UIList.ClearList(true);
        SuggestedItens.RemoveAt(index);
        _UIList.Init(_suggestedItens.Count);
    }

    public void RefreshSuggestedList()
    {
        _UIList.RefreshListItems();

        FillCurrencyValues();
    }
    #endregion

    public void ChangeReturnButtonZ(float zValue)
    {
        // transform.position returns a copy, so the edited vector must be assigned back.
        Vector3 pos = _unpauseButton.transform.position;

        pos.z = zValue;

        _unpauseButton.transform.position = pos;
    }

    #region Logic
    void EnableAllButtons()
    {
        // Without the includeInactive flag this only finds buttons on active objects, which is why
        // Enable activates the hierarchy first.
        UIButton[] buttons = this.gameObject.GetComponentsInChildren<UIButton>();
        for (int i = 0; i < buttons.Length; i++)
        {
            buttons[i].gameObject.SetActiveRecursively(true);
        }
        _blockPurchase = false;
    }

    void DisableAllButtons()
    {
        UIButton[] buttons = this.gameObject.GetComponentsInChildren<UIButton>();
        for (int i = 0; i < buttons.Length; i++)
        {
            buttons[i].gameObject.SetActiveRecursively(false);
        }
        // Set whatever buttons the lookup found, so purchases stay blocked even if no buttons were
        // active.
        _blockPurchase = true;
    }
    /// <summary>
    /// Blocks BuyItem while the buttons are disabled; only EnableAllButtons and DisableAllButtons
    /// change it.
    /// </summary>
    bool _blockPurchase = false;
    public void Enable()
    {
        FlurryManager.Instance.Caller.CombatPauseMenu(true);

        IsEnabled = true;

        // Must come before EnableAllButtons, which only finds buttons that are active.
        this.gameObject.SetActiveRecursively(true);
        EnableAllButtons();

        if (_disableQuests)
        {
            HideQuests();
        }

        // Started last, because a coroutine cannot be started on an inactive object.
        StartCoroutine(StoreListInitializated());
    }

    public void Disable()
    {
        FlurryManager.Instance.Caller.CombatPauseMenu(false);

        IsEnabled = false;
        this.gameObject.SetActiveRecursively(false);
        DisableAllButtons();
    }

    void EventSurrenderPopUp()
    {
        // Runs only if something listens to EventSurrender. The combat end is reported with no
        // mastery level and false before EventSurrender fires.
        if (EventSurrender != null)
        {
            DisableAllButtons();
            WindowManager.Instance.CloseAllWindows();
            EventCombatEnd(WorldMapActData.CombatData.EventMasteryLevel.None, false);
            EventSurrender();
        }
    }

    void EventPurchasePopupOk()
    {
        // Closes the success popup, then plays the buy animation on each card whose StoreItemData
        // is the same object as the last purchase.
        PopupManager.Instance.ClosePopup();

        var cards = CardControllerList();

        foreach (ItemCardController card in cards)
        {
            if (card.StoreItemData == _boughtStoreData)
            {
                card.BtnBuy.GetComponent<ButtonCard>().PlayBuyAnimation();
            }
        }
    }

    void EventSurrenderStorePopUp()
    {
        // Reached from the restart-battle popup after a non-potion purchase. It raises
        // EventRestart and then EventRestartFromMiniStore, but only when EventSurrender has a
        // listener.
        if (EventSurrender != null)
        {
            DisableAllButtons();
            WindowManager.Instance.CloseAllWindows();
            EventRestart();
            EventRestartFromMiniStore();
        }
    }

    void EventRestartPopUp()
    {
        // Buttons go off first, so no further taps are handled while the restart runs.
        DisableAllButtons();
        EventRestart();
        WindowManager.Instance.CloseAllWindows();
    }

    void EventCancelPopUp()
    {
        WindowManager.Instance.CloseAllWindows();
    }

    void OnRestart(ref POINTER_INFO inf)
    {
        // Only a tap opens the popup, and its OK calls EventRestartPopUp by name.
        if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            PopupManager.Instance.ShowTwoButtonPopup(_warningTextId, _restartWarningTextId, PopupManager.PopupType.Small,
                _okTextId, "EventRestartPopUp", this, _cancelTextId);
        }
    }

    void OnSurrender(ref POINTER_INFO inf)
    {
        if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            // Looks up the combat controller by object name on each tap. On a first play, the quit
            // confirmation is sent to GameManager's QuitConfirmed and the surrender popup is
            // skipped.
            var combatControllerGo = GameObject.Find("CombatController");
            if (combatControllerGo != null)
            {
                var combatController = combatControllerGo.GetComponent<CombatController>();

                if (combatController.FirstPlay)
                {
                    WindowManager.Instance.CloseAllWindows();
                    PopupManager.Instance.ShowTwoButtonPopup("Quit", "QuitConfirm", PopupManager.PopupType.Small,
                        "buttonYes", "QuitConfirmed", GameManager.Instance, "buttonNo");
                    return;
                }
            }
            PopupManager.Instance.ShowTwoButtonPopup(_warningTextId, _surrenderWarningTextId, PopupManager.PopupType.Small,
                _okTextId, "EventSurrenderPopUp", this, _cancelTextId);
        }
    }

    void OnUnpause(ref POINTER_INFO inf)
    {
        // Ignores non-tap events and does nothing without a listener.
        if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP && EventUnpause != null)
        {
            EventUnpause();
        }
    }

    void OnSettings(ref POINTER_INFO inf)
    {
        if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP && EventSettings != null)
        {
            EventSettings();
        }
    }

    #endregion

    #region Call to action buttons

    public void ScrollToItem(string itemName)
    {
        int index = 0;
        bool find = false;
        // foreach casts every entry to StoreData, so all entries must be of that type. The index
        // counts the entries before the match, so a match at the third entry gives 2; with no
        // match the list scrolls to 0.
        foreach (StoreData data in _suggestedItens)
        {
            ItemData item = data.ItemData as ItemData;
            // item && uses Unity's object test, which skips entries with no ItemData.
            if (item && item.Id == itemName)
            {
                find = true;
                break;
            }
            index++;
        }
        _UIList.ScrollToItemIndex(find ? index : 0, 4);
    }

    public void OnAddHCDown()
    {
        // Scrolls to the hard currency item, or to the first entry if that item isn't in the list.
        this.ScrollToItem(_addHardCurrencyItem.Id);
    }

    public void OnAddSCDown()
    {
        this.ScrollToItem(_addSoftCurrencyItem.Id);
    }

    #endregion

    public void FillCurrencyValues()
    {
        // The labels show the profile given to SetPlayerPorifle.
        GuiPlayerStats.UpdateCurrencies(_mainPlayerProfile, _softCurrencyLabel, _hardCurrencyLabel, false);
    }

    void HideQuests()
    {
        // Null-checked because the quests anchor is optional.
        if (_questsAnchor != null)
            _questsAnchor.SetActiveRecursively(false);
    }
}
