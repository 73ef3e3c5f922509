using System;

[Serializable]
public class Tier {

    public Arena _arena;
    /// <summary>
    /// Defaults to an empty array, so a new tier has no combats.
    /// </summary>
    public CombatData[] _combats = new CombatData[0];

    public Arena Arena {
        get { return _arena; }
    }

    public CombatData[] Combats {
        get { return _combats; }
    }
}
