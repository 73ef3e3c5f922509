/// <summary>What the player did in a combat, and the bonus experience it earns.</summary>
public class PlayerStatistics {

    private PlayerCombatData.XpSystemData _xpSystem;
    private float _damageTaken;
    private int _breaks;

    /// <summary>The combat was fought without losing a hit point.</summary>
    public bool Invictus {
        get { return _damageTaken <= 0f; }
    }

    public int BonusXp {
        get { return _breaks * _xpSystem.XpPerBreak + (Invictus ? _xpSystem.InvictusXp : 0); }
    }

    public void Init(PlayerCombatData.XpSystemData xpSystem, CombatTime combatTime, float hitPoints, float enemyTotalHitPoints) {
        _xpSystem = xpSystem;
        Reset();
    }

    public void Reset() {
        _damageTaken = 0f;
        _breaks = 0;
    }

    /// <summary>Nothing in the game reads how long a combat lasted.</summary>
    public void Update() {
    }

    /// <summary>A break is the enemy's last attack blocked or dodged.</summary>
    public void BreakPerformed(bool success) {
        if (success) {
            _breaks++;
        }
    }

    public void DamageTaken(float damage) {
        _damageTaken += damage;
    }
}
