using UnityEngine;

public class ItemCardController : MonoBehaviour {

    private ItemData _item;
    private StoreData _storeData;
    private string _title = string.Empty;
    private float _score;
    private string _price = string.Empty;
    private bool _owned;
    private bool _buyButtonVisible;
    private bool _standalone;

    public ItemData Item {
        get { return _item; }
    }

    public StoreData StoreData {
        get { return _storeData; }
    }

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

    public bool BuyButtonVisible {
        get { return _buyButtonVisible; }
    }

    public bool Standalone {
        get { return _standalone; }
    }

    public void FillData(ItemData item, PlayerProfile profile) {
        _item = item;
        _storeData = null;
        _title = item.name;
        ItemEquippable equippable = item as ItemEquippable;
        _score = equippable != null ? equippable.GetScore() : 0f;
        _price = string.Empty;
        _owned = profile.PlayerInventory.Get(item.Id) != null;
        _buyButtonVisible = false;
    }

    public void FillData(StoreData item, PlayerProfile profile, bool buyButtonVisible) {
        FillData(item.ItemData, profile);
        _storeData = item;
        if (item.IapCost.IsValid()) {
            _price = item.IapCost.IapIdAndroid;
        }
        else if (item.BuyCost.HardCurrency > 0) {
            _price = item.BuyCost.HardCurrency + " HC";
        }
        else {
            _price = item.BuyCost.SoftCurrency + " SC";
        }
        _buyButtonVisible = buyButtonVisible;
    }

    /// <summary>The card is shown on its own rather than in a store list.</summary>
    public void StandaloneCard() {
        _standalone = true;
    }
}
