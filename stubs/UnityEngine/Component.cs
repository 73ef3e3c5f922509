// Engine stand-in: Component, Transform, Behaviour, MonoBehaviour, Renderer and the coroutine
// yield types. Messages (Awake, Start, Update, ...) are found by name, private ones included.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {

    public class Component : Object {

        internal GameObject _gameObject;

        public GameObject gameObject {
            get { return _gameObject; }
        }

        public Transform transform {
            get { return _gameObject.transform; }
        }

        public override string name {
            get { return _gameObject.name; }
        }

        public T GetComponent<T>() {
            return _gameObject.GetComponent<T>();
        }
    }

    public class Transform : Component {

        internal Transform _parent;
        internal List<Transform> _children = new List<Transform>();
        private Vector3 _localPosition;
        private Quaternion _localRotation = Quaternion.identity;
        private Vector3 _localScale = new Vector3(1f, 1f, 1f);

        public Vector3 localPosition {
            get { return _localPosition; }
            set { _localPosition = value; }
        }

        public Quaternion localRotation {
            get { return _localRotation; }
            set { _localRotation = value; }
        }

        /// <summary>Nothing reads a rotation set by angles here.</summary>
        public Vector3 localEulerAngles {
            set { }
        }

        public Vector3 localScale {
            get { return _localScale; }
            set { _localScale = value; }
        }

        /// <summary>
        /// Setting a parent keeps the local position, rotation and scale here, so the world values
        /// change; Unity's parent setter keeps the world values and changes the local ones.
        /// </summary>
        public Transform parent {
            get { return _parent; }
            set {
                if (_parent != null) {
                    _parent._children.Remove(this);
                }
                _parent = value;
                if (value != null) {
                    value._children.Add(this);
                }
            }
        }

        public Transform root {
            get {
                Transform t = this;
                while (t._parent != null) {
                    t = t._parent;
                }
                return t;
            }
        }

        public int childCount {
            get { return _children.Count; }
        }

        public Transform GetChild(int index) {
            return _children[index];
        }

        /// <summary>Finds a child by name, or by a path of names separated by '/'.</summary>
        public Transform Find(string name) {
            Transform current = this;
            foreach (string part in name.Split('/')) {
                Transform next = null;
                foreach (Transform child in current._children) {
                    if (child.name == part) {
                        next = child;
                        break;
                    }
                }
                if (next == null) {
                    return null;
                }
                current = next;
            }
            return current;
        }
    }

    /// <summary>
    /// This has no enabled flag, unlike Unity's Behaviour, so a behaviour cannot be switched off
    /// and every live one gets its messages.
    /// </summary>
    public class Behaviour : Component {
    }

    public class MonoBehaviour : Behaviour {

        internal bool _awoken;
        internal bool _started;

        public Coroutine StartCoroutine(IEnumerator routine) {
            return Engine.StartCoroutine(this, routine);
        }
    }

    public class Renderer : Component {

        private bool _enabled = true;

        public bool enabled {
            get { return _enabled; }
            set { _enabled = value; }
        }
    }

    public class MeshRenderer : Renderer {
    }

    public class YieldInstruction {
    }

    public sealed class Coroutine : YieldInstruction {

        internal MonoBehaviour _owner;
        internal IEnumerator _routine;
        internal object _waitFor;
        internal float _resumeTime;
        internal int _frame;
        internal bool _done;
    }

    public sealed class WaitForSeconds : YieldInstruction {

        internal float _seconds;

        public WaitForSeconds(float seconds) {
            _seconds = seconds;
        }
    }
}
