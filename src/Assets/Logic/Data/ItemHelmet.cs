/*
 * Helmet item with hit points and XP and soft-currency factors; its score is the editor score when
 * above 0, otherwise hit points times the shared Helmet factor, so the two factors never change
 * it.
 */
using UnityEngine;

public class ItemHelmet : ItemEquippable
{
    public int _hitPoints;
    public float _xpFactor;
    public float _softCurrencyFactor;

    public int HitPoints
    {
        get { return _hitPoints; }
    }

    public float XpFactor
    {
        get { return _xpFactor; }
    }

    public float SoftCurrencyFactor
    {
        get { return _softCurrencyFactor; }
    }

    public override float GetScore()
    {
        if (_itemScore > 0)
        {
            return _itemScore;
        }
        
        return _hitPoints*_statToPower.Helmet;
    }
}
