/*
 * An item tied to a subscription identifier.
 */
using UnityEngine;

public class ItemSubscription : ItemData {

    public string _subscriptionID;

    public string SubscriptionID {
        get { return _subscriptionID; }
    }
}
