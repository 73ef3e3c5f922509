using System.Collections.Generic;
using UnityEngine;

public class WindowManager {

    private static WindowManager _instance;
    private List<GameObject> _openWindows = new List<GameObject>();

    public static WindowManager Instance {
        get {
            // A plain class, not a MonoBehaviour, so a plain null check; it is made on first use.
            if (_instance == null) {
                _instance = new WindowManager();
            }
            return _instance;
        }
    }

    public void Open(GameObject window) {
        window.active = true;
        // A window opened twice is listed once.
        if (!_openWindows.Contains(window)) {
            _openWindows.Add(window);
        }
    }

    public void CloseAllWindows() {
        foreach (GameObject window in _openWindows) {
            // A window Unity has destroyed tests false and is skipped.
            if (window) {
                window.active = false;
            }
        }
        _openWindows.Clear();
    }
}
