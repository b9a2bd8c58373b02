/*
 * Drives the combat defeat results screen. ShowResultDefeatWindow copies a ResultDefeatData into
 * the shared base-class fields, creates the window and looks up its labels and buttons by
 * hierarchy path. It then adds a potion card and a suggested-equipment card. Awake must run first,
 * because it resolves the "HC" store entries those cards use. Purchases from either card go
 * through the buy helper, and HandleBuyResult refreshes the buying card and the currency totals.
 * The restart and continue buttons close all windows before raising their events.
 */
using System;
using UnityEngine;
using System.Collections;

/// <summary>
/// Values the caller gathers for one defeat screen. ShowResultDefeatWindow reads them once when the
/// window is built.
/// </summary>
public class ResultDefeatData
{
    public int            CurrentXp            { get; set; }
    public int            CurrentSc            { get; set; }
    public int            CurrentHc            { get; set; }
    public int            BaseScReward         { get; set; }
    public int            BaseXpReward         { get; set; }
    public bool           SuggestOnlyHardCurrencyItems { get; set; }
    public float          EnemyScore           { get; set; }
    public PlayerProfile  Profile              { get; set; }
}

public class CombatDefeatWindowController : CombatWindowController
{
    public  GameObject   _resultDefeatWindowPrefab;
    private GameObject    _defeatWindow;

    public GameObject     _itemCardPrefab;
    private GameObject    _suggestedItemCard;
    private ItemCardController _itemCardController;

    public  ItemData           _potionSugestionItemData;
    private StoreData          _potionSugestion;
    private GameObject         _potionSugestionCard;
    private ItemCardController _potionCardController;
    /// <summary>
    /// Records which card started the current purchase, so HandleBuyResult refreshes the right
    /// card.
    /// </summary>
    private bool               _isPotionPurchase;

    public ItemData       _fallbackSugestionItemData;
    private StoreData     _fallbackSugestion;

    // Current suggested item
    private StoreData     _suggestedStore;

    private UIButton      _restartButton;
    private UIButton      _worldMapButton;
    private UIButton      _moreGamesButton;

    private float        _enemyScore;

    [TextId] public string     _defeatTitleId;
    [TextId] public string     _consolationPrizeId;
    [TextId] public string     _moreGamesTextId;
    [TextId] public string     _buySugestedItemTextId;
    [TextId] public string     _restartBattleTextId;
    [TextId] public string     _tipIncreaseArmorTextId;
    [TextId] public string     _tipIncreaseHelmetTextId;
    [TextId] public string     _tipIncreaseShieldTextId;
    [TextId] public string     _tipIncreaseWeaponTextId;
    [TextId] public string     _tipIncreaseGenericTextId;

    public    Action     EventRestartBattle;
    
    /// <summary>
    /// When true, suggestions must cost hard currency. Otherwise any item with a positive price in
    /// either currency qualifies.
    /// </summary>
    private   bool       _suggestOnlyHardCurrencyItems;

    // ***********************************************************************
    // UNITY MESSAGES
    // ***********************************************************************

    void Awake()
    {
        Init();

        if (_potionSugestionItemData != null)
        {
            // If several entries have the Id "HC", the last one wins. If none has it, the field
            // stays null and no card is built from it.
            foreach (StoreData data in _potionSugestionItemData.StoreData)
            {
                if (data.Id == "HC")
                    _potionSugestion = data;
            }
        }

        if (_fallbackSugestionItemData != null)
        {
            foreach (StoreData data in _fallbackSugestionItemData.StoreData)
            {
                if (data.Id == "HC")
                    _fallbackSugestion = data;
            }
        }
    }

    void Update()
    {
        // Releasing Fire1 while the window is ready clears the progress bar animation flag.
        if (Input.GetButtonUp("Fire1") && _ready && _animateProgressBar)
            _animateProgressBar = false;
    }

    // ***********************************************************************
    // EVENT HANDLERS
    // ***********************************************************************

