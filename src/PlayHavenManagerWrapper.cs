/*
 * Finds the scene's instance on demand and, for each promotion moment, sends a PlayHaven content
 * request for the placement name set in the inspector, logging each request to Flurry.
 */
using UnityEngine;

/// <summary>Asks the ad service for the placement of each moment the game promotes at.</summary>
public class PlayHavenManagerWrapper : MonoBehaviour {

    public int _defeatsInTutorialToShow = 2;
    public string _tournamentEndPlacement = "tournament_end";
    public string _tutorialDefeatsPlacement = "tutorial_defeats";
    public string _launchPlacement = "game_launch";
    public string _storePlacement = "store_open";

    private static PlayHavenManagerWrapper _instance;

    public static PlayHavenManagerWrapper Instance {
        get {
            // The scene search runs again whenever no live instance is cached, and it gives null
            // if the scene has none.
            if (_instance == null || !_instance) {
                _instance = FindObjectOfType(typeof(PlayHavenManagerWrapper)) as PlayHavenManagerWrapper;
            }
            return _instance;
        }
    }

    public int DefeatsInTutorialToShow {
        get { return _defeatsInTutorialToShow; }
    }

    public void ShowOnTournamentEnd(bool showsOverlayImmediately) {
        Request(_tournamentEndPlacement, showsOverlayImmediately);
    }

    public void ShowOnTutorialDefeats(bool showsOverlayImmediately) {
        Request(_tutorialDefeatsPlacement, showsOverlayImmediately);
    }

    public void ShowOnLaunch(bool showsOverlayImmediately) {
        Request(_launchPlacement, showsOverlayImmediately);
    }

    public void ShowOnStore(bool showsOverlayImmediately) {
        Request(_storePlacement, showsOverlayImmediately);
    }

    private void Request(string placement, bool showsOverlayImmediately) {
        // showsOverlayImmediately is passed unchanged to PlayHaven, and the same placement name is
        // logged to Flurry as a "Request" event.
        PlayHavenAndroid.contentRequest(placement, showsOverlayImmediately);
        FlurryManager.Instance.PlayHavenPopup("Request", placement);
    }
}
