// Plug-in stand-in for Game Center sign-in (iOS only): it records what was asked and gives
// nothing, so the player is never signed in.
using System;
using System.Collections.Generic;

public class GameCenterControl {

    private static GameCenterControl _instance;
    public List<string> Requests = new List<string>();

    public event Action PlayerAuthenticated;
    public event Action<string> PlayerFailedToAuthenticate;

    public static GameCenterControl Instance {
        get {
            if (_instance == null) {
                _instance = new GameCenterControl();
            }
            return _instance;
        }
    }

    public bool IsGameCenterAvailable() {
        return false;
    }

    public bool IsAuthenticated() {
        return false;
    }

    public void Authenticate() {
        Requests.Add("Authenticate");
    }
}
