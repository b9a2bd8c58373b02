/*
 * Holds inspector-assigned references to the parts of the combat level-up window: the level-up
 * sound, labels, reward groups, icon anchors, layout anchor sets, perk star sprites and the back
 * button. It has no behaviour of its own. Every property reads or writes its backing field
 * directly, so other code fills the window through these references.
 */
using UnityEngine;

public class CombatLevelUpWindow : MonoBehaviour 
{
    // UNITY INSPECTOR FIELDS
    public AudioClip _levelUpSound;

    /// <summary>
    /// Public fields are serialized by Unity, so the references set in the inspector are saved with
    /// the prefab or scene.
    /// </summary>
    public SpriteText _lblPlayerLevel;
    public SpriteText _lblStatsPoints;
    public SpriteText _lblStatsPointsMultiplier;
    public SpriteText _lblCurrency;
    public SpriteText _lblCurrencyMultiplier;
    public SpriteText _lblMorePerks;
    public SpriteText _lblMoreItems;

    public UIButton _backButton;

    public GameObject _statsPointsGroup;
    public GameObject _currencyGroup;
    public GameObject _perkUnlockedGroup;
    public GameObject _itemUnlockedGroup;
    public Transform  _perkIconAnchor;
    public Transform  _itemIconAnchor;

    /// <summary>
    /// Both arrays are assigned in the inspector, and their lengths are not checked here. Code that
    /// indexes them depends on the prefab providing enough entries.
    /// </summary>
    public Transform[]   _threeRewardsAnchor;
    public Transform[]   _twoRewardsAnchor;

    /// <summary>
    /// Star sprites for the perk group, kept in inspector order.
    /// </summary>
    public PackedSprite[] _perkStars;

    // PROPERTIES
    public AudioClip LevelUpSound
    {
        // Setters only swap the stored reference; the scene object it pointed to is left
        // untouched.
        get { return _levelUpSound; }
        set { _levelUpSound = value; }
    }

    public SpriteText LblCurrency
    {
        get { return _lblCurrency; }
        set { _lblCurrency = value; }
    }
    
    public SpriteText LblCurrencyMultiplier
    {
        get { return _lblCurrencyMultiplier; }
        set { _lblCurrencyMultiplier = value; }
    }
    
    public SpriteText LblMorePerks
    {
        get { return _lblMorePerks; }
        set { _lblMorePerks = value; }
    }
    
    public SpriteText LblMoreItems
    {
        get { return _lblMoreItems; }
        set { _lblMoreItems = value; }
    }

    public SpriteText LblPlayerLevel
    {
        get { return _lblPlayerLevel; }
        set { _lblPlayerLevel = value; }
    }

    public SpriteText LblStatsPoints
    {
        get { return _lblStatsPoints; }
        set { _lblStatsPoints = value; }
    }

    public SpriteText LblStatsPointsMultiplier
    {
        get { return _lblStatsPointsMultiplier; }
        set { _lblStatsPointsMultiplier = value; }
    }
    
    public UIButton BackButton
    {
        get { return _backButton; }
        set { _backButton = value; }
    }
    
    public GameObject CurrencyGroup
    {
        get { return _currencyGroup; }
        set { _currencyGroup = value; }
    }
    
    public GameObject PerkUnlockedGroup
    {
        get { return _perkUnlockedGroup; }
        set { _perkUnlockedGroup = value; }
    }
    
    public GameObject ItemUnlockedGroup
    {
        get { return _itemUnlockedGroup; }
        set { _itemUnlockedGroup = value; }
    }

    public GameObject StatsPointsGroup
    {
        get { return _statsPointsGroup; }
        set { _statsPointsGroup = value; }
    }

    public Transform PerkIconAnchor
    {
        get { return _perkIconAnchor; }
        set { _perkIconAnchor = value; }
    }

    public Transform ItemIconAnchor
    {
        get { return _itemIconAnchor; }
        set { _itemIconAnchor = value; }
    }

    /// <summary>
    /// The getter returns the array itself, so changes to its elements affect this window's stored
    /// anchors.
    /// </summary>
    public Transform[] ThreeRewardsAnchor
    {
        get { return _threeRewardsAnchor; }
        set { _threeRewardsAnchor = value; }
    }
    
    public Transform[] TwoRewardsAnchor
    {
        get { return _twoRewardsAnchor; }
        set { _twoRewardsAnchor = value; }
    }

    public PackedSprite[] PerkStars
    {
        get { return _perkStars; }
        set { _perkStars = value; }
    }
}
