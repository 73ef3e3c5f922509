// Plug-in stand-in for the Android Java tools plug-in: AJavaTools.ShowAlert writes the alert that
// the device would show to the console.
using System;

public static class AJavaTools {

    public static void ShowAlert(string callbackGameObjectName, string title, string message, string button1, string button2) {
        Console.WriteLine("[Alert] " + title + " | " + message + " | " + button1 + (string.IsNullOrEmpty(button2) ? "" : " | " + button2));
    }
}
