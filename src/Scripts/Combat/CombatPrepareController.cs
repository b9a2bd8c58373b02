using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// The fight's prepare screen (on the "CombatPrepare" object), shown after the intro cinematic:
/// the enemy's info and threat, Fight, Back, Get more potions, the life bars toggle and the
/// upgrade suggestion on the player's model. Potions may be drunk while it is up.
/// </summary>
public class CombatPrepareController : MonoBehaviour
{
	public UIPanel _panel;
	public UIButton _fightButton;
	public UIButton _backButton;
	public UIButton _getMorePotionsButton;
	public UIButton _lifeBarsButton;
	public SpriteText _potionsLabel;
	public EnemyInfoUI _enemyInfo;

	// upgrade suggestion (optional): the button over the player's model and the store card it opens
	public UpgradeButtonController _upgradeButton;
	public ItemCardController _storeCard;
	public AnimationClip _showCardAnim;
	public AnimationClip _hideCardAnim;

	// seconds between the end of the intro cinematic and the screen
	public float _showDelay = 1f;

	public Action EventFightButtonDown;
	public Action EventBackDown;
	public Action EventGetMorePotionsDown;
	public Action<bool> EventShowLifeBars;
	public Action<StoreData> EventBuyItem;
	public Action<StoreData, ItemCardController.CurrencyType, float> EventNoCurrency;

	private PlayerProfile _playerProfile;
	private EnemyData _enemyData;
	private bool _firstPlay;
	private bool _secondTutorialFirstTime;

	private bool _preparing;
	private bool _panelShown;
	/// <summary>
	/// Life bars start visible, and Fight turns them back on if the player hid them.
	/// </summary>
	private bool _lifeBarsVisible = true;
	private bool _upgradeReady;

	public bool SecondTutorialFirstTime
	{
		get { return _secondTutorialFirstTime; }
		set { _secondTutorialFirstTime = value; }
	}

	public float ShowDelay
	{
		get { return _showDelay; }
	}

	public ThreatLevelData EnemyThreatData
	{
		get
		{
			if (_enemyInfo != null)
			{
				return _enemyInfo.Threat;
			}
			return null;
		}
	}

	void Awake()
	{
		// Every button is optional. Delegates added here are removed in OnDestroy.
		if (_fightButton != null) _fightButton.AddInputDelegate(OnFight);
		if (_backButton != null) _backButton.AddInputDelegate(OnBack);
		if (_getMorePotionsButton != null) _getMorePotionsButton.AddInputDelegate(OnGetMorePotions);
		if (_lifeBarsButton != null) _lifeBarsButton.AddInputDelegate(OnLifeBars);
	}

	void OnDestroy()
	{
		if (_fightButton != null) _fightButton.RemoveInputDelegate(OnFight);
		if (_backButton != null) _backButton.RemoveInputDelegate(OnBack);
		if (_getMorePotionsButton != null) _getMorePotionsButton.RemoveInputDelegate(OnGetMorePotions);
		if (_lifeBarsButton != null) _lifeBarsButton.RemoveInputDelegate(OnLifeBars);
	}

	public void Init(PlayerProfile playerProfile, EnemyData enemyData, bool firstPlay)
	{
		_playerProfile = playerProfile;
		_enemyData = enemyData;
		_firstPlay = firstPlay;

		// Enemy info is initialized only when it has a threat, which is also what EnemyThreatData
		// returns.
		if (_enemyInfo != null && _enemyInfo.Threat != null)
		{
			_enemyInfo.Init(_playerProfile, _enemyData);
		}

		// Init leaves the screen hidden and not preparing; Show has to follow for any button to
		// react.
		Restart();
	}

	/// <summary>
	/// Brings the screen in (the intro cinematic is over or was skipped).
	/// </summary>
	public void Show(bool cinematicsSkipped)
	{
		_preparing = true;
		_lifeBarsVisible = true;

		ShowButton(_fightButton, true);
		// Back is hidden on the first play during the second tutorial, and OnBackDown refuses the
		// same case. The potions button is hidden on every first play.
		ShowButton(_backButton, !(_firstPlay && _secondTutorialFirstTime));
		ShowButton(_getMorePotionsButton, !_firstPlay);
		ShowButton(_lifeBarsButton, true);

		ShowPanel();
		UpdateGetMoreGUI();
	}

