/*
 * Drives one store card in the UI: it takes a StoreData or an equipped ItemData plus the player's
 * profile and decides which labels, badges, icon and buttons the card shows. Each fill hides
 * everything through HideComponents, then a per-item-type setup method turns on only the parts
 * that type needs and picks one action button through SetupButton. Taps on the buttons are turned
 * into the public Action events, and the _interacted flag they set lets a later FillDataSuccess
 * show a short text feedback. Update runs every frame for promoted items, opening and closing the
 * promo window against TimeWrapper's clock and re-pricing the buy button.
 */
using System;
using UnityEngine;

public class ItemCardController : MonoBehaviour {
    /// <summary>
    /// Owned potion counts above this are shown as "99+"; a count of exactly 99 still shows as
    /// "x99".
    /// </summary>
    const int _potionMax = 99;

#region Fields
    // Text ids
    [TextId] public string _statHp;
    /// <summary>
    /// Most of these ids are passed to LocaleManager.GetString before display, but the stat ids are
    /// also written straight into labels in SetupItemEquipped and SetupStoreItemStatsModifier.
    /// </summary>
    [TextId] public string _statAttack;
    [TextId] public string _statStamina;
    [TextId] public string _statSkill;
    [TextId] public string _bonusXp;
    [TextId] public string _bonusSc;
    [TextId] public string _bonusCritical;
    [TextId] public string _bonusNeckBreaker;
    [TextId] public string _bonusDecapitation;
    /// <summary>
    /// Localized prefix for the level lock label; SetupStoreItem appends the required level number
    /// to it.
    /// </summary>
    [TextId] public string _lockLevelId = "lockLevel";
    /// <summary>
    /// Localized suffix appended after a consumable pack's amount in SetupConsumablePack.
    /// </summary>
    [TextId] public string _packAmountTextId = "packAmountText";
    [TextId] public string _timerDay;
    [TextId] public string _timerDays;

    // Item Images
    private GameObject _itemIcon;
    /// <summary>
    /// Parent for the thumbnail that SetupStoreItem and SetupItemEquipped instantiate; the live
    /// instance is kept in _itemIcon so the next fill can destroy it first.
    /// </summary>
    public Transform _itemIconAnchor;

    // Promo
    public GameObject _promoBadge;

    // Lock level
    public GameObject _levelLockBlocker;
    /// <summary>
    /// Filled only while the card is level-locked, with the lock prefix followed by the required
    /// level.
    /// </summary>
    public SpriteText _lblLevelLock;

    // UI
    public GameObject _upperBanner;
    public SpriteText _lblItemName;
    public SpriteText _lblSubtitle;
    public SpriteText _lblCurrency;
    public SpriteText _lblStat;
    public SpriteText _lblStatValue;
    public SpriteText _lblOwned;
    public SpriteText _lblAmount;
    public SpriteText _lblBonus1;
    public SpriteText _lblBonus2;
    public SpriteText _lblPromoTimer;
    public SpriteText _lblLimited;
    public SpriteText _lblWas;
    public SpriteText _lblPackAmount;
    public SpriteText _lblSetItem;
    /// <summary>
    /// The badge and the percentage label are shown and hidden through all their child renderers,
    /// not just the root object.
    /// </summary>
    public GameObject _badgeSavingPercentage;
    public SpriteText _lblSavingPercentage;


    // Text feedback
    [TextId] public string _equippedTextId;
    [TextId] public string _addedTextId;
    [TextId] public string _acquiredTextId;
    /// <summary>
    /// SetStatsArrow tints the stat value with the up or down color, and HideComponents resets it
    /// to white on every fill.
    /// </summary>
    public Color _statUpColor = Color.green;
    public Color _statDownColor = Color.red;
    /// <summary>
    /// Tint applied to the icon when the store item is the one currently equipped in its slot.
    /// </summary>
    public Color _equippedColor = Color.grey;

    // Text feedback
    public TextFeedback _textFeedBack;
    /// <summary>
    /// Text handed to _textFeedBack; it keeps its last value when no case in SetupTextFeedback
    /// assigns one, and FreeData clears it.
    /// </summary>
    private string _cardFeedbackText;
    /// <summary>
    /// Set by the tap handlers and cleared by each setup and by FreeData, so feedback only follows
    /// a tap on this card.
    /// </summary>
    private bool _interacted;

    /// <summary>
    /// Background pieces toggled together by SetBgVisibile: hidden in Awake, shown by each setup.
    /// </summary>
    public PackedSprite[] _bg;
    public PackedSprite _statUp;
    public PackedSprite _statDown;
    public PackedSprite _lineRight;
    public PackedSprite _vorpal;
    public SimpleSprite _background;

    public UIButton _btnBuy;
    public UIButton _btnCompare;
    public SpriteText _lblBtnCompare;
    public UIButton _btnEquipped;
    public UIButton _btnEquip;
    public UIButton _btnOwned;
    public UIButton _btnBuyIAP;
    public GameObject _giftCard;

    // Data Stuff
    private StoreData _storeItemData;
    /// <summary>
    /// Either the equipped item passed to the ItemData overload of FillData, or the player's item
    /// in the same slot as the store item, used for stat comparison.
    /// </summary>
    private ItemEquippable _equippedItem;
    private PlayerProfile _playerProfile;

    /// <summary>
    /// False until the first bonus line is placed, so SetItemBonus fills _lblBonus1 before
    /// _lblBonus2.
    /// </summary>
    private bool _firstBonus = false;

    // used for currency suggestion
    private int _currencyDelta = 0;
    /// <summary>
    /// Which currency is short, paired with _currencyDelta; NONE whenever nothing is missing.
    /// </summary>
    private CurrencyType _currencyTypeNeeded;

    // Promotions
    private DateTime _promoStartDateTime;
    /// <summary>
    /// Filled by DateTime.TryParse in SetupTimedPromotion; a failed parse leaves DateTime.MinValue.
    /// </summary>
    private DateTime _promoEndDateTime;
    /// <summary>
    /// True once SetupTimedPromotion finds a promo price; Update does nothing for the card while it
    /// is false.
    /// </summary>
    private bool _hasPromo = false;
    private bool _isWithinPromoWindow = false;

    /// <summary>
    /// Only the first FillData overload sets this, so the other fills reuse its last value when
    /// deciding whether a set card shows the compare button.
    /// </summary>
    private bool _showMoreInfoButton = true;

    /// <summary>
    /// NONE marks that no extra currency is needed; IAP is declared but not assigned by
    /// UpdateCurrencyDelta.
    /// </summary>
    public enum CurrencyType {
        SoftCurrency,
        HardCurrency,
        IAP,
        NONE,
    }
#endregion

#region Properties
    /// <summary>
    /// Read-only view of the StoreData last stored by a store fill.
    /// </summary>
    public StoreData StoreItemData {
        get { return this._storeItemData; }
    }

