/*
 * An options panel: its close button hides it, and its violence button flips the violence setting
 * in SettingsManager.
 */
using UnityEngine;

public class OptionsController : MonoBehaviour {

    public UIButton _btnClose;
    public UIButton _btnViolence;

    public void Awake() {
        Utils.AddTapDelegate(_btnClose, BackKey);
        Utils.AddTapDelegate(_btnViolence, delegate {
            SettingsManager.Instance.ViolenceEnabled = !SettingsManager.Instance.ViolenceEnabled;
        });
    }

    public void BackKey() {
        gameObject.active = false;
    }
}
