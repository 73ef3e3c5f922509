/*
 * Tracks the player's place in the campaign as league, set, tournament, tier and combat indexes,
 * along with which combats of the current tier are won. OnTournamentSelection starts a tournament
 * at tier 0, CombatVictory marks wins and moves on, CombatDefeat clears the invictus flag, and
 * Save and Load persist all of it through a SaveObject. The Get methods index the campaign arrays
 * with the stored indexes, so a loaded save must hold indexes that are in range for the campaign.
 */
using UnityEngine;

/// <summary>
/// The campaign and the player's way through it: a tournament is fought tier by tier, and a tier
/// is passed once each of its combats is won.
/// </summary>
public class LeagueManager : MonoBehaviour {

    public CampaignData _campaign;

    private int _currentLeagueIndex;
    private int _currentTournamentSetIndex;
    private int _currentTournamentIndex;
    private int _currentTierIndex;
    private int _currentCombatIndex;
    private bool _tournamentInProgress;
    private bool _tournamentInvictus;
    private bool _tournamentEnd;
    /// <summary>
    /// One flag per combat of the current tier; each StartTier rebuilds it.
    /// </summary>
    private bool[] _wonCombats = new bool[0];

    public int CurrentLeagueIndex {
        get { return _currentLeagueIndex; }
    }

    public int CurrentTournamentSetIndex {
        get { return _currentTournamentSetIndex; }
    }

    public int CurrentTournamentIndex {
        get { return _currentTournamentIndex; }
    }

    public int CurrentTierIndex {
        get { return _currentTierIndex; }
    }

    public int CurrentCombatIndex {
        get { return _currentCombatIndex; }
    }

    public bool TournamentEnd {
        get { return _tournamentEnd; }
    }

    /// <summary>Whether the tournament was fought without a defeat.</summary>
    public bool TournamentInvictus {
        get { return _tournamentInvictus; }
    }

    /// <summary>The first tournament of the first league's regular set teaches the game.</summary>
    public bool IsInTutorial {
        get { return _currentLeagueIndex == 0 && _currentTournamentSetIndex == 0 && _currentTournamentIndex == 0; }
    }

    public League[] GetLeagues() {
        return _campaign.Leagues;
    }

    public League GetCurrentLeague() {
        return _campaign.Leagues[_currentLeagueIndex];
    }

    public TournamentData GetCurrentTournament() {
        return GetCurrentLeague().GetTournaments(_currentTournamentSetIndex)[_currentTournamentIndex];
    }

    public Tier GetCurrentTier() {
        return GetCurrentTournament().Tiers[_currentTierIndex];
    }

    public CombatData GetCombatData() {
        return GetCurrentTier().Combats[_currentCombatIndex];
    }

    /// <summary>Which combats of the current tier are won.</summary>
    public bool[] GetTournamentProgression() {
        // Returns the live array, so any change made by a caller alters the progression.
        return _wonCombats;
    }

    public float GetRewardFactor() {
        return GetCurrentTournament().RewardFactor;
    }

    public bool IsUnfinishedTournament() {
        return _tournamentInProgress;
    }

    public void OnTournamentSelection(int tournamentIndex, int leagueIndex, int setIndex) {
        _currentLeagueIndex = leagueIndex;
        _currentTournamentSetIndex = setIndex;
        _currentTournamentIndex = tournamentIndex;
        _tournamentInProgress = true;
        _tournamentInvictus = true;
        _tournamentEnd = false;
        // Invictus starts true, and only CombatDefeat clears it. StartTier(0) sizes the won flags
        // to the combats of the first tier.
        StartTier(0);
    }

    private void StartTier(int tierIndex) {
        _currentTierIndex = tierIndex;
        _currentCombatIndex = 0;
        // Reads the tier through the index set just above, so these two steps must stay in this
        // order.
        _wonCombats = new bool[GetCurrentTier().Combats.Length];
    }

    public void OnCombatSelected(int combatIndex) {
        // The index is not range-checked; a value past the tier's combats makes CombatVictory
        // throw.
        _currentCombatIndex = combatIndex;
    }

    public void CombatVictory(bool invictus) {
        // Marks this combat won, then moves to the first combat still unwon, which may come before
        // the current one. For example, flags [true, false, true] after winning combat 2 move the
        // index to 1. When every combat is won, the next tier starts; after the last tier, the
        // tournament ends.
        _wonCombats[_currentCombatIndex] = true;
        int next = System.Array.IndexOf(_wonCombats, false);
        if (next >= 0) {
            _currentCombatIndex = next;
        }
        else if (_currentTierIndex + 1 < GetCurrentTournament().Tiers.Length) {
            StartTier(_currentTierIndex + 1);
        }
        else {
            _tournamentEnd = true;
            _tournamentInProgress = false;
        }
    }

    public void CombatDefeat() {
        // The combat index is left as it is, so the same combat can be fought again.
        _tournamentInvictus = false;
    }

    public void ResetCurrentTournament() {
        // The league, set and tournament indexes and the invictus and end flags are kept; only the
        // progress within the tournament is cleared.
        _tournamentInProgress = false;
        _currentTierIndex = 0;
        _currentCombatIndex = 0;
        _wonCombats = new bool[0];
    }

    public void ResetTournamentEnd() {
        _tournamentEnd = false;
    }

    public void Save(SaveObject saveObject, SaveDocument document) {
        saveObject["League"] = _currentLeagueIndex;
        saveObject["Set"] = _currentTournamentSetIndex;
        saveObject["Tournament"] = _currentTournamentIndex;
        saveObject["Tier"] = _currentTierIndex;
        saveObject["Combat"] = _currentCombatIndex;
        saveObject["InProgress"] = _tournamentInProgress;
        saveObject["Invictus"] = _tournamentInvictus;
        saveObject["TournamentEnd"] = _tournamentEnd;
        // The won flags are stored as a nested object keyed "0", "1" and so on, so that Load can
        // rebuild the array from the key count.
        SaveObject won = new SaveObject();
        for (int i = 0; i < _wonCombats.Length; i++) {
            won[i.ToString()] = _wonCombats[i];
        }
        saveObject["WonCombats"] = won;
    }

    public void Load(SaveObject saveObject, SaveDocument document) {
        // A missing save gives the defaults: every index 0, no tournament in progress, and
        // invictus true.
        if (saveObject == null) {
            saveObject = new SaveObject();
        }
        _currentLeagueIndex = saveObject.GetInt("League", 0);
        _currentTournamentSetIndex = saveObject.GetInt("Set", 0);
        _currentTournamentIndex = saveObject.GetInt("Tournament", 0);
        _currentTierIndex = saveObject.GetInt("Tier", 0);
        _currentCombatIndex = saveObject.GetInt("Combat", 0);
        _tournamentInProgress = saveObject.GetBool("InProgress", false);
        _tournamentInvictus = saveObject.GetBool("Invictus", true);
        _tournamentEnd = saveObject.GetBool("TournamentEnd", false);
        SaveObject won = saveObject["WonCombats"] as SaveObject;
        // The array length is the number of keys, and each index reads its own key; a missing key
        // reads as false.
        _wonCombats = new bool[won == null ? 0 : won.Keys.Count];
        for (int i = 0; i < _wonCombats.Length; i++) {
            _wonCombats[i] = won.GetBool(i.ToString(), false);
        }
    }
}
