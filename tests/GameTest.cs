using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from a fresh device: an empty data folder, a new engine and plug-ins with
/// nothing recorded. The game is started through the example's boot code.
/// </summary>
public abstract class GameTest : IDisposable {

    private static readonly string DataFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);
    private readonly TextWriter _console = Console.Out;
    protected readonly StringWriter Output = new StringWriter();

    protected GameTest() {
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataFolder);
        if (Directory.Exists(DataFolder)) {
            Directory.Delete(DataFolder, true);
        }
        // The app's own folder stays on the device, where GameManager found it once.
        Directory.CreateDirectory(Path.Combine(DataFolder, "app_etc"));
        EngineHost.Reset();
        FlurryAndroid.Events.Clear();
        GWallet.available = false;
        GWallet.subscriptionAvailable = false;
        GWallet.balance = 0;
        GWallet.plans.Clear();
        CInAppPurchase.Reset();
        PlayHavenAndroid.Requests.Clear();
        TapjoyAndroid.Requests.Clear();
        EtceteraTwoAndroid.cancelAllNotifications();
        UIManager.phoneControllerEnabled = false;
        Console.SetOut(Output);
    }

    public void Dispose() {
        Console.SetOut(_console);
        string[] errors = EngineHost.Errors.ToArray();
        EngineHost.Reset();
        Assert.True(errors.Length == 0, string.Join("\n", errors));
    }

    protected static GameManager Game {
        get { return GameManager.Instance; }
    }

    protected static PlayerProfile Profile {
        get { return GameManager.Instance.PlayerProfile; }
    }

    protected static T Find<T>(string objectName) {
        return GameObject.Find(objectName).GetComponent<T>();
    }

    /// <summary>A save the game finds on the device, in the save file's own format.</summary>
    protected static void WriteSave(string rootJson) {
        File.WriteAllText(Path.Combine(DataFolder, "app_etc", "savegame"), "{ \"Version\": 0, \"Root\": " + rootJson + " }");
    }

    /// <summary>A save under way in the Bronze Cup's first tier, with these profile and tutorial sections.</summary>
    protected static void WriteBronzeCupSave(string profileJson, string tutorialJson) {
        WriteSave("{ \"PlayerProfile\": " + profileJson + ", \"Tutorial\": " + tutorialJson + ","
            + " \"Tournament\": { \"Tournament\": 1, \"InProgress\": true, \"WonCombats\": { \"0\": false, \"1\": false } } }");
    }

    protected static Gesture.GestureData Swing(CombatEnums.Direction direction, float angle) {
        Gesture.GestureData data = new Gesture.GestureData();
        data.direction = direction;
        data.angle = angle;
        return data;
    }

    /// <summary>A returning player with no tournament under way starts at the league menu.</summary>
    protected void StartAtLeagueMenu() {
        WriteSave("{ \"PlayerProfile\": { \"SoftCurrency\": 200 }, \"Tutorial\": { \"FirstPlay\": false } }");
        StartGame();
    }

    /// <summary>Starts the game and runs it until its first screen is up.</summary>
    protected void StartGame() {
        Boot.Start();
        RunToFirstScreen();
    }

    protected static void RunToFirstScreen() {
        RunUntil(delegate { return Game != null && Game.CurrentState > GameManager.State.RESUME_TOURNAMENT_CHECK; });
        Frames(1);
    }

    /// <summary>Quits the game and launches it again on the same device.</summary>
    protected void Relaunch() {
        EngineHost.Quit();
        EngineHost.Reset();
        StartGame();
    }

    protected static void Frames(int count) {
        for (int i = 0; i < count; i++) {
            EngineHost.Step();
        }
    }

    protected static void RunUntil(Func<bool> condition) {
        for (int i = 0; i < 600; i++) {
            if (condition()) {
                return;
            }
            EngineHost.Step();
        }
        Assert.True(condition(), "the game did not get there in 600 frames");
    }

    /// <summary>Runs frames in real time until the condition holds, as for an answer from the network.</summary>
    protected static void WaitFor(Func<bool> condition) {
        for (int i = 0; i < 500 && !condition(); i++) {
            System.Threading.Thread.Sleep(10);
            EngineHost.Step();
        }
        Assert.True(condition(), "it did not happen in 5 seconds");
    }

    /// <summary>Runs until a state's screen is up.</summary>
    protected static void RunUntilState(GameManager.State state) {
        RunUntil(delegate { return Game != null && Game.CurrentState == state && !Application.isLoadingLevel; });
        Frames(1);
    }

    protected static void Tap(string buttonName) {
        Find<UIButton>(buttonName).Tap();
        Frames(1);
    }

    protected static void PressKey(string key) {
        EngineHost.PressKey(key);
        Frames(2);
    }

    protected static void Swipe(float dx, float dy) {
        Vector2 from = new Vector2(400f, 240f);
        EngineHost.Swipe(from, from + new Vector2(dx, dy));
        Frames(3);
    }

    protected static int CountEvents(string eventName) {
        return FlurryAndroid.Events.FindAll(delegate(FlurryAndroid.LoggedEvent e) { return e.Name == eventName && !e.Ended; }).Count;
    }

    protected static FlurryAndroid.LoggedEvent LastEvent(string eventName) {
        return FlurryAndroid.Events.FindLast(delegate(FlurryAndroid.LoggedEvent e) { return e.Name == eventName && !e.Ended; });
    }
}
