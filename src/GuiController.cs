/*
 * Holds the HUD's state rather than drawing it. Awake routes each button tap to the
 * PlayerController, gated by a flag. Init subscribes to the player's events, so those flags, the
 * potion records and the bar values follow the combat. Init must run before any tap, because every
 * tap delegate calls through _player. The potion buttons act only while the menu is open, and that
 * open flag changes only through the player's menu, cancel and potion events.
 */
using UnityEngine;

/// <summary>
/// The combat HUD: hit point, stamina and special bars, the potion menu with each potion's timer
/// and stock, and the buttons, which the player's enable events turn on and off.
/// </summary>
public class GuiController : MonoBehaviour {

    /// <summary>
    /// One potion's HUD record: its timer and the timer's maximum, the stock left, and whether it
    /// is active. It starts active until the player's event says otherwise.
    /// </summary>
    public class PotionHud {
        public float Timer;
        public float MaxTimer;
        public int Quantity;
        public bool Active = true;
    }

    /// <summary>
    /// Tap gates set by the player's enable events; they start true, so the buttons work before the
    /// first event.
    /// </summary>
    public bool _isDodgeLeftEnabled = true;
    public bool _isDodgeRightEnabled = true;
    public bool _isSpecialAttackEnabled = true;
    public bool _isBlockEnabled = true;

    public UIButton _btnSpecial;
    public UIButton _btnPotionMenu;
    public UIButton _btnHealthPotion;
    public UIButton _btnAttackPotion;
    public UIButton _btnStaminaPotion;
    public UIButton _btnPause;
    public UIButton _btnDodgeLeft;
    public UIButton _btnDodgeRight;

    private PlayerController _player;
    private PotionHud _healthPotion = new PotionHud();
    private PotionHud _attackPotion = new PotionHud();
    private PotionHud _staminaPotion = new PotionHud();
    private bool _potionMenuOpen;
    /// <summary>
    /// Separate from _potionMenuOpen: this gates the menu button itself and is set through
    /// SetMenuPotionHandled.
    /// </summary>
    private bool _potionMenuEnabled = true;
    private bool _fullHealthWarning;
    private bool _staminaBarBuffed;
    private bool _outOfStamina;
    private float _hitPoints;
    private float _baseHitPoints;
    private float _stamina;
    private float _baseStamina;
    private float _specialPoints;
    private float _specialTotal;
    private int _specialLevel;

    public PotionHud HealthPotion {
        get { return _healthPotion; }
    }

    public PotionHud AttackPotion {
        get { return _attackPotion; }
    }

    public PotionHud StaminaPotion {
        get { return _staminaPotion; }
    }

    public bool PotionMenuOpen {
        get { return _potionMenuOpen; }
    }

    public bool FullHealthWarning {
        get { return _fullHealthWarning; }
    }

    public bool StaminaBarBuffed {
        get { return _staminaBarBuffed; }
    }

    public bool OutOfStamina {
        get { return _outOfStamina; }
    }

    public float HitPoints {
        get { return _hitPoints; }
    }

    public float Stamina {
        get { return _stamina; }
    }

    public int SpecialLevel {
        get { return _specialLevel; }
    }

    public void Awake() {
        Utils.AddTapDelegate(_btnSpecial, delegate {
            if (_isSpecialAttackEnabled) _player.HandleSpecialAttack();
        });
        Utils.AddTapDelegate(_btnPotionMenu, delegate {
            if (_potionMenuEnabled) _player.HandlePotionMenu();
        });
        Utils.AddTapDelegate(_btnHealthPotion, delegate {
            if (_potionMenuOpen) _player.UseHealthPotion();
        });
        Utils.AddTapDelegate(_btnAttackPotion, delegate {
            if (_potionMenuOpen) _player.UseAttackPowerPotion(false);
        });
        Utils.AddTapDelegate(_btnStaminaPotion, delegate {
            if (_potionMenuOpen) _player.UseStaminaPotion(false);
        });
        Utils.AddTapDelegate(_btnPause, delegate {
            // Looks up the combat controller by object name on every tap, so the scene needs a
            // GameObject named "CombatController" with that component.
            GameObject.Find("CombatController").GetComponent<CombatController>().Pause();
        });
        Utils.AddTapDelegate(_btnDodgeLeft, delegate {
            if (_isDodgeLeftEnabled) _player.HandleDodge(CombatEnums.DodgeDirection.Left, true);
        });
        Utils.AddTapDelegate(_btnDodgeRight, delegate {
            if (_isDodgeRightEnabled) _player.HandleDodge(CombatEnums.DodgeDirection.Right, true);
        });
    }

