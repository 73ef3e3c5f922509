using UnityEngine;

/// <summary>The device's dialogs, whose answers come back to this object.</summary>
public class EtceteraManagerWrapper : MonoBehaviour {

    private static EtceteraManagerWrapper _instance;

    public static EtceteraManagerWrapper Instance {
        get {
            if (_instance == null || !_instance) {
                _instance = FindObjectOfType(typeof(EtceteraManagerWrapper)) as EtceteraManagerWrapper;
            }
            return _instance;
        }
    }

    public void ShowAlertWithTitleMessageAndButton(string title, string message, string button) {
        GameManager.Instance.ShowAlertWithTitleMessageAndButton(title, message, button);
    }

    /// <summary>Asks the player to rate the game in the app store.</summary>
    public void ShowReviewRequest() {
        AJavaTools.ShowAlert(gameObject.name, LocaleManager.GetString("reviewTitle"), LocaleManager.GetString("reviewMessage"), LocaleManager.GetString("reviewRateButton"), LocaleManager.GetString("reviewLaterButton"));
    }
}
