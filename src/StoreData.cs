using System;

[Serializable]
public class StoreData {

    [Serializable]
    public class IapCostData {

        public string _iapIdAndroid;

        public string IapIdAndroid {
            get { return _iapIdAndroid; }
        }

        public bool IsValid() {
            // False for a null or empty Android id.
            return !string.IsNullOrEmpty(_iapIdAndroid);
        }
    }

    [Serializable]
    public class BuyCostData {

        public int _hardCurrency;
        public int _softCurrency;

        public int HardCurrency {
            get { return _hardCurrency; }
        }

        public int SoftCurrency {
            get { return _softCurrency; }
        }
    }

    public string _id;
    public string _category = string.Empty;
    public int _order;
    /// <summary>
    /// Shown in the store by default, but not in the mini store.
    /// </summary>
    public bool _visibleOnStore = true;
    public bool _visibleOnMiniStore;
    public IapCostData _iapCost = new IapCostData();
    public BuyCostData _buyCost = new BuyCostData();
    /// <summary>
    /// Private and unmarked, so Unity does not serialize it: it stays null until set through
    /// ItemData.
    /// </summary>
    private ItemData _itemData;

    public string Id {
        get { return _id; }
    }

    public string Category {
        get { return _category; }
    }

    public int Order {
        get { return _order; }
    }

    public bool VisibleOnStore {
        get { return _visibleOnStore; }
    }

    public bool VisibleOnMiniStore {
        get { return _visibleOnMiniStore; }
    }

    public IapCostData IapCost {
        get { return _iapCost; }
    }

    public BuyCostData BuyCost {
        get { return _buyCost; }
    }

    public ItemData ItemData {
        get { return _itemData; }
        set { _itemData = value; }
    }
}
