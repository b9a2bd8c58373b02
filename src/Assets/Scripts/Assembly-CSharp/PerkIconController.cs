/*
 * Base view for one perk. It instantiates a rank-specific thumbnail under an anchor object and a
 * hidden mini icon tinted with the rank colour. It also wraps a UIButton3D or UIButton whose taps
 * raise EventButtonTapped. ChangeToPerk destroys any previous icons before making new ones, so
 * each controller holds at most one of each. Enable and Disable track a button-enabled flag and,
 * in cards, swap the button's text id and sprite animation. SetPrice writes a cost with a currency
 * prefix.
 */
using System;
using UnityEngine;

#pragma warning disable
#pragma warning restore
public class PerkIconController : MonoBehaviour
{
    //
    // Fields
    //
    
    public GameObject _iconPosition;

    public GameObject _buttonObject;
    public SpriteText _buttonText;
    public SpriteText _priceText;

    protected PackedSprite _buttonSprite;

    /// <summary>
    /// Text ids written into the button text by Disable and Enable when the view is used in a card.
    /// </summary>
    [TextId]
    public string _unequipButton = "unequipButton";
    [TextId]
    public string _equipButtonId = "equipButton";

    protected bool _combatPrepareFrame;
    protected UIButton3D _button3D;
    protected UIButton _button;
    /// <summary>
    /// Prefixes placed before hard and soft currency amounts in the price text.
    /// </summary>
    private const string _hcPrefix = "<";
    private const string _scPrefix = ">";

    protected Perk _perk;
    protected GameObject _perkThumbIcon;
    private GameObject _perkMiniIcon;
    public Action EventButtonTapped;
    protected bool _buttonEnabled = true;
    private bool _usedInCard;

    //
    // Accessor methods
    //
    public bool CombatPrepareFrame
    {
        get
        {
            return _combatPrepareFrame;
        }
        set
        {
            _combatPrepareFrame = value;
        }
    }
    
    public SpriteText ButtonText
    {
        get
        {
            return this._buttonText;
        }
    }
    
    public GameObject PerkThumbIcon
    {
        get
        {
            return _perkThumbIcon;
        }
    }
    
    public GameObject PerkMiniIcon
    {
        get
        {
            return _perkMiniIcon;
        }
    }
    
    public Perk Perk
    {
        get
        {
            return this._perk;
        }
    }
    
    public bool ButtonEnabled
    {
        get
        {
            return this._buttonEnabled;
        }
    }

    public bool UsedInCard
    {
        get
        {
            return _usedInCard;
        }
        set
        {
            _usedInCard = value;
        }
    }
    
    //
    // Methods
    //
    private void Awake()
    {
        // _buttonObject must be assigned because it is dereferenced here. The button text is taken
        // from the found button's child SpriteText.
        this._button3D = this._buttonObject.GetComponent<UIButton3D>();
        if (this._button3D != null) {
            this._button3D.AddInputDelegate(this.HandleTap);
            this._buttonText = this._button3D.GetComponentInChildren<SpriteText>();
        } else {
            this._button = this._buttonObject.GetComponent<UIButton>();
            if (this._button != null) {
                this._button.AddInputDelegate(this.HandleTap);
                this._buttonText = this._button.GetComponentInChildren<SpriteText>();
            }
        }
    }
    
    public void SetPrice(Cost cost)
    {
        // Hard currency takes precedence: any positive HardCurrency is shown; otherwise
        // SoftCurrency is shown, even when it is zero.
        if (cost.HardCurrency > 0) {
            this._priceText.Text = _hcPrefix + cost.HardCurrency.ToString();
        } else {
            this._priceText.Text = _scPrefix + cost.SoftCurrency.ToString();
        }
    }
    
    public void ChangeToPerk(Perk perk)

    {
        // A non-null perk uses its current Rank; null clears the stored perk and destroys both
        // icons.
        if (perk != null) {
            ChangeToPerk(perk, perk.Rank);
        } else {
            this._perk = perk;
            if (this._perkThumbIcon != null) {
                Destroy(_perkThumbIcon);
            }
            if (this._perkMiniIcon != null) {
                Destroy(this._perkMiniIcon);
            }
        }
    }
    
    public virtual void ChangeToPerk(Perk perk, int rank)
    {

        this._perk = perk;
        // rank indexes Ranks directly, so it must be a valid index into that array.
        GameObject gameObject = perk.Ranks[rank].IconPrefab;
        if (this._perkThumbIcon != null) {
            Destroy(_perkThumbIcon);
        }
        if (gameObject != null) {
            this._perkThumbIcon = Instantiate(gameObject) as GameObject;
            Utils.SetParent(_perkThumbIcon.transform, _iconPosition.transform);
            // The new icon follows the anchor's active state so it does not show under an inactive
            // anchor.
            if (!_iconPosition.active) {
                _perkThumbIcon.SetActiveRecursively(false);
            }
            ShowIcon();
        }
        GameObject perkMiniIconPrefab = perk.IconPrefab;
        if (this._perkMiniIcon != null) {
            Destroy(this._perkMiniIcon);
        }
        if (perkMiniIconPrefab != null) {
            this._perkMiniIcon = Instantiate(perkMiniIconPrefab) as GameObject;
            PackedSprite miniIconSprite = _perkMiniIcon.GetComponent<PackedSprite>();
            if (miniIconSprite != null) {
                // The mini icon is tinted with the selected rank's colour, not the perk's current
                // rank.
                miniIconSprite.SetColor(perk.Ranks[rank].Color);
            }
            // Created inactive; callers such as PerkSlotController.GetPerkIcon take it and decide
            // where it appears.
            this._perkMiniIcon.SetActiveRecursively(false);
        }
    }
    
    public void HideIcon()
    {
        if (_perkThumbIcon != null) {
            Vector3 localPosition = Vector3.zero;
            // Hides by moving the icon to z 1 rather than deactivating it; ShowIcon moves it back
            // to the anchor's origin.
            localPosition.z = 1f;
            _perkThumbIcon.transform.localPosition = localPosition;
        }
    }
    
    public void ShowIcon()
    {
        if (_perkThumbIcon != null) {
            Vector3 localPosition = Vector3.zero;
            localPosition.y = 0.0f;
            _perkThumbIcon.transform.localPosition = localPosition;
        }
    }
    
    public void Disable()
    {
        if (UsedInCard) {
            if (this._buttonText != null) {
                this._buttonText.Text = this._unequipButton;
            }
            if (this._buttonSprite != null) {
                this._buttonSprite.DoAnim(2);
            }
        }
        // Only the flag changes here; the control's own enabled state is left as it is.
        this._buttonEnabled = false;
    }
    
    public void Enable()
    {
        if (UsedInCard) {
            if (this._buttonText != null) {
                this._buttonText.Text = this._equipButtonId;
            }
            if (this._buttonSprite != null) {
                this._buttonSprite.DoAnim(0);
            }
        }
        // The flag and the control are set only when a button component was found in Awake.
        bool buttonEnabled;
        if (this._button != null) {
            this._button.controlIsEnabled = (buttonEnabled = true);
            this._buttonEnabled = buttonEnabled;
        } else if (this._button3D != null) {
            this._button3D.controlIsEnabled = (buttonEnabled = true);
            this._buttonEnabled = buttonEnabled;
        }
    }
    
    protected void HandleTap(ref POINTER_INFO inf)
    {
        // Only tap events raise the event, and only when a listener is attached.
        if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP && EventButtonTapped != null) {
            EventButtonTapped();
        }
    }
}
