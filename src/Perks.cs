/*
 * Serializable perk data. RankData holds per-rank text, icon, store data, unlock level and colour.
 * Perk holds the rank array and a current rank index that is -1 when no rank is unlocked; that
 * index is set from the player level, forced, or set directly. Each subclass adds per-rank value
 * arrays that are read at the current rank, and VerifyConsistency checks that they match Ranks in
 * length. Every asset getter resolves through AssetId.Resolve from a direct reference and a hidden
 * string id.
 */
using System;
using UnityEngine;

[Serializable]
public class RankData
{
	[TextId]
	public string _description;
	[TextId]
	public string _description2;
	[LateAttribute]
	public GameObject _iconPrefab;
	[HideInInspector]
	public string _iconPrefabId;

	public StoreData _storeData;
	/// <summary>
	/// Player level at which this rank unlocks. SetRank and LevelToUnlockRank both read it.
	/// </summary>
	public int _unlockRankAt;
	public Color _color;

	private Perk _parentPerk;

	public string Description
	{
		get
		{
			return _description;	
		}
	}
	
	public string Description2
	{
		get
		{
			return _description2;	
		}
	}
	
	public GameObject IconPrefab
	{
		get
		{
			return AssetId.Resolve(_iconPrefab, _iconPrefabId);
		}
	}

	/// <summary>
	/// Returns the same text as Description.
	/// </summary>
	public string Desctiption
	{
	  	get
		{
			return _description;	
		}
	}
	
	public StoreData StoreData
	{
		get
		{
			return _storeData;	
		}
	}

	public int UnlockRankAt
	{
		get
		{
			return _unlockRankAt;
		}
	}

	public Color Color
	{
		get
		{
			return _color;
		}
	}

	public Perk ParentPerk
	{
		get
		{
			return _parentPerk;
		}
		set
		{
			_parentPerk = value;
		}	
	}
}


[Serializable]
public class Perk 
{
	/// <summary>
	/// Index of the highest unlocked rank, or -1 for none. It is 0 until SetRank or UnlockRank
	/// runs, so before that Unlocked reads true.
	/// </summary>
	protected int _rank;

	/// <summary>
	/// The TimeUpgrade, Factor and Bonus getters read this and return a neutral value when it is
	/// false.
	/// </summary>
	protected bool _enabled = false;

	[TextId]
	public string _name;
	public PerkSlotType _type;
	public RankData[] _ranks;
	
	[LateAttribute]
	public GameObject _iconPrefab;
	[HideInInspector]
	public string _iconPrefabId;
	
	[LateAttribute]
	public GameObject _iconThumbPrefab;
	[HideInInspector]
	public string _iconThumbPrefabId;

	public bool Enabled
	{
		get
		{
			return _enabled;
		}
		set
		{
			_enabled = value;
		}
	}
	
	public string Name
	{
		get
		{
			return _name;
		}
	}
	
	public int Rank
	{
		get
		{
			return _rank;
		}
	}

	public bool Unlocked
	{
		get
		{
			return _rank > -1;
		}
	}

	public PerkSlotType Type
	{
		get
		{
			return _type;
		}
	}

	public GameObject IconPrefab
	{
		get
		{
			return AssetId.Resolve(_iconPrefab, _iconPrefabId);
		}
	}
	
	public GameObject IconThumbPrefab
	{
		get
		{
			return AssetId.Resolve(_iconThumbPrefab, _iconThumbPrefabId);
		}
	}
	
	public RankData[] Ranks
	{
		get
		{
			return _ranks;
		}
	}
	
	public int LevelToUnlockRank(int rank)
	{
		// A rank past the last entry gives -1, and a negative rank throws. Callers pass 0 or
		// above.
		if (rank < _ranks.Length)
			return _ranks[rank].UnlockRankAt;
		
		return -1;
	}
	
	public void SetRank(int playerLevel, int RankForcedUnlock)
	{
		_rank = -1;
		// The loop does not stop early, so the last index that qualifies wins, either by level or
		// by being at or below RankForcedUnlock. Example: with unlock levels 1, 5 and 10 at player
		// level 7, forced -1 gives rank 1 and forced 2 gives rank 2.
		for (int i = 0; i < Ranks.Length; i++)
		{
			if (playerLevel >= _ranks[i].UnlockRankAt || RankForcedUnlock >= i)
				_rank = i;
		}
	}
	
	public void UnlockAllRanks()
	{
		// An empty Ranks array leaves the rank at -1.
		_rank = Ranks.Length - 1;
	}
	
	public void UnlockRank(int rank)
	{
		// There is no range check. Callers pass a valid index or -1.
		_rank = rank;
	}

	public bool RankUnlocked(int rank)
	{
		// Any rank at or below the current one counts as unlocked. A rank argument of -1 is always
		// true.
		return _rank >= rank;
	}
	
	public virtual bool VerifyConsistency()
	{
		// The base perk has no per-rank value arrays, so there is nothing to check.
		return true;
	}
}


[Serializable]
public class PerkLeech : Perk
{
	public float[] _hpAmount;
	public LeechEffect[] _effects;

	public float HpAmount
	{
		get
		{
			// Needs a rank of 0 or above and an array as long as Ranks, which VerifyConsistency
			// checks.
			return _hpAmount[this._rank];
		}
	}

	public LeechEffect[] Effects
	{
		get
		{
			return _effects;
		}
	}

