/*
 * Runs the enemy as a cycle driven by one shared _timer. Init restores full hit points and starts
 * Waiting. When the timer runs out, Update moves Waiting to WindUp and calls StartParry on the
 * player, then moves WindUp back to Waiting and calls Attacked with that attack. ReceiveHit breaks
 * into this cycle and lowers hit points. It then either stops the enemy at zero or starts a timed
 * StageTransition when a threshold is crossed. Init must run before Update or ReceiveHit, because
 * both read _enemyData.
 */
using UnityEngine;

/// <summary>
/// The enemy the player fights. It waits, winds up its next attack and strikes, over and over,
/// guards one direction, moves to its next stage at each hit point threshold and dies at zero.
/// </summary>
public class EnemyController : MonoBehaviour, IEnemyController {

    private enum Phase {
        Waiting,
        WindUp,
        StageTransition,
        Stopped
    }

    private EnemyData _enemyData;
    private IPlayerController _player;
    private CombatTime _combatTime;
    private float _hitPoints;
    /// <summary>
    /// Starts as Stopped, so Update does nothing until Init has run.
    /// </summary>
    private Phase _phase = Phase.Stopped;
    private float _timer;
    private int _attackIndex;
    private int _stageIndex;
    private bool _paused;

    public float InitialHitPoints {
        get { return _enemyData.HitPoints; }
    }

    public float CurrentHitPoints {
        get { return _hitPoints; }
    }

    public EnemyAttack CurrentAttack {
        // Null outside the wind-up, so callers can read the attack only while it is being wound
        // up.
        get { return _phase == Phase.WindUp ? _enemyData.Attacks[_attackIndex] : null; }
    }

    public bool Paused {
        get { return _paused; }
        set { _paused = value; }
    }

    public void Init(EnemyData enemyData, IPlayerController player, CombatTime combatTime) {
        _enemyData = enemyData;
        _player = player;
        _combatTime = combatTime;
        _hitPoints = enemyData.HitPoints;
        _attackIndex = 0;
        _stageIndex = 0;
        Wait();
    }

    private void Wait() {
        _phase = Phase.Waiting;
        _timer = _enemyData.EnemyFightStyle.AttackInterval;
    }

    public float GetTotalHitPoints() {
        return _enemyData.HitPoints;
    }

    /// <summary>Nothing in the game reads which weapon dealt the last blow.</summary>
    public void SetVorpalWeapon(bool vorpal, ItemWeapon.WeaponTypes weaponType) {
    }

    public void PlayerDied() {
        _phase = Phase.Stopped;
    }

    public void SkipStageTransition() {
        if (_phase == Phase.StageTransition) {
            Wait();
        }
    }

    public CombatEnums.HitResult ReceiveHit(CombatEnums.Direction direction, float damage) {
        // After death, after PlayerDied, or during a stage transition, hits deal no damage.
        if (_phase == Phase.Stopped || _phase == Phase.StageTransition) {
            return CombatEnums.HitResult.Missed;
        }
        // The guard blocks only outside the wind-up and only a swing with a real direction; a
        // swing with Direction.None always gets through.
        if (_phase != Phase.WindUp && direction != CombatEnums.Direction.None && direction == _enemyData.GuardDirection) {
            return CombatEnums.HitResult.Blocked;
        }
        // A hit during the wind-up breaks the attack off.
        Wait();
        _hitPoints = Mathf.Max(0f, _hitPoints - damage);
        if (_hitPoints <= 0f) {
            _phase = Phase.Stopped;
            _player.EnemyDied();
        }
        else if (_stageIndex < _enemyData.StageThresholds.Length && _hitPoints <= _enemyData.StageThresholds[_stageIndex] * _enemyData.HitPoints) {
            _stageIndex++;
            _phase = Phase.StageTransition;
            _timer = _enemyData.EnemyFightStyle.StageTransitionTime;
            _player.StartedStageTransition(_stageIndex);
        }
        return CombatEnums.HitResult.Hit;
    }

    public void Update() {
        if (_paused || _phase == Phase.Stopped) {
            return;
        }
        // Uses scaled time, so a Time.timeScale of zero also freezes the enemy.
        _timer -= _combatTime.DeltaTime;
        if (_timer > 0f) {
            return;
        }
        if (_phase == Phase.Waiting) {
            EnemyAttack attack = _enemyData.Attacks[_attackIndex];
            attack.EnemyLastAttack = _attackIndex == _enemyData.Attacks.Length - 1;
            _phase = Phase.WindUp;
            _timer = _enemyData.EnemyFightStyle.WindUpTime;
            _player.StartParry();
        }
        else if (_phase == Phase.WindUp) {
            EnemyAttack attack = _enemyData.Attacks[_attackIndex];
            // The index advances before Attacked is called. With 3 attacks it runs 0, 1, 2, 0,
            // wrapping after the last.
            _attackIndex = (_attackIndex + 1) % _enemyData.Attacks.Length;
            Wait();
            _player.Attacked(attack);
        }
        else {
            // Only StageTransition reaches this branch; when its timer ends, the enemy goes back
            // to waiting.
            Wait();
        }
    }
}
