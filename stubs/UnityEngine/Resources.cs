// Stand-in for Unity's Resources folder and assets: TextAsset (NAME.json / NAME.txt), GameObject prefabs
// (NAME.prefab, JSON as described in DESIGN.md), AudioClip and Sprite placeholders; AudioSource, whose Play
// prints "sound: NAME" while its own and AudioListener's volume are above 0; also ParticleSystem, Material and
// Rigidbody, which here only keep their values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using LitJson;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public class Sprite : Object
    {
        static readonly Dictionary<string, Sprite> placeholders = new Dictionary<string, Sprite>();
        /// <summary>A blank placeholder sprite with that name, one per name.</summary>
        internal static Sprite Placeholder(string key)
        {
            if (!placeholders.TryGetValue(key, out var s)) placeholders[key] = s = new Sprite { name = key };
            return s;
        }
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool loop;
        public void Play()
        {
            // This prints even when the source is disabled or its object inactive, and loop is
            // ignored, unlike Unity, which does not play a disabled source.
            if (volume > 0 && AudioListener.volume > 0 && clip != null) Console.WriteLine("sound: " + clip.name);
        }
    }

    /// <summary>The global volume: every AudioSource is silent while it is 0.</summary>
    public class AudioListener : Behaviour
    {
        public static float volume = 1;
    }

    /// <summary>Nothing is drawn, so playing an effect does nothing.</summary>
    public class ParticleSystem : Component
    {
        public void Play() { }
    }

    public class Material : Object
    {
        public Color color = Color.white;
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
    }

    public static class Resources
    {
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        static Object Load(string path, Type type)
        {
            string file(string ext) { var f = Path.Combine(Root, path + ext); return File.Exists(f) ? f : null; }
            if (type == typeof(TextAsset))
            {
                var f = file(".json") ?? file(".txt");
                // Each call makes a new TextAsset, while Unity returns the same loaded asset.
                return f == null ? null : new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(f) };
            }
            if (type == typeof(GameObject))
            {
                if (prefabs.TryGetValue(path, out var p)) return p;
                var f = file(".prefab");
                if (f == null) return null;
                return prefabs[path] = PrefabLoader.Build(JsonMapper.ToObject(File.ReadAllText(f)));
            }
            if (type == typeof(AudioClip))
            {
                var dir = Path.GetDirectoryName(Path.Combine(Root, path));
                var name = Path.GetFileName(path);
                if (!Directory.Exists(dir) || !Directory.EnumerateFiles(dir, name + ".*").Any()) return null;
                return new AudioClip { name = name };
            }
            // Any other type, such as Sprite or Material, gives null here, unlike Unity, which
            // loads such assets from Resources.
            return null;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            var dir = Path.Combine(Root, path);
            // Only prefabs are found; any other type gives an empty array, unlike Unity, which
            // loads every matching asset.
            if (typeof(T) != typeof(GameObject) || !Directory.Exists(dir)) return new T[0];
            return Directory.GetFiles(dir, "*.prefab").OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => Load<T>(Path.Combine(path, Path.GetFileNameWithoutExtension(f)).TrimStart('/'))).ToArray();
        }
    }

    /// <summary>Builds a prefab (an object tree outside the scene) from its JSON description.</summary>
    static class PrefabLoader
    {
        internal static GameObject Build(JsonData json)
        {
            var pending = new List<Action>();
            var root = Node(json, null, pending, null);
            foreach (var a in pending) a();
            return root;
        }

        static GameObject Node(JsonData j, Transform parent, List<Action> pending, GameObject root)
        {
            var g = new GameObject(Has(j, "name") ? (string)j["name"] : "GameObject", true);
            root = root ?? g;
            if (Has(j, "layer")) g.layer = (int)j["layer"];
            else if (parent != null) g.layer = parent.go.layer;
            if (Has(j, "active")) g.activeSelfValue = (bool)j["active"];
            if (parent != null) { g.transform.parentT = parent; parent.children.Add(g.transform); }
            if (Has(j, "components"))
            {
                var comps = j["components"];
                foreach (string typeName in comps.Keys)
                {
                    var fields = comps[typeName];
                    Component c;
                    if (typeName == "RectTransform" || typeName == "Transform") c = g.transform;
                    else
                    {
                        var type = FindType(typeName) ?? throw new Exception("prefab: unknown component " + typeName);
                        c = (Component)Activator.CreateInstance(type, true);
                        c.go = g;
                        g.components.Add(c);
                    }
                    var r = root;
                    pending.Add(() => SetFields(c, fields, r));
                }
            }
            if (Has(j, "children"))
                foreach (JsonData ch in j["children"]) Node(ch, g.transform, pending, root);
            return g;
        }

        static bool Has(JsonData j, string key) => j.IsObject && j.ContainsKey(key);

        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
        static Type FindType(string name)
        {
            if (types.TryGetValue(name, out var t)) return t;
            t = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch { return new Type[0]; } })
                .FirstOrDefault(x => x.Name == name && typeof(Component).IsAssignableFrom(x));
            return types[name] = t;
        }

        static void SetFields(Component c, JsonData fields, GameObject root)
        {
            foreach (string key in fields.Keys)
            {
                var v = fields[key];
                if (c is Transform t)
                {
                    switch (key)
                    {
                        case "localPosition": t.lp = Vec(v); continue;
                        case "localScale": t.ls = Vec(v); continue;
                        case "localEulerAngles": t.lr = Quaternion.Euler(Vec(v)); continue;
                        case "sizeDelta": ((RectTransform)t).sizeDelta = Vec(v); continue;
                    }
                }
                if (key == "enabled" && c is Behaviour b) { b.enabledValue = (bool)v; continue; }
                if (v.IsArray && (key == "onClick" || key == "onValueChanged"))
                {
                    var ev = (Events.UnityEventBase)c.GetType().GetProperty(key).GetValue(c);
                    foreach (JsonData call in v)
                    {
                        var s = (string)call;
                        int colon = s.LastIndexOf(':'), dot = s.LastIndexOf('.');
                        var target = Resolve(root, s.Substring(0, colon), FindType(s.Substring(colon + 1, dot - colon - 1)));
                        ev.AddPersistent(target, s.Substring(dot + 1));
                    }
                    continue;
                }
                var f = c.GetType().GetField(key, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    ?? throw new Exception($"prefab: {c.GetType().Name} has no field {key}");
                f.SetValue(c, Value(v, f.FieldType, root));
            }
        }

        static Vector3 Vec(JsonData v) => new Vector3(Num(v[0]), Num(v[1]), v.Count > 2 ? Num(v[2]) : 0);
        static float Num(JsonData v) => v.IsInt ? (int)v : v.IsLong ? (long)v : (float)(double)v;

        static object Value(JsonData v, Type type, GameObject root)
        {
            if (v == null) return null;
            if (type == typeof(int)) return (int)Num(v);
            if (type == typeof(float)) return Num(v);
            if (type == typeof(bool)) return (bool)v;
            if (type == typeof(string)) return (string)v;
            if (type.IsEnum) return Enum.Parse(type, (string)v);
            if (type == typeof(Vector3)) return Vec(v);
            if (type == typeof(Vector2)) return (Vector2)Vec(v);
            if (type == typeof(Color)) return new Color(Num(v[0]), Num(v[1]), Num(v[2]), v.Count > 3 ? Num(v[3]) : 1);
            if (type == typeof(Sprite)) return Sprite.Placeholder((string)v);
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)) return Resolve(root, (string)v, type);
            if (type.IsArray)
            {
                var et = type.GetElementType();
                var arr = Array.CreateInstance(et, v.Count);
                for (int i = 0; i < v.Count; i++) arr.SetValue(Value(v[i], et, root), i);
                return arr;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (JsonData e in v) list.Add(Value(e, type.GetGenericArguments()[0], root));
                return list;
            }
            throw new Exception("prefab: cannot set a field of type " + type.Name);
        }

        static object Resolve(GameObject root, string path, Type type)
        {
            var g = root;
            if (path != ".")
                foreach (var part in path.Split('/'))
                    g = g.transform.children.Select(c => c.go).FirstOrDefault(x => x.name == part)
                        ?? throw new Exception($"prefab {root.name}: no object {path}");
            if (type == typeof(GameObject)) return g;
            if (typeof(Transform).IsAssignableFrom(type)) return g.transform;
            return g.GetComponent(type) ?? throw new Exception($"prefab {root.name}: {path} has no {type.Name}");
        }
    }
}
