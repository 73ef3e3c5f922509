// Plug-in stand-in for Game Center sign-in (iOS only): it gives nothing, so the player is never
// signed in.
using System;

public class GameCenterControl {

    private static GameCenterControl _instance;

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
    }
}
