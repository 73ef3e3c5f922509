// Plug-in stand-in for the wallet service (GWallet, GWalletBehavior): unavailable, with no balance
// and no plans, unless a test sets them.
using UnityEngine;
using System.Collections.Generic;

public class GWalletBehavior : MonoBehaviour {
}

public static class GWallet {

    public static bool available;
    public static bool subscriptionAvailable;
    public static int balance;
    public static List<string> plans = new List<string>();

    public static bool Available() {
        return available;
    }

    public static bool IsSubscriptionAvailable() {
        return available && subscriptionAvailable;
    }

    public static bool isSubscriberToPlan(string planId) {
        return available && plans.Contains(planId);
    }

    /// <summary>0 when the player subscribes to a plan, 1 when not.</summary>
    public static int isSubscriber() {
        return available && plans.Count > 0 ? 0 : 1;
    }

    /// <summary>Hands over the hard currency bought through the wallet since the last call.</summary>
    public static int transferBalance() {
        if (!available) {
            return 0;
        }
        int amount = balance;
        balance = 0;
        return amount;
    }

    public static string createAccount() {
        return available ? "wallet-" + System.Environment.MachineName : null;
    }
}
