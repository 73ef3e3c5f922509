// The host's side of the engine stand-in. Unity itself is not rebuilt: this static class is what
// the program loading the game's scripts uses to register the scenes, step frames, press and
// release keys, drag a touch, send the app to the background and back, and quit.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine {

    public static class EngineHost {

        private class InputFrame {
            public List<string> Down = new List<string>();
            public List<string> Up = new List<string>();
            public List<Touch> Touches = new List<Touch>();
        }

        private static List<InputFrame> _input = new List<InputFrame>();

        public static float FrameTime = 1f / 30f;

        /// <summary>The object that receives the device's native app-state messages.</summary>
        public static string NativeMessageReceiver;

        /// <summary>The data folder: GAME_DATA_DIR, else ./userdata.</summary>
        public static string DataPath {
            get {
                string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                return string.IsNullOrEmpty(dir) ? Path.Combine(Directory.GetCurrentDirectory(), "userdata") : dir;
            }
        }

        public static bool Running {
            get { return !Engine._quit; }
        }

        /// <summary>Exceptions thrown by the game's messages, which the engine logs and survives.</summary>
        public static List<string> Errors {
            get { return Engine._errors; }
        }

        public static void RegisterScene(string name, Action build) {
            Engine._sceneOrder.Add(name);
            Engine._scenes[name] = build;
        }

        public static void LoadFirstScene(string name) {
            Application.LoadLevel(name);
            Engine.ProcessLevels();
        }

        /// <summary>A prefab: an object kept outside the scene, which Instantiate copies into it.</summary>
        public static GameObject CreatePrefab(string name) {
            return new GameObject(name, false);
        }

        /// <summary>Sets an object's inspector fields from a data file, as a saved scene does.</summary>
        public static void Fill(Object target, string resourcePath) {
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(Resources.FilePath(resourcePath)))) {
                AssetReader.Fill(target, doc.RootElement);
            }
        }

        public static void Step() {
            Step(FrameTime);
        }

        public static void Step(float deltaTime) {
            Input._down.Clear();
            Input._up.Clear();
            Input._touches.Clear();
            if (_input.Count > 0) {
                InputFrame frame = _input[0];
                _input.RemoveAt(0);
                foreach (string key in frame.Down) {
                    Input._down.Add(key);
                }
                foreach (string key in frame.Up) {
                    Input._up.Add(key);
                }
                Input._touches.AddRange(frame.Touches);
            }
            Engine.Frame(deltaTime);
        }

        public static void Run(int frames) {
            for (int i = 0; i < frames && Running; i++) {
                Step();
            }
        }

        private static InputFrame Frame(int index) {
            while (_input.Count <= index) {
                _input.Add(new InputFrame());
            }
            return _input[index];
        }

        /// <summary>The key goes down in the next frame and up in the one after.</summary>
        public static void PressKey(string key) {
            Frame(0).Down.Add(key.ToLowerInvariant());
            Frame(1).Up.Add(key.ToLowerInvariant());
        }

        public static void HoldKey(string key) {
            Frame(0).Down.Add(key.ToLowerInvariant());
        }

        public static void ReleaseKey(string key) {
            Frame(0).Up.Add(key.ToLowerInvariant());
        }

        /// <summary>Drags one finger from one screen point to another over three frames.</summary>
        public static void Swipe(Vector2 from, Vector2 to) {
            TouchPhase[] phases = { TouchPhase.Began, TouchPhase.Moved, TouchPhase.Ended };
            for (int i = 0; i < phases.Length; i++) {
                Touch touch = new Touch();
                touch._phase = phases[i];
                touch._position = from + (to - from) * (i / 2f);
                Frame(i).Touches.Add(touch);
            }
        }

        public static void SendToBackground() {
            Engine.Broadcast("OnApplicationPause", true);
            SendNative("ApplicationStateChanged", true);
        }

        public static void BringToForeground() {
            Engine.Broadcast("OnApplicationPause", false);
            SendNative("ApplicationStateChanged", false);
            SendNative("OnApplicationEvent", "EnterForeground");
        }

        private static void SendNative(string method, object arg) {
            GameObject receiver = NativeMessageReceiver == null ? null : GameObject.Find(NativeMessageReceiver);
            if (receiver != null) {
                receiver.SendMessage(method, arg);
            }
        }

        public static void Quit() {
            Application.Quit();
        }

        /// <summary>Destroys every object and forgets scenes, input, time and cached data.</summary>
        public static void Reset() {
            Engine.Clear();
            _input.Clear();
            Time._frameCount = 0;
            Time._time = 0f;
            Time.timeScale = 1f;
            PlayerPrefs.Forget();
            Resources.Forget();
            AndroidDevice.Reset();
        }
    }
}