    /// <summary>Follows the player's events; those raised unchecked must have a handler.</summary>
    public void Init(PlayerController player) {
        _player = player;

        // Switches all four input gates together; the targeted events below can then change single
        // gates.
        player.EventEnableButtons += delegate(bool enabled) {
            _isDodgeLeftEnabled = enabled;
            _isDodgeRightEnabled = enabled;
            _isSpecialAttackEnabled = enabled;
            _isBlockEnabled = enabled;
        };
        player.EventEnableBlock += delegate(bool enabled) { _isBlockEnabled = enabled; };
        player.EventEnableSpecialAttack += delegate(bool enabled) { _isSpecialAttackEnabled = enabled; };
        // Any direction other than Left, None included, updates the right dodge gate.
        player.EventEnableDodge += delegate(CombatEnums.DodgeDirection direction, bool enabled) {
            if (direction == CombatEnums.DodgeDirection.Left) {
                _isDodgeLeftEnabled = enabled;
            }
            else {
                _isDodgeRightEnabled = enabled;
            }
        };

        // Toggled, so each event flips the open state; the cancel event and a used potion close
        // the menu outright.
        player.EventHandlePotionMenu += delegate { _potionMenuOpen = !_potionMenuOpen; };
        player.SetMenuPotionHandled += delegate(bool handled) { _potionMenuEnabled = handled; };
        player.EventCancelPotionMenuDown += delegate { _potionMenuOpen = false; };
        // Once set, it is never cleared here.
        player.EventFullHealthWarning += delegate { _fullHealthWarning = true; };
        player.EventHandleHealthPotion += delegate(float timer, float maxTimer, int quantity, bool used) { ShowPotion(_healthPotion, timer, maxTimer, quantity, used); };
        player.EventHandleAttackPowerPotion += delegate(float timer, float maxTimer, int quantity, bool used) { ShowPotion(_attackPotion, timer, maxTimer, quantity, used); };
        player.EventHandleStaminaPotion += delegate(float timer, float maxTimer, int quantity, bool used) { ShowPotion(_staminaPotion, timer, maxTimer, quantity, used); };
        player.EventActiveHealthPotion += delegate(bool active) { _healthPotion.Active = active; };
        player.EventActiveAttackPowerPotion += delegate(bool active) { _attackPotion.Active = active; };
        player.EventActiveStaminaPotion += delegate(bool active) { _staminaPotion.Active = active; };
        player.EventBuffStaminaBar += delegate(bool buffed) { _staminaBarBuffed = buffed; };
        player.EventOutOfStamina += delegate(bool outOfStamina) { _outOfStamina = outOfStamina; };

        // Current and base values are stored together; the attack type argument is not kept.
        player.EventHitPointsChanged += delegate(float hitPoints, float baseHitPoints, CombatEnums.AttackType type) {
            _hitPoints = hitPoints;
            _baseHitPoints = baseHitPoints;
        };
        player.EventStaminaChangedHandler += delegate(float stamina, float baseStamina) {
            _stamina = stamina;
            _baseStamina = baseStamina;
        };
        player.EventSpecialAttackPointsChangedHandler += delegate(float points, float total, int level) {
            _specialPoints = points;
            _specialTotal = total;
            _specialLevel = level;
        };
    }

    /// <summary>
    /// Copies the player's potion state into the record; when used is true, the potion menu also
    /// closes.
    /// </summary>
    private void ShowPotion(PotionHud hud, float timer, float maxTimer, int quantity, bool used) {
        hud.Timer = timer;
        hud.MaxTimer = maxTimer;
        hud.Quantity = quantity;
        if (used) {
            _potionMenuOpen = false;
        }
    }
}
