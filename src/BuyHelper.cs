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
}