    public bool HasPromo {
        get { return this._hasPromo; }
        set { this._hasPromo = value; }
    }

    public bool IsWithinPromoWindow {
        get { return this._isWithinPromoWindow; }
        set { this._isWithinPromoWindow = value; }
    }

    public UIButton BtnBuy {
        get { return this._btnBuy; }
    }
#endregion

#region Events
    /// <summary>
    /// EventBuy fires for both the regular and the IAP button; EventNotEnoughCurrency receives the
    /// shortfall as a float; each is checked for null before firing.
    /// </summary>
    public Action<StoreData> EventBuy;
    public Action<StoreData, CurrencyType, float> EventNotEnoughCurrency;
    public Action<ItemData> EventEquip;
    public Action<StoreData> EventDetailPopup;
#endregion

#region Private Methods
    /// <summary>
    /// Hides the card at load without disabling colliders; the tap handlers check renderer.enabled,
    /// so hidden buttons still ignore taps.
    /// </summary>
    public void Awake() {
        this.HideComponents(false);
        this.SetBgVisibile(false);
    }

    /// <summary>
    /// Only buy, IAP buy, compare and equip get tap handlers; the equipped and owned buttons are
    /// display only.
    /// </summary>
    public void Start() {
        this._btnBuy.AddInputDelegate(this.OnBuy);
        this._btnBuyIAP.AddInputDelegate(this.OnBuyIAP);
        this._btnCompare.AddInputDelegate(this.OnCompare);
        this._btnEquip.AddInputDelegate(this.OnEquip);
    }

    /// <summary>
    /// This is the only overload that changes _showMoreInfoButton.
    /// </summary>
    public void FillData(StoreData storeItemData, PlayerProfile playerProfile, bool showMoreInfoButton) {
        this._showMoreInfoButton = showMoreInfoButton;
        this.FillDataIternal(storeItemData, playerProfile, false);
    }

    /// <summary>
    /// Used after an action completes, so the card can show feedback for the tap that caused it
    /// before being rebuilt.
    /// </summary>
    public void FillDataSuccess(StoreData storeItemData, PlayerProfile playerProfile) {
        this.FillDataIternal(storeItemData, playerProfile, true);
    }

    public void FillData(StoreData storeItemData, PlayerProfile playerProfile) {
        this.FillDataIternal(storeItemData, playerProfile, false);
    }

    /// <summary>
    /// The ItemData must be an ItemEquippable or the cast throws; no StoreData is stored, so
    /// _storeItemData keeps the previous store fill.
    /// </summary>
    public void FillData(ItemData itemData, PlayerProfile playerProfile) {
        this._equippedItem = (ItemEquippable)itemData;
        this._playerProfile = playerProfile;

        this.SetupItemEquipped();
    }

    /// <summary>
    /// Feedback is decided before the new data is stored and before SetupStoreItem resets the
    /// buttons, so _btnEquipped's visibility still reflects the card as it was before this fill.
    /// </summary>
    void FillDataIternal(StoreData storeItemData, PlayerProfile playerProfile, bool success) {
        if (this._interacted && success) {
            SetupTextFeedback(storeItemData);
        }
        this._storeItemData = storeItemData;
        this._playerProfile = playerProfile;

        this.SetupStoreItem();
    }

    /// <summary>
    /// Chooses which feedback text to show, using the player profile as it was before this fill
    /// replaces it.
    /// </summary>
    void SetupTextFeedback(StoreData storeItemData) {
        ItemData.ItemType itemType = ItemData.GetItemType(storeItemData.ItemData);
        switch (itemType) {
            case ItemData.ItemType.Equippable: {
                // Equipped feedback requires that the item is owned, equipped, and that the
                // equipped button was not yet showing, meaning the equip happened through this
                // interaction.
                if (this._playerProfile.PlayerInventory.GetItemAmount(storeItemData.ItemData) >= 1 &&
                    this._playerProfile.IsEquipped(storeItemData.ItemData) && !this._btnEquipped.renderer.enabled) {
                    this._cardFeedbackText = this._equippedTextId;
                }
                break;
            }
            case ItemData.ItemType.Potion: {
                this._cardFeedbackText = this._addedTextId;
                break;
            }
            case ItemData.ItemType.Currency: {
                this._cardFeedbackText = this._addedTextId;
                break;
            }
            case ItemData.ItemType.StatsModifier: {
                this._cardFeedbackText = this._addedTextId;
                break;
            }
            // For a set, any equippable element that meets the equipped test selects the equipped
            // text; a set with no equippable elements gets the added text instead.
            case ItemData.ItemType.Set: {
                ItemSet item = (ItemSet)storeItemData.ItemData;
                bool hasEquippable = false;
                foreach (ItemData itens in item.Elements) {
                    if (ItemData.GetItemType(itens) == ItemData.ItemType.Equippable) {
                        hasEquippable = true;
                        if (this._playerProfile.PlayerInventory.GetItemAmount(itens) >= 1 &&
                            this._playerProfile.IsEquipped(itens) && !this._btnEquipped.renderer.enabled) {
                            this._cardFeedbackText = this._equippedTextId;
                        }
                    }
                }
                if (!hasEquippable) {
                    this._cardFeedbackText = this._addedTextId;
                }
                break;
            }
        }

        // One-time consumables override whatever the item type chose.
        if (storeItemData.OneTimeConsumable) {
            this._cardFeedbackText = this._acquiredTextId;
        }
        this._textFeedBack.SetText(this._cardFeedbackText);
        this._textFeedBack.Show();
    }

    /// <summary>
    /// Trims the card to name, icon, stats, buy button and background for use outside the store;
    /// the background and right line are shown again after being hidden.
    /// </summary>
    public void SetCombatPreparationMode() {
        this._upperBanner.gameObject.SetActiveRecursively(false);
        this._lblCurrency.gameObject.SetActiveRecursively(false);
        this._lblAmount.gameObject.SetActiveRecursively(false);
        this._lblPackAmount.gameObject.SetActiveRecursively(false);
        this._lblBonus1.gameObject.SetActiveRecursively(false);
        this._lblBonus2.gameObject.SetActiveRecursively(false);
        this._lblPromoTimer.gameObject.SetActiveRecursively(false);
        this._lblWas.gameObject.SetActiveRecursively(false);
        this._lblLimited.gameObject.SetActiveRecursively(false);
        this._lblSetItem.gameObject.SetActiveRecursively(false);
        this._vorpal.gameObject.SetActiveRecursively(false);
        this._btnCompare.gameObject.SetActiveRecursively(false);
        this._lblBtnCompare.gameObject.SetActiveRecursively(false);
        this._btnEquip.gameObject.SetActiveRecursively(false);
        this._btnEquipped.gameObject.SetActiveRecursively(false);
        this._btnOwned.gameObject.SetActiveRecursively(false);
        this._btnBuyIAP.gameObject.SetActiveRecursively(false);
        this.SetGiftFillerVisible(false);

        // HideComponents leaves these two renderers off, so this mode turns them back on
        // explicitly.
        this._background.renderer.enabled = true;
        this._lineRight.renderer.enabled = true;
    }

