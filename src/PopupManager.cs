/*
 * Shows one popup object at a time by switching its active flag. Show closes any open popup first,
 * then records the title, message and type for other code to read. Closing clears the current
 * popup and raises EventPopupClosed. An answer closes the popup before raising its answer event,
 * so handlers see no popup open and can open another. TryCloseCurrent reports whether anything was
 * open.
 */
using UnityEngine;

/// <summary>
/// One popup at a time: a confirmation whose Yes and No buttons raise EventPopupConfirmed or
/// EventPopupNotConfirmed, or a simple popup with a close button. Closing by the back key answers
/// a confirmation with No.
/// </summary>
public class PopupManager : MonoBehaviour {

    public enum PopupType {
        Big,
        Small,
        Presitial
    }

    public GameObject _confirmationPopup;
    public UIButton _btnYes;
    public UIButton _btnNo;
    public GameObject _simplePopup;
    public UIButton _btnClose;

    public System.Action EventPopupConfirmed;
    public System.Action EventPopupNotConfirmed;
    public System.Action EventPopupClosed;

    private static PopupManager _instance;
    private GameObject _current;
    private string _title = string.Empty;
    private string _message = string.Empty;
    private PopupType _type;

    public static PopupManager Instance {
        get {
            // The instance is looked up in the scene on first use, and again once the one found
            // has been destroyed.
            if (_instance == null || !_instance) {
                _instance = FindObjectOfType(typeof(PopupManager)) as PopupManager;
            }
            return _instance;
        }
    }

    public bool IsOpen {
        get { return _current != null; }
    }

    public string Title {
        get { return _title; }
    }

    public string Message {
        get { return _message; }
    }

    public PopupType Type {
        get { return _type; }
    }

    public void Awake() {
        // The answer event is read at tap time, not when it is wired here, so handlers added later
        // still run.
        Utils.AddTapDelegate(_btnYes, delegate { Answer(EventPopupConfirmed); });
        Utils.AddTapDelegate(_btnNo, delegate { Answer(EventPopupNotConfirmed); });
        Utils.AddTapDelegate(_btnClose, Close);
        // Both popups start hidden.
        _confirmationPopup.active = false;
        _simplePopup.active = false;
    }

    public void ShowConfirmationPopup(string title, string message, PopupType type, string confirmLabel, string cancelLabel) {
        Show(_confirmationPopup, title, message, type);
    }

    public void ShowSimplePopup(string title, string message, PopupType type) {
        Show(_simplePopup, title, message, type);
    }

    private void Show(GameObject popup, string title, string message, PopupType type) {
        Close();
        _current = popup;
        _title = title;
        _message = message;
        _type = type;
        popup.active = true;
    }

    /// <summary>Draws the open popup in front of every window.</summary>
    public void BringToTop() {
        // Needs an open popup; only z changes, to -10, and x and y are kept.
        Vector3 position = _current.transform.localPosition;
        _current.transform.localPosition = new Vector3(position.x, position.y, -10f);
    }

    public bool TryCloseCurrent() {
        if (_current == null) {
            return false;
        }
        if (_current == _confirmationPopup) {
            Answer(EventPopupNotConfirmed);
        }
        else {
            Close();
        }
        return true;
    }

    private void Answer(System.Action answer) {
        Close();
        if (answer != null) {
            answer();
        }
    }

    private void Close() {
        // Closing with nothing open raises no event.
        if (_current == null) {
            return;
        }
        _current.active = false;
        _current = null;
        if (EventPopupClosed != null) {
            EventPopupClosed();
        }
    }
}
