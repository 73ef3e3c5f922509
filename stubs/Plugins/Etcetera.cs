// Plug-in stand-ins for the Etcetera notification bindings. EtceteraManager raises push
// notifications the host delivers; EtceteraTwoManager raises local notifications, those the host
// delivers and those scheduled through EtceteraTwoAndroid when they come due. Each keeps what
// arrived while nobody listened, and its restore call replays it.
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class EtceteraManager : MonoBehaviour {

    public static event Action<Hashtable> remoteNotificationReceived;
    private static List<Hashtable> _unheard = new List<Hashtable>();

    /// <summary>A push notification reaching the device.</summary>
    public static void Deliver(Hashtable notification) {
        if (remoteNotificationReceived != null) {
            remoteNotificationReceived(notification);
        }
        else {
            _unheard.Add(notification);
        }
    }

    public void restoreReceivedPushNotifications() {
        Hashtable[] unheard = _unheard.ToArray();
        _unheard.Clear();
        foreach (Hashtable notification in unheard) {
            Deliver(notification);
        }
    }
}

public class EtceteraTwoManager : MonoBehaviour {

    public static event Action<string> localNotificationReceived;
    private static List<string> _unheard = new List<string>();

    /// <summary>A local notification opened on the device, carrying its extra data.</summary>
    public static void Deliver(string extraData) {
        if (localNotificationReceived != null) {
            localNotificationReceived(extraData);
        }
        else {
            _unheard.Add(extraData);
        }
    }

    public void restoreReceivedLocalNotifications() {
        string[] unheard = _unheard.ToArray();
        _unheard.Clear();
        foreach (string extraData in unheard) {
            Deliver(extraData);
        }
    }

    private void Update() {
        foreach (string extraData in EtceteraTwoAndroid.TakeDue(DateTime.Now)) {
            Deliver(extraData);
        }
    }
}

public static class EtceteraTwoAndroid {

    private class Scheduled {
        public DateTime Due;
        public string ExtraData;
    }

    private static List<Scheduled> _scheduled = new List<Scheduled>();

    public static int scheduledCount {
        get { return _scheduled.Count; }
    }

    public static void scheduleNotification(long secondsFromNow, string title, string subtitle, string tickerText, string extraData) {
        Scheduled s = new Scheduled();
        s.Due = DateTime.Now.AddSeconds(secondsFromNow);
        s.ExtraData = extraData;
        _scheduled.Add(s);
        Console.WriteLine("[Notification] scheduled " + extraData + " for " + s.Due);
    }

    public static void cancelAllNotifications() {
        _scheduled.Clear();
    }

    internal static List<string> TakeDue(DateTime now) {
        List<string> due = new List<string>();
        foreach (Scheduled s in _scheduled.ToArray()) {
            if (s.Due <= now) {
                _scheduled.Remove(s);
                due.Add(s.ExtraData);
            }
        }
        return due;
    }
}
