/*
 * An item carrying a soft currency amount and a hard currency amount, both serialized fields.
 */
using UnityEngine;

public class ItemCurrency : ItemData {

    public int _softCurrency;
    public int _hardCurrency;

    public int SoftCurrency {
        get { return _softCurrency; }
    }

    public int HardCurrency {
        get { return _hardCurrency; }
    }
}
