// Plug-in stand-in for the EZ GUI user-interface library: UIButton with its input delegates (a tap
// from the host calls them with INPUT_EVENT.TAP), POINTER_INFO, and UIManager's phone controller
// flag and the Xperia Play button cursor's calls, which draw nothing here.
using UnityEngine;
using System.Collections.Generic;

public delegate void EZInputDelegate(ref POINTER_INFO ptr);

public struct POINTER_INFO {

    public enum INPUT_EVENT {
        TAP
    }

    public INPUT_EVENT evt;
}

public class UIButton : MonoBehaviour {

    private List<EZInputDelegate> _inputDelegates = new List<EZInputDelegate>();

    public void AddInputDelegate(EZInputDelegate del) {
        _inputDelegates.Add(del);
    }

    /// <summary>A finger tapping the button.</summary>
    public void Tap() {
        foreach (EZInputDelegate del in _inputDelegates.ToArray()) {
            POINTER_INFO ptr = new POINTER_INFO();
            ptr.evt = POINTER_INFO.INPUT_EVENT.TAP;
            del(ref ptr);
        }
    }
}

public static class UIManager {

    private static bool _phoneControllerEnabled;

    public static bool phoneControllerEnabled {
        get { return _phoneControllerEnabled; }
        set { _phoneControllerEnabled = value; }
    }

    /// <summary>The stand-in has no d-pad selection to reset.</summary>
    public static void ResetCursor() {
    }

    /// <summary>The stand-in has no d-pad selection, so the cursor stays where it is drawn.</summary>
    public static void UpdateXPeriaButtonCursor(GameObject cursor) {
    }
}