    /// <summary>
    /// Like combat preparation mode but also removes the buy button and level lock, leaving a pure
    /// information card.
    /// </summary>
    public void SetDetailsMode() {
        this._upperBanner.gameObject.SetActiveRecursively(false);
        this._lblCurrency.gameObject.SetActiveRecursively(false);
        this._lblPromoTimer.gameObject.SetActiveRecursively(false);
        this._lblLimited.gameObject.SetActiveRecursively(false);
        this._lblWas.gameObject.SetActiveRecursively(false);
        this._lblSetItem.gameObject.SetActiveRecursively(false);
        this._vorpal.gameObject.SetActiveRecursively(false);
        this._btnCompare.gameObject.SetActiveRecursively(false);
        this._lblBtnCompare.gameObject.SetActiveRecursively(false);
        this._btnEquip.gameObject.SetActiveRecursively(false);
        this._btnEquipped.gameObject.SetActiveRecursively(false);
        this._btnOwned.gameObject.SetActiveRecursively(false);
        this._btnBuyIAP.gameObject.SetActiveRecursively(false);
        this._btnBuy.gameObject.SetActiveRecursively(false);
        this._levelLockBlocker.gameObject.SetActiveRecursively(false);
        this.SetGiftFillerVisible(false);
    }

    /// <summary>
    /// Resets per-use state: feedback text, the buy animation on the button and the interaction
    /// flag, so a reused card does not show stale feedback.
    /// </summary>
    public void FreeData() {
        this._cardFeedbackText = string.Empty;
        this._textFeedBack.HideNow();
        this.BtnBuy.GetComponent<ButtonCard>().StopBuyAnimation();
        this._interacted = false;
    }

    /// <summary>
    /// StandaloneCard hides the right divider line and CurrencySugestionCard shows it; both touch
    /// only that renderer.
    /// </summary>
    public void StandaloneCard() {
        this._lineRight.renderer.enabled = false;
    }

    public void CurrencySugestionCard() {
        this._lineRight.renderer.enabled = true;
    }

    /// <summary>
    /// Turns every background piece on or off together.
    /// </summary>
    private void SetBgVisibile(bool visible) {
        for (int i = 0; i < this._bg.Length; i++) {
            this._bg[i].renderer.enabled = visible;
        }
    }

    /// <summary>
    /// Toggles every MeshRenderer under the gift card object, which only the filler item type
    /// shows.
    /// </summary>
    private void SetGiftFillerVisible(bool visible) {
        MeshRenderer[] renderers = _giftCard.GetComponentsInChildren<MeshRenderer>();
        foreach (MeshRenderer renderer in renderers) {
            renderer.enabled = visible;
        }
    }

    /// <summary>
    /// Returns the card to a blank state before any setup; colliders are disabled only when asked,
    /// and each setup then re-enables the collider of the button it shows.
    /// </summary>
    private void HideComponents(bool disableCollider) {
        this._lblItemName.renderer.enabled = false;
        this._lblSubtitle.renderer.enabled = false;
        this._lblCurrency.renderer.enabled = false;
        this._lblAmount.renderer.enabled = false;
        this._lblStat.renderer.enabled = false;
        this._lblStatValue.renderer.enabled = false;
        this._lblOwned.renderer.enabled = false;
        this._lblBonus1.renderer.enabled = false;
        this._lblBonus2.renderer.enabled = false;
        this._lineRight.renderer.enabled = false;
        this._vorpal.renderer.enabled = false;
        this._background.renderer.enabled = false;
        // The lock blocker and the promo timer and pack labels are deactivated as objects rather
        // than just having their renderers turned off.
        this._levelLockBlocker.SetActiveRecursively(false);

        this._lblPackAmount.gameObject.SetActiveRecursively(false);
        this._lblPromoTimer.gameObject.SetActiveRecursively(false);
        this._lblLimited.renderer.enabled = false;
        this._lblWas.renderer.enabled = false;
        this._lblSetItem.renderer.enabled = false;
        this._statUp.renderer.enabled = false;
        this._statDown.renderer.enabled = false;
        // The saving badge is hidden renderer by renderer because SetupSavingBadge shows it the
        // same way.
        foreach (Renderer renderer in this._lblSavingPercentage.GetComponentsInChildren<Renderer>()) {
            renderer.enabled = false;
        }
        foreach (Renderer renderer in this._badgeSavingPercentage.GetComponentsInChildren<Renderer>()) {
            renderer.enabled = false;
        }
        this._btnBuy.renderer.enabled = false;
        this._btnBuyIAP.renderer.enabled = false;
        this._btnCompare.renderer.enabled = false;
        this._lblBtnCompare.renderer.enabled = false;
        this._btnEquipped.renderer.enabled = false;
        this._btnEquip.renderer.enabled = false;
        this._btnOwned.renderer.enabled = false;
        this.SetGiftFillerVisible(false);

        // Awake passes false, so buttons keep their colliders until the first setup.
        if (disableCollider) {
            this._btnBuy.collider.enabled = false;
            this._btnBuyIAP.collider.enabled = false;
            this._btnCompare.collider.enabled = false;
            this._btnEquipped.collider.enabled = false;
            this._btnEquip.collider.enabled = false;
            this._btnOwned.collider.enabled = false;
        }

        // ButtonCard.HideComponents hides each button's own sub-elements; the compare button has
        // no ButtonCard and is not included.
        this._btnBuy.GetComponent<ButtonCard>().HideComponents();
        this._btnBuyIAP.GetComponent<ButtonCard>().HideComponents();
        this._btnEquipped.GetComponent<ButtonCard>().HideComponents();
        this._btnEquip.GetComponent<ButtonCard>().HideComponents();
        this._btnOwned.GetComponent<ButtonCard>().HideComponents();

        // SetStatsArrow and the stats modifier setup recolor this label, so it is reset here.
        this._lblStatValue.Color = Color.white;
    }
#endregion

