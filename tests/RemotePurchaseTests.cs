/*
 * Checks how RemotePurchase turns answers from CInAppPurchase and IABAndroid into its events. Each
 * test queues the store's next answer with AnswerNextPurchase, makes the call, then reads the
 * strings its listeners gathered in Answers. StartWithNewPurchaseService disposes the instance the
 * game made, so each test listens to a fresh one. The last test checks that a game restart
 * disposes the service too, and that the old instance hears nothing afterwards.
 */
using System.Collections.Generic;
using Xunit;

public class RemotePurchaseTests : GameTest {

    private RemotePurchase Purchase;
    private List<string> Answers = new List<string>();

    private void StartWithNewPurchaseService() {
        StartAtLeagueMenu();
        // Disposing the game's instance makes the next read of Instance return a new object. Its
        // listeners are set with =, which replaces any earlier delegate.
        RemotePurchase.Instance.Dispose();
        Purchase = RemotePurchase.Instance;
        Purchase.EventPurchaseSucessfull = delegate(string product, int quantity) { Answers.Add("paid " + product + " x" + quantity); };
        Purchase.EventPurchaseFail = delegate(string error) { Answers.Add(error); };
    }

    [Fact]
    public void APurchaseIsUnpaidUnlessTheStoreSaysOtherwiseOrTimesOut() {
        StartWithNewPurchaseService();

        // With no answer queued, the first purchase fails; cancelled and succeeded answers give
        // their own results, and Timeout reports a timeout. While a listener takes the paid
        // purchase, soft currency stays at the save's 200.
        Purchase.PurchaseProduct("coins_pack_1", 1);
        CInAppPurchase.AnswerNextPurchase(ICInAppPurchaseDelegate.BuyProductState.BuyProductStateCancelled);
        Purchase.PurchaseProduct("coins_pack_1", 1);
        CInAppPurchase.AnswerNextPurchase(ICInAppPurchaseDelegate.BuyProductState.BuyProductStateSucceeded);
        Purchase.PurchaseProduct("coins_pack_1", 1);
        Purchase.Timeout();
        Assert.Equal(new string[] { "purchase.failed", "purchase.cancelled", "paid coins_pack_1 x1", "purchase.timeout" }, Answers.ToArray());
        Assert.Equal(200, Profile.CurrentSoftCurrency);

        // With nobody listening, a paid purchase goes to the game as a restored one.
        Purchase.EventPurchaseSucessfull = null;
        CInAppPurchase.AnswerNextPurchase(ICInAppPurchaseDelegate.BuyProductState.BuyProductStateSucceeded);
        Purchase.PurchaseProduct("coins_pack_1", 1);
        // 200 plus the 1000 this product adds here makes 1200.
        Assert.Equal(1200, Profile.CurrentSoftCurrency);
    }

    [Fact]
    public void RestoringBuysThePendingProductAndAnUnavailableServiceMeansNoNetwork() {
        StartWithNewPurchaseService();
        // Each restore buys the product held in purchasingProduct, so it is set before every call;
        // the successful restore clears it to null.
        Purchase.purchasingProduct = "coins_pack_1";
        IABAndroid.AnswerNextPurchase("RESULT_SERVICE_UNAVAILABLE");
        Purchase.RestoreTransactions();

        Purchase.purchasingProduct = "coins_pack_1";
        IABAndroid.AnswerNextPurchase("RESULT_USER_CANCELED");
        Purchase.RestoreTransactions();

        Purchase.purchasingProduct = "coins_pack_1";
        IABAndroid.AnswerNextPurchase("RESULT_OK");
        Purchase.RestoreTransactions();
        Assert.Equal(new string[] { "purchase.nonetwork", "purchase.cancelled", "paid coins_pack_1 x1" }, Answers.ToArray());
        Assert.Null(Purchase.purchasingProduct);
    }

    [Fact]
    public void BillingSupportAndProductDataAreReported() {
        StartWithNewPurchaseService();
        List<bool> canPay = new List<bool>();
        Purchase.EventCanMakePaiments = delegate(bool can) { canPay.Add(can); };
        List<RemotePurchase.ProductData> products = null;
        Purchase.EventProductDataReceived = delegate(List<RemotePurchase.ProductData> received) { products = received; };

        Purchase.CanMakePaiments();
        // Init while billing is unsupported reports false a third time. BillingSupported is then
        // set back to true, since the fixture's constructor does not reset it.
        IABAndroid.BillingSupported = false;
        Purchase.CanMakePaiments();
        CInAppPurchase.Init(new RemotePurchase.IAPDelegate(), "key", "GameManager");
        IABAndroid.BillingSupported = true;
        Assert.Equal(new bool[] { true, false, false }, canPay.ToArray());

        Purchase.RequestProductData("coins_pack_1");
        Assert.Equal("coins_pack_1", products[0].Identifier);
    }

    [Fact]
    public void ARestartDisposesTheServiceAndANewOneAnswersAlone() {
        StartWithNewPurchaseService();
        Assert.Equal(1, IABAndroidManager.SubscriberCount("pendingRequestEvent"));

        AppManager.Instance.Restart();
        Assert.Equal(0, IABAndroidManager.SubscriberCount("pendingRequestEvent"));
        Assert.Equal(0, IABAndroidManager.SubscriberCount("purchaseFailedEvent"));
        RunUntilState(GameManager.State.LEAGUE_SELECT);

        RemotePurchase fresh = RemotePurchase.Instance;
        Assert.NotSame(Purchase, fresh);
        List<string> freshAnswers = new List<string>();
        fresh.EventPurchaseFail = delegate(string error) { freshAnswers.Add(error); };
        fresh.purchasingProduct = "coins_pack_1";
        // With no answer queued, the restore fails with RESULT_ERROR, heard only by the new
        // instance.
        fresh.RestoreTransactions();
        Assert.Equal(new string[] { "RESULT_ERROR" }, freshAnswers.ToArray());
        Assert.Empty(Answers);
        fresh.Dispose();
    }
}
