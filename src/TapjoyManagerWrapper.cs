public static class TapjoyManagerWrapper {

    public static bool tapjoyInit;

    public static void Init(string appId, string secretKey) {
        TapjoyAndroid.init(appId, secretKey);
        // Set only after init returns, so it stays false if init throws.
        tapjoyInit = true;
    }
}
