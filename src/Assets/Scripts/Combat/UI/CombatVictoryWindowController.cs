/*
 * Shows the post-combat victory screen: it builds one reward card per entry of ResultVictoryData,
 * animates the cards into a scroll list, and sends the player onward when Continue is tapped.
 * ShowResultVictoryWindow is the entry point: it caches the data and profile, wires the buttons,
 * fills _cardsList through PopulateRewards, and starts the card, XP and soft-currency coroutines.
 * The boost button opens a confirmation popup, and the player's answer drives the buy helper. A
 * successful purchase reaches HandleBuyResult, which credits the extra rewards to the profile and
 * rewrites the card labels through BoostCards. GoToWorldMap hides the window, which also stops its
 * coroutines, and then chooses between level-up, cinematic, store or map.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CombatVictoryWindowController : CombatWindowController
{
    /// <summary>Parent UI for the victory results.</summary>
    public GameObject _resultVictoryWindow;

    /// <summary> Sound played when a reward card enters. </summary>
    [LateAttribute] public AudioClip _rewardCardEnter;
    /// <summary>
    /// Companion id for _rewardCardEnter, hidden in the inspector; RewardCardEnter passes both
    /// values to AssetId.Resolve.
    /// </summary>
    [HideInInspector] public string _rewardCardEnterId;
    /// <summary>
    /// Resolved anew on each access rather than cached, so AnimateCards resolves it once per card.
    /// </summary>
    public AudioClip RewardCardEnter { get { return AssetId.Resolve<AudioClip>(_rewardCardEnter, _rewardCardEnterId); } }

    /// <summary> Sound played when a reward card stops. </summary>
    [LateAttribute] public AudioClip _rewardCardStop;
    /// <summary>
    /// Companion id for _rewardCardStop; it is resolved together with the clip reference.
    /// </summary>
    [HideInInspector] public string _rewardCardStopId;
    public AudioClip RewardCardStop { get { return AssetId.Resolve<AudioClip>(_rewardCardStop, _rewardCardStopId); } }


    /// <summary>Reference for the scroll list.</summary>
    public UIScrollList _scrollList;

    /// <summary>Prefab will be instantiated as the Item Card.</summary>
    public GameObject _itemCardPrefab;

    /// <summary>Prefab will be instantiated as the Xp Reward.</summary>
    public GameObject _xpRewardIconPrefab;

    /// <summary>Prefab will be instantiated as the Sc Reward.</summary>
    public GameObject _scRewardIconPrefab;

    /// <summary>Prefab will be instantiated as the Hc Reward.</summary>
    public GameObject _hcRewardIconPrefab;

    /// <summary>Store information about an item that won in this battle.</summary>
    private ItemData _rewardedItem;

    /// <summary>Cache for the results data.</summary>
    private ResultVictoryData _victoryData;

    /// <summary>Graphic indicator that there are more rewards on this direction.</summary>
    private GameObject _rightArrow;

    /// <summary>Graphic indicator that there are more rewards on this direction.</summary>
    private GameObject _leftArrow;

    /// <summary>Button that resumes from combat back to Store or Map.</summary>
    private UIButton _continueButton;

    /// <summary>Button to buy reward boosts</summary>
    private UIButton _buyBoostButton;
    
    /// <summary>Button that takes you to play free games</summary>
    private UIButton _moreGamesButton;

    private SpriteText _masteryFactor;

    private PackedSprite _masteryLevel;

    /// <summary>
    /// Multiplier copied from _rewardBoost on each show. A purchase adds total * (factor - 1), so a
    /// factor of 2 doubles the XP and a factor of 1 adds nothing.
    /// </summary>
    private float _boostFactorXp;

    private float _boostFactorSc;

    private float _boostFactorHc;

    /// <summary>
    /// Boost purchases still allowed in this showing; it counts down on each successful buy and
    /// blocks the button at zero.
    /// </summary>
    private int _maxPurchases;

    /// <summary>
    /// One entry per element of data.CardsList, in the same order. AnimateCards plays them in this
    /// order and BoostCards rewrites their labels.
    /// </summary>
    private List<RewardCard> _cardsList;

    /// <summary>
    /// Must be assigned, since ShowResultVictoryWindow reads its factors and purchase limit
    /// unconditionally and BoostPopupConfirmed buys its StoreDataInfo.
    /// </summary>
    public OfferRewardBoost _rewardBoost;

    /// <summary>
    /// Gate checked by BuyRewardBoost, so taps are ignored once no purchases remain.
    /// </summary>
    private bool _disableBuyBoost;

    /// <summary>
    /// Sum of the XP card values from PopulateRewards, grown by each boost; the boost bonus is
    /// computed from it.
    /// </summary>
    private int _totalXpReward;

    private int _totalScReward;

    private int _totalHcReward;
   
    /// <summary>
    /// Shown on boosted cards as "x" plus this value; it doubles on every purchase (1, 2, 4)
    /// whatever the configured factors are.
    /// </summary>
    private int _multiplierDisplay = 1;

    /// <summary>
    /// Kept only to be passed on to ShowLevelUp when Continue leads to the level-up screen.
    /// </summary>
    private PerkController _perkController;

    /// <summary>
    /// Text associated with the Boost of rewards.
    /// </summary>
    [TextId]
    public string _boostTitleTextId;

    /// <summary>
    /// Title and description ids for the boost confirmation popup; _yesId and _noId label its two
    /// answers.
    /// </summary>
    [TextId]
    public string _boostDescriptionTextId;

    [TextId]
    public string _yesId;

    [TextId]
    public string _noId;

    /// <summary>
    /// Looked up through LocaleManager for the mastery card; one, two or three stars select Good,
    /// Great or Glorious.
    /// </summary>
    [TextId]
    public string _masteryGoodId = "masteryGood";
    [TextId]
    public string _masteryGreatId = "masteryGreat";
    [TextId]
    public string _masteryGloriousId = "masteryGlorious";

    // ----- Unity functions -----

    /// <summary>Called after the game object has been constructed successfully.</summary>
    void Awake()
    {
        // Init runs before the window is hidden, so setup happens even though the results stay
        // invisible until ShowResultVictoryWindow.
        Init();
        _resultVictoryWindow.SetActiveRecursively(false); //Shuldnt be active by default
    }

    /// <summary>Called every frame.</summary>
    void Update()
    {
    }

    /// <summary>Called to display the victory window.</summary>
    public void ShowResultVictoryWindow(ResultVictoryData data, PerkController perkController)
    {
        // Kept for GoToWorldMap, which hands it to ShowLevelUp if the player levelled up.
        _perkController = perkController;

        _victoryData = data;

        // Reset on every show so an earlier showing that used up its purchases does not block this
        // one; it is set again below if the limit is zero.
        _disableBuyBoost = false;

        _playerProfile = data.Profile;
        _scTotal = data.CurrentSc;

        _playerProfile = _victoryData.Profile;
        // A fresh buy helper for this screen; BuyRewardBoost later sets its completion callback.
        _buyHelper = BuyHelperFactory.Instance.Create(BuyHelper.ScreenID.CombatResultWin);
        _levelTable = _victoryData.Profile.LevelsInfo;
        _xpCurrent = _victoryData.CurrentXp;
        _xpReward[0] = _victoryData.RewardXp;
        _level = _victoryData.CurrentLevel;
        // Both level fields start at the pre-battle level; _previousLevel is what ShowLevelUp
        // later receives as the starting level.
        _previousLevel = _victoryData.CurrentLevel;

        // The window is activated before its children are looked up and populated.
        _resultVictoryWindow.SetActiveRecursively(true);

        //Start the buttons
        _continueButton = _resultVictoryWindow.transform.Find("AnchoRight/buttonBack").GetComponent<UIButton>();
        // Taps on Continue reach GoToWorldMap through ContinueCombatResult.
        _continueButton.AddInputDelegate(ContinueCombatResult);

        _moreGamesButton = _resultVictoryWindow.transform.Find("AnchorLeft/buttonMoreGames").GetComponent<UIButton>();
        _moreGamesButton.AddInputDelegate(MoreGames);

        _txtScReward[0] = _resultVictoryWindow.transform.Find("AnchoRight/coinLabel").GetComponent<SpriteText>();
        // The coin label starts from the profile's current soft currency, and the gem label below
        // from its hard currency.
        _txtScReward[0].Text = data.Profile.CurrentSoftCurrency.ToString();

        SpriteText gemText = _resultVictoryWindow.transform.Find("AnchoRight/HCLabel").GetComponent<SpriteText>();
        gemText.Text = data.Profile.CurrentHardCurrency.ToString();

        _rightArrow = _resultVictoryWindow.transform.Find("AnchoRight/ScrollArrow").gameObject;
        _leftArrow = _resultVictoryWindow.transform.Find("AnchorLeft/ScrollArrow").gameObject;

        _continueButton = _resultVictoryWindow.transform.Find("AnchoRight/buttonBack").GetComponent<UIButton>();

        // The boost settings are copied here, so changing _rewardBoost while the window is open
        // has no effect until the next show.
        _boostFactorSc = _rewardBoost.BoostFactorSc;
        _boostFactorXp = _rewardBoost.BoostFactorXp;
        _boostFactorHc = _rewardBoost.BoostFactorHc;

        _maxPurchases = _rewardBoost.MaxPurchases;

        _buyBoostButton = _resultVictoryWindow.transform.Find("DoubleReward/buttonBoost").GetComponent<UIButton>();
        _buyBoostButton.AddInputDelegate(BuyRewardBoost);

        // A limit of zero or less disables buying from the start, although the button keeps its
        // delegate.
        if (_maxPurchases <= 0)
        {
            _disableBuyBoost = true;
        }

        // Must run before AnimateCards, which walks _cardsList, and before the XP and
        // soft-currency animations, which depend on the reward totals it fills.
        PopulateRewards(data);

        SetupXpBar(_resultVictoryWindow);

        StartCoroutine(AnimateXpBar(0, 1));
        StartCoroutine(AnimateSoftCurrency(0, 1 ));

        // All three coroutines run on this component, so HideWindow's StopAllCoroutines ends any
        // that are still running.
        StartCoroutine(AnimateCards());

    }

    /// <summary>
    /// Picks one branch per card in a fixed priority: XP, SoftCurrency, HardCurrency, Item,
    /// mastery, achievement, then a plain fallback. A datum with both XP and SoftCurrency set
    /// therefore becomes an XP card only, and its coins are not counted.
    /// </summary>
    private void PopulateRewards(ResultVictoryData data)
    {
        _cardsList = new List<RewardCard>();

        // The arrows appear only when there are more than four cards; AnimateCards also starts
        // scrolling at the fifth card.
        if (data.CardsList.Count <= 4)
        {
            _rightArrow.renderer.enabled = false;
            _leftArrow.renderer.enabled = false;
        }
        else
        {
            _rightArrow.renderer.enabled = true;
            _leftArrow.renderer.enabled = true;
        }

        foreach (RewardCardData datum in data.CardsList)
        {
           
            GameObject cardObject = Instantiate(_itemCardPrefab) as GameObject;
            _scrollList.AddItem(cardObject);

            RewardCard card = new RewardCard();

            card.CardVisual = cardObject.GetComponent<RewardCardController>();
            // Init runs before any label is touched, because the branches below activate and write
            // the card's labels.
            card.CardVisual.Init();

            GameObject icon = null;

            if (datum.RewardData.XP != 0)
            {
                icon = _xpRewardIconPrefab;
                card.CardVisual.ValueLabel.gameObject.SetActiveRecursively(true);
                card.CardVisual.ValueLabel.Text = datum.RewardData.XP.ToString();
                // Running totals across all cards; HandleBuyResult bases the boost bonus on them.
                _totalXpReward += datum.RewardData.XP;
                card.CardType = RewardCard.RewardCardType.Xp;
                _cardsList.Add(card);
            }
            else if (datum.RewardData.SoftCurrency != 0)
            {
                icon = _scRewardIconPrefab;
                card.CardVisual.ValueLabel.gameObject.SetActiveRecursively(true);
                card.CardVisual.ValueLabel.Text = datum.RewardData.SoftCurrency.ToString();
                _totalScReward += datum.RewardData.SoftCurrency;
                card.CardType = RewardCard.RewardCardType.Sc;
                _cardsList.Add(card);

                // Rewritten after each soft-currency card, so after the loop it holds the sum. For
                // example, cards of 50 and 30 leave 80.
                _scReward[0] = _totalScReward;
            }
            else if (datum.RewardData.HardCurrency != 0)
            {
                icon = _hcRewardIconPrefab;
                card.CardVisual.ValueLabel.gameObject.SetActiveRecursively(true);
                card.CardVisual.ValueLabel.Text = datum.RewardData.HardCurrency.ToString();
                _totalHcReward += datum.RewardData.HardCurrency;
                card.CardType = RewardCard.RewardCardType.Hc;
                _cardsList.Add(card);
            }
            else if (datum.RewardData.Item != null)
            {
                icon = (datum.RewardData.Item).ThumbImagePrefab;
                // Potions always show 1 and consumable packs show their Amount; any other item
                // shows its name instead of a number.
                if (ItemData.GetItemType(datum.RewardData.Item) == ItemData.ItemType.Potion)
                {
                    card.CardVisual.ValueLabel.gameObject.SetActiveRecursively(true);
                    card.CardVisual.ValueLabel.Text = "1";
                }
                else if (ItemData.GetItemType(datum.RewardData.Item) == ItemData.ItemType.ConsumablePack)
                {
                    card.CardVisual.ValueLabel.gameObject.SetActiveRecursively(true);
                    ItemConsumablePack item = datum.RewardData.Item as ItemConsumablePack;
                    card.CardVisual.ValueLabel.Text = item.Amount.ToString();
                }
                else
                {
                    card.CardVisual.DescriptionLabel.gameObject.SetActiveRecursively(true);
                    card.CardVisual.DescriptionLabel.Text = datum.RewardData.Item.Name;
                }
                card.CardType = RewardCard.RewardCardType.Item;
                _cardsList.Add(card);
            }
            else if (datum.IsMasteryCard)
            {
                
                // Mastery cards get no icon, so the instantiation block below is skipped for them.
                icon = null;
                card.CardVisual.DescriptionLabel.gameObject.SetActiveRecursively(true);

                // Every star is made visible, but only the first one, two or three play animation
                // 0, depending on the mastery level. Any other level leaves the description text
                // unset, and level three needs at least three entries in Stars.
                for ( int s = 0; s < card.CardVisual.Stars.Length ; s++)
                {
                    card.CardVisual.Stars[s].gameObject.SetActiveRecursively(true);
                }

                if ( data.MasteryLevel == WorldMapActData.CombatData.EventMasteryLevel.LevelOne )
                {
                    card.CardVisual.Stars[0].PlayAnim(0);
                    card.CardVisual.DescriptionLabel.Text = LocaleManager.GetString(_masteryGoodId);    
                }
                else if ( data.MasteryLevel == WorldMapActData.CombatData.EventMasteryLevel.LevelTwo )
                {
                    card.CardVisual.Stars[0].PlayAnim(0);
                    card.CardVisual.Stars[1].PlayAnim(0);
                    card.CardVisual.DescriptionLabel.Text = LocaleManager.GetString(_masteryGreatId);  
                }
                else if ( data.MasteryLevel == WorldMapActData.CombatData.EventMasteryLevel.LevelThree )
                {
                    card.CardVisual.Stars[0].PlayAnim(0);
                    card.CardVisual.Stars[1].PlayAnim(0);
                    card.CardVisual.Stars[2].PlayAnim(0);
                    card.CardVisual.DescriptionLabel.Text = LocaleManager.GetString(_masteryGloriousId);
                }

                card.CardType = RewardCard.RewardCardType.Mastery;
                _cardsList.Add(card);
            }
            else if (datum.IsAchievementCard)
            {
                // Achievement cards take their icon and text straight from the datum; they have no
                // numeric value and are never boosted.
                icon = datum.RewardIconPrefab;
                card.CardVisual.DescriptionLabel.gameObject.SetActiveRecursively(true);
                card.CardVisual.DescriptionLabel.Text = datum.RewardDescription;

                card.CardType = RewardCard.RewardCardType.Achievement;
                _cardsList.Add(card);
               
               
            }
            else
            {
                // Fallback cards keep their icon but have no value or description label enabled.
                icon = datum.RewardIconPrefab;
                card.CardType = RewardCard.RewardCardType.None;
                _cardsList.Add(card);
            }


            // Every card gets its name, whichever branch was taken.
            card.CardVisual.NameLabel.Text = datum.RewardName;


            if (icon != null)
            {
                GameObject iconUI = Instantiate(icon) as GameObject;
                // The world position is copied before parenting, so the icon stays exactly where
                // RewardIcon sits.
                iconUI.transform.position = card.CardVisual.RewardIcon.position;

                // Item thumbnails are shown at half scale; XP, currency and achievement icons keep
                // their prefab scale.
                if (datum.RewardData.Item != null)
                {
                    Vector3 scaleIcon = new Vector3(0.5f, 0.5f, 0.5f);
                    iconUI.transform.localScale = scaleIcon;
                }

                iconUI.transform.parent = card.CardVisual.RewardIcon;
            }


        }
    }

    /// <summary>
    /// Each card takes about five thirds of its move animation length: a third as a lead-in with
    /// the enter sound, the full move, the stop sound, then another third. With a one-second clip,
    /// four cards take about 6.7 seconds.
    /// </summary>
    protected IEnumerator AnimateCards()
    {
        int cardCount = 0;
        //Force it to be invisible before starting the coroutine

        foreach ( RewardCard card in _cardsList )
        {
            // Every card is put into its prepare animation first, so cards not yet played do not
            // show before their turn.
            card.CardVisual.Animator.Play("RewardCardPrepare");
        }

        //Block the scrolllist for advancing by collision until the cards appear.
        _scrollList.collider.enabled = false;

        // The scroll list's collider stays disabled throughout, so player input cannot move the
        // list while the cards arrive.
        while (cardCount < _cardsList.Count)
        {
            SoundManager.Instance.PlaySoundEffect(RewardCardEnter);

            // The length is read from each card's own "RewardCardMove" clip, so cards with
            // different clips pace differently.
            float cardAnimLength = _cardsList[cardCount].CardVisual.Animator["RewardCardMove"].length;   
            yield return new WaitForSeconds(cardAnimLength / 3);

            _cardsList[cardCount].CardVisual.Animator.Play("RewardCardMove");

            // From the fifth card (index 4) onward, the list scrolls to the previous item over the
            // move length, keeping the arriving card in view once four fill the list.
            if ( cardCount > 3)
            {
                 _scrollList.ScrollToItem(cardCount-1, cardAnimLength);
            }
           
            cardCount++;
            yield return new WaitForSeconds(cardAnimLength);

            SoundManager.Instance.PlaySoundEffect(RewardCardStop);
            yield return new WaitForSeconds(cardAnimLength / 3);

        }

        //Reactivate the scroll list.
        _scrollList.collider.enabled = true;

    }
    
    /// <summary>
    /// Does nothing unless EventGoToWorldMap has a listener, in which case every route first hides
    /// the window.
    /// </summary>
    private void GoToWorldMap()
    {
        if (EventGoToWorldMap != null)
        {
            HideWindow();
            
            // Counter updated AFTER to keep player -1 in battle (not store)
            if (WorldMapManager.Instance.IsCurrentEventBoss() && GameManager.Instance.EnableAutoStoreBoss)
            {
                // After a boss with auto-store enabled, the counter is set straight to the
                // frequency, so the store check below passes unless level-up or a cinematic comes
                // first.
                GameManager.Instance.StoreOpeningBattleCounter = GameManager.Instance.StoreOpeningFrequency;
            }
            else
            {
                // Otherwise one battle is counted. For example, with a frequency of 3 and a
                // counter of 2, it becomes 3, the store opens and the counter resets to 0.
                GameManager.Instance.StoreOpeningBattleCounter ++;
            }

            // Level-up takes priority over cinematics, the store and the map, and the flag is
            // cleared first so it is handled once.
            if (_levelUp == true)
            {
                _levelUp = false;
                ShowLevelUp(_previousLevel, _playerProfile.CurrentLevel, _statsRewarded, _hardCurrencyRewarded, _perkController);
                // Notify the level up event
                _victoryData.LevelUpEvent();
                _playerProfile.LeveledUp = true;// force saving to ensure the level up screen only appears once if app is closed...
            }
            else if (WorldMapManager.Instance.IsNextEventCinematic())
            {
                // The cast assumes that when the next event is a cinematic, CurrentEventData is a
                // WorldMapComicStripEventData.
                WorldMapComicStripEventData data = (WorldMapComicStripEventData)WorldMapManager.Instance.CurrentEventData;
                FlurryManager.Instance.Caller.ComicsPlayback(true, data.Id);
                EventGoToCinematic();
            }
            else if (GameManager.Instance.StoreOpeningBattleCounter >= GameManager.Instance.StoreOpeningFrequency &&
                     GameManager.Instance.EnableAutoStoreFrequency)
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

    private void HideWindow()
    {
        // Clearing _ready and stopping coroutines together halts any card or counter animation
        // that is still running when the player leaves.
        _ready = false;
        StopAllCoroutines();
        _resultVictoryWindow.SetActiveRecursively(false);
    }

    /// <summary>Delegate to call from the button.</summary>
    private void ContinueCombatResult(ref POINTER_INFO inf)
    {
        // Only taps act; other pointer events on the button are ignored.
        if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            GoToWorldMap();
        }
    }
    
    private void BuyRewardBoost(ref POINTER_INFO inf) 
    {
        // The completion callback is set on every tap, so each purchase result reaches
        // HandleBuyResult.
        if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP && !_disableBuyBoost)
        {
            _buyHelper.EventBuyProcessCompleted = HandleBuyResult;
            ShowBoostPopupConfirmation();
        }
    }
    
    private void HandleBuyResult(StoreData storeData, BuyHelper.BuyResult result)
    {
        // Only Success is handled; a cancel or failure leaves totals, cards and purchase count
        // unchanged.
        if (result == BuyHelper.BuyResult.Success)
        {
            _ready = true;
            // Only a cost made purely of soft currency is taken from the displayed _scTotal.
            if (storeData.BuyCost.HardCurrency <= 0 && storeData.BuyCost.SoftCurrency > 0)
            {
                _scTotal -= storeData.BuyCost.SoftCurrency;
            }
            FlurryManager.Instance.Caller.HCReceivedSource = "DoubleReward";
            // Each amount added is total * (factor - 1), truncated to an int. For example, 15 XP
            // with factor 1.5 adds (int)7.5 = 7.
            _playerProfile.AddXP((int)(_totalXpReward * (_boostFactorXp - 1) ));
            _playerProfile.AddSoftCurrency((int)(_totalScReward * (_boostFactorSc - 1) ));
            _playerProfile.AddHardCurrency((int)(_totalHcReward * (_boostFactorHc - 1) ), "Double Reward", "CREDIT_IN_GAME_AWARD");

            // The reward fields now hold only the increment, so the restarted animations play just
            // the extra gained.
            _scReward[0] = (int)(_totalScReward * (_boostFactorSc - 1));
            _xpReward[0] = (int)(_totalXpReward * (_boostFactorXp - 1));

            // The totals grow by the same increment, so a second boost builds on the boosted
            // amounts. For example, 100 XP at factor 2 becomes 200, then 400.
            _totalXpReward += (int)(_totalXpReward * (_boostFactorXp - 1));
            _totalScReward += (int)(_totalScReward * (_boostFactorSc - 1));
            _totalHcReward += (int)(_totalHcReward * (_boostFactorHc - 1));

            _multiplierDisplay *= 2;


            // Runs after _multiplierDisplay is doubled, so the cards show the new multiplier tag.
            BoostCards();

            _maxPurchases--;

            if (_maxPurchases <= 0)
            {
                _disableBuyBoost = true;
                // The button is also disabled visually once the last allowed purchase is used.
                _buyBoostButton.controlIsEnabled = false;
            }

            StartCoroutine(AnimateSoftCurrency(0, 1));
            StartCoroutine(AnimateXpBar(0, 1));


        }
    }
    
    private void ShowBoostPopupConfirmation()
    {        
        // Both handlers are attached before the popup opens, and whichever fires removes both, so
        // a later popup does not call them again.
        PopupManager.Instance.EventPopupConfirmed += BoostPopupConfirmed;
        PopupManager.Instance.EventPopupNotConfirmed += BoostPopupNotConfirmed;
        
        PopupManager.Instance.ShowConfirmationPopup(_boostTitleTextId, _boostDescriptionTextId, PopupManager.PopupType.Small, _yesId, _noId);
    }
    
    private void BoostPopupConfirmed()
    {
        PopupManager.Instance.EventPopupConfirmed -= BoostPopupConfirmed;
        PopupManager.Instance.EventPopupNotConfirmed -= BoostPopupNotConfirmed;
        
        // Buying the boost's store entry; the result returns through HandleBuyResult.
        _buyHelper.BuyItem(_rewardBoost.StoreDataInfo, true);
        
    }
    
    private void BoostPopupNotConfirmed()
    {
        PopupManager.Instance.EventPopupConfirmed -= BoostPopupConfirmed;
        PopupManager.Instance.EventPopupNotConfirmed -= BoostPopupNotConfirmed;
        // Declining reports a cancel to the buy helper, which sends it to HandleBuyResult as a
        // non-success and changes nothing.
        _buyHelper.BuyFailed(BuyHelper.BuyResult.FailedSugestedItemCancel);
    }

    /// <summary>
    /// Each XP, Sc and Hc card is reparsed from its displayed label and raised by value * (factor -
    /// 1) with its own factor. For example, a label of 40 with factor 2 becomes 80. Item, mastery,
    /// achievement and fallback cards are left unchanged.
    /// </summary>
    private void BoostCards()
    {
        foreach (RewardCard card in _cardsList)
        {
            if (card.CardType == RewardCard.RewardCardType.Xp)
            {
                // The label is the only per-card store of the amount, so it must hold plain digits
                // for Convert.ToInt32 to succeed.
                int bonus = Convert.ToInt32(card.CardVisual.ValueLabel.PlainText);
                bonus += (int)(bonus * (_boostFactorXp - 1));

                card.CardVisual.ValueLabel.Text = bonus.ToString();
                card.CardVisual.MultiplierTag.SetActiveRecursively(true);
                card.CardVisual.MultiplierLabel.Text = "x" + _multiplierDisplay;
            }
            else if (card.CardType == RewardCard.RewardCardType.Sc)
            {
                int bonus = Convert.ToInt32(card.CardVisual.ValueLabel.PlainText);
                bonus += (int)(bonus * (_boostFactorSc - 1));

                card.CardVisual.ValueLabel.Text = bonus.ToString();
                card.CardVisual.MultiplierTag.SetActiveRecursively(true);
                card.CardVisual.MultiplierLabel.Text = "x" + _multiplierDisplay;
            }
            else if (card.CardType == RewardCard.RewardCardType.Hc)
            {
                int bonus = Convert.ToInt32(card.CardVisual.ValueLabel.PlainText);
                bonus += (int)(bonus * (_boostFactorHc - 1));

                card.CardVisual.ValueLabel.Text = bonus.ToString();
                card.CardVisual.MultiplierTag.SetActiveRecursively(true);
                card.CardVisual.MultiplierLabel.Text = "x" + _multiplierDisplay;
            }
        }
    }
}
