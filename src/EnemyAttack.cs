/*
 * Serializable description of one enemy attack: its direction, whether the player may dodge or
 * block it, its stamina drain and power, and whether it is weak or strong.
 */
using System;

[Serializable]
public class EnemyAttack {

    public CombatEnums.Direction _attackDir;
    public bool _playerCanDodge = true;
    public bool _playerCanBlock = true;
    public float _staminaDrain;
    public float _attackPower;
    public CombatEnums.AttackType _attackType;

    public CombatEnums.Direction AttackDir {
        get { return _attackDir; }
    }

    public bool PlayerCanDodge {
        get { return _playerCanDodge; }
    }

    public bool PlayerCanBlock {
        get { return _playerCanBlock; }
    }

    public float StaminaDrain {
        get { return _staminaDrain; }
    }

    public float AttackPower {
        get { return _attackPower; }
    }

    public CombatEnums.AttackType AttackType {
        get { return _attackType; }
    }

    /// <summary>
    /// EnemyController sets this at each wind-up; it is true only for the last entry of the enemy's
    /// attack list.
    /// </summary>
    public bool EnemyLastAttack { get; set; }
}
