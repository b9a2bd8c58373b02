using UnityEngine;

/// <summary>
/// The player-stats screen (GameManager state PLAYER_STATS, scene "PlayerStats", on the object "StatsController").
/// It shows the player's level, XP, HP, attack, stamina, currencies and the stat points to spend; a point is
/// added to HP, attack or stamina through PlayerProfile.AddPoints* (which keep the caps) and taken from
/// StatPointsBuffer when it was spent. The points given back by a respec tome (bought in the store, which
/// then comes here) show up as points to spend. The perk slots open the perks overlay; the equipped items
/// are shown on their cards. Back (button or device key, sent by GameManager) returns to the world map (through the comic
/// that follows the won battle, when it is still to be watched).
/// </summary>
public class StatsController : MonoBehaviour
{
	public SpriteText _lblLevel;
	public SpriteText _lblXpAmount;
	public UIProgressBar _xpProgressBar;
	public SpriteText _lblSoftCurrency;
	public SpriteText _lblHardCurrency;
	public SpriteText _lblHp;
	public SpriteText _lblAttack;
	public SpriteText _lblStamina;
	public SpriteText _lblStatPoints;

	public UIButton _btnAddHp;
	public UIButton _btnAddAttack;
	public UIButton _btnAddStamina;
	public UIButton _btnBack;
	public UIButton _btnStore;

	// the perks overlay (as PerkController.CreatePerksOverlay) and the screen's perk slots that open it
	public GameObject _perksOverlayPrefab;
	public PerkFrameController[] _perkSlots;

	// the cards of the equipped items
	public ItemCardController _cardWeapon;
	public ItemCardController _cardShield;
	public ItemCardController _cardArmor;
	public ItemCardController _cardHelmet;

	public AudioClip _addPointSfx;
	public AudioClip _backButtonSfx;

	private PlayerProfile _playerProfile;
	private PerkOverlayController _perkOverlayController;
	private bool _perksOverlayShown = false;
	private bool _finishedStoreTutorial = false;
	private bool _leaving = false;

	/// <summary>Set by TutorialManager: the store opens from here only after the store tutorial.</summary>
	public bool FinishedStoreTutorial
	{
		get { return _finishedStoreTutorial; }
		set
		{
			_finishedStoreTutorial = value;
			UpdateStoreButton();
		}
	}

	void Start()
	{
		_playerProfile = GameManager.Instance.PlayerProfile;

		_btnAddHp.AddInputDelegate(OnAddHp);
		_btnAddAttack.AddInputDelegate(OnAddAttack);
		_btnAddStamina.AddInputDelegate(OnAddStamina);
		_btnBack.AddInputDelegate(OnBack);
		if (_btnStore != null)
		{
			_btnStore.AddInputDelegate(OnStore);
		}

		CreatePerksOverlay();
		FillEquippedCards();
		UpdateStats();
		UpdateStoreButton();
	}

	#region Perks overlay
	private void CreatePerksOverlay()
	{
		if (_perksOverlayPrefab == null)
		{
			return;
		}
		GameObject perksOverlay = Instantiate(_perksOverlayPrefab) as GameObject;
		_perkOverlayController = perksOverlay.GetComponent<PerkOverlayController>();
		_perkOverlayController.Init(_playerProfile, true, _perkSlots);
		_perkOverlayController.EventOverlayShow += OnPerksOverlayShow;
		_perkOverlayController.EventOverlayDismiss += OnPerksOverlayDismiss;
		_perkOverlayController.EventUpdateCurrencies += UpdateCurrencies;
	}

	private void OnPerksOverlayShow()
	{
		_perksOverlayShown = true;
	}

	private void OnPerksOverlayDismiss()
	{
		_perksOverlayShown = false;
		UpdateStats();
	}
	#endregion

	#region Labels
	private void FillEquippedCards()
	{
		PlayerEquipment equipment = _playerProfile.PlayerEquipment;
		FillEquippedCard(_cardWeapon, (equipment != null) ? equipment.Weapon : null);
		FillEquippedCard(_cardShield, (equipment != null) ? equipment.Shield : null);
		FillEquippedCard(_cardArmor, (equipment != null) ? equipment.Armor : null);
		FillEquippedCard(_cardHelmet, (equipment != null) ? equipment.Helmet : null);
	}

