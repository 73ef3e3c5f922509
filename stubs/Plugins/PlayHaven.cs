// Plug-in stand-in for the PlayHaven ad service: it records each placement asked for and shows
// nothing.
using System.Collections.Generic;

public static class PlayHavenAndroid {

    public static List<string> Requests = new List<string>();

    public static void contentRequest(string placement, bool showsOverlayImmediately) {
        Requests.Add(placement);
        System.Console.WriteLine("[PlayHaven] content request " + placement);
    }
}
