/*
 * Asset holding three sets of hp, attack and stamina values: base stats, growth per level, and the
 * weights used when comparing items. PlayerProfile.UpdateStats uses the first two. The public
 * fields are what the asset stores, and the properties expose them through getters only.
 */
using System;
using UnityEngine;

public class PlayerStatsTable : ScriptableObject {

    [Serializable]
    public class StatValues {

        public float _hp;
        public float _attack;
        public float _stamina;

        public float Hp {
            get { return _hp; }
        }

        public float Attack {
            get { return _attack; }
        }

        public float Stamina {
            get { return _stamina; }
        }
    }

    public StatValues _baseStats = new StatValues();
    public StatValues _statsPerLevel = new StatValues();
    // What one point of each stat is worth when items are compared.
    public StatValues _statToPower = new StatValues();

    public StatValues BaseStats {
        get { return _baseStats; }
    }

    public StatValues StatsPerLevel {
        get { return _statsPerLevel; }
    }

    public StatValues StatToPower {
        get { return _statToPower; }
    }
}
