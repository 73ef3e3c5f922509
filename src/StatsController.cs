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

    private float _baseHp;
    private string _upgradeItemId = string.Empty;

    public float BaseHp {
        get { return _baseHp; }
    }

    public void Awake() {
        Utils.AddTapDelegate(_btnBack, Back);
        Utils.AddTapDelegate(_btnStore, delegate {
            if (EventOnGoToStore != null) EventOnGoToStore();
        });
        Utils.AddTapDelegate(_btnUpgrade, delegate {
            // The id is read at tap time, so it is the one set by the latest Init.
            if (EventGoToItemInStore != null) EventGoToItemInStore(_upgradeItemId);
        });
    }

    public void Init(PlayerProfile playerProfile, string background, string environmentMap, bool tournamentEnd) {
        _baseHp = playerProfile.PlayerConfig.Stats.BaseHp;

        ArrayList upgrades = new ArrayList();
        ItemSugestionController.GetSuggestedItemOfType(ref upgrades, playerProfile, ItemEquippable.EquipType.Weapon, true);
        // Only the first suggestion is used; with none the id is empty and the upgrade button is
        // hidden.
        _upgradeItemId = upgrades.Count > 0 ? ((StoreData)upgrades[0]).ItemData.Id : string.Empty;
        _btnUpgrade.gameObject.active = upgrades.Count > 0;
    }

    public void Back() {
        Utils.GoBack(EventGoToEnemySelection, EventGoToLeagueMenu);
    }
}
