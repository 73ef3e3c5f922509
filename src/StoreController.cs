using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The store list in its order, narrowed to a category when one is chosen, with the entry in focus,
/// the offer shown and the player's currencies.
/// </summary>
public class StoreController : MonoBehaviour {

    public UIButton _btnBack;
    public UIButton _btnStats;
    public UIButton _btnNext;
    public UIButton _btnPrevious;
    public UIButton _btnBuy;
    public UIButton _btnCompare;
    public ItemCompareController _itemCompare;

    public System.Action EventGoToLeagueMenu;
    public System.Action EventGoToEnemySelection;
    public System.Action EventPlayerStats;

    private PlayerProfile _playerProfile;
    private StoreDatabase _storeDatabase;
    private string _background;
    private bool _tournamentEnd;
    private List<StoreData> _list = new List<StoreData>();
    private string _category = string.Empty;
    private StoreData _focused;
    private StoreData _offer;
    private int _softCurrency;
    private int _hardCurrency;

    public List<StoreData> List {
        get { return _list; }
    }

    public string Category {
        get { return _category; }
    }

    public StoreData Focused {
        get { return _focused; }
    }

    public StoreData Offer {
        get { return _offer; }
    }

    public int SoftCurrency {
        get { return _softCurrency; }
    }

    public int HardCurrency {
        get { return _hardCurrency; }
    }

    public void Awake() {
        Utils.AddTapDelegate(_btnBack, BackKey);
        Utils.AddTapDelegate(_btnStats, delegate {
            if (EventPlayerStats != null) EventPlayerStats();
        });
        Utils.AddTapDelegate(_btnNext, delegate { MoveFocus(1); });
        Utils.AddTapDelegate(_btnPrevious, delegate { MoveFocus(-1); });
        Utils.AddTapDelegate(_btnBuy, Buy);
        Utils.AddTapDelegate(_btnCompare, Compare);
        _itemCompare.EventCloseCompare = delegate {
            _itemCompare.SetWindowVisible(false);
            // Destroy takes effect at the end of the frame; counting down keeps each index valid
            // either way.
            foreach (Transform pivot in new Transform[] { _itemCompare._equippedCardPivot, _itemCompare._storeCardPivot }) {
                for (int i = pivot.childCount - 1; i >= 0; i--) {
                    Destroy(pivot.GetChild(i).gameObject);
                }
            }
        };
    }

    /// <summary>Moves the focus through the shown list, wrapping at either end.</summary>
    private void MoveFocus(int step) {
        if (_list.Count > 0) {
            int index = _list.IndexOf(_focused);
            // Focus that is null or not in the list goes to the first entry. Adding Count keeps
            // the index non-negative: with 5 entries, one back from 0 gives (0 - 1 + 5) % 5 = 4,
            // and one forward from 4 gives 0.
            _focused = _list[index < 0 ? 0 : (index + step + _list.Count) % _list.Count];
        }
    }

    private void Buy() {
        if (_focused != null) {
            // Currencies, the offer and the list are refreshed when the helper calls back.
            BuyHelperFactory.Instance.GetBuyHelper(BuyHelper.ScreenID.Store).Buy(_focused, delegate {
                PlayerStatsChanged();
                DecideOffer();
                // The focus is kept even if its entry left the list; the next move then goes to
                // the first entry.
                RefreshList();
            });
        }
    }

    /// <summary>An equippable in focus is compared with the item of its type the player wears.</summary>
    private void Compare() {
        ItemEquippable item = _focused == null ? null : _focused.ItemData as ItemEquippable;
        if (item != null) {
            _itemCompare.Init(_playerProfile.GetItemEquipped(ItemEquippable.GetEquipType(item)), _focused, _playerProfile);
        }
    }

    public void Init(PlayerProfile playerProfile, StoreDatabase storeDatabase, string background, bool tournamentEnd) {
        _playerProfile = playerProfile;
        _storeDatabase = storeDatabase;
        _background = background;
        _tournamentEnd = tournamentEnd;
        // These run after the fields are set, since they read the profile and the database.
        PlayerStatsChanged();
        DecideOffer();
        RefreshList();
    }

    public void SetInitialItem(string itemId) {
        // Only the list as shown is searched, so call this after Init and after any category is
        // set; no match leaves the focus unchanged.
        foreach (StoreData entry in _list) {
            if (entry.ItemData.Id == itemId) {
                _focused = entry;
                return;
            }
        }
    }

    public void SetInitialCategory(string categoryId) {
        // An empty id keeps the current category and focus.
        if (categoryId != string.Empty) {
            _category = categoryId;
            RefreshList();
            _focused = _list.Count > 0 ? _list[0] : null;
        }
    }

    /// <summary>Subscriptions the player already has are not offered again.</summary>
    public void RefreshList() {
        // OrderBy is stable, so entries with equal Order keep the database order.
        _list = _storeDatabase.Where(
            i => i.VisibleOnStore && (_category == string.Empty || i.Category == _category) && !IsSubscribed(i)).OrderBy(
                i => i.Order).ToList();
    }

    public void PlayerStatsChanged() {
        _softCurrency = _playerProfile.CurrentSoftCurrency;
        _hardCurrency = _playerProfile.CurrentHardCurrency;
    }

    /// <summary>A subscription the player lacks when subscriptions are sold, else a currency pack.</summary>
    public void DecideOffer() {
        _offer = null;
        // The first qualifying subscription by Order wins at once; failing that, the first
        // currency pack; else null. Visibility is not checked, so the offer may be an entry hidden
        // from the list.
        foreach (StoreData entry in _storeDatabase.OrderBy(i => i.Order)) {
            if (entry.ItemData is ItemSubscription && GWallet.IsSubscriptionAvailable() && !IsSubscribed(entry)) {
                _offer = entry;
                return;
            }
            if (entry.ItemData is ItemCurrency && _offer == null) {
                _offer = entry;
            }
        }
    }

    private bool IsSubscribed(StoreData entry) {
        ItemSubscription subscription = entry.ItemData as ItemSubscription;
        return subscription != null && GWallet.isSubscriberToPlan(subscription.SubscriptionID);
    }

    public void BackKey() {
        Utils.GoBack(EventGoToEnemySelection, EventGoToLeagueMenu);
    }
}