    /// <summary>
    /// Builds a store card: full reset, common header (name, banner, lock, icon, subtitle), then
    /// one type-specific setup chosen by item type.
    /// </summary>
    private void SetupStoreItem() {
        // Colliders are disabled here so that only the button chosen below can receive taps.
        this.HideComponents(true);
        this.HasPromo = false;
        this.IsWithinPromoWindow = false;
        this.SetBgVisibile(true);

        this._firstBonus = false;
        this._interacted = false;

        this._lblItemName.renderer.enabled = true;
        this._lblItemName.Text = this._storeItemData.ItemData.Name;

        // The upper banner is shown only for recommended items.
        this._upperBanner.gameObject.SetActiveRecursively(this._storeItemData.Recommended);

        // Check required level
        if (this._storeItemData.RequiredLevel > this._playerProfile.CurrentLevel && this._playerProfile.PlayerInventory.GetItemAmount(this._storeItemData.ItemData) == 0) {
            // The lock applies only when the required level is above the player's and the player
            // owns none of the item; the buttons stay visible but controlIsEnabled stops their
            // input.
            this._levelLockBlocker.SetActiveRecursively(true);
            this._btnBuy.controlIsEnabled = false;
            this._btnBuyIAP.controlIsEnabled = false;
            this._btnCompare.controlIsEnabled = false;
            // For a required level of 12 the label reads the localized prefix immediately followed
            // by "12".
            this._lblLevelLock.Text = LocaleManager.GetString(this._lockLevelId) + this._storeItemData.RequiredLevel;
        } else {
            this._levelLockBlocker.SetActiveRecursively(false);
            this._btnBuy.controlIsEnabled = true;
            this._btnBuyIAP.controlIsEnabled = true;
            this._btnCompare.controlIsEnabled = true;
        }

        // Image
        if (this._storeItemData.ItemData.ThumbImagePrefab != null) {
            // The previous icon is destroyed before a new one is created; when the prefab is null
            // the old icon is left as it was.
            if (this._itemIcon != null) {
                Destroy(this._itemIcon);
            }

            // The icon is parented to the anchor and zeroed so it sits at the anchor's origin.
            this._itemIcon = Instantiate(this._storeItemData.ItemData.ThumbImagePrefab) as GameObject;
            this._itemIcon.transform.parent = this._itemIconAnchor;
            this._itemIcon.transform.localPosition = Vector3.zero;
            // Reset to white because SetupStoreItemEquippable may tint it with _equippedColor.
            this._itemIcon.GetComponent<SimpleSprite>().Color = Color.white;
            this._itemIcon.renderer.enabled = true;
        }

        // Subtitle
        if (this._storeItemData.ItemData.Subtitle != null) {
            // Only a null subtitle is skipped; an empty string still enables the label.
            this._lblSubtitle.renderer.enabled = true;
            this._lblSubtitle.Text = this._storeItemData.ItemData.Subtitle;
        }

        ItemData.ItemType itemType = ItemData.GetItemType(this._storeItemData.ItemData);
        // Item types without a case here, such as Potion, get only the common header and no action
        // button.
        switch (itemType) {
            case ItemData.ItemType.Equippable:
                this.SetupStoreItemEquippable();
                break;

            case ItemData.ItemType.ConsumablePack:
                this.SetupConsumablePack();
                break;

            case ItemData.ItemType.Currency:
                this.SetupStoreItemCurrency();
                break;

            case ItemData.ItemType.StatsModifier:
                this.SetupStoreItemStatsModifier();
                break;

            case ItemData.ItemType.Set:
                this.SetupStoreItemSet();
                break;

            case ItemData.ItemType.Filler:
                this.SetupStoreItemFiller();
                break;

            case ItemData.ItemType.Subscription:
                this.SetupStoreItemSubscription();
                break;
        }
   }

    /// <summary>
    /// Builds a card for an item already equipped: same reset as a store card, then the equipped
    /// button and the item's own stat with no comparison arrow.
    /// </summary>
    private void SetupItemEquipped() {
        this.HideComponents(true);
        this.HasPromo = false;
        this.IsWithinPromoWindow = false;
        this.SetBgVisibile(true);

        this._firstBonus = false;
        this._interacted = false;


        this._lblItemName.renderer.enabled = true;
        this._lblItemName.Text = this._equippedItem.Name;

        // Image
        if (this._equippedItem.ThumbImagePrefab != null) {
            if (this._itemIcon != null) {
                Destroy(this._itemIcon);
            }

            this._itemIcon = Instantiate(this._equippedItem.ThumbImagePrefab) as GameObject;
            this._itemIcon.transform.parent = this._itemIconAnchor;
            this._itemIcon.transform.localPosition = Vector3.zero;
            this._itemIcon.GetComponent<SimpleSprite>().Color = Color.white;
            this._itemIcon.renderer.enabled = true;
        }

        // ButtonCard.Setup is called before the renderer and collider are turned back on, since
        // HideComponents disabled both.
        this._btnEquipped.GetComponent<ButtonCard>().Setup();
        this._btnEquipped.renderer.enabled = true;
        this._btnEquipped.collider.enabled = true;

        // Item types outside the four cases leave the stat labels with their old text but still
        // enable them below.
        ItemEquippable.EquipType equipType = ItemEquippable.GetEquipType(this._equippedItem);

        int stat = 0;
        switch (equipType) {
            case ItemEquippable.EquipType.Armor: {
                ItemArmor equipped = (ItemArmor)this._equippedItem;
                this._lblStat.Text = this._statHp;
                // The shown stat is the item's raw value times the profile's proportion; HitPoints
                // 5 with an Hp proportion of 10 shows "50".
                stat = equipped.HitPoints * this._playerProfile.StatsProportion.Hp;
                this._lblStatValue.Text = stat.ToString();
                break;
            }

            case ItemEquippable.EquipType.Helmet: {
                ItemHelmet equipped = (ItemHelmet)this._equippedItem;
                this._lblStat.Text = this._statHp;
                stat = equipped.HitPoints * this._playerProfile.StatsProportion.Hp;
                this._lblStatValue.Text = stat.ToString();

                if (equipped.SoftCurrencyFactor >= 0.01f) {
                    // Factors are fractions: 0.15 becomes 15 and displays "+15% " followed by the
                    // localized bonus name; anything below 0.01 is not shown.
                    int bonusValue = (int)Mathf.RoundToInt(equipped.SoftCurrencyFactor * 100);
                    this.SetItemBonus("+" + bonusValue.ToString() + "% " + LocaleManager.GetString(this._bonusSc));
                }

                if (equipped.XpFactor >= 0.01f) {
                    int bonusValue = (int)Mathf.RoundToInt(equipped.XpFactor * 100);
                    this.SetItemBonus("+" + bonusValue.ToString() + "% " + LocaleManager.GetString(this._bonusXp));
                }
                break;
            }

            case ItemEquippable.EquipType.Shield: {
                ItemShield equipped = (ItemShield)this._equippedItem;
                this._lblStat.Text = this._statStamina;
                stat = equipped.Stamina * this._playerProfile.StatsProportion.Stamina;
                this._lblStatValue.Text = stat.ToString();
                break;
            }

            case ItemEquippable.EquipType.Weapon: {
                ItemWeapon equipped = (ItemWeapon)this._equippedItem;
                this._lblStat.Text = this._statAttack;
                stat = equipped.Attack * this._playerProfile.StatsProportion.AttackPower;
                this._lblStatValue.Text = stat.ToString();

                if (equipped.CriticalAttackChanceFactor >= 0.01f) {
                    int bonusValue = (int)Mathf.RoundToInt(equipped.CriticalAttackChanceFactor * 100);
                    this.SetItemBonus("+" + bonusValue.ToString() + "% " + LocaleManager.GetString(this._bonusCritical));
                }

                // Vorpal weapons show the vorpal sprite and a kill-style bonus only when violence
                // is enabled in settings; maces get the neck-breaker text, every other weapon type
                // the decapitation text.
                if (equipped.Vorpal && SettingsManager.Instance.ViolenceEnabled) {
                    this._vorpal.renderer.enabled = true;

                    if (equipped.WeaponType == ItemWeapon.WeaponTypes.Mace) {
                        this.SetItemBonus(LocaleManager.GetString(this._bonusNeckBreaker));
                    } else {
                        this.SetItemBonus(LocaleManager.GetString(this._bonusDecapitation));
                    }
                }
                break;
            }
        }

        this._lblStat.renderer.enabled = true;
        this._lblStatValue.renderer.enabled = true;
    }