	/// <summary>
	/// Places the upgrade button over the piece of the player's equipment that the store
	/// suggests replacing for this enemy; no button when nothing is suggested.
	/// </summary>
	public void SetUpgradeButtonPositions(ModelSpawner modelSpawner)
	{
		// Cleared before any early return, so ToggleUpgradeButton cannot bring back a button from
		// an earlier call.
		_upgradeReady = false;
		if (_upgradeButton == null)
		{
			return;
		}

		// Needs Show to have run first, and uses the profile and enemy passed to Init. There is
		// never a suggestion on the first play.
		if (!_preparing || _firstPlay || modelSpawner == null)
		{
			SetUpgradeButtonActive(false);
			return;
		}

		ArrayList suggestedItems = new ArrayList();
		ItemSugestionController.GetAllSuggestedItens(ref suggestedItems, _playerProfile, _enemyData.EnemyStats.Score, false, EnemyThreatData);
		if (suggestedItems.Count == 0)
		{
			SetUpgradeButtonActive(false);
			return;
		}

		// Only the first suggested item is offered.
		StoreData storeData = (StoreData)suggestedItems[0];
		ItemEquippable.EquipType type = ItemData.GetEquipType(storeData.ItemData);
		GameObject itemModel = null;
		switch (type)
		{
			case ItemEquippable.EquipType.Weapon:
				itemModel = modelSpawner.ModelRightHandInstance;
				break;
			case ItemEquippable.EquipType.Shield:
				itemModel = modelSpawner.ModelLeftHandInstance;
				break;
			case ItemEquippable.EquipType.Helmet:
				itemModel = modelSpawner.ModelHeadInstance;
				break;
			case ItemEquippable.EquipType.Armor:
				itemModel = modelSpawner.ModelBodyInstance;
				break;
		}
		// If the equip type is not listed or that slot has no instance, the button goes over the
		// whole model.
		if (itemModel == null)
		{
			itemModel = modelSpawner.ModelInstance;
		}

		SetUpgradeButtonActive(true);
		_upgradeButton.SetSuggestedItem(storeData);
		if (_enemyInfo != null && _enemyInfo.Threat != null)
		{
			_upgradeButton.SetSkullAndTextData(_enemyInfo, _playerProfile.GetEquipmentScore(), _enemyData.EnemyStats.Score);
		}
		_upgradeButton.SetSuggestedItemPosition(itemModel != null ? itemModel.transform : null, type);

		if (_storeCard != null)
		{
			_storeCard.FillData(storeData, _playerProfile, false);
			_storeCard.EventBuy = OnBuyItem;
			_storeCard.EventNotEnoughCurrency = OnNoCurrency;
			_upgradeButton.Init(_storeCard.gameObject, _showCardAnim, _hideCardAnim);
		}
		_upgradeReady = true;
	}

	/// <summary>
	/// Hides the upgrade button (and its card) while paused; shows it again if the screen is still up.
	/// </summary>
	public void ToggleUpgradeButton(bool on)
	{
		if (on)
		{
			// The panel comes back even if no upgrade button was set up.
			if (_preparing && !_panelShown)
			{
				ShowPanel();
			}
		}

		if (_upgradeButton == null || !_upgradeReady)
		{
			return;
		}

		// If on is requested while not preparing, nothing changes.
		if (on && _preparing)
		{
			SetUpgradeButtonActive(true);
			if (_storeCard != null)
			{
				_upgradeButton.RestoreCard();
			}
		}
		else if (!on)
		{
			if (_storeCard != null)
			{
				_upgradeButton.ResetCard();
			}
			SetUpgradeButtonActive(false);
		}
	}

