using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Starts the game and plays it from typed lines: a key name (escape, menu, return, pause,
/// joystick button 0 to 3) presses that key, hold and release with a key name keep it down between
/// lines, a swipe direction (left, right, up, down) drags a finger across the screen, background
/// and foreground send the app away and back, slide opens or closes an Xperia Play's controller,
/// push with an alert text delivers a push notification that asks for a restart, a number runs
/// that many frames, quit quits, and any other line taps the EZ GUI button of that name. Each line
/// is followed by a second of frames; the end of input quits.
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
        if (EngineHost.Running) {
            EngineHost.Quit();
        }
    }

    private static void Command(string line) {
        Vector2 center = new Vector2(400f, 240f);
        string lower = line.ToLowerInvariant();
        if (lower.StartsWith("hold ")) {
            EngineHost.HoldKey(lower.Substring(5));
            return;
        }
        if (lower.StartsWith("release ")) {
            EngineHost.ReleaseKey(lower.Substring(8));
            return;
        }
        if (lower == "push" || lower.StartsWith("push ")) {
            Hashtable aps = new Hashtable();
            aps["alert"] = line.Substring(4).Trim();
            Hashtable notification = new Hashtable();
            notification["aps"] = aps;
            notification["restart"] = true;
            EtceteraManager.Deliver(notification);
            return;
        }
        switch (lower) {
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
            if (enemy.CurrentAttack != null) {
                status += ", enemy winds up " + enemy.CurrentAttack.AttackDir;
            }
        }
        GameObject store = GameObject.Find("StoreController");
        StoreData focused = store == null ? null : store.GetComponent<StoreController>().Focused;
        if (focused != null) {
            status += ", focus " + focused.ItemData.name + " for " + (focused.IapCost.IsValid() ? "IAP " + focused.IapCost.IapIdAndroid
                : focused.BuyCost.HardCurrency > 0 ? focused.BuyCost.HardCurrency + " HC" : focused.BuyCost.SoftCurrency + " SC");
        }
        if (PopupManager.Instance.IsOpen) {
            status += ", popup: " + PopupManager.Instance.Title + " - " + PopupManager.Instance.Message;
        }
        List<string> buttons = new List<string>();
        foreach (UIButton button in UnityEngine.Object.FindObjectsOfType(typeof(UIButton))) {
            buttons.Add(button.name);
        }
        Console.WriteLine(status + "\n  buttons: " + string.Join(" ", buttons));
    }
}
