/// <summary>
/// A lazily created single instance that keeps the profile passed to Init and gives each caller a
/// new BuyHelper bound to it. Init must run first, or the helpers are built with a null profile.
/// </summary>
public class BuyHelperFactory {

    private static BuyHelperFactory _instance;
    private PlayerProfile _playerProfile;
    private StoreDatabase _storeDatabase;

    public static BuyHelperFactory Instance {
        get {
            if (_instance == null) {
                _instance = new BuyHelperFactory();
            }
            return _instance;
        }
    }

    public void Init(PlayerProfile profile, StoreDatabase store) {
        _playerProfile = profile;
        _storeDatabase = store;
    }

    public BuyHelper GetBuyHelper(BuyHelper.ScreenID screenId) {
        return new BuyHelper(_playerProfile, screenId);
    }
}