    /// <summary>
    /// Compares the store item against the player's equipped item in the same slot, so both casts
    /// below assume the equipped item has the same concrete type.
    /// </summary>
    private void SetupStoreItemEquippable() {
        ItemEquippable.EquipType equipType = ItemEquippable.GetEquipType((ItemEquippable)this._storeItemData.ItemData);
        ItemEquippable storeItemEquippable = (ItemEquippable)this._storeItemData.ItemData;
        // _equippedItem is dereferenced later for its Id and stats, so a slot must have an
        // equipped item.
        this._equippedItem = this._playerProfile.GetItemEquipped(equipType);

        // Owned items show equip or equipped instead of a price, and their promo badge is cleared.
        if (this._playerProfile.PlayerInventory.GetItemAmount(this._storeItemData.ItemData) >= 1) {
            CleanaupPromotionBadges();
            if (this._equippedItem.Id == storeItemEquippable.Id) {
                // The equipped item's icon is greyed with _equippedColor; SetupStoreItem resets it
                // to white on the next fill.
                this._itemIcon.GetComponent<SimpleSprite>().Color = this._equippedColor;
                this._btnEquipped.GetComponent<ButtonCard>().Setup();
                this._btnEquipped.renderer.enabled = true;
                this._btnEquipped.collider.enabled = true;
            } else {
                this._btnEquip.GetComponent<ButtonCard>().Setup();
                this._btnEquip.renderer.enabled = true;
                this._btnEquip.collider.enabled = true;
            }
        } else {
            // Badges are set before the timed promotion, which hides the badge again when a promo
            // price exists until Update opens the window.
            this.SetupPromotionBadges();
            this.SetupTimedPromotion();
            this.SetupButton();
        }

        int stat = 0;
        switch (equipType) {
            case ItemEquippable.EquipType.Armor: {
                ItemArmor storeItem = (ItemArmor)storeItemEquippable;
                ItemArmor equipped = (ItemArmor)this._equippedItem;
                // Arrow and color compare raw stats, while the shown value is the store item's
                // stat scaled by the profile proportion.
                string arrow = this.SetStatsArrow(equipped.HitPoints, storeItem.HitPoints);
                this._lblStat.Text = arrow + LocaleManager.GetString(this._statHp);
                stat = storeItem.HitPoints * this._playerProfile.StatsProportion.Hp;
                this._lblStatValue.Text = stat.ToString();
                break;
            }

            case ItemEquippable.EquipType.Helmet: {
                ItemHelmet storeItem = (ItemHelmet)storeItemEquippable;
                ItemHelmet equipped = (ItemHelmet)this._equippedItem;
                string arrow = this.SetStatsArrow(equipped.HitPoints, storeItem.HitPoints);
                this._lblStat.Text = arrow + LocaleManager.GetString(this._statHp);
                stat = storeItem.HitPoints * this._playerProfile.StatsProportion.Hp;
                this._lblStatValue.Text = stat.ToString();

                if (storeItem.SoftCurrencyFactor >= 0.01f) {
                    int bonusValue = (int)Mathf.RoundToInt(storeItem.SoftCurrencyFactor * 100);
                    this.SetItemBonus("+" + bonusValue.ToString() + "% " + LocaleManager.GetString(this._bonusSc));
                }

                // This check uses strictly greater than 0.01, while the other bonus checks use
                // greater than or equal.
                if (storeItem.XpFactor > 0.01f) {
                    int bonusValue = (int)Mathf.RoundToInt(storeItem.XpFactor * 100);
                    this.SetItemBonus("+" + bonusValue.ToString() + "% " + LocaleManager.GetString(this._bonusXp));
                }
                break;
            }

            case ItemEquippable.EquipType.Shield: {
                ItemShield storeItem = (ItemShield)storeItemEquippable;
                ItemShield equipped = (ItemShield)this._equippedItem;
                string arrow = this.SetStatsArrow(equipped.Stamina, storeItem.Stamina);
                this._lblStat.Text = arrow + LocaleManager.GetString(this._statStamina);
                stat = storeItem.Stamina * this._playerProfile.StatsProportion.Stamina;
                this._lblStatValue.Text = stat.ToString();
                break;
            }

            case ItemEquippable.EquipType.Weapon: {
                ItemWeapon storeItem = (ItemWeapon)storeItemEquippable;
                ItemWeapon equipped = (ItemWeapon)this._equippedItem;
                string arrow = this.SetStatsArrow(equipped.Attack, storeItem.Attack);
                this._lblStat.Text = arrow + LocaleManager.GetString(this._statAttack);
                stat = storeItem.Attack * this._playerProfile.StatsProportion.AttackPower;
                this._lblStatValue.Text = stat.ToString();

                if (storeItem.CriticalAttackChanceFactor >= 0.01f) {
                    int bonusValue = (int)Mathf.RoundToInt(storeItem.CriticalAttackChanceFactor * 100);
                    this.SetItemBonus("+" + bonusValue.ToString() + "% " + LocaleManager.GetString(this._bonusCritical));
                }

                if (storeItem.Vorpal && SettingsManager.Instance.ViolenceEnabled) {
                    this._vorpal.renderer.enabled = true;

                    if (storeItem.WeaponType == ItemWeapon.WeaponTypes.Mace) {
                        this.SetItemBonus(LocaleManager.GetString(this._bonusNeckBreaker));
                    } else {
                        this.SetItemBonus(LocaleManager.GetString(this._bonusDecapitation));
                    }
                }
                break;
            }
        }

        this._lblStat.renderer.enabled = true;
        this._lblStatValue.renderer.enabled = true;
    }

