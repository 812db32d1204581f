// Stand-in for Unity's object model: Object, GameObject, Component, Behaviour, MonoBehaviour, coroutines,
// Transform and RectTransform, with Instantiate's deep copy and Unity's "destroyed equals null".
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal string objName = "";
        internal bool destroyed;
        internal bool destroyPending;

        public string name { get => objName; set => objName = value; }

        static bool IsNull(Object o) => o is null || o.destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object o) => o is Object obj ? this == obj : o == null && destroyed;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name;

        public static T Instantiate<T>(T original) where T : Object
        {
            if (original is GameObject go) return Cloner.Clone(go) as T;
            if (original is Component c) return Cloner.Clone(c.gameObject).GetComponent(c.GetType()) as T;
            // Any Object that is not a GameObject or Component, such as a Material, throws here,
            // unlike Unity, which clones it.
            throw new ArgumentException("Instantiate: unsupported " + original);
        }

        public static void Destroy(Object obj, float t = 0)
        {
            if (IsNull(obj)) return;
            Engine.ScheduleDestroy(obj, t);
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        internal bool isAsset;
        RectTransform rect;
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        internal GameObject(string name, bool asset)
        {
            this.name = name;
            isAsset = asset;
            // Every GameObject here starts with a RectTransform, unlike Unity, where an ordinary
            // GameObject gets a plain Transform and only UI objects get a RectTransform.
            rect = new RectTransform();
            rect.go = this;
            components.Add(rect);
            if (!asset) Engine.roots.Add(this);
        }

        public Transform transform => rect;
        public GameObject gameObject => this;
        public bool activeSelf => activeSelfValue;
        public bool activeInHierarchy => !isAsset && activeSelfValue && (rect.parentT == null || rect.parentT.go.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (activeSelfValue == value) return;
            bool was = activeInHierarchy;
            activeSelfValue = value;
            if (!was && activeInHierarchy) Engine.Activate(this);
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type t) => components.FirstOrDefault(c => t.IsInstanceOfType(c) && !c.destroyed);

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type t)
        {
            var c = (Component)Activator.CreateInstance(t, true);
            c.go = this;
            components.Add(c);
            if (activeInHierarchy) Engine.Awaken(c);
            return c;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, list, includeInactive);
            return list.ToArray();
        }
        static void Collect<T>(GameObject g, List<T> list, bool all)
        {
            if (!all && !g.activeInHierarchy) return;
            foreach (var c in g.components) if (c is T t && !c.destroyed) list.Add(t);
            foreach (var ch in g.rect.children) Collect(ch.go, list, all);
        }
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
    }

    public class Component : Object
    {
        internal GameObject go;
        internal bool awakened;
        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public new string name { get => go.name; set => go.name = value; }
        public T GetComponent<T>() => go.GetComponent<T>();
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
        public override string ToString() => go?.name + " (" + GetType().Name + ")";
    }

    public class Behaviour : Component
    {
        internal bool enabledValue = true;
        /// <summary>
        /// Setting this only stores the flag, unlike Unity, where enabling or disabling a
        /// MonoBehaviour also calls its OnEnable or OnDisable.
        /// </summary>
        public bool enabled { get => enabledValue; set => enabledValue = value; }
        public bool isActiveAndEnabled => enabledValue && !destroyed && go.activeInHierarchy;
    }

    public class Coroutine
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal float waitUntil;
        internal int waitFrame;
        internal bool done;
    }

    public sealed class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 lp;
        internal Quaternion lr = Quaternion.identity;
        internal Vector3 ls = Vector3.one;

        public Transform parent => parentT;
        public Transform GetChild(int i) => children[i];
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        public void SetSiblingIndex(int i)
        {
            var list = parentT != null ? parentT.children : null;
            // A root object is left where it is here, unlike Unity, where this also reorders root
            // objects in the scene.
            if (list == null) return;
            list.Remove(this);
            list.Insert(Math.Min(Math.Max(i, 0), list.Count), this);
        }
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            if (p == parentT) { if (p == null) return; p.children.Remove(this); p.children.Add(this); return; }
            Vector3 wp = position, sc = lossyScale;
            Quaternion wr = rotation;
            bool was = go.activeInHierarchy;
            if (parentT != null) parentT.children.Remove(this); else Engine.roots.Remove(go);
            parentT = p;
            if (p != null) p.children.Add(this); else if (!go.isAsset) Engine.roots.Add(go);
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                ls = p == null ? sc : Div(sc, p.lossyScale);
            }
            if (!was && go.activeInHierarchy) Engine.Activate(go);
        }

        static float D(float a, float b) => b == 0 ? 0 : a / b;
        static Vector3 Div(Vector3 a, Vector3 b) => new Vector3(D(a.x, b.x), D(a.y, b.y), D(a.z, b.z));

        public Vector3 localPosition { get => lp; set => lp = value; }
        public Vector3 localScale { get => ls; set => ls = value; }
        public Vector3 localEulerAngles { get => lr.eulerAngles; set => lr = Quaternion.Euler(value); }
        public Vector3 lossyScale => parentT == null ? ls : Vector3.Scale(parentT.lossyScale, ls);
        public Quaternion rotation
        {
            get => parentT == null ? lr : parentT.rotation * lr;
            set => lr = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 position
        {
            get => parentT == null ? lp : parentT.TransformPoint(lp);
            set => lp = parentT == null ? value : parentT.InverseTransformPoint(value);
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            var local = lp + lr * Vector3.Scale(ls, p);
            return parentT == null ? local : parentT.TransformPoint(local);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (parentT != null) p = parentT.InverseTransformPoint(p);
            return Div(Quaternion.Inverse(lr) * (p - lp), ls);
        }

        public void Translate(Vector3 v, Space relativeTo = Space.Self) => position += relativeTo == Space.Self ? rotation * v : v;
        public void Rotate(Vector3 euler) => lr = lr * Quaternion.Euler(euler);
    }

    public enum Space { World, Self }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
    }

    // Instantiate: copies an object tree and its components, pointing references inside the original at the copy.
    static class Cloner
    {
        internal static GameObject Clone(GameObject original)
        {
            var map = new Dictionary<object, object>();
            var copy = CopyTree(original, null, map);
            foreach (var pair in map.ToList())
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
            if (copy.activeInHierarchy) Engine.Activate(copy);
            return copy;
        }

        static GameObject CopyTree(GameObject o, Transform parent, Dictionary<object, object> map)
        {
            // The copy keeps the original's name, unlike Unity, which appends "(Clone)" to the
            // name of the copied root.
            var g = new GameObject(o.name);
            g.layer = o.layer;
            g.activeSelfValue = o.activeSelfValue;
            map[o] = g;
            var t = (RectTransform)g.transform;
            var ot = (RectTransform)o.transform;
            map[ot] = t;
            t.lp = ot.lp; t.lr = ot.lr; t.ls = ot.ls; t.sizeDelta = ot.sizeDelta;
            if (parent != null) { Engine.roots.Remove(g); t.parentT = parent; parent.children.Add(t); }
            foreach (var c in o.components)
            {
                if (c is Transform || c.destroyed) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.go = g;
                if (c is Behaviour b) ((Behaviour)nc).enabledValue = b.enabledValue;
                g.components.Add(nc);
                map[c] = nc;
            }
            foreach (var ch in ot.children) CopyTree(ch.go, t, map);
            return g;
        }

        static readonly Type[] EngineBases = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour) };

        static void CopyFields(Component from, Component to, Dictionary<object, object> map)
        {
            for (var type = from.GetType(); type != null && !EngineBases.Contains(type); type = type.BaseType)
            {
                bool engine = type.Assembly == typeof(Object).Assembly;
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Fields declared in game types are copied only if public, unlike Unity, which
                    // also copies private fields marked SerializeField.
                    if (!engine && !f.IsPublic) continue;
                    if (f.IsInitOnly) continue;
                    if (Convert(f.GetValue(from), f.FieldType, map, engine, out var v)) f.SetValue(to, v);
                }
            }
        }

        static bool Convert(object value, Type type, Dictionary<object, object> map, bool engine, out object result)
        {
            result = value;
            if (value == null) return type.IsValueType ? false : true;
            if (type.IsValueType || value is string) return true;
            if (value is Object o) { if (map.TryGetValue(o, out var m)) result = m; return true; }
            if (value is Events.UnityEventBase ev) { result = ev.CloneFor(x => x is Object ox && map.TryGetValue(ox, out var mx) ? mx : x); return true; }
            if (type.IsArray)
            {
                var arr = (Array)value;
                var et = type.GetElementType();
                var na = Array.CreateInstance(et, arr.Length);
                for (int i = 0; i < arr.Length; i++) { Convert(arr.GetValue(i), et, map, engine, out var e); na.SetValue(e, i); }
                result = na;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var et = type.GetGenericArguments()[0];
                if (!(et.IsValueType || et == typeof(string) || typeof(Object).IsAssignableFrom(et))) return false;
                var nl = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)value) { Convert(item, et, map, engine, out var e); nl.Add(e); }
                result = nl;
                return true;
            }
            // A reference to any other class, such as a Serializable class or a list of them,
            // keeps the value the new component's constructor gave it, unlike Unity, which copies
            // serializable classes by value.
            return false;
        }
    }
}
