/*
 * Indexes every item of the given lists by id and gathers all their store entries into one
 * StoreDatabase, linking each entry back to the item that sells it.
 */
using System.Collections.Generic;

public class ItemDatabase {

    private Dictionary<string, ItemData> _items = new Dictionary<string, ItemData>();
    private StoreDatabase _storeDatabase;

    /// <summary>Every store entry gets the item it sells, and the store lists them all.</summary>
    public ItemDatabase(ItemDataList[] lists) {
        List<StoreData> entries = new List<StoreData>();
        foreach (ItemDataList list in lists) {
            foreach (ItemData item in list.Items) {
                // A later item with a repeated id overwrites the earlier one in the index, but the
                // store entries of both items stay in the list.
                _items[item.Id] = item;
                foreach (StoreData storeData in item.StoreData) {
                    storeData.ItemData = item;
                    entries.Add(storeData);
                }
            }
        }
        _storeDatabase = new StoreDatabase(entries);
    }

    public StoreDatabase StoreDatabase {
        get { return _storeDatabase; }
    }

    public ItemData GetItem(string id) {
        ItemData item;
        // An unknown id gives null instead of throwing.
        return _items.TryGetValue(id, out item) ? item : null;
    }
}
