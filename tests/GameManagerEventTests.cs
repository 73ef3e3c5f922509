using System;
using System.Collections;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class GameManagerEventTests : GameTest {

    private static string Events(params string[] lines) {
        string file = Path.Combine(EngineHost.DataPath, "events.json");
        File.WriteAllText(file, "[" + string.Join(",", lines) + "]");
        return file;
    }

    private static string Message(string id, double startHours, double endHours) {
        return "{ \"Id\": \"" + id + "\", \"Message\": \"" + id + " news\", \"StartDate\": \"" + DateTime.Now.AddHours(startHours).ToString("s")
            + "\", \"EndDate\": \"" + DateTime.Now.AddHours(endHours).ToString("s") + "\" }";
    }

    private void StartWithEvents(string file) {
        Boot.Start();
        GameServer.DataFile = file;
        RunToFirstScreen();
        WaitFor(delegate { return Output.ToString().Contains("[Notification]") || Output.ToString().Contains("[Alert] Arena News"); });
    }

    private int Alerts(string id) {
        return Regex.Matches(Output.ToString(), Regex.Escape("[Alert] Arena News | " + id + " news | OK")).Count;
    }

    [Fact]
    public void GameEventsAreAlertedOnceWhenDueElseScheduledAndANotificationMarksThemShown() {
        string file = Events(Message("now", -1, 1), Message("soon", 2.2 / 3600, 1), Message("later", 5, 6), Message("over", -2, -1));
        StartWithEvents(file);
        TimedEventManager events = Find<TimedEventManager>("TimedEventManager");

        Assert.Equal(1, Alerts("now"));
        Assert.True(events.MessageWasDisplayed("now"));
        Assert.Equal(2, EtceteraTwoAndroid.scheduledCount);
        Assert.Equal(0, Alerts("over"));

        System.Threading.Thread.Sleep(2300);
        Frames(1);
        Assert.True(events.MessageWasDisplayed("soon"));
        Assert.Equal(1, CountEvents("Local_Notification"));

        EngineHost.Quit();
        EngineHost.Reset();
        StartWithEvents(file);
        WaitFor(delegate { return Regex.Matches(Output.ToString(), "scheduled later").Count == 2; });
        Assert.Equal(1, Alerts("now"));
        Assert.Equal(1, EtceteraTwoAndroid.scheduledCount);

        Hashtable push = new Hashtable();
        push["aps"] = new Hashtable();
        EtceteraManager.Deliver(push);
        Assert.Equal(1, CountEvents("Push_Notification"));
    }

    [Fact]
    public void TheExpansionFilePlanIsReportedOncePerInstall() {
        StartAtLeagueMenu();
        Assert.Equal("main-expansion", LastEvent("ANDROID_OBB_FIRST_TIME_INSTALL_SUCCEEDED").Parameters["plan"]);
        Relaunch();
        Assert.Equal(1, CountEvents("ANDROID_OBB_FIRST_TIME_INSTALL_SUCCEEDED"));
        Assert.Contains("OBB PLAN Reported, ignore (main-expansion)", Output.ToString());
    }
}
