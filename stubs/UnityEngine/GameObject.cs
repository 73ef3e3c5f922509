// Engine stand-in: GameObject. A scene object is found by name while active; components added to
// an active object are awoken at once, those on an inactive one when it becomes active.
using System;
using System.Collections.Generic;

namespace UnityEngine {

    public sealed class GameObject : Object {

        internal List<Component> _components = new List<Component>();
        internal bool _activeSelf = true;
        internal bool _persistent;
        internal bool _inScene;
        private Transform _transform;

        public GameObject(string name) : this(name, true) {
        }

        internal GameObject(string name, bool inScene) {
            this.name = name;
            _transform = new Transform();
            _transform._gameObject = this;
            _components.Add(_transform);
            _inScene = inScene;
            if (inScene) {
                Engine.Register(this);
            }
        }

        public Transform transform {
            get { return _transform; }
        }

        public bool active {
            get { return _activeSelf; }
            set { Engine.SetActive(this, value); }
        }

        public bool activeInHierarchy {
            get {
                Transform t = _transform;
                while (t != null) {
                    if (!t._gameObject._activeSelf) {
                        return false;
                    }
                    t = t._parent;
                }
                return _inScene && !_destroyed;
            }
        }

        public T AddComponent<T>() where T : Component {
            return (T)Engine.AddComponent(this, typeof(T));
        }

        public T GetComponent<T>() {
            foreach (Component c in _components) {
                if (c is T && !c._destroyed) {
                    return (T)(object)c;
                }
            }
            return default(T);
        }

        public T GetComponentInChildren<T>() {
            if (!activeInHierarchy && _inScene) {
                return default(T);
            }
            T found = GetComponent<T>();
            if (found != null) {
                return found;
            }
            foreach (Transform child in _transform._children) {
                if (child._gameObject._activeSelf) {
                    found = child._gameObject.GetComponentInChildren<T>();
                    if (found != null) {
                        return found;
                    }
                }
            }
            return default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive) {
            List<T> list = new List<T>();
            CollectComponents(list, includeInactive);
            return list.ToArray();
        }

        private void CollectComponents<T>(List<T> list, bool includeInactive) {
            if (!includeInactive && !_activeSelf) {
                return;
            }
            foreach (Component c in _components) {
                if (c is T && !c._destroyed) {
                    list.Add((T)(object)c);
                }
            }
            foreach (Transform child in _transform._children) {
                child._gameObject.CollectComponents(list, includeInactive);
            }
        }

        /// <summary>
        /// Calls the named method on every script of this object, as a native plug-in's
        /// UnitySendMessage does.
        /// </summary>
        public void SendMessage(string methodName, object value) {
            foreach (Component c in _components.ToArray()) {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null) {
                    Engine.Invoke(mb, methodName, new object[] { value });
                }
            }
        }

        public static GameObject Find(string name) {
            foreach (GameObject go in Engine.Objects()) {
                if (go.name == name && go.activeInHierarchy) {
                    return go;
                }
            }
            return null;
        }
    }
}
