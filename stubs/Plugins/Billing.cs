// Plug-in stand-ins for in-app billing: the cross-platform in-app purchase plug-in (CInAppPurchase,
// its delegate, transaction and product types, IAPListenerScript) and, beneath it on Android, the
// Google Play billing binding (IABAndroid, IABAndroidManager). They answer unpaid: a purchase ends
// failed or cancelled and a restore finds nothing, unless a test's own call sets the next answer.
using UnityEngine;
using System;
using System.Collections.Generic;

public abstract class ICInAppPurchaseDelegate {

    public enum SyncTransactionsState {
        SyncTransactionsStateSucceeded,
        SyncTransactionsStateFailed
    }

    public enum RequestProductDataState {
        RequestProductDataStateSucceeded,
        RequestProductDataStateFailed
    }

    public enum BuyProductState {
        BuyProductStateSucceeded,
        BuyProductStateCancelled,
        BuyProductStateFailed
    }

    public abstract void SyncTransactionsComplete(SyncTransactionsState state, ICInAppPurchaseTransaction[] transactions);
    public abstract void RequestProductDataComplete(RequestProductDataState state, ICInAppPurchaseProduct[] validProducts);
    public abstract void SubscriptionReceived(string receipt);
    public abstract void BuyProductComplete(BuyProductState state, ICInAppPurchaseTransaction transaction);
}

public abstract class ICInAppPurchaseTransaction {
    public abstract string GetProductIdentifier();
}

public abstract class ICInAppPurchaseProduct {
}

/// <summary>The game object that receives the plug-in's native callbacks.</summary>
public class IAPListenerScript : MonoBehaviour {
}

public static class CInAppPurchase {

    private class Transaction : ICInAppPurchaseTransaction {

        private string _productId;

        public Transaction(string productId) {
            _productId = productId;
        }

        public override string GetProductIdentifier() {
            return _productId;
        }
    }

    private static ICInAppPurchaseDelegate _delegate;
    private static ICInAppPurchaseDelegate.BuyProductState _nextAnswer = ICInAppPurchaseDelegate.BuyProductState.BuyProductStateFailed;

    public static void Init(ICInAppPurchaseDelegate del, string marketPublicKey, string listenerGameObjectName) {
        _delegate = del;
        IABAndroid.init(marketPublicKey);
    }

    public static bool IsAvailable() {
        return IABAndroid.BillingSupported;
    }

    /// <summary>A purchase here is answered at once, so no transaction is ever left to sync.</summary>
    public static void SyncTransactions() {
    }

    public static void BuyProduct(string productId) {
        ICInAppPurchaseDelegate.BuyProductState answer = _nextAnswer;
        _nextAnswer = ICInAppPurchaseDelegate.BuyProductState.BuyProductStateFailed;
        Console.WriteLine("[IAP] buy " + productId + ": " + answer);
        bool paid = answer == ICInAppPurchaseDelegate.BuyProductState.BuyProductStateSucceeded;
        _delegate.BuyProductComplete(answer, paid ? new Transaction(productId) : null);
    }

    /// <summary>For tests only: the answer the next BuyProduct gets.</summary>
    public static void AnswerNextPurchase(ICInAppPurchaseDelegate.BuyProductState answer) {
        _nextAnswer = answer;
    }

    /// <summary>For tests only: a new device, whose billing has learnt nothing yet.</summary>
    public static void Reset() {
        _delegate = null;
        _nextAnswer = ICInAppPurchaseDelegate.BuyProductState.BuyProductStateFailed;
        IABAndroid.Reset();
    }
}

public class IABAndroidManager : MonoBehaviour {

    public static event Action<string> purchaseSucceededEvent;
    public static event Action<string> purchaseCancelledEvent;
    public static event Action<string> purchaseFailedEvent;
    public static event Action<bool> billingSupportedEvent;
    public static event Action<bool> pendingRequestEvent;
    public static event Action transactionsRestoredEvent;
    public static event Action<string> transactionRestoreFailedEvent;

    internal static void PurchaseSucceeded(string productId) {
        if (purchaseSucceededEvent != null) purchaseSucceededEvent(productId);
    }

    internal static void PurchaseCancelled(string error) {
        if (purchaseCancelledEvent != null) purchaseCancelledEvent(error);
    }

    internal static void PurchaseFailed(string error) {
        if (purchaseFailedEvent != null) purchaseFailedEvent(error);
    }

    internal static void BillingSupported(bool supported) {
        if (billingSupportedEvent != null) billingSupportedEvent(supported);
    }

    internal static void PendingRequest(bool pending) {
        if (pendingRequestEvent != null) pendingRequestEvent(pending);
    }

    internal static void TransactionsRestored() {
        if (transactionsRestoredEvent != null) transactionsRestoredEvent();
    }

    /// <summary>How many handlers each event has, so a test can see what is still subscribed.</summary>
    public static int SubscriberCount(string eventName) {
        Delegate d = null;
        switch (eventName) {
            case "purchaseSucceededEvent": d = purchaseSucceededEvent; break;
            case "purchaseCancelledEvent": d = purchaseCancelledEvent; break;
            case "purchaseFailedEvent": d = purchaseFailedEvent; break;
            case "billingSupportedEvent": d = billingSupportedEvent; break;
            case "pendingRequestEvent": d = pendingRequestEvent; break;
            case "transactionsRestoredEvent": d = transactionsRestoredEvent; break;
            case "transactionRestoreFailedEvent": d = transactionRestoreFailedEvent; break;
        }
        return d == null ? 0 : d.GetInvocationList().Length;
    }
}

public static class IABAndroid {

    /// <summary>Whether the stand-in device has Google Play billing.</summary>
    public static bool BillingSupported = true;
    private static string _nextAnswer = "RESULT_ERROR";
    private static List<string> _owned = new List<string>();

    public static void init(string publicKey) {
        IABAndroidManager.BillingSupported(BillingSupported);
    }

    public static void purchaseProduct(string productId) {
        string answer = _nextAnswer;
        _nextAnswer = "RESULT_ERROR";
        Console.WriteLine("[IAB] purchase " + productId + ": " + answer);
        if (answer == "RESULT_OK") {
            _owned.Add(productId);
            IABAndroidManager.PurchaseSucceeded(productId);
        }
        else if (answer == "RESULT_USER_CANCELED") {
            IABAndroidManager.PurchaseCancelled(answer);
        }
        else {
            IABAndroidManager.PurchaseFailed(answer);
        }
    }

    /// <summary>Replays the purchases the account owns, then reports the restore done.</summary>
    public static void restoreTransactions() {
        IABAndroidManager.PendingRequest(true);
        foreach (string productId in _owned.ToArray()) {
            IABAndroidManager.PurchaseSucceeded(productId);
        }
        IABAndroidManager.PendingRequest(false);
        IABAndroidManager.TransactionsRestored();
    }

    internal static void Reset() {
        BillingSupported = true;
        _nextAnswer = "RESULT_ERROR";
        _owned.Clear();
    }

    /// <summary>For tests only: the billing result the next purchaseProduct gets.</summary>
    public static void AnswerNextPurchase(string result) {
        _nextAnswer = result;
    }
}
