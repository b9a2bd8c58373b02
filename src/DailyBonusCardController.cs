/*
 * Fills one daily-bonus card with a regular and a boosted reward, each shown either as a soft or
 * hard currency amount or as an instantiated item thumbnail. Init stores the bonus data and raises
 * a flag, and the next Update calls SetupCard and clears the flag, so the visuals are built on the
 * frame after Init. SetEarnedToday and SetBonusDone only set flags that SetupCard reads, so they
 * take effect only if called before that Update; Reset does not clear them. Reset hides the
 * optional awarded marker and the four currency icons so SetupCard can reveal just the ones it
 * needs.
 */
using UnityEngine;

public class DailyBonusCardController : MonoBehaviour
{
    [TextId]
    public string _dayTextId;
	public GameObject _doneText;
    public GameObject _doneCheck;
    public PackedSprite _doneCheckMark;
    public GameObject[] _objectsToDismiss;
    public PackedSprite _dayAwarded;
    public SpriteText _lblDay;

    public SpriteText _lblRegularCurrency;
    public SpriteText _lblRegularName;
    public PackedSprite _iconSoftCurrencyRegular;
    public PackedSprite _iconHardCurrencyRegular;
    public Transform _itemAnchorRegular;

    public SpriteText _lblBoosted;
    public SpriteText _lblBoostedCurrency;
    public SpriteText _lblBoostedName;
    public PackedSprite _iconSoftCurrencyBoosted;
    public PackedSprite _iconHardCurrencyBoosted;
    public Transform _itemAnchorBoosted;

    public PackedSprite _tagRegular;
    public PackedSprite _checkRegular;
    public PackedSprite _tagBoosted;
    public PackedSprite _checkBoosted;

    /// <summary>
    /// Set by Init and cleared right after SetupCard runs in Update, so each Init leads to a single
    /// setup pass.
    /// </summary>
    private bool _initialized = false;
    private DailyBonus _dailyBonus;
    private int _day;
    private bool _isUnlit;
    private bool _showBonus = false;
    private bool _bonusDone = false;
    /// <summary>
    /// Bonus tier passed to SetEarnedToday; any value above zero also marks the boosted reward as
    /// earned, while zero marks only the regular one.
    /// </summary>
    private int _bonusType = 0;

    #region MONOBEHAVIOUR CALLBACKS

	// Use this for initialization
	void Start ()
	{
        Reset();
    }

	void Update ()
	{
        if (_initialized)
        { 
            SetupCard();
            _initialized = false;
        }
    }

    #endregion

    /// <summary>
    /// Icons are hidden again before the new data is stored, and building the card is left to the
    /// next Update.
    /// </summary>
    public void Init(DailyBonus bonus, int day, bool isUnlit)
    {
        Reset();
        _dailyBonus = bonus;
        _day = day;
        _isUnlit = isUnlit;
        _initialized = true;
    }

