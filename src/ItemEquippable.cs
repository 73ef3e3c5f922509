/*
 * An item worn in one of four slots, whose stats are turned into a single power score through a
 * weight table that all equippables share.
 */
using UnityEngine;

public class ItemEquippable : ItemData {

    public enum EquipType {
        Weapon,
        Armor,
        Shield,
        Helmet
    }

    /// <summary>
    /// Every equippable reads this one table in GetScore, so StatToPower should be set before any
    /// score is computed.
    /// </summary>
    private static PlayerStatsTable.StatValues _statToPower;

    public EquipType _equipType;
    public PlayerStatsTable.StatValues _stats = new PlayerStatsTable.StatValues();

    public static PlayerStatsTable.StatValues StatToPower {
        set { _statToPower = value; }
    }

    public PlayerStatsTable.StatValues Stats {
        get { return _stats; }
    }

    public static EquipType GetEquipType(ItemEquippable item) {
        return item._equipType;
    }

    /// <summary>The item's stats weighed by what each stat point is worth in power.</summary>
    public float GetScore() {
        // For example, Hp 10, Attack 5 and Stamina 0 with weights 1, 2 and 3 give 10 + 10 + 0 =
        // 20.
        return _stats.Hp * _statToPower.Hp + _stats.Attack * _statToPower.Attack + _stats.Stamina * _statToPower.Stamina;
    }
}
