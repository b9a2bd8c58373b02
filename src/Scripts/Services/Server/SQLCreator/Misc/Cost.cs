using System;
using UnityEngine;

[Serializable]
public class IAPCost
{
    public string _iapId;
    public string _iapIdAndroid;
    /// <summary>
    /// Private, so Unity does not serialize it, and the value has to be set at runtime.
    /// </summary>
    private float _cost;
    private string _symbol = "$";


    public string IapId { get { return _iapId; } }
    public string IapIdAndroid { get { return _iapIdAndroid; } }
    public float Cost
    {
        get { return _cost;}
        set { _cost = value; }
    }

    /// <summary>
    /// Valid when at least one platform id is set.
    /// </summary>
    public bool IsValid()
    {
        return !string.IsNullOrEmpty(_iapId) || !string.IsNullOrEmpty(_iapIdAndroid);
    }

    public string Symbol
    {
        get { return _symbol; }
        set { _symbol = value; }
    }
}

[Serializable]
public class Cost
{
    /// <summary>
    /// Flags combine, so failing both currencies gives 3.
    /// </summary>
    [Flags]
    public enum CheckResult
    {
        Success = 0,
        FailedSoftCurrency = 1<<0,
        FailedHardCurrency = 1<<1,
    }

    public int _softCurrency;

    public int _hardCurrency;

    /// <summary>
    /// Adds the specified cost.
    /// </summary>
    /// <param name="cost">The cost.</param>
    public void Add(Cost cost)
    {
        // Changes this instance in place. operator+ works on a copy so that its operands stay
        // unchanged.
        _softCurrency += cost.SoftCurrency;
        _hardCurrency += cost.HardCurrency;
    }

    /// <summary>
    /// Gets or sets the hard currency.
    /// </summary>
    /// <value>The hard currency.</value>
    public int HardCurrency
    {
        get { return _hardCurrency; } 
        set { _hardCurrency = value; }
    }

    /// <summary>
    /// Gets or sets the soft currency.
    /// </summary>
    /// <value>The soft currency.</value>
    public int SoftCurrency
    {
        get { return _softCurrency; } 
        set { _softCurrency = value; }
    }

    /// <summary>
    /// Converts to reward
    /// </summary>
    /// <returns></returns>
    public Reward ToReward()
    {
		return new Reward{HardCurrency = _hardCurrency, SoftCurrency = _softCurrency}; 
    }

    /// <summary>
    /// Combines two costs
    /// </summary>
    /// <param name="c1"></param>
    /// <param name="c2"></param>
    /// <returns></returns>
    public static Cost operator+(Cost c1, Cost c2)
    {
        // Starts from a copy of c1, so neither operand changes, and new Cost() + x therefore
        // clones x. Throws if either operand is null.
        Cost result = new Cost { _softCurrency = c1._softCurrency, _hardCurrency = c1._hardCurrency };
        result.Add(c2);
        return result;
    }
}
