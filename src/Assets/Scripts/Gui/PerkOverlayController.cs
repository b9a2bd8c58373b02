/*
 * Drives the perk overlay: a row of perk slots mirrored from PlayerPerks.PerkSlot, plus a scroll
 * list of perk rank cards built from PerksSet. Init wires the buttons, builds one
 * PerkSlotController per slot button, fills the card list and hides the overlay. Tapping a slot
 * either starts a purchase for a locked slot or opens the overlay and marks that slot in
 * _selectedSlotIndex. Picking a card shows an equip card, and the next slot tap equips or unequips
 * that card. Every purchase reassigns the BuyHelper's single completion callback, and slot or
 * unlock changes are written to PlayerPerks and saved through GameManager.SaveImmediately.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PerkOverlayController : MonoBehaviour {
	#region Variables

	// Local variables, initialized at Init()
	private int _playerLevel;

	// Texts for currencie amounts
	private const string _hcPrefix = "<";
	/// <summary>
	/// Put in front of the unlock-all price: hard-currency costs get _hcPrefix, otherwise the
	/// soft-currency cost gets _scPrefix.
	/// </summary>
	private const string _scPrefix = ">";
	/// <summary>
	/// Label refreshed by UpdateCurrencies through GuiPlayerStats.UpdateCurrencies.
	/// </summary>
	public SpriteText _hcCurrency;

	// Slot-Simplified UI variables
	private int _selectedSlotIndex = -1;
	/// <summary>
	/// -1 means nothing is selected (overlay closed) or no slot purchase is pending. HandleSlotTap
	/// sets _lockedSlotIndex before buying, and UnlockSlot reads it once the purchase succeeds.
	/// </summary>
	private int _lockedSlotIndex = -1;

	// Interface Variables
	[TextId]
	public string _titleText;

	// Prefabs
	public GameObject _perkCardPrefab;
	public GameObject _perkCardEquipPrefab;
	public GameObject _emptyPerkMiniIcon;

	private PerkCardEquipController _perkCardEquip;
	/// <summary>
	/// Must run before Init, because InitSlots writes each slot's starting z into this array, sized
	/// to the slot buttons. HideEquipCard later restores the slots to those values.
	/// </summary>
	void Awake() {
		_originalSlotZ = new float[_perkSlotButton.Length];
		if(_xpDisplay != null)
			_originalXpDisplayZ = _xpDisplay.transform.localPosition.z;

	}

	/// <summary>
	/// The equip card is created on first use in ShowEquipCard, so it may not exist; the
	/// back-button delegate added at creation is removed here.
	/// </summary>
	void OnDestroy() {
		if(_perkCardEquip != null)
			_perkCardEquip.CardEquipBackButton.RemoveInputDelegate(HandleEquipCardClose);

	}
	/// <summary>
	/// Recomputed by SetupUnlockAllPerksButton. When true, GetUnlockedPerksAtLevelRange returns
	/// nothing.
	/// </summary>
	private bool _allUnlocked;
	public bool AllUnlocked {
		get {return _allUnlocked;}
	}

	public GameObject _perksScrollList;
	// ScrollList variable
	public UIScrollList _scrollList;
	// Slot Buttons
	public GameObject[] _perkSlotButton;
	/// <summary>
	/// Indexed in parallel with _perkSlotButton, so it needs at least as many entries; the
	/// three-argument Init can replace it.
	/// </summary>
	public PerkFrameController[] _perkSimplifiedSlotButton;
	public PackedSprite[] _perkSlotEffect;
	/// <summary>
	/// One controller per slot button, rebuilt by InitSlots; PopulateScrollList attaches equipped
	/// cards to these entries.
	/// </summary>
	private PerkSlotController[] _slotController;
	private float[] _originalSlotZ;

	public GameObject _xpDisplay;
	private float _originalXpDisplayZ;

	/// <summary>
	/// For each slot, its parent's world position shifted 0.2 on x, filled in InitSlots.
	/// </summary>
	private Vector3[] _indicatingArrowPotion;
	public GameObject _indicatingArrow;


	public GameObject _slotGroup;
	//panel to blur images
	public UIPanel _slotPanel;
	// Buttons
	public GameObject _overlay;
	public GameObject _dismissButton;
	public GameObject _unlockAllPerksButton;
	public SpriteText _unlockAllPerksPrice;
	public GameObject _titleLabel;

	// Scroll Arrows
	public GameObject _upArrow;
	public GameObject _downArrow;

	public PerksSet _perksSet;

	// Perks unlock offers
	public Offer _unlockAllOffer;
	public Offer _unlockSlot1Offer;
	public Offer _unlockSlot2Offer;

	// List variables
	private List<Perk> _perksList;
	/// <summary>
	/// Cards actually added to the scroll list, in display order; UpdateCards refreshes every one
	/// of them.
	/// </summary>
	private List<GameObject> _perkCardsList;

	// Flag to know if is on stats scene
	private bool _statsScene;

	// Variables
	private PlayerProfile _playerProfile;
	private PlayerPerks _playerPerks;
	private BuyHelper _buyHelper;

	// Offer variables
	private PerkCardController _cardControllerToBuy;

	/// <summary>
	/// Set by ShowEquipCard and cleared by HideEquipCard; BackKey and HandleSlotTap branch on it.
	/// </summary>
	private bool _showingCard;

	public AudioClip _openOverlaySfx;
	public AudioClip _backButtonSfx;
	public AudioClip _equipButtonSfx;
	public AudioClip _slotButtonSfx;
	public AudioClip _unequipButtonSfx;

	/// <summary>
	/// Each is invoked only after a null check, so listeners are optional.
	/// </summary>
	public Action EventOverlayShow;
	public Action EventOverlayDismiss;
	public Action EventUpdateCurrencies;

	public bool ShowingCard { get { return _showingCard; } }
	public PerksSet PerksSet { get { return _perksSet; } }

	#endregion

	#region Setup methods

	/// <summary>
	/// Swaps in the caller's simplified slot icons before the shared setup, so InitSlots binds
	/// those instead of the inspector array.
	/// </summary>
	public void Init(PlayerProfile playerProfile, bool statsScene, PerkFrameController[] perkSimplifiedSlots) {
		_perkSimplifiedSlotButton = perkSimplifiedSlots;
		Init(playerProfile, statsScene);

	}
	/// <summary>
	/// Order matters: the profile fields come first because InitSlots and PopulateScrollList read
	/// them. InitSlots must run before PopulateScrollList, which attaches cards to the slot
	/// controllers. SetupUnlockAllPerksButton needs the _perksList that PopulateScrollList builds.
	/// </summary>
	public void Init(PlayerProfile playerProfile, bool statsScene) {
		// Initiate variables
		_playerPerks = playerProfile.PlayerPerks;
		_playerLevel = playerProfile.CurrentLevel;
		_playerProfile = playerProfile;
		_statsScene = statsScene;

		// Only logs; setup carries on with the same number of buttons.
		if(_playerPerks.PerkSlot.Length < _perkSlotButton.Length) {
			Debug.LogError("PerkOverlay Error: Too much perks slot buttons");
		}

		// Get Buy Helper
		_buyHelper = BuyHelperFactory.Instance.Create(BuyHelper.ScreenID.CombatPrepare);

		// Get ScrollList
		_scrollList = _perksScrollList.GetComponent<UIScrollList>();

		// Setup dismiss
		_dismissButton.GetComponent<UIButton>().AddInputDelegate(DismissOverlay);

		// Setup title
		_titleLabel.GetComponent<SpriteText>().Text = LocaleManager.GetString(_titleText);

		// Initiate slots with empty perks
		InitSlots();

		// Populate perks scroll list
		PopulateScrollList();

		// Setup buy all button
		_unlockAllPerksButton.GetComponent<UIButton>().AddInputDelegate(BuyUnlockAllPerks);
		// Uses _perksList, so it must follow PopulateScrollList.
		SetupUnlockAllPerksButton();



		// Hide scroll list and overlay
		_slotGroup.SetActiveRecursively(false);
		_overlay.SetActiveRecursively(false);
	}

	#endregion

	#region Getters / Setters
	/// <summary>
	/// slotIndex must be between 0 and the slot button count minus one.
	/// </summary>
	public Perk GetSlotPerk(int slotIndex) {
		return _slotController[slotIndex].Perk;
	}

	/// <summary>
	/// Returns a new array each call, in slot order.
	/// </summary>
	public Perk[] GetSlotPerks() {
		Perk[] slotsPerks = new Perk[_slotController.Length];
		for(int i=0; i<_slotController.Length; i++) {
			slotsPerks[i] = _slotController[i].Perk;
		}
		return slotsPerks;
	}
	#endregion

	#region Updater methods
	/// <summary>
	/// At scroll position 0 or below, the down arrow is hidden. At 1 or above, the up arrow is
	/// hidden. Anywhere in between, both are shown.
	/// </summary>
	void Update() {
		if(_scrollList.ScrollPosition <= 0.0f) {
			_downArrow.renderer.enabled = false;
		} else if(_scrollList.ScrollPosition >= 1.0f) {
			_upArrow.renderer.enabled = false;
		} else {
			_upArrow.renderer.enabled = true;
			_downArrow.renderer.enabled = true;
		}
	}
	#endregion

	/// <summary>
	/// Refreshes the hard-currency label first, then lets listeners update their own displays.
	/// </summary>
	public void UpdateCurrencies() {
		GuiPlayerStats.UpdateCurrencies(_playerProfile, null, _hcCurrency, true);
		if(EventUpdateCurrencies != null)
			EventUpdateCurrencies();
	}

	#region CardBoard methods
	/// <summary>
	/// Slots saved as locked or none get placeholder perks here. Slots holding a perk type are left
	/// for PopulateScrollList to fill with the matching card.
	/// </summary>
	public void InitSlots() {
		// Initiate slots
		_slotController = new PerkSlotController[_perkSlotButton.Length];
		for(int i=0; i<_slotController.Length; i++) {
			_slotController[i] = new PerkSlotController();
		}

		// Initialize all slots as empty
		_indicatingArrowPotion = new Vector3[_perkSlotButton.Length];
		for(int i=0; i<_perkSlotButton.Length; i++) {
			_slotController[i].FrameController = _perkSlotButton[i].GetComponent<PerkFrameController>();
			_slotController[i].SimplifiedIconController = _perkSimplifiedSlotButton[i];
			_slotController[i].CardController = null;
			_slotController[i].EffectSlot = _perkSlotEffect[i];
			_slotController[i].DisableEffect();
			// Parent position of the slot, nudged 0.2 to the right.
			_indicatingArrowPotion[i] = _perkSlotButton[i].transform.parent.position;
			_indicatingArrowPotion[i].x += 0.2f;
			SetSlotPrice(_slotController[i].FrameController, i);

			_perkSlotButton[i].GetComponentInChildren<UIButton>().AddInputDelegate(HandleSlotTap);
			// The slot index is stored in the button's data so HandleSlotTap can cast
			// inf.targetObj.Data back to the index.
			_perkSlotButton[i].GetComponentInChildren<UIButton>().data = (object) i;

			if(_perkSimplifiedSlotButton[i] != null) {
				SetSlotPrice(_perkSimplifiedSlotButton[i], i);
				_perkSimplifiedSlotButton[i].GetComponentInChildren<UIButton>().AddInputDelegate(HandleSlotTap);
				_perkSimplifiedSlotButton[i].GetComponentInChildren<UIButton>().data = (object) i;
			}
			// Show locked and empty slots
			if (_playerPerks.PerkSlot[i] == PerkSlotType.locked) {
				_slotController[i].ChangeToPerk(_perksSet.PerkLocked);
				_slotController[i].Enable();
				_slotController[i].FrameController.MakeLocked();
				_slotController[i].SimplifiedIconController.MakeLocked();

			} else if(_playerPerks.PerkSlot[i] == PerkSlotType.none) {
				_slotController[i].ChangeToPerk(_perksSet.PerkEmpty);
				_slotController[i].Enable();
				_slotController[i].FrameController.MakeNormal();
				_slotController[i].SimplifiedIconController.MakeNormal();
			}
			// Original z recorded so HideEquipCard can undo the 1.33 z set by ShowEquipCard.
			_originalSlotZ[i] = _perkSlotButton[i].transform.parent.localPosition.z;
		}
	}

	/// <summary>
	/// Returns one object per slot button, in order. An equipped slot gives its perk icon; an empty
	/// slot gives a newly created GameObject with a PackedSprite; a locked slot gives the
	/// _emptyPerkMiniIcon reference itself. For example, slots [Leech, none, locked] give [Leech
	/// icon, new dummy, _emptyPerkMiniIcon]. The caller receives ownership of the new dummy
	/// objects.
	/// </summary>
	public GameObject[] GetActivePerkIcons() {
		System.Collections.ArrayList perkIconsActive = new System.Collections.ArrayList();
		for(int i=0; i< _perkSlotButton.Length; i++) {
			if(_playerPerks.PerkSlot[i] != PerkSlotType.none && _playerPerks.PerkSlot[i] != PerkSlotType.locked) {
				perkIconsActive.Add(_slotController[i].GetPerkIcon());
			}else if(_playerPerks.PerkSlot[i] == PerkSlotType.none) {
				GameObject dummySprite =  new GameObject();
				dummySprite.AddComponent<PackedSprite>();
				perkIconsActive.Add(dummySprite);
			}else if(_playerPerks.PerkSlot[i] == PerkSlotType.locked) {
				GameObject emptyIcon = _emptyPerkMiniIcon;
				perkIconsActive.Add(emptyIcon);
			}
		}
		return (GameObject[])perkIconsActive.ToArray(typeof(GameObject));
	}

	/// <summary>
	/// Gives every rank a back reference to its perk; PopulateScrollList does this before SetRank.
	/// </summary>
	void SetPerkRankParents(Perk perkToSet) {
		foreach(RankData r in perkToSet.Ranks) {
			r.ParentPerk = perkToSet;
		}
	}
	/* Fills the scrollList with the prefabs of all existing
	 * perk types of the current player level
	 */
	public void PopulateScrollList() {
		// Initiate lists
		_perksList = new List<Perk>();
		_perkCardsList = new List<GameObject>();
		List<GameObject> unlockedPerkCardsList = new List<GameObject>();

		// Generate Perk list for every existing perk
		// Set the appropriate level

		_perksList.Add(_perksSet.PerkLeech);
		_perksList.Add(_perksSet.PerkBleed);
		_perksList.Add(_perksSet.PerkSpecialCharge);
		_perksList.Add(_perksSet.PerkSpecialDamage);
		_perksList.Add(_perksSet.PerkResurrection);
		_perksList.Add(_perksSet.PerkComboDamage);
		_perksList.Add(_perksSet.PerkPotionUpgrade);
		_perksList.Add(_perksSet.PerkBaseXpReward);
		_perksList.Add(_perksSet.PerkCrowdReward);
		_perksList.Add(_perksSet.PerkGloriousDodgeUpgrade);

		foreach(Perk p in _perksList) {
			SetPerkRankParents(p);	// This is to avoid bad referencing on the method below
			// The current rank comes from the player level together with the forced unlock level
			// stored for this perk type, indexed by (int)Type.
			p.SetRank(_playerLevel,_playerPerks.PerkLevelForcedUnlock[(int)p.Type]);
			// Ranks below the current rank get no card. Rank 0 always gets one; higher ranks get
			// one only when RankUnlocked. For example, with Rank -1 and three ranks, index 0
			// always yields a card and indexes 1 and 2 only if unlocked; all of them are then
			// marked locked.
			for(int i = 0; i < p.Ranks.Length; i++) {
				if(i >= p.Rank) {
					if(p.RankUnlocked(i) || i==0) {
						// Initiate prefab
						GameObject perkCard = Instantiate(_perkCardPrefab) as GameObject;
						PerkCardController cardController = perkCard.GetComponent<PerkCardController>();
						// Callbacks
						cardController.Init(p, i);
						cardController.EventPerkSelected = PerkSelected;
						cardController.EventUnlockRank = BuyUnlockRank;
						cardController.PerkFrameController.Frame.Hide(true);
						cardController.PerkFrameController.UsedInCard = true;
						// Set all icons as normal
						unlockedPerkCardsList.Add(perkCard);
						cardController.SetNormal();
						// Set locked card if it's not current rank
						if(p.Rank < 0 || i>p.Rank) {
							cardController.SetLocked();
						} else {
							// Find for the card to show usage state
							for(int j=0; j < _slotController.Length; j++) {
								// Update slot and card controller if it already exists
								if(_playerPerks.PerkSlot[j] == p.Type) {
									_slotController[j].ChangeToPerk(p,i);
									_slotController[j].Enable();
									_slotController[j].CardController = cardController;
									_slotController[j].CardController.SetActive();
									// The frame was hidden at creation and is shown only on cards
									// equipped in a slot.
									cardController.PerkFrameController.Frame.Hide(false);
									break;
								}
							}
						}
					}
				}
			}
		}

		// Keeps the cards at or above their perk's current rank and sorts them by Order()
		// ascending, so the list can interleave perks instead of grouping them.
		IEnumerable<GameObject> cardsSortedByLevel =
			from i in unlockedPerkCardsList
				where i.GetComponent<PerkCardController>().Rank>=i.GetComponent<PerkCardController>().Perk.Rank
				orderby i.GetComponent<PerkCardController>().Order() ascending
				select i;

		_perkCardsList.AddRange(cardsSortedByLevel);

		foreach(GameObject obj in _perkCardsList)
			_scrollList.AddItem(obj);
	}

	/// <summary>
	/// Rebuilds the cards from the current ranks after UnlockAllPerks, and hides the unlock-all
	/// button.
	/// </summary>
	private void RepopulateScrollList() {
		_scrollList.ClearList(true);
		_unlockAllPerksButton.SetActiveRecursively(false);
		PopulateScrollList();
	}

	#endregion

	#region Locked cards methods
	// Setup the texts and checks if is all unlocked
	private void SetupUnlockAllPerksButton() {
		// Setup price
		if(_unlockAllOffer.StoreDataInfo.BuyCost.HardCurrency>0) {
			// Hard currency wins when its cost is positive; otherwise the soft-currency cost is
			// shown.
			_unlockAllPerksPrice.Text = _hcPrefix + _unlockAllOffer.StoreDataInfo.BuyCost.HardCurrency;
		} else {
			_unlockAllPerksPrice.Text = _scPrefix + _unlockAllOffer.StoreDataInfo.BuyCost.SoftCurrency;
		}

		// Check if all perks are unlocked
		_allUnlocked = true;
		foreach(Perk p in _perksList) {
			// A perk counts as fully unlocked when its forced unlock level is at least its last
			// rank index. For example, a perk with 3 ranks needs a forced unlock level of 2.
			if(_playerPerks.PerkLevelForcedUnlock[(int)p.Type] < p.Ranks.Length - 1) {
				_allUnlocked = false;
				break;
			}
		}
		// Show / Hide the buy all button
		if(_allUnlocked) {
			_unlockAllPerksButton.gameObject.SetActiveRecursively(false);
		}
	}
	#endregion

	#region Card selection

	/// <summary>
	/// The selected slot's card gets the selected look and other equipped cards get the active
	/// look; slots without a card are skipped.
	/// </summary>
	private void UpdateSlotPerkCards() {
		for(int i = 0; i < _slotController.Length; i++) {
			if(_slotController[i].CardController != null) {
				if(i == _selectedSlotIndex) {
					_slotController[i].CardController.SetSelected();
				} else {
					_slotController[i].CardController.SetActive();
				}
			}
		}
	}

	/// <summary>
	/// Requires _selectedSlotIndex to be a valid slot, not -1.
	/// </summary>
	private void UpdateHightlightedPerkCard() {
		if(_slotController[_selectedSlotIndex].CardController != null) {
			_slotController[_selectedSlotIndex].CardController.SetSelected();
		}
	}

	// On selecting a card
	private void PerkSelected(PerkCardController perkCardController) {
		// The frame button state decides the action: enabled shows the equip card, disabled
		// removes the card from its slot.
		if (perkCardController.PerkFrameController.ButtonEnabled) {
			// Show info
			ShowEquipCard(perkCardController);
		} else {
			// Unequip perk directly
			Unequip(perkCardController);
		}
	}

	/// <summary>
	/// A tap on the equip card's back button retracts the slot effects and hides the card.
	/// </summary>
	private void HandleEquipCardClose(ref POINTER_INFO inf) {
		if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP) {
			DismissSlots();
			HideEquipCard();
		}
	}

	//Show tooltip for the selected perk card
	private void ShowEquipCard(PerkCardController perkCardController) {
		// Brings the slot effects in first. Then it creates the equip card once and reuses it on
		// later calls, hooking the back button only at creation. While the card is shown, the
		// slots and the XP display move to z 1.33. The sound plays even when the prefab is
		// missing.
		BringInSlots();
		if(_perkCardEquip != null) {
			_perkCardEquip.gameObject.SetActiveRecursively(true);
		} else {
			if(_perkCardEquipPrefab != null) {

				GameObject prefabPerkCardEquip = (GameObject) Instantiate(_perkCardEquipPrefab);
				if(prefabPerkCardEquip) {
					_perkCardEquip = prefabPerkCardEquip.GetComponent<PerkCardEquipController>();
					_perkCardEquip.CardEquipBackButton.AddInputDelegate(HandleEquipCardClose);
				}
			}
		}

		if(_perkCardEquip != null) {
			// Set perk on card info
			_perkCardEquip.SetPerk(perkCardController);

			for(int i=0; i < _perkSlotButton.Length; i++) {
				_perkSlotButton[i].transform.parent.localPosition = new Vector3(_perkSlotButton[i].transform.parent.localPosition.x, _perkSlotButton[i].transform.parent.localPosition.y, 1.33f);
			}
			if(_xpDisplay != null) {
				_xpDisplay.transform.localPosition = new Vector3(_xpDisplay.transform.localPosition.x, _xpDisplay.transform.localPosition.y, 1.33f);
			}
			_showingCard = true;
		} else {
			Debug.LogError("Missing Equip Card Prefab.");
		}
		SoundManager.Instance.PlaySoundEffect(_equipButtonSfx);
	}

	//Hides just the tooltip
	private void HideEquipCard() {
		// Does nothing if the equip card was never created.
		if(_perkCardEquip != null) {
			for(int i=0; i < _perkSlotButton.Length; i++) {
				_perkSlotButton[i].transform.parent.localPosition = new Vector3(
					_perkSlotButton[i].transform.parent.localPosition.x,
					_perkSlotButton[i].transform.parent.localPosition.y,
					_originalSlotZ[i]);
			}
			if(_xpDisplay != null) {
				_xpDisplay.transform.localPosition = new Vector3(_xpDisplay.transform.localPosition.x, _xpDisplay.transform.localPosition.y, _originalXpDisplayZ);
			}
			_perkCardEquip.gameObject.SetActiveRecursively(false);
			_showingCard = false;
		}
	}

	//Brings slots with animation
	public void BringInSlots() {
		for(int j=0; j<_slotController.Length; j++) {
			// Keeps j within the saved slot array; locked slots get no effect.
			if(j < _playerPerks.PerkSlot.GetLength(0)) {
				if(_playerPerks.PerkSlot[j] != PerkSlotType.locked) {
					_slotController[j].EnableEffect();
				}
			}
		}

		if(_slotPanel != null) {
			_slotPanel.BringIn();
		}
	}

	//Dismisses slots with an animation and deletes all of them
	public void DismissSlots() {
		for(int j=0; j<_slotController.Length; j++) {
			_slotController[j].DisableEffect();
		}
		if(_slotPanel != null) {
			_slotPanel.Dismiss();
		}
	}

	//Just the group of Slots itself
	public void ShowPerkSlotGroup() {
		_slotGroup.SetActiveRecursively(true);
	}

	//Unsets just the group of slots
	public void HidePerkSlotGroup() {

		_slotGroup.SetActiveRecursively(false);
	}

	public void UpdateCards() {
		foreach(GameObject o in _perkCardsList) {
			PerkCardController c = o.GetComponent<PerkCardController>();
			c.Refresh();
		}
	}

	//Returns a list of all the perks unlocked, regardless of the level
	public List<RankData> GetUnlockedPerks() {
		List<RankData> unlocked = new List<RankData>();
		foreach(Perk p in _perksList) {
			if(p.Rank < p.Ranks.Length-1) {
				foreach(RankData r in p.Ranks) {
					unlocked.Add(r);
				}
			}
		}
		return unlocked;
	}

	//Retrieves a perk of a given mode, if it exists
	public Perk GetPerkOfType(PerkSlotType type) {
		// Linear search; returns the first perk of that type, or null.
		foreach(Perk p in _perksList) {
			if(type == p.Type) {
				return p;
			}
		}
		return null;
	}

	//Returns all perks that will be unlocked between the arguments
	public List<RankData> GetUnlockedPerksAtLevelRange(
		int initialPlayerLevel,
		int finalPlayerLevel
	) {
		// The range excludes the lower level and includes the upper one. For example, with levels
		// 4 and 6, ranks unlocking at 5 and 6 are kept and 4 is not. The result is empty whenever
		// _allUnlocked is true.
		List<RankData> perks = GetUnlockedPerks();
		List<RankData> intervalPerks = new List<RankData>();
		foreach(RankData r in perks) {
			if(
				r.UnlockRankAt > initialPlayerLevel &&
				r.UnlockRankAt <= finalPlayerLevel &&
				!_allUnlocked
			)
				intervalPerks.Add(r);
		}
		return intervalPerks;
	}

	//Returns a list of every unlockLevel for every perk ranking
	public List<int> GetUnlockLevelsList() {
		List<int> list = new List<int>();
		foreach(Perk p in _perksList) {
			if(p.Rank < p.Ranks.Length-1) {
				foreach(RankData r in p.Ranks) {
					list.Add(r.UnlockRankAt);
				}
			}
		}
		return list;
	}

	//Unlocks every perk card, to be used after a successful purchase
	public void UnlockAllPerks() {
		// Raises each perk's forced unlock level to its last rank index, then rebuilds the cards
		// and saves.
		foreach(Perk p in _perksList) {
			_playerPerks.PerkLevelForcedUnlock[(int)p.Type] = p.Ranks.Length-1;
			p.UnlockAllRanks();
		}
		RepopulateScrollList();

		// Make a reference to save asap in new game something
		GameManager.Instance.SaveImmediately();
	}

	/// <summary>
	/// Saves before changing the perk. It relies on _cardControllerToBuy, set by BuyUnlockRank.
	/// After the refresh, PerkSelected reopens the equip card or unequips, depending on the button
	/// state.
	/// </summary>
	public void UnlockRank(Perk perk, int rank) {
		// Save immediately
		_playerPerks.PerkLevelForcedUnlock[(int)perk.Type] = rank;
		GameManager.Instance.SaveImmediately();

		perk.UnlockRank(rank);

		UpdateCards();

		_cardControllerToBuy.Refresh();
		PerkSelected(_cardControllerToBuy);
	}

	// Setup the bought slot
	public void UnlockSlot() {
		// Build up the slot to empty state
		_slotController[_lockedSlotIndex].ChangeToPerk(_perksSet.PerkEmpty);
		_playerPerks.PerkSlot[_lockedSlotIndex] = PerkSlotType.none;

		// Avoid player to close the game and not have the slots saved
		GameManager.Instance.SaveImmediately();
	}
	#endregion

	#region Price management
	//Sets the price of a specific Slot
	public void SetSlotPrice(PerkFrameController slot, int slotIndex) {
		// Slot 0 gets no price, slots 1 and 2 take their offer costs, and any other index only
		// logs a warning.
		Offer priceOffer;
		switch(slotIndex) {
			case 0:
				break;
			case 1:
				priceOffer = _unlockSlot1Offer;
				slot.SetPrice(priceOffer.StoreDataInfo.BuyCost);
				break;
			case 2:
				priceOffer = _unlockSlot2Offer;
				slot.SetPrice(priceOffer.StoreDataInfo.BuyCost);
				break;
			default:
				Debug.LogWarning("Trying to set price to a slot that doesn't exist!");
				break;
		}
	}
	#endregion

	#region Red Circle

	/// <summary>
	/// Toggles the tap-here thumb icons, recognised by the "text_TapHere" name, on the simplified
	/// slots.
	/// </summary>
	private void SetSimplifiedSlotRedCircle(bool active) {
		for(int i = 0; i < _perkSimplifiedSlotButton.Count(); i++) {
			if(_perkSimplifiedSlotButton[i].PerkThumbIcon != null
				&& _perkSimplifiedSlotButton[i].PerkThumbIcon.name.Contains("text_TapHere"))
			{
				_perkSimplifiedSlotButton[i].PerkThumbIcon.gameObject.SetActiveRecursively(active);
			}
		}
	}

	/// <summary>
	/// Hides the same tap-here icons on the full slot buttons.
	/// </summary>
	private void SetNormalSlotRedCircle(bool active) {
		for(int slotPosition = 0; slotPosition < _perkSlotButton.Count(); slotPosition++) {
			PerkFrameController perkFC = _perkSlotButton[slotPosition].GetComponent<PerkFrameController>();
			if(perkFC.PerkThumbIcon != null && perkFC.PerkThumbIcon.name.Contains("text_TapHere")) {
				perkFC.PerkThumbIcon.gameObject.SetActiveRecursively(false);
			}
		}
	}

	/// <summary>
	/// When true, the hint shows only on the simplified slots; when false, it is hidden everywhere.
	/// </summary>
	private void ActivateRedCircle(bool active) {
		if(active) {
			SetSimplifiedSlotRedCircle(true);
			SetNormalSlotRedCircle(false);
		} else {
			SetSimplifiedSlotRedCircle(false);
			SetNormalSlotRedCircle(false);
		}
	}

	#endregion


	#region Input Delegates

	private void HandleSlotTap(ref POINTER_INFO inf) {
		if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP) {
			// Index stored in the button data by InitSlots; anything outside the slot range is
			// ignored.
			int slotPosition = (int)inf.targetObj.Data;
			if (slotPosition >=0 && slotPosition < _perkSlotButton.Length) {
				// Unlock locked slots actually
				if(_slotController[slotPosition].FrameController != null
					&& _slotController[slotPosition].FrameController.Perk != null
					&& _slotController[slotPosition].FrameController.Perk.Type == PerkSlotType.locked) {
					// Records the slot and points the BuyHelper's single callback at BuySlotResult
					// before buying, so the result reaches the right handler.
					_lockedSlotIndex = slotPosition;
					_buyHelper.EventBuyProcessCompleted = BuySlotResult;
					// Dismiss overlay if it's opened
					if(_showingCard) {
						DismissSlots();
						HideEquipCard();
					}
					// Buy slot
					BuyUnlockSlot(slotPosition);
				} else {
					// Show perk cards if it's first time clicking a slot
					if(_selectedSlotIndex == -1) {
						SoundManager.Instance.PlaySoundEffect(_openOverlaySfx);
						_overlay.SetActiveRecursively(true);
						_overlay.GetComponent<PerkOverlayController>()._scrollList.PositionItems();
						if(_statsScene) {
							_slotGroup.SetActiveRecursively(true);
						}
						if(EventOverlayShow != null)
							EventOverlayShow();

						SetupUnlockAllPerksButton();
						UpdateCurrencies();
					} else {
						// Else, enable previous perk frame controller
						_slotController[_selectedSlotIndex].Enable();
					}

					// Marks selected slot position
					_selectedSlotIndex = slotPosition;
					// Disables current perk frame controller (and marks as slot selected)
					_slotController[_selectedSlotIndex].Disable();

					// Update slot perk cards states
					UpdateSlotPerkCards();

					// If the slot already have a perk, scroll to it
					if(_slotController[_selectedSlotIndex].FrameController != null
						&& _slotController[_selectedSlotIndex].FrameController.Perk != null
						&& _slotController[_selectedSlotIndex].FrameController.Perk.Type != PerkSlotType.none) {
						// A slot holding a perk is expected to have a card controller, so the list
						// can scroll to that card.
						UIListItemContainer item = _slotController[_selectedSlotIndex].CardController.gameObject.GetComponent<UIListItemContainer>();
						_scrollList.ScrollToItem(item, 0f);
					}

					// Dismiss show card if it's opened
					if (_showingCard && _perkCardEquip != null) {
						if (_perkCardEquip.PerkCardController.PerkFrameController.ButtonEnabled) {
							// Equip perk directly
							Equip(_perkCardEquip.PerkCardController);
						} else {
							// Unequip perk directly
							Unequip(_perkCardEquip.PerkCardController);
						}
						DismissSlots();
						UpdateSlotPerkCards();
						HideEquipCard();
					}

					// Refresh slots
					RefreshSlots();
				}
			}
		}
	}

	/// <summary>
	/// Resets only the locked and empty slots; slots with equipped perks keep their state. The
	/// simplified tap-here hint shows only while the overlay is inactive.
	/// </summary>
	void RefreshSlots() {
		for(int i=0; i < _perkSlotButton.Length; i++) {
			if(_slotController[i] != null) {
				if(_playerPerks.PerkSlot[i] == PerkSlotType.locked) {
					_slotController[i].ChangeToPerk(_perksSet.PerkLocked);
					_slotController[i].Enable();
					_slotController[i].FrameController.MakeLocked();
					_slotController[i].SimplifiedIconController.MakeLocked();

				} else if(_playerPerks.PerkSlot[i] == PerkSlotType.none) {
					_slotController[i].ChangeToPerk(_perksSet.PerkEmpty);
					_slotController[i].Enable();
					_slotController[i].FrameController.MakeNormal();
					_slotController[i].SimplifiedIconController.MakeNormal();
				}
			}
		}
		ActivateRedCircle(!_overlay.active);
	}

	// Change perk card to active state from normal state
	private void Equip(PerkCardController perkCardController) {
		// No need to look for card, there's the reference
		if(_slotController[_selectedSlotIndex].CardController!=null) {
			_slotController[_selectedSlotIndex].CardController.SetNormal();
		}
		// Assign bew slot perk (graphic and real)
		_slotController[_selectedSlotIndex].CardController = perkCardController;
		_slotController[_selectedSlotIndex].ChangeToPerk(perkCardController.Perk);
		_playerPerks.PerkSlot[_selectedSlotIndex] = perkCardController.Perk.Type;
		_slotController[_selectedSlotIndex].FrameController.Frame.gameObject.active = true;
		SoundManager.Instance.PlaySoundEffect(_slotButtonSfx);
	}

	// Change perk card to active state from selected state
	private void Unequip(PerkCardController perkCardController) {
		// Search for the perk card into current slots
		for(int i=0; i < _slotController.Length; i++) {
			if(_slotController[i].CardController!=null
			   && _slotController[i].CardController == perkCardController) {
				_slotController[i].CardController.SetNormal();
				_slotController[i].CardController = null;
				_slotController[i].ChangeToPerk(null);
				_playerPerks.PerkSlot[i] = PerkSlotType.none;
				RefreshSlots();
				SoundManager.Instance.PlaySoundEffect(_unequipButtonSfx);
				break;
			}
		}
	}

	/// <summary>
	/// Builds a fake tap so the back key runs the same handlers as the on-screen buttons.
	/// </summary>
	public void BackKey() {
		POINTER_INFO inf = new POINTER_INFO();
		inf.evt = POINTER_INFO.INPUT_EVENT.TAP;
		if(!ShowingCard) {
			DismissOverlay(ref inf);
		} else {
				HandleEquipCardClose(ref inf);
		}
	}

	// Dismisses any bit of GUI active
	private void DismissOverlay(ref POINTER_INFO inf) {
		if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP) {
			// Enable again last slot (Important if we are coming from complete overlay)
			_slotController[_selectedSlotIndex].Enable();
			// Back to non-selected status
			_selectedSlotIndex = -1;
			// In all cases, exit would undo anything
			_overlay.SetActiveRecursively(false);
			if(_statsScene) {
				_slotGroup.SetActiveRecursively(false);
			}
			SoundManager.Instance.PlaySoundEffect(_backButtonSfx);

			if(GameManager.Instance)
			{
				GameManager.Instance.SaveImmediately();
			}

			// The hint is re-shown only when a dismiss listener is attached.
			if(EventOverlayDismiss != null) {
				EventOverlayDismiss();
				ActivateRedCircle(true);
			}
		}
	}

	private void BuyUnlockAllPerks(ref POINTER_INFO inf) {
		if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP) {
			// The callback must be assigned before BuyItem, since the BuyHelper holds only one.
			_buyHelper.EventBuyProcessCompleted = BuyUnlockAllPerksResult;
			_buyHelper.BuyItem(_unlockAllOffer.StoreDataInfo);
		}
	}

	private void BuyUnlockRank(PerkCardController cardController) {
		_cardControllerToBuy = cardController;
		_buyHelper.EventBuyProcessCompleted = BuyUnlockRankResult;
		// The card's Rank indexes Ranks for the store item; the card is kept for UnlockRank.
		_buyHelper.BuyItem(cardController.Perk.Ranks[cardController.Rank].StoreData);
	}

	// This gets called when the Buy Perks Offer gets any result
	private void BuyUnlockAllPerksResult(StoreData storeData, BuyHelper.BuyResult result) {
		switch(result) {
			case BuyHelper.BuyResult.Success:
				UnlockAllPerks();
				break;
			default:
				break;
		}
		UpdateCurrencies();
	}

	// This gets called when the Buy Slot Offer gets any result
	private void BuySlotResult(StoreData storeData, BuyHelper.BuyResult result) {
		switch(result) {
			case BuyHelper.BuyResult.Success:
				// Make empty the bought slot
				int i;
				// The slot offer's id picks the index: the slot-1 offer gives 1, and any other id
				// gives 2. UnlockSlot itself uses _lockedSlotIndex.
				if(storeData.Id == _unlockSlot1Offer.StoreDataInfo.Id) {
					i = 1;
				} else {
					i = 2;
				}
				_slotController[i].FrameController.MakeNormal();
				_perkSimplifiedSlotButton[i].MakeNormal();
				UnlockSlot();
				RefreshSlots();
				break;
			default:
				break;
		}
		UpdateCurrencies();
	}

	// When the buy perk rank process ends
	private void BuyUnlockRankResult(StoreData storeData, BuyHelper.BuyResult result) {
		// Only success acts; UnlockRank then saves and refreshes the cards.
		switch(result) {
			case BuyHelper.BuyResult.Success:
				UnlockRank(_cardControllerToBuy.Perk, _cardControllerToBuy.Rank);
				break;
			default:
				break;
		}
	}

	#endregion

	#region InAppPurchase calls
	public void BuyUnlockSlot(int slotIndex) {
		// Only slots 1 and 2 can be bought; any other index logs a warning.
		switch(slotIndex) {
			case 1:
				_buyHelper.BuyItem(_unlockSlot1Offer.StoreDataInfo);
				break;
			case 2:
				_buyHelper.BuyItem(_unlockSlot2Offer.StoreDataInfo);
				break;
			default:
				Debug.LogWarning("Trying to unlock a slot that can't be bought!");
				break;
		}
	}
	#endregion

	#region TutorialMethods

	/// <summary>
	/// Opens the overlay like a first slot tap but without sound, always selecting slot 0. If slot
	/// 0 holds a perk, it must have a card controller to scroll to.
	/// </summary>
	public void ShowOverlay() {
		_overlay.SetActiveRecursively(true);
		_overlay.GetComponent<PerkOverlayController>()._scrollList.PositionItems();
		if(_statsScene) {
			_slotGroup.SetActiveRecursively(true);
		}
		if(EventOverlayShow != null)
			EventOverlayShow();

		_selectedSlotIndex = 0;
		_slotController[_selectedSlotIndex].Disable();
		UpdateSlotPerkCards();
		if(_slotController[_selectedSlotIndex].FrameController.Perk.Type != PerkSlotType.none) {
			UIListItemContainer item = _slotController[_selectedSlotIndex].CardController.gameObject.GetComponent<UIListItemContainer>();
			_scrollList.ScrollToItem(item, 0f);
		}
		SetupUnlockAllPerksButton();
		UpdateCurrencies();
		RefreshSlots();
	}
	#endregion
}
