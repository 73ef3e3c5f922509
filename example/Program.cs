using System;
using UnityEngine;

/// <summary>
/// Starts the game and plays it from typed lines: a key name (escape, menu, return, pause,
/// joystick button 0 to 3) presses that key, a swipe direction (left, right, up, down) drags a
/// finger across the screen, background and foreground send the app away and back, slide opens or
/// closes an Xperia Play's controller, a number runs that many frames, quit quits, and any other
/// line taps the EZ GUI button of that name. Each line is followed by a second of frames.
/// </summary>
public static class Program {

    public static void Main(string[] args) {
        if (Array.IndexOf(args, "--xperia-play") >= 0) {
            AndroidDevice.BecomeXperiaPlay(true);
        }
        Boot.Start();
        EngineHost.Run(60);
        PrintStatus();

        string line;
        while (EngineHost.Running && (line = Console.ReadLine()) != null) {
            line = line.Trim();
            int frames;
            if (int.TryParse(line, out frames)) {
                EngineHost.Run(frames);
            }
            else {
                Command(line);
                EngineHost.Run(30);
            }
            PrintStatus();
        }
    }

    private static void Command(string line) {
        Vector2 center = new Vector2(400f, 240f);
        switch (line.ToLowerInvariant()) {
            case "":
                break;
            case "left":
                EngineHost.Swipe(center, center + new Vector2(-200f, 0f));
                break;
            case "right":
                EngineHost.Swipe(center, center + new Vector2(200f, 0f));
                break;
            case "up":
                EngineHost.Swipe(center, center + new Vector2(0f, 200f));
                break;
            case "down":
                EngineHost.Swipe(center, center + new Vector2(0f, -200f));
                break;
            case "background":
                EngineHost.SendToBackground();
                break;
            case "foreground":
                EngineHost.BringToForeground();
                break;
            case "slide":
                AndroidDevice.navigationHidden = AndroidDevice.navigationHidden == 1 ? 2 : 1;
                break;
            case "quit":
                EngineHost.Quit();
                break;
            case "escape":
            case "menu":
            case "return":
            case "pause":
            case "joystick button 0":
            case "joystick button 1":
            case "joystick button 2":
            case "joystick button 3":
                EngineHost.PressKey(line);
                break;
            default:
                GameObject target = GameObject.Find(line);
                UIButton button = target == null ? null : target.GetComponent<UIButton>();
                if (button == null) {
                    Console.WriteLine("No button " + line + " on screen");
                }
                else {
                    button.Tap();
                }
                break;
        }
    }

    private static void PrintStatus() {
        GameManager game = GameManager.Instance;
        if (game == null) {
            return;
        }
        PlayerProfile profile = game.PlayerProfile;
        string status = "[" + game.CurrentState + "] level " + profile.CurrentLevel + ", SC " + profile.CurrentSoftCurrency + ", HC " + profile.CurrentHardCurrency
            + ", HP " + profile.PlayerConfig.Stats.Hp + "/" + profile.PlayerConfig.Stats.BaseHp;
        GameObject combat = GameObject.Find("CombatController");
        if (combat != null && game.CurrentState == GameManager.State.COMBAT) {
            EnemyController enemy = combat.GetComponent<CombatController>().EnemyControllerWrapper;
            status += ", enemy HP " + enemy.CurrentHitPoints + "/" + enemy.InitialHitPoints;
        }
        if (PopupManager.Instance.IsOpen) {
            status += ", popup: " + PopupManager.Instance.Title + " - " + PopupManager.Instance.Message;
        }
        Console.WriteLine(status);
    }
}
