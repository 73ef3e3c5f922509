using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

/// <summary>The game's texts by key, from the strings data file.</summary>
public static class LocaleManager {

    private static Dictionary<string, string> _strings;

    public static string GetString(string key) {
        if (_strings == null) {
            _strings = JsonSerializer.Deserialize<Dictionary<string, string>>(Resources.Load<TextAsset>("Strings").text);
        }
        string text;
        return _strings.TryGetValue(key, out text) ? text : key;
    }
}
