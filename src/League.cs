/*
 * One league of the campaign: its regular and elite tournament lists, plus the names of its menu
 * backgrounds and its environment map.
 */
using System;

[Serializable]
public class League {

    public TournamentData[] _regularTournaments = new TournamentData[0];
    public TournamentData[] _eliteTournaments = new TournamentData[0];
    public string _leagueMenuBackground;
    public string _statsMenuBackground;
    public string _leagueEnvironmentMap;

    /// <summary>The tournaments of a set: 0 is Regular, 1 is Elite.</summary>
    public TournamentData[] GetTournaments(int setIndex) {
        // Any index other than 0 returns the elite list, so 2 and -1 also give elite.
        return setIndex == 0 ? _regularTournaments : _eliteTournaments;
    }

    public string LeagueMenuBackground {
        get { return _leagueMenuBackground; }
    }

    public string StatsMenuBackground {
        get { return _statsMenuBackground; }
    }

    public string LeagueEnvironmentMap {
        get { return _leagueEnvironmentMap; }
    }
}
