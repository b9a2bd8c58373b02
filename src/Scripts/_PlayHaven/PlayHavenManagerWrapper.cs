/*
 * Persistent singleton that shows ad-network placements by name, reports each show to analytics
 * and settles purchases offered through those placements. Each public Show method checks its
 * inspector switch, writes _caller and _flow, then calls ShowRequest, which pauses the game, shows
 * the placement and passes _caller and _flow on to the analytics manager. A purchase offered by
 * the network arrives in OnPurchasePresented, is matched to a store entry and bought through a
 * BuyHelper, whose completion callback ProductPurchageTrackingRequest reports the result back.
 * Awake initialises the native binding once per process, Start subscribes to purchase offers and
 * OnDestroy unsubscribes.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using AJavaTools;
using PlayHaven;
using UnityEngine;

public class PlayHavenManagerWrapper : MonoBehaviour
{
    /// <summary>
    /// Cached singleton: set in Awake, cleared in OnDestroy and searched for again by Instance when
    /// empty.
    /// </summary>
    private static PlayHavenManagerWrapper _instance = null;

    // Public Attributes
    public int _numberOfDefeatsToShow = 2;
    /// <summary>
    /// The four victory thresholds are private and not serialized, so they stay 5, 10, 20 and 30
    /// and are read only through the VictoriesPerSession properties.
    /// </summary>
    private int _victoriesPerSession5 = 5;
    private int _victoriesPerSession10 = 10;
    private int _victoriesPerSession20 = 20;
    private int _victoriesPerSession30 = 30;

    /// <summary>
    /// Per-placement switches: each Show method does nothing while its switch is false.
    /// _showOnDailyBonus gates both ShowDailyBonusReceived and ShowDaysNotPlaying.
    /// </summary>
    public bool _showOnLaunch = true;
    public bool _showOnStore = true;
    public bool _showOnBank = true;
    public bool _showOnMoreGames = true;
    public bool _showOnTutorialDefeats = true;
    public bool _showOnBattles5 = true;
    public bool _showOnBattles10 = true;
    public bool _showOnBattles20 = true;
    public bool _showOnBattles30 = true;
    public bool _showOnBattleCompleted = true;
    public bool _showOnDailyBonus = true;
    public bool _showOnPlayerHealth = true;
    public bool _showOnNotUsedPerks = true;
    public bool _showOnNoPerfectBreak = true;
    public bool _showOnPlayerDied = true;
    public bool _showOnNoEquipmentBought = true;
    public bool _showOnComicUnlocked = true;
    public bool _showOnComicLocked = true;

    // Private Attributes
    UnityEngine.ScreenOrientation _screenOrientation;
    /// <summary>
    /// Changed only by OnPlayHavenEvent, which tracks Launch and Dismiss messages to decide when to
    /// clear _caller.
    /// </summary>
    private bool _firstEventHappened = false;
    private bool _receivedLaunch = false;
    /// <summary>
    /// Each Show method sets these just before ShowRequest, which reads them to pick the analytics
    /// call and its flow label.
    /// </summary>
    private string _caller = string.Empty;
    private string _flow = string.Empty;

    // Public Fields
    public int DefeatsInTutorialToShow { get { return _numberOfDefeatsToShow; } }
    public int VictoriesPerSession5 { get { return _victoriesPerSession5; } }
    public int VictoriesPerSession10 { get { return _victoriesPerSession10; } }
    public int VictoriesPerSession20 { get { return _victoriesPerSession20; } }
    public int VictoriesPerSession30 { get { return _victoriesPerSession30; } }
    /// <summary>
    /// Snapshot of owned equippable item ids used by HadBoughtEquipment; assigning it replaces the
    /// baseline that the next call compares against.
    /// </summary>
    public List<string> PlayerInventory { get { return _playerInventory; } set { _playerInventory = value; } }
    /// <summary>
    /// These are locale keys, turned into text through LocaleManager.GetString when a purchase
    /// error popup is shown.
    /// </summary>
    public string _popupErrorTitle = "popupPlayHavenErrorTitle";
    public string _popupMessagePlayerHasItem = "popupPlayHavenPlayerHasItems";
    public string _popupMessageItemDontExist = "popupPlayHavenMessageItemDontExists";
    /// <summary>
    /// Static, so the native init in Awake runs once per process even when a later scene creates
    /// another instance.
    /// </summary>
    private static bool _bindingInitialized;

    private List<string> _playerInventory = new List<string>();

    //Callback variables
    private Purchase _purchaseVGP;
    private BuyHelper _buyHelperVGP;
    private string _receiptVGP;

    // Public Singleton Instance
    public static PlayHavenManagerWrapper Instance
    {
        get
        {
            // The second test uses Unity's object truth check, so a destroyed instance is also
            // replaced by a new scene search. The result is null when no wrapper exists.
            if (_instance == null || !_instance)
            {
                _instance = FindObjectOfType(typeof(PlayHavenManagerWrapper)) as PlayHavenManagerWrapper;
            }

            return _instance;
        }
    }

    // Event Methods
    private void Awake()
    {
        // The object survives scene loads and is renamed to its type name, which is the name
        // handed to the ad init call below.
        DontDestroyOnLoad(this);
        _instance = this;
        gameObject.name = GetType().ToString();

        if (!_bindingInitialized)
        {
            if (Properties.GetBuildType() == "google")
            {
                AAds.PlayHaven.Init( gameObject.name );
            }
            else
            {
                AAds.PlayHaven.Init( gameObject.name );
            }
            _bindingInitialized = true;
        }

        StartSession();
    }

    private void Start()
    {
        // OnDestroy removes this handler, so a destroyed wrapper stops receiving purchase offers.
        PlayHavenManager.instance.OnPurchasePresented += OnPurchasePresented;
    }

    private void OnDestroy()
    {
        _instance = null;

        // The manager may already be gone at teardown, so the unsubscribe is skipped when it is
        // null.
        if (PlayHavenManager.instance != null)
        {
            PlayHavenManager.instance.OnPurchasePresented -= OnPurchasePresented;
        }
    }

    /// <summary>
    /// A null purchase is ignored; no popup and no report follow.
    /// </summary>
    private void OnPurchasePresented(int requestId, Purchase purchase)
    {
        if (purchase != null)
        {
            StoreData storeData = null;
            // Matches the offered product identifier against either IAP id of each store entry;
            // when several match, only the first is bought.
            IEnumerable<StoreData> storeDataList = GameManager.Instance.StoreDatabase.Where(i => (i.IapCost.IapId == purchase.productIdentifier || i.IapCost.IapIdAndroid == purchase.productIdentifier));

            if (storeDataList.Count() > 0)
            {
                storeData = storeDataList.First();

                // Only items PlayerAlreadyBought lets through go on to a BuyHelper; owned ones get
                // the error popup instead.
                if (!PlayerAlreadyBought(storeData))
                {
                    // The purchase and the helper are kept so the completion callback can report
                    // this same purchase and then detach itself from the helper.
                    _purchaseVGP = purchase;
                    BuyHelper buyHelper = BuyHelperFactory.Instance.Create(BuyHelper.ScreenID.PlayHaven);
                    _buyHelperVGP = buyHelper;

                    buyHelper.EventBuyProcessCompleted = ProductPurchageTrackingRequest;
                    buyHelper.BuyItem(storeData);
                }
                else
                {
                    PopupManager.Instance.ShowSimplePopup(LocaleManager.GetString(_popupErrorTitle), LocaleManager.GetString(_popupMessagePlayerHasItem), PopupManager.PopupType.Small);
                }

            }
            else
            {
                // No store entry matches the offered product, so the player sees the item-missing
                // popup.
                PopupManager.Instance.ShowSimplePopup(LocaleManager.GetString(_popupErrorTitle), LocaleManager.GetString(_popupMessageItemDontExist), PopupManager.PopupType.Small);
            }
        }
    }

    /// <summary>
    /// Called by a BuyHelper when buying ends. It maps the buy result to a network resolution,
    /// rebuilds or reuses the purchase, and reports both to the manager.
    /// </summary>
    public void ProductPurchageTrackingRequest(StoreData storeData, BuyHelper.BuyResult result)
    {
        
        Purchase purchase = null;
        // Results other than the listed success and cancel cases stay Error; for example
        // FailedCancel maps to Cancel and SugestedItemSuccess to Buy.
        PurchaseResolution resolution = PurchaseResolution.Error;
        
        if (result == BuyHelper.BuyResult.Success || result == BuyHelper.BuyResult.SugestedItemSuccess)
        {
            resolution = PurchaseResolution.Buy;
        }
        
        if (result == BuyHelper.BuyResult.FailedCancel || result == BuyHelper.BuyResult.FailedIAPCancelled || result == BuyHelper.BuyResult.FailedSugestedItemCancel)
        {
            resolution = PurchaseResolution.Cancel;
        }

        // When no purchase is pending, one is built from the store entry's IapId with quantity 1.
        if (_purchaseVGP != null)
        {
            purchase = _purchaseVGP;
            _purchaseVGP = null;
        }
        else
        {
            purchase = new Purchase();
            purchase.productIdentifier = storeData.IapCost.IapId;
            purchase.quantity = 1;
        }
        
        // Clears the helper's callback and the stored reference, so the next offer starts with no
        // pending helper.
        if (_buyHelperVGP != null)
        {
            _buyHelperVGP.EventBuyProcessCompleted = null;
            _buyHelperVGP = null;
        }

        // A receipt stored in PlayerPrefs under PlayHavenReceiptVGP is attached once; the stored
        // value is then emptied so a later purchase does not carry it.
        _receiptVGP = PlayerPrefs.GetString("PlayHavenReceiptVGP", string.Empty);

        if (!string.IsNullOrEmpty(_receiptVGP))
        {
            purchase.receipt = _receiptVGP;

            PlayerPrefs.SetString("PlayHavenReceiptVGP", string.Empty);
            _receiptVGP = null;
        }

        // The resolution goes out before the tracking request for the same purchase.
        PlayHavenManager.instance.ProductPurchaseResolutionRequest(resolution);
        PlayHavenManager.instance.ProductPurchaseTrackingRequest(purchase, resolution);
    }

    /// <summary>
    /// Returns true when the player should not buy again. A null entry counts as bought; currency,
    /// consumable packs, potions and stats modifiers never count as bought; an equippable counts
    /// only while its inventory amount is above zero; any other type counts as bought.
    /// </summary>
    private bool PlayerAlreadyBought(StoreData storeData)
    {
        bool bought = true;

        if (storeData != null)
        {
            ItemData itemData = storeData.ItemData;

            // A set counts as bought only if it holds at least one equippable and every equippable
            // in it is owned; non-equippable elements are ignored. For example, a set of sword and
            // shield with only the sword owned returns false.
            if (ItemData.GetItemType(itemData) == ItemData.ItemType.Set)
            {
                ItemSet itemSet = (ItemSet)itemData;
                bool hasEquipmentInSet = false;

                foreach (ItemData setItemData in itemSet.Elements)
                {
                    if (ItemData.GetItemType(setItemData) == ItemData.ItemType.Equippable)
                    {
                        hasEquipmentInSet = true;

                        if (GameManager.Instance.PlayerProfile.PlayerInventory.GetItemAmount(setItemData.Id) <= 0)
                        {
                            bought = false;
                        }
                    }
                }

                if (!hasEquipmentInSet)
                {
                    // If is set, has no equipment on it, so player can buy again...
                    bought = false;
                }
            }

            if (ItemData.GetItemType(itemData) == ItemData.ItemType.Equippable && GameManager.Instance.PlayerProfile.PlayerInventory.GetItemAmount(itemData.Id) <= 0)
            {
                bought = false;
            }

            if (ItemData.GetItemType(itemData) == ItemData.ItemType.Currency || ItemData.GetItemType(itemData) == ItemData.ItemType.ConsumablePack || ItemData.GetItemType(itemData) == ItemData.ItemType.Potion || ItemData.GetItemType(itemData) == ItemData.ItemType.StatsModifier)
            {
                bought = false;
            }
        }

        return bought;
    }

    public void StartSession()
    {
    }

    public void EndSession()
    {
    }

    /// <summary>
    /// Shows the featured-app offer on every call. The "amazon" build type then opens the store
    /// listing and returns, skipping the switch and the placement; other builds show more_games,
    /// forced, when the switch is on.
    /// </summary>
    public void ShowMoreGames(string flow)
    {
        // show tap joy featured app...
        AAds.Tapjoy.ShowFeaturedApp();
        
        // launch amazon store...
        if (Properties.GetBuildType() == "amazon")
        {
            _caller = "MoreGames";
            _flow = flow;

            Application.OpenURL("amzn://apps/android?p=com.example.arenagame&showAll=1");
            return;
        }

        if (_showOnMoreGames)
        {
            _caller = "MoreGames";
            _flow = flow;

            ShowRequest("more_games", true);
        }
    }

    /// <summary>
    /// Shows game_launch now and, on devices GWallet supports, subscriber or non_subscriber half a
    /// second later through the timed ShowRequest coroutine.
    /// </summary>
    public void ShowOnLaunch(bool forcedShow)
    {
        if (_showOnLaunch)
        {
            _caller = "Popup";
            _flow = "Launch";

            ShowRequest("game_launch", forcedShow);

            if(GWallet.IsDeviceSupported())
            { 

                if (GWallet.IsSubscriber())
                {
                    // The timed overload only pauses and shows; it makes no empty-placement check
                    // and sends no analytics.
                    StartCoroutine(ShowRequest("subscriber", 0.5f));
                }
                else
                {
                    StartCoroutine(ShowRequest("non_subscriber", 0.5f));
                }
            }
        }
    }
    
    public void ShowOnTutorialDefeats(bool forcedShow)
    {
        if (_showOnTutorialDefeats)
        {
            _caller = "Popup";
            _flow = "Tutorial Death";

            ShowRequest("two_deaths", forcedShow);
        }
    }

    public void ShowOnStore(bool forcedShow)
    {
        if (_showOnStore)
        {
            _caller = "Popup";
            _flow = "Store";

            ShowRequest("store_launch", forcedShow);
        }
    }

    public void ShowOnBank(bool forcedShow)
    {
        if (_showOnBank)
        {
            _caller = "Popup";
            _flow = "Bank";

            ShowRequest("bank_launch", forcedShow);
        }
    }

    public void ShowOnBattles5(bool forcedShow)
    {
        if (_showOnBattles5)
        {
            _caller = "Popup";
            _flow = "Battles 5";

            ShowRequest("session_battles_5", forcedShow);
        }
    }

    public void ShowOnBattles10(bool forcedShow)
    {
        if (_showOnBattles10)
        {
            _caller = "Popup";
            _flow = "Battles 10";

            ShowRequest("session_battles_10", forcedShow);
        }
    }

    public void ShowOnBattles20(bool forcedShow)
    {
        if (_showOnBattles20)
        {
            _caller = "Popup";
            _flow = "Battles 20";

            ShowRequest("session_battles_20", forcedShow);
        }
    }

    public void ShowOnBattles30(bool forcedShow)
    {
        if (_showOnBattles30)
        {
            _caller = "Popup";
            _flow = "Battles 30";

            ShowRequest("session_battles_30", forcedShow);
        }
    }

    /// <summary>
    /// Waits sec seconds, then sets the pause reason and shows the placement; _caller and _flow are
    /// not reported from here.
    /// </summary>
    IEnumerator ShowRequest(string placement, float sec)
    {
        yield return new WaitForSeconds(sec);

        GameManager.Instance.PauseInvoker = GameManager.PauseReason.PlayHaven;
        AAds.PlayHaven.Show(placement);
    }

    /// <summary>
    /// The placement name carries the battle number; battle 3 gives battle_completed_3.
    /// </summary>
    public void ShowBattleCompleted(int numberBattle, bool forcedShow)
    {
        if (_showOnBattleCompleted)
        {
            _caller = "Popup";
            _flow = "Battle " + numberBattle + " Completed";

            ShowRequest("battle_completed_" + numberBattle, forcedShow);
        }
    }

    public void ShowDailyBonusReceived(int numberOfDailyBonusReceived, bool forcedShow)
    {
        if (_showOnDailyBonus)
        {
            _caller = "Popup";
            _flow = "Daily Bonus Received " + numberOfDailyBonusReceived;

            ShowRequest("daily_bonus_received_" + numberOfDailyBonusReceived, forcedShow);
        }
    }

    /// <summary>
    /// Runs only for five or more days and rounds the day count down to a multiple of five, capped
    /// at 30. For example, 12 days gives days_not_playing_10 and 41 gives days_not_playing_30.
    /// </summary>
    public void ShowDaysNotPlaying(int numberOfDaysNotPlaying, bool forcedShow)
    {
        if (_showOnDailyBonus && numberOfDaysNotPlaying >= 5)
        {
            _caller = "Popup";
            _flow = "Daily Bonus Losts " + numberOfDaysNotPlaying;
            string placementChoosen = "days_not_playing_";

            if (numberOfDaysNotPlaying >= 5 && numberOfDaysNotPlaying < 10)
            {
                placementChoosen = "days_not_playing_5";
            }

            if (numberOfDaysNotPlaying >= 10 && numberOfDaysNotPlaying < 15)
            {
                placementChoosen = "days_not_playing_10";
            }

            if (numberOfDaysNotPlaying >= 15 && numberOfDaysNotPlaying < 20)
            {
                placementChoosen = "days_not_playing_15";
            }

            if (numberOfDaysNotPlaying >= 20 && numberOfDaysNotPlaying < 25)
            {
                placementChoosen = "days_not_playing_20";
            }

            if (numberOfDaysNotPlaying >= 25 && numberOfDaysNotPlaying < 30)
            {
                placementChoosen = "days_not_playing_25";
            }

            if (numberOfDaysNotPlaying >= 30)
            {
                placementChoosen = "days_not_playing_30";
            }

            ShowRequest(placementChoosen, forcedShow);
        }
    }

    /// <summary>
    /// Only below half health or at full health gives a placement; from 0.5 up to but not including
    /// 1.0 the name stays empty, so ShowRequest returns without pausing or showing. For example,
    /// 0.3 in battle 2 gives health_less50_battle_2.
    /// </summary>
    public void ShowPlayerHealthAfterBattle(int numberBattle, float playerHealthPercentage, bool forcedShow)
    {
        if (_showOnPlayerHealth && numberBattle > 0)
        {
            _caller = "Popup";
            _flow = "Player Health Battle" + numberBattle;
            string placementChoosen = string.Empty;

            if (playerHealthPercentage < 0.5f)
            {
                placementChoosen = "health_less50_battle_" + numberBattle;
            }

            if (playerHealthPercentage >= 1.0f)
            {
                placementChoosen = "health_100_battle_" + numberBattle;
            }

            ShowRequest(placementChoosen, forcedShow);
        }
    }

    /// <summary>
    /// Like the other battle-numbered methods, a battle number of zero or below shows nothing.
    /// </summary>
    public void ShowOnNotUsedPerks(int numberBattle, bool forcedShow)
    {
        if (_showOnNotUsedPerks && numberBattle > 0)
        {
            _caller = "Popup";
            _flow = "Not Used Trinkets Battle" + numberBattle;

            ShowRequest("no_trinkets_battle_" + numberBattle, forcedShow);
        }
    }

    public void ShowOnNoPerfectBreak(int numberBattle, bool forcedShow)
    {
        if (_showOnNoPerfectBreak && numberBattle > 0)
        {
            _caller = "Popup";
            _flow = "Not Glorioius Strike Battle" + numberBattle;

            ShowRequest("no_glorious_strike_battle_" + numberBattle, forcedShow);
        }
    }

    public void ShowOnPlayerDied(int numberBattle, bool forcedShow)
    {
        if (_showOnPlayerDied && numberBattle > 0)
        {
            _caller = "Popup";
            _flow = "Player Died Battle " + numberBattle;

            ShowRequest("player_died_battle_" + numberBattle, forcedShow);
        }
    }

    public void ShowOnNoEquipmentBought(int numberBattle, bool forcedShow)
    {
        if (_showOnNoEquipmentBought && numberBattle > 0)
        {
            _caller = "Popup";
            _flow = "No Equipment Battle " + numberBattle;

            ShowRequest("no_equippment_battle_" + numberBattle, forcedShow);
        }
    }

    /// <summary>
    /// Compares the current equippable ids with the snapshot from the previous call, then replaces
    /// the snapshot. For example, snapshot {A} and inventory {A, B} returns true, while only losing
    /// items returns false.
    /// </summary>
    public bool HadBoughtEquipment()
    {
        bool hadBoughtNewItem = false;
        int inventoryCount = 0;
        List<string> loadedInventory = new List<string>();

        foreach (ItemInventory itemInventoryData in GameManager.Instance.PlayerProfile.PlayerInventory)
        {
            if (ItemData.GetItemType(itemInventoryData.ItemData) == ItemData.ItemType.Equippable)
            {
                loadedInventory.Add(itemInventoryData.ItemData.Id);
                inventoryCount++;
            }
        }

        // An empty snapshot means no baseline yet, so the first call returns false.
        if (_playerInventory.Count > 0)
        {
            foreach (string loadedItem in loadedInventory)
            {
                if (!_playerInventory.Contains(loadedItem))
                {
                    hadBoughtNewItem = true;
                }
            }
        }

        _playerInventory = loadedInventory;
        return hadBoughtNewItem;
    }

    public void ShowOnComicLocked(int comicNumber, bool forcedShow)
    {
        if (_showOnComicLocked && comicNumber > 0)
        {
            _caller = "Popup";
            _flow = "Comic Locked " + comicNumber;

            ShowRequest("comic_locked_" + comicNumber, forcedShow);
        }
    }

    public void ShowOnComicUnlocked(int comicNumber, bool forcedShow)
    {
        if (_showOnComicUnlocked && comicNumber > 0)
        {
            _caller = "Popup";
            _flow = "Comic Unlocked " + comicNumber;

            ShowRequest("comic_unlocked_" + comicNumber, forcedShow);
        }
    }
    
    /// <summary>
    /// A null or empty placement returns before pausing. Otherwise the pause reason is set before
    /// the show call. Analytics is skipped when no FlurryManager exists; the MoreGames caller goes
    /// to its own event, and every other caller reports _flow.
    /// </summary>
    private void ShowRequest(string placement, bool forcedShow)
    {

        int placementRequestHashCode = 0;

        if(string.IsNullOrEmpty(placement))
        {
            return;
        }

        GameManager.Instance.PauseInvoker = GameManager.PauseReason.PlayHaven;

        AAds.PlayHaven.Show(placement);

        if (FlurryManager.Instance == null)
        {
            return;
        }

        if (_caller == "MoreGames")
        {
            FlurryManager.Instance.Caller.PlayHavenMoreGames();
        }
        else
        {
            FlurryManager.Instance.Caller.PlayHavenPopup(placementRequestHashCode, _flow);
        }

    }

    /// <summary>
    /// The first Launch sets _firstEventHappened; the next one clears it and _caller, and they
    /// alternate after that. A Dismiss clears state only while no Launch has been seen, and nothing
    /// here resets _receivedLaunch once it is set.
    /// </summary>
    private void OnPlayHavenEvent(string param)
    {

        if (param == "Launch")
        {
            _receivedLaunch = true;

            if (_firstEventHappened)
            {
                _firstEventHappened = false;
                _caller = string.Empty;
            }
            else
            {
                _firstEventHappened = true;
            }
        }
        else if (param == "Dismiss")
        {
            if (!_receivedLaunch)
            {
                _caller = string.Empty;
                _firstEventHappened = false;
            }
        }
    }
}