    public void ShowResultDefeatWindow(ResultDefeatData data)
    {
        _ready                         = true;
        _animateProgressBar            = true;
        
        // Level-up and reward counters are reset, because this screen grants no extra stats or
        // hard currency.
        _levelUp                       = false;
        _statsRewarded                 = 0;
        _hardCurrencyRewarded          = 0;
        
        _playerProfile                 = data.Profile;

        _enemyScore                    = data.EnemyScore;
        
        // A new buy helper is created each time the window is shown, and its completion callback
        // is HandleBuyResult.
        _buyHelper                     = BuyHelperFactory.Instance.Create(BuyHelper.ScreenID.CombatResultLost);
        _buyHelper.EventBuyProcessCompleted = HandleBuyResult;

        _scTotal                       = data.CurrentSc;
        _hcTotal                       = data.CurrentHc;
        
        _xpCurrent                     = data.CurrentXp;
        
        _suggestOnlyHardCurrencyItems  = data.SuggestOnlyHardCurrencyItems;
        
        _defeatWindow                  = WindowManager.Instance.CreateWindow(_resultDefeatWindowPrefab);
        
        // These paths must match the window prefab's hierarchy exactly. Transform.Find returns
        // null for a wrong path, and the following member access then throws.
        GameObject pieceOfGO = _defeatWindow.transform.Find("AnchorLeft/currency_tab/ConsolationPrizeLabel").gameObject;
        pieceOfGO.GetComponent<SpriteText>().Text = _consolationPrizeId;
        
        pieceOfGO = _defeatWindow.transform.Find("AnchorLeft/currency_tab/AmountLabel").gameObject;
        pieceOfGO.GetComponent<SpriteText>().Text = data.BaseScReward.ToString();

        pieceOfGO = _defeatWindow.transform.Find("AnchoRight/coinLabel").gameObject;
        _txtTotalSc = pieceOfGO.GetComponent<SpriteText>();
        _txtTotalSc.Text = _scTotal.ToString();

        pieceOfGO = _defeatWindow.transform.Find("AnchoRight/HCLabel").gameObject;
        _txtTotalHc = pieceOfGO.GetComponent<SpriteText>();
        _txtTotalHc.Text = _hcTotal.ToString();

        _moreGamesButton = _defeatWindow.transform.Find("AnchorLeft/buttonMoreGames").GetComponent<UIButton>();
        _moreGamesButton.AddInputDelegate(MoreGames);

        _worldMapButton = _defeatWindow.transform.Find("AnchoRight/buttonQuitTournament").GetComponent<UIButton>();
        _worldMapButton.AddInputDelegate(Continue);

        _restartButton = _defeatWindow.transform.Find("AnchoRight/buttonRestartBattle").GetComponent<UIButton>();
        _restartButton.AddInputDelegate(ConfirmRestartBattle);

        // The suggestion search is passed the potion entry as the item to avoid.
        SetupPotionSugestion();
        SetupSuggestedItem();
    }

    private void SetupPotionSugestion()
    {
        if (_potionSugestion != null)
        {
            _potionSugestionCard = Instantiate(_itemCardPrefab) as GameObject;
            Transform slotItemCard = _defeatWindow.transform.Find("AnchoRight/PotionAnchor");
            // The card is reparented under the anchor and then set to local position zero, so it
            // sits exactly on the anchor.
            _potionSugestionCard.transform.parent = slotItemCard;
            _potionSugestionCard.transform.localPosition = Vector3.zero;
            _potionCardController = _potionSugestionCard.GetComponent<ItemCardController>();
            _potionCardController.FillData(_potionSugestion, _playerProfile, false);
            _potionCardController.StandaloneCard();
            // BuySuggestedPotion sets the potion flag before buying, so a successful result
            // refreshes this card instead of the item card.
            _potionCardController.EventBuy = BuySuggestedPotion;
            _potionCardController.EventNotEnoughCurrency = NotEnoughCurrency;
        }
    }

    private void SetupSuggestedItem()
    {
        // If the search finds nothing, the fallback entry is shown instead. In that case
        // _suggestedStore stays null.
        _suggestedStore = SearchSuggestedItem(true, _potionSugestion);

        if (_suggestedStore != null)
        {
            _suggestedItemCard = Instantiate(_itemCardPrefab) as GameObject;
            Transform slotItemCard = _defeatWindow.transform.Find("AnchoRight/ItemCardAnchor");
            _suggestedItemCard.transform.parent = slotItemCard;
            _suggestedItemCard.transform.localPosition = Vector3.zero;
            _itemCardController = _suggestedItemCard.GetComponent<ItemCardController>();
            _itemCardController.FillData(_suggestedStore, _playerProfile, false);
            _itemCardController.StandaloneCard();
            _itemCardController.EventBuy = BuySuggestedItem;
            _itemCardController.EventNotEnoughCurrency = NotEnoughCurrency;
        }
        else
        {
            if (_fallbackSugestion != null)
            {
                _suggestedItemCard = Instantiate(_itemCardPrefab) as GameObject;
                Transform slotItemCard = _defeatWindow.transform.Find("AnchoRight/ItemCardAnchor");
                _suggestedItemCard.transform.parent = slotItemCard;
                _suggestedItemCard.transform.localPosition = Vector3.zero;
                _itemCardController = _suggestedItemCard.GetComponent<ItemCardController>();
                _itemCardController.FillData(_fallbackSugestion, _playerProfile, false);
                _itemCardController.StandaloneCard();
                _itemCardController.EventBuy = BuySuggestedItem;
                _itemCardController.EventNotEnoughCurrency = NotEnoughCurrency;
            }
        }
    }

    /// <summary>
    /// Convenience overload that searches without avoiding any item.
    /// </summary>
    public StoreData SearchSuggestedItem()
    {
        return SearchSuggestedItem(false, null);
    }

