/*
 * Keeps three fixed-size attack counter arrays and persists two of them. Save appends one nested
 * SaveArray to the given list, holding the plain counter array and then the finisher array. Load
 * takes that inner two-element array, not the outer list, checks its shape and copies values into
 * the existing arrays, logging a warning and changing nothing when the shape differs.
 */
using System;


public class NonRegularAttackData
{
	
	/// <summary>
	/// The constructor gives each counter array this many slots, and Load rejects saved arrays
	/// longer than this.
	/// </summary>
	private const int _attackCounterSize = 3;
		
	private int[] _attackCounter			= null;
	private int[] _attackCounterFinisher	= null;
	private int[] _attackCounterInTheSameFight = null;
	
    public NonRegularAttackData()
	{
		_attackCounter = new int[_attackCounterSize];
		_attackCounterFinisher = new int[_attackCounterSize];
        _attackCounterInTheSameFight = new int[_attackCounterSize];
	}
	

    public int[] AttackCounter
    {
        get { return _attackCounter;  }
        // Setters replace an array outright; Save writes whatever length is set, but Load accepts
        // at most three values back.
        set{ _attackCounter = value;  }
    }

    public int[] AttackCounterFinisher
    {
        get { return _attackCounterFinisher; }
        set { _attackCounterFinisher = value; }
    }

    public int[] AttackCounterInTheSameFight
    {
        get { return _attackCounterInTheSameFight; }
        set { _attackCounterInTheSameFight = value; }
    }

	public void Save(SaveArray nonRegularAttackList)
	{	
		SaveArray nonRegularAttackDataSA = new SaveArray();
		
		SaveArray attackCounterSA = new SaveArray();
		for (int i = 0; i < _attackCounter.Length; ++i)
		{
			attackCounterSA.Add(_attackCounter[i]);
		}
		nonRegularAttackDataSA.Add(attackCounterSA);
		
		SaveArray attackCounterFinisherSA = new SaveArray();
		for (int i = 0; i < _attackCounterFinisher.Length; ++i)
		{
			attackCounterFinisherSA.Add(_attackCounterFinisher[i]);
		}		
		nonRegularAttackDataSA.Add(attackCounterFinisherSA);
		
		nonRegularAttackList.Add(nonRegularAttackDataSA);
	}
	
	public void Load(SaveArray nonRegularAttackList)
	{
		// Element 0 is the counter array and element 1 the finisher array, in the order Save adds
		// them.
		if (nonRegularAttackList.Count == 2)
		{
			SaveArray attackCounterSA = (SaveArray)nonRegularAttackList[0];
			SaveArray attackCounterFinisherSA = (SaveArray)nonRegularAttackList[1];
			
			// Both saved arrays must have equal length, since one loop index reads from both.
			if (attackCounterSA.Count == attackCounterFinisherSA.Count)
			{
				// Shorter arrays are accepted: e.g. two saved values fill slots 0 and 1, and slot
				// 2 keeps its current value.
				if (attackCounterSA.Count <= _attackCounterSize)
				{
				    for (int i = 0; i < attackCounterSA.Count; ++i)
				    {
				    	 _attackCounter[i] = (int)attackCounterSA[i];
				    	 _attackCounterFinisher[i] = (int)attackCounterFinisherSA[i];
				    }
				}
				else
				{
					UnityEngine.Debug.LogWarning("AchievementManager: Wrong number of saved fields at NonRegularAttackData!");
				}
			}
			else
			{
				UnityEngine.Debug.LogWarning("AchievementManager: Wrong number of saved fields at NonRegularAttackData!");
			}
		}
		else
		{
			UnityEngine.Debug.LogWarning("AchievementManager: Wrong number of saved fields at NonRegularAttackData!");
		}
	}
}
