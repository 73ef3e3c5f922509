/*
 * Opens the store from the league menu and checks the compare window. Two taps on StoreNext focus
 * the Drusus Blade. StoreCompare then puts the worn Gladius and the store item on their card
 * pivots, shows the frame and logs a compare event. CompareClose hides the frame again.
 */
using UnityEngine;
using Xunit;

public class ItemCompareControllerTests : GameTest {

    [Fact]
    public void TheStoreComparesTheFocusedWeaponWithTheWornOneAndClosesTheWindow() {
        StartAtLeagueMenu();
        Game.GotoState(GameManager.State.STORE);
        RunUntilState(GameManager.State.STORE);
        ItemCompareController compare = Find<ItemCompareController>("ItemCompare");
        MeshRenderer frame = Find<MeshRenderer>("CompareFrame");
        Assert.False(frame.enabled);

        Tap("StoreNext");
        Tap("StoreNext");
        Tap("StoreCompare");

        Transform equippedPivot = compare.transform.Find("CompareWindow/EquippedCardPivot");
        Transform storePivot = compare.transform.Find("CompareWindow/StoreCardPivot");
        ItemCardController equipped = equippedPivot.GetChild(0).GetComponent<ItemCardController>();
        Assert.Equal("Gladius", equipped.Title);
        Assert.Equal(20f, equipped.Score);
        Assert.True(equipped.Owned && equipped.Standalone);
        Assert.Equal("Drusus Blade", compare.StoreCard.Title);
        Assert.Equal("300 SC", compare.StoreCard.Price);
        Assert.False(compare.StoreCard.Owned);
        Assert.True(frame.enabled);
        Assert.Equal("WeaponDrusus_SC", LastEvent("Store_Item_Compare").Parameters["Item"]);

        Tap("CompareClose");
        Assert.False(frame.enabled);

        // Comparing a second item after closing must leave one card under each pivot, not two, and
        // closing again empties both pivots.
        Tap("StoreNext");
        Tap("StoreCompare");
        Assert.Equal(1, equippedPivot.childCount);
        Assert.Equal(1, storePivot.childCount);
        Assert.Equal("Spatha", compare.StoreCard.Title);
        Tap("CompareClose");
        Assert.Equal(0, equippedPivot.childCount + storePivot.childCount);
    }
}