    public StoreData SearchSuggestedItem(bool avoidItem, StoreData itemToAvoid)
    {
        // Select randomly the item type
        ItemEquippable.EquipType minValue = ItemEquippable.EquipType.Helmet;
        ItemEquippable.EquipType maxValue = ItemEquippable.EquipType.Weapon;
        // Unity's integer Random.Range excludes its upper bound, hence the +1. Any enum value from
        // Helmet to Weapon inclusive can be chosen.
        ItemEquippable.EquipType selectedType = (ItemEquippable.EquipType) UnityEngine.Random.Range((int) minValue, (int) maxValue + 1);
        ArrayList sugestions = new ArrayList();

        // Get a list of suggested items, to avoid getting the best one everytime
        ItemSugestionController.GetSuggestedItemOfType(ref sugestions, 
                                                       _playerProfile, 
                                                       _enemyScore,
                                                       selectedType, 
                                                       false);

        StoreData item = null;

        for (int i = 0; i < sugestions.Count; ++i)
        {
            item = sugestions[i] as StoreData;

            // Reaching the avoided item ends the scan, and the method returns null. Only entries
            // listed before it can be returned.
            if (avoidItem && item == itemToAvoid)
                break;

            bool found = false;

            // Example: for the list [A costs 0 SC/0 HC, B costs 100 SC/0 HC], the normal mode
            // returns B. The hard-currency-only mode returns null, and free items are always
            // skipped.
            if (_suggestOnlyHardCurrencyItems)
            {
                found = item.BuyCost.HardCurrency > 0;
            }
            else
            {
                found = item.BuyCost.HardCurrency > 0 || item.BuyCost.SoftCurrency > 0;
            }

            if (found)
                return item;
        }

        return null;
    }

    private void HideWindow()
    {
        // Clearing _ready also stops Update from acting on Fire1 after the window closes.
        StopAllCoroutines();

        _ready     = false;
        
        WindowManager.Instance.CloseAllWindows();
    }

    protected override void EnableButtons()
    {
        // Of the three buttons, only the more-games button is re-enabled here.
        _moreGamesButton.controlIsEnabled = true;
    }

    private void ConfirmRestartBattle(ref POINTER_INFO inf)
    {
        if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            RestartBattle();
        }
    }

    private void WorldMap(ref POINTER_INFO inf)
    {
        if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            GoToWorldMap();
        }
    }

    private void GoToWorldMap()
    {
        if (EventGoToWorldMap != null)
        {
            HideWindow();
            // A boss event, with automatic boss store opening enabled, fills the counter to the
            // frequency, so the store check below passes at once. Any other battle adds one.
            if(WorldMapManager.Instance.IsCurrentEventBoss() && GameManager.Instance.EnableAutoStoreBoss)
            {
                GameManager.Instance.StoreOpeningBattleCounter = GameManager.Instance.StoreOpeningFrequency;
            }
            else
            {
                GameManager.Instance.StoreOpeningBattleCounter ++;
            }

            // Example: with frequency 3 and the counter at 2, this battle makes it 3. If frequency
            // opening is enabled, the counter resets to 0 and the store opens instead of the world
            // map.
            if(GameManager.Instance.StoreOpeningBattleCounter >= GameManager.Instance.StoreOpeningFrequency
                && GameManager.Instance.EnableAutoStoreFrequency)
            {
                GameManager.Instance.StoreOpeningBattleCounter = 0;
                EventGoToStore();
            }
            else
            {
                EventGoToWorldMap();
            }
        }
    }
    
    private void Continue(ref POINTER_INFO inf)
    {
        if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            GoToWorldMap();
        }
    }

    private void RestartBattle()
    {
        // Nothing happens, and the window stays open, when no restart handler is attached.
        if (EventRestartBattle != null)
        {
            HideWindow();
            EventRestartBattle();
        }
    }

    private void BuySuggestedItem(StoreData storeData)
    {
        if (storeData != null)
        {
            _isPotionPurchase = false;
            _buyHelper.BuyItem(storeData);
        }
    }

    private void BuySuggestedPotion(StoreData storeData)
    {
        if (storeData != null)
        {
            _isPotionPurchase = true;
            _buyHelper.BuyItem(storeData);
        }
    }

    private void HandleBuyResult(StoreData storeData, BuyHelper.BuyResult result)
    {
        if (result == BuyHelper.BuyResult.Success)
        {
            // Only a plain Success refreshes a card. The flag set by the last buy call chooses
            // which one.
            if (_isPotionPurchase == true)
                _potionCardController.FillDataSuccess(storeData, _playerProfile);
            else
                _itemCardController.FillDataSuccess(storeData, _playerProfile);

            _txtTotalSc.Text = _playerProfile.CurrentSoftCurrency.ToString();
            _txtTotalHc.Text = _playerProfile.CurrentHardCurrency.ToString();
        }
        else if (result == BuyHelper.BuyResult.SugestedItemSuccess)
        {
            // SugestedItemSuccess updates only the currency totals and leaves both cards as they
            // are.
            _txtTotalSc.Text = _playerProfile.CurrentSoftCurrency.ToString();
            _txtTotalHc.Text = _playerProfile.CurrentHardCurrency.ToString();
        }
    }

    // User don't have enough currency
    private void NotEnoughCurrency(StoreData storeData, ItemCardController.CurrencyType currencyType, float needed)
    {
        // The item is passed straight back to the buy helper. The currency type and the amount
        // needed are not used here.
        _buyHelper.BuyItem(storeData);
    }
}
