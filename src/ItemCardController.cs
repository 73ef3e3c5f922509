/*
 * Holds the title, score, price and ownership that a card shows for an item. The ItemData overload
 * of FillData sets the title, score and ownership, the StoreData overload adds a price, and
 * StandaloneCard marks a card shown on its own.
 */
using UnityEngine;

public class ItemCardController : MonoBehaviour {

    private string _title = string.Empty;
    private float _score;
    private string _price = string.Empty;
    private bool _owned;
    private bool _standalone;

    public string Title {
        get { return _title; }
    }

    public float Score {
        get { return _score; }
    }

    public string Price {
        get { return _price; }
    }

    public bool Owned {
        get { return _owned; }
    }

    public bool Standalone {
        get { return _standalone; }
    }

    public void FillData(ItemData item, PlayerProfile profile) {
        _title = item.name;
        ItemEquippable equippable = item as ItemEquippable;
        // Only equippable items have a score; every other item shows 0.
        _score = equippable != null ? equippable.GetScore() : 0f;
        _price = string.Empty;
        // The item counts as owned when the inventory has an entry for its id, whatever the
        // amount.
        _owned = profile.PlayerInventory.Get(item.Id) != null;
    }

    public void FillData(StoreData item, PlayerProfile profile, bool buyButtonVisible) {
        // The item overload runs first and clears the price, which is then chosen in order: an
        // in-app purchase id, then hard currency, then soft. For example, 0 hard and 500 soft
        // currency gives "500 SC".
        FillData(item.ItemData, profile);
        if (item.IapCost.IsValid()) {
            _price = item.IapCost.IapIdAndroid;
        }
        else if (item.BuyCost.HardCurrency > 0) {
            _price = item.BuyCost.HardCurrency + " HC";
        }
        else {
            _price = item.BuyCost.SoftCurrency + " SC";
        }
    }

    /// <summary>The card is shown on its own rather than in a store list.</summary>
    public void StandaloneCard() {
        _standalone = true;
    }
}
