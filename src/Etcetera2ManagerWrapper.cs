using System;

/// <summary>Local notifications, each carrying its id back when it is opened.</summary>
public class Etcetera2ManagerWrapper {

    private static Etcetera2ManagerWrapper _instance;

    public static Etcetera2ManagerWrapper Instance {
        get {
            if (_instance == null) {
                _instance = new Etcetera2ManagerWrapper();
            }
            return _instance;
        }
    }

    public void ClearNotifications() {
        EtceteraTwoAndroid.cancelAllNotifications();
    }

    /// <summary>Schedules the notification for its date; a date already past is not scheduled.</summary>
    public void AddNotification(string id, DateTime startDate, string message, string actionButtonText) {
        long secondsFromNow = (long)(startDate - DateTime.Now).TotalSeconds;
        if (secondsFromNow > 0) {
            EtceteraTwoAndroid.scheduleNotification(secondsFromNow, LocaleManager.GetString("gameEventMessageTitle"), message, actionButtonText, id);
        }
    }
}
