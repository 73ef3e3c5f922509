/*
 * Serializable reward record for one combat: the enemy to fight, plus the XP and soft currency it
 * grants, all exposed read-only.
 */
using System;

[Serializable]
public class CombatData {

    public EnemyData _enemyData;
    public int _xpReward;
    public int _softCurrencyReward;

    public EnemyData EnemyData {
        get { return _enemyData; }
    }

    public int XpReward {
        get { return _xpReward; }
    }

    public int SoftCurrencyReward {
        get { return _softCurrencyReward; }
    }
}
