/*
 * Collects gameplay, store, purchase, session and app-loading telemetry and turns it into
 * string-keyed dictionaries that it hands to the logger on FlurryManager.Instance. The constructor
 * hooks AppManager loading events, Init hooks game-state and notification events, and OnDestroy
 * unhooks all six and logs a session stop. The combat methods called during a fight only bump
 * per-combat counters: StartCombat zeroes them, and EndCombat or CombatSurrender reports them, so
 * each report covers one fight. A purchase spans several calls. OpenIAPBuyPopup,
 * BuyIapFailedError, BuyFailed and BuyStartSuggestionMode store context in fields, and
 * BuyProcessCompleted reads that context and then clears it. Each event dictionary carries the
 * current session ID, and most also carry the battle number kept in PlayerPrefs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Plain class rather than a MonoBehaviour, so Unity never calls its OnDestroy. The owner
/// constructs it with a FlurryManager, calls Init before gameplay events arrive, and calls
/// OnDestroy to detach the handlers.
/// </summary>
public class FlurryCaller 
{
	/// <summary>
	/// Compared against GetItemUniqueIdentifier results. A purchase that matches it is left out of
	/// the store purchase events and does not set StoreSessionBoughtSomething.
	/// </summary>
	private const string _tutorialStoreItem = "WeaponDuellator_SC";
	
	private CombatController _combatController;
	/// <summary>
	/// Three counters indexed by last-attack size minus 3, reported by LastAttackStatistics as
	/// "Combos 3", "Combos 4" and "Combos 5".
	/// </summary>
	private int[] _gameCombatPlayerLastAttacks = new int[3];
	/// <summary>
	/// Three counters indexed by special attack level minus 1, reported as "Special Attacks 1" to
	/// "Special Attacks 3".
	/// </summary>
	private int[] _gameCombatPlayerSpecialAttack = new int[3];
	/// <summary>
	/// GetAbsoluteTimeInSeconds value taken when the first IAP of the session succeeds. It stays 0
	/// until then, so "Session Seconds Since Buy" equals the raw clock value if nothing was bought.
	/// </summary>
	private int _boughtIAPTime;
	/// <summary>
	/// Counts StartCombat calls made while BoughtIAPInThisSession is true. Only Init resets it.
	/// </summary>
	private int _combatsStartedSinceIAPBuy;
	/// <summary>
	/// Set by OpenIAPBuyPopup and matched by reference in GetItemPrice. It lives only until
	/// BuyProcessCompleted clears it.
	/// </summary>
	private StoreData _lastIapItem;
	private string _lastIapItemPrice;
	/// <summary>
	/// Error text from BuyIapFailedError. IAPFailed and StoreItemNotEnoughMoney read it before
	/// BuyProcessCompleted clears it.
	/// </summary>
	private string _lastIapError;
	
	/// <summary>
	/// Item and balance snapshot stored by BuyFailed for StoreItemNotEnoughMoney. The flag is set
	/// by BuyStartSuggestionMode. All four are cleared after each BuyProcessCompleted.
	/// </summary>
	private StoreData _notEnoughMoneyItem;
	private bool _notEnoughMoneySuggestItemFlag;
	private int _notEnoughMoneyPlayerSC;
	private int _notEnoughMoneyPlayerHC;

	/// <summary>
	/// Swipes longer than MinSwipeDistance since the last MapActivity or MapScrollDwell call.
	/// </summary>
	private int _numWorldMapSwipes;
	
	/// <summary>
	/// Clock value from GetAbsoluteTimeInSeconds at StartCombat. CombatEndReward subtracts it to
	/// get the fight length.
	/// </summary>
	private int _gameCombatStartTime;
	/// <summary>
	/// 0 means not yet set. MapActivity fills it in lazily, and MapScrollDwell resets it to the
	/// current time.
	/// </summary>
	private int _worldMapEnterTime;
	
	/// <summary>
	/// Per-combat counters. The combat methods increment them, StartCombat zeroes them, and the
	/// statistics methods report them. Each "failed" figure is attempts minus successes.
	/// </summary>
	private int _gameCombatHealthPotionsUsed;
	private int _gameCombatStaminaPotionsUsed;
	private int _gameCombatAttackPotionsUsed;
	private int _gameCombatPlayerBlockAttempts;
	private int _gameCombatPlayerBlocksSuccessful;
	private int _gameCombatPlayerDodgeAttempts;
	private int _gameCombatPlayerDodgesSuccessful;
	private int _gameCombatPlayerParryAttempts;
	private int _gameCombatPlayerParriesSuccessful;
	private int _gameCombatPlayerAttacks;
	private int _gameCombatPlayerScratchAttempts;
	private int _gameCombatPlayerScratchesSuccessful;
	private int _gameCombatPlayerAttacksBlocked;
	private int _gameCombatPlayerPerfectBreakAttempts;
	private int _gameCombatPlayerPerfectBreaksSuccessful;
	/// <summary>
	/// True while the combat pause menu is open. BuyProcessCompleted uses it to choose between
	/// combat-pause events and the battle-prep event for MiniStore purchases.
	/// </summary>
	private bool _gameCombatPauseMenu;
	/// <summary>
	/// Reset when the COMBAT state is entered, not in StartCombat.
	/// </summary>
	private int _gameCombatPlayerSkipedCutscenes;

	private FlurryManager _flurryManager;

	/// <summary>
	/// Compared strictly: a swipe of exactly 100 is not counted.
	/// </summary>
	private const float MinSwipeDistance = 100f;
	
	/// <summary>
	/// Source label attached to every HCReceived event. Callers set it beforehand, and it keeps its
	/// value until it is set again.
	/// </summary>
	private string _hcReceivedSource = string.Empty;
	
	public string HCReceivedSource
	{
		get { return _hcReceivedSource; }
		set { _hcReceivedSource = value; }
	}
	
	/// <summary>
	/// Subscribes only to the AppManager loading events, so AppManager.Instance must already exist.
	/// Game-state and notification hooks wait for Init, which needs the FlurryManager's
	/// GameManager.
	/// </summary>
	public FlurryCaller(FlurryManager flurryManager)
	{
		AppManager.Instance.CheckingVersionCompleted += CheckingVersion;
		AppManager.Instance.DonwloadBundleFinished += DonwloadBundleFinished;
		AppManager.Instance.LoadEnd += PreparingCompleted;

		_flurryManager = flurryManager;
	}
	
	/// <summary>
	/// Adds handlers with += and no guard, so calling Init twice without OnDestroy in between would
	/// deliver every state and notification event twice.
	/// </summary>
	public void Init() {
		_boughtIAPTime = 0;
		_combatsStartedSinceIAPBuy = 0;
		_flurryManager.GameManager.EventOnEnterState += GameManagerOnEnterState;
		_flurryManager.GameManager.EventOnExitState += GameManagerOnExitState;
		EtceteraTwoManager.localNotificationReceived += LocalNotificationReceived; // listenForLocalNotifications
		EtceteraManager.remoteNotificationReceived += RemoteNotificationReceived; // listenForPushNotifications
		
	}

	/// <summary>
	/// Each block checks its own source for null, so teardown works even after AppManager or
	/// GameManager has gone. The static notification events are always unhooked.
	/// </summary>
	public void OnDestroy()
	{
		if(_flurryManager != null && _flurryManager.GameManager != null) {
			_flurryManager.GameManager.EventOnEnterState -= GameManagerOnEnterState;
			_flurryManager.GameManager.EventOnExitState -= GameManagerOnExitState;
		}

		if(AppManager.Instance != null) {
			AppManager.Instance.CheckingVersionCompleted -= CheckingVersion;
			AppManager.Instance.DonwloadBundleFinished -= DonwloadBundleFinished;
			AppManager.Instance.LoadEnd -= PreparingCompleted;
		}
		
		EtceteraTwoManager.localNotificationReceived -= LocalNotificationReceived;
		EtceteraManager.remoteNotificationReceived -= RemoteNotificationReceived;

		// SessionStop runs before EndSession so that the stop event is logged while the session is
		// still open.
		SessionStop();
		if(_flurryManager != null) {
			_flurryManager.EndSession();
		}
	}
	
	/// <summary>
	/// Reports a caravan reward, including the minutes since the previous reward, measured on the
	/// network UTC clock from TimeWrapper.
	/// </summary>
	public void Caravan(ItemData reward, int timeInterval, System.DateTime timeLastReward)
	{
		Dictionary<string, string> dict = CreateFlurryDictionary();

		dict.Add("Battle Number", GetBattleNumber());
		dict.Add("Player Level", _flurryManager.GameManager.PlayerProfile.CurrentLevel.ToString());
		dict.Add("Reward", LocaleManager.GetUnformattedString(reward.Name));
		dict.Add("Time Alloted for Reward", timeInterval.ToString());

		// DateTime.MinValue marks "no reward yet", so the interval is measured from the install
		// time instead.
		if(timeLastReward == System.DateTime.MinValue) {

			System.TimeSpan timeSinceInstall = TimeWrapper.Instance.GetNetworkUtcNowTime() - _flurryManager.InstallDateTime;
			// The minutes are truncated, not rounded. For example, 179 seconds gives TotalMinutes
			// 2.98, which is reported as "2".
			dict.Add("Time since Last Reward", ((int)timeSinceInstall.TotalMinutes).ToString());
		} else {

			System.TimeSpan timeSinceInstall = TimeWrapper.Instance.GetNetworkUtcNowTime() - timeLastReward;
			dict.Add("Time since Last Reward", ((int)timeSinceInstall.TotalMinutes).ToString());
		}
		FlurryManager.Instance.Logger.LogCaravan(dict);
	}
	
	/// <summary>
	/// Logs one cinematic playback. The trigger flag is sent as "1" or "0".
	/// </summary>
	public void ComicsPlayback(bool automaticTriggered, string comicsId)
	{
		Dictionary<string, string> dict = CreateFlurryDictionary();
		dict.Add("Cinematics Number", comicsId);
		dict.Add("Automatically Triggered", automaticTriggered ? "1" : "0");			
		dict.Add("Battle Number", GetBattleNumber());
		dict.Add("Player Level", _flurryManager.GameManager.PlayerProfile.CurrentLevel.ToString());
		FlurryManager.Instance.Logger.LogComicsPlayback(dict);
	}
	
	/// <summary>
	/// Every successful variant bumps both attempts and successes, and every failed variant bumps
	/// attempts only. This keeps successes at or below attempts, so the failed counts in the
	/// statistics events never go negative.
	/// </summary>
	public void PlayerRegularBlockSuccessful()
	{
		_gameCombatPlayerBlockAttempts++;
		_gameCombatPlayerBlocksSuccessful++;
	}
	
	public void PlayerRegularBlockFailed()
	{
		_gameCombatPlayerBlockAttempts++;
	}
	
	/// <summary>
	/// Last-attack blocks feed the same counters as regular blocks, so the two are not told apart
	/// in reports.
	/// </summary>
	public void PlayerLastAttackBlockSuccessful()
	{
		_gameCombatPlayerBlockAttempts++;
		_gameCombatPlayerBlocksSuccessful++;
	}
	
	public void PlayerLastAttackBlockFailed()
	{
		_gameCombatPlayerBlockAttempts++;
	}
	
	/// <summary>
	/// Running out of stamina counts as a block attempt without a success, so it adds one to
	/// "Number of Blocks Failed".
	/// </summary>
	public void PlayerOutOfStamina(bool isStaminaOut)
	{
		if(isStaminaOut)
		{
			_gameCombatPlayerBlockAttempts++;
			Debug.Log(_gameCombatPlayerBlockAttempts);
		}
	}
	
	public void PlayerRegularDodgeSuccessful()
	{
		_gameCombatPlayerDodgeAttempts++;
		_gameCombatPlayerDodgesSuccessful++;
	}
	
	public void PlayerRegularDodgeFailed()
	{
		_gameCombatPlayerDodgeAttempts++;
	}
	
	public void PlayerLastAttackDodgeSuccessful()
	{
		_gameCombatPlayerDodgeAttempts++;
		_gameCombatPlayerDodgesSuccessful++;
	}
	
	public void PlayerLastAttackDodgeFailed()
	{
		_gameCombatPlayerDodgeAttempts++;
	}

	public void PlayerRegularParrySuccessful()
	{
		_gameCombatPlayerParryAttempts++;
		_gameCombatPlayerParriesSuccessful++;
	}
	
	public void PlayerRegularParryFailed()
	{
		_gameCombatPlayerParryAttempts++;
	}
	
	public void PlayerLastAttackParrySuccessful()
	{
		_gameCombatPlayerParryAttempts++;
		_gameCombatPlayerParriesSuccessful++;
	}
	
	public void PlayerLastAttackParryFailed()
	{
		_gameCombatPlayerParryAttempts++;
	}
	
	/// <summary>
	/// Scratch counters are reported under the "Graze" keys by GrazeStatistics.
	/// </summary>
	public void PlayerScratchSuccessful(bool critical)
	{
		_gameCombatPlayerScratchAttempts++;
		_gameCombatPlayerScratchesSuccessful++;
	}
	
	public void PlayerScratchFailed()
	{
		_gameCombatPlayerScratchAttempts++;
	}
	
	public void PlayerRegularAttack(float hitCount, bool critical)
	{
		_gameCombatPlayerAttacks++;
	}
	
	public void PlayerLastAttack(int lastAttackSize, int hitCount, bool isEnemyAlive, bool critical)
	{
		_gameCombatPlayerAttacks++;
		// Shifts the size to a zero-based slot. For example, size 4 becomes slot 1 ("Combos 4").
		// Sizes below 3 or above 5 fall outside the array and are ignored.
		lastAttackSize -= 3;
		Debug.Log(lastAttackSize);
		if(lastAttackSize < _gameCombatPlayerLastAttacks.Length && lastAttackSize >= 0) {
			
			_gameCombatPlayerLastAttacks[lastAttackSize]++;
		}
	}
	
	/// <summary>
	/// Perfect breaks are reported under the "Glorious Strike" keys.
	/// </summary>
	public void PlayerPerfectBreak()
	{
		_gameCombatPlayerPerfectBreakAttempts++;
		_gameCombatPlayerPerfectBreaksSuccessful++;
	}
	
	public void PlayerPerfectBreakFailed()
	{
		_gameCombatPlayerPerfectBreakAttempts++;
	}
	
	public void PlayerAttackBlocked()
	{
		_gameCombatPlayerAttacksBlocked++;
	}
	
	public void PlayerSpecialAttack(int level)
	{
		// Level 1 maps to slot 0 and level 3 to slot 2. Level 0 or level 4 and above fall outside
		// the array and are ignored.
		level--;
		if(level < _gameCombatPlayerSpecialAttack.Length && level >= 0) {
			
			_gameCombatPlayerSpecialAttack[level]++;
		}
	}
	
	/// <summary>
	/// Potion types other than these three are not counted. StaminaBuff is reported as "Block
	/// Potion".
	/// </summary>
	public void PlayerPotion(ItemPotion.PotionType type)
	{
		switch(type)
		{
		case ItemPotion.PotionType.Health:
			_gameCombatHealthPotionsUsed++;
			break;
		case ItemPotion.PotionType.AttackPowerBuff:
			_gameCombatAttackPotionsUsed++;
			break;
		case ItemPotion.PotionType.StaminaBuff:
			_gameCombatStaminaPotionsUsed++;
			break;
		}
	}
	
	public void PlayerSkipCutscene()
	{
		_gameCombatPlayerSkipedCutscenes++;
	}
	
	/// <summary>
	/// Stores the item and its displayed price so GetItemPrice can report the real price later. It
	/// also extends the session continue time to 300 seconds while the store popup is open.
	/// </summary>
	public void OpenIAPBuyPopup(StoreData storeData, string iapPrice)
	{
		_lastIapItem = storeData;
		_lastIapItemPrice = iapPrice;
		
		_flurryManager.FlurrySessionContinueTime = 300;
		_flurryManager.SetSessionContinueSeconds(_flurryManager.FlurrySessionContinueTime);
		// BuyProcessCompleted sees this flag, clears it and raises
		// FlurryRestoreSessionContinueDefaultTime instead.
		_flurryManager.FlurrySessionContinueTimeIAPInProgress = true;
	}
	
	/// <summary>
	/// Kept until the end of the next BuyProcessCompleted. IAPFailed maps specific values to
	/// failure causes.
	/// </summary>
	public void BuyIapFailedError(string error)
	{
		_lastIapError = error;
	}
	
	/// <summary>
	/// On a currency shortfall, records the item and the player's current balances for
	/// StoreItemNotEnoughMoney. On a cancel, logs a failed-purchase event right away. Other results
	/// are ignored.
	/// </summary>
	public void BuyFailed(StoreData storeData, BuyHelper.BuyResult buyResult, BuyHelper.ScreenID screenId)
	{
		if(buyResult == BuyHelper.BuyResult.FailedCostSoftCurrency || buyResult == BuyHelper.BuyResult.FailedCostHardCurrency)
		{
			_notEnoughMoneyItem = storeData;
			_notEnoughMoneyPlayerSC = _flurryManager.GameManager.PlayerProfile.CurrentSoftCurrency;
			_notEnoughMoneyPlayerHC = _flurryManager.GameManager.PlayerProfile.CurrentHardCurrency;
		}
		else if(buyResult == BuyHelper.BuyResult.FailedCancel)
		{
			// Must be set before StoreItemCancelBuy, which reads the item name from this field
			// rather than from its argument.
			_notEnoughMoneyItem = storeData;
			StoreItemCancelBuy(storeData);
		}
	}
	
	/// <summary>
	/// Without this flag, BuyProcessCompleted never calls StoreItemNotEnoughMoney.
	/// </summary>
	public void BuyStartSuggestionMode()
	{
		_notEnoughMoneySuggestItemFlag = true;
	}

	/// <summary>
	/// Sends one event per potion type whose count is above zero. The event carries only the type,
	/// not the count.
	/// </summary>
	private void BattlePrepPotions()
	{
		if (_gameCombatHealthPotionsUsed > 0) BattlePrepPotion("Health Potion");
		if (_gameCombatStaminaPotionsUsed > 0) BattlePrepPotion("Block Potion");
		if (_gameCombatAttackPotionsUsed > 0) BattlePrepPotion("Attack Potion");
	}
	
	private void BattlePrepPotion(string potionType)
	{
		Dictionary<string, string> dict = CreateFlurryDictionary();
		dict.Add("Player Level", _flurryManager.GameManager.PlayerProfile.CurrentLevel.ToString());
		dict.Add("Battle Number", GetBattleNumber());
		dict.Add("Type of Potion", potionType);
		FlurryManager.Instance.Logger.LogBattlePrepPotions(dict);
	}
	
	public void BattlePrepPerks()
	{
		Dictionary<string, string> dict = CreateFlurryDictionary();
		dict.Add("Player Level", _flurryManager.GameManager.PlayerProfile.CurrentLevel.ToString());
		dict.Add("Battle Number", GetBattleNumber());
		FlurryManager.Instance.Logger.LogBattlePrepPerks(dict);
	}
	
	/// <summary>
	/// "Item Type" comes from GetItemType, so equippables report their equip type and everything
	/// else reports its item type.
	/// </summary>
	public void BattlePrepUpgradeBtnDown(StoreData storeData)
	{
		Dictionary<string, string> dict = CreateFlurryDictionary();
		dict.Add("Player Level", _flurryManager.GameManager.PlayerProfile.CurrentLevel.ToString());
		dict.Add("Battle Number", GetBattleNumber());
		dict.Add("Item Type", GetItemType(storeData.ItemData));
		dict.Add("Item name", GetItemUniqueNameAndIdentifier(storeData));
		FlurryManager.Instance.Logger.LogBattlePrepUpgradeBtnDown(dict);
	}
	
	/// <summary>
	/// The order matters here. Potion counts are reported before being zeroed. The counters are
	/// reset before CombatStarted. CombatGear runs last.
	/// </summary>
	public void StartCombat(string enemyId)
	{
		// Reads the potion counts gathered since the previous StartCombat. Moving this call below
		// the reset would always see zero.
		BattlePrepPotions();
		
		// Every combat starts recorded as Abandoned.
		_flurryManager.LastCombatResult = FlurryManager.CombatResult.Abandoned;
		
		// Only combats started after an IAP in this session are counted toward "Combats Since
		// Buy".
		if(_flurryManager.BoughtIAPInThisSession) {
			_combatsStartedSinceIAPBuy++;
		}
		
		_gameCombatStartTime = GetAbsoluteTimeInSeconds();
		_gameCombatHealthPotionsUsed = 0;
		_gameCombatStaminaPotionsUsed = 0;
		_gameCombatAttackPotionsUsed = 0;
		_gameCombatPlayerBlockAttempts = 0;
		_gameCombatPlayerBlocksSuccessful = 0;
		_gameCombatPlayerDodgeAttempts = 0;
		_gameCombatPlayerDodgesSuccessful = 0;
		_gameCombatPlayerParryAttempts = 0;
		_gameCombatPlayerParriesSuccessful = 0;
		_gameCombatPlayerAttacks = 0;
		_gameCombatPlayerScratchAttempts = 0;
		_gameCombatPlayerScratchesSuccessful = 0;
		_gameCombatPlayerAttacksBlocked = 0;
		_gameCombatPlayerPerfectBreakAttempts = 0;
		_gameCombatPlayerPerfectBreaksSuccessful = 0;
		_gameCombatPauseMenu = false;
		
		for(int i=0; i<_gameCombatPlayerLastAttacks.Length; i++) {
			
			_gameCombatPlayerLastAttacks[i] = 0;
		}
		
		for(int i=0; i<_gameCombatPlayerSpecialAttack.Length; i++) {
			
			_gameCombatPlayerSpecialAttack[i] = 0;
		}
		
		// CombatStarted reads perks through _combatController, which is assigned only when the
		// COMBAT state is entered. That state change must therefore come before StartCombat.
		CombatStarted(enemyId);
		
		CombatGear();
	}
	
	public void PlayerVictory(PlayerVictoryStageData victoryStageData, string enemyId, WorldMapActData.CombatData.EventMasteryLevel mastery)
	{
		_flurryManager.CombatWonEventFlag = true;
	}
	
	public void PlayerLost(PlayerLostStageData lostStageData, string enemyId)
	{
		_flurryManager.CombatLostEventFlag = true;
	}
	
	/// <summary>
	/// Fight length is the current clock minus the value stored in StartCombat. If StartCombat was
	/// never called, the field is 0 and the result is the raw clock value.
	/// </summary>
	public void CombatEndReward(int xp, int sc, bool victory)
	{
		int timeInSeconds = GetAbsoluteTimeInSeconds() - _gameCombatStartTime;
		Dictionary<string, string> dict = CreateFlurryDictionary();
		dict.Add("Seconds", timeInSeconds.ToString());
		dict.Add("Battle Number", GetBattleNumber());
		dict.Add("Combat Result", victory ? "Won" : "Lost");
		dict.Add("Earned XP", xp.ToString());
		dict.Add("Earned SC", sc.ToString());
		FlurryManager.Instance.Logger.LogCombatReward(dict);
	}
	
	/// <summary>
	/// The event is logged only when the menu opens, but the flag is updated on both open and
	/// close. "Flow" reads _combatController, so this needs the COMBAT state.
	/// </summary>
	public void CombatPauseMenu(bool enabled)
	{
		if (enabled) {
			Dictionary<string, string> dict = CreateFlurryDictionary();
			dict.Add("Battle Number", GetBattleNumber());
			dict.Add("Player Level", _flurryManager.GameManager.PlayerProfile.CurrentLevel.ToString());
			dict.Add("Flow", _combatController.CombatStarted ? "Combat" : "Battle Preparation");
			FlurryManager.Instance.Logger.LogCombatPause(dict);
		}
		_gameCombatPauseMenu = enabled;
	}
	
	/// <summary>
	/// Saved immediately so the battle ID survives a restart. GetBattleNumber reads it back for
	/// almost every event.
	/// </summary>
	public void SetBattleNumber(string battleId)
	{
		PlayerPrefs.SetString("FlurryCurrentBattleId", battleId);
		PlayerPrefs.Save();
	}
	
	/// <summary>
	/// Whole seconds between a fixed reference point and DateTime.Now in local time. Only
	/// differences between two calls are meaningful, and changing the device clock shifts them. An
	/// int holds about 68 years of seconds past the reference before it overflows.
	/// </summary>
	public int GetAbsoluteTimeInSeconds()
	{
		System.DateTime unixZero = new System.DateTime(2010, 1, 1);
		System.DateTime currentTime = System.DateTime.Now;
		long timediff = currentTime.Ticks - unixZero.Ticks;
		System.TimeSpan diff = new System.TimeSpan(timediff);
		
		return (int)diff.TotalSeconds;
	}
	
	/// <summary>
	/// Adds to the running tutorial total in PlayerPrefs only while the completion flag is 0. It
	/// does not call PlayerPrefs.Save.
	/// </summary>
	private void AddTutorialTime(int seconds)
	{
		if(PlayerPrefs.GetInt("FlurryCompletedTutorial", 0) == 0) {
			int totalTutorialTime = PlayerPrefs.GetInt("FlurryTutorialTime", 0);
			totalTutorialTime += seconds;
			
			PlayerPrefs.SetInt("FlurryTutorialTime", totalTutorialTime);
		}
	}
	
	/// <summary>
	/// Sets the completion flag before logging, so the tutorial-complete event is sent at most once
	/// across runs. It reports the total that AddTutorialTime has built up.
	/// </summary>
	private void CompletedTutorial()
	{
		if(PlayerPrefs.GetInt("FlurryCompletedTutorial", 0) == 0) {
			PlayerPrefs.SetInt("FlurryCompletedTutorial", 1);
			
			int totalTutorialTime = PlayerPrefs.GetInt("FlurryTutorialTime", 0);
			
			Dictionary<string, string> dict = CreateFlurryDictionary();
			dict.Add("Seconds", totalTutorialTime.ToString());
			FlurryManager.Instance.Logger.LogTutorialComplete(dict);
		}
	}
	
	/// <summary>
	/// Looks the item up by ID in the GameManager item database and returns its unlocalized-name
	/// string via LocaleManager.
	/// </summary>
	private string GetItemName(string itemId)
	{
		return LocaleManager.GetUnformattedString(GameManager.Instance.ItemDatabase[itemId].Name);
	}
	
	/// <summary>
	/// Builds an item ID and store ID joined by an underscore. For example, item "A" in store entry
	/// "B" gives "A_B". A store entry with no item gives just its own ID. The result is compared
	/// with _tutorialStoreItem.
	/// </summary>
	private string GetItemUniqueIdentifier(StoreData storeData)
	{
		string itemName = string.Empty;
		
		if(storeData.ItemData != null)
		{
			itemName = storeData.ItemData.Id + "_" + storeData.Id;
		}
		else
		{
			itemName = storeData.Id;
		}
		
		return itemName;
	}
	
	/// <summary>
	/// Equippable items report their equip type name. All other items report their item type name.
	/// The cast assumes that every equippable is an ItemEquippable.
	/// </summary>
	private string GetItemType(ItemData item)
	{
		string itemType = string.Empty;
		
		if(ItemData.GetItemType(item) == ItemData.ItemType.Equippable)
		{
			ItemEquippable.EquipType equipType = ItemEquippable.GetEquipType((ItemEquippable)item);
			itemType = equipType.ToString();
		}
		else
		{
			itemType = ItemData.GetItemType(item).ToString();
		}
		
		return itemType;
	}
	
	/// <summary>
	/// Uses the item's name through LocaleManager when an item is attached, and otherwise falls
	/// back to the store ID.
	/// </summary>
	private string GetItemUniqueNameAndIdentifier(StoreData storeData)
	{
		string itemName = string.Empty;
		
		if(storeData.ItemData != null)
		{
			itemName = LocaleManager.GetUnformattedString(storeData.ItemData.Name);
		}
		else
		{
			itemName = storeData.Id;
		}
		
		return itemName;
	}
	
	/// <summary>
	/// Checks in order: a valid IAP cost wins, then a hard-currency cost, then soft currency. For
	/// example, an entry costing 5 HC and 100 SC returns "HC".
	/// </summary>
	private string GetItemCurrencyType(StoreData storeData)
	{
		if(storeData.IapCost.IsValid())
		{
			return "IAP";
		}
		
		if(storeData.BuyCost.HardCurrency > 0)
		{
			return "HC";
		}
		
		if(storeData.BuyCost.SoftCurrency > 0)
		{
			return "SC";
		}
		
		return "FREE";
	}
	
	/// <summary>
	/// Uses the same precedence as GetItemCurrencyType. For IAP items, the price string is known
	/// only if OpenIAPBuyPopup stored it for this same entry.
	/// </summary>
	private string GetItemPrice(StoreData storeData)
	{
		if(storeData.IapCost.IsValid())
		{
			// This is reference equality, so a different StoreData object for the same product
			// still gets the fallback text.
			if(_lastIapItem == storeData && _lastIapItemPrice != null)
			{
				return _lastIapItemPrice;
			}
			
			return "Could not get item price";
		}
		
		if(storeData.BuyCost.HardCurrency > 0)
		{
			return storeData.BuyCost.HardCurrency.ToString();
		}
		
		if(storeData.BuyCost.SoftCurrency > 0)
		{
			return storeData.BuyCost.SoftCurrency.ToString();
		}
		
		return "0";
	}
	
	
	/// <summary>
	/// PlayerPrefs key for the previously loaded bundle ID. This class only reads it. If nothing
	/// has written it, "Default" is reported.
	/// </summary>
	const string PLAYERPREFS_BUNDLEID = "BundleId";
	
	/// <summary>
	/// Reports a move from the bundle ID stored in PlayerPrefs to the one currently loaded, plus
	/// its variant.
	/// </summary>
	public void BundleUpdate()
	{
		Dictionary<string, string> dict = CreateFlurryDictionary();
		dict.Add("Updated From BundleId", PlayerPrefs.GetString(PLAYERPREFS_BUNDLEID, "Default"));
		dict.Add("Updated To BundleId", GetBundleID());
		dict.Add("Updated to BundleVariant", GetBundleVariant());
		FlurryManager.Instance.Logger.LogAppBundleUpdate(dict);
	}
	
	/// <summary>
	/// Reads the previous version from the "OldAppVersion" PlayerPrefs key, which this class never
	/// writes, and reports the current version from BuildInfo.
	/// </summary>
	public void AppForceUpdate()
	{
		Dictionary<string, string> dict = CreateFlurryDictionary();
		dict.Add("Updated From Version", PlayerPrefs.GetString("OldAppVersion", "Default"));
		dict.Add("Updated To Version", GetAppVersion());
		FlurryManager.Instance.Logger.LogAppForceUpdate(dict);
	}
	
	public void AppInstall()
	{
		Dictionary<string, string> dict = CreateFlurryDictionary();
		FlurryManager.Instance.Logger.LogAppInstalled(dict);
	}
	
	/// <summary>
	/// Elapsed time is the gap between the current and previous session start times kept by
	/// FlurryManager.
	/// </summary>
	public void AppStart()
	{
		int elapsedTime = _flurryManager.CurrentSessionStartTime - _flurryManager.LastSessionStartTime;
		Dictionary<string, string> dict = CreateFlurryDictionary();
		dict.Add("Seconds since last AppStart", elapsedTime.ToString());
		dict.Add("OS Version", SystemInfo.operatingSystem);
		dict.Add("Device", SystemInfo.deviceModel);
		dict.Add("Battle Number", GetBattleNumber());
		dict.Add("Data bundle version", GetBundleID());
		dict.Add("Data bundle variant", GetBundleVariant());
		FlurryManager.Instance.Logger.LogAppStart(dict);
	}
	
	/// <summary>
	/// Runs as the AppManager.CheckingVersionCompleted handler. It reports the network type, the
	/// time since startup, and the loaded and latest bundle IDs.
	/// </summary>
	public void CheckingVersion(bool completed)
	{
		Dictionary<string, string> dict = CreateFlurryDictionary();
		dict.Add("Version Screen Completed", completed ? "1" : "0");
		dict.Add("Network", NetworkType());
		dict.Add("Time", _flurryManager.GetTimeSinceStartUp().ToString());
		dict.Add("Device", SystemInfo.deviceModel);
		dict.Add("Data bundle version", GetBundleID());
		dict.Add("Next Data bundle version", GetNextBundleID());
		FlurryManager.Instance.Logger.LogCheckingVersion(dict);
	}
	
	/// <summary>
	/// PreparingInterruped is public and called directly. PreparingCompleted runs as the
	/// AppManager.LoadEnd handler. Both build the same payload through Preparing.
	/// </summary>
	public void PreparingInterruped()
	{
		Preparing(true);
	}
	
	public void PreparingCompleted(AssetBundlesDatabase bundleId)
	{
		Preparing(false);
	}
	
	private void Preparing(bool interruped) {
		Dictionary<string, string> dict = CreateFlurryDictionary();
		
		dict.Add("Network", NetworkType());
		dict.Add("Time", _flurryManager.GetTimeSinceStartUp().ToString());
		dict.Add("Device", SystemInfo.deviceModel);
		dict.Add("Data bundle version", GetBundleID());
		dict.Add("Next Data bundle version", GetNextBundleID());

		if(interruped) {
			
			FlurryManager.Instance.Logger.LogPreparingInterrupted(dict);
		} else {
			
			FlurryManager.Instance.Logger.LogPreparingCompleted(dict);
		}
	}
	
	/// <summary>
	/// Runs as the AppManager.DonwloadBundleFinished handler. UpdateErrorType.None counts as
	/// success, and any other value is logged along with its name.
	/// </summary>
	public void DonwloadBundleFinished(AppManager.UpdateErrorType updateError)
	{
		if (updateError == AppManager.UpdateErrorType.None) {
			
			DownloadBundleSuccessful();
		} else {
			
			DownloadBundleFailed(updateError);
		}
	}
	
	private void DownloadBundleSuccessful() {
		Dictionary<string, string> dict = CreateFlurryDictionary();
		
		dict.Add("Network", NetworkType());
		dict.Add("Time", _flurryManager.GetTimeSinceStartUp().ToString());
		dict.Add("Device", SystemInfo.deviceModel);
		dict.Add("Data bundle version", GetBundleID());
		dict.Add("Next Data bundle version", GetNextBundleID());
		
		FlurryManager.Instance.Logger.LogBundleCompleted(dict);
	}
	
	private void DownloadBundleFailed(AppManager.UpdateErrorType updateError) {
		Dictionary<string, string> dict = CreateFlurryDictionary();
		
		dict.Add("ErrorType", updateError.ToString());
		dict.Add("Network", NetworkType());
		dict.Add("Time", _flurryManager.GetTimeSinceStartUp().ToString());
		dict.Add("Device", SystemInfo.deviceModel);
		dict.Add("Data bundle version", GetBundleID());
		dict.Add("Next Data bundle version", GetNextBundleID());
		
		FlurryManager.Instance.Logger.LogBundleFailed(dict);
	}
	
	/// <summary>
	/// Maps Unity's reachability to "Mobile", "WiFi" or "None". This reflects reachability reported
	/// by the device, not a confirmed connection.
	/// </summary>
	private string NetworkType() {
		string connectionType = "None";
		
		if(Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork) {
			connectionType = "Mobile";
		} else if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork) {
			connectionType = "WiFi";
		}
		return connectionType;
	}
	
	public void AppCrashed()
	{
		Dictionary<string, string> dict = CreateFlurryDictionary();
		dict.Add("Battle Number", GetBattleNumber());
		FlurryManager.Instance.Logger.LogAppCrashed(dict);
	}
	
	public void AppRated(bool rated)
	{
		Dictionary<string, string> dict = CreateFlurryDictionary();
		dict.Add("Battle Number", GetBattleNumber());
		dict.Add("Rated", rated ? "1" : "0");
		FlurryManager.Instance.Logger.LogAppRated(dict);
	}
	
	/// <summary>
	/// A positive PauseStartTime means the app is coming back from a pause, so the gap is measured
	/// from the pause. Otherwise the gap between the two session start times is used.
	/// </summary>
	public void SessionStart()
	{
		int elapsedTime = 0;
		
		if(_flurryManager.PauseStartTime > 0) {
			
			elapsedTime = GetAbsoluteTimeInSeconds() - _flurryManager.PauseStartTime;
		} else {

			elapsedTime = _flurryManager.CurrentSessionStartTime - _flurryManager.LastSessionStartTime;
		}

		Dictionary<string, string> dict = CreateFlurryDictionary();
		dict.Add("Seconds elapsed since SessionStop", elapsedTime.ToString());
		dict.Add("Battle Number", GetBattleNumber());
		dict.Add("Data bundle version", GetBundleID());
		dict.Add("Data bundle variant", GetBundleVariant());
		FlurryManager.Instance.Logger.LogSessionStart(dict);
	}
	
	/// <summary>
	/// Measures from the session start to PauseStartTime, not to the current time. The result is
	/// only meaningful once a pause time has been recorded.
	/// </summary>
	public void SessionStop()
	{
		int elapsedTime = _flurryManager.PauseStartTime - _flurryManager.CurrentSessionStartTime;
		Dictionary<string, string> dict = CreateFlurryDictionary();

		dict.Add("Seconds elapsed since SessionStart", elapsedTime.ToString());
		FlurryManager.Instance.Logger.LogSessionStop(dict);
	}
	
	/// <summary>
	/// Each of these AppManager readers returns an empty string when AppManager.Instance is
	/// missing, so the event dictionaries never get a null from them.
	/// </summary>
	private string GetAppVersion()
	{
		string appVersion = string.Empty;
		
		if(AppManager.Instance != null)
		{
			appVersion = AppManager.Instance.BuildInfo.AppVersion;
		}
		
		return appVersion;
	}
	
	/// <summary>
	/// The guard checks LoadedAssetBundlesId but returns LoadedAssetBundlesVariant.
	/// </summary>
	private string GetBundleVariant()
	{
		string bundleVariant = string.Empty;
		
		if(AppManager.Instance != null && AppManager.Instance.LoadedAssetBundlesId != null)
		{
			bundleVariant = AppManager.Instance.LoadedAssetBundlesVariant;
		}
		
		return bundleVariant;
	}
	
	private string GetBundleID()
	{
		string bundleId = string.Empty;
		
		if(AppManager.Instance != null && AppManager.Instance.LoadedAssetBundlesId != null)
		{
			bundleId = AppManager.Instance.LoadedAssetBundlesId;
		}
		
		return bundleId;
	}
	
	private string GetNextBundleID()
	{
		string bundleId = string.Empty;
		
		if(AppManager.Instance != null && AppManager.Instance.LatestAssetBundlesId != null)
		{
			bundleId = AppManager.Instance.LatestAssetBundlesId;
		}
		
		return bundleId;
	}
	
	/// <summary>
	/// Both session figures come from the local GetAbsoluteTimeInSeconds clock. "Days" comes from
	/// UTC ticks since the install time.
	/// </summary>
	public void AppSessionPayingUser()
	{
		int sessionSeconds = GetAbsoluteTimeInSeconds() - _flurryManager.CurrentSessionStartTime;
		int sessionSinceBuySeconds = GetAbsoluteTimeInSeconds() - _boughtIAPTime;
		
		Dictionary<string, string> dict = CreateFlurryDictionary();
		dict.Add("Battle Number", GetBattleNumber());
		dict.Add("Player Level", _flurryManager.GameManager.PlayerProfile.CurrentLevel.ToString());
		dict.Add("Game State", _flurryManager.GameManager.CurrentState.ToString());
		dict.Add("Session Seconds", sessionSeconds.ToString());
		dict.Add("Session Seconds Since Buy", sessionSinceBuySeconds.ToString());
		dict.Add("Combats Since Buy", _combatsStartedSinceIAPBuy.ToString());
		// Whole days since install, rounded down. For example, 2.9 days is reported as "2".
		dict.Add("Days", System.Math.Floor(System.TimeSpan.FromTicks(System.DateTime.UtcNow.Ticks - _flurryManager.InstallDateTime.Ticks).TotalDays).ToString());
		dict.Add("Total Play Seconds", _flurryManager.TotalGameTime.ToString());
		
		FlurryManager.Instance.Logger.LogAppSessionPayingUser(dict);
	}
	
	/// <summary>
	/// Only the first matching reward kind is reported, checked in the order SC, HC, then item. A
	/// reward with none of these omits the two "Gift" keys.
	/// </summary>
	public void DailyBonus(int days, Reward reward, bool boosted)
	{
		Dictionary<string, string> dict = CreateFlurryDictionary();
		dict.Add("Consecutive Days", days.ToString());
		
		if(reward.SoftCurrency > 0) {
			dict.Add("Gift Received", "SC");
			dict.Add("Gift Quantity", reward.SoftCurrency.ToString());
		} else if(reward.HardCurrency > 0) {
			dict.Add("Gift Received", "HC");
			dict.Add("Gift Quantity", reward.HardCurrency.ToString());
		} else if(reward.Item != null) {
			dict.Add("Gift Received", LocaleManager.GetUnformattedString(reward.Item.Name));
			dict.Add("Gift Quantity", "1");
		}
		dict.Add("Battle Number", GetBattleNumber());
		dict.Add("Player Level", _flurryManager.GameManager.PlayerProfile.CurrentLevel.ToString());
		
		if (boosted) {
			
			FlurryManager.Instance.Logger.LogBoostedDailyBonus(dict);
		} else {

			FlurryManager.Instance.Logger.LogDailyBonus(dict);
		}
	}
	
	/// <summary>
	/// Time in the category is measured from CurrentCategoryEnterTime, which is set by
	/// StoreChangeCurrentCategoryName and by entering the STORE state.
	/// </summary>
	public void GiftStoreCategoryEvent(bool itensActive)
	{
		int timeInCategory = GetAbsoluteTimeInSeconds() - _flurryManager.CurrentCategoryEnterTime;
		string bundleActive = "NO";
		if(itensActive) {
			
			bundleActive = "YES";
		}
		
		Dictionary<string, string> dict = CreateFlurryDictionary();
		dict.Add("Player Level", _flurryManager.GameManager.PlayerProfile.CurrentLevel.ToString());
		dict.Add("Gifts Active", bundleActive);
		dict.Add("Seconds At Category", timeInCategory.ToString());
		
		FlurryManager.Instance.Logger.LogGiftStoreCategory(dict);
	}
	
	/// <summary>
	/// The first category after entering the store just starts the timer. Switching to another
	/// category logs the time spent in the old one and restarts the timer. Choosing the same
	/// category again changes nothing.
	/// </summary>
	public void StoreChangeCurrentCategoryName(string categoryName)
	{
		if(_flurryManager.CurrentStoreCategory == string.Empty) {
			
			_flurryManager.CurrentStoreCategory = categoryName;
			_flurryManager.CurrentCategoryEnterTime = GetAbsoluteTimeInSeconds();
		} else {
			
			if(_flurryManager.CurrentStoreCategory != categoryName) {
			
				StoreCategory(_flurryManager.CurrentStoreCategory);
				
				_flurryManager.CurrentCategoryEnterTime = GetAbsoluteTimeInSeconds();
			}
			
			_flurryManager.CurrentStoreCategory = categoryName;
		}
	}
	
	/// <summary>
	/// Central purchase handler. A null entry only resets the stored purchase context. Otherwise it
	/// fans out to events by currency, screen and result, and finally clears the stored IAP and
	/// shortfall context.
	/// </summary>
	public void BuyProcessCompleted(StoreData storeData, BuyHelper.BuyResult buyResult, BuyHelper.ScreenID screenId)
	{
		// Same reset as at the end of the method, so a null call clears any context that has been
		// left over.
		if(storeData == null)
		{
			_lastIapItem = null;
			_lastIapItemPrice = null;
			_lastIapError = null;
			_notEnoughMoneyItem = null;
			_notEnoughMoneySuggestItemFlag = false;
			_notEnoughMoneyPlayerSC = 0;
			_notEnoughMoneyPlayerHC = 0;
			
			return;
		}
		
		// Records only the first successful IAP of the session. Later ones keep the original
		// timestamp used by AppSessionPayingUser.
		if(storeData.IapCost.IsValid())
		{
			if(buyResult == BuyHelper.BuyResult.Success || buyResult == BuyHelper.BuyResult.SugestedItemSuccess)
			{
				if(!_flurryManager.BoughtIAPInThisSession)
				{
					_flurryManager.BoughtIAPInThisSession = true;
					_boughtIAPTime = GetAbsoluteTimeInSeconds();
				}
			}
		}
		
		// Store screen: a hard-currency cost wins over soft currency. A free item logs no
		// acquisition event, but can still log a gift redemption.
		if(screenId == BuyHelper.ScreenID.Store)
		{
			if(buyResult == BuyHelper.BuyResult.Success || buyResult == BuyHelper.BuyResult.SugestedItemSuccess)
			{
				if(GetItemUniqueIdentifier(storeData) != _tutorialStoreItem)
				{
					ItemData.ItemType itemType = ItemData.GetItemType(storeData.ItemData);
					
					if(storeData.BuyCost.HardCurrency > 0)
					{
						StoreHCItemAcquired(storeData);

						// ConsumablePack, Potion and StatsModifier count as consumables. Every
						// other item type is logged as a durable.
						if ((itemType == ItemData.ItemType.ConsumablePack) || (itemType == ItemData.ItemType.Potion) || (itemType == ItemData.ItemType.StatsModifier)) {

							StoreHCConsumablePurchased(storeData);
						} else {

							StoreHCDurablePurchased(storeData);
						}
					}
					else if(storeData.BuyCost.SoftCurrency > 0)
					{
						StoreSCItemAcquired(storeData);
						
						if ((itemType == ItemData.ItemType.ConsumablePack) || (itemType == ItemData.ItemType.Potion) || (itemType == ItemData.ItemType.StatsModifier)) {

							StoreSCConsumablePurchased(storeData);
						} else {

							StoreSCDurablePurchased(storeData);
						}
					}

					// Compares the category name against "Gift" without regard to case.
					if(storeData.Category.ToLower() == "Gift".ToLower()) {
						GiftRedeemed(storeData.ItemData);
					}
				}
			}
		}
		
		// Runs for every result on these screens, including success, once suggestion mode has been
		// flagged. StoreItemNotEnoughMoney logs nothing unless BuyFailed recorded an item.
		if(_notEnoughMoneySuggestItemFlag && (screenId == BuyHelper.ScreenID.CombatPrepare || screenId == BuyHelper.ScreenID.PlayerStats || screenId == BuyHelper.ScreenID.Store))
		{
			StoreItemNotEnoughMoney(buyResult);
		}

		// Updates the flags that the store session summary reads. The tutorial item is still
		// counted as an IAP purchase if it has an IAP cost.
		if(screenId == BuyHelper.ScreenID.Store && _flurryManager.StoreSessionActive)
		{
			if(buyResult == BuyHelper.BuyResult.Success || buyResult == BuyHelper.BuyResult.SugestedItemSuccess)
			{
				if(GetItemUniqueIdentifier(storeData) != _tutorialStoreItem)
				{
					_flurryManager.StoreSessionBoughtSomething = true;
				}

				if(storeData.IapCost.IsValid())
				{
					_flurryManager.StoreSessionBoughtIAP = true;
				}
			}
		}
		
		// Combat-prepare and player-stats screens log only the acquisition event, not the
		// consumable or durable split.
		if(screenId == BuyHelper.ScreenID.CombatPrepare || screenId == BuyHelper.ScreenID.PlayerStats)
		{
			if(GetItemUniqueIdentifier(storeData) != _tutorialStoreItem)
			{
				if(buyResult == BuyHelper.BuyResult.Success || buyResult == BuyHelper.BuyResult.SugestedItemSuccess)
				{
					if(storeData.BuyCost.HardCurrency > 0)
					{
						StoreHCItemAcquired(storeData);
					}
					else if(storeData.BuyCost.SoftCurrency > 0)
					{
						StoreSCItemAcquired(storeData);
					}
				}
			}
		}
		
		// Inside combat the pause-menu flag decides the event. An open pause menu logs a
		// combat-pause purchase, and otherwise the battle-prep upgrade event is logged.
		if(screenId == BuyHelper.ScreenID.MiniStore)
		{
			if(buyResult == BuyHelper.BuyResult.Success || buyResult == BuyHelper.BuyResult.SugestedItemSuccess)
			{
				ItemData.ItemType itemType = ItemData.GetItemType(storeData.ItemData);

				if(_gameCombatPauseMenu) {

					if ((itemType == ItemData.ItemType.ConsumablePack) || (itemType == ItemData.ItemType.Potion) || (itemType == ItemData.ItemType.StatsModifier)) {

						CombatPauseConsumablePurchased(storeData);
					} else {

						CombatPauseDurablePurchased(storeData);
					}
				} else {

					BattlePrepUpgradePurchased(storeData);
				}
			}
		}
		
		// IAP outcomes are logged on every screen. These calls must come before the reset below,
		// because GetItemPrice and IAPFailed read the stored price and error.
		if(storeData.IapCost.IsValid())
		{
			if(buyResult == BuyHelper.BuyResult.Success || buyResult == BuyHelper.BuyResult.SugestedItemSuccess)
			{
				IAPCompleted(storeData, screenId);
			}
		}
		
		if(storeData.IapCost.IsValid())
		{
			if(buyResult == BuyHelper.BuyResult.FailedCancel || buyResult == BuyHelper.BuyResult.FailedSugestedItemCancel || 
			   buyResult == BuyHelper.BuyResult.FailedIAP || buyResult == BuyHelper.BuyResult.FailedIAPCancelled)
			{
				IAPFailed(storeData, buyResult);
			}
		}
		
		// Hands the extended continue time back to FlurryManager to restore the default, whether
		// or not the purchase succeeded.
		if(_flurryManager.FlurrySessionContinueTimeIAPInProgress)
		{
			_flurryManager.FlurrySessionContinueTimeIAPInProgress = false;
			_flurryManager.FlurryRestoreSessionContinueDefaultTime = true;
		}
		
		// Clears all per-purchase context, so the next purchase never reuses a stale price, error
		// or shortfall item.
		_lastIapItem = null;
		_lastIapItemPrice = null;
		_lastIapError = null;
		_notEnoughMoneyItem = null;
		_notEnoughMoneySuggestItemFlag = false;
		_notEnoughMoneyPlayerSC = 0;
		_notEnoughMoneyPlayerHC = 0;
	}
	
	/// <summary>
	/// The price comes through GetItemPrice, so an entry with an IAP cost reports the IAP price or
	/// the fallback text instead of its SC cost.
	/// </summary>
	private void StoreSCItemAcquired(StoreData storeData)
	{
		if(storeData != null)
		{
			Dictionary<string, string> dict = CreateFlurryDictionary();
			dict.Add("Price in SC", GetItemPrice(storeData));
			dict.Add("Item Name", GetItemUniqueNameAndIdentifier(storeData));
			dict.Add("Player Level", _flurryManager.GameManager.PlayerProfile.CurrentLevel.ToString());
			dict.Add("Battle Number", GetBattleNumber());
			FlurryManager.Instance.Logger.LogStoreSCItemAcquired(dict);
		}
	}
	
	private void StoreHCItemAcquired(StoreData storeData)
	{
		if(storeData != null)
		{
			Dictionary<string, string> dict = CreateFlurryDictionary();
			dict.Add("Price in HC", GetItemPrice(storeData));
			dict.Add("Item Name", GetItemUniqueNameAndIdentifier(storeData));
			dict.Add("Player Level", _flurryManager.GameManager.PlayerProfile.CurrentLevel.ToString());
			dict.Add("Battle Number", GetBattleNumber());
			FlurryManager.Instance.Logger.LogStoreHCItemAcquired(dict);
		}
	}
	
	/// <summary>
	/// The quantity is the pack's Amount when the item is an ItemConsumablePack, and 1 otherwise.
	/// For example, a pack of 5 potions reports "5".
	/// </summary>
	private void StoreSCConsumablePurchased(StoreData storeData)
	{
		int quantity = 1;
		
		ItemConsumablePack itemConsumable = storeData.ItemData as ItemConsumablePack;
		if(itemConsumable != null)
		{
			quantity = itemConsumable.Amount;
		}

		Dictionary<string, string> dict = CreateFlurryDictionary();
		dict.Add("Price in SC", storeData.BuyCost.SoftCurrency.ToString());
		dict.Add("Item Type", ItemData.GetItemType(storeData.ItemData).ToString());
		dict.Add("Item Name", GetItemUniqueNameAndIdentifier(storeData));
		dict.Add("Quantity", quantity.ToString());
		dict.Add("Player Level", _flurryManager.GameManager.PlayerProfile.CurrentLevel.ToString());
		dict.Add("Battle Number", GetBattleNumber());
		FlurryManager.Instance.Logger.LogStoreSCConsumablePurchased(dict);
	}
	
	private void StoreHCConsumablePurchased(StoreData storeData)
	{
		int quantity = 1;
		
		if(ItemData.GetItemType(storeData.ItemData) == ItemData.ItemType.ConsumablePack)
		{
			ItemConsumablePack itemConsumable = storeData.ItemData as ItemConsumablePack;
			
			if(itemConsumable != null)
			{
				quantity = itemConsumable.Amount;
			}
		}
		Dictionary<string, string> dict = CreateFlurryDictionary();
		dict.Add("Price in HC", storeData.BuyCost.HardCurrency.ToString());
		dict.Add("Item Type", ItemData.GetItemType(storeData.ItemData).ToString());
		dict.Add("Item Name", GetItemUniqueNameAndIdentifier(storeData));
		dict.Add("Quantity", quantity.ToString());
		dict.Add("Player Level", _flurryManager.GameManager.PlayerProfile.CurrentLevel.ToString());
		dict.Add("Battle Number", GetBattleNumber());
		FlurryManager.Instance.Logger.LogStoreHCConsumablePurchased(dict);
	}
	
	/// <summary>
	/// A Set reports how many elements it contains as its quantity. Any other durable reports 1.
	/// </summary>
	private void StoreSCDurablePurchased(StoreData storeData)
	{
		int quantity = 1;
		
		if(ItemData.GetItemType(storeData.ItemData) == ItemData.ItemType.Set)
		{
			ItemSet itemSet = storeData.ItemData as ItemSet;
			
			if(itemSet != null)
			{
				quantity = itemSet.Elements.Length;
			}
		}
		Dictionary<string, string> dict = CreateFlurryDictionary();
		dict.Add("Price in SC", storeData.BuyCost.SoftCurrency.ToString());
		dict.Add("Item Type", ItemData.GetItemType(storeData.ItemData).ToString());
		dict.Add("Item Name", GetItemUniqueNameAndIdentifier(storeData));
		dict.Add("Quantity", quantity.ToString());
		dict.Add("Player Level", _flurryManager.GameManager.PlayerProfile.CurrentLevel.ToString());
		dict.Add("Battle Number", GetBattleNumber());
		FlurryManager.Instance.Logger.LogStoreSCDurablePurchased(dict);
	}
	
	private void StoreHCDurablePurchased(StoreData storeData)
	{
		int quantity = 1;
		
		if(ItemData.GetItemType(storeData.ItemData) == ItemData.ItemType.Set)
		{
			ItemSet itemSet = storeData.ItemData as ItemSet;
			
			if(itemSet != null)
			{
				quantity = itemSet.Elements.Length;
			}
		}
		Dictionary<string, string> dict = CreateFlurryDictionary();
		dict.Add("Price in HC", storeData.BuyCost.HardCurrency.ToString());
		dict.Add("Item Type", ItemData.GetItemType(storeData.ItemData).ToString());
		dict.Add("Item Name", GetItemUniqueNameAndIdentifier(storeData));
		dict.Add("Quantity", quantity.ToString());
		dict.Add("Player Level", _flurryManager.GameManager.PlayerProfile.CurrentLevel.ToString());
		dict.Add("Battle Number", GetBattleNumber());
		FlurryManager.Instance.Logger.LogStoreHCDurablePurchased(dict);
	}
	
	/// <summary>
	/// Logs the shortfall as a failed purchase with cause "1". It is skipped when the buy failed as
	/// an IAP and an IAP error text was recorded.
	/// </summary>
	private void StoreItemNotEnoughMoney(BuyHelper.BuyResult buyResult)
	{
		if(_notEnoughMoneyItem != null)
		{
			bool iapCancelled = false;
			
			if(buyResult == BuyHelper.BuyResult.FailedIAP && _lastIapError != null)
			{
				iapCancelled = true; 
			}
			
			if(!iapCancelled)
			{
				Dictionary<string, string> dict = CreateFlurryDictionary();
				// A positive HC balance snapshot chooses the HC keys and the HC event. Otherwise
				// the SC snapshot is used, even when it is 0.
				if(_notEnoughMoneyPlayerHC > 0)
				{
					dict.Add("Price in HC", _notEnoughMoneyPlayerHC.ToString());
				}
				else
				{
					dict.Add("Price in SC", _notEnoughMoneyPlayerSC.ToString());
				}
				dict.Add("Cause Of Failure", "1");
				dict.Add("Item Name", GetItemUniqueNameAndIdentifier(_notEnoughMoneyItem));
				if(_notEnoughMoneyPlayerHC > 0)
				{
					FlurryManager.Instance.Logger.LogStoreItemHCFailed(dict);
				}
				else
				{
					FlurryManager.Instance.Logger.LogStoreItemSCFailed(dict);
				}
			}
		}
	}
	
	/// <summary>
	/// Cause "2" marks a cancelled purchase. The item name comes from _notEnoughMoneyItem, so
	/// BuyFailed sets that field first.
	/// </summary>
	private void StoreItemCancelBuy(StoreData storeData)
	{
		Dictionary<string, string> dict = CreateFlurryDictionary();
		if(storeData.BuyCost.HardCurrency > 0)
		{
			dict.Add("Price in HC", storeData.BuyCost.HardCurrency.ToString());
		}
		else
		{
			dict.Add("Price in SC", storeData.BuyCost.SoftCurrency.ToString());
		}
		dict.Add("Cause Of Failure", "2");
		dict.Add("Item Name", GetItemUniqueNameAndIdentifier(_notEnoughMoneyItem));
		if(storeData.BuyCost.HardCurrency > 0)
		{
			FlurryManager.Instance.Logger.LogStoreItemHCFailed(dict);
		}
		else
		{
			FlurryManager.Instance.Logger.LogStoreItemSCFailed(dict);
		}
	}
	
	/// <summary>
	/// Event choice follows the item's cost: a positive HC cost logs the HC event, and anything
	/// else logs the SC event with its soft-currency price.
	/// </summary>
	private void BattlePrepUpgradePurchased(StoreData storeData)
	{
		if(storeData != null)
		{
			Dictionary<string, string> dict = CreateFlurryDictionary();
			if(storeData.BuyCost.HardCurrency > 0)
			{
				dict.Add("Price in HC", storeData.BuyCost.HardCurrency.ToString());
			}
			else
			{
				dict.Add("Price in SC", storeData.BuyCost.SoftCurrency.ToString());
			}
			dict.Add("Battle Number", GetBattleNumber());
			dict.Add("Player Level", _flurryManager.GameManager.PlayerProfile.CurrentLevel.ToString());
			dict.Add("Item Name", GetItemUniqueNameAndIdentifier(storeData));
			dict.Add("Type", storeData.Category);

			if(storeData.BuyCost.HardCurrency > 0)
			{
				FlurryManager.Instance.Logger.LogBattlePrepUpgradeHCPurchased(dict);
			}
			else
			{
				FlurryManager.Instance.Logger.LogBattlePrepUpgradeSCPurchased(dict);
			}
		}
	}
	
	/// <summary>
	/// Same HC-or-SC choice as BattlePrepUpgradePurchased, but for durables bought with the combat
	/// pause menu open.
	/// </summary>
	private void CombatPauseDurablePurchased(StoreData storeData)
	{
		if(storeData != null)
		{
			Dictionary<string, string> dict = CreateFlurryDictionary();
			if(storeData.BuyCost.HardCurrency > 0)
			{
				dict.Add("Price in HC", storeData.BuyCost.HardCurrency.ToString());
			}
			else
			{
				dict.Add("Price in SC", storeData.BuyCost.SoftCurrency.ToString());
			}
			dict.Add("Battle Number", GetBattleNumber());
			dict.Add("Player Level", _flurryManager.GameManager.PlayerProfile.CurrentLevel.ToString());
			dict.Add("Item Name", GetItemUniqueNameAndIdentifier(storeData));
			dict.Add("Type", storeData.Category);

			if(storeData.BuyCost.HardCurrency > 0)
			{
				FlurryManager.Instance.Logger.LogCombatPauseHCDurablePurchased(dict);
			}
			else
			{
				FlurryManager.Instance.Logger.LogCombatPauseSCDurablePurchased(dict);
			}
		}
	}
	
	/// <summary>
	/// Only Potion and ConsumablePack items are logged. A StatsModifier passes the classification
	/// in BuyProcessCompleted but is dropped here.
	/// </summary>
	private void CombatPauseConsumablePurchased(StoreData storeData)
	{
		if(storeData != null && storeData.ItemData != null)
		{
			if(ItemData.GetItemType(storeData.ItemData) == ItemData.ItemType.Potion || ItemData.GetItemType(storeData.ItemData) == ItemData.ItemType.ConsumablePack)
			{
				float totalLife = _flurryManager.GameManager.PlayerProfile.PlayerConfig.Stats.TotalHp;
				float totalStamina = _flurryManager.GameManager.PlayerProfile.PlayerConfig.Stats.TotalStamina;
				float currentLife = _flurryManager.GameManager.PlayerProfile.PlayerConfig.Stats.CurrentHp;
				float currentStamina = _flurryManager.GameManager.PlayerProfile.PlayerConfig.Stats.CurrentStamina;
				
				// Skips the event when either total is 0, which avoids a division by zero.
				if(totalLife > 0 && totalStamina > 0)
				{
					// Percentages are truncated. For example, 45 HP out of 60 gives 75, and 10
					// stamina out of 30 gives 33.
					int lifeStock = (int)(100 * currentLife / totalLife);
					int staminaStock = (int)(100 * currentStamina / totalStamina);
					
					Dictionary<string, string> dict = CreateFlurryDictionary();
					if(storeData.BuyCost.HardCurrency > 0)
					{
						dict.Add("Price in HC", storeData.BuyCost.HardCurrency.ToString());
					}
					else
					{
						dict.Add("Price in SC", storeData.BuyCost.SoftCurrency.ToString());
					}
					dict.Add("Battle Number", GetBattleNumber());
					dict.Add("Player Level", _flurryManager.GameManager.PlayerProfile.CurrentLevel.ToString());
					dict.Add("Item Name", GetItemUniqueNameAndIdentifier(storeData));
					
					// The stock is read after the purchase, so it may already include the potion
					// just bought.
					ItemPotion itemPotion = _flurryManager.GameManager.PlayerProfile.PotionsTable.GetPotionOfType(ItemPotion.PotionType.Health);
					dict.Add("Health Potions Stock", _flurryManager.GameManager.PlayerProfile.PlayerInventory.GetPotionAmount(itemPotion).ToString());
					
					itemPotion = _flurryManager.GameManager.PlayerProfile.PotionsTable.GetPotionOfType(ItemPotion.PotionType.StaminaBuff);
					dict.Add("Block Potions Stock", _flurryManager.GameManager.PlayerProfile.PlayerInventory.GetPotionAmount(itemPotion).ToString());
					
					itemPotion = _flurryManager.GameManager.PlayerProfile.PotionsTable.GetPotionOfType(ItemPotion.PotionType.AttackPowerBuff);
					dict.Add("Attack Potions Stock", _flurryManager.GameManager.PlayerProfile.PlayerInventory.GetPotionAmount(itemPotion).ToString());
					
					dict.Add("Life % at Combat", lifeStock.ToString());
					dict.Add("Block % at Combat", staminaStock.ToString());

					if(storeData.BuyCost.HardCurrency > 0)
					{
						FlurryManager.Instance.Logger.LogCombatPauseHCConsumablePurchased(dict);
					}
					else
					{
						FlurryManager.Instance.Logger.LogCombatPauseSCConsumablePurchased(dict);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Saves the last IAP time as formatted UTC text and a running IAP count in PlayerPrefs,
	/// without calling PlayerPrefs.Save, and then logs the completion.
	/// </summary>
	private void IAPCompleted(StoreData storeData, BuyHelper.ScreenID screenId)
	{
		string itemName = string.Empty;
		// The IAP name is always built from the Android product ID, whatever the platform.
		itemName = "Android ID: " + storeData.IapCost.IapIdAndroid;
		
		System.DateTime now = TimeWrapper.Instance.UtcNow(false);
		PlayerPrefs.SetString("FlurryLastIAPDate", now.ToShortDateString() + " " + now.ToShortTimeString());
		
		int totalIAPCompleted = PlayerPrefs.GetInt("FlurryTotalIAPCompleted", 0);
		totalIAPCompleted++;
		PlayerPrefs.SetInt("FlurryTotalIAPCompleted", totalIAPCompleted);
		
		Dictionary<string, string> dict = CreateFlurryDictionary();
		dict.Add("Pack Price $USD", GetItemPrice(storeData));
		dict.Add("IAP Name", itemName);
		dict.Add("Player Level", _flurryManager.GameManager.PlayerProfile.CurrentLevel.ToString());
		dict.Add("Battle Number", GetBattleNumber());

		FlurryManager.Instance.Logger.LogIAPCompleted(dict);
	}
	
	/// <summary>
	/// The failure detail is the result name, followed by ": " and the recorded error text for
	/// FailedIAP results that have an error.
	/// </summary>
	private void IAPFailed(StoreData storeData, BuyHelper.BuyResult buyResult)
	{
		string error = string.Empty;
		
		if(buyResult == BuyHelper.BuyResult.FailedIAP && _lastIapError != null)
		{
			error = buyResult.ToString() + ": " + _lastIapError;
		}
		else
		{
			error = buyResult.ToString();
		}	
		
		string itemName = string.Empty;
		itemName = "Android ID: " + storeData.IapCost.IapIdAndroid;
		
		int causeOfFailure = 0;
		
		// The cause code is 2 for "purchase.cancelled", 1 for "payment.supported.no", and 0 for
		// anything else, including no error.
		if(_lastIapError == "purchase.cancelled")
		{
			causeOfFailure = 2;
		}
		else if(_lastIapError == "payment.supported.no")
		{
			causeOfFailure = 1;
		}
		
		Dictionary<string, string> dict = CreateFlurryDictionary();
		dict.Add("Pack Price $USD", GetItemPrice(storeData));
		dict.Add("IAP Name", itemName);
		dict.Add("Cause Of Failure", causeOfFailure.ToString());
		dict.Add("Failure Details", error);

		FlurryManager.Instance.Logger.LogIAPFailed(dict);
	}
	
	/// <summary>
	/// Uses whatever HCReceivedSource was set last. It is empty if nothing has been set.
	/// </summary>
	public void HCReceived(int amount)
	{
		Dictionary<string, string> dict = CreateFlurryDictionary();
		dict.Add("Amount Received", amount.ToString());
		dict.Add("Source", _hcReceivedSource);
		dict.Add("Player Level", _flurryManager.GameManager.PlayerProfile.CurrentLevel.ToString());
		dict.Add("Battle Number", GetBattleNumber());
		FlurryManager.Instance.Logger.LogHCReceived(dict);
	}
	
	public void TapJoyOfferCompleted(int amount, string id)
	{
		Dictionary<string, string> dict = CreateFlurryDictionary();
		dict.Add("Amount Received", amount.ToString());
		dict.Add("Id", id);
		FlurryManager.Instance.Logger.LogTapJoyOfferCompleted(dict);
	}
	
	/// <summary>
	/// Dropping the controller on every exit means a lookup done in one COMBAT state never carries
	/// over into the next.
	/// </summary>
	public void GameManagerOnExitState(GameManager.State state)
	{
		_combatController = null;
	}
	
	/// <summary>
	/// Runs for each state entered: it refreshes the combat controller, opens or closes the store
	/// session bookkeeping, and logs the end and start of the game state.
	/// </summary>
	public void GameManagerOnEnterState(GameManager.State state)
	{
		if(state == GameManager.State.COMBAT)
		{
			// Finds the controller by GameObject name, which is a scene-wide search. It throws if
			// no object named "CombatController" exists.
			_combatController = GameObject.Find("CombatController").GetComponent<CombatController>();
			_gameCombatPlayerSkipedCutscenes = 0;
		}
		else
		{
			_combatController = null;
		}
		
		// Entering the store starts a fresh store session and category timer, and clears the
		// purchase flags.
		if(state == GameManager.State.STORE)
		{
			_flurryManager.CurrentStoreCategory = string.Empty;
			_flurryManager.CurrentCategoryEnterTime = GetAbsoluteTimeInSeconds();
			
			_flurryManager.StoreSessionActive = true;
			_flurryManager.StoreSessionEnterTime = GetAbsoluteTimeInSeconds();
			_flurryManager.StoreSessionBoughtSomething = false;
			_flurryManager.StoreSessionBoughtIAP = false;
		}
		else
		{
			// Leaving the store first closes the open category and then logs the session summary,
			// so both events use the times from this visit.
			if(_flurryManager.CurrentStoreCategory != string.Empty)
			{
				StoreCategory(_flurryManager.CurrentStoreCategory);
				_flurryManager.CurrentStoreCategory = string.Empty;
				_flurryManager.CurrentCategoryEnterTime = 0;
			}
			
			if(_flurryManager.StoreSessionActive)
			{
				StoreSession();
				_flurryManager.StoreSessionActive = false;
				_flurryManager.StoreSessionBoughtSomething = false;
				_flurryManager.StoreSessionBoughtIAP = false;
			}
		}
		
		// The end-of-state event is logged before the fields change, so it carries the old state
		// and its duration. The start event then reports the new state with about 0 seconds.
		if(state != _flurryManager.GameCurrentState)
		{
			GameState(false);
			
			_flurryManager.GameStateStartTime = GetAbsoluteTimeInSeconds();
			// Takes the state from GameManager.CurrentState rather than the parameter, so both
			// must match for the change check above to settle.
			_flurryManager.GameCurrentState = _flurryManager.GameManager.CurrentState;
			
			GameState(true);
		}
	}
	
	/// <summary>
	/// Time in the category is measured from CurrentCategoryEnterTime. Callers reset that field
	/// after this call.
	/// </summary>
	public void StoreCategory(string categoryName)
	{
		int timeInCategory = GetAbsoluteTimeInSeconds() - _flurryManager.CurrentCategoryEnterTime;
		Dictionary<string, string> dict = CreateFlurryDictionary();
		dict.Add("Seconds At Category", timeInCategory.ToString());
		dict.Add("Category", categoryName);
		FlurryManager.Instance.Logger.LogStoreCategory(dict);
	}
	
	/// <summary>
	/// Time in the store is measured from StoreSessionEnterTime, which is set when the STORE state
	/// is entered.
	/// </summary>
	public void StoreSession()
	{
		int timeInStore = GetAbsoluteTimeInSeconds() - _flurryManager.StoreSessionEnterTime;
		Dictionary<string, string> dict = CreateFlurryDictionary();
		dict.Add("Time in Store", timeInStore.ToString());
		dict.Add("Player Level", _flurryManager.GameManager.PlayerProfile.CurrentLevel.ToString());
		dict.Add("Battle Number", GetBattleNumber());
		FlurryManager.Instance.Logger.LogStoreSession(dict);
	}
	
	/// <summary>
	/// The elapsed time is measured from GameStateStartTime. The start flag tells the logger
	/// whether this marks the beginning or the end of the state.
	/// </summary>
	public void GameState(bool start)
	{
		int elapsedTime = GetAbsoluteTimeInSeconds() - _flurryManager.GameStateStartTime;
		Dictionary<string, string> dict = CreateFlurryDictionary();
		dict.Add("Game State", _flurryManager.GameCurrentState.ToString());
		dict.Add("Seconds", elapsedTime.ToString());
		FlurryManager.Instance.Logger.LogGameState(dict, start);
	}
	
	/// <summary>
	/// Each statistics event reports attempts, successes and their difference for one move type,
	/// tagged with the combat result string.
	/// </summary>
	private void DodgeStatistics(string combatResult)
	{
		Dictionary<string, string> dict = CreateFlurryDictionary();
		dict.Add("Number of Dodges", _gameCombatPlayerDodgeAttempts.ToString());
		dict.Add("Number of Dodges Success", _gameCombatPlayerDodgesSuccessful.ToString());
		dict.Add("Number of Dodges Failed", (_gameCombatPlayerDodgeAttempts - _gameCombatPlayerDodgesSuccessful).ToString());
		dict.Add("Battle Number", GetBattleNumber());
		dict.Add("Player Level", _flurryManager.GameManager.PlayerProfile.CurrentLevel.ToString());
		dict.Add("Combat Result", combatResult);
		FlurryManager.Instance.Logger.LogCombatDodge(dict);
	}
	
	private void BlockStatistics(string combatResult)
	{
		Dictionary<string, string> dict = CreateFlurryDictionary();
		dict.Add("Number of Blocks", _gameCombatPlayerBlockAttempts.ToString());
		dict.Add("Number of Blocks Success", _gameCombatPlayerBlocksSuccessful.ToString());
		dict.Add("Number of Blocks Failed", (_gameCombatPlayerBlockAttempts - _gameCombatPlayerBlocksSuccessful).ToString());
		dict.Add("Battle Number", GetBattleNumber());
		dict.Add("Player Level", _flurryManager.GameManager.PlayerProfile.CurrentLevel.ToString());
		dict.Add("Combat Result", combatResult);
		FlurryManager.Instance.Logger.LogCombatBlock(dict);
	}
	
	private void ParryStatistics(string combatResult)
	{
		Dictionary<string, string> dict = CreateFlurryDictionary();
		dict.Add("Number of Parrys", _gameCombatPlayerParryAttempts.ToString());
		dict.Add("Number of Parrys Success", _gameCombatPlayerParriesSuccessful.ToString());
		dict.Add("Number of Parrys Failed", (_gameCombatPlayerParryAttempts - _gameCombatPlayerParriesSuccessful).ToString());
		dict.Add("Battle Number", GetBattleNumber());
		dict.Add("Player Level", _flurryManager.GameManager.PlayerProfile.CurrentLevel.ToString());
		dict.Add("Combat Result", combatResult);
		FlurryManager.Instance.Logger.LogCombatParry(dict);
	}
	
	private void GrazeStatistics(string combatResult)
	{
		Dictionary<string, string> dict = CreateFlurryDictionary();
		dict.Add("Number of Graze", _gameCombatPlayerScratchAttempts.ToString());
		dict.Add("Number of Graze Success", _gameCombatPlayerScratchesSuccessful.ToString());
		dict.Add("Number of Graze Failed", (_gameCombatPlayerScratchAttempts - _gameCombatPlayerScratchesSuccessful).ToString());
		dict.Add("Battle Number", GetBattleNumber());
		dict.Add("Player Level", _flurryManager.GameManager.PlayerProfile.CurrentLevel.ToString());
		dict.Add("Combat Result", combatResult);
		FlurryManager.Instance.Logger.LogCombatGraze(dict);
	}
	
	/// <summary>
	/// The slot order matches PlayerLastAttack's shift: slot 0 holds size-3 attacks, slot 1 size 4
	/// and slot 2 size 5.
	/// </summary>
	private void LastAttackStatistics(string combatResult)
	{
		Dictionary<string, string> dict = CreateFlurryDictionary();
		dict.Add("Number of Combos 3", _gameCombatPlayerLastAttacks[0].ToString());
		dict.Add("Number of Combos 4", _gameCombatPlayerLastAttacks[1].ToString());
		dict.Add("Number of Combos 5", _gameCombatPlayerLastAttacks[2].ToString());
		dict.Add("Battle Number", GetBattleNumber());
		dict.Add("Player Level", _flurryManager.GameManager.PlayerProfile.CurrentLevel.ToString());
		dict.Add("Combat Result", combatResult);
		FlurryManager.Instance.Logger.LogCombatLastAttack(dict);
	}
	
	private void SpecialAttackStatistics(string combatResult)
	{
		Dictionary<string, string> dict = CreateFlurryDictionary();
		dict.Add("Number of Special Attacks 1", _gameCombatPlayerSpecialAttack[0].ToString());
		dict.Add("Number of Special Attacks 2", _gameCombatPlayerSpecialAttack[1].ToString());
		dict.Add("Number of Special Attacks 3", _gameCombatPlayerSpecialAttack[2].ToString());
		dict.Add("Battle Number", GetBattleNumber());
		dict.Add("Player Level", _flurryManager.GameManager.PlayerProfile.CurrentLevel.ToString());
		dict.Add("Combat Result", combatResult);
		FlurryManager.Instance.Logger.LogCombatSpecialAttack(dict);
	}
	
	private void PerfectBreakStatistics(string combatResult)
	{
		Dictionary<string, string> dict = CreateFlurryDictionary();
		dict.Add("Number of Glorious Strike", _gameCombatPlayerPerfectBreakAttempts.ToString());
		dict.Add("Number of Glorious Strike Success", _gameCombatPlayerPerfectBreaksSuccessful.ToString());
		dict.Add("Number of Glorious Strike Failed", (_gameCombatPlayerPerfectBreakAttempts - _gameCombatPlayerPerfectBreaksSuccessful).ToString());
		dict.Add("Battle Number", GetBattleNumber());
		dict.Add("Player Level", _flurryManager.GameManager.PlayerProfile.CurrentLevel.ToString());
        dict.Add("Combat Result", combatResult);
		FlurryManager.Instance.Logger.LogCombatPerfectBreak(dict);
	}
	
	/// <summary>
	/// Sends one event for the given potion type, even when the count is 0. Other types add nothing
	/// and log nothing.
	/// </summary>
	private void ConsumeItemPotion(ItemPotion.PotionType type, string combatResult)
	{
		Dictionary<string, string> dict = CreateFlurryDictionary();
		switch(type)
		{
		case ItemPotion.PotionType.Health:
			dict.Add("Quantity", _gameCombatHealthPotionsUsed.ToString());
			dict.Add("Player Level", _flurryManager.GameManager.PlayerProfile.CurrentLevel.ToString());
			dict.Add("Battle Number", GetBattleNumber());
			dict.Add("Combat Result", combatResult);
			FlurryManager.Instance.Logger.LogCombatUsePotionHealth(dict);
			break;
		case ItemPotion.PotionType.AttackPowerBuff:
			dict.Add("Quantity", _gameCombatAttackPotionsUsed.ToString());
			dict.Add("Player Level", _flurryManager.GameManager.PlayerProfile.CurrentLevel.ToString());
			dict.Add("Battle Number", GetBattleNumber());
			dict.Add("Combat Result", combatResult);
			FlurryManager.Instance.Logger.LogCombatUsePotionAttack(dict);
			break;
		case ItemPotion.PotionType.StaminaBuff:
			dict.Add("Quantity", _gameCombatStaminaPotionsUsed.ToString());
			dict.Add("Player Level", _flurryManager.GameManager.PlayerProfile.CurrentLevel.ToString());
			dict.Add("Battle Number", GetBattleNumber());
			dict.Add("Combat Result", combatResult);
			FlurryManager.Instance.Logger.LogCombatUsePotionBlock(dict);
			break;
		}
	}
	
	/// <summary>
	/// Lists each perk slot as "Perk i". Placeholder names are sent as they are. Real perks get
	/// their one-based rank appended, and null slots are reported as "Empty".
	/// </summary>
	private void CombatStarted(string enemyId)
	{
		Dictionary<string, string> dict = CreateFlurryDictionary();
		dict.Add("Player Level", _flurryManager.GameManager.PlayerProfile.CurrentLevel.ToString());
		dict.Add("Battle Number", GetBattleNumber());
		dict.Add("Begining Health Level", _flurryManager.GameManager.PlayerProfile.PlayerConfig.Stats.CurrentHp.ToString());
		dict.Add("Attack_SP", _flurryManager.GameManager.PlayerProfile.PlayerConfig.Stats.TotalAttackPower.ToString());
		dict.Add("Block_SP", _flurryManager.GameManager.PlayerProfile.PlayerConfig.Stats.TotalStamina.ToString());
		dict.Add("Health_SP", _flurryManager.GameManager.PlayerProfile.PlayerConfig.Stats.TotalHp.ToString());

		Perk[] perks = _combatController.PerkController.PerksOverlayController.GetSlotPerks();
		for (int i = 0; i < perks.Length; i++) {

			if(perks[i] != null) {
				
				string name = LocaleManager.GetUnformattedString(perks[i].Name);
				// Ranks are stored from zero. For example, Rank 2 is reported as "Name 3".
				int rank = perks[i].Rank + 1;
				if(string.Equals(name, "Locked") || string.Equals(name, "Empty")) {

					dict.Add("Perk " + i, LocaleManager.GetUnformattedString(perks[i].Name));
				} else {
				
					dict.Add("Perk " + i, LocaleManager.GetUnformattedString(perks[i].Name) + " " + rank);
				}
			} else {

				dict.Add("Perk " + i, "Empty");
			}
		}
		
		FlurryManager.Instance.Logger.LogCombatStarted(dict);
	}
	
	/// <summary>
	/// Looks up each equipped item by ID through GetItemName. All four slots must be filled,
	/// because each is dereferenced for its Id.
	/// </summary>
	public void CombatGear()
	{
		Dictionary<string, string> dict = CreateFlurryDictionary();
		dict.Add("Weapon", GetItemName(_flurryManager.GameManager.PlayerProfile.PlayerEquipment.Weapon.Id));
		dict.Add("Armor", GetItemName(_flurryManager.GameManager.PlayerProfile.PlayerEquipment.Armor.Id));
		dict.Add("Helmet", GetItemName(_flurryManager.GameManager.PlayerProfile.PlayerEquipment.Helmet.Id));
		dict.Add("Shield", GetItemName(_flurryManager.GameManager.PlayerProfile.PlayerEquipment.Shield.Id));			
		dict.Add("Player Level", _flurryManager.GameManager.PlayerProfile.CurrentLevel.ToString());
		dict.Add("Battle Number", GetBattleNumber());
		FlurryManager.Instance.Logger.LogCombatGear(dict);
	}
	
	/// <summary>
	/// Logs the completion summary first, then the skill points, then the detailed per-move
	/// statistics. All of them read the counters before the next StartCombat resets them.
	/// </summary>
	public void EndCombat(WorldMapActData.CombatData.EventMasteryLevel masteryLevel, bool victory)
	{
		string combatResult = victory ? "Won" : "Lost";
		
		CombatCompleted(masteryLevel, combatResult);

		CombatSkillPoints(combatResult);
		
		CombatStatistics(combatResult);
	}
	
	/// <summary>
	/// Same sequence as EndCombat, with mastery None and result "Abandoned".
	/// </summary>
	public void CombatSurrender()
	{
		CombatCompleted(WorldMapActData.CombatData.EventMasteryLevel.None, "Abandoned");
		
		CombatSkillPoints("Abandoned");
		
		CombatStatistics("Abandoned");
	}
	
	private void CombatStatistics(string combatResult)
	{		
		DodgeStatistics(combatResult);
		
		BlockStatistics(combatResult);
		
		ParryStatistics(combatResult);
		
		GrazeStatistics(combatResult);
		
		PerfectBreakStatistics(combatResult);
		
		LastAttackStatistics(combatResult);
		
		SpecialAttackStatistics(combatResult);

		ConsumeItemPotion(ItemPotion.PotionType.Health, combatResult);
		
		ConsumeItemPotion(ItemPotion.PotionType.AttackPowerBuff, combatResult);
		
		ConsumeItemPotion(ItemPotion.PotionType.StaminaBuff, combatResult);
	}
	
	/// <summary>
	/// Builds its dictionary directly rather than through CreateFlurryDictionary, but adds the same
	/// session ID key first.
	/// </summary>
	private void CombatSkillPoints(string combatResult)
	{
		Dictionary<string, string> dict = new Dictionary<string, string>();
		dict.Add("User Session ID", _flurryManager.CurrentSession.ToString());
		dict.Add("Battle Number", GetBattleNumber());
		dict.Add("Combat Result", combatResult);
		dict.Add("Attack_SP", _flurryManager.GameManager.PlayerProfile.PlayerConfig.Stats.TotalAttackPower.ToString());
		dict.Add("Block_SP", _flurryManager.GameManager.PlayerProfile.PlayerConfig.Stats.TotalStamina.ToString());
		dict.Add("Health_SP", _flurryManager.GameManager.PlayerProfile.PlayerConfig.Stats.TotalHp.ToString());
		dict.Add("Health Potion Used", _gameCombatHealthPotionsUsed.ToString());
		dict.Add("Attack Potion Used", _gameCombatAttackPotionsUsed.ToString());
		dict.Add("Block Potion Used", _gameCombatStaminaPotionsUsed.ToString());
		FlurryManager.Instance.Logger.LogCombatSkillPoints(dict);
	}
	
	private void CombatCompleted(WorldMapActData.CombatData.EventMasteryLevel masteryLevel, string combatResult)
	{
		Dictionary<string, string> dict = CreateFlurryDictionary();
		dict.Add("Battle Number", GetBattleNumber());
		dict.Add("Combat Result", combatResult);
		// Sends the mastery level as its numeric enum value, not its name.
		dict.Add("Battle Rank", ((int)masteryLevel).ToString());
		dict.Add("Ending Health Level", _flurryManager.GameManager.PlayerProfile.PlayerConfig.Stats.CurrentHp.ToString());
		dict.Add("Weapon", GetItemName(_flurryManager.GameManager.PlayerProfile.PlayerEquipment.Weapon.Id));
		dict.Add("Armor", GetItemName(_flurryManager.GameManager.PlayerProfile.PlayerEquipment.Armor.Id));
		dict.Add("Helmet", GetItemName(_flurryManager.GameManager.PlayerProfile.PlayerEquipment.Helmet.Id));
		dict.Add("Shield", GetItemName(_flurryManager.GameManager.PlayerProfile.PlayerEquipment.Shield.Id));
		FlurryManager.Instance.Logger.LogCombatCompleted(dict);
	}
	
	public void CombatContinue()
	{
		Dictionary<string, string> dict = CreateFlurryDictionary();
		dict.Add("Player Level", _flurryManager.GameManager.PlayerProfile.CurrentLevel.ToString());
		dict.Add("Battle Number", GetBattleNumber());
		FlurryManager.Instance.Logger.LogCombatContinue(dict);
	}
	
	/// <summary>
	/// "Skipped" is "1" unless a video player exists and its SkippedPercentage is above 0.6.
	/// </summary>
	public void IntroMovie() {
		string skip = "1";
		
		if(VideoPlayerManager.Instance != null && VideoPlayerManager.Instance.SkippedPercentage > 0.6f) {
			
			skip = "0";
		}
		
		Dictionary<string, string> dict = CreateFlurryDictionary();
		dict.Add("Skipped", skip);
	}
	
	public void PlayerLevelUp()
	{
		Dictionary<string, string> dict = CreateFlurryDictionary();
		dict.Add("Current SC", _flurryManager.GameManager.PlayerProfile.CurrentSoftCurrency.ToString());
		dict.Add("Current HC", _flurryManager.GameManager.PlayerProfile.CurrentHardCurrency.ToString());
		dict.Add("Player Level", _flurryManager.GameManager.PlayerProfile.CurrentLevel.ToString());
		dict.Add("Battle Number", GetBattleNumber());
		FlurryManager.Instance.Logger.LogGamePlayerLevelAchieved(dict);
	}
	
	public void SocialFriends(int netFriends, int gameFriends)
	{
		Dictionary<string, string> dict = CreateFlurryDictionary();
		dict.Add("Battle Number", GetBattleNumber());
		dict.Add("Player Level", _flurryManager.GameManager.PlayerProfile.CurrentLevel.ToString());
		dict.Add("Friends At Networks", netFriends.ToString());
		dict.Add("Friends Playing the Game", gameFriends.ToString());
		FlurryManager.Instance.Logger.LogSocialFriends(dict);
	}
	
	/// <summary>
	/// The timestamp comes from TimeWrapper.UtcNow(false), formatted with DateTime's default
	/// ToString for the current culture.
	/// </summary>
	public void PlayHavenPopup(int id, string flow)
	{
		Dictionary<string, string> dict = CreateFlurryDictionary();
		dict.Add("Flow", flow);
		dict.Add("Ad ID", id.ToString());
		System.DateTime utcDateTime = TimeWrapper.Instance.UtcNow(false);
		dict.Add("Date_Time", utcDateTime.ToString());
		FlurryManager.Instance.Logger.LogPlayHavenPopup(dict);
	}
	
	public void PlayHavenMoreGames()
	{
		Dictionary<string, string> dict = CreateFlurryDictionary();
		dict.Add("Battle Number", GetBattleNumber());
		dict.Add("Player Level", _flurryManager.GameManager.PlayerProfile.CurrentLevel.ToString());
		FlurryManager.Instance.Logger.LogPlayHavenMoreGames(dict);
	}
	
	public void StoreFilterTagClick(string filterName, string tagName)
	{
		Dictionary<string, string> dict = CreateFlurryDictionary();
		dict.Add("Battle Number", GetBattleNumber());
		dict.Add("Player Level", _flurryManager.GameManager.PlayerProfile.CurrentLevel.ToString());
		dict.Add("Filter Name", filterName);
		dict.Add("Tag Name", tagName);
		FlurryManager.Instance.Logger.LogStoreFilterTagClick(dict);
	}
	
	public void StoreOfferBannerClick(string flow, string promoId)
	{
		Dictionary<string, string> dict = CreateFlurryDictionary();
		dict.Add("Battle Number", GetBattleNumber());
		dict.Add("Player Level", _flurryManager.GameManager.PlayerProfile.CurrentLevel.ToString());
		dict.Add("Banner Location", flow);
		dict.Add("Promo Name", promoId);
		FlurryManager.Instance.Logger.LogStoreOfferBannerClick(dict);
	}
	
	/// <summary>
	/// Seconds are measured from the start of the current game state. Days are whole UTC days since
	/// install, rounded down.
	/// </summary>
	public void GiftAvailable(string item)
	{
		int elapsedTimeSeconds = GetAbsoluteTimeInSeconds() - _flurryManager.GameStateStartTime;
		
		Dictionary<string, string> dict = CreateFlurryDictionary();
		dict.Add("Item", item);
		dict.Add("Player Level", _flurryManager.GameManager.PlayerProfile.CurrentLevel.ToString());
		dict.Add("Days", System.Math.Floor(System.TimeSpan.FromTicks(System.DateTime.UtcNow.Ticks - _flurryManager.InstallDateTime.Ticks).TotalDays).ToString());
		dict.Add("Seconds", elapsedTimeSeconds.ToString());
		FlurryManager.Instance.Logger.LogGiftAvailable(dict);
	}
	
	/// <summary>
	/// Called from BuyProcessCompleted for "Gift" category purchases with the entry's ItemData, so
	/// that item must be present.
	/// </summary>
	public void GiftRedeemed(ItemData item)
	{
		Dictionary<string, string> dict = CreateFlurryDictionary();
		dict.Add("Item Name", LocaleManager.GetUnformattedString(item.Name));
		FlurryManager.Instance.Logger.LogGiftRedeemed(dict);
	}
	
	/// <summary>
	/// Uses the same perk formatting as CombatStarted, but takes the perks from the caller instead
	/// of the combat controller.
	/// </summary>
	public void StatsPerks(Perk[] perks)
	{
		Dictionary<string, string> dict = CreateFlurryDictionary();

		dict.Add("Player Level", _flurryManager.GameManager.PlayerProfile.CurrentLevel.ToString());
		dict.Add("Battle Number", GetBattleNumber());

		for (int i = 0; i < perks.Length; i++) {
			
			if(perks[i] != null) {

				string name = LocaleManager.GetUnformattedString(perks[i].Name);
				int rank = perks[i].Rank + 1;
				if(string.Equals(name, "Locked") || string.Equals(name, "Empty")) {

					dict.Add("Perk " + i, LocaleManager.GetUnformattedString(perks[i].Name));
				} else {
				
					dict.Add("Perk " + i, LocaleManager.GetUnformattedString(perks[i].Name) + " " + rank);
				}
			} else {

				dict.Add("Perk " + i, "Empty");
			}
		}
		
		FlurryManager.Instance.Logger.LogPerks(dict);
	}
	
	/// <summary>
	/// These two run as handlers for the static notification events hooked in Init. Their payloads
	/// are not forwarded, so only the session ID is sent.
	/// </summary>
	public void LocalNotificationReceived(string info)
	{
		Dictionary<string, string> dict = CreateFlurryDictionary();
		FlurryManager.Instance.Logger.LogLocalNotification(dict);
	}
	
	public void RemoteNotificationReceived(Hashtable dict)
	{
		Dictionary<string, string> dict1 = CreateFlurryDictionary();
		FlurryManager.Instance.Logger.LogPushNotification(dict1);
	}
	
	/// <summary>
	/// Sends three separate events, for SFX, crowd feedback and music, each reporting the setting's
	/// current state as "1" or "0" rather than what changed.
	/// </summary>
	public void SoundToggled()
	{
		string musicToggled = "0";
		string sfxToggled = "0";
		string crowdToggled = "0";
		
		if(SettingsManager.Instance.BGMEnabled)
		{
			musicToggled = "1";
		}
		
		if(SettingsManager.Instance.SFXEnabled)
		{
			sfxToggled = "1";
		}
		
		if(SettingsManager.Instance.CrowdFeedback)
		{
			crowdToggled = "1";
		}
		
		Dictionary<string, string> dict = CreateFlurryDictionary();
		dict.Add("Toggled", sfxToggled);
		FlurryManager.Instance.Logger.LogSoundsToggled(dict);

		Dictionary<string, string> dict1 = CreateFlurryDictionary();
		dict1.Add("Toggled", crowdToggled);
		FlurryManager.Instance.Logger.LogSoundCrowdToggled(dict1);

		Dictionary<string, string> dict2 = CreateFlurryDictionary();
		dict2.Add("Toggled", musicToggled);
		FlurryManager.Instance.Logger.LogMusicToggled(dict2);
	}
	
	/// <summary>
	/// Reports the PushNotificationsEnabled setting as the state of local notifications.
	/// </summary>
	public void LocalNotificationsToggled()
	{
		string localNotificationsToggled = "0";
		
		if(SettingsManager.Instance.PushNotificationsEnabled)
		{
			localNotificationsToggled = "1";
		}
		
		Dictionary<string, string> dict = CreateFlurryDictionary();
		dict.Add("Toggled", localNotificationsToggled);
		FlurryManager.Instance.Logger.LogLocalNotificationToggled(dict);
	}
	
	/// <summary>
	/// Sends fixed zero placeholders together with the button ID, plus the time and swipe count
	/// since the map timer started. The swipe count then restarts, but the timer does not.
	/// </summary>
	public void MapActivity(string caller)
	{
		Dictionary<string, string> paramToEvent = CreateFlurryDictionary();
		paramToEvent.Add("CombatNumber", "0");
		paramToEvent.Add("StepNumber", "0");
		paramToEvent.Add("ComicViewed", "0");
		paramToEvent.Add("ButtonID", caller);
		
		// A first call with no timer set starts the timer now, so it reports 0 seconds. For
		// example, a later call 40 seconds on reports "40".
		if(_worldMapEnterTime == 0) _worldMapEnterTime = GetAbsoluteTimeInSeconds();
		int timeInWorldMap = GetAbsoluteTimeInSeconds() - _worldMapEnterTime;
		Dictionary<string, string> paramToParams = CreateFlurryDictionary();
		paramToParams.Add("ElapsedTime", timeInWorldMap.ToString());
		paramToParams.Add("CountOfSwipes", _numWorldMapSwipes.ToString());
		
		FlurryManager.Instance.Logger.LogMapActivity(paramToEvent, paramToParams);
		
		_numWorldMapSwipes = 0;
	}
	
	/// <summary>
	/// Restarts both the timer and the swipe count before logging, so this event always reports 0
	/// elapsed and 0 swipes.
	/// </summary>
	public void MapScrollDwell()
	{
		_numWorldMapSwipes = 0;
		_worldMapEnterTime = GetAbsoluteTimeInSeconds();
		
		Dictionary<string, string> paramToEvent = CreateFlurryDictionary();
		paramToEvent.Add("ElapsedTime", "0");
		paramToEvent.Add("CountOfSwipes", _numWorldMapSwipes.ToString());
		FlurryManager.Instance.Logger.LogMapDwell(paramToEvent, true);
	}
	
	/// <summary>
	/// Only swipes longer than MinSwipeDistance count. For example, a distance of 150 counts, and
	/// 80 or exactly 100 does not.
	/// </summary>
	public void PlayerDidSwipe(float dist)
	{
		if(dist > MinSwipeDistance)
		{
			_numWorldMapSwipes++;
		}
	}
	
	/// <summary>
	/// The three tutorial events differ only in their "Type" tag and logger method.
	/// </summary>
	public void TutorialBattleCompleted(int id, int step)
	{
		Dictionary<string, string> dict = CreateFlurryDictionary();
		dict.Add("Tutorial Level", id.ToString());
		dict.Add("General Step", step.ToString());
		dict.Add("Type", "Battle");
		FlurryManager.Instance.Logger.LogTutorialBattleCompleted(dict);
	}
	
	public void TutorialStoreCompleted(int id, int step)
	{
		Dictionary<string, string> dict = CreateFlurryDictionary();
		dict.Add("Tutorial Level", id.ToString());
		dict.Add("General Step", step.ToString());
		dict.Add("Type", "Store");
		FlurryManager.Instance.Logger.LogTutorialStoreCompleted(dict);
	}
	
	public void TutorialWorldMapCompleted(int id, int step)
	{
		Dictionary<string, string> dict = CreateFlurryDictionary();
		dict.Add("Tutorial Level", id.ToString());
		dict.Add("General Step", step.ToString());
		dict.Add("Type", "WorldMap");
		FlurryManager.Instance.Logger.LogTutorialWorldMapCompleted(dict);
	}
	
	public void Help()
	{
		Dictionary<string, string> dict = CreateFlurryDictionary();
		
		FlurryManager.Instance.Logger.LogHelp(dict);
	}
	
	/// <summary>
	/// A null card logs nothing. Story quests go to the progression event, and all other quest
	/// types go to the challenge event.
	/// </summary>
	public void QuestCompleted(RewardCardData cardData)
	{
		if(cardData != null)
		{
			string _description = cardData.RewardName;
			int _sc = cardData.RewardData.SoftCurrency;
			int _hc = cardData.RewardData.HardCurrency;
			int _xp = cardData.RewardData.XP;
			
			Dictionary<string, string> dict = CreateFlurryDictionary();
			dict.Add("Description", _description);
			dict.Add("SC", _sc.ToString());
			dict.Add("HC", _hc.ToString());
			dict.Add("XP", _xp.ToString());
			dict.Add("Player Level", _flurryManager.GameManager.PlayerProfile.CurrentLevel.ToString());
			dict.Add("Battle Number", GetBattleNumber());
			
			// EnumType is stored as an int, so it is compared against the Story value cast to int.
			if(cardData.EnumType == (int)QuestData.QuestType.Story)
			{
				FlurryManager.Instance.Logger.LogQuestProgression(dict);
			}
			else
			{
				FlurryManager.Instance.Logger.LogQuestChallenge(dict);
			}
		}
	}
	
	public void ABTest(string abTest)
	{
		Dictionary<string, string> dict = CreateFlurryDictionary();
		dict.Add("Segment", abTest);
		FlurryManager.Instance.Logger.LogABTest(dict);
	} 
	
	/// <summary>
	/// Returns the ID saved by SetBattleNumber, or "Unknown" if none has been saved.
	/// </summary>
	private string GetBattleNumber()
	{
		string battleId = "Unknown";

		battleId = PlayerPrefs.GetString("FlurryCurrentBattleId", "Unknown");

		return battleId;
	}
	
	/// <summary>
	/// Gives every event a fresh dictionary that already holds the session ID. Callers must not add
	/// "User Session ID" again, because Dictionary.Add throws on a duplicate key.
	/// </summary>
	private Dictionary<string, string> CreateFlurryDictionary()
	{
		Dictionary<string, string> dict = new Dictionary<string, string>();
		dict.Add("User Session ID", _flurryManager.CurrentSession.ToString());
		return dict;
	}
}
