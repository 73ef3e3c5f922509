/*
 * The pause screen: resume and quit go straight to the combat controller, the options button opens
 * the options panel, and Show toggles the whole overlay.
 */
using UnityEngine;

public class PauseOverlay : MonoBehaviour {

    public GameObject _optionsObject;
    public GameObject _optionsPanel;
    public UIButton _btnResume;
    public UIButton _btnQuit;
    public UIButton _btnOptions;
    public CombatController _combatController;

    public void Awake() {
        Utils.AddTapDelegate(_btnResume, _combatController.Resume);
        Utils.AddTapDelegate(_btnQuit, _combatController.Quit);
        Utils.AddTapDelegate(_btnOptions, delegate {
            WindowManager.Instance.Open(_optionsPanel);
        });
        // The options panel stays hidden until the options button opens it.
        _optionsPanel.active = false;
    }

    public void Show(bool visible) {
        gameObject.active = visible;
    }
}
