using UnityEngine;

/// <summary>
/// The application: its build settings, the services started with it, quitting, and restarting
/// from the boot scene, which a return from a long stay in the background calls for.
/// </summary>
public class AppManager : MonoBehaviour {

    public BuildInfo _buildInfo;
    public string _obbPlan;
    public string _loadedAssetBundlesId;
    public string _bootScene = "boot";
    public string _tapjoyAppId = "YOUR_TAPJOY_APP_ID";
    public string _tapjoySecretKey = "YOUR_TAPJOY_SECRET_KEY";

    public System.Action AppWillRestart;

    private static AppManager _instance;
    private float _backgroundStartTime = -1f;

    public static AppManager Instance {
        get {
            if (_instance == null || !_instance) {
                _instance = FindObjectOfType(typeof(AppManager)) as AppManager;
            }
            return _instance;
        }
    }

    public BuildInfo BuildInfo {
        get { return _buildInfo; }
    }

    public string LoadedAssetBundlesId {
        get { return _loadedAssetBundlesId; }
    }

    public string obbPlan() {
        return _obbPlan;
    }

    public void Awake() {
        DontDestroyOnLoad(gameObject);
    }

    public void Start() {
        TapjoyManagerWrapper.Init(_tapjoyAppId, _tapjoySecretKey);
    }

    private void OnApplicationPause(bool paused) {
        if (paused) {
            _backgroundStartTime = Time.realtimeSinceStartup;
        }
    }

    /// <summary>
    /// Restarts once after the app spent longer in the background than GameManager allows.
    /// </summary>
    public void RestartIfNeeded() {
        GameManager gameManager = GameManager.Instance;
        float limit = Debug.isDebugBuild ? gameManager._developmentPauseRestartMinimumTime : gameManager._pauseRestartMinimumTime;
        if (_backgroundStartTime >= 0f && Time.realtimeSinceStartup - _backgroundStartTime > limit) {
            _backgroundStartTime = -1f;
            Restart();
        }
    }

    public void Restart() {
        if (AppWillRestart != null) {
            AppWillRestart();
        }
        Destroy(transform.root.gameObject);
        Application.LoadLevel(_bootScene);
    }

    public void Quit() {
        Application.Quit();
    }
}
