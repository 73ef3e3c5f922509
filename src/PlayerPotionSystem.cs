/*
 * Reads the stock, duration and benefit of the health, attack and stamina potions from the
 * profile, then runs a cooldown timer for each during combat. SetUpPotionSystem must be called
 * first; it ends with Reset, which marks every potion ready by filling its timer to the maximum.
 * UpdatePotionTimmers adds Time.deltaTime to each timer up to its maximum unless paused, so it is
 * meant to run every frame. UsePotion zeroes a timer, clears its ready flag, and lowers both the
 * local count and the profile's inventory amount unless the use is free, so the two counts move
 * together. Only Reset sets the ready flags back to true here.
 */
using UnityEngine;

/// <summary>
/// The three potions in combat: the stock taken from the profile, and a timer each that runs from
/// a potion's use until the next one is ready, which is also how long its buff lasts.
/// </summary>
public class PlayerPotionSystem {

    public enum PotionTypes {
        Health,
        AttackPowerBuff,
        StaminaBuff
    }

    private PlayerProfile _playerProfile;
    private bool _paused;
    private bool _tutorialOn;
    private float _healthBenefit;
    private float _attackPowerBenefit;
    private float _staminaBenefit;

    public float HealthPotionCurrentTimmer { get; set; }
    public float HealthMaxTimmer { get; private set; }
    public int HealthPotionQuantity { get; set; }
    public bool HealthPotionReseted { get; set; }

    public float AttackPowerPotionCurrentTimmer { get; set; }
    public float AttackPowerMaxTimmer { get; private set; }
    public int AttackPowerPotionQuantity { get; set; }
    public bool AttackPowerPotionReseted { get; set; }
    public bool AttackPowerPotionStartUsed { get; set; }

    public float StaminaPotionCurrentTimmer { get; set; }
    public float StaminaMaxTimmer { get; private set; }
    public int StaminaPotionQuantity { get; set; }
    public bool StaminaPotionReseted { get; set; }
    public bool StaminaPotionStartUsed { get; set; }

    public float StaminaPotionBenefit {
        get { return _staminaBenefit; }
    }

    /// <summary>In the tutorial's tournament potions are used without taking them from the stock.</summary>
    public bool TutorialOn {
        get { return _tutorialOn; }
    }

    public void SetUpPotionSystem(PlayerProfile playerProfile) {
        _playerProfile = playerProfile;
        // Setup needs an object named LeagueManager in the scene; the tutorial flag is read once
        // here and not refreshed later.
        _tutorialOn = GameObject.Find("LeagueManager").GetComponent<LeagueManager>().IsInTutorial;

        // Each potion id must be present in the profile's inventory with ItemPotion data, or the
        // cast fails; Duration becomes both the cooldown and the buff length, and Value is the
        // benefit that UsePotion returns.
        ItemInventory health = playerProfile.GetItemPotion("HealthPotion");
        HealthPotionQuantity = health.Amount;
        HealthMaxTimmer = ((ItemPotion)health.ItemData).Duration;
        _healthBenefit = ((ItemPotion)health.ItemData).Value;

        ItemInventory attack = playerProfile.GetItemPotion("AttackPotion");
        AttackPowerPotionQuantity = attack.Amount;
        AttackPowerMaxTimmer = ((ItemPotion)attack.ItemData).Duration;
        _attackPowerBenefit = ((ItemPotion)attack.ItemData).Value;

        ItemInventory stamina = playerProfile.GetItemPotion("StaminaPotion");
        StaminaPotionQuantity = stamina.Amount;
        StaminaMaxTimmer = ((ItemPotion)stamina.ItemData).Duration;
        _staminaBenefit = ((ItemPotion)stamina.ItemData).Value;

        // Copied from the profile, which clears both flags on each Launching.
        AttackPowerPotionStartUsed = playerProfile.AttackPotionUsed;
        StaminaPotionStartUsed = playerProfile.StaminaPotionUsed;
        // Reset has to come after the reads above, because it copies the maximum timers they just
        // set.
        Reset();
    }

    /// <summary>Every potion ready, no buff running.</summary>
    public void Reset() {
        HealthPotionCurrentTimmer = HealthMaxTimmer;
        AttackPowerPotionCurrentTimmer = AttackPowerMaxTimmer;
        StaminaPotionCurrentTimmer = StaminaMaxTimmer;
        HealthPotionReseted = true;
        AttackPowerPotionReseted = true;
        StaminaPotionReseted = true;
        _paused = false;
    }

    /// <summary>
    /// Pausing stops all three timers together; Reset also unpauses.
    /// </summary>
    public void SetPausePotions(bool pause) {
        _paused = pause;
    }

    public void UpdatePotionTimmers() {
        if (_paused) {
            return;
        }
        // The clamp keeps a ready timer at its maximum: with a maximum of 10, a timer at 9.98 and
        // a delta of 0.05, the result is 10 and not 10.03.
        HealthPotionCurrentTimmer = Mathf.Min(HealthMaxTimmer, HealthPotionCurrentTimmer + Time.deltaTime);
        AttackPowerPotionCurrentTimmer = Mathf.Min(AttackPowerMaxTimmer, AttackPowerPotionCurrentTimmer + Time.deltaTime);
        StaminaPotionCurrentTimmer = Mathf.Min(StaminaMaxTimmer, StaminaPotionCurrentTimmer + Time.deltaTime);
    }

    /// <summary>Uses a potion and returns its benefit; a potion used at the start is free.</summary>
    public float UsePotion(PotionTypes type, bool startUsed) {
        // A free use still restarts the cooldown and returns the benefit; only the stock is kept.
        bool free = startUsed || _tutorialOn;
        switch (type) {
            case PotionTypes.Health:
                HealthPotionCurrentTimmer = 0f;
                HealthPotionReseted = false;
                HealthPotionQuantity = Take("HealthPotion", HealthPotionQuantity, free);
                return _healthBenefit;
            case PotionTypes.AttackPowerBuff:
                AttackPowerPotionCurrentTimmer = 0f;
                AttackPowerPotionReseted = false;
                AttackPowerPotionQuantity = Take("AttackPotion", AttackPowerPotionQuantity, free);
                return _attackPowerBenefit;
            // Any type other than Health and AttackPowerBuff is treated as the stamina potion.
            default:
                StaminaPotionCurrentTimmer = 0f;
                StaminaPotionReseted = false;
                StaminaPotionQuantity = Take("StaminaPotion", StaminaPotionQuantity, free);
                return _staminaBenefit;
        }
    }

    /// <summary>
    /// Returns the new local count and takes one from the profile in step with it, so 3 becomes 2
    /// in both. When free, or at zero or below, nothing is taken and the count is returned
    /// unchanged, although the caller has already restarted the timer.
    /// </summary>
    private int Take(string potionId, int quantity, bool free) {
        if (free || quantity <= 0) {
            return quantity;
        }
        _playerProfile.GetItemPotion(potionId).Amount--;
        return quantity - 1;
    }
}
