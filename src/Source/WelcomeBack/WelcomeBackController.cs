using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The welcome-back and daily-bonus screen of the world map. When shown it grants the daily bonus of the day
/// (the run of days goes on when the player comes back the next day, and starts again at the first day after
/// a missed day or after the last one), then shows the current welcome-back message with its banner and one
/// card for each day of the DailyBonusDatabase: the days already received, today's (regular, or boosted after
/// enough wins) and the ones to come.
/// </summary>
public class WelcomeBackController : MonoBehaviour
{
	private const string DATE_FORMAT = "yyyy-MM-ddTHH:mm:ss.fffffffzzz";

	// the screen's content, shown and hidden (the controller's own object stays active so the game finds it)
	public GameObject _screen;
	public SpriteText _lblMessage;
	public DynamicBanner _banner;

	// one card for each day, made from the prefab under the anchor, _cardSpacing apart
	public GameObject _dailyBonusCardPrefab;
	public Transform _cardsAnchor;
	public Vector3 _cardSpacing = new Vector3(0.5f, 0f, 0f);

	// the wins counted today towards the boosted bonus ("{0}/{1}"), or the boosted bonus received today
	public SpriteText _lblWins;
	[TextId]
	public string _winsTextId;
	[TextId]
	public string _boostedTodayTextId;

	public Action<string> EventGoToItemInStore;
	public Action<string> EventGoToStoreCategory;

	private DailyBonusCardController[] _cards = new DailyBonusCardController[0];
	private bool _bannerInitialized = false;

	public bool IsShown
	{
		get { return _screen != null && _screen.activeSelf; }
	}

	void Start()
	{
		if (_banner != null)
		{
			_banner.EventGoToItemInStore += OnBannerItem;
			_banner.EventGoToStoreCategory += OnBannerCategory;
		}
	}

	/// <summary>Grants the daily bonus if one is due, then shows the message, the banner and the days' cards.</summary>
	public void Show()
	{
		WelcomeBackManager manager = WelcomeBackManager.Instance;
		if (manager == null || manager.DailyBonusDatabase == null)
		{
			return;
		}
		UpdateDailyBonus(manager);

		if (_lblMessage != null)
		{
			_lblMessage.Text = LocaleManager.GetString(manager.GetText());
		}
		if (_banner != null)
		{
			// the banner reads the message's image, link, item and category (on its first showing in its own Start)
			_banner.Init(manager);
			if (_bannerInitialized)
			{
				_banner.UpdateValues();
			}
			_bannerInitialized = true;
		}
		FillCards(manager);
		FillWins(manager);
		_screen.SetActive(true);
	}

	public void OnCloseTap()
	{
		Hide();
	}

	private void Hide()
	{
		_screen.SetActive(false);
	}

	private void OnBannerItem(string itemId)
	{
		Hide();
		if (EventGoToItemInStore != null)
		{
			EventGoToItemInStore(itemId);
		}
	}

	private void OnBannerCategory(string category)
	{
		Hide();
		if (EventGoToStoreCategory != null)
		{
			EventGoToStoreCategory(category);
		}
	}

