/*
 * Data carriers for the victory results flow. ResultVictoryData bundles one win's state and
 * rewards: the player's current level and totals, base rewards, per-source bonuses for equipment,
 * mastery, fans and quests, item rewards, the mastery outcome and a list of reward cards.
 * RewardCardData describes one card's content. RewardCard pairs a card type with the controller
 * that displays it. None of these classes contains logic; they only store values.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class ResultVictoryData
{
    public int           CurrentXp             { get; set; }
    public int           CurrentSc             { get; set; }
    public int           CurrentLevel          { get; set; }
    /// <summary>
    /// The XP and soft currency bonuses are kept in separate fields per source, so each source's
    /// contribution stays individually available.
    /// </summary>
    public int           BaseSoftCurrencyReward{ get; set; }
    public int           BaseXpReward          { get; set; }
    public int           EquipmentXpBonus      { get; set; }
    public int           EquipmentSoftCurrencyBonus { get; set; }
    public int           MasteryXpBonus        { get; set; }
    public int           MasterySoftCurrencyBonus { get; set; }
    public int           RewardXp              { get; set; }
    public  ItemData      ItemReward            { get; set; }
    public int           FansXpBonus           { get; set; }
    public int           FansSoftCurrencyBonus { get; set; }
    public int           QuestXpReward         { get; set; }
    public int           QuestScReward         { get; set; }
    public int           QuestHcReward         { get; set; }
    public  ItemData      QuestItemReward       { get; set; }
    public float         MasteryPerformance    { get; set; }
    public  WorldMapActData.CombatData.EventMasteryLevel MasteryLevel { get; set; }
    public  PlayerProfile Profile               { get; set; }
    /// <summary>
    /// Callback stored with the results. Whoever holds this object decides when, and whether, to
    /// invoke it.
    /// </summary>
    public  Action       LevelUpEvent          { get; set; }
    /// <summary>
    /// The list is not created here. It stays null until a caller assigns one.
    /// </summary>
    public  List<RewardCardData> CardsList     { get; set; }
}

public class RewardCardData
{
    private string _rewardName;
    private GameObject _rewardIconPrefab;
    private string _rewardDescription;
    private Reward _rewardData;
    /// <summary>
    /// The mastery and achievement flags are independent booleans; nothing here prevents both from
    /// being true.
    /// </summary>
    private bool _isMasteryCard;
    private bool _isAchievementCard;
    /// <summary>
    /// Stored as a plain int, and no code here ties it to a particular enum.
    /// </summary>
    private int _enumType;

    public string RewardName 
    { 
        get { return _rewardName; } 
        set { _rewardName = value; } 
    }

    public GameObject RewardIconPrefab 
    { 
        get { return _rewardIconPrefab; } 
        set { _rewardIconPrefab = value; } 
    }

    public string RewardDescription 
    { 
        get { return _rewardDescription; } 
        set { _rewardDescription = value; } 
    }

    public Reward RewardData 
    { 
        get { return _rewardData; } 
        set { _rewardData = value; } 
    }

    public bool IsMasteryCard 
    { 
        get { return _isMasteryCard; } 
        set { _isMasteryCard = value; } 
    }

    public bool IsAchievementCard 
    { 
        get { return _isAchievementCard; } 
        set { _isAchievementCard = value; } 
    }

    public int EnumType 
    { 
        get { return _enumType; } 
        set { _enumType = value; } 
    }
}

public class RewardCard
{
    /// <summary>
    /// None is listed last. A new RewardCardType field defaults to Xp, the first member, which has
    /// the value 0.
    /// </summary>
    public enum RewardCardType 
        { 
            Xp, 
            Sc, 
            Hc, 
            Item, 
            Mastery, 
            Achievement, 
            None 
        }

    private RewardCardType _cardType;
    /// <summary>
    /// The controller that draws this card, paired with its type so the two stay together.
    /// </summary>
    private RewardCardController _cardVisual;

    public RewardCardType CardType { get { return _cardType; } set { _cardType = value; } }
    public RewardCardController CardVisual { get { return _cardVisual; } set { _cardVisual = value; } }
}
