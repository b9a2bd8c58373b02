/*
 * Holds the perk, rank and originating card controller for an equip card, and exposes its back
 * button. It draws nothing itself and only stores what SetPerk gives it.
 */
using UnityEngine;

public class PerkCardEquipController : MonoBehaviour
{
	public UIButton3D _cardEquipBackButton;

	[TextId]
	public string _levelToUnlockTextId;

	private SpriteText _name;
	private PerkIconController _perkIconController;
	private Perk _perk;
	private int _rank;
	private PerkCardController _perkCardController;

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

	public UIButton3D CardEquipBackButton
	{
		get 
		{
			return _cardEquipBackButton;
		}
	}

	public PerkCardController PerkCardController
	{
		get 
		{
			return _perkCardController;
		}
	}

	public void SetPerk(PerkCardController perkCardController)
	{
		this._perkCardController = perkCardController;
		// Takes the perk's current rank, which can differ from perkCardController.Rank when that
		// card shows another rank.
		SetPerk(_perkCardController.Perk, _perkCardController.Perk.Rank);
	}

	/// <summary>
	/// This overload leaves the stored card controller unchanged.
	/// </summary>
	public void SetPerk(Perk perk, int rank)
	{
		this._perk = perk;
		this._rank = rank;
	}
}
