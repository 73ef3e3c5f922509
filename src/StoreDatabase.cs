using System.Collections;
using System.Collections.Generic;

public class StoreDatabase : IEnumerable<StoreData> {

    private List<StoreData> _entries;

    public StoreDatabase(List<StoreData> entries) {
        // Keeps the given list itself, so later changes to it show when enumerating.
        _entries = entries;
    }

    public IEnumerator<StoreData> GetEnumerator() {
        return _entries.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator() {
        return GetEnumerator();
    }
}
