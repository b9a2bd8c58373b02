/*
 * Revive-offer window with a countdown. ShowSecondChanceWindow builds the window, wires the offer
 * and give-up buttons, and switches to a countdown run by Update. Pressing the offer starts a
 * purchase and freezes the timer in the Buying stage. The buy result opens either a popup whose
 * button revives the player, or one that resets the timer and resumes counting. Running out of
 * time or giving up raises EventPlayerDied.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class SecondChanceWindowController : CombatWindowController 
{
	public Action EventPlayerDied;
	public Action EventRevivePlayer;
	
	public GameObject _secondChanceWindowPrefab;
	/// <summary>
	/// Countdown length in seconds; Reset copies it into the running timer.
	/// </summary>
	public float _secondChanceTimmer = 10.0f;
	public Offer _secondChanceOffer;
	
	[LateAttribute]
	public AudioClip _audioCountDown;
	[HideInInspector]
	public string _audioCountDownId;
	
	private UIButton _secondChanceButton;
	private UIButton _giveUpButton;
	
	private SpriteText	_timmerText;
	
	[TextId]
	public string _secondChanceTitleId;
	[TextId]
	public string _buySecondChanceTextId;
	[TextId]
	public string _endGameTextId;
	[TextId]
	public string _remotePurchaseSuccessfulTitleTextId;
	[TextId]
	public string _remotePurchaseSuccessfulTextId;
	[TextId]
	public string _remotePurchaseFailTitleTextId;
	[TextId]
	public string _remotePurchaseFailTextId;
	[TextId]
	public string _remotePurchaseOKTextId;
	
	private GameObject _secondChanceWindow;
	
	private SecondChanceStage _currentStage = SecondChanceStage.CountDown;
	
	private float _secondChanceCurrentTime;
	/// <summary>
	/// Last whole second drawn, so the label and tick sound change once per second.
	/// </summary>
	private float _lastIntTime;

	[TextId]
	public string _storeRemotePurchaseSuccessfulTitleId = "storeRemotePurchaseSuccessfulTitle";
	[TextId]
	public string _storeRemotePurchaseSuccessfulId = "storeRemotePurchaseSuccessful";
	
	// states of the second chance window
	private enum SecondChanceStage
	{
		Idle,
		CountDown,
		Buying
	};
	
	public AudioClip AudioCountDown
	{
		// Resolves the tick clip through AssetId from the direct reference and its id.
		get{ return AssetId.Resolve<AudioClip>(_audioCountDown, _audioCountDownId); }
	}
	
	private void Awake()
	{
		InitSecondChance();
	}
	
	private void InitSecondChance()
	{
		// The window starts Idle, so Update does nothing until ShowSecondChanceWindow switches to
		// CountDown.
		_currentStage = SecondChanceStage.Idle;
		
		Reset();
	}
	
	public void Reset()
	{
		_secondChanceCurrentTime = _secondChanceTimmer;
	}
	
	private void Update()
	{
		switch(_currentStage)
		{
			case SecondChanceStage.Idle:
				
			break;
			
			case SecondChanceStage.CountDown:
			
				_secondChanceCurrentTime -= Time.deltaTime;
				
				// Truncation means a 10-second timer shows 9 on its first frame and 0 during its
				// last second.
				int currentInt = (int)_secondChanceCurrentTime;
				
				if (_lastIntTime != currentInt)
				{
					_timmerText.Text = currentInt.ToString();
					SoundManager.Instance.PlaySoundEffect(AudioCountDown);
					
					_lastIntTime = currentInt;
				}
				
				// The stage stays CountDown, so EventPlayerDied is raised again every frame until
				// something leaves that stage, such as HideWindow.
				if(_secondChanceCurrentTime <= 0)
				{
					if(EventPlayerDied != null)
						EventPlayerDied();
					
				}
			break;

			case SecondChanceStage.Buying:

			break;
		}
	}
	
	/// <summary>
	/// The buy helper and its result handler are set before any button can start a purchase. The
	/// stage becomes CountDown only after the timer label exists, since Update writes to it.
	/// </summary>
	public void ShowSecondChanceWindow(List<Quest> questWonDuringCombat, PlayerProfile profile)
	{
		_playerProfile = profile;
		
		_buyHelper = BuyHelperFactory.Instance.Create(BuyHelper.ScreenID.CombatSecondChance);
		_buyHelper.EventBuyProcessCompleted = HandleBuyResult;
		
		_secondChanceWindow = WindowManager.Instance.CreateWindow(_secondChanceWindowPrefab);
		
		// Panel listing the quests won during the fight; it hides itself when there are none.
		QuestCombatRewardController qc = _secondChanceWindow.transform.Find("QuestAnchor/QuestPannel").GetComponent<QuestCombatRewardController>();
		qc.SetQuestList(questWonDuringCombat);
		
		//Represents the HC amount on the SecondChance popup
		SpriteText HCLabel = _secondChanceWindow.transform.Find("HC_counter/HCAmount").GetComponent<SpriteText>();
		
		// With the true parameter, it updates immediately. This is needed when a buy is made 
		// just before this is called.
		GuiPlayerStats.UpdateCurrencies(_playerProfile, null, HCLabel, true);
		
		//Sets the second window title		
		GameObject label = _secondChanceWindow.transform.Find("SecondChanceLabel").gameObject;
		label.GetComponent<SpriteText>().Text = _secondChanceTitleId;
		
		_secondChanceButton = _secondChanceWindow.transform.Find("ButtonSecondChance").GetComponent<UIButton>();
		_timmerText = _secondChanceWindow.transform.Find("Timmer").GetComponent<SpriteText>();
		_timmerText.Text = "";
		
		_secondChanceButton.AddInputDelegate(PurchaseSecondChance);
		
		ButtonCard buttonCard = _secondChanceButton.gameObject.GetComponentInChildren<ButtonCard>();
		StoreData offer = _secondChanceOffer.StoreDataInfo;
		// Button cost: a valid in-app price comes first, then hard currency, then soft; with none
		// of them Setup is not called.
		if(offer.IapCost.IsValid())
		{
			buttonCard.Setup();
		}
		else if(offer.BuyCost.HardCurrency > 0)
		{
			buttonCard.Setup(true, offer.BuyCost.HardCurrency);
		}
		else if (offer.BuyCost.SoftCurrency > 0)
		{
			buttonCard.Setup(false, offer.BuyCost.SoftCurrency);
		}
		
		_giveUpButton = _secondChanceWindow.transform.Find("LeftAnchor/ButtonGiveUp").GetComponent<UIButton>();
		_giveUpButton.AddInputDelegate(GiveUp);
		
		EnableButtons();
		
		_currentStage = SecondChanceStage.CountDown;
	}
	
	/// <summary>
	/// Reacts on press rather than tap; the Buying stage freezes the timer while the purchase runs.
	/// </summary>
	private void PurchaseSecondChance(ref POINTER_INFO inf)
	{
		if(inf.evt == POINTER_INFO.INPUT_EVENT.PRESS)
		{
			
			_buyHelper.BuyItem(_secondChanceOffer.StoreDataInfo);
			_currentStage = SecondChanceStage.Buying;
		}
	}
	
	/// <summary>
	/// Giving up raises the same event as the timer running out.
	/// </summary>
	private void GiveUp(ref POINTER_INFO inf)
	{
		if(inf.evt == POINTER_INFO.INPUT_EVENT.PRESS)
		{
			if(EventPlayerDied != null)
				EventPlayerDied();
		}
	}
	
	/// <summary>
	/// Idle stops the countdown; every open window is closed, not only this one.
	/// </summary>
	public void HideWindow()
	{
		_currentStage = SecondChanceStage.Idle;
		WindowManager.Instance.CloseAllWindows();
	}
	
	// After the reward has animated this method is called for the secondary reward window to unlock it's buttons
	protected override void EnableButtons()
	{
		_secondChanceButton.controlIsEnabled = true;
	}
	
	/// <summary>
	/// This class's own handler, assigned in ShowSecondChanceWindow. Success shows a popup whose
	/// button calls PopUpRevivePlayer by name, and removes the purchase delegate so further presses
	/// start no purchase. Any other result shows a popup leading to SetToCountDown.
	/// </summary>
	private void HandleBuyResult(StoreData storeData, BuyHelper.BuyResult result){
		if(result == BuyHelper.BuyResult.Success){
			PopupManager.Instance.ClosePopup();
			PopupManager.Instance.ShowSingleButtonPopup(_remotePurchaseSuccessfulTitleTextId, 
				_remotePurchaseSuccessfulTextId, 
				PopupManager.PopupType.Small, 
				_remotePurchaseOKTextId,
				"PopUpRevivePlayer", this);
			
			_secondChanceButton.RemoveInputDelegate(PurchaseSecondChance);
		}
		else if (result == BuyHelper.BuyResult.SugestedItemSuccess){
			PopupManager.Instance.ShowSingleButtonPopup(
				LocaleManager.GetString(this._storeRemotePurchaseSuccessfulTitleId),
				LocaleManager.GetString(this._storeRemotePurchaseSuccessfulId),
				PopupManager.PopupType.Small, 
				this._remotePurchaseOKTextId,
				"SetToCountDown", this);
		}
		else
		{
			PopupManager.Instance.ShowSingleButtonPopup(_remotePurchaseFailTitleTextId, 
				_remotePurchaseFailTextId, 
				PopupManager.PopupType.Small, 
				_remotePurchaseOKTextId,
				"SetToCountDown", this);
		}
	}
	
	/// <summary>
	/// Target of the success popup's button, named there as a string; EventRevivePlayer must be
	/// set.
	/// </summary>
	void PopUpRevivePlayer()
	{
		EventRevivePlayer();
	}
	
	/// <summary>
	/// Called by name from the popup after a failed or suggested-item purchase; the player gets the
	/// full countdown again, not the time that was left.
	/// </summary>
	public void SetToCountDown()
	{
		Reset();
		_currentStage = SecondChanceStage.CountDown;
		PopupManager.Instance.ClosePopup();
	}

	/// <summary>
	/// Starts a purchase of the given item again through the helper.
	/// </summary>
	private void NotEnoughCurrency(StoreData storeData, ItemCardController.CurrencyType currencyType, float needed)
	{
		_buyHelper.BuyItem(storeData);
	}
}
