/// <summary>What the player did in a combat, and the bonus experience it earns.</summary>
public class PlayerStatistics {

    private PlayerCombatData.XpSystemData _xpSystem;
    private CombatTime _combatTime;
    private float _time;
    private float _damageTaken;
    private int _breaks;
    private int _failedBreaks;

    public float Time {
        get { return _time; }
    }

    public float DamageTakenTotal {
        get { return _damageTaken; }
    }

    public int Breaks {
        get { return _breaks; }
    }

    public int FailedBreaks {
        get { return _failedBreaks; }
    }

    /// <summary>The combat was fought without losing a hit point.</summary>
    public bool Invictus {
        get { return _damageTaken <= 0f; }
    }

    public int BonusXp {
        get { return _breaks * _xpSystem.XpPerBreak + (Invictus ? _xpSystem.InvictusXp : 0); }
    }

    public void Init(PlayerCombatData.XpSystemData xpSystem, CombatTime combatTime, float hitPoints, float enemyTotalHitPoints) {
        _xpSystem = xpSystem;
        _combatTime = combatTime;
        Reset();
    }

    public void Reset() {
        _time = 0f;
        _damageTaken = 0f;
        _breaks = 0;
        _failedBreaks = 0;
    }

    public void Update() {
        _time += _combatTime.DeltaTime;
    }

    /// <summary>A break is the enemy's last attack blocked or dodged.</summary>
    public void BreakPerformed(bool success) {
        if (success) {
            _breaks++;
        }
        else {
            _failedBreaks++;
        }
    }

    public void DamageTaken(float damage) {
        _damageTaken += damage;
    }
}
