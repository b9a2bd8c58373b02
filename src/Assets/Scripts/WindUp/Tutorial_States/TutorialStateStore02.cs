using System;
using UnityEngine;

/// <summary>
/// State used to control the main tutorial management on the store.
/// </summary>
public class TutorialStateStore02 : TutorialManager.TutorialState
{
    /// <summary>
    /// Identification of the store item bought in the tutorial.
    /// </summary>
    private string _storeItemId = "WeaponDuellator";

    //Booleans used to control the state machine of the tutorial pannel.
    private bool _waitScrollAfterEnterStore;
    private bool _waitItemBuy;
    private bool _waitTapAfterBuy;

    //Constants of the card buttons.
    private float _buyButtonColliderOffset = 4.9f;

    //Constants and member responsible for the time between wait/tap states.
    private float _enterStoreTapIgnoreTime = 2.5f;
    private float _afterBuyTapIgnoreTime = 1.0f;
    /// <summary>
    /// Shared by both timed waits: set to 2.5 s when entering the store and 1 s after the purchase.
    /// </summary>
    private float _scrollTimer = 0.1f;

    //Memmber to restore the original position of the buy button of a card.
    private UnityEngine.Vector3 _originalCardPosition;

    //Object used to destroy the text when the transition is over.
    private UnityEngine.Object _currentTutorialScreen = null;

    
    /// <summary>
    /// Gets the store item identification.
    /// </summary>
    public string StoreItemId
    {
        get { return this._storeItemId; }
    }

    /// <summary>
    /// This function resets the state of this object when the state starts.
    /// </summary>
    public override void OnEnterState()
    {
        //This set the initial state of the tutorial store.
        this.InitTutorial();
        // Set after InitTutorial and cleared only on the final tap in ProcessWaitTapAfterItemBuy,
        // not in FinishTutorial.
        this._owner.StoreControllerWrapper.TutorialStoreOn = true;
    }

    /// <summary>
    /// This function shuts down the state when its time to exit it.
    /// </summary>
    public override void OnExitState()
    {
        this.FinishTutorial();
    }

    /// <summary>
    /// Override of the update function from the parent.
    /// </summary>
    public override void Update()
    {
        if (this._waitScrollAfterEnterStore)
        {
            this.ProcessWaitScrollListAfterEnterStore();
        }
        else if(this._waitTapAfterBuy)
        {
            this.ProcessWaitTapAfterItemBuy();
        }
    }


    /// <summary>
    /// Called when the store buy process is completed and the item is considered bought or not.
    /// </summary>
    /// <param name="storeData" cref="StoreData">Metadata of store system.</param>
    /// <param name="buyResult" cref="BuyHelper.BuyResult">Result of the current buy event.</param>
    public void StoreBuyProcessCompleted(StoreData storeData, BuyHelper.BuyResult buyResult)
    {
        // The buy handler is attached only after the list stops scrolling, so purchases before
        // that point never reach here.
        if (this._waitItemBuy)
        {
            this.ProcessWaitItemBuy(storeData, buyResult);
        }
    }

    #region STATE_RELATED

    /// <summary>
    /// This function restarts variables and deactivates input to show the tutorial.
    /// </summary>
    public void InitTutorial()
    {
        FlurryManager.Instance.StoreTutorialRunning = true;
        // Opens the store on the tutorial item, and every button is disabled until the purchase is
        // done.
        this._owner.StoreControllerWrapper.SetInitialItem(this._storeItemId);
        this._owner.StoreControllerWrapper.DisableAllButtons();
        this._scrollTimer = this._enterStoreTapIgnoreTime;
        this._waitScrollAfterEnterStore = true;
    }
    
