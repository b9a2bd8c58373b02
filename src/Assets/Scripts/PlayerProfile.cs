/*
 * Keeps a player's progress (level, XP, spent stat points, soft and hard currency, equipment,
 * inventory, perks and potion state) and derives combat stats from it. The constructor wires in
 * the tables. Load restores the saved fields and then re-equips every slot through EquipItem.
 * EquipItem calls UpdatePlayerStats, which rebuilds the totals from initial stats, spent points
 * and equipped items and scales them by PlayerStatsProportion. Hard currency goes to GWallet when
 * the device is supported and to a local counter otherwise; soft currency is reported to
 * GWalletHelper and kept locally.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class PlayerProfile
{
    /// <summary>
    /// Caps on the scaled stat, checked by AddPointsHP, AddPointsAttack and AddPointsStamina after
    /// multiplying by the proportion; _statsMax caps the unspent point buffer instead.
    /// </summary>
    private const int _hpMax = 40000;
    private const int _attackMax = 1000;
    private const int _staminaMax = 250;
    private const int _statsMax = 99999;

    /// <summary>
    /// Keys shared by Save and Load; changing one makes earlier saves unreadable under that key.
    /// </summary>
    private const string SAVE_TAG_CURRENT_HP = "CurrentHP";
    private const string SAVE_TAG_STARTING_HP = "StartingHP";
    private const string SAVE_TAG_CURRENT_XP = "CurrentXP";
    private const string SAVE_TAG_STAT_HP = "StatHP";
    private const string SAVE_TAG_STAT_ATTACK = "StatAttack";
    private const string SAVE_TAG_STAT_STAMINA = "StatStamina";
    private const string SAVE_TAG_CURRENT_SOFT_CURRENCY = "CurrentSoftCurrency";
    private const string SAVE_TAG_CURRENT_HARD_CURRENCY = "CurrentHardCurrency";
    private const string SAVE_TAG_STAT_POINTS_BUFFER = "StatPointBuffer";
    private const string SAVE_TAG_CURRENT_LEVEL = "CurrentLevel";
    private const string SAVE_TAG_INVENTORY = "Inventory";
    private const string SAVE_TAG_PERKS = "Perks";
    private const string SAVE_TAG_POTIONS_STATE = "PotionsState";
    private const string SAVE_TAG_PLAYER_EQUIPMENT = "PlayerEquipment";
    private const string SAVE_TAG_TIMES_DEFEATED_TUTORIAL = "DefeatedTimesTutorial";
    private const string SAVE_TAG_LAUNCHTIME = "LaunchTime";


    private int _currentXp;

    /// <summary>
    /// Points spent per stat. UpdatePlayerStats adds them to the initial stats before the
    /// proportion multiply, and RespecStatPoints moves them back into the buffer.
    /// </summary>
    private int _spentPointsHP;
    private int _spentPointsAttack;
    private int _spentPointsStamina;

    private int _currentSoftCurrency;
    private int _currentHardCurrency;
    /// <summary>
    /// Unspent stat points; grown by level-ups in AddXP, by AddPointsStatPoints and by
    /// RespecStatPoints.
    /// </summary>
    private int _statPointsBuffer;
    /// <summary>
    /// Launch counter, raised by LaunchOneMore and persisted under its own tag.
    /// </summary>
    private int _launchTime;

    private PlayerLifeLossBehaviourConfig _lifeLossProfile;

    private bool _leveledUp;

    /// <summary>
    /// Persisted counter that is only read and written through its property.
    /// </summary>
    private int _timesDefeatedOnTutorial;


    /// <summary>
    /// Stores the tables, copies the stat proportion and initial stats out of playerStatsTable, and
    /// creates a fresh config, inventory, perks and potion state. The constructor equips nothing;
    /// Load or Reset fill the slots through EquipItem.
    /// </summary>
    public PlayerProfile( string name, LevelTable levelTable, 
                          float xpFixedNerf, float scFixedNerf, NerfTable nerfTable, 
                          DefaultItemsTable itemsTable, PlayerStatsTable playerStatsTable, 
                          FansBonusTable fansBonusTable, PotionsTable potionsTable,
                          EquippableItensPriority equippamentPriority, 
                          TimedEventManager timedEventManager )
    {        
        _levelTable = levelTable;

        _xpFixedNerf = xpFixedNerf;
        _scFixedNerf = scFixedNerf;
        _nerfTable = nerfTable;
        _defaultItemsTable = itemsTable;
        _equipmentPriority = equippamentPriority;

        _statsProportion = playerStatsTable.StatsProportion;
        _initialStats = playerStatsTable.InitialStats;

        _fansBonusTable = fansBonusTable;

        _timedEventManager = timedEventManager;

        _potionsTable = potionsTable;

        _playerConfig = new PlayerConfig();
        _playerInventory = new PlayerInventory();
        _playerPerks = new PlayerPerks();

        _playerPotionsStats = new PlayerPotionsState();
        // The potion state receives the potions table here, before any Load runs on it.
        _playerPotionsStats.SetAvaiblePotions( _potionsTable );
    }



    public PlayerLifeLossBehaviourConfig LifeLossProfile
    {
        get { return _lifeLossProfile; }
        set { _lifeLossProfile = value; }
    }

    public PlayerConfig PlayerConfig
    {
        get{ return _playerConfig; }
        set{ _playerConfig = value; }
    }

    public int CurrentSoftCurrency
    {
        get { return _currentSoftCurrency; }
    }

    public int LaunchTime
    {
        get { return _launchTime; }
    }

    public void LaunchOneMore(){
      _launchTime = _launchTime + 1;
    }

    public void transfer() { transfer(false); }
    /// <summary>
    /// Moves a positive local hard-currency balance into GWallet on supported devices, using one of
    /// two descriptions chosen by fresh. For example, a local 50 is credited through the wallet
    /// path of AddHardCurrency and the local counter becomes 0.
    /// </summary>
    public void transfer(bool fresh) {
        if (_currentHardCurrency > 0 && GWallet.IsDeviceSupported()) {
            Debug.Log("Transfering initial currency to gWallet:"+_currentHardCurrency);
            if (fresh) {
                AddHardCurrency(_currentHardCurrency, "Blood & Glory Legend", "CREDIT_NEW_PLAYER_CURRENCY");
            } else {
                AddHardCurrency(_currentHardCurrency, "Pre-existing balance added to gWallet", "CREDIT_BALANCE_CARRIED_FORWARD");
            }
            // Zeroing the local counter keeps a later call from crediting the same balance again.
            _currentHardCurrency = 0;
        }
    }

    /// <summary>
    /// Returns true when the wallet balance differs from the value cached by the last
    /// CurrentHardCurrency read; before any read the cache is 0.
    /// </summary>
    public bool gwalletIsChanged() {
        int _gWalletCurrency = 0;
        GWallet.GetBalance(ref _gWalletCurrency);
        return (_gWalletCurrency != _currentHardCurrency4Gwallet);
    }

    /// <summary>
    /// On supported devices this getter reads GWallet and refreshes _currentHardCurrency4Gwallet as
    /// a side effect, which gwalletIsChanged compares against; otherwise it returns the local
    /// counter.
    /// </summary>
    public int CurrentHardCurrency
    {
        get { 
            if( GWallet.IsDeviceSupported()) {
                int _gWalletCurrency = 0;
                GWallet.GetBalance( ref _gWalletCurrency );
                _currentHardCurrency4Gwallet = _gWalletCurrency;
                return _gWalletCurrency; 
            }else{
                return _currentHardCurrency; 
            }
        }
    }

    public int CurrentLevel
    {
        get { return _currentLevel; }
    }

    public int CurrentXp
    {
        get { return _currentXp; }
    }

    public int StatPointsBuffer
    {
        get { return _statPointsBuffer; }
        set { _statPointsBuffer = value; }
    }

    public bool LeveledUp
    {
        get { return _leveledUp; }
        set { _leveledUp = value; }
    }

    public LevelTable LevelsInfo
    {
        get { return _levelTable; }
    }

    public float XpOptionalBattleNerf
    {
        get { return _xpFixedNerf; }
    }

    public float ScOptionalBattleNerf
    {
        get { return _scFixedNerf; }
    }

    public NerfTable NerfTable
    {
        get { return _nerfTable; }
    }


    public PlayerInventory PlayerInventory
    {
        get { return _playerInventory; }
    }

    public PlayerPerks PlayerPerks
    {
        get { return _playerPerks; }
    }

    public PlayerPotionsState PotionsState
    {
        get { return _playerPotionsStats; }
    }

    public PotionsTable PotionsTable
    {
        get { return _potionsTable; }
    }

    public EquippableItensPriority EquippamentPriority
    {
        get { return _equipmentPriority; }
    }

    public PlayerEquipment PlayerEquipment
    {
        get { return _playerEquipment; }
    }

    public Dictionary<string, int> Tags
    {
        get { return _tags; }
    }

    public PlayerStatsProportion StatsProportion
    {
        get { return _statsProportion; }
    }

    public int TimesDefeatedOnTutorial
    {
        get { return _timesDefeatedOnTutorial; }
        set { _timesDefeatedOnTutorial = value; }
    }

    /// <summary>
    /// Writes the scalar fields, then nested objects for inventory, perks and potions, then the
    /// equipment array. HP comes from PlayerConfig.Stats and not from a field of this class.
    /// </summary>
    public void Save(SaveObject saveObject, SaveDocument document)
    {
        saveObject[SAVE_TAG_CURRENT_HP] = (SaveValue)_playerConfig.Stats.CurrentHp;
        saveObject[SAVE_TAG_STARTING_HP] = (SaveValue)_playerConfig.Stats.StartingHp;

        saveObject[SAVE_TAG_CURRENT_XP] = (SaveValue)_currentXp;

        saveObject[SAVE_TAG_STAT_HP] = (SaveValue)_spentPointsHP;
        saveObject[SAVE_TAG_STAT_ATTACK] = (SaveValue)_spentPointsAttack;
        saveObject[SAVE_TAG_STAT_STAMINA] = (SaveValue)_spentPointsStamina;

        saveObject[SAVE_TAG_CURRENT_SOFT_CURRENCY] = (SaveValue)_currentSoftCurrency;
        // The local counter is saved, not the GWallet balance.
        saveObject[SAVE_TAG_CURRENT_HARD_CURRENCY] = (SaveValue)_currentHardCurrency;

        saveObject[SAVE_TAG_CURRENT_LEVEL] = (SaveValue)_currentLevel;

        saveObject[SAVE_TAG_STAT_POINTS_BUFFER] = (SaveValue)_statPointsBuffer;

        saveObject[SAVE_TAG_TIMES_DEFEATED_TUTORIAL] = (SaveValue)_timesDefeatedOnTutorial;

        saveObject[SAVE_TAG_LAUNCHTIME] = (SaveValue)_launchTime;

        SaveObject inventorySaveObject = new SaveObject();
        _playerInventory.Save( inventorySaveObject, document );

        SaveObject perksSaveObject = new SaveObject();
        _playerPerks.Save( perksSaveObject, document );

        SaveObject potionSaveObject = new SaveObject();
        _playerPotionsStats.Save( potionSaveObject, document );

        saveObject[SAVE_TAG_INVENTORY] = inventorySaveObject;
        saveObject[SAVE_TAG_PERKS] = perksSaveObject;
        saveObject[SAVE_TAG_POTIONS_STATE] = potionSaveObject;


        // Slot order is armor, helmet, shield, weapon, and Load reads indices 0 to 3 in that same
        // order; an empty slot is written as an empty string so the array always has four entries.
        SaveArray playerEquipmentSaveObject = new SaveArray();

        if( _playerEquipment.Armor )
            playerEquipmentSaveObject.Add( (SaveValue)_playerEquipment.Armor.Id );
        else
            playerEquipmentSaveObject.Add( (SaveValue)string.Empty );

        if( _playerEquipment.Helmet )
            playerEquipmentSaveObject.Add( (SaveValue)_playerEquipment.Helmet.Id );
        else
            playerEquipmentSaveObject.Add( (SaveValue)string.Empty );

        if( _playerEquipment.Shield )
            playerEquipmentSaveObject.Add( (SaveValue)_playerEquipment.Shield.Id );
        else
            playerEquipmentSaveObject.Add( (SaveValue)string.Empty );

        if( _playerEquipment.Weapon )
            playerEquipmentSaveObject.Add( (SaveValue)_playerEquipment.Weapon.Id );
        else
            playerEquipmentSaveObject.Add( (SaveValue)string.Empty );


        saveObject[SAVE_TAG_PLAYER_EQUIPMENT] = playerEquipmentSaveObject;
        
        // Called after every save so the backup side is told the data changed.
        AJavaTools.Backup.DataChanged();
    }

    /// <summary>
    /// Expects every tag written by Save to be present, because each value is cast directly without
    /// a fallback.
    /// </summary>
    public void Load(SaveObject saveObject, SaveDocument document)
    {
        _playerConfig.Stats.CurrentHp = (int)saveObject[SAVE_TAG_CURRENT_HP];
        _playerConfig.Stats.StartingHp = (int)saveObject[SAVE_TAG_STARTING_HP];

        _currentXp = (int)saveObject[SAVE_TAG_CURRENT_XP];

        _spentPointsHP = (int)saveObject[SAVE_TAG_STAT_HP];
        _spentPointsAttack = (int)saveObject[SAVE_TAG_STAT_ATTACK];
        _spentPointsStamina = (int)saveObject[SAVE_TAG_STAT_STAMINA];

        _currentLevel = (int)saveObject[SAVE_TAG_CURRENT_LEVEL];

        _currentSoftCurrency = (int)saveObject[SAVE_TAG_CURRENT_SOFT_CURRENCY];
        _currentHardCurrency = (int)saveObject[SAVE_TAG_CURRENT_HARD_CURRENCY];

        _statPointsBuffer = (int)saveObject[SAVE_TAG_STAT_POINTS_BUFFER];

        _timesDefeatedOnTutorial = (int)saveObject[SAVE_TAG_TIMES_DEFEATED_TUTORIAL];

        _launchTime = (int)saveObject[SAVE_TAG_LAUNCHTIME];

        _playerInventory.Load( saveObject[SAVE_TAG_INVENTORY] as SaveObject, document );

        _playerPerks.Load( saveObject[SAVE_TAG_PERKS] as SaveObject, document );

        _playerPotionsStats.Load( saveObject[SAVE_TAG_POTIONS_STATE] as SaveObject, document );


        // The four entries are read back by position, so their order must match Save.
        SaveArray playerEquipmentSaveArray = (SaveArray)saveObject[SAVE_TAG_PLAYER_EQUIPMENT];

        string playerEquipmentArmorId = (string)playerEquipmentSaveArray[0];
        string playerEquipmentHelmetId = (string)playerEquipmentSaveArray[1];
        string playerEquipmentShieldId = (string)playerEquipmentSaveArray[2];
        string playerEquipmentWeaponId = (string)playerEquipmentSaveArray[3];

        // Each id is looked up in GameManager's ItemDatabase, and the result is cast to the slot's
        // item type.
        _playerEquipment.Armor = (ItemArmor)GameManager.Instance.ItemDatabase[playerEquipmentArmorId];
        _playerEquipment.Helmet = (ItemHelmet)GameManager.Instance.ItemDatabase[playerEquipmentHelmetId];
        _playerEquipment.Shield = (ItemShield)GameManager.Instance.ItemDatabase[playerEquipmentShieldId];
        _playerEquipment.Weapon = (ItemWeapon)GameManager.Instance.ItemDatabase[playerEquipmentWeaponId];


        // Each slot is re-equipped through EquipItem so its visual model path and the stats are
        // rebuilt; a slot whose id did not resolve gets the default item. Each call reruns
        // UpdatePlayerStats.
        if( _playerEquipment.Armor )
            EquipItem( _playerEquipment.Armor );
        else
            EquipItem( _defaultItemsTable.Armor );

        if( _playerEquipment.Helmet )
            EquipItem( _playerEquipment.Helmet );
        else
            EquipItem( _defaultItemsTable.Helmet );

        if( _playerEquipment.Shield )
            EquipItem( _playerEquipment.Shield );
        else
            EquipItem( _defaultItemsTable.Shield );

        if( _playerEquipment.Weapon )
            EquipItem( _playerEquipment.Weapon );
        else
            EquipItem( _defaultItemsTable.Weapon );

        // A negative loaded balance is replaced with the restore value held by GameManager.
        if( _currentSoftCurrency < 0 ){
            _currentSoftCurrency = GameManager.Instance.SoftCurrencyValueToRestore;
        }
        if( _currentHardCurrency < 0 ) {
            _currentHardCurrency = GameManager.Instance.HardCurrencyValueToRestore;
        }
    }

    /// <summary>
    /// Clears the inventory and equips the four default items; level, XP, currencies and stat
    /// points are left as they are.
    /// </summary>
    public void Reset()
    {
        _playerInventory.Reset();

        EquipItem( _defaultItemsTable.Armor );
        EquipItem( _defaultItemsTable.Helmet );
        EquipItem( _defaultItemsTable.Weapon );
        EquipItem( _defaultItemsTable.Shield );
    }


    public bool JustUnlockedItems
    {
        get { return _justUnlockedItems; }
        set { 
            _justUnlockedItems = value; 
        }
    }

    public StoreData UnlockedItem
    {
        get { return _unlockedItem; }
        set { 
            _unlockedItem = value; 
        }
    }

    /// <summary>
    /// These multipliers come from the timed event manager; AddXP applies the hard-currency and
    /// stats ones to level rewards.
    /// </summary>
    public float GetXpMultiplier(){
        return _timedEventManager.GetValidXpMultiplier();
    }

    public float GetScMultiplier(){
        return _timedEventManager.GetValidScMultiplier();
    }

    public float GetHcMultiplier() {
        return _timedEventManager.GetValidHcMultiplier();
    }

    public float GetStatsMultiplier() {
        return _timedEventManager.GetValidSkillMultiplier();
    }
    
    public List<TimedItemVisibility> GetItemVisibilityList(){
        return _timedEventManager.GetValidItemVisibility();
    }

     public List<TimedItemGift> GetGiftsList(){
        return _timedEventManager.GetValidItemGift();
    }

    /// <summary>
    /// For each currently valid gift, finds its item and each store entry with the gift id. If the
    /// player has no one-time consumables recorded, a non-equippable gift counts as available, and
    /// an equippable one counts only if none is owned. Otherwise the same test runs only when the
    /// gift's one-time key is not yet in the list. Gifts whose item is missing are logged and
    /// skipped.
    /// </summary>
    public bool IsGiftAvaliable(){
         List<TimedItemGift> itemGifts = GetGiftsList();
         List<string> oneTimeConsumablesList = this.PlayerInventory.GetListOfOneTimeConsumables();

        foreach(TimedItemGift itemGift in itemGifts){
            ItemData itemData = GameManager.Instance.ItemDatabase[itemGift.ItemId];
            if(itemData != null){
                foreach(StoreData store in itemData.StoreData){
                    if( store.Id == StoreData.GiftId){
                        // The one-time key is item id, store id and gift id joined by the
                        // separator, and it is matched against the inventory's one-time
                        // consumables list.
                        string itemGiftId = itemData.Id + StoreData.OneTimeSeparator + store.Id + StoreData.OneTimeSeparator+itemGift.Id;
                        if(oneTimeConsumablesList.Count == 0){
                            if(ItemData.GetItemType(store.ItemData) != ItemData.ItemType.Equippable){
                                return true;
                            }else{
                                if(this.PlayerInventory.GetItemAmount(store.ItemData) <= 0){
                                    return true;
                                }
                            }
                        }else{
                            // When the key is absent, the loop applies the same type-and-ownership
                            // test as the empty-list branch and returns on the first pass that
                            // passes it.
                            if( !oneTimeConsumablesList.Contains( itemGiftId ) ){
                                for(int i = 0; i < oneTimeConsumablesList.Count; i++){
                                    if(ItemData.GetItemType(store.ItemData) == ItemData.ItemType.Equippable){
                                        if(this.PlayerInventory.GetItemAmount(store.ItemData) <= 0){
                                            return true;
                                        }
                                    }else{
                                       return true;
                                    }
                                }
                            }
                        }
                    }
                }
            }else{
                Debug.LogWarning("Gift not found: "+itemGift.ItemId +". Check itemId and itemLists.");
            }
            
        }
        return false;
    }

    /// <summary>
    /// Adds xp to the current XP and spends it level by level: each pass subtracts the RequiredXP
    /// of the entry indexed by the current level. While the remainder stays at zero or above, the
    /// level goes up and the new level's rewards are granted. When the remainder goes negative,
    /// adding the last requirement back gives the XP held within the current level.
    /// </summary>
    public void AddXP( int xp ) 
    {
        int maxLevelIndex = _levelTable.Table.Length - 1;
        int remainingXp = _currentXp + xp;
        int requiredXp = 0;

        int initialLevel = _currentLevel;
        
        // Trace: level 1, current 30, xp 100, Table[1] needs 100 and Table[2] needs 200. 130 minus
        // 100 leaves 30, so the level becomes 2. 30 minus 200 is -170, which ends the loop, and
        // _currentXp becomes -170 plus 200, or 30.
        while( remainingXp >= 0 ) 
        {
            requiredXp = _levelTable.Table[_currentLevel].RequiredXP;
            remainingXp -= requiredXp;

            if( remainingXp >= 0 ) 
            {
                _currentLevel++;
                // Past the last table index the level is pinned to that index and the remainder
                // set to 0, so _currentXp ends equal to the last subtracted requirement.
                if( _currentLevel > maxLevelIndex ) 
                {
                    remainingXp = 0;
                    _currentLevel = maxLevelIndex;
                    break;
                }
                else 
                {
                    // The reward is read from the level just reached and scaled by the event
                    // multiplier, then truncated to int.
                    AddHardCurrency(
                            (int)(_levelTable.Table[_currentLevel].LevelReward.HardCurrency * GetHcMultiplier())
                            ,"Level Up","CREDIT_IN_GAME_AWARD"); 
                    
                    _statPointsBuffer += (int)(_levelTable.Table[_currentLevel].AdditionalStatPoints * GetStatsMultiplier());
                    
                    // HP is refilled to the existing TotalHp on every level gained; stat points
                    // only go to the buffer, so TotalHp is unchanged here.
                    _playerConfig.Stats.CurrentHp = _playerConfig.Stats.TotalHp;
                }
            }
        }
        
        _currentXp = remainingXp + requiredXp;

        // Achievements and quests are notified once per call, however many levels were gained.
        if(initialLevel < _currentLevel){
            AchievementsManager.Instance.LevelUp();
            QuestsManager.Instance.OnLevelUp();
        }
    }
    
    /// <summary>
    /// Accepts the points only if the projected scaled HP is within _hpMax. With an Hp proportion
    /// of 50, 0 spent points, an initial 100 and hp 5: 105 times 50 is 5250, which passes.
    /// Equipment HP is not part of this check.
    /// </summary>
    public bool AddPointsHP( int hp ) 
    {
        int desiredStat = (_spentPointsHP + hp + (int)_initialStats.TotalHp) * StatsProportion.Hp;
        
        if( desiredStat <= _hpMax ) 
        {
            QuestsManager.Instance.OnSkillPoints(hp);
            _spentPointsHP += hp;
            UpdatePlayerStats();
            return true;
        }
        return false;
    }
    
    /// <summary>
    /// The same cap test as AddPointsHP, using attack points, initial attack power, the AttackPower
    /// proportion and _attackMax.
    /// </summary>
    public bool AddPointsAttack( int attack ) 
    {
        int desiredStat = (_spentPointsAttack + attack + (int)_initialStats.TotalAttackPower) * StatsProportion.AttackPower;
        
        if( desiredStat <= _attackMax ) 
        {
            QuestsManager.Instance.OnSkillPoints(attack);
            _spentPointsAttack += attack;
            UpdatePlayerStats();
            return true;
        }
        return false;
    }
    
    /// <summary>
    /// The same cap test, using stamina points, initial stamina, the Stamina proportion and
    /// _staminaMax.
    /// </summary>
    public bool AddPointsStamina( int stamina ) 
    {
        int desiredStat = (_spentPointsStamina + stamina + (int)_initialStats.TotalStamina) * StatsProportion.Stamina;
        
        if( desiredStat <= _staminaMax ) 
        {
            QuestsManager.Instance.OnSkillPoints(stamina);
            _spentPointsStamina += stamina;
            UpdatePlayerStats();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Adds to the buffer unless the result would exceed _statsMax; an over-cap request is refused
    /// whole, not clamped.
    /// </summary>
    public bool AddPointsStatPoints( int statPoints ) 
    {
        int desiredStat = _statPointsBuffer + statPoints;
        
        if( desiredStat <= _statsMax ) 
        {
            _statPointsBuffer += statPoints;
            return true;
        }
        return false;
    }
    
    /// <summary>
    /// Returns every spent point to the buffer and rebuilds stats; UpdatePlayerStats keeps the
    /// current HP ratio against the new, lower total.
    /// </summary>
    public void RespecStatPoints() 
    {
        _statPointsBuffer += _spentPointsHP;
        _spentPointsHP = 0;
        
        _statPointsBuffer += _spentPointsAttack;
        _spentPointsAttack = 0;
        
        _statPointsBuffer += _spentPointsStamina;
        _spentPointsStamina = 0;
        
        UpdatePlayerStats();
    }
    
    /// <summary>
    /// Reads all four slots directly, so each slot must already hold an item.
    /// </summary>
    public float GetEquipmentScore() 
    {
        float score = 0;
        score += _playerEquipment.Armor.GetScore();
        score += _playerEquipment.Helmet.GetScore();
        score += _playerEquipment.Shield.GetScore();
        score += _playerEquipment.Weapon.GetScore();
        
        return score;
    }
    
    /// <summary>
    /// Sums equipment scores plus the unscaled base and spent values of each stat; the proportion
    /// multipliers are not applied here.
    /// </summary>
    public float GetScore() 
    {
        float score = 0;
        score += _playerEquipment.Armor.GetScore();
        score += _playerEquipment.Helmet.GetScore();
        score += _playerEquipment.Shield.GetScore();
        score += _playerEquipment.Weapon.GetScore();
        
        float spentPointsSum = 0;
        spentPointsSum += (_initialStats.TotalHp + _spentPointsHP);
        spentPointsSum += (_initialStats.TotalAttackPower + _spentPointsAttack);
        spentPointsSum += (_initialStats.TotalStamina + _spentPointsStamina);
        
        return score + spentPointsSum;
    }

    /// <summary>
    /// Sums the first N fan-bonus entries, where N is the friend count capped at the table length.
    /// With 3 friends and 5 entries, entries 0 to 2 are added; with no friends the result stays at
    /// its defaults.
    /// </summary>
    public FansBonus GetFansBonus()
    {
        FansBonus result = new FansBonus();

        if( GameCenterControl.Instance.GameFriendsCount >= 1 ) 
        {
            int count = System.Math.Min( GameCenterControl.Instance.GameFriendsCount, _fansBonusTable.Table.Length );
            
            for( int i = 0; i < count; ++i )
            {
                result.BonusXp += _fansBonusTable.Table[i].BonusXp;
                result.BonusSc += _fansBonusTable.Table[i].BonusSc;
            }
        }

        return result;
    }

    /// <summary>
    /// Zeroes every derived stat; only UpdatePlayerStats calls it, after capturing the HP ratio it
    /// needs.
    /// </summary>
    private void ResetPlayerStats()
    {
        _playerConfig.Stats.CurrentHp = 0;
        _playerConfig.Stats.TotalHp = 0;
        
        _playerConfig.Stats.CurrentAttackPower = 0;
        _playerConfig.Stats.TotalAttackPower = 0;
        
        _playerConfig.Stats.CurrentStamina = 0;
        _playerConfig.Stats.TotalStamina = 0;
        
        _playerConfig.Stats.CriticalAttackChanceFactor = 0;
        _playerConfig.Stats.XpBonusFactor = 0;
        _playerConfig.Stats.SoftCurrencyBonusFactor = 0;
    }

    /// <summary>
    /// Rebuilds the totals as (initial plus spent plus equipment) times proportion, then sets
    /// current HP. Example: initial HP 100, 20 spent, armor 30, helmet 10 and proportion 50 give
    /// 160 times 50, or 8000. If the previous HP was 3000 of 6000, the ratio is 0.5 and the new
    /// current HP is 4000.
    /// </summary>
    public void UpdatePlayerStats() 
    {
        bool firstTime = true;
        float currentHpRatio = 1.0f;
        
        // A TotalHp of 0 marks the first build, so no ratio exists yet; the ratio must be read
        // here, before ResetPlayerStats zeroes the values.
        if( _playerConfig.Stats.TotalHp > 0 ) 
        {
            currentHpRatio = ((float)_playerConfig.Stats.CurrentHp) / ((float)_playerConfig.Stats.TotalHp);
            firstTime = false;
        }
        
        ResetPlayerStats();
        
        _playerConfig.Stats.TotalHp += _initialStats.TotalHp;
        _playerConfig.Stats.TotalAttackPower += _initialStats.TotalAttackPower;
        _playerConfig.Stats.TotalStamina += _initialStats.TotalStamina;

        _playerConfig.Stats.CriticalAttackChanceFactor += _initialStats.CriticalAttackChanceFactor;
        _playerConfig.Stats.XpBonusFactor += _initialStats.XpBonusFactor;
        _playerConfig.Stats.SoftCurrencyBonusFactor += _initialStats.SoftCurrencyBonusFactor;

        _playerConfig.Stats.TotalHp += _spentPointsHP;
        _playerConfig.Stats.TotalAttackPower += _spentPointsAttack;
        _playerConfig.Stats.TotalStamina += _spentPointsStamina;
        
        if (_playerEquipment != null) 
        {
            if( _playerEquipment.Armor ) 
            {
                ItemArmor itemArmor = _playerEquipment.Armor;
                _playerConfig.Stats.TotalHp += itemArmor.HitPoints;
            }
            
            if( _playerEquipment.Helmet ) 
            {
                ItemHelmet itemHelmet = _playerEquipment.Helmet;
                _playerConfig.Stats.TotalHp += itemHelmet.HitPoints;
                
                _playerConfig.Stats.XpBonusFactor += itemHelmet.XpFactor;
				_playerConfig.Stats.SoftCurrencyBonusFactor += itemHelmet.SoftCurrencyFactor;
            }
            
            if( _playerEquipment.Shield ) 
            {
                ItemShield itemShield = _playerEquipment.Shield;
                _playerConfig.Stats.TotalStamina += itemShield.Stamina;
            }
            
            if( _playerEquipment.Weapon ) 
            {
                ItemWeapon itemWeapon = _playerEquipment.Weapon;
                _playerConfig.Stats.TotalAttackPower += itemWeapon.Attack;
                
                _playerConfig.Stats.CriticalAttackChanceFactor += itemWeapon.CriticalAttackChanceFactor;
            }
        }
        
        _playerConfig.Stats.TotalHp *= _statsProportion.Hp;
        _playerConfig.Stats.TotalAttackPower *= _statsProportion.AttackPower;
        _playerConfig.Stats.TotalStamina *= _statsProportion.Stamina;
        
        // A StartingHp of 0 means none was loaded or set, so the new total becomes the starting
        // value.
        if( _playerConfig.Stats.StartingHp == 0 ) 
        {
            _playerConfig.Stats.StartingHp = _playerConfig.Stats.TotalHp;
        }
        
        // On the first build, current HP is the loaded StartingHp, but never more than the new
        // total.
        if( firstTime ) 
        {
            _playerConfig.Stats.CurrentHp = Mathf.Min( _playerConfig.Stats.StartingHp, _playerConfig.Stats.TotalHp );
        }
        else
        {
            // Full HP stays full; otherwise the ratio carries over and is rounded, and StartingHp
            // follows the new current value.
            if( currentHpRatio == 1.0f ) 
            {
                _playerConfig.Stats.CurrentHp = _playerConfig.Stats.TotalHp;
                _playerConfig.Stats.StartingHp = _playerConfig.Stats.CurrentHp;
            }
            else 
            {
                _playerConfig.Stats.CurrentHp = Mathf.Round( _playerConfig.Stats.TotalHp * currentHpRatio );
                _playerConfig.Stats.StartingHp = _playerConfig.Stats.CurrentHp;
                
                // Damaged HP never rounds down to 0; it is held at 1.
                if( _playerConfig.Stats.CurrentHp < 1.0f ) 
                {
                    _playerConfig.Stats.CurrentHp = 1.0f;
                }
            }
        }
        
        // Attack and stamina are always reset to their full totals.
        _playerConfig.Stats.CurrentAttackPower = _playerConfig.Stats.TotalAttackPower;
        _playerConfig.Stats.CurrentStamina = _playerConfig.Stats.TotalStamina;
    }
    
    /// <summary>
    /// Together with ResetHPAfterEquip, this brackets the recalculation in EquipItem. CurrentHp is
    /// first set to StartingHp, so UpdatePlayerStats preserves the ratio StartingHp over TotalHp,
    /// and afterwards StartingHp takes the new current value.
    /// </summary>
    public void ResetHPBeforeEquip() 
    {
        _playerConfig.Stats.CurrentHp = _playerConfig.Stats.StartingHp;
    }
    
    public void ResetHPAfterEquip() 
    {
        _playerConfig.Stats.StartingHp = _playerConfig.Stats.CurrentHp;
    }
    /// <summary>
    /// A zero amount does nothing. On supported devices, reads the GWallet balance, refuses a
    /// change that would take it below zero, and otherwise adds or subtracts the amount, using
    /// default type strings when type is null. Elsewhere it falls back to the local overload; the
    /// local counter is not touched on the wallet path.
    /// </summary>
    public void AddHardCurrency( int hardCurrency, string desc, string type) {
        if(hardCurrency != 0)
        {
            if( GWallet.IsDeviceSupported() )
            {
                int _gWalletCurrency = 0;
                GWallet.GetBalance( ref _gWalletCurrency );
                if( hardCurrency + _gWalletCurrency < 0 )
                    return;

                // The sign is split so the uint passed to GWallet is always the non-negative
                // magnitude.
                if( hardCurrency >= 0 )
                {
                    GWallet.AddCurrency( (uint)hardCurrency, desc, ( type == null ) ? "CREDIT_GC_PURCHASE" : type, ref _gWalletCurrency );
                }
                else
                {
                    GWallet.SubtractCurrency( (uint)(-hardCurrency), desc, ( type == null ) ? "DEBIT_IN_APP_PURCHASE" : type, ref _gWalletCurrency );
                }
            }
            else
            {
                AddHardCurrency( hardCurrency );
            }
        }
    }

    public void AddHardCurrency( int hardCurrency, string desc ) {
        AddHardCurrency( hardCurrency, desc, null );
    }

    
    /// <summary>
    /// Reports the change to GWalletHelper by sign, then applies it locally. The report still
    /// happens when the local update is then refused for going below zero; an amount of 0 is not
    /// reported.
    /// </summary>
    public void AddSoftCurrency( int amount, string desc )
    {
        if( amount < 0 )
            GWalletHelper.SubtractSoftCurrency( -amount, "DEBIT_SC", desc );
        else if( amount > 0 )
            GWalletHelper.AddSoftCurrency( amount, "CREDIT_SC", desc );

        AddSoftCurrency( amount );
    }


    /// <summary>
    /// Refuses, as a whole, any change that would take the local balance below zero. For example,
    /// 10 plus -15 leaves 10. Positive amounts are reported to FlurryManager.
    /// </summary>
    public void AddHardCurrency( int hardCurrency )
    {
        if( _currentHardCurrency + hardCurrency < 0 ) 
            return;
        
        _currentHardCurrency += hardCurrency;
        
        if( hardCurrency > 0 )
        {
            FlurryManager.Instance.Caller.HCReceived( hardCurrency );
        }
    }
    
    /// <summary>
    /// Same whole-or-nothing guard for the local soft-currency balance.
    /// </summary>
    public void AddSoftCurrency( int softCurrency )
    {
        if( _currentSoftCurrency + softCurrency < 0 ) 
            return;
        
        _currentSoftCurrency += softCurrency;
    }
    
    /// <summary>
    /// Deducts both parts of the cost through the wallet-aware overloads. On supported devices the
    /// hard part goes to GWallet, not the local counter; the clamps afterwards keep both local
    /// balances at zero or above.
    /// </summary>
    public void ApplyCost(Cost cost, string desc)
    {        
        AddHardCurrency( -cost.HardCurrency, desc );
        AddSoftCurrency( -cost.SoftCurrency, desc );
        
        if( _currentHardCurrency < 0 )
            _currentHardCurrency = 0;
        
        if( _currentSoftCurrency < 0 )
            _currentSoftCurrency = 0;
    }
    
    /// <summary>
    /// Compares ids against the slot matching the item's equip type; non-equippable items return
    /// false, and the matching slot must hold an item.
    /// </summary>
    public bool IsEquipped( ItemData item ) 
    {
        if ( ItemData.GetItemType(item) == ItemData.ItemType.Equippable )
        { 
            ItemEquippable equip = (ItemEquippable)item;
            
            switch( ItemEquippable.GetEquipType((ItemEquippable)equip) ) 
            {
            case ItemEquippable.EquipType.Armor:
                if(this.PlayerEquipment.Armor.Id == equip.Id)
                    return true;  
                break;
                
            case ItemEquippable.EquipType.Helmet:
                if(this.PlayerEquipment.Helmet.Id == equip.Id)
                    return true;  
                break;
                
            case ItemEquippable.EquipType.Weapon:
                if(this.PlayerEquipment.Weapon.Id == equip.Id)
                    return true;  
                break;
                
            case ItemEquippable.EquipType.Shield:
                if(this.PlayerEquipment.Shield.Id == equip.Id)
                    return true;  
                break;
            }
        }
        
        return false;
    }
    
    /// <summary>
    /// Returns the item in the requested slot, or null for a type none of the four checks match.
    /// </summary>
    public ItemEquippable GetItemEquipped( ItemEquippable.EquipType type ) 
    {
        ItemEquippable item = null;
        
        if( type == ItemEquippable.EquipType.Armor ) 
        {
            item = _playerEquipment.Armor;
        }
        
        if( type == ItemEquippable.EquipType.Helmet ) 
        {
            item = _playerEquipment.Helmet;
        }
        
        if( type == ItemEquippable.EquipType.Shield ) 
        {
            item = _playerEquipment.Shield;
        }
        
        if( type == ItemEquippable.EquipType.Weapon ) 
        {
            item = _playerEquipment.Weapon;
        }
        
        return item;
    }
    
    /// <summary>
    /// Puts the item in the slot for its equip type and sets that slot's visual model path, then
    /// rebuilds stats inside the HP bracket. A type matching no case changes no slot but still runs
    /// the recalculation.
    /// </summary>
    public void EquipItem( ItemEquippable item ) 
    {
        ResetHPBeforeEquip();
        
        switch( ItemEquippable.GetEquipType(item) ) 
        {
        case ItemEquippable.EquipType.Armor:
            _playerEquipment.Armor = (ItemArmor)item;
            _playerConfig.Visual.ModelBody = item.AssetPath;
            break;
            
        case ItemEquippable.EquipType.Helmet:
            _playerEquipment.Helmet = (ItemHelmet)item;
            _playerConfig.Visual.ModelHead = item.AssetPath;
            break;
            
        case ItemEquippable.EquipType.Shield:
            _playerEquipment.Shield = (ItemShield)item;
            _playerConfig.Visual.ModelLeftHand = item.AssetPath;
            break;
            
        case ItemEquippable.EquipType.Weapon:
            _playerEquipment.Weapon = (ItemWeapon)item;
            _playerConfig.Visual.ModelRightHand = item.AssetPath;
            break;
        }
        
        UpdatePlayerStats();
        ResetHPAfterEquip();
    }
    

    /// <summary>
    /// A null item is ignored. Equippables, potions and consumable packs go to the inventory; stat
    /// modifiers and currency are applied at once.
    /// </summary>
    public void AddRewardItem( ItemData item ) 
    {
        if( item != null ) 
        {
            switch( ItemData.GetItemType(item) ) 
            {
            case ItemData.ItemType.Equippable:
            case ItemData.ItemType.Potion:
            case ItemData.ItemType.ConsumablePack:
                {
                    _playerInventory.AddItem( item );
                    break;
                }
                
            // Each stat add can be refused on its own by its cap. The respec runs after the adds,
            // so the modifier's own points also end up back in the buffer.
            case ItemData.ItemType.StatsModifier:
                {
                    ItemStatsModifier statItem = (ItemStatsModifier)item;
                    
                    AddPointsStamina( statItem.Stamina );
                    AddPointsHP( statItem.HitPoints );
                    AddPointsAttack( statItem.Attack );
                    AddPointsStatPoints( statItem.SkillPoints );
                    
                    if( statItem.RespecPoints )
                        RespecStatPoints();
                    
                    break;
                }
                
            // Both amounts go through the wallet-aware overloads; a zero hard amount is skipped
            // entirely.
            case ItemData.ItemType.Currency:
                {
                    ItemCurrency currencyItem = (ItemCurrency)item;
                    
                    AddSoftCurrency( currencyItem.SoftCurrency, FlurryManager.Instance.Caller.HCReceivedSource);
                    AddHardCurrency( currencyItem.HardCurrency, FlurryManager.Instance.Caller.HCReceivedSource ,"CREDIT_IN_GAME_AWARD");
                    break;
                }
            }
        }
    }

    
    /// <summary>
    /// Returns the first prize that is not an equippable the player already owns; returns null if
    /// every prize is an owned equippable or the array is empty.
    /// </summary>
    public ItemData ValidatePrize( ItemData[] prizes ) 
    {
        for( int i = 0; i < prizes.Length; ++i ) 
        {
            ItemData item = prizes[i];
            
            if( ItemData.GetItemType(item) == ItemData.ItemType.Equippable ) 
            {
                if( _playerInventory.GetItemAmount(item) == 0 ) 
                {
                    return item;
                }
            }
            else 
            {
                return item;
            }
        }
        
        return null;
    }


    /// <summary>
    /// Set and read only through the JustUnlockedItems and UnlockedItem properties.
    /// </summary>
    private StoreData _unlockedItem;
    private bool _justUnlockedItems;

    //Player Persistent State
    private int _currentLevel = 1;

    //Player Equipment
    private PlayerEquipment _playerEquipment = new PlayerEquipment();
    
    //Tags do jogador
    private Dictionary<string, int> _tags = new Dictionary<string, int>();
    
    // Table Info
    private LevelTable _levelTable;
    
    //Fixed Nerfs from level
    private float _xpFixedNerf;
    private float _scFixedNerf;
    private NerfTable _nerfTable;
    
    private PotionsTable _potionsTable;

    /// <summary>
    /// Default items that Load and Reset fall back to for empty slots.
    /// </summary>
    private DefaultItemsTable _defaultItemsTable;
    private EquippableItensPriority _equipmentPriority;
    
    private PlayerStatsProportion _statsProportion;
    private PlayerConfig.PlayerStats _initialStats;
    private FansBonusTable _fansBonusTable;
    
    private PlayerConfig _playerConfig;
    private PlayerInventory _playerInventory;
    private PlayerPerks _playerPerks;
    private PlayerPotionsState _playerPotionsStats;
    private TimedEventManager _timedEventManager;


    public System.Action<Level> OnLevelUp;
    /// <summary>
    /// Wallet balance cached by the last CurrentHardCurrency read on a supported device.
    /// </summary>
    private int _currentHardCurrency4Gwallet;

}

/// <summary>
/// Multipliers that UpdatePlayerStats applies to total HP, attack power and stamina, and that the
/// AddPoints methods use in their cap checks.
/// </summary>
[System.Serializable]
public class PlayerStatsProportion
{
    public PlayerStatsProportion() {
        ;
    }

    public int AttackPower {
        get { return _attackPower; }
    }

    public int Hp {
        get { return _hp; }
    }

    public int Stamina {
        get { return _stamina; }
    }

    /// <summary>
    /// Public fields so their values can come from serialized data; these initializers apply only
    /// when none is set.
    /// </summary>
    public int _hp = 50;
    public int _attackPower = 1;
    public int _stamina = 2;
}
