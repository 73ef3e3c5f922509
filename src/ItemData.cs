/*
 * Base asset for all items: an id plus the store entries the item is sold through. GetItemType
 * classifies an item by its subclass.
 */
using UnityEngine;

public class ItemData : ScriptableObject {

    public enum ItemType {
        Equippable,
        Potion,
        Set,
        Currency,
        Subscription
    }

    public string _id;
    public StoreData[] _storeData = new StoreData[0];

    public string Id {
        get { return _id; }
    }

    public StoreData[] StoreData {
        get { return _storeData; }
    }

    /// <summary>
    /// The checks run in order, so an ItemWeapon, being an ItemEquippable, reports Equippable. An
    /// item matching none of the four, including an ItemSet or a null item, falls through to Set.
    /// </summary>
    public static ItemType GetItemType(ItemData item) {
        if (item is ItemEquippable) {
            return ItemType.Equippable;
        }
        if (item is ItemPotion) {
            return ItemType.Potion;
        }
        if (item is ItemCurrency) {
            return ItemType.Currency;
        }
        if (item is ItemSubscription) {
            return ItemType.Subscription;
        }
        return ItemType.Set;
    }
}
