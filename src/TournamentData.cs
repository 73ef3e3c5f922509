using System;

[Serializable]
public class TournamentData {

    /// <summary>
    /// A factor of 1 unless the data sets another.
    /// </summary>
    public float _rewardFactor = 1f;
    public Tier[] _tiers = new Tier[0];

    public float RewardFactor {
        get { return _rewardFactor; }
    }

    public Tier[] Tiers {
        get { return _tiers; }
    }
}
