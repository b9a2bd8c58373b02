/*
 * World map event that carries a Reward item for a caravan.
 */
using UnityEngine;

public class WorldMapCaravanEventData : WorldMapEventData 
{
    public Reward _itemReward;

    //Properties
    public Reward ItemReward { get { return _itemReward; } }
}