	/// <summary>
	/// One visual and sound effect entry per enemy fight style.
	/// </summary>
	[Serializable]
	public class LeechEffect
	{
		public CombatEnums.FightStyles _enemyFightStyle;

		[LateAttribute]
		public AudioClip _leechEffectSfx;
		[HideInInspector]
		public string _leechEffectSfxId;

		[LateAttribute]
		public GameObject _leechEffectPrefab;
		[HideInInspector]
		public string _leechEffectPrefabId;

		public GameObject LeechEffectPrefab
		{
			get
			{
				return AssetId.Resolve(_leechEffectPrefab, _leechEffectPrefabId);
			}
		}

		public CombatEnums.FightStyles EnemyFightStyle
		{
			get
			{
				return _enemyFightStyle;
			}
		}
		
		public AudioClip LeechEffectSfx
		{
			get
			{
				return AssetId.Resolve(_leechEffectSfx, _leechEffectSfxId);
			}
		}
	}

	public override bool VerifyConsistency()
	{
		bool result = false;

		// Fails when either array is null, the lengths differ, or Ranks is empty.
		result = (_hpAmount != null) && (_ranks != null);
		if (result)
		{
			result = (_hpAmount.Length == _ranks.Length) && (_ranks.Length > 0);
		}
		
		return result;
	}
}

[Serializable]
public class PerkBleed : Perk
{
	public float[] _hpDamage;
	public int[] _duration;
	public BleedEffect[] _effects;

	public float HpDamage
	{
		get
		{
			return _hpDamage[this._rank];
		}
	}
	
	public int Duration
	{
		get
		{
			return _duration[this._rank];
		}
	}
	
	public BleedEffect[] Effects
	{
		get
		{
			return _effects;
		}
	}
	
	[Serializable]
	public class BleedEffect
	{
		public CombatEnums.FightStyles _enemyFightStyle;
		
		[LateAttribute]
		public AudioClip _bleedEffectSfx;
		[HideInInspector]
		public string _bleedEffectSfxId;
		
		[LateAttribute]
		public GameObject _bleedEffectPrefab;
		[HideInInspector]
		public string _bleedEffectPrefabId;
		
		public GameObject BleedEffectPrefab
		{
			get
			{
				return AssetId.Resolve(_bleedEffectPrefab, _bleedEffectPrefabId);
			}
		}
		
		public CombatEnums.FightStyles EnemyFightStyle
		{
			get
			{
				return _enemyFightStyle;
			}
		}
		
		public AudioClip BleedEffectSfx
		{
			get
			{
				return AssetId.Resolve(_bleedEffectSfx, _bleedEffectSfxId);
			}
		}
	}
	
	public override bool VerifyConsistency()
	{
		bool result = false;

		result = (_hpDamage != null) && (_duration != null) && (_ranks != null);
		if (result)
		{
			// Both the damage and duration arrays must have the same length as Ranks.
			result = (_hpDamage.Length == _duration.Length) && (_duration.Length == Ranks.Length) && (Ranks.Length > 0);
		}
		
		return result;
	}
}

[Serializable]
public class PerkTimeUpgrade : Perk
{
	public float[] _additionalTime;
	
	public float AdditionalTime
	{
		get
		{
			// A disabled perk adds 0 time, so callers can always add the result.
			if (_enabled)
				return _additionalTime[this._rank];
			else
				return 0.0f;
		}
	}

	public override bool VerifyConsistency()
	{
		bool result = false;
		
		result = (_additionalTime != null) && (_ranks != null);
		if (result)
		{
			result = (_additionalTime.Length == _ranks.Length) && (_ranks.Length > 0);;
		}
		
		return result;
	}
}

[Serializable]
public class PerkFactor : Perk
{
	public float[] _factor;
	
	public float Factor
	{
		get
		{
			// Returns 1.0 when disabled, so multiplying by it leaves the value unchanged.
			if (_enabled)
				return _factor[this._rank];
			else
				return 1.0f;
		}
	}
	
	public override bool VerifyConsistency()
	{
		bool result = false;
		
		result = (_factor != null) && (_ranks != null);
		if (result)
		{
			result = (_factor.Length == _ranks.Length) && (_ranks.Length > 0);;
		}
		
		return result;
	}
}

[Serializable]
public class PerkBonus : Perk
{
	public float[] _bonus;
	
	public float Bonus
	{
		get
		{
			// Returns 0 when disabled, so adding it changes nothing.
			if (_enabled)
				return _bonus[this._rank];
			else
				return 0.0f;
		}
	}
	
	public override bool VerifyConsistency()
	{
		bool result = false;
		
		result = (_bonus != null) && (_ranks != null);
		if (result)
		{
			result = (_bonus.Length == _ranks.Length) && (_ranks.Length > 0);;
		}

		return result;
	}
}

[Serializable]
public class PerkResurrection : Perk
{
	public float[] _initialLife;
	
	public float InitialLife
	{
		get
		{
			// Unlike the TimeUpgrade, Factor and Bonus getters, this does not check _enabled.
			return _initialLife[this._rank];
		}
	}
	
	public override bool VerifyConsistency()
	{
		bool result = false;

		result = (_initialLife != null) && (_ranks != null);
		if (result)
		{
			result = (_initialLife.Length == _ranks.Length) && (_ranks.Length > 0);
		}
		
		return result;
	}
}