	/// <summary>
	/// Writes the number of potions the player holds.
	/// </summary>
	public void UpdateGetMoreGUI()
	{
		if (_potionsLabel == null || _playerProfile == null)
		{
			return;
		}

		int potions = 0;
		// Sums the stacks of every potion kind.
		foreach (ItemInventory item in _playerProfile.PlayerInventory)
		{
			if (item.ItemData is ItemPotion)
			{
				potions += item.Amount;
			}
		}
		_potionsLabel.Text = potions.ToString();
	}

	public void OnPotionUse(ItemPotion.PotionType type)
	{
		UpdateGetMoreGUI();
	}

	/// <summary>
	/// The pause overlay was closed: the screen comes back if the fight has not started.
	/// </summary>
	public void OnUnpause()
	{
		if (_preparing && !_panelShown)
		{
			ShowPanel();
		}
		UpdateGetMoreGUI();
	}

	public void Restart()
	{
		_preparing = false;
		_lifeBarsVisible = true;
		_upgradeReady = false;
		SetUpgradeButtonActive(false);
		HidePanel();
	}

	public void OnBackDown()
	{
		// Also reached from the Back button tap, so the tutorial rule applies to both.
		if (!_preparing || (_firstPlay && _secondTutorialFirstTime))
		{
			return;
		}

		_preparing = false;
		HidePanel();
		SetUpgradeButtonActive(false);

		if (EventBackDown != null)
		{
			EventBackDown();
		}
	}

	#region Buttons

	void OnFight(ref POINTER_INFO inf)
	{
		if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP && _preparing)
		{
			// Clearing _preparing first makes further taps on any button do nothing until the next
			// Show.
			_preparing = false;
			HidePanel();
			SetUpgradeButtonActive(false);

			// The fight always starts with the life bars shown.
			if (!_lifeBarsVisible)
			{
				_lifeBarsVisible = true;
				if (EventShowLifeBars != null)
				{
					EventShowLifeBars(true);
				}
			}

			if (EventFightButtonDown != null)
			{
				EventFightButtonDown();
			}
		}
	}

	void OnBack(ref POINTER_INFO inf)
	{
		if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			OnBackDown();
		}
	}

	void OnGetMorePotions(ref POINTER_INFO inf)
	{
		if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP && _preparing)
		{
			// the pause overlay with the mini store covers the screen until it is closed
			HidePanel();
			if (EventGetMorePotionsDown != null)
			{
				EventGetMorePotionsDown();
			}
		}
	}

	void OnLifeBars(ref POINTER_INFO inf)
	{
		if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP && _preparing)
		{
			_lifeBarsVisible = !_lifeBarsVisible;
			if (EventShowLifeBars != null)
			{
				EventShowLifeBars(_lifeBarsVisible);
			}
		}
	}

	void OnBuyItem(StoreData storeData)
	{
		if (EventBuyItem != null)
		{
			EventBuyItem(storeData);
		}
	}

	void OnNoCurrency(StoreData storeData, ItemCardController.CurrencyType currencyType, float needed)
	{
		if (EventNoCurrency != null)
		{
			EventNoCurrency(storeData, currencyType, needed);
		}
	}

	#endregion

	private void ShowPanel()
	{
		_panelShown = true;
		if (_panel != null)
		{
			_panel.BringIn();
		}
	}

	private void HidePanel()
	{
		_panelShown = false;
		if (_panel != null)
		{
			_panel.Dismiss();
		}
	}

	private void SetUpgradeButtonActive(bool active)
	{
		// The button is switched only when its state differs; the card is set every call.
		if (_upgradeButton != null && _upgradeButton.gameObject.active != active)
		{
			_upgradeButton.gameObject.SetActiveRecursively(active);
		}
		// the card shows and hides with its button
		if (_storeCard != null)
		{
			_storeCard.gameObject.active = active;
		}
	}

	private static void ShowButton(UIButton button, bool show)
	{
		if (button != null)
		{
			// Hidden buttons are also disabled so they take no input.
			button.Hide(!show);
			button.controlIsEnabled = show;
		}
	}
}
