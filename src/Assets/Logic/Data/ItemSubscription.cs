/*
 * Item data that also carries a subscription ID string, readable through SubscriptionID.
 */
using UnityEngine;

public class ItemSubscription : ItemData
{
    public string _subscriptionID;

    public string SubscriptionID
    {
        get { return _subscriptionID; }
    }
}
