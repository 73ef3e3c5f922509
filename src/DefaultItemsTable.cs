using UnityEngine;

/// <summary>The items every profile has: an equipment piece for each slot and each potion.</summary>
public class DefaultItemsTable : ScriptableObject {

    public string[] _itemIds = new string[0];

    public string[] ItemIds {
        get { return _itemIds; }
    }
}
