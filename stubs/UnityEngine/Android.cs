// Engine stand-in: the device. AndroidJavaClass and AndroidJavaObject answer the Java calls the
// game makes, and AndroidDevice holds the stand-in device's values, which the host may set (to be
// an Xperia Play with its controller slid open or closed, say).
using System;
using System.IO;

namespace UnityEngine {

    public static class AndroidDevice {

        public static string deviceModel = "Generic Android Phone";
        public static string graphicsDeviceName = "Adreno (TM) 320";
        public static string operatingSystem = "Android OS 4.1.2 / API-16";
        // Configuration.navigation: 1 is no navigation keys, 2 a d-pad.
        public static int navigation = 1;
        // Configuration.navigationHidden: 0 undefined, 1 keys exposed, 2 keys hidden.
        public static int navigationHidden = 0;

        public static void BecomeXperiaPlay(bool controllerOpen) {
            deviceModel = "Sony Ericsson R800i";
            navigation = 2;
            navigationHidden = controllerOpen ? 1 : 2;
        }

        internal static void Reset() {
            deviceModel = "Generic Android Phone";
            navigation = 1;
            navigationHidden = 0;
        }
    }

    public class AndroidJavaException : Exception {
        public AndroidJavaException(string message) : base(message) {
        }
    }

    public class AndroidJavaObject : IDisposable {

        internal string _className;
        internal object _value;

        internal AndroidJavaObject(string className, object value) {
            _className = className;
            _value = value;
        }

        /// <summary>
        /// This releases nothing here, whereas Unity's Dispose frees the Java object reference.
        /// </summary>
        public void Dispose() {
        }

        public T Call<T>(string methodName, params object[] args) {
            return (T)Answer(_className + "." + methodName, args);
        }

        public T Get<T>(string fieldName) {
            return (T)Answer(_className + "." + fieldName, null);
        }

        public T GetStatic<T>(string fieldName) {
            return (T)Answer(_className + "." + fieldName, null);
        }

        /// <summary>
        /// Only the members in the cases below are answered, matched by class and member name
        /// alone, with Get and GetStatic treated alike, and getDir is the only one whose argument
        /// is read; any other member throws, where Unity's calls into Java.
        /// </summary>
        private object Answer(string member, object[] args) {
            switch (member) {
                case "com.unity3d.player.UnityPlayer.currentActivity":
                    return new AndroidJavaObject("android.app.Activity", null);
                case "android.app.Activity.getDir":
                    string dir = Path.Combine(EngineHost.DataPath, "app_" + args[0]);
                    Directory.CreateDirectory(dir);
                    return new AndroidJavaObject("java.io.File", dir);
                case "java.io.File.getPath":
                    return _value;
                case "android.app.Activity.getResources":
                    return new AndroidJavaObject("android.content.res.Resources", null);
                case "android.content.res.Resources.getConfiguration":
                    return new AndroidJavaObject("android.content.res.Configuration", null);
                case "android.content.res.Configuration.navigation":
                    return AndroidDevice.navigation;
                case "android.content.res.Configuration.navigationHidden":
                    return AndroidDevice.navigationHidden;
                case "android.app.Activity.getSystemService":
                    // The stand-in device has no telephony service.
                    return null;
                case "android.os.Build.SERIAL":
                    return Environment.MachineName;
            }
            throw new AndroidJavaException("java.lang.NoSuchMethodError: " + member);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject {

        public AndroidJavaClass(string className) : base(className, null) {
        }
    }
}
