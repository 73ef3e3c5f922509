using UnityEngine;

/// <summary>
/// Loads a screen's scenes, the first one in place of the current scenes or on top of them as
/// asked and the rest on top of it. A full load shows the loading screen until all are loaded.
/// </summary>
public class SceneManager : MonoBehaviour {

    public enum LoadingIndication {
        QUICK_LOAD,
        FULL_LOAD
    }

    public enum LoadingMode {
        DONT_UNLOAD_CURRENT,
        UNLOAD_CURRENT
    }

    public GameObject _loadingScreen;
    public System.Action<GameObject> EventPrepareLoading;

    public bool IsLoadingScene() {
        return Application.isLoadingLevel;
    }

    public bool ReadyToLoadScene() {
        return !IsLoadingScene();
    }

    public void GotoScene(LoadingIndication indication, LoadingMode mode, params string[] scenes) {
        if (!ReadyToLoadScene()) {
            return;
        }
        if (indication == LoadingIndication.FULL_LOAD) {
            _loadingScreen.active = true;
            if (EventPrepareLoading != null) {
                EventPrepareLoading(_loadingScreen);
            }
        }
        for (int i = 0; i < scenes.Length; i++) {
            if (i == 0 && mode == LoadingMode.UNLOAD_CURRENT) {
                Application.LoadLevel(scenes[i]);
            }
            else {
                Application.LoadLevelAdditive(scenes[i]);
            }
        }
    }

    private void OnLevelWasLoaded(int level) {
        if (!IsLoadingScene()) {
            _loadingScreen.active = false;
        }
    }
}
