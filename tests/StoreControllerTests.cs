using System.IO;
using UnityEngine;
using Xunit;

public class StoreControllerTests : GameTest {

    [Fact]
    public void TheStoreButtonsBrowseAndBuyWhatThePlayerCanPayForWhileAnInAppPurchaseEndsUnpaid() {
        // The test starts at the league menu, then requests the STORE state and waits until it is
        // active before looking up the store controller.
        StartAtLeagueMenu();
        Game.GotoState(GameManager.State.STORE);
        RunUntilState(GameManager.State.STORE);
        StoreController store = Find<StoreController>("StoreController");

        // The focus wraps from the first entry to the last.
        Tap("StorePrevious");
        Assert.Equal("WeaponGladius", store.Focused.ItemData.Id);
        Tap("StorePrevious");
        Tap("StorePrevious");
        // Three presses back from the first entry reach CoinPack, an in-app purchase; its purchase
        // fails, so soft currency stays at 200 and an IAP_Failed event records the error.
        Assert.Equal("CoinPack", store.Focused.ItemData.Id);
        Tap("StoreBuy");
        Assert.Equal(200, Profile.CurrentSoftCurrency);
        Assert.Equal("FailedIAP: purchase.failed", LastEvent("IAP_Failed").Parameters["Error"]);

        while (store.Focused.ItemData.Id != "HelmetLeather") {
            Tap("StoreNext");
        }
        Tap("StoreBuy");
        // HelmetLeather costs 60 soft currency (200 to 140); buying it also equips it, raises base
        // HP to 105 and writes it to the savegame.
        Assert.Equal(140, store.SoftCurrency);
        Assert.Equal("HelmetLeather", Profile.GetItemEquipped(ItemEquippable.EquipType.Helmet).Id);
        Assert.Equal(105f, Profile.PlayerConfig.Stats.BaseHp);
        Assert.Contains("\"HelmetLeather\"", File.ReadAllText(Path.Combine(EngineHost.DataPath, "app_etc", "savegame")));
        Assert.Equal("HelmetLeather_SC", LastEvent("Store_Item_Acquired").Parameters["Item"]);

        Tap("StorePrevious");
        Tap("StorePrevious");
        Tap("StorePrevious");
        Tap("StorePrevious");
        // Four presses back from HelmetLeather reach WeaponFalcata, which is priced in gems; the
        // refused purchase shows a popup, spends no coins and adds nothing to the inventory.
        Assert.Equal("WeaponFalcata", store.Focused.ItemData.Id);
        Tap("StoreBuy");
        Assert.Equal("You need more gems for this item.", PopupManager.Instance.Message);
        Assert.Equal(140, Profile.CurrentSoftCurrency);
        Assert.Null(Profile.PlayerInventory.Get("WeaponFalcata"));
    }
}
