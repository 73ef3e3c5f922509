// Engine stand-in: PlayerPrefs, kept in PlayerPrefs.json in the data folder and written on Save.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine {

    public static class PlayerPrefs {

        private class Store {
            public Dictionary<string, int> Ints { get; set; }
            public Dictionary<string, string> Strings { get; set; }
        }

        private static Store _store;

        private static string FilePath {
            get { return Path.Combine(EngineHost.DataPath, "PlayerPrefs.json"); }
        }

        private static Store Data {
            get {
                if (_store == null) {
                    _store = File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) : new Store();
                    if (_store.Ints == null) {
                        _store.Ints = new Dictionary<string, int>();
                    }
                    if (_store.Strings == null) {
                        _store.Strings = new Dictionary<string, string>();
                    }
                }
                return _store;
            }
        }

        internal static void Forget() {
            _store = null;
        }

        public static string GetString(string key) {
            return GetString(key, string.Empty);
        }

        public static string GetString(string key, string defaultValue) {
            string value;
            return Data.Strings.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetString(string key, string value) {
            Data.Ints.Remove(key);
            Data.Strings[key] = value;
        }

        public static int GetInt(string key) {
            return GetInt(key, 0);
        }

        public static int GetInt(string key, int defaultValue) {
            int value;
            return Data.Ints.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value) {
            Data.Strings.Remove(key);
            Data.Ints[key] = value;
        }

        public static void Save() {
            Directory.CreateDirectory(EngineHost.DataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Data));
        }
    }
}
