// Engine stand-in: the object lifetime, messages, coroutines and level loading behind the engine
// types. EngineHost drives it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {

    internal static class Engine {

        private static List<GameObject> _objects = new List<GameObject>();
        private static List<Coroutine> _coroutines = new List<Coroutine>();
        private static List<KeyValuePair<string, bool>> _pendingLevels = new List<KeyValuePair<string, bool>>();
        internal static List<string> _sceneOrder = new List<string>();
        internal static Dictionary<string, Action> _scenes = new Dictionary<string, Action>();
        private static Dictionary<string, MethodInfo> _methods = new Dictionary<string, MethodInfo>();
        internal static List<string> _errors = new List<string>();
        internal static bool _quit;

        internal static GameObject[] Objects() {
            return _objects.ToArray();
        }

        internal static void Register(GameObject go) {
            _objects.Add(go);
        }

        /// <summary>
        /// Only Awake is sent, and only to behaviours not yet awoken; OnEnable and OnDisable are
        /// never sent here, whereas Unity sends them on each activation and deactivation.
        /// </summary>
        internal static void SetActive(GameObject go, bool value) {
            go._activeSelf = value;
            if (value && go.activeInHierarchy) {
                AwakeTree(go);
            }
        }

        private static void AwakeTree(GameObject go) {
            foreach (Component c in go._components.ToArray()) {
                Awake(c);
            }
            foreach (Transform child in go.transform._children.ToArray()) {
                if (child._gameObject._activeSelf) {
                    AwakeTree(child._gameObject);
                }
            }
        }

        private static void Awake(Component c) {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null && !mb._awoken && !mb._destroyed) {
                mb._awoken = true;
                Invoke(mb, "Awake", null);
            }
        }

        internal static Component AddComponent(GameObject go, Type type) {
            Component c = (Component)Activator.CreateInstance(type, true);
            c._gameObject = go;
            go._components.Add(c);
            if (go.activeInHierarchy) {
                Awake(c);
            }
            return c;
        }

        internal static Object[] FindObjectsOfType(Type type, bool firstOnly) {
            List<Object> found = new List<Object>();
            foreach (GameObject go in Objects()) {
                if (!go.activeInHierarchy) {
                    continue;
                }
                foreach (Component c in go._components) {
                    if (type.IsInstanceOfType(c) && !c._destroyed) {
                        found.Add(c);
                        if (firstOnly) {
                            return found.ToArray();
                        }
                    }
                }
            }
            return found.ToArray();
        }

        /// <summary>
        /// Destruction happens at once here, OnDestroy and removal from the object list included,
        /// and only a GameObject may be passed, since anything else fails the cast; Unity's Destroy
        /// waits until after the current Update loop and also takes a component.
        /// </summary>
        internal static void Destroy(Object obj) {
            if (obj != null) {
                DestroyObject((GameObject)obj);
            }
        }

        private static void DestroyObject(GameObject go) {
            if (go._destroyed) {
                return;
            }
            foreach (Transform child in go.transform._children.ToArray()) {
                DestroyObject(child._gameObject);
            }
            foreach (Component c in go._components.ToArray()) {
                DestroyComponent(c);
            }
            go._destroyed = true;
            if (go.transform._parent != null) {
                go.transform._parent._children.Remove(go.transform);
            }
            _objects.Remove(go);
        }

        private static void DestroyComponent(Component c) {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null && mb._awoken && !mb._destroyed) {
                Invoke(mb, "OnDestroy", null);
            }
            c._destroyed = true;
        }

        /// <summary>
        /// Only a GameObject may be passed here, because the cast fails for a component, which
        /// Unity's DontDestroyOnLoad accepts.
        /// </summary>
        internal static void DontDestroyOnLoad(Object target) {
            ((GameObject)target).transform.root._gameObject._persistent = true;
        }

        /// <summary>
        /// Only a GameObject can be copied here, because of the cast; Unity's Instantiate also
        /// takes a component.
        /// </summary>
        internal static Object Instantiate(Object original) {
            GameObject source = (GameObject)original;
            GameObject clone = CloneTree(source, null);
            clone.name = source.name + "(Clone)";
            if (clone.activeInHierarchy) {
                AwakeTree(clone);
            }
            return clone;
        }

        private static GameObject CloneTree(GameObject source, Transform parent) {
            GameObject copy = new GameObject(source.name, true);
            copy._activeSelf = source._activeSelf;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            copy.transform.parent = parent;
            foreach (Component c in source._components) {
                if (c is Transform) {
                    continue;
                }
                Component cc = (Component)c.CloneShallow();
                cc._gameObject = copy;
                cc._destroyed = false;
                MonoBehaviour mb = cc as MonoBehaviour;
                if (mb != null) {
                    mb._awoken = false;
                    mb._started = false;
                }
                copy._components.Add(cc);
            }
            foreach (Transform child in source.transform._children) {
                CloneTree(child._gameObject, copy.transform);
            }
            return copy;
        }

        internal static object Invoke(MonoBehaviour mb, string method, object[] args) {
            int count = args == null ? 0 : args.Length;
            string key = mb.GetType().FullName + "." + method + "/" + count;
            MethodInfo m;
            if (!_methods.TryGetValue(key, out m)) {
                for (Type t = mb.GetType(); t != null && m == null; t = t.BaseType) {
                    foreach (MethodInfo candidate in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                        if (candidate.Name == method && candidate.GetParameters().Length == count) {
                            m = candidate;
                            break;
                        }
                    }
                }
                _methods[key] = m;
            }
            if (m == null) {
                return null;
            }
            try {
                return m.Invoke(mb, args);
            }
            catch (TargetInvocationException e) {
                Report(mb.GetType().Name + "." + method, e.InnerException);
                return null;
            }
        }

        internal static void Report(string where, Exception e) {
            string message = "Exception in " + where + ": " + e;
            Console.WriteLine(message);
            _errors.Add(message);
        }

        private static MonoBehaviour[] Behaviours() {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in Objects()) {
                if (go.activeInHierarchy) {
                    foreach (Component c in go._components) {
                        MonoBehaviour mb = c as MonoBehaviour;
                        if (mb != null && mb._awoken) {
                            list.Add(mb);
                        }
                    }
                }
            }
            return list.ToArray();
        }

        private static bool Alive(MonoBehaviour mb) {
            return !mb._destroyed && mb.gameObject.activeInHierarchy;
        }

        internal static void Broadcast(string method, object arg) {
            foreach (MonoBehaviour mb in Behaviours()) {
                if (!mb._destroyed) {
                    Invoke(mb, method, arg == null ? null : new object[] { arg });
                }
            }
        }

        internal static void Frame(float dt) {
            // Levels asked for between frames, as by a native message, load before scripts run.
            ProcessLevels();
            Time._frameCount++;
            Time._unscaledDeltaTime = dt;
            Time._deltaTime = dt * Time.timeScale;
            Time._time += Time._deltaTime;

            MonoBehaviour[] live = Behaviours();
            foreach (MonoBehaviour mb in live) {
                if (!mb._started && Alive(mb)) {
                    mb._started = true;
                    IEnumerator routine = Invoke(mb, "Start", null) as IEnumerator;
                    if (routine != null) {
                        StartCoroutine(mb, routine);
                    }
                }
            }
            foreach (MonoBehaviour mb in live) {
                if (mb._started && Alive(mb)) {
                    Invoke(mb, "Update", null);
                }
            }
            StepCoroutines();
            foreach (MonoBehaviour mb in live) {
                if (mb._started && Alive(mb)) {
                    Invoke(mb, "LateUpdate", null);
                }
            }
            ProcessLevels();
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine) {
            Coroutine co = new Coroutine();
            co._owner = owner;
            co._routine = routine;
            Advance(co);
            if (!co._done) {
                _coroutines.Add(co);
            }
            return co;
        }

        private static void Advance(Coroutine co) {
            bool more;
            try {
                more = co._routine.MoveNext();
            }
            catch (Exception e) {
                Report(co._owner.GetType().Name + " coroutine", e);
                more = false;
            }
            if (!more) {
                co._done = true;
                return;
            }
            co._waitFor = co._routine.Current;
            co._frame = Time._frameCount;
            WaitForSeconds wait = co._waitFor as WaitForSeconds;
            if (wait != null) {
                co._resumeTime = Time._time + wait._seconds;
            }
        }

        private static bool Ready(Coroutine co) {
            if (co._waitFor is WWW) {
                return ((WWW)co._waitFor).isDone;
            }
            if (co._waitFor is WaitForSeconds) {
                return Time._time >= co._resumeTime;
            }
            // Any other yielded value, including null or a Coroutine, resumes on the next frame;
            // Unity holds a routine that yields a Coroutine until that Coroutine finishes.
            return co._frame < Time._frameCount;
        }

        private static void StepCoroutines() {
            foreach (Coroutine co in _coroutines.ToArray()) {
                if (co._done) {
                    continue;
                }
                if (co._owner._destroyed || !co._owner.gameObject.activeInHierarchy) {
                    co._done = true;
                }
                else if (Ready(co)) {
                    Advance(co);
                }
            }
            _coroutines.RemoveAll(delegate(Coroutine co) { return co._done; });
        }

        internal static void QueueLevel(string name, bool additive) {
            _pendingLevels.Add(new KeyValuePair<string, bool>(name, additive));
        }

        internal static bool IsLoadingLevel() {
            return _pendingLevels.Count > 0;
        }

        internal static void ProcessLevels() {
            while (_pendingLevels.Count > 0) {
                KeyValuePair<string, bool> request = _pendingLevels[0];
                _pendingLevels.RemoveAt(0);
                Action build;
                if (!_scenes.TryGetValue(request.Key, out build)) {
                    Report("Application.LoadLevel", new ArgumentException("Level '" + request.Key + "' is not in the build"));
                    continue;
                }
                if (!request.Value) {
                    foreach (GameObject go in Objects()) {
                        if (go.transform._parent == null && !go._persistent) {
                            DestroyObject(go);
                        }
                    }
                }
                build();
                Broadcast("OnLevelWasLoaded", _sceneOrder.IndexOf(request.Key));
            }
        }

        internal static void Quit() {
            Broadcast("OnApplicationQuit", null);
            PlayerPrefs.Save();
            _quit = true;
        }

        internal static void Clear() {
            foreach (GameObject go in Objects()) {
                if (go.transform._parent == null) {
                    DestroyObject(go);
                }
            }
            _objects.Clear();
            _coroutines.Clear();
            _pendingLevels.Clear();
            _sceneOrder.Clear();
            _scenes.Clear();
            _errors.Clear();
            _quit = false;
        }
    }
}
