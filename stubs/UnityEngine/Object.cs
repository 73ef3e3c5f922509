// Engine stand-in: UnityEngine.Object and the plain asset types (ScriptableObject, TextAsset,
// AudioClip) with the Unity rules the game relies on: a destroyed object compares equal to null
// and is false as a bool.
using System;

namespace UnityEngine {

    public class Object {

        private string _name = string.Empty;
        internal bool _destroyed;

        public virtual string name {
            get { return _name; }
            set { _name = value; }
        }

        public static implicit operator bool(Object o) {
            return !IsNull(o);
        }

        private static bool IsNull(Object o) {
            return ReferenceEquals(o, null) || o._destroyed;
        }

        public static bool operator ==(Object a, Object b) {
            bool aNull = IsNull(a);
            bool bNull = IsNull(b);
            if (aNull || bNull) {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) {
            return !(a == b);
        }

        public override bool Equals(object other) {
            Object o = other as Object;
            if (ReferenceEquals(o, null) && other != null) {
                return false;
            }
            return this == o;
        }

        public override int GetHashCode() {
            return base.GetHashCode();
        }

        public override string ToString() {
            return name + " (" + GetType().Name + ")";
        }

        internal Object CloneShallow() {
            return (Object)MemberwiseClone();
        }

        public static Object FindObjectOfType(Type type) {
            Object[] found = Engine.FindObjectsOfType(type, true);
            return found.Length > 0 ? found[0] : null;
        }

        public static Object[] FindObjectsOfType(Type type) {
            return Engine.FindObjectsOfType(type, false);
        }

        public static Object Instantiate(Object original) {
            return Engine.Instantiate(original);
        }

        public static void Destroy(Object obj) {
            Engine.Destroy(obj);
        }

        public static void DontDestroyOnLoad(Object target) {
            Engine.DontDestroyOnLoad(target);
        }
    }

    public class ScriptableObject : Object {
    }

    public class TextAsset : Object {

        private string _text;

        internal TextAsset(string text) {
            _text = text;
        }

        public string text {
            get { return _text; }
        }
    }

    public class AudioClip : Object {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute {
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class ContextMenu : Attribute {
        public ContextMenu(string itemName) {
        }
    }
}
