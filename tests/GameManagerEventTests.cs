/*
 * Feeds timed game events to the game through a JSON file and checks which are alerted at once,
 * which are scheduled as local notifications, and which analytics events follow. Events writes the
 * given objects as one array in events.json. Message gives each object start and end dates
 * relative to now. StartWithEvents points GameServer.DataFile at the file between Boot.Start and
 * the first screen, then waits for a notification or alert line in the captured output. Alerts
 * counts the exact alert lines for one id.
 */
using System;
using System.Collections;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class GameManagerEventTests : GameTest {

    private static string Events(params string[] lines) {
        string file = Path.Combine(EngineHost.DataPath, "events.json");
        // The objects are joined with commas inside brackets. Message supplies complete objects,
        // so the result is a JSON array.
        File.WriteAllText(file, "[" + string.Join(",", lines) + "]");
        return file;
    }

    /// <summary>A message valid between these many seconds from now, in the whole seconds its dates are written in.</summary>
    private static string Message(string id, int startSeconds, int endSeconds) {
        return "{ \"Id\": \"" + id + "\", \"Message\": \"" + id + " news\", \"StartDate\": \"" + DateTime.Now.AddSeconds(startSeconds).ToString("s")
            + "\", \"EndDate\": \"" + DateTime.Now.AddSeconds(endSeconds).ToString("s") + "\" }";
    }

    private void StartWithEvents(string file) {
        Boot.Start();
        GameServer.DataFile = file;
        RunToFirstScreen();
        // This returns once either kind of output appears, so both due and future events count as
        // the file having been read.
        WaitFor(delegate { return Output.ToString().Contains("[Notification]") || Output.ToString().Contains("[Alert] Arena News"); });
    }

    private int Alerts(string id) {
        return Regex.Matches(Output.ToString(), Regex.Escape("[Alert] Arena News | " + id + " news | OK")).Count;
    }

    [Fact]
    public void GameEventsAreAlertedOnceWhenDueElseScheduledAndANotificationMarksThemShown() {
        // now is already running, soon starts in 4 s, later starts in 5 h, and over ended an hour
        // ago.
        string file = Events(Message("now", -3600, 3600), Message("soon", 4, 3600), Message("later", 5 * 3600, 6 * 3600), Message("over", -7200, -3600));
        StartWithEvents(file);
        TimedEventManager events = Find<TimedEventManager>("TimedEventManager");

        // Only now is alerted, and it is marked displayed. soon and later are the two scheduled
        // notifications, and over is dropped.
        Assert.Equal(1, Alerts("now"));
        Assert.True(events.MessageWasDisplayed("now"));
        Assert.Equal(2, EtceteraTwoAndroid.scheduledCount);
        Assert.Contains("[Notification] scheduled soon", Output.ToString());
        Assert.Equal(0, Alerts("over"));

        // When soon falls due it is marked displayed, and one Local_Notification is logged.
        WaitFor(delegate { return events.MessageWasDisplayed("soon"); });
        Assert.Equal(1, CountEvents("Local_Notification"));

        EngineHost.Quit();
        EngineHost.Reset();
        // On restart now is not alerted again because it was marked shown, and only later is
        // scheduled. That is why "scheduled later" appears twice in the output.
        StartWithEvents(file);
        WaitFor(delegate { return Regex.Matches(Output.ToString(), "scheduled later").Count == 2; });
        Assert.Equal(1, Alerts("now"));
        Assert.Equal(1, EtceteraTwoAndroid.scheduledCount);

        // A push carrying an aps table logs Push_Notification.
        Hashtable push = new Hashtable();
        push["aps"] = new Hashtable();
        EtceteraManager.Deliver(push);
        Assert.Equal(1, CountEvents("Push_Notification"));
    }

    [Fact]
    public void TheExpansionFilePlanIsReportedOncePerInstall() {
        StartAtLeagueMenu();
        Assert.Equal("main-expansion", LastEvent("ANDROID_OBB_FIRST_TIME_INSTALL_SUCCEEDED").Parameters["plan"]);
        // The plan was already reported, so the second launch logs no event and prints the ignore
        // line instead.
        Relaunch();
        Assert.Equal(1, CountEvents("ANDROID_OBB_FIRST_TIME_INSTALL_SUCCEEDED"));
        Assert.Contains("OBB PLAN Reported, ignore (main-expansion)", Output.ToString());
    }
}
