/*
 * Connects fixed sets of regular and elite buttons so that each reports a tournament pick. Init
 * shows only as many buttons of each set as the current league has tournaments.
 */
using UnityEngine;

/// <summary>The current league's tournaments, a button each, regular and elite.</summary>
public class LeagueMenuController : MonoBehaviour {

    public UIButton[] _regularButtons = new UIButton[0];
    public UIButton[] _eliteButtons = new UIButton[0];
    public System.Action<int, int, int> OnTournamentSelectionDelegate;

    private int _leagueIndex;

    public void Awake() {
        for (int i = 0; i < _regularButtons.Length; i++) {
            AddTournamentButton(_regularButtons[i], i, 0);
        }
        for (int i = 0; i < _eliteButtons.Length; i++) {
            AddTournamentButton(_eliteButtons[i], i, 1);
        }
    }

    private void AddTournamentButton(UIButton button, int tournamentIndex, int setIndex) {
        // The delegate captures the button's tournament and set indexes but reads _leagueIndex at
        // tap time, so a later Init changes which league a tap reports. The arguments come in the
        // order tournament, league, set, as LeagueManager.OnTournamentSelection takes them.
        Utils.AddTapDelegate(button, delegate {
            if (OnTournamentSelectionDelegate != null) {
                OnTournamentSelectionDelegate(tournamentIndex, _leagueIndex, setIndex);
            }
        });
    }

    public void Init(League[] leagues, int currentLeagueIndex, PlayerProfile playerProfile) {
        _leagueIndex = currentLeagueIndex;
        ShowButtons(_regularButtons, leagues[currentLeagueIndex].GetTournaments(0).Length);
        ShowButtons(_eliteButtons, leagues[currentLeagueIndex].GetTournaments(1).Length);
    }

    private void ShowButtons(UIButton[] buttons, int count) {
        for (int i = 0; i < buttons.Length; i++) {
            // Buttons past the league's tournament count are hidden; tournaments past the button
            // count get no button.
            buttons[i].gameObject.active = i < count;
        }
    }
}