    public void SetupCard()
    {
        // A reward with no item is a currency reward: soft currency wins when it is above zero,
        // otherwise the hard amount is shown even if it is zero, e.g. soft 0 and hard 5 shows "x
        // 5" with the hard icon.
        if (_dailyBonus.RegularBonus.Item == null)
        {
            if (_dailyBonus.RegularBonus.SoftCurrency > 0)
            {
                _lblRegularCurrency.Text = "x " + _dailyBonus.RegularBonus.SoftCurrency.ToString();
                _lblRegularName.Text = string.Empty;
                _iconSoftCurrencyRegular.Hide(false);
            }
            else
            {
                _lblRegularCurrency.Text = "x " + _dailyBonus.RegularBonus.HardCurrency.ToString();
                _lblRegularName.Text = string.Empty;
                _iconHardCurrencyRegular.Hide(false);
            }
        }
        else
        {
            GameObject itemRegular = (GameObject)Instantiate(_dailyBonus.RegularBonus.Item.ThumbImagePrefab);
            itemRegular.transform.position = _itemAnchorRegular.position;
            // Consumable packs show a count and a smaller 0.4 thumbnail; other items show their
            // localized name and a 0.6 thumbnail instead.
            if (ItemData.GetItemType(_dailyBonus.RegularBonus.Item) == ItemData.ItemType.ConsumablePack)
            {
                _lblRegularCurrency.Text = "x " + GetItemAmmount(_dailyBonus.RegularBonus.Item);
                _lblRegularName.Text = string.Empty;

                itemRegular.transform.localScale = new Vector3(0.4f, 0.4f, 0.4f);
            }
            else
            {
                _lblRegularCurrency.Text = string.Empty;
                _lblRegularName.Text = LocaleManager.GetString(_dailyBonus.RegularBonus.Item.Name);
                itemRegular.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
            }
            // Parenting comes last; Unity's parent setter keeps the world position and scale
            // already set, so the thumbnail stays on the anchor at the chosen size.
            itemRegular.transform.parent = _itemAnchorRegular;
        }

        // Same rules as the regular reward, applied to the boosted slot's own labels, icons and
        // anchor.
        if (_dailyBonus.BoostedBonus.Item == null)
        {
            if (_dailyBonus.BoostedBonus.SoftCurrency > 0)
            {
                _lblBoostedCurrency.Text = "x " + _dailyBonus.BoostedBonus.SoftCurrency.ToString();
                _lblBoostedName.Text = string.Empty;
                _iconSoftCurrencyBoosted.Hide(false);
            }
            else
            {
                _lblBoostedCurrency.Text = "x " + _dailyBonus.BoostedBonus.HardCurrency.ToString();
                _lblBoostedName.Text = string.Empty;
                _iconHardCurrencyBoosted.Hide(false);
            }
        }
        else
        {
            GameObject itemBoosted = (GameObject)Instantiate(_dailyBonus.BoostedBonus.Item.ThumbImagePrefab);
            itemBoosted.transform.position = _itemAnchorBoosted.position;
            if (ItemData.GetItemType(_dailyBonus.BoostedBonus.Item) == ItemData.ItemType.ConsumablePack)
            {
                _lblBoostedCurrency.Text = "x " + GetItemAmmount(_dailyBonus.BoostedBonus.Item);
                _lblBoostedName.Text = string.Empty;
                itemBoosted.transform.localScale = new Vector3(0.4f, 0.4f, 0.4f);
            }
            else
            {
                _lblBoostedCurrency.Text = string.Empty;
                _lblBoostedName.Text = LocaleManager.GetString(_dailyBonus.BoostedBonus.Item.Name);
                itemBoosted.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
            }
            itemBoosted.transform.parent = _itemAnchorBoosted;
        }

        // The localized text for _dayTextId serves as a format string, with _day filling its first
        // placeholder.
        _lblDay.Text = string.Format(LocaleManager.GetString(_dayTextId), _day);
	    if (_dayAwarded != null)
	    {
	        // The awarded marker is visible only for unlit cards.
	        _dayAwarded.Hide(!_isUnlit);
	    }
        // Both done markers are turned off first so a card that is not done never keeps them
        // visible.
        _doneText.SetActiveRecursively(false);
        _doneCheck.SetActiveRecursively(false);

	    if (_bonusDone)
	    {
	        // Done cards deactivate every listed object, then show the done text, the check and
	        // the check mark in state 1.
	        for (int i = 0; i < _objectsToDismiss.Length; i++)
	        {
                _objectsToDismiss[i].SetActiveRecursively(false);
	        }
            _doneText.SetActiveRecursively(true);
            _doneCheck.SetActiveRecursively(true);
            _doneCheckMark.Hide(false);
            _doneCheckMark.SetState(1);
	    }

        if (_showBonus)
        {
            _tagRegular.Hide(false);
            _checkRegular.Hide(false);
            _checkRegular.SetState(1);

            // The boosted tag and check appear only when today's bonus type is above zero.
            if (_bonusType > 0)
            {
                _tagBoosted.Hide(false);
                _checkBoosted.Hide(false);
                _checkBoosted.SetState(1);
            }
        }

	}

    public void Reset()
    {
        if (_dayAwarded != null)
        {
            _dayAwarded.Hide(true);
        }
        _iconSoftCurrencyRegular.Hide(true);
        _iconHardCurrencyRegular.Hide(true);
		_iconSoftCurrencyBoosted.Hide(true);
		_iconHardCurrencyBoosted.Hide(true);
    }

    /// <summary>
    /// Defaults to 1 for item types without an amount; potions and consumable packs return their
    /// own Amount, e.g. a pack with Amount 3 shows "x 3".
    /// </summary>
    private int GetItemAmmount(ItemData itemData)
    {
        int amount = 1;
		if(ItemData.GetItemType(itemData) == ItemData.ItemType.Potion)
		{
			ItemPotion i = (ItemPotion)itemData;
			amount = i.Amount;
		}
		if(ItemData.GetItemType(itemData) == ItemData.ItemType.ConsumablePack)
		{
			ItemConsumablePack i = (ItemConsumablePack)itemData;
			amount = i.Amount;	
		}
        return amount;
    }

    public void SetEarnedToday(int type)
    {
        _bonusType = type;
        _showBonus = true;
    }

    public void SetBonusDone()
    {
        _bonusDone = true;
    }
}
