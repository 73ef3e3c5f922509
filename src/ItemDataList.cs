/*
 * An asset that groups an array of items for the item database to index.
 */
using UnityEngine;

public class ItemDataList : ScriptableObject {

    public ItemData[] _items = new ItemData[0];

    public ItemData[] Items {
        get { return _items; }
    }
}
