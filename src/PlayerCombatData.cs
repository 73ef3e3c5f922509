/*
 * Groups the player's combat tuning into serializable nested sections (visuals, special attack,
 * block, attack, dodge and experience), each filled from the inspector and exposed through a
 * read-only property. Nothing here computes anything; each value takes effect only where combat
 * code reads it.
 */
using System;
using UnityEngine;

/// <summary>The player's combat tuning, set in the player's inspector.</summary>
[Serializable]
public class PlayerCombatData {

    /// <summary>
    /// The two blob shadow prefabs for the player model, left and right.
    /// </summary>
    [Serializable]
    public class VisualData {

        public GameObject _leftBlobShadow;
        public GameObject _rightBlobShadow;

        public GameObject LeftBlobShadow {
            get { return _leftBlobShadow; }
        }

        public GameObject RightBlobShadow {
            get { return _rightBlobShadow; }
        }
    }

    [Serializable]
    public class PointsData {

        public float _playerSuccessfulDodge;
        public float _playerSuccessfulBlock;
        public float _enemyWeakAttack;
        public float _enemyStrongAttack;

        public float PlayerSuccessfulDodge {
            get { return _playerSuccessfulDodge; }
        }

        public float PlayerSuccessfulBlock {
            get { return _playerSuccessfulBlock; }
        }

        public float EnemyWeakAttack {
            get { return _enemyWeakAttack; }
        }

        public float EnemyStrongAttack {
            get { return _enemyStrongAttack; }
        }
    }

    [Serializable]
    public class SpecialLevelData {

        // Special points needed for the level, counted from an empty bar.
        public float _totalPoints;
        // The special attack's damage as a multiple of the player's attack power.
        public float _damageFactor;

        public float TotalPoints {
            get { return _totalPoints; }
        }

        public float DamageFactor {
            get { return _damageFactor; }
        }
    }

    [Serializable]
    public class SpecialAttackData {

        public PointsData _points;
        /// <summary>
        /// Levels in array order; each holds the points it needs and its damage factor.
        /// </summary>
        public SpecialLevelData[] _specialLevel;
        public float _duration;

        public PointsData Points {
            get { return _points; }
        }

        public SpecialLevelData[] SpecialLevel {
            get { return _specialLevel; }
        }

        public float Duration {
            get { return _duration; }
        }
    }

    [Serializable]
    public class BlockData {

        public float _staminaRegenFactor;
        public float _staminaMinFactor;

        public float StaminaRegenFactor {
            get { return _staminaRegenFactor; }
        }

        public float StaminaMinFactor {
            get { return _staminaMinFactor; }
        }
    }

    [Serializable]
    public class AttackData {

        public float _duration;
        public float _strikeTime;
        public int _comboSize;
        // A swipe this close to straight, in degrees, is a critical; this far off, a scratch.
        public float _criticalAngle;
        public float _scratchAngle;
        /// <summary>
        /// The damage factors for a critical swipe and a scratch swipe, chosen by the two angles
        /// above.
        /// </summary>
        public float _criticalFactor;
        public float _scratchFactor;
        public float _lastAttackFactor;

        public float Duration {
            get { return _duration; }
        }

        public float StrikeTime {
            get { return _strikeTime; }
        }

        public int ComboSize {
            get { return _comboSize; }
        }

        public float CriticalAngle {
            get { return _criticalAngle; }
        }

        public float ScratchAngle {
            get { return _scratchAngle; }
        }

        public float CriticalFactor {
            get { return _criticalFactor; }
        }

        public float ScratchFactor {
            get { return _scratchFactor; }
        }

        public float LastAttackFactor {
            get { return _lastAttackFactor; }
        }
    }

    [Serializable]
    public class DodgeData {

        public float _duration;
        public float _activeTime;

        public float Duration {
            get { return _duration; }
        }

        public float ActiveTime {
            get { return _activeTime; }
        }
    }

    [Serializable]
    public class XpSystemData {

        public int _xpPerBreak;
        public int _invictusXp;

        public int XpPerBreak {
            get { return _xpPerBreak; }
        }

        public int InvictusXp {
            get { return _invictusXp; }
        }
    }

    /// <summary>
    /// Unity creates these serializable sections when it deserializes the object, but a
    /// PlayerCombatData built with new leaves them null until they are assigned.
    /// </summary>
    public VisualData _visual;
    public SpecialAttackData _specialAttack;
    public BlockData _block;
    public AttackData _attack;
    public DodgeData _dodge;
    public XpSystemData _xpSystem;
    public float _damageTime;
    public float _stageTransitionTime;

    public VisualData Visual {
        get { return _visual; }
    }

    public SpecialAttackData SpecialAttack {
        get { return _specialAttack; }
    }

    public BlockData Block {
        get { return _block; }
    }

    public AttackData Attack {
        get { return _attack; }
    }

    public DodgeData Dodge {
        get { return _dodge; }
    }

    public XpSystemData XpSystem {
        get { return _xpSystem; }
    }

    public float DamageTime {
        get { return _damageTime; }
    }

    public float StageTransitionTime {
        get { return _stageTransitionTime; }
    }
}
