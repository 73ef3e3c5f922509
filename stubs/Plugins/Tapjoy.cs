// Plug-in stand-in for the Tapjoy offers binding (TapjoyAndroid, TapjoyAndroidManager): it records
// what was asked and gives nothing.
using UnityEngine;
using System.Collections.Generic;

public class TapjoyAndroidManager : MonoBehaviour {
}

public static class TapjoyAndroid {

    public static List<string> Requests = new List<string>();

    public static void init(string appId, string secretKey) {
        Requests.Add("init");
    }

    public static void getTapPoints() {
        Requests.Add("getTapPoints");
    }
}
