/*
 * Runs the player's attack as a timed state. Attack starts a swing, and Update advances its clock;
 * at the strike time it deals damage once, between the execution and overshoot events, then
 * returns to idle when the duration is reached. Strike scales attack power by how close the swipe
 * is to a straight axis and by whether the swing ends the combo, sends the hit to the enemy,
 * raises the matching event and settles any parry opened by StartParry. Exit reports a parry still
 * open as failed.
 */
using UnityEngine;

/// <summary>
/// A swing in the gesture's direction that strikes the enemy part way through. Swings chained
/// before the state ends make a combo, whose last swing is the combo's last attack. A swing
/// begun before the enemy winds up an attack parries it if it lands.
/// </summary>
public class PlayerStateAttack : PlayerController.State {

    private Gesture.GestureData _swing;
    private float _time;
    private bool _struck;
    private int _comboSwings;
    private int _comboHits;
    private bool _parryOpen;
    private bool _parryOnLastAttack;
    private int _bloodLevel;

    public int BloodLevel {
        get { return _bloodLevel; }
    }

    /// <summary>
    /// Each new entry into the state starts a new combo.
    /// </summary>
    public override void Enter() {
        _comboSwings = 0;
        _comboHits = 0;
    }

    public override void Attack(ref Gesture.GestureData data) {
        // After a full combo the next swing starts a new one: with a ComboSize of 3, the fourth
        // swing counts as swing 1 and the hit count restarts.
        if (_comboSwings == Owner.PlayerCombatData.Attack.ComboSize) {
            _comboSwings = 0;
            _comboHits = 0;
        }
        _comboSwings++;
        _swing = data;
        _time = 0f;
        // Clearing the flag lets a swing chained after a hit strike again.
        _struck = false;
        Owner.AnimationUtil.Play("attack_" + data.direction);
        Owner.RaiseEventStartAttackPreparation();
    }

    public override void Update() {
        PlayerCombatData.AttackData attack = Owner.PlayerCombatData.Attack;
        _time += Owner.CombatTimeWrapper.DeltaTime;
        // The strike happens once per swing, on the first frame at or past StrikeTime.
        if (!_struck && _time >= attack.StrikeTime) {
            _struck = true;
            Owner.RaiseEventStartAttackExecution();
            Strike(attack);
            Owner.RaiseEventStartAttackOvershoot();
        }
        // If Duration is not later than StrikeTime, both happen in the same frame, with the strike
        // first.
        if (_time >= attack.Duration) {
            Owner.RaiseEventStartAttackBlend();
            Machine.SetState(Owner.StateIdle);
        }
    }

    public override bool CanOverride() {
        // Another action can take over only after the swing has struck.
        return _struck;
    }

    public override void StartParry() {
        EnemyAttack enemyAttack = Owner.EnemyController.CurrentAttack;
        // A parry opens only before the strike and only while the enemy has an attack in progress;
        // it records whether that attack was the enemy's last.
        if (!_struck && enemyAttack != null) {
            _parryOpen = true;
            _parryOnLastAttack = enemyAttack.EnemyLastAttack;
        }
    }

    public override void Exit() {
        // A parry still open when the state ends counts as failed.
        if (_parryOpen) {
            ParryResult(false);
        }
    }

    private void Strike(PlayerCombatData.AttackData attack) {
        // The last swing is the one whose count equals ComboSize.
        bool last = _comboSwings == attack.ComboSize;
        float deviation = AxisDeviation(_swing.angle);
        // Critical is checked first, so it wins if the two angle ranges overlap. With attack power
        // 20, a critical factor of 1.5 and a last-attack factor of 2, a critical last swing deals
        // 20 × 1.5 × 2 = 60.
        bool critical = deviation <= attack.CriticalAngle;
        bool scratch = deviation >= attack.ScratchAngle;
        float damage = Owner.PlayerConfig.Stats.AttackPower * (critical ? attack.CriticalFactor : scratch ? attack.ScratchFactor : 1f) * (last ? attack.LastAttackFactor : 1f);

        CombatEnums.HitResult result = Owner.EnemyController.ReceiveHit(_swing.direction, damage);
        if (result == CombatEnums.HitResult.Hit) {
            _comboHits++;
            if (last) {
                if (Owner.EventLastAttack != null) Owner.EventLastAttack(attack.ComboSize, _comboHits);
            }
            else {
                if (Owner.EventRegularAttack != null) Owner.EventRegularAttack(_comboHits, critical);
            }
            if (scratch && Owner.EventScratch != null) Owner.EventScratch();
        }
        else if (result == CombatEnums.HitResult.Blocked) {
            if (Owner.EventAttackBlocked != null) Owner.EventAttackBlocked();
        }
        else {
            if (Owner.EventAttackMissed != null) Owner.EventAttackMissed();
        }
        // The parry is settled after the hit events, and it succeeds only on a Hit.
        if (_parryOpen) {
            ParryResult(result == CombatEnums.HitResult.Hit);
        }
        ReEvalDamageTexture();
    }

    private void ParryResult(bool success) {
        _parryOpen = false;
        System.Action result;
        if (_parryOnLastAttack) {
            result = success ? Owner.EventLastAttackParrySuccessful : Owner.EventLastAttackParryFailed;
        }
        else {
            result = success ? Owner.EventRegularParrySuccessful : Owner.EventRegularParryFailed;
        }
        if (result != null) {
            result();
        }
    }

    /// <summary>How far, in degrees, a swipe's angle is from the nearest straight direction.</summary>
    public static float AxisDeviation(float angle) {
        // Negative angles are treated like positive ones. For 100°, the remainder is 10, so the
        // deviation is min(10, 80) = 10; for 50°, it is min(50, 40) = 40. Results run from 0 to
        // 45.
        float a = Mathf.Abs(angle) % 90f;
        return Mathf.Min(a, 90f - a);
    }

    /// <summary>The blood on the weapon follows the damage dealt, with violence on.</summary>
    public void ReEvalDamageTexture() {
        // The fewer hit points the enemy has left, the more blood is shown: with a quarter left,
        // TextureLevel gives 2.
        float enemyFactor = Owner.EnemyController.CurrentHitPoints / Owner.EnemyController.GetTotalHitPoints();
        _bloodLevel = SettingsManager.Instance.ViolenceEnabled ? PlayerStateDamage.TextureLevel(enemyFactor) : 0;
    }

    public void ClearDamageTexture() {
        _bloodLevel = 0;
    }
}