    /// <summary>
    /// Consumable packs show a buy button and how many of the contained consumable the player
    /// already holds.
    /// </summary>
    private void SetupConsumablePack() {
        ItemConsumablePack cosumablePack = this._storeItemData.ItemData as ItemConsumablePack;
        this.SetupPromotionBadges();
        this.SetupTimedPromotion();
        this.SetupButton();

        int amount = 0;

        // Only potion packs look up an owned count; other consumable types keep amount 0 and show
        // "x0".
        switch (cosumablePack.Type) {
            case ItemConsumablePack.ConsumableType.Potion: {
                amount = this._playerProfile.PlayerInventory.GetPotionAmount((ItemPotion)cosumablePack.ConsumableObject);
                break;
            }
        }

        // With 150 potions the label reads "99+"; with 7 it reads "x7".
        if (amount > _potionMax) {
            this._lblAmount.Text = _potionMax.ToString() + "+";
        }
        else {
            this._lblAmount.Text = "x" + amount.ToString();
        }

        // A pack of 5 shows "5" immediately followed by the localized pack text.
        this._lblPackAmount.Text = cosumablePack.Amount + LocaleManager.GetString(this._packAmountTextId);

        this._lblAmount.renderer.enabled = true;
        this._lblOwned.renderer.enabled = true;

        this._lblPackAmount.gameObject.SetActiveRecursively(true);
   }

    /// <summary>
    /// Subscriptions and currency items use only the shared promo and button setup; currency items
    /// also add the saving badge.
    /// </summary>
    private void SetupStoreItemSubscription() {
        this.SetupPromotionBadges();
        this.SetupTimedPromotion();
        this.SetupButton();
    }

    private void SetupStoreItemCurrency() {
        this.SetupPromotionBadges();
        this.SetupSavingBadge();
        this.SetupTimedPromotion();
        this.SetupButton();
    }

    /// <summary>
    /// Shows the saving badge when the currency item provides a percentage text.
    /// </summary>
    private void SetupSavingBadge()
    {
        ItemCurrency item = this._storeItemData.ItemData as ItemCurrency;
        // Any text other than the empty string turns on every renderer under both the label and
        // the badge.
        if(item.SavingPercentageText != string.Empty)
        {
            foreach (Renderer renderer in this._lblSavingPercentage.GetComponentsInChildren<Renderer>()) 
            {
                renderer.enabled = true;
            }
            
            foreach (Renderer renderer in this._badgeSavingPercentage.GetComponentsInChildren<Renderer>())
            {
                renderer.enabled = true;
            }
            this._lblSavingPercentage.Text = item.SavingPercentageText;
        }
    }

    /// <summary>
    /// Stat modifiers show a single positive stat with an up arrow; when several are positive, the
    /// last check wins.
    /// </summary>
    private void SetupStoreItemStatsModifier() {
        this.SetupPromotionBadges();
        this.SetupTimedPromotion();
        this.SetupButton();

        ItemStatsModifier statsModifier = (ItemStatsModifier)this._storeItemData.ItemData;
        bool hasStatData = false;
        string stat = string.Empty;
        // Order matters: with Attack 3 and HitPoints 10 the card shows HitPoints 10, and
        // SkillPoints overrides all the others.
        if (statsModifier.Attack > 0) {
            this._lblStat.Text = this._statAttack;
            stat = statsModifier.Attack.ToString();
            hasStatData = true;
        }

        if (statsModifier.Stamina > 0) {
            this._lblStat.Text = this._statStamina;
            stat = statsModifier.Stamina.ToString();
            hasStatData = true;
        }

        if (statsModifier.HitPoints > 0) {
            this._lblStat.Text = this._statHp;
            stat = statsModifier.HitPoints.ToString();
            hasStatData = true;
        }

        if (statsModifier.SkillPoints > 0) {
            this._lblStat.Text = this._statSkill;
            stat = statsModifier.SkillPoints.ToString();
            hasStatData = true;
        }

        // Respec points are not displayed on the card.
        if (statsModifier.RespecPoints) {
            // not show this stat
        }

        // When no stat is positive, the stat labels and up arrow stay hidden.
        if (hasStatData) {
            this._lblStatValue.Color = this._statUpColor;
            this._lblStatValue.Text = stat;
            this._lblStat.renderer.enabled = hasStatData;
            this._lblStatValue.renderer.enabled = hasStatData;
            this._statUp.renderer.enabled = hasStatData;
        }
    }

    /// <summary>
    /// Filler items get promo badges and the gift filler graphic but no action button.
    /// </summary>
    private void SetupStoreItemFiller() {
        this.SetupPromotionBadges();
        this.SetupTimedPromotion();
        this.SetGiftFillerVisible(true);
    }

    /// <summary>
    /// Set cards decide their button from ownership of the set's equippable elements only; other
    /// elements never count as unowned.
    /// </summary>
    private void SetupStoreItemSet() {
        ItemSet itemSet = (ItemSet)this._storeItemData.ItemData;
        bool hasEquippable = false;
        bool allOwned = true;

        this._lblSetItem.renderer.enabled = true;

        // A set of an owned sword and a potion counts as fully owned; an empty set has no
        // equippables and takes the buy path.
        foreach (ItemData itens in itemSet.Elements) {
            if (ItemData.GetItemType(itens) == ItemData.ItemType.Equippable) {
                hasEquippable = true;
                if (this._playerProfile.PlayerInventory.GetItemAmount(itens) <= 0) {
                    allOwned = false;
                }
            }
        }

        // A fully owned equippable set shows the owned button and no price or compare button.
        if (hasEquippable){
            if (allOwned) {
                this._btnOwned.GetComponent<ButtonCard>().Setup();
                this._btnOwned.renderer.enabled = true;
                this._btnOwned.collider.enabled = true;
            } else {
                this.SetupPromotionBadges();
                this.SetupTimedPromotion();
                this.SetupButton();
                // The compare button has no ButtonCard, so only its renderer, collider and label
                // are switched on.
                if (this._showMoreInfoButton) {
                    this._btnCompare.renderer.enabled = true;
                    this._btnCompare.collider.enabled = true;
                    this._lblBtnCompare.renderer.enabled = true;
                }
            }
        } else {
            // Sets without equippable elements can always be bought, whatever the player holds.
            this.SetupPromotionBadges();
            this.SetupTimedPromotion();
            this.SetupButton();
            if (this._showMoreInfoButton) {
                this._btnCompare.renderer.enabled = true;
                this._btnCompare.collider.enabled = true;
                this._lblBtnCompare.renderer.enabled = true;
            }
        }
    }

