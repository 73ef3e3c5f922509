/*
 * An item that bundles other items as its elements.
 */
using UnityEngine;

public class ItemSet : ItemData {

    public ItemData[] _elements = new ItemData[0];

    public ItemData[] Elements {
        get { return _elements; }
    }
}
