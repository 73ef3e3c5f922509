using UnityEngine;

public class SettingsManager : MonoBehaviour {

    private static SettingsManager _instance;

    public static SettingsManager Instance {
        get {
            if (_instance == null || !_instance) {
                _instance = FindObjectOfType(typeof(SettingsManager)) as SettingsManager;
            }
            return _instance;
        }
    }

    public bool ViolenceEnabled {
        // Reads as on when never set; any stored value other than 1 reads as off.
        get { return PlayerPrefs.GetInt("ViolenceEnabled", 1) == 1; }
        set { PlayerPrefs.SetInt("ViolenceEnabled", value ? 1 : 0); }
    }
}
