/*
 * Holds the player's persistent state: soft and hard currency, experience, launch count, tutorial
 * defeats, the start-of-combat potion flags, the wallet account and the inventory. Level and stats
 * are derived rather than stored: CurrentLevel looks the experience up in the level table, and
 * UpdateStats rebuilds the stats in PlayerConfig from the stats table, the level and the equipped
 * items. AddExperience, Equip and Load all call UpdateStats, so the stats follow each change. Save
 * writes the fields and the inventory into a SaveObject under fixed keys, and Load reads the same
 * keys back with defaults before filling in default items.
 */
using UnityEngine;

public class PlayerProfile {

    private LevelTable _levelTable;
    private DefaultItemsTable _defaultItemsTable;
    private PlayerStatsTable _playerStatsTable;

    private PlayerInventory _inventory = new PlayerInventory();
    private PlayerConfig _playerConfig = new PlayerConfig();
    private int _softCurrency;
    private int _hardCurrency;
    private int _experience;
    private int _launchTime;
    private int _timesDefeatedOnTutorial;
    private bool _staminaPotionUsed;
    private bool _attackPotionUsed;
    private string _walletAccount = string.Empty;
    private bool _walletChanged;

    /// <summary>
    /// The three tables kept here are read by CurrentLevel, UpdateStats and Load.
    /// </summary>
    public PlayerProfile(string profileId, LevelTable levelTable, DefaultItemsTable defaultItemsTable, PlayerStatsTable playerStatsTable, FansBonusTable fansBonusTable, TimedEventManager timedEventManager) {
        _levelTable = levelTable;
        _defaultItemsTable = defaultItemsTable;
        _playerStatsTable = playerStatsTable;
    }

    public PlayerInventory PlayerInventory {
        get { return _inventory; }
    }

    public PlayerConfig PlayerConfig {
        get { return _playerConfig; }
    }

    public int CurrentSoftCurrency {
        get { return _softCurrency; }
    }

    public int CurrentHardCurrency {
        get { return _hardCurrency; }
    }

    public int Experience {
        get { return _experience; }
    }

    public int CurrentLevel {
        // Worked out on every read, so the level changes as soon as the experience does.
        get { return _levelTable.GetLevel(_experience); }
    }

    public int LaunchTime {
        get { return _launchTime; }
    }

    public int TimesDefeatedOnTutorial {
        get { return _timesDefeatedOnTutorial; }
        set { _timesDefeatedOnTutorial = value; }
    }

    public bool StaminaPotionUsed {
        get { return _staminaPotionUsed; }
        set { _staminaPotionUsed = value; }
    }

    public bool AttackPotionUsed {
        get { return _attackPotionUsed; }
        set { _attackPotionUsed = value; }
    }

    public void AddSoftCurrency(int amount) {
        _softCurrency += amount;
    }

    public void AddHardCurrency(int amount, string reason) {
        _hardCurrency += amount;
        Debug.Log("Hard currency " + amount + " added: " + reason);
    }

    /// <summary>Adds experience and says whether the player reached a new level.</summary>
    public bool AddExperience(int amount) {
        // The level is taken before the experience is added so the two can be compared: level 3
        // before and level 4 after returns true. The stats are rebuilt before returning, so a
        // level-up's growth applies at once.
        int level = CurrentLevel;
        _experience += amount;
        UpdateStats();
        return CurrentLevel > level;
    }

    public ItemEquippable GetItemEquipped(ItemEquippable.EquipType type) {
        return _inventory.GetEquipped(type);
    }

    /// <summary>Owns the item and wears it in place of the one of its type; the stats follow.</summary>
    public void Equip(ItemEquippable item) {
        // An item not yet owned is added with amount 1 before it is equipped; an item already
        // owned keeps its amount.
        if (_inventory.Get(item.Id) == null) {
            _inventory.Add(item, 1);
        }
        _inventory.Equip(item);
        UpdateStats();
    }

    public ItemInventory GetItemPotion(string id) {
        return _inventory.Get(id);
    }

    /// <summary>Counts the launch and clears what must not outlive a power-off.</summary>
    public void Launching() {
        // The launch counter grows by one on each call, and both potion flags go back to false.
        _launchTime++;
        _staminaPotionUsed = false;
        _attackPotionUsed = false;
    }

    public void transfer() {
        transfer(false);
    }

    /// <summary>
    /// Moves the hard currency bought through the wallet into the profile. Only a transfer that
    /// may create the wallet account does so when the profile has none yet.
    /// </summary>
    public void transfer(bool createAccount) {
        // Nothing happens while the wallet is unavailable, not even account creation.
        if (!GWallet.Available()) {
            return;
        }
        // An empty account string means no account exists yet; Load also restores an empty string
        // when the key is missing.
        if (_walletAccount == string.Empty) {
            if (!createAccount) {
                return;
            }
            _walletAccount = GWallet.createAccount();
        }
        // Only a positive credit changes the profile and sets the change flag; zero or a negative
        // credit is ignored.
        int credit = GWallet.transferBalance();
        if (credit > 0) {
            AddHardCurrency(credit, "wallet");
            _walletChanged = true;
        }
    }

    /// <summary>Whether a transfer changed the profile since the last call.</summary>
    public bool gwalletIsChanged() {
        // Reading the flag clears it, so two calls after one transfer return true and then false.
        bool changed = _walletChanged;
        _walletChanged = false;
        return changed;
    }

