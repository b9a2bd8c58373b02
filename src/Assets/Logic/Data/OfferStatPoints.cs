/*
 * Offer that adds a number of stat points to its store entry.
 */
using UnityEngine;

public class OfferStatPoints : Offer
{
    public int _statPoints;

    public int StatPoints
    {
        get { return _statPoints; }
    }
}
