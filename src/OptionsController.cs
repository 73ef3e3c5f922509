using UnityEngine;

public class OptionsController : MonoBehaviour {

    public UIButton _btnClose;

    public void Awake() {
        Utils.AddTapDelegate(_btnClose, BackKey);
    }

    public void BackKey() {
        gameObject.active = false;
    }
}