    /// <summary>Base stats are the table's, grown with the level, plus the equipped items'.</summary>
    private void UpdateStats() {
        // Level 1 gives the base value, and each level above it adds one per-level step: with a
        // base hp of 100 and 10 per level, level 4 gives 100 + 10 × 3 = 130.
        float hp = _playerStatsTable.BaseStats.Hp + _playerStatsTable.StatsPerLevel.Hp * (CurrentLevel - 1);
        float attack = _playerStatsTable.BaseStats.Attack + _playerStatsTable.StatsPerLevel.Attack * (CurrentLevel - 1);
        float stamina = _playerStatsTable.BaseStats.Stamina + _playerStatsTable.StatsPerLevel.Stamina * (CurrentLevel - 1);
        // Only entries that are marked equipped and hold an ItemEquippable add their stats;
        // potions and unequipped gear are skipped.
        foreach (ItemInventory entry in _inventory) {
            ItemEquippable item = entry.ItemData as ItemEquippable;
            if (entry.Equipped && item != null) {
                hp += item.Stats.Hp;
                attack += item.Stats.Attack;
                stamina += item.Stats.Stamina;
            }
        }
        // Attack and stamina are set to the new base, dropping their previous values, while
        // current hp is only lowered to the new cap and never raised: hp 140 under a cap of 130
        // becomes 130, and hp 90 stays 90.
        PlayerConfig.PlayerStats stats = _playerConfig.Stats;
        stats.BaseHp = hp;
        stats.BaseAttackPower = attack;
        stats.AttackPower = attack;
        stats.BaseStamina = stamina;
        stats.Stamina = stamina;
        if (stats.Hp > hp) {
            stats.Hp = hp;
        }
    }

    /// <summary>
    /// The keys written here must match the ones Load reads.
    /// </summary>
    public void Save(SaveObject saveObject, SaveDocument document) {
        saveObject["SoftCurrency"] = _softCurrency;
        saveObject["HardCurrency"] = _hardCurrency;
        saveObject["Experience"] = _experience;
        saveObject["LaunchTime"] = _launchTime;
        saveObject["TimesDefeatedOnTutorial"] = _timesDefeatedOnTutorial;
        saveObject["StaminaPotionUsed"] = _staminaPotionUsed;
        saveObject["AttackPotionUsed"] = _attackPotionUsed;
        saveObject["WalletAccount"] = _walletAccount;
        saveObject["Hp"] = _playerConfig.Stats.Hp;
        saveObject["StartingHp"] = _playerConfig.Stats.StartingHp;

        SaveObject inventory = new SaveObject();
        // Each inventory entry is stored under its item id, with its amount and equipped flag.
        foreach (ItemInventory entry in _inventory) {
            SaveObject item = new SaveObject();
            item["Amount"] = entry.Amount;
            item["Equipped"] = entry.Equipped;
            inventory[entry.ItemData.Id] = item;
        }
        saveObject["Inventory"] = inventory;
    }

    public void Load(SaveObject saveObject, SaveDocument document) {
        // A null save is treated as an empty one, so every field falls back to its default, as for
        // a new profile.
        if (saveObject == null) {
            saveObject = new SaveObject();
        }
        _softCurrency = saveObject.GetInt("SoftCurrency", 0);
        _hardCurrency = saveObject.GetInt("HardCurrency", 0);
        _experience = saveObject.GetInt("Experience", 0);
        _launchTime = saveObject.GetInt("LaunchTime", 0);
        _timesDefeatedOnTutorial = saveObject.GetInt("TimesDefeatedOnTutorial", 0);
        _staminaPotionUsed = saveObject.GetBool("StaminaPotionUsed", false);
        _attackPotionUsed = saveObject.GetBool("AttackPotionUsed", false);
        _walletAccount = saveObject.GetString("WalletAccount", string.Empty);

        ItemDatabase database = GameManager.Instance.ItemDatabase;
        // The inventory is rebuilt from scratch, and saved ids that the database does not know are
        // skipped.
        _inventory.Clear();
        SaveObject inventory = saveObject["Inventory"] as SaveObject;
        if (inventory != null) {
            foreach (string id in inventory.Keys) {
                ItemData item = database.GetItem(id);
                SaveObject entry = (SaveObject)inventory[id];
                if (item != null) {
                    // Add returns the entry, and the saved equipped flag is then set on it.
                    _inventory.Add(item, entry.GetInt("Amount", 0)).Equipped = entry.GetBool("Equipped", false);
                }
            }
        }
        // Default items are handled after the saved ones. Non-equippables are passed to Add with
        // amount 0, and a default equippable is equipped only when nothing of its type is equipped
        // yet, so saved gear takes precedence.
        foreach (string id in _defaultItemsTable.ItemIds) {
            ItemData item = database.GetItem(id);
            ItemEquippable equippable = item as ItemEquippable;
            if (equippable == null) {
                _inventory.Add(item, 0);
            }
            else if (GetItemEquipped(ItemEquippable.GetEquipType(equippable)) == null) {
                Equip(equippable);
            }
        }

        // The stats are rebuilt after all items are in and before hp is restored, so the saved hp
        // can be capped at the new base: a saved 150 with a base of 130 gives 130. With no saved
        // value, hp starts full, and StartingHp falls back to the restored hp.
        UpdateStats();
        PlayerConfig.PlayerStats stats = _playerConfig.Stats;
        stats.Hp = Mathf.Min(saveObject.GetFloat("Hp", stats.BaseHp), stats.BaseHp);
        stats.StartingHp = saveObject.GetFloat("StartingHp", stats.Hp);
    }
}
