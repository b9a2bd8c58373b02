/*
 * Item carrying hard and soft currency amounts and a text id for a saving-percentage label, all
 * read-only through properties.
 */
using UnityEngine;

public class ItemCurrency : ItemData
{
    public int _hardCurrency;
    public int _softCurrency;
    [TextIdAttribute]
    public string _savingPercentageText;

    public int HardCurrency
    {
        get { return _hardCurrency; }
    }

    public int SoftCurrency
    {
        get { return _softCurrency; }
    }

    public string SavingPercentageText
    {
        get { return _savingPercentageText; }
    }
}
