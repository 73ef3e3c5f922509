// Engine stand-in: the static engine services the game calls (Debug, Time, Application,
// SystemInfo, Shader, QualitySettings, Input, iPhone), answering for the stand-in device and the
// frames the host steps.
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace UnityEngine {

    public static class Debug {

        /// <summary>The stand-in runs a release build.</summary>
        public static bool isDebugBuild {
            get { return false; }
        }

        public static void Log(object message) {
            Console.WriteLine(message);
        }

        public static void LogError(object message) {
            Console.WriteLine("Error: " + message);
        }

        public static void LogError(object message, Object context) {
            Console.WriteLine("Error: " + message + " [" + context + "]");
        }
    }

    public static class Time {

        private static Stopwatch _clock = Stopwatch.StartNew();
        internal static float _deltaTime;
        internal static float _unscaledDeltaTime;
        internal static float _time;
        internal static int _frameCount;
        private static float _timeScale = 1f;

        public static float realtimeSinceStartup {
            get { return (float)_clock.Elapsed.TotalSeconds; }
        }

        public static float deltaTime {
            get { return _deltaTime; }
        }

        public static float unscaledDeltaTime {
            get { return _unscaledDeltaTime; }
        }

        public static float timeScale {
            get { return _timeScale; }
            set { _timeScale = value; }
        }
    }

    public enum RuntimePlatform {
        IPhonePlayer,
        Android
    }

    public static class Application {

        public static RuntimePlatform platform {
            get { return RuntimePlatform.Android; }
        }

        public static bool isLoadingLevel {
            get { return Engine.IsLoadingLevel(); }
        }

        public static void LoadLevel(string name) {
            Engine.QueueLevel(name, false);
        }

        public static void LoadLevelAdditive(string name) {
            Engine.QueueLevel(name, true);
        }

        public static void Quit() {
            Engine.Quit();
        }
    }

    public static class SystemInfo {

        public static string deviceModel {
            get { return AndroidDevice.deviceModel; }
        }

        public static string graphicsDeviceName {
            get { return AndroidDevice.graphicsDeviceName; }
        }

        public static string operatingSystem {
            get { return AndroidDevice.operatingSystem; }
        }
    }

    public sealed class Shader {

        /// <summary>The stand-in renders nothing, so the setting changes nothing.</summary>
        public static int globalMaximumLOD {
            set { }
        }
    }

    public sealed class QualitySettings {

        /// <summary>The stand-in renders nothing, so the setting changes nothing.</summary>
        public static int antiAliasing {
            set { }
        }
    }

    public enum KeyCode {
        Return,
        Escape,
        Pause,
        Menu
    }

    public enum TouchPhase {
        Began,
        Moved,
        Ended
    }

    public struct Touch {

        internal Vector2 _position;
        internal TouchPhase _phase;

        public Vector2 position {
            get { return _position; }
        }

        public TouchPhase phase {
            get { return _phase; }
        }
    }

    /// <summary>
    /// Keys pressed or released this frame, and the touches of this frame, as the host gives them.
    /// Key names are compared without case, and a KeyCode by its name.
    /// </summary>
    public static class Input {

        internal static HashSet<string> _down = new HashSet<string>();
        internal static HashSet<string> _up = new HashSet<string>();
        internal static List<Touch> _touches = new List<Touch>();

        public static bool GetKeyDown(string name) {
            return _down.Contains(name.ToLowerInvariant());
        }

        public static bool GetKeyUp(string name) {
            return _up.Contains(name.ToLowerInvariant());
        }

        public static bool GetKeyDown(KeyCode key) {
            return GetKeyDown(key.ToString());
        }

        public static bool GetKeyUp(KeyCode key) {
            return GetKeyUp(key.ToString());
        }

        public static int touchCount {
            get { return _touches.Count; }
        }

        public static Touch GetTouch(int index) {
            return _touches[index];
        }
    }

    public enum iPhoneGeneration {
        Unknown
    }

    public static class iPhone {

        /// <summary>The stand-in device is an Android phone, which has no iOS generation.</summary>
        public static iPhoneGeneration generation {
            get { return iPhoneGeneration.Unknown; }
        }
    }
}
