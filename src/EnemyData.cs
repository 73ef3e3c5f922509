using System;

[Serializable]
public class EnemyData {

    public float _hitPoints;
    // Attacks made in turn, over and over; the last of them is the enemy's last attack.
    public EnemyAttack[] _attacks = new EnemyAttack[0];
    // Fractions of the hit points at which the enemy moves on to its next stage.
    public float[] _stageThresholds = new float[0];
    // Swings from this direction are blocked while the enemy is not winding up an attack.
    public CombatEnums.Direction _guardDirection;
    public BGMData _soundTrack;
    public EnemyFightStyle _enemyFightStyle;

    public float HitPoints {
        get { return _hitPoints; }
    }

    public EnemyAttack[] Attacks {
        get { return _attacks; }
    }

    public float[] StageThresholds {
        get { return _stageThresholds; }
    }

    public CombatEnums.Direction GuardDirection {
        get { return _guardDirection; }
    }

    public BGMData SoundTrack {
        get { return _soundTrack; }
    }

    public EnemyFightStyle EnemyFightStyle {
        get { return _enemyFightStyle; }
    }
}
