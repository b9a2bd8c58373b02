/*
 * Base controller for the end-of-combat windows that plays the reward tally. Rewards are split
 * into up to MAX_REWARD_SOURCES lines, and each line runs an XP coroutine and a soft-currency
 * coroutine side by side. Each coroutine marks its line finished and calls AnimateNextLine, which
 * starts the next pair only when both halves of the previous line are done. After the last line it
 * re-enables input through the EnableButtons hook. Init must run first, since it allocates the
 * per-line arrays and reads the XP suffix, and SetupXpBar must bind the bar and labels before the
 * XP animation runs; ShowLevelUp separately builds the level-up popup and lays out perk or item
 * unlocks.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;

using UnityEngine;


public class CombatWindowController : MonoBehaviour
{
	protected const int MAX_REWARD_SOURCES = 4; // This value must be limited to how many textfields can hold on each combat window
	
	// XP
	protected UIProgressBar _xpProgressBar;
	protected SpriteText _txtXpProgress;
	/// <summary>
	/// Scales the XP step per frame. The step is reward/100 * deltaTime * this value, so 50 with a
	/// 0.02 s frame moves 1% of the reward per frame.
	/// </summary>
	public float _progressBarSpeed;
	/// <summary>
	/// Soft currency counts up at reward/100 * this value per second, so a line always takes 100 /
	/// this value seconds whatever its size; 50 gives 2 seconds.
	/// </summary>
	public float _softCurrencySpeed;
	[TextId]
	public string _xpTextId;
	private string _xpSuffix;
	
	// Level
	protected SpriteText _txtLevel;

	public GameObject LevelUpPrefab {
		set { _levelUpPrefab = value; }
	}
	
	// Views
	protected SpriteText _txtTotalSc;
	protected SpriteText _txtTotalHc;
	
	protected SpriteText[] _txtScReward;
	protected SpriteText[] _txtXpReward;
		
	// Level up window
	public GameObject _levelUpPrefab;
	protected GameObject _levelUpWindow;
	
	// Values
	public int _scTotal;
	public int _hcTotal;
	public int _xpCurrent;
	/// <summary>
	/// Rewards indexed by reward line; only the first maxLines entries passed to the animation are
	/// read.
	/// </summary>
	public int[] _scReward;
	public int[] _xpReward;
	
	public int[] _scPartial;
	/// <summary>
	/// Running XP total shown on each line's label; AnimateXpBar starts counting from it and stores
	/// the new total when the line ends.
	/// </summary>
	public int[] _xpPartial;
	
	//Cache temporarly used in the animation corroutines
	protected bool[] _scAnimationFinished;
	protected bool[] _xpAnimationFinished;

	/// <summary>
	/// Index into _levelTable.Table; AnimateXpBar raises it on each level-up and clamps it to the
	/// last table entry.
	/// </summary>
	public int _level;
	public int _previousLevel;
	
	public LevelTable _levelTable;
	
	public float MultiplierSc{ get; set; }
	public float MultiplierXp{ get; set; }
	public float MultiplierHc{ get; set; }
	public float MultiplierStats{ get; set; }

	public LevelTable LvlTable 
	{
		set{_levelTable = value;}
	}

	public OfferStatPoints _statPointsOffer;

	/// <summary>
	/// When false, the animation loops never yield, so each line finishes within the frame it
	/// starts.
	/// </summary>
	protected bool _animateProgressBar;
	protected bool _ready;
	protected bool _levelUp;
	/// <summary>
	/// Stat points and hard currency earned from level-ups during the XP animation, summed over
	/// every level gained, after the profile multipliers.
	/// </summary>
	protected int _statsRewarded;
	protected int _hardCurrencyRewarded;
	
	protected PlayerProfile _playerProfile;
	protected BuyHelper _buyHelper;
	
	protected UIButton _levelUpContinueButton;
	public Action EventGoToStatsMenu;
	public Action EventGoToWorldMap;
	public Action EventGoToCinematic;
	public Action EventGoToStore;

	public AudioClip _animateXpSound;
	public AudioClip _animateSoftCurrencySound;
	public AudioClip _animateRewardNewLine;
	
	protected AudioSource _animateXpSoundChannel;
	protected AudioSource _animateSoftCurrencySoundChannel;

	[TextId]
	public string _storeRemotePurchaseFailId = "storeRemotePurchaseFail";
	[TextId]
	public string _storeRemotePurchaseFailTitleId = "storeRemotePurchaseFailTitle";
	
	/// <summary>
	/// Sizes every per-line array to MAX_REWARD_SOURCES and resets the level-up and reward
	/// counters, so calling it again discards rewards set earlier.
	/// </summary>
	protected void Init()
	{
		_txtScReward = new SpriteText[MAX_REWARD_SOURCES];
		_txtXpReward = new SpriteText[MAX_REWARD_SOURCES];

		_scReward = new int[MAX_REWARD_SOURCES];
		_xpReward = new int[MAX_REWARD_SOURCES];
		_scPartial = new int[MAX_REWARD_SOURCES];
		_xpPartial = new int[MAX_REWARD_SOURCES];
		
		_scAnimationFinished = new bool[MAX_REWARD_SOURCES];
		_xpAnimationFinished = new bool[MAX_REWARD_SOURCES];

		// Inits the animation of the cache cleared
		for (int i = 0; i < MAX_REWARD_SOURCES; ++i)
		{
			_scAnimationFinished[i] = false;
			_xpAnimationFinished[i] = false;
		}
		
		// Sets up all flags
		_animateProgressBar = true;
		_ready = false;
		_levelUp = false;
		_statsRewarded = 0;
		_hardCurrencyRewarded = 0;
		
		_xpSuffix = LocaleManager.GetString(_xpTextId);
	}
	
	/// <summary>
	/// Grows the bar from _xpCurrent by this line's reward, one fixed step per frame. On reaching
	/// the level's RequiredXP the bar restarts at zero, the level rises and the rest carries over:
	/// with 80/100 and a reward of 50, totalXp is 130; at 100 the level rises and totalXp becomes
	/// 30, so the bar stops at 30 of the next level.
	/// </summary>
	protected IEnumerator AnimateXpBar(int lineIndex, int maxLines)
	{
        // Starts a looping sound only when no XP sound is already playing, so consecutive lines
        // share one channel.
        if (_animateXpSoundChannel == null || !_animateXpSoundChannel.isPlaying)
        {
		  	_animateXpSoundChannel = SoundManager.Instance.PlaySoundEffect(_animateXpSound, true);
        }
		
		_xpAnimationFinished[lineIndex] = false;

		// XP Bar animation
		float xpCurrent = _xpCurrent;
		int xpReward = _xpReward[lineIndex];
		
		int requiredXp = _levelTable.Table[_level].RequiredXP;
		SpriteText txtSource = _txtXpReward[lineIndex];

		//Sets the First initial values before bar animation
		_xpProgressBar.Value = xpCurrent / requiredXp;
		_txtXpProgress.Text = "" + (int)xpCurrent + "/" + requiredXp + " " + _xpSuffix;
		
		if(xpReward > 0)
		{
			float sourceXp = _xpPartial[lineIndex];
			int sourceXpTotal = _xpPartial[lineIndex] + xpReward;

			// The step is computed once, from the deltaTime of the frame the line starts. A zero
			// reward skips the loop and the line is marked finished at once.
			float xpPerPecentage = (xpReward / 100.0f) * Time.deltaTime * _progressBarSpeed;

			float totalXp = _xpCurrent + xpReward;
			
			int levelCap = _levelTable.Table.Length - 1;
			
			while(xpCurrent < totalXp)
			{
				requiredXp = _levelTable.Table[_level].RequiredXP;
				_xpProgressBar.Value = xpCurrent / requiredXp;
				xpCurrent += xpPerPecentage;
				sourceXp += xpPerPecentage;
				
				//Sets the text for the XP bar
				_txtXpProgress.Text = "" + (int)xpCurrent + "/" + _levelTable.Table[_level].RequiredXP + " " + _xpSuffix;
				
				if(txtSource != null)
					txtSource.Text = "+" + (int)sourceXp; ;
				
				// A level-up counts only when the remaining total actually covers the requirement.
				if((xpCurrent >= requiredXp) && ((totalXp - requiredXp) >= 0.0f))
				{
					xpCurrent = 0.0f;
					_level += 1;
					
					// Past the last table entry the level is clamped and the loop ends, with the
					// bar full at that level's requirement.
					if(_level > levelCap)
					{
						totalXp = requiredXp;
						_level = levelCap;
						break;
					}
					
					_levelUp = true;
					// Rewards come from the table entry of the level just reached, so each level
					// gained adds its own amounts once.
					_statsRewarded += (int)(_levelTable.Table[_level].AdditionalStatPoints * _playerProfile.GetStatsMultiplier());
					_hardCurrencyRewarded += (int)(_levelTable.Table[_level].LevelReward.HardCurrency * _playerProfile.GetHcMultiplier());
					
					totalXp -= requiredXp;
					requiredXp = _levelTable.Table[_level].RequiredXP;
					
					//Level up;
					_txtLevel.Text = "" + _level;
				}
				
				if(_animateProgressBar)
				{
					yield return null;
				}			
			}
			
			// The XP left after all level-ups becomes the starting XP for the next line.
			_xpCurrent = (int)totalXp;

			//Sets the xp text after the animation
			_txtXpProgress.Text = "" + _xpCurrent + "/" + _levelTable.Table[_level].RequiredXP + " " + _xpSuffix;
			_xpPartial[lineIndex] = sourceXpTotal;
			if(txtSource != null)
				txtSource.Text = "+" + sourceXpTotal;
		}

		_xpAnimationFinished[lineIndex] = true;
		if(_animateXpSoundChannel != null)
		{
			_animateXpSoundChannel.Stop();
			_animateXpSoundChannel = null;
		}
		// Hands off to the next line; AnimateNextLine proceeds only once the currency half of this
		// line has also finished.
		AnimateNextLine(lineIndex + 1, maxLines);
	}
	
	/// <summary>
	/// Counts this line's soft currency up from _scTotal, then adds the reward to _scTotal so the
	/// next line starts from the new sum; with 100 and a reward of 300 the label climbs to 400. A
	/// zero reward skips the loop. The line's label in _txtScReward must be set, since it is
	/// written without a null check.
	/// </summary>
	protected IEnumerator AnimateSoftCurrency(int lineIndex, int maxLines)
	{
		_scAnimationFinished[lineIndex] = false;
		SpriteText txtSource = _txtScReward[lineIndex];
		int scReward = _scReward[lineIndex];
		int finalSc = _scTotal + scReward;
		
		int totalSc = _scTotal;
		float deltaSc = 0.0f;
		
		float increment = ((scReward / 100.0f) * _softCurrencySpeed);
		while(totalSc + deltaSc < finalSc)
		{	
			deltaSc += increment * Time.deltaTime;
			txtSource.Text = (totalSc + (int)deltaSc).ToString();
			if(_animateProgressBar)
			{
				yield return null;
			}
		}
			
		// Writes the exact total, because the fractional count can stop short of it.
		txtSource.Text = finalSc.ToString();
		
		_scTotal += scReward;
		
		_scAnimationFinished[lineIndex] = true;
		if(_animateSoftCurrencySoundChannel != null)
		{
			_animateSoftCurrencySoundChannel.Stop();
			_animateSoftCurrencySoundChannel = null;
		}

		AnimateNextLine(lineIndex + 1, maxLines);
	}
	
	/// <summary>
	/// Both coroutines of a line call this. The first to finish sees its partner unfinished and
	/// does nothing; the second starts the next pair. After the last line it resets the flags and
	/// calls EnableButtons. The new-line sound plays on every call, so twice per line.
	/// </summary>
	private void AnimateNextLine(int lineIndex, int maxLines)
	{
		if(lineIndex < maxLines)
		{
			if(_scAnimationFinished[lineIndex - 1] && _xpAnimationFinished[lineIndex - 1])
			{
				StartCoroutine(AnimateXpBar(lineIndex, maxLines));
				StartCoroutine(AnimateSoftCurrency(lineIndex, maxLines));
			}
		}
		else
		{
			if(_scAnimationFinished[maxLines - 1] && _xpAnimationFinished[maxLines - 1])
			{
				_ready = false;
				_animateProgressBar = true;
				EnableButtons();
			}
		}

		SoundManager.Instance.PlaySoundEffect(_animateRewardNewLine);
	}

	/// <summary>
	/// Finds the bar, level label and XP label by fixed child paths under iconXP, so the window
	/// prefab must contain those paths; the level label shows _level at once.
	/// </summary>
	protected void SetupXpBar(GameObject window)
	{
		GameObject go = window.transform.Find("iconXP/XPbar").gameObject;
		_xpProgressBar = go.GetComponent<UIProgressBar>();

		go = window.transform.Find("iconXP/LevelLabel").gameObject;
		_txtLevel = go.GetComponent<SpriteText>();
		_txtLevel.Text = _level.ToString();

		go = window.transform.Find("iconXP/XPAmountLabel").gameObject;
		_txtXpProgress = go.GetComponent<SpriteText>();
	}

	/// <summary>
	/// Opens the level-up popup for the range previousLevel to level. A perk unlocked in that range
	/// takes the third reward slot. Otherwise an item unlocked at exactly that level does.
	/// Otherwise only stat points and currency show, on the two-slot layout. An unlocked item is
	/// recorded on the profile even when the perk is the one displayed.
	/// </summary>
	public void ShowLevelUp(int previousLevel, int level, int earnedSkillPoints, int earnedHardCurrency, PerkController perkController)
	{
		_levelUpWindow = WindowManager.Instance.CreateWindow(_levelUpPrefab);
		CombatLevelUpWindow w = _levelUpWindow.GetComponent<CombatLevelUpWindow>();
		
		SoundManager.Instance.PlaySoundEffect(w.LevelUpSound);
		
		
		// Multiplier tags show only above 1.0; SetupMultiplier hides them otherwise.
		SetupMultiplier( w.LblCurrencyMultiplier, MultiplierHc );
		SetupMultiplier( w.LblStatsPointsMultiplier, MultiplierStats );
		
		w.LblPlayerLevel.Text = level.ToString();
		w.LblStatsPoints.Text = "+" + earnedSkillPoints;
		w.LblCurrency.Text = "+" + earnedHardCurrency;
		
		w.BackButton.AddInputDelegate(ContinueToStatsMenu);
		
		List<RankData> rank = perkController.PerksOverlayController.GetUnlockedPerksAtLevelRange(previousLevel, level);
		List<StoreData> unlockItem = GetunlockedItemsAtLevel(level);
		
		//If both an item and a perk unlock the player gets the item and has the chance to get the perk next level
		if(unlockItem.Count >= 1)
		{
			_playerProfile.JustUnlockedItems = true;
			_playerProfile.UnlockedItem = unlockItem[0];
		}
		
		// One-based position of the first unlocked rank within its parent perk, used to light that
		// many stars, up to three.
		int newCurrentRank = 0;
		
		if(rank.Count >= 1)
		{
			Perk parentPerk = rank[0].ParentPerk;
			for (int i = 0; i < parentPerk.Ranks.Length; i++)
			{
				if(parentPerk.Ranks[i] == rank[0])
				{
					newCurrentRank = i + 1;
				}
			}
			
			GameObject perkIcon = Instantiate(rank[0].IconPrefab) as GameObject;
			perkIcon.transform.parent = w.PerkIconAnchor; 
			Utils.ResetXform(perkIcon.transform);
			
			if(rank.Count > 1)
			{
				if(unlockItem.Count >= 1)
				{
					// The label's current text is used as a locale key whose string is formatted
					// with the count; with 2 perks and 1 item the number is 3.
					w.LblMorePerks.Text = string.Format(LocaleManager.GetString(parentPerk.Name) + " " + LocaleManager.GetString
						(w.LblMorePerks.Text), rank.Count + unlockItem.Count);
				}
				else
				{
					w.LblMorePerks.Text = string.Format(LocaleManager.GetString(parentPerk.Name) + " " + LocaleManager.GetString
						(w.LblMorePerks.Text), rank.Count);
				}
			}
			else
			{
				if(unlockItem.Count >= 1)
				{
					w.LblMorePerks.Text = string.Format(LocaleManager.GetString(parentPerk.Name) + " " + LocaleManager.GetString
						(w.LblMorePerks.Text), unlockItem.Count);
				}
				else
				{	
					w.LblMorePerks.Text = parentPerk.Name;
				}
			}
			
			if(newCurrentRank >= 1)
			{
				w.PerkStars[0].PlayAnim(1);
			}
			if(newCurrentRank >= 2)
			{
				w.PerkStars[1].PlayAnim(1);
			}
			if(newCurrentRank >= 3)
			{
				w.PerkStars[2].PlayAnim(1);
			}
			
			//Reparents reward group
			w.StatsPointsGroup.transform.parent = w.ThreeRewardsAnchor[0];
			Utils.ResetXform(w.StatsPointsGroup.transform);
			w.CurrencyGroup.transform.parent = w.ThreeRewardsAnchor[1];
			Utils.ResetXform(w.CurrencyGroup.transform);
			w.PerkUnlockedGroup.transform.parent = w.ThreeRewardsAnchor[2];
			Utils.ResetXform(w.PerkUnlockedGroup.transform);
			
			//disable item
			w.ItemUnlockedGroup.SetActiveRecursively(false);
			
		}
		//Check for item unlocks
		else if(unlockItem.Count >= 1)
		{
			GameObject itemIcon = Instantiate(unlockItem[0].ItemData.ThumbImagePrefab) as GameObject;
			itemIcon.transform.parent = w. ItemIconAnchor;
			Utils.ResetXform(itemIcon.transform);
			itemIcon.transform.localScale = new Vector3(0.4f, 0.4f, 0.4f);
			
			if(unlockItem.Count > 1)
			{
				// Here the count leaves out the item already named, so 3 items show 2.
				w.LblMoreItems.Text = string.Format( LocaleManager.GetString(unlockItem[0].ItemData.Name) + " " 
					+ LocaleManager.GetString(w.LblMoreItems.Text), unlockItem.Count - 1);
			}
			else
			{
				w.LblMoreItems.Text = unlockItem[0].ItemData.Name;
			}
			
			w.StatsPointsGroup.transform.parent = w.ThreeRewardsAnchor[0];
			Utils.ResetXform(w.StatsPointsGroup.transform);
			w.CurrencyGroup.transform.parent = w.ThreeRewardsAnchor[1];
			Utils.ResetXform(w.CurrencyGroup.transform);
			w.ItemUnlockedGroup.transform.parent = w.ThreeRewardsAnchor[2];
			Utils.ResetXform(w.ItemUnlockedGroup.transform);
			//Disable Perk
			w.PerkUnlockedGroup.SetActiveRecursively(false);
		}
		else
		{
			w.StatsPointsGroup.transform.parent = w.TwoRewardsAnchor[0];
			Utils.ResetXform(w.StatsPointsGroup.transform);
			w.CurrencyGroup.transform.parent = w.TwoRewardsAnchor[1];
			Utils.ResetXform(w.CurrencyGroup.transform);
			
			//Disable Perk Item
			w.PerkUnlockedGroup.SetActiveRecursively(false);
			w.ItemUnlockedGroup.SetActiveRecursively(false);
		}
	}

	/// <summary>
	/// Scans the whole store database and keeps items whose RequiredLevel equals level exactly, so
	/// items for levels in between are not returned.
	/// </summary>
	protected List<StoreData> GetunlockedItemsAtLevel(int level)
	{
		StoreDatabase db = GameManager.Instance.StoreDatabase;
		
		var items = from i in db
					select i;
		
		List<StoreData> itemList = new List<StoreData>();
		foreach (StoreData item in items)
        {
            if(item.RequiredLevel == level )
			{
				itemList.Add(item);
			}
        }
		
		return itemList;
	}
	
	/// <summary>
	/// Hook run when the last reward line finishes; empty here, and subclasses enable their buttons
	/// in it.
	/// </summary>
	protected virtual void EnableButtons()
	{
	
	}
	
	/// <summary>
	/// Acts only on a tap and only if a handler is set; all windows close before the handler runs.
	/// </summary>
	protected void ContinueToStatsMenu(ref POINTER_INFO inf)
    {
        if(inf.evt == POINTER_INFO.INPUT_EVENT.TAP && EventGoToStatsMenu != null)
        {
		
			WindowManager.Instance.CloseAllWindows();
			
			EventGoToStatsMenu();

        }
    }
	
	protected void MoreGames(ref POINTER_INFO inf)
	{
		if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			PlayHavenManagerWrapper.Instance.ShowMoreGames("CombatWindow");
		}
	}
	
	/// <summary>
	/// On success grants the stat points of _statPointsOffer to the profile; any other result shows
	/// the localized purchase-failure popup.
	/// </summary>
	private void HandleBuyResult(StoreData storeData, BuyHelper.BuyResult result){
		if(result == BuyHelper.BuyResult.Success)
		{
			_playerProfile.AddPointsStatPoints(_statPointsOffer.StatPoints);
		}
		else
		{
			PopupManager.Instance.ShowSimplePopup(LocaleManager.GetString(this._storeRemotePurchaseFailTitleId), LocaleManager.GetString(this._storeRemotePurchaseFailId), PopupManager.PopupType.Small);
		}
	}
	
	/// <summary>
	/// With a multiplier of 1.5 the label reads "x1.5"; at 1.0 or below its renderer is disabled
	/// instead.
	/// </summary>
	protected void SetupMultiplier (SpriteText go, float multiplier) {
		if(multiplier > 1.0f) {
			go.Text = "x" + multiplier;
		}
		else {
			go.renderer.enabled = false;
		}
	}
}
