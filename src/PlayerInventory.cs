/*
 * The player's items as a list of ItemInventory entries, one per item id when filled through Add.
 * It supports lookup by id, equipping one item per slot type, and counting the three potions by
 * fixed ids. Enumeration walks the live list.
 */
using System.Collections;
using System.Collections.Generic;

public class PlayerInventory : IEnumerable<ItemInventory> {

    private List<ItemInventory> _items = new List<ItemInventory>();

    public IEnumerator<ItemInventory> GetEnumerator() {
        return _items.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator() {
        return GetEnumerator();
    }

    public ItemInventory Get(string id) {
        foreach (ItemInventory entry in _items) {
            // A linear search that returns the first entry whose item has the id, or null.
            if (entry.ItemData.Id == id) {
                return entry;
            }
        }
        return null;
    }

    public ItemInventory Add(ItemData item, int amount) {
        ItemInventory entry = Get(item.Id);
        if (entry == null) {
            entry = new ItemInventory();
            entry.ItemData = item;
            _items.Add(entry);
        }
        // An existing entry's amount grows instead of a second entry being added. A negative
        // amount lowers it, and the entry stays even at zero.
        entry.Amount += amount;
        return entry;
    }

    public void Clear() {
        _items.Clear();
    }

    /// <summary>Equips the item, taking the one of the same type off.</summary>
    public void Equip(ItemEquippable item) {
        foreach (ItemInventory entry in _items) {
            ItemEquippable equippable = entry.ItemData as ItemEquippable;
            // Every equippable entry of the item's slot is set: true for the entry holding this
            // item, false for the rest. If the item is not in the inventory, that slot ends up
            // with nothing equipped.
            if (equippable != null && ItemEquippable.GetEquipType(equippable) == ItemEquippable.GetEquipType(item)) {
                entry.Equipped = entry.ItemData == item;
            }
        }
    }

    public ItemEquippable GetEquipped(ItemEquippable.EquipType type) {
        foreach (ItemInventory entry in _items) {
            ItemEquippable equippable = entry.ItemData as ItemEquippable;
            // Returns the first equipped match in list order, or null.
            if (entry.Equipped && equippable != null && ItemEquippable.GetEquipType(equippable) == type) {
                return equippable;
            }
        }
        return null;
    }

    public int GetHealthPotionAmount() {
        return GetAmount("HealthPotion");
    }

    public int GetStaminaPotionAmount() {
        return GetAmount("StaminaPotion");
    }

    public int GetAttackPotionAmount() {
        return GetAmount("AttackPotion");
    }

    private int GetAmount(string id) {
        ItemInventory entry = Get(id);
        // A potion missing from the inventory counts as 0.
        return entry == null ? 0 : entry.Amount;
    }
}
