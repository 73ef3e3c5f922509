// Plug-in stand-in for the Flurry analytics Android binding: it keeps the session and the events it
// is given, and writes each event with its parameters to the console, so a run shows what was
// logged.
using System;
using System.Collections.Generic;

public static class FlurryAndroid {

    public class LoggedEvent {
        public string Name;
        public Dictionary<string, string> Parameters;
        public bool Ended;
    }

    public static List<LoggedEvent> Events = new List<LoggedEvent>();
    public static bool SessionActive;
    public static int SessionsStarted;
    public static string UserId;
    public static long ContinueSessionMillis;

    /// <summary>
    /// The API key is ignored and nothing is sent; the real binding opens a Flurry session with
    /// that key.
    /// </summary>
    public static void onStartSession(string apiKey) {
        SessionActive = true;
        SessionsStarted++;
        Console.WriteLine("[Flurry] session started");
    }

    public static void onEndSession() {
        SessionActive = false;
        Console.WriteLine("[Flurry] session ended");
    }

    public static void setUserID(string userId) {
        UserId = userId;
    }

    public static void setContinueSessionMillis(long milliseconds) {
        ContinueSessionMillis = milliseconds;
    }

    /// <summary>
    /// isTimed only changes the console line here; the real binding starts timing the event, which
    /// a later endTimedEvent closes.
    /// </summary>
    public static void logEvent(string eventName, Dictionary<string, string> parameters, bool isTimed) {
        LoggedEvent e = new LoggedEvent();
        e.Name = eventName;
        e.Parameters = new Dictionary<string, string>(parameters);
        Events.Add(e);
        Console.WriteLine("[Flurry] " + eventName + (isTimed ? " (timed)" : "") + " " + Describe(parameters));
    }

    public static void endTimedEvent(string eventName) {
        endTimedEvent(eventName, new Dictionary<string, string>());
    }

    public static void endTimedEvent(string eventName, Dictionary<string, string> parameters) {
        LoggedEvent e = new LoggedEvent();
        e.Name = eventName;
        e.Parameters = new Dictionary<string, string>(parameters);
        e.Ended = true;
        Events.Add(e);
        Console.WriteLine("[Flurry] end " + eventName + " " + Describe(parameters));
    }

    private static string Describe(Dictionary<string, string> parameters) {
        List<string> pairs = new List<string>();
        foreach (KeyValuePair<string, string> p in parameters) {
            pairs.Add(p.Key + "=" + p.Value);
        }
        return "{" + string.Join(", ", pairs) + "}";
    }
}