    /// <summary>
    /// Picks exactly one action button: owned for a used one-time item, else IAP, else hard
    /// currency, else soft currency, else a zero-price buy.
    /// </summary>
    private void SetupButton() {
        // Only one-time consumables can switch to the owned button; other items can be bought
        // again.
        if (this._storeItemData.OneTimeConsumable && this.IsConsumed(this._storeItemData)) {
            this._btnOwned.GetComponent<ButtonCard>().Setup();
            this._btnOwned.renderer.enabled = true;
            this._btnOwned.collider.enabled = true;
        } else {
            //Reset var
            this._currencyDelta = 0;
            // Cleared so an IAP or free item leaves no shortfall from an earlier fill, letting
            // OnBuy fire EventBuy directly.
            this._currencyTypeNeeded = CurrencyType.NONE;

            // A valid IAP cost takes priority over any currency cost.
            if (this._storeItemData.IapCost.IsValid()) {
                this._btnBuyIAP.GetComponent<ButtonCard>().Setup();
                this._btnBuyIAP.renderer.enabled = true;
                this._btnBuyIAP.collider.enabled = true;
            } else if (this._storeItemData.BuyCost.HardCurrency > 0) {
                // When reached from SetupStoreItem the promo window flag was just reset to false,
                // so the regular price is shown first and Update swaps in the promo price.
                if (this.IsWithinPromoWindow) {
                    this._btnBuy.GetComponent<ButtonCard>().Setup(true, this._storeItemData.PromoBuyCost.HardCurrency, this._storeItemData.BuyCost.HardCurrency);
                } else {
                    this._btnBuy.GetComponent<ButtonCard>().Setup(true, this._storeItemData.BuyCost.HardCurrency);
                }
                this._btnBuy.renderer.enabled = true;
                this._btnBuy.collider.enabled = true;

                this.UpdateCurrencyDelta();
            } else if (this._storeItemData.BuyCost.SoftCurrency > 0) {
                if (this.IsWithinPromoWindow) {
                    this._btnBuy.GetComponent<ButtonCard>().Setup(false, this._storeItemData.PromoBuyCost.SoftCurrency, this._storeItemData.BuyCost.SoftCurrency);
                } else {
                    this._btnBuy.GetComponent<ButtonCard>().Setup(false, this._storeItemData.BuyCost.SoftCurrency);
                }
                this._btnBuy.renderer.enabled = true;
                this._btnBuy.collider.enabled = true;

                this.UpdateCurrencyDelta();
            } else {
                // Items with no IAP and no positive cost get a buy button showing 0.
                this._btnBuy.GetComponent<ButtonCard>().Setup(false, 0);
                this._btnBuy.renderer.enabled = true;
                this._btnBuy.collider.enabled = true;
            }
        }
    }

    /// <summary>
    /// Asks the player's inventory whether this store entry has already been used.
    /// </summary>
    private bool IsConsumed(StoreData storeItemData) {
        return this._playerProfile.PlayerInventory.IsItemUsed(storeItemData);
    }

    /// <summary>
    /// Computes how much currency the player lacks for the current price so OnBuy can ask for more
    /// instead of buying.
    /// </summary>
    private void UpdateCurrencyDelta() {
        this._currencyDelta = 0;
        this._currencyTypeNeeded = CurrencyType.NONE;
        if (this._storeItemData.BuyCost.HardCurrency > 0) {
            // The promo price is used only while inside the promo window.
            int cost = this.IsWithinPromoWindow ? this._storeItemData.PromoBuyCost.HardCurrency : this._storeItemData.BuyCost.HardCurrency;
            if (this._playerProfile.CurrentHardCurrency < cost) {
                // A hard cost of 120 with 80 in hand gives a delta of 40 of HardCurrency; with
                // enough currency the delta stays 0.
                this._currencyDelta = cost - this._playerProfile.CurrentHardCurrency;
                this._currencyTypeNeeded = CurrencyType.HardCurrency;
            }
        } else if (this._storeItemData.BuyCost.SoftCurrency > 0) {
            int cost = this.IsWithinPromoWindow ? this._storeItemData.PromoBuyCost.SoftCurrency : this._storeItemData.BuyCost.SoftCurrency;
            if (this._playerProfile.CurrentSoftCurrency < cost) {
                this._currencyDelta = cost - this._playerProfile.CurrentSoftCurrency;
                this._currencyTypeNeeded = CurrencyType.SoftCurrency;
            }
        }
    }

    /// <summary>
    /// Returns a prefix for the stat label and colors the value: "~ " in the down color when the
    /// equipped stat is higher, "^ " in the up color when the card's is higher; equal stats give no
    /// prefix and leave the white set by HideComponents.
    /// </summary>
    private string SetStatsArrow(float eqItemStat, float cardItemStat) {
        string arrow;
        if (eqItemStat > cardItemStat) {
            arrow = "~ ";
            this._lblStatValue.Color = this._statDownColor;
        } else if (eqItemStat < cardItemStat) {
            arrow = "^ ";
            this._lblStatValue.Color = this._statUpColor;
        } else {
            arrow = string.Empty;
        }
        return arrow;
    }

    /// <summary>
    /// Null-safe hide of the promo badge.
    /// </summary>
    void CleanaupPromotionBadges() {
        if (this._promoBadge != null) {
            this._promoBadge.SetActiveRecursively(false);
        }
    }

    /// <summary>
    /// A promo exists when either promo price is non-zero; this only records the window and flags
    /// it, and Update does the showing.
    /// </summary>
    void SetupTimedPromotion() {
        if (this._storeItemData.PromoBuyCost.SoftCurrency != 0 || this._storeItemData.PromoBuyCost.HardCurrency != 0) {
            this._promoStartDateTime = new DateTime();
            this._promoEndDateTime = new DateTime();
            // Date and time fields are joined with a space before parsing; if the end fails to
            // parse it stays at DateTime.MinValue and the window check in Update is never true.
            DateTime.TryParse(this._storeItemData.PromoStartDate + " " + this._storeItemData.PromoStartTime, out this._promoStartDateTime);
            DateTime.TryParse(this._storeItemData.PromoEndDate + " " + this._storeItemData.PromoEndTime, out this._promoEndDateTime);
            this.HasPromo = true;
            // The badge is hidden until Update finds the current time inside the window.
            this._promoBadge.SetActiveRecursively(false);
        }
    }

    /// <summary>
    /// Clears any previous badge, then shows the store entry's own badge texture if it has one.
    /// </summary>
    void SetupPromotionBadges() {
        this.CleanaupPromotionBadges();
        this.PromotionBadge(this._promoBadge, this._storeItemData.PromoBadge);
    }

