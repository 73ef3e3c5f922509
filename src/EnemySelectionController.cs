/*
 * Awake wires each button to a public event, so the screen's owner decides what happens; only the
 * options button acts itself, opening the options panel. Init runs once per tier. It shows only
 * the combat buttons inside the tier's combat count that are not won yet. It also caches the
 * profile's currencies, picks the first suggested item for the suggested item button and starts
 * the camera's idle sway. UpdateCurrencies must run after Init, because it reads the profile that
 * Init stores.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// The current tier's combats, a button each for those not won yet, with the player's currencies,
/// a suggested store item, the store, the options panel and the way back to the league menu.
/// </summary>
public class EnemySelectionController : MonoBehaviour {

    public GameObject _optionsPanel;
    public UIButton[] _combatButtons = new UIButton[0];
    public UIButton _btnBack;
    public UIButton _btnStore;
    public UIButton _btnSuggestedItem;
    public UIButton _btnOptions;
    public EnemySelectionCamera _camera;
    public IdleCameraBehaviour.IdleConfig _idleConfig = new IdleCameraBehaviour.IdleConfig();
    public string _storeCategory = "Potions";

    public System.Action<int> EventOnCombatSelected;
    public System.Action<string> EventGoToItemInStore;
    public System.Action<string> EventGoToCategoryInStore;
    public System.Action EventGoToLeagueMenu;

    private PlayerProfile _playerProfile;
    private int _softCurrency;
    private int _hardCurrency;
    private string _suggestedItemId = string.Empty;

    public int SoftCurrency {
        get { return _softCurrency; }
    }

    public int HardCurrency {
        get { return _hardCurrency; }
    }

    public void Awake() {
        for (int i = 0; i < _combatButtons.Length; i++) {
            // A separate method gives each delegate its own combatIndex; a lambda written inside
            // the loop would capture the shared loop variable.
            AddCombatButton(_combatButtons[i], i);
        }
        Utils.AddTapDelegate(_btnBack, delegate {
            if (EventGoToLeagueMenu != null) EventGoToLeagueMenu();
        });
        Utils.AddTapDelegate(_btnStore, delegate {
            if (EventGoToCategoryInStore != null) EventGoToCategoryInStore(_storeCategory);
        });
        Utils.AddTapDelegate(_btnSuggestedItem, delegate {
            if (EventGoToItemInStore != null) EventGoToItemInStore(_suggestedItemId);
        });
        Utils.AddTapDelegate(_btnOptions, delegate {
            WindowManager.Instance.Open(_optionsPanel);
        });
        // Hidden at start; it appears only when WindowManager opens it.
        _optionsPanel.active = false;
    }

    private void AddCombatButton(UIButton button, int combatIndex) {
        Utils.AddTapDelegate(button, delegate {
            if (EventOnCombatSelected != null) EventOnCombatSelected(combatIndex);
        });
    }

    public void Init(PlayerProfile playerProfile, Tier tier, bool[] wonCombats) {
        _playerProfile = playerProfile;
        for (int i = 0; i < _combatButtons.Length; i++) {
            // wonCombats is read only at indices inside the tier, so it needs at least as many
            // entries as the tier has combats.
            _combatButtons[i].gameObject.active = i < tier.Combats.Length && !wonCombats[i];
        }
        UpdateCurrencies();

        ArrayList suggestions = new ArrayList();
        ItemSugestionController.GetAllSuggestedItens(ref suggestions, playerProfile, true);
        // The id stays empty when nothing is suggested, and the suggested item button is hidden in
        // that case.
        _suggestedItemId = suggestions.Count > 0 ? ((StoreData)suggestions[0]).ItemData.Id : string.Empty;
        _btnSuggestedItem.gameObject.active = suggestions.Count > 0;

        _camera.ExecuteIdle(_idleConfig);
    }

    public void UpdateCurrencies() {
        _softCurrency = _playerProfile.CurrentSoftCurrency;
        _hardCurrency = _playerProfile.CurrentHardCurrency;
    }
}
