using System.Collections;
using UnityEngine;

/// <summary>The player's level and stats, with the store and a suggested weapon upgrade.</summary>
public class StatsController : MonoBehaviour {

    public UIButton _btnBack;
    public UIButton _btnStore;
    public UIButton _btnUpgrade;

    public System.Action EventGoToLeagueMenu;
    public System.Action EventGoToEnemySelection;
    public System.Action EventOnGoToStore;
    public System.Action<string> EventGoToItemInStore;

    private int _level;
    private int _experience;
    private float _hp;
    private float _baseHp;
    private float _attack;
    private float _stamina;
    private string _upgradeItemId = string.Empty;

    public int Level {
        get { return _level; }
    }

    public float Hp {
        get { return _hp; }
    }

    public float BaseHp {
        get { return _baseHp; }
    }

    public string UpgradeItemId {
        get { return _upgradeItemId; }
    }

    public void Awake() {
        Utils.AddTapDelegate(_btnBack, Back);
        Utils.AddTapDelegate(_btnStore, delegate {
            if (EventOnGoToStore != null) EventOnGoToStore();
        });
        Utils.AddTapDelegate(_btnUpgrade, delegate {
            if (EventGoToItemInStore != null) EventGoToItemInStore(_upgradeItemId);
        });
    }

    public void Init(PlayerProfile playerProfile, string background, string environmentMap, bool tournamentEnd) {
        _level = playerProfile.CurrentLevel;
        _experience = playerProfile.Experience;
        _hp = playerProfile.PlayerConfig.Stats.Hp;
        _baseHp = playerProfile.PlayerConfig.Stats.BaseHp;
        _attack = playerProfile.PlayerConfig.Stats.BaseAttackPower;
        _stamina = playerProfile.PlayerConfig.Stats.BaseStamina;

        ArrayList upgrades = new ArrayList();
        ItemSugestionController.GetSuggestedItemOfType(ref upgrades, playerProfile, ItemEquippable.EquipType.Weapon, true);
        _upgradeItemId = upgrades.Count > 0 ? ((StoreData)upgrades[0]).ItemData.Id : string.Empty;
        _btnUpgrade.gameObject.active = upgrades.Count > 0;
    }

    public void Back() {
        Utils.GoBack(EventGoToEnemySelection, EventGoToLeagueMenu);
    }
}
