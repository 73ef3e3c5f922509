/// <summary>
/// Buys a store entry for the player: a soft or hard currency cost is paid at once, an in-app
/// purchase is asked of the platform store and granted when it answers paid. Each outcome goes to
/// analytics and then to the caller.
/// </summary>
public class BuyHelper {

    public enum BuyResult {
        Success,
        SugestedItemSuccess,
        FailedCostSoftCurrency,
        FailedCostHardCurrency,
        FailedCancel,
        FailedSugestedItemCancel,
        FailedIAP,
        FailedIAPCancelled
    }

    public enum ScreenID {
        Store,
        MiniStore
    }

    private PlayerProfile _playerProfile;
    private ScreenID _screenId;
    private StoreData _storeData;
    private System.Action<BuyResult> _done;

    public BuyHelper(PlayerProfile playerProfile, ScreenID screenId) {
        _playerProfile = playerProfile;
        _screenId = screenId;
    }

    public void Buy(StoreData storeData, System.Action<BuyResult> done) {
        _storeData = storeData;
        _done = done;

        if (storeData.IapCost.IsValid()) {
            FlurryManager.Instance.OpenIAPBuyPopup(storeData, null);
            RemotePurchase.Instance.EventPurchaseSucessfull += IapPaid;
            RemotePurchase.Instance.EventPurchaseFail += IapFailed;
            RemotePurchase.Instance.PurchaseProduct(storeData.IapCost.IapIdAndroid, 1);
            return;
        }

        BuyResult result = BuyResult.Success;
        if (_playerProfile.CurrentHardCurrency < storeData.BuyCost.HardCurrency) {
            result = BuyResult.FailedCostHardCurrency;
        }
        else if (_playerProfile.CurrentSoftCurrency < storeData.BuyCost.SoftCurrency) {
            result = BuyResult.FailedCostSoftCurrency;
        }
        if (result != BuyResult.Success) {
            FlurryManager.Instance.BuyFailed(storeData, result, _screenId);
            PopupManager.Instance.ShowSimplePopup(LocaleManager.GetString("buyFailedTitle"), LocaleManager.GetString(result.ToString()), PopupManager.PopupType.Small);
            Complete(result);
            return;
        }

        _playerProfile.AddSoftCurrency(-storeData.BuyCost.SoftCurrency);
        if (storeData.BuyCost.HardCurrency > 0) {
            _playerProfile.AddHardCurrency(-storeData.BuyCost.HardCurrency, "bought " + storeData.ItemData.Id);
        }
        Grant(storeData.ItemData);
    }

    private void IapPaid(string productId, int quantity) {
        StopListening();
        // A subscription is granted by the wallet reporting its plan.
        if (_storeData.ItemData is ItemSubscription) {
            Complete(BuyResult.Success);
        }
        else {
            Grant(_storeData.ItemData);
        }
    }

    private void IapFailed(string error) {
        StopListening();
        if (error == "purchase.cancelled") {
            Complete(BuyResult.FailedIAPCancelled);
        }
        else {
            FlurryManager.Instance.BuyIapFailedError(error);
            Complete(BuyResult.FailedIAP);
        }
    }

    private void StopListening() {
        RemotePurchase.Instance.EventPurchaseSucessfull -= IapPaid;
        RemotePurchase.Instance.EventPurchaseFail -= IapFailed;
    }

    private void Grant(ItemData item) {
        Add(item);
        GameManager.Instance.SaveImmediately();
        Complete(BuyResult.Success);
    }

    /// <summary>An equippable is owned and worn at once, a potion is one more in stock, a set
    /// gives each of its elements and a currency pack its currencies.</summary>
    private void Add(ItemData item) {
        if (item is ItemEquippable) {
            _playerProfile.Equip(item as ItemEquippable);
        }
        else if (item is ItemPotion) {
            _playerProfile.PlayerInventory.Add(item, 1);
        }
        else if (item is ItemSet) {
            foreach (ItemData element in (item as ItemSet).Elements) {
                Add(GameManager.Instance.ItemDatabase.GetItem(element.Id));
            }
        }
        else if (item is ItemCurrency) {
            ItemCurrency currency = item as ItemCurrency;
            _playerProfile.AddSoftCurrency(currency.SoftCurrency);
            _playerProfile.AddHardCurrency(currency.HardCurrency, "bought " + item.Id);
        }
    }

    private void Complete(BuyResult result) {
        FlurryManager.Instance.BuyProcessCompleted(_storeData, result, _screenId);
        _done(result);
    }
}
