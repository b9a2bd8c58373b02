/*
 * Offer carrying boost factors for XP, soft currency, hard currency and potions, plus a maximum
 * number of purchases, all read-only through properties.
 */
using UnityEngine;

public class OfferRewardBoost : Offer
{
    public float _boostFactorXp;
    public float _boostFactorSc;
    public float _boostFactorHc;
    public float _boostFactorPotion;
    public int _maxPurchases;    

    public float BoostFactorXp
    {
        get { return _boostFactorXp; }
    }

    public float BoostFactorSc
    {
        get { return _boostFactorSc; }
    }

    public float BoostFactorHc
    {
        get { return _boostFactorHc; }
    }

    public float BoostFactorPotion
    {
        get { return _boostFactorPotion; }
    }

    public int MaxPurchases
    {
        get { return _maxPurchases; }
    }
}