    /// <summary>
    /// Needs both a badge object and a texture; the texture is set on the badge sprite's renderer
    /// material.
    /// </summary>
    void PromotionBadge(GameObject promoBadge, Texture2D storeDataPromoBadge) {
        if (promoBadge != null && storeDataPromoBadge != null) {
            this._promoBadge.SetActiveRecursively(true);
            SimpleSprite simpleSprite = promoBadge.GetComponent<SimpleSprite>();
            simpleSprite.renderer.material.mainTexture = storeDataPromoBadge;
        }
    }

    /// <summary>
    /// Fills bonus lines in order: the first call uses _lblBonus1 and every later call overwrites
    /// _lblBonus2, so a weapon with a critical bonus and vorpal shows critical first and the kill
    /// bonus second.
    /// </summary>
    void SetItemBonus(string val) {
        if (!this._firstBonus) {
            this._firstBonus = true;
            this._lblBonus1.Text = val;
            this._lblBonus1.renderer.enabled = true;
        } else {
            this._lblBonus2.Text = val;
            this._lblBonus2.renderer.enabled = true;
        }
    }

    /// <summary>
    /// Taps are ignored unless the button is visible, since hidden buttons may still have
    /// colliders; a valid tap marks the card as interacted before raising EventBuy.
    /// </summary>
    public void OnBuyIAP(ref POINTER_INFO inf) {
        if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP && this._btnBuyIAP.renderer.enabled) {
            this._interacted = true;
            if (this.EventBuy != null) {
                this.EventBuy(this._storeItemData);
            }
        }
    }

    /// <summary>
    /// With a positive shortfall the tap raises EventNotEnoughCurrency with the type and amount
    /// missing and does not mark the card as interacted.
    /// </summary>
    public void OnBuy(ref POINTER_INFO inf) {
        if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP && this._btnBuy.renderer.enabled) {
            if (this._currencyDelta > 0) {
                if (this.EventNotEnoughCurrency != null) {
                    this.EventNotEnoughCurrency(this._storeItemData, this._currencyTypeNeeded, this._currencyDelta);
                }
            } else {
                this._interacted = true;
                if (this.EventBuy != null) {
                    this.EventBuy(this._storeItemData);
                }
            }
        }
    }

    /// <summary>
    /// Opens the detail popup for the current store entry when the compare button is visible.
    /// </summary>
    public void OnCompare(ref POINTER_INFO inf) {
        if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP && this._btnCompare.renderer.enabled) {
            this._interacted = true;
            if (this.EventDetailPopup != null) {
                this.EventDetailPopup(this._storeItemData);
            }
        }
    }

    /// <summary>
    /// Raises EventEquip with the store entry's item, not _equippedItem.
    /// </summary>
    public void OnEquip(ref POINTER_INFO inf) {
        if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP && this._btnEquip.renderer.enabled) {
            this._interacted = true;
            if (this.EventEquip != null) {
                this.EventEquip(this._storeItemData.ItemData);
            }
        }
    }

    /// <summary>
    /// Runs only for promoted cards and acts on transitions: entering the window shows promo labels
    /// and prices, staying in it refreshes the timer, leaving it restores regular prices.
    /// </summary>
    private void Update() {
        if (this.HasPromo) {
            // Both ends are inclusive, and the clock is read separately for each comparison.
            if (TimeWrapper.Instance.Now(true) >= this._promoStartDateTime &&
                TimeWrapper.Instance.Now(true) <= this._promoEndDateTime) {
                    if (!this.IsWithinPromoWindow) {
                        this.IsWithinPromoWindow = true;
                        this._lblPromoTimer.gameObject.SetActiveRecursively(true);
                        this._lblLimited.renderer.enabled = true;
                        this._lblWas.renderer.enabled = true;
                        this._promoBadge.SetActiveRecursively(true);

                        // The buy button is redrawn with the promo price and the regular price,
                        // hard currency first, matching SetupButton's priority.
                        if (this._storeItemData.BuyCost.HardCurrency > 0) {
                            this._btnBuy.GetComponent<ButtonCard>().Setup(true, this._storeItemData.PromoBuyCost.HardCurrency, this._storeItemData.BuyCost.HardCurrency);
                        } else if (this._storeItemData.BuyCost.SoftCurrency > 0) {
                            this._btnBuy.GetComponent<ButtonCard>().Setup(false, this._storeItemData.PromoBuyCost.SoftCurrency, this._storeItemData.BuyCost.SoftCurrency);
                        }
                        // The shortfall is recomputed because the price the player must pay just
                        // changed.
                        this.UpdateCurrencyDelta();
                    } else {
                        // Refresh happens every frame while in the window, but only after the
                        // frame that opened it.
                        this.UpdateTimer();
                    }
            } else {
                // Leaving the window reverses everything done on entry and goes back to the
                // regular price.
                if (this.IsWithinPromoWindow) {
                    this.IsWithinPromoWindow = false;
                    this._lblPromoTimer.gameObject.SetActiveRecursively(false);
                    this._lblLimited.renderer.enabled = false;
                    this._lblWas.renderer.enabled = false;
                    this._promoBadge.SetActiveRecursively(false);

                    if (this._storeItemData.BuyCost.HardCurrency > 0) {
                        this._btnBuy.GetComponent<ButtonCard>().Setup(true, this._storeItemData.BuyCost.HardCurrency);
                    } else if (this._storeItemData.BuyCost.SoftCurrency > 0) {
                        this._btnBuy.GetComponent<ButtonCard>().Setup(false, this._storeItemData.BuyCost.SoftCurrency);
                    }
                    this.UpdateCurrencyDelta();
                }
            }
        }
    }

    /// <summary>
    /// Size comes from the background sprite, which sets the card's footprint.
    /// </summary>
    public float GetWidth() {
        return this._background.width;
    }

    public float GetHeight() {
        return this._background.height;
    }

    /// <summary>
    /// Shows the time left until the promo end, in hours once the time is long enough.
    /// </summary>
    void UpdateTimer() {
        TimeSpan ts = this._promoEndDateTime - TimeWrapper.Instance.Now(true);
        string timer;
        // With 1 day, 3 hours, 5 minutes and 9 seconds left, total hours give "27:05:09".
        if (ts.Days > 0) {
            timer = string.Format("{0:00}:{1:00}:{2:00}", (int)ts.TotalHours, ts.Minutes, ts.Seconds);
        }
        else if (ts.Hours > 0) {
            // Under a day but at least an hour, e.g. 3 hours 5 minutes 9 seconds, shows
            // "03:05:09".
            timer = string.Format("{0:00}:{1:00}:{2:00}", ts.Hours, ts.Minutes, ts.Seconds);
        }
        else {
            // Under an hour only minutes and seconds are shown, e.g. "05:09".
            timer = string.Format("{0:00}:{1:00}", ts.Minutes, ts.Seconds);
        }

        this._lblPromoTimer.Text = timer;
    }
}