    /// <summary>
    /// This function closes the tutorial and removes pendencies.
    /// </summary>
    public void FinishTutorial()
    {
        this._waitScrollAfterEnterStore = false;
        this._waitItemBuy = false;
        this._waitTapAfterBuy = false;
        if (this._currentTutorialScreen != null)
        {
            UnityEngine.Object.Destroy(this._currentTutorialScreen);
            this._currentTutorialScreen = null;
        }

        FlurryManager.Instance.Caller.TutorialStoreCompleted(
            2, 
            5);
        // Cleared after the completion event is reported, so that report is still sent while the
        // flag is true.
        FlurryManager.Instance.StoreTutorialRunning = false;
    }
    /// <summary>
    /// Processes the wait until the card list is ready.
    /// </summary>
    public void ProcessWaitScrollListAfterEnterStore()
    {
        if (Time.timeScale > 0.0f)
        {
            // Counts real seconds: deltaTime / timeScale undoes slow motion, and the timer does
            // not move at timeScale 0.
            this._scrollTimer -= Time.deltaTime / Time.timeScale;
        }

        if (this._scrollTimer <= 0.0f)
        {
            // Waits for both the 2.5 s delay and the end of auto scrolling, so the card is in its
            // final place before its button is moved.
            if (this._owner.StoreControllerWrapper.ListWrapper.AutoScrolling == false)
            {
                this._owner.StoreControllerWrapper.BuyHelperWrapper.EventBuyProcessCompleted += 
                    this.StoreBuyProcessCompleted;
                ItemCardController[] cardControllerList = 
                    this._owner.StoreControllerWrapper.CardControllerList();

                // The returned position is kept so ProcessWaitTapAfterItemBuy can move the buy
                // button back.
                this._originalCardPosition = ItemSugestionController.MoveCardBuyButton(
                    ref cardControllerList,
                    this._storeItemId,
                    this._buyButtonColliderOffset);

                // Scrolling is locked so the card stays under the Store[3] prompt until the
                // purchase.
                this._owner.StoreControllerWrapper.ListWrapper.CanScroll = false;
                UnityEngine.Object.Destroy(this._currentTutorialScreen);
                this._currentTutorialScreen = null;
                this._currentTutorialScreen = UnityEngine.GameObject.Instantiate
                    (_owner.TutorialData.Store[3]);
                this._waitScrollAfterEnterStore = false;
                this._waitItemBuy = true;
            }
        }
    }

    /// <summary>
    /// Processes the wait until the player buy one item.
    /// </summary>
    /// <param name="storeData" cref="StoreData">Data of the store item.</param>
    /// <param name="buyResult" cref="BuyHelper.BuyResult">Result of the current buy event.</param>
    public void ProcessWaitItemBuy(StoreData storeData, BuyHelper.BuyResult buyResult)
    {
        //If we need to react by item id or item type using store data.
        if (storeData != null && storeData.ItemData.Id == this._storeItemId)
        {
            //If the item was bought sucessfully.
            if (buyResult == BuyHelper.BuyResult.Success)
            {
                UnityEngine.Object.Destroy(this._currentTutorialScreen);
                this._currentTutorialScreen = null;
                this._currentTutorialScreen = UnityEngine.GameObject.Instantiate
                    (_owner.TutorialData.Store[4]);
                this._scrollTimer = this._afterBuyTapIgnoreTime;
                this._waitItemBuy = false;
                this._waitTapAfterBuy = true;
                // Completion is saved at the moment of purchase, before the final tap.
                this._owner.FinishedStoreTutorial = true;
                this._owner.GameManagerWrapper.SaveImmediately();
            }
        }
    }

    /// <summary>
    /// Processes the wait the player tap screen after confirm the buy.
    /// </summary>
    public void ProcessWaitTapAfterItemBuy()
    {
        if (Time.timeScale > 0.0f)
        {
            this._scrollTimer -= Time.deltaTime / Time.timeScale;
        }

        if (this._scrollTimer <= 0.0f)
        {
            // Input.anyKey is true while any key or mouse button is held. The 1 s ignore time
            // keeps the buy tap itself from dismissing the screen.
            if (Input.anyKey)
            {
                UnityEngine.Object.Destroy(this._currentTutorialScreen);
                this._currentTutorialScreen = null;
                this._waitTapAfterBuy = false;
                this._owner.StoreControllerWrapper.TutorialStoreOn = false;
                this._owner.StoreControllerWrapper.EnableAllButtons();
                this._owner.StoreControllerWrapper.ListWrapper.CanScroll = true;
                ItemCardController[] cardControllerList = 
                    this._owner.StoreControllerWrapper.CardControllerList();
                // The third argument here is the z recorded before the first move, in the slot
                // where that call passed _buyButtonColliderOffset.
                ItemSugestionController.MoveCardBuyButton(
                    ref cardControllerList,
                    this._storeItemId,
                    this._originalCardPosition.z);
                // Removed here, after the only successful purchase the tutorial reacts to.
                this._owner.StoreControllerWrapper.BuyHelperWrapper.EventBuyProcessCompleted -= 
                    this.StoreBuyProcessCompleted;
            }
        }
    }

    #endregion
}
