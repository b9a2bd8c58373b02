/*
 * Shows one rank of a perk as a card. Init stores the perk and rank, points the frame's tap at
 * EventPerkSelected, fills the description and rank stars, and then either hides the unlock button
 * or shows the level needed and routes the button's taps to EventUnlockRank. Refresh, Order and
 * the Set* state methods rely on the frame controller that Init fetches, so Init must run first.
 * Order returns a sort key that places locked ranks after unlocked ones.
 */
using System;
using UnityEngine;

public class PerkCardController : MonoBehaviour
{
	/// <summary>
	/// Order adds this to every locked rank so it sorts after all unlocked ranks, as long as unlock
	/// levels stay below 1000.
	/// </summary>
	private const int LOCKED_WEIGHT = 1000;
	private const int LEVEL_TO_UNLOCK_WEIGHT = 1;

	public SpriteText _rankDescription;
	public GameObject _perkFrame;
	public GameObject _unlockButtonObject;
	public GameObject _unlockLevelLabel;
	public PerkRankController[] _rankStars;

	[TextId]
	public string _rankTextId;
	[TextId]
	public string _levelToUnlockTextId;

	private SpriteText _name;
	private SpriteText _levelToUnlockRank;
	private UIButton _unlockButton;

	private PerkIconController _perkIconController;
	private PerkFrameController _perkFrameController;
	private Perk _perk;
	private int _rank;

	public Action<PerkCardController> EventPerkSelected;
	public Action<PerkCardController> EventUnlockRank;

	public PerkFrameController PerkFrameController
	{
		get 
		{
			return _perkFrameController;
		}
	}
	
	public Perk Perk
	{
		get 
		{
			return _perk;
		}
	}

	public int Rank
	{
		get
		{
			return _rank;
		}
	}
	
	public void Init(Perk perk)
	{
		// Uses the rank the perk currently holds.
		Init(perk, perk.Rank);
	}

	public void Init(Perk perk, int rank)
	{
		this._perk = perk;
		this._rank = rank;

		_unlockButton = this._unlockButtonObject.GetComponent<UIButton>();
		_levelToUnlockRank = this._unlockLevelLabel.GetComponent<SpriteText>();
		_perkFrameController = this._perkFrame.GetComponent<PerkFrameController>();
		_perkFrameController.ChangeToPerk(this._perk, this._rank);
		_perkFrameController.SetRankInformation(false);

		// Plain assignment, so calling Init again replaces the handler instead of adding a second
		// one.
		_perkFrameController.EventButtonTapped = PerkSelected;

		// The rank is used as an index into Ranks, so it must be a valid index.
		_rankDescription.Text = LocaleManager.GetString(this._perk.Ranks[this._rank].Description);
		
		// Stars are set only when there are more star slots than the rank index. With 3 stars,
		// rank 2 sets them and rank 3 leaves them untouched.
		if (_rankStars.Length > rank)
		{
			for (int i=0;i<_rankStars.Length;i++)
			{
				if (_rankStars[i] != null)
				{
					// Star i plays animation 0 when the card's rank is locked or i is above the
					// rank, and animation 1 otherwise. For example, unlocked rank 1 with three
					// stars plays 1, 1, 0.
					if (!perk.RankUnlocked(this._rank) || rank < i)
					{
						_rankStars[i].RankStar.PlayAnim(0);
					}
					else
					{
						_rankStars[i].RankStar.PlayAnim(1);
					}
				}
			}
		}

		if (perk.RankUnlocked(this._rank))
		{
			_levelToUnlockRank.Text = null;
			_unlockButtonObject.GetComponent<UnlockPerkButton>().Active = false;
			_unlockButtonObject.SetActiveRecursively(false);
		}
		else
		{
			// LevelToUnlockRank returns -1 for a rank past the end of Ranks, so the label would
			// then show -1.
			_levelToUnlockRank.Text = string.Format(LocaleManager.GetString(_levelToUnlockTextId), this._perk.LevelToUnlockRank(this._rank));
			// Only cards whose rank is locked get the tap handler.
			_unlockButton.AddInputDelegate(UnlockButtonPressed);
		}
	}

	public void Refresh()
	{
		// Cards below the perk's current rank are disabled and lose their icon. The card at the
		// current rank is enabled and shows its icon. Cards above it are left unchanged.
		if (this._rank < this._perk.Rank)
		{
			_perkFrameController.Disable();
			_perkFrameController.HideIcon();
			_unlockButtonObject.GetComponent<UnlockPerkButton>().Active = false;
			_unlockButtonObject.SetActiveRecursively(false);
		}
		else if (this._rank == this._perk.Rank)
		{
			_perkFrameController.Enable();
			_perkFrameController.ShowIcon();
			_unlockButtonObject.GetComponent<UnlockPerkButton>().Active = false;
			_unlockButtonObject.SetActiveRecursively(false);
		}
	}

	/// <summary>
	/// Example: a locked rank that unlocks at level 12 gives 1012, and an unlocked rank that
	/// unlocked at level 5 gives 5.
	/// </summary>
	public int Order()
	{
		int order = 0;
		
		//Put all locked at end
		if (!_perk.RankUnlocked(this._rank)) 
		{
			order += LOCKED_WEIGHT;
		}
		
		order += _perk.LevelToUnlockRank(this._rank);

		return order;
	}

	public void SetSelected()
	{
		DisableButton();
		_perkFrameController.MakeSelected();
	}
	
	public void SetActive()
	{
		DisableButton();
		_perkFrameController.MakeActive();
	}
	
	public void SetNormal()
	{	
		EnableButton();
		_perkFrameController.MakeNormal();
	}

	public void SetLocked()
	{
		DisableButton();
		_perkFrameController.MakeLocked();
	}

	/// <summary>
	/// Frame.Hide receives false here and true in EnableButton. Keep these paired if either method
	/// changes.
	/// </summary>
	private void DisableButton()
	{
		_perkFrameController.Disable();
		_perkFrameController.Frame.Hide(false);
	}
	
	private void EnableButton()
	{
		_perkFrameController.Enable();
		_perkFrameController.Frame.Hide(true);
	}

	private void PerkSelected()
	{
		if (EventPerkSelected != null)
			EventPerkSelected.Invoke(this);
	}

	/// <summary>
	/// Only TAP events raise EventUnlockRank; all other pointer events are ignored.
	/// </summary>
	private void UnlockButtonPressed( ref POINTER_INFO inf )
	{
		if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			if (EventUnlockRank != null)
				EventUnlockRank.Invoke(this);
		}
	}
}