	private void FillEquippedCard(ItemCardController card, ItemEquippable item)
	{
		if (card == null)
		{
			return;
		}
		if (item == null)
		{
			card.gameObject.SetActiveRecursively(false);
			return;
		}
		card.FillData(item, _playerProfile);
	}

	private void UpdateCurrencies()
	{
		GuiPlayerStats.UpdateCurrencies(_playerProfile, _lblSoftCurrency, _lblHardCurrency, false);
	}

	private void UpdateStats()
	{
		GuiPlayerStats.UpdateXpBar(_playerProfile, _lblLevel, _lblXpAmount, _xpProgressBar);
		UpdateCurrencies();

		PlayerConfig.PlayerStats stats = _playerProfile.PlayerConfig.Stats;
		_lblHp.Text = ((int)stats.CurrentHp).ToString() + "/" + ((int)stats.TotalHp).ToString();
		_lblAttack.Text = ((int)stats.TotalAttackPower).ToString();
		_lblStamina.Text = ((int)stats.TotalStamina).ToString();

		int points = _playerProfile.StatPointsBuffer;
		_lblStatPoints.Text = points.ToString();
		_btnAddHp.controlIsEnabled = points > 0;
		_btnAddAttack.controlIsEnabled = points > 0;
		_btnAddStamina.controlIsEnabled = points > 0;
	}

	private void UpdateStoreButton()
	{
		if (_btnStore != null)
		{
			_btnStore.controlIsEnabled = _finishedStoreTutorial;
		}
	}
	#endregion

	#region Stat points
	private enum Stat
	{
		HP,
		Attack,
		Stamina
	}

	// spends one point on the stat; a stat at its cap takes nothing and the point stays
	private void AddPoint(Stat stat)
	{
		if (_leaving || _perksOverlayShown || _playerProfile.StatPointsBuffer <= 0)
		{
			return;
		}

		bool spent = false;
		switch (stat)
		{
		case Stat.HP:
			spent = _playerProfile.AddPointsHP(1);
			break;
		case Stat.Attack:
			spent = _playerProfile.AddPointsAttack(1);
			break;
		case Stat.Stamina:
			spent = _playerProfile.AddPointsStamina(1);
			break;
		}

		if (spent)
		{
			_playerProfile.StatPointsBuffer -= 1;
			SoundManager.Instance.PlaySoundEffect(_addPointSfx);
			GameManager.Instance.SaveImmediately();
		}
		UpdateStats();
	}

	private void OnAddHp(ref POINTER_INFO inf)
	{
		if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			AddPoint(Stat.HP);
		}
	}

	private void OnAddAttack(ref POINTER_INFO inf)
	{
		if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			AddPoint(Stat.Attack);
		}
	}

	private void OnAddStamina(ref POINTER_INFO inf)
	{
		if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			AddPoint(Stat.Stamina);
		}
	}
	#endregion

	#region Leaving
	/// <summary>The device's back key (GameManager sends it): closes the perks overlay, else goes back to the map.</summary>
	public void BackKey()
	{
		if (_perksOverlayShown && _perkOverlayController != null)
		{
			_perkOverlayController.BackKey();
		}
		else
		{
			Leave(GameManager.State.WORLD_MAP);
		}
	}

	private void OnBack(ref POINTER_INFO inf)
	{
		if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP && !_perksOverlayShown)
		{
			Leave(GameManager.State.WORLD_MAP);
		}
	}

	private void OnStore(ref POINTER_INFO inf)
	{
		if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP && !_perksOverlayShown && _finishedStoreTutorial)
		{
			Leave(GameManager.State.STORE);
		}
	}

	private void Leave(GameManager.State state)
	{
		if (_leaving)
		{
			return;
		}
		_leaving = true;

		SoundManager.Instance.PlaySoundEffect(_backButtonSfx);
		if (_perkOverlayController != null)
		{
			FlurryManager.Instance.Caller.StatsPerks(_perkOverlayController.GetSlotPerks());
		}
		GameManager.Instance.SaveImmediately();
		if (state == GameManager.State.WORLD_MAP && WorldMapManager.Instance.IsNextEventCinematic())
		{
			// after a fight's level-up: the comic that follows the won battle plays first, as the victory window's Continue plays it
			state = GameManager.State.CINEMATIC;
			FlurryManager.Instance.Caller.ComicsPlayback(true, ((WorldMapComicStripEventData)WorldMapManager.Instance.CurrentEventData).Id);
		}
		GameManager.Instance.ChangeState(state);
	}
	#endregion
}