	/// <summary>
	/// Grants the bonus of the day when the last one was received on an earlier day (server time, UTC days):
	/// the next day of the run the day after, the first day after a missed day or after the last day.
	/// Returns whether a bonus was granted.
	/// </summary>
	public bool UpdateDailyBonus(WelcomeBackManager manager)
	{
		if (!TimeWrapper.Instance.IsServerTimeLoaded)
		{
			return false;
		}
		DailyBonus[] days = manager.DailyBonusDatabase.DailyBonus;
		if (days == null || days.Length == 0)
		{
			return false;
		}
		DateTime now = TimeWrapper.Instance.GetNetworkUtcNowTime();
		int currentDay = PlayerPrefs.GetInt(WelcomeBackManager.PLAYERPREFS_CURRENT_DAILYBONUS_KEY, 0);
		int typeToday = PlayerPrefs.GetInt(WelcomeBackManager.PLAYERPREFS_LAST_TYPE_DAILYBONUS_TODAY_KEY, 0);
		int nextDay = 1;
		int typeYesterday = 0;

		DateTime lastBonus;
		string lastDate = PlayerPrefs.GetString(WelcomeBackManager.PLAYERPREFS_LAST_DAILYBONUS_KEY);
		if (!string.IsNullOrEmpty(lastDate)
			&& DateTime.TryParseExact(lastDate, "o", CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out lastBonus))
		{
			int elapsedDays = (now.Date - lastBonus.Date).Days;
			if (elapsedDays <= 0)
			{
				// already received today (or the clock went back)
				return false;
			}
			if (elapsedDays == 1 && currentDay > 0 && currentDay < days.Length)
			{
				nextDay = currentDay + 1;
				typeYesterday = typeToday;
			}
			else if (elapsedDays > 1 && PlayHavenManagerWrapper.Instance != null)
			{
				PlayHavenManagerWrapper.Instance.ShowDaysNotPlaying(elapsedDays - 1, false);
			}
		}

		Reward reward = days[nextDay - 1].RegularBonus;
		GrantReward(reward);
		FlurryManager.Instance.Caller.DailyBonus(nextDay, reward, false);

		PlayerPrefs.SetString(WelcomeBackManager.PLAYERPREFS_LAST_DAILYBONUS_KEY, now.ToString(DATE_FORMAT, CultureInfo.InvariantCulture));
		PlayerPrefs.SetInt(WelcomeBackManager.PLAYERPREFS_CURRENT_DAILYBONUS_KEY, nextDay);
		PlayerPrefs.SetInt(WelcomeBackManager.PLAYERPREFS_LAST_TYPE_DAILYBONUS_YESTERDAY_KEY, typeYesterday);
		PlayerPrefs.SetInt(WelcomeBackManager.PLAYERPREFS_LAST_TYPE_DAILYBONUS_TODAY_KEY, 0);
		PlayerPrefs.SetInt(WelcomeBackManager.PLAYERPREFS_WINS_DAILYBONUS_KEY, 0);
		PlayerPrefs.SetInt(WelcomeBackManager.PLAYERPREFS_WINS_DAILYBONUS_KEY_TARGET, manager._numberOfWinsToBoostedBonus);
		PlayerPrefs.Save();
		GameManager.Instance.SaveImmediately();
		GameManager.Instance.UpdateWorldMapCurrencies();

		if (PlayHavenManagerWrapper.Instance != null)
		{
			PlayHavenManagerWrapper.Instance.ShowDailyBonusReceived(nextDay, false);
		}
		return true;
	}

	private void GrantReward(Reward reward)
	{
		PlayerProfile profile = GameManager.Instance.PlayerProfile;
		FlurryManager.Instance.Caller.HCReceivedSource = "DailyBonus";
		if (reward.SoftCurrency > 0)
		{
			profile.AddSoftCurrency(reward.SoftCurrency);
		}
		else if (reward.HardCurrency > 0)
		{
			profile.AddHardCurrency(reward.HardCurrency, "Daily Bonus", "CREDIT_IN_GAME_AWARD");
		}
		else if (reward.Item != null)
		{
			profile.AddRewardItem(reward.Item);
		}
	}

	// the cards are made again on each showing (a card keeps its state once done)
	private void FillCards(WelcomeBackManager manager)
	{
		foreach (DailyBonusCardController card in _cards)
		{
			if (card != null)
			{
				DestroyImmediate(card.gameObject);
			}
		}
		DailyBonus[] days = manager.DailyBonusDatabase.DailyBonus;
		int currentDay = PlayerPrefs.GetInt(WelcomeBackManager.PLAYERPREFS_CURRENT_DAILYBONUS_KEY, 0);
		int typeToday = PlayerPrefs.GetInt(WelcomeBackManager.PLAYERPREFS_LAST_TYPE_DAILYBONUS_TODAY_KEY, 0);
		_cards = new DailyBonusCardController[days.Length];
		for (int i = 0; i < days.Length; i++)
		{
			GameObject go = (GameObject)Instantiate(_dailyBonusCardPrefab);
			go.transform.parent = _cardsAnchor;
			go.transform.localPosition = _cardSpacing * i;
			DailyBonusCardController card = go.GetComponent<DailyBonusCardController>();
			int day = i + 1;
			card.Init(days[i], day, day <= currentDay);
			if (day < currentDay)
			{
				card.SetBonusDone();
			}
			else if (day == currentDay)
			{
				card.SetEarnedToday(typeToday);
			}
			_cards[i] = card;
		}
	}

	private void FillWins(WelcomeBackManager manager)
	{
		if (_lblWins == null)
		{
			return;
		}
		if (manager.HasPlayerBoostedToday())
		{
			_lblWins.Text = LocaleManager.GetString(_boostedTodayTextId);
		}
		else
		{
			int wins = PlayerPrefs.GetInt(WelcomeBackManager.PLAYERPREFS_WINS_DAILYBONUS_KEY, 0);
			_lblWins.Text = string.Format(LocaleManager.GetString(_winsTextId), wins, manager._numberOfWinsToBoostedBonus);
		}
	}
}
