// Stand-in for the Unity player loop (frames, fixed steps, Start/Update/coroutines/destroys) and for the
// engine services the scripts use: Time, Input, KeyCode, Screen, Application, PlayerPrefs, Debug.
// Engine's public members are the host-side API (run frames, pointer, keys, click, show), which Unity has none of.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static partial class Engine
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<Component> live = new List<Component>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> endOfFrame = new List<Object>();
        static readonly List<KeyValuePair<float, Object>> timed = new List<KeyValuePair<float, Object>>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static float fixedTime;

        /// <summary>Runs after each frame's Update and coroutines (the tween library hooks in here).</summary>
        public static event Action AfterUpdate;
        /// <summary>Every exception a script threw while running (the stand-in logs it and goes on, as Unity does).</summary>
        public static readonly List<string> Errors = new List<string>();
        /// <summary>Pixels per world unit of the camera that shows the 1080 x 1920 screen.</summary>
        internal const float PixelsPerUnit = 100;

        internal static IEnumerable<T> Live<T>() => live.OfType<T>().ToList();

        internal static void Awaken(Component c)
        {
            if (c.awakened || c.destroyed) return;
            c.awakened = true;
            live.Add(c);
            Call(c, "Awake");
        }

        internal static void Activate(GameObject g)
        {
            if (!g.activeInHierarchy) return;
            foreach (var c in g.components.ToList()) Awaken(c);
            foreach (Transform ch in g.transform) if (ch.go.activeSelfValue) Activate(ch.go);
        }

        static MethodInfo Find(Type t, string name)
        {
            if (methods.TryGetValue((t, name), out var m)) return m;
            for (var type = t; type != null && m == null && type != typeof(MonoBehaviour); type = type.BaseType)
                m = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
            return methods[(t, name)] = m;
        }

        internal static object Call(Component c, string name, params object[] args)
        {
            var m = c is MonoBehaviour ? Find(c.GetType(), name) : null;
            if (m == null) return null;
            try
            {
                var r = m.Invoke(c, m.GetParameters().Length == 0 ? null : args);
                if (r is IEnumerator e && c is MonoBehaviour mb) StartCoroutine(mb, e);
                return r;
            }
            catch (TargetInvocationException ex) { LogException(ex.InnerException); return null; }
        }

        internal static void LogException(Exception ex)
        {
            Errors.Add(ex.GetType().Name + ": " + ex.Message);
            Console.Error.WriteLine("error: " + ex.GetType().Name + ": " + ex.Message + "\n" + ex.StackTrace);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { routine = routine, owner = owner };
            coroutines.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            try
            {
                if (!co.routine.MoveNext()) { co.done = true; return; }
            }
            catch (Exception ex) { co.done = true; LogException(ex); return; }
            co.waitFrame = Time.frameCount + 1;
            // Only WaitForSeconds delays by time; any other yielded value, including a nested
            // Coroutine or WaitForEndOfFrame, resumes on the next frame here, whereas Unity waits
            // for a yielded Coroutine to finish and resumes WaitForEndOfFrame within the same
            // frame.
            co.waitUntil = co.routine.Current is WaitForSeconds w ? Time.time + w.seconds : 0;
        }

        internal static void ScheduleDestroy(Object o, float t)
        {
            if (t <= 0)
            {
                o.destroyPending = true;
                if (!endOfFrame.Contains(o)) endOfFrame.Add(o);
            }
            else timed.Add(new KeyValuePair<float, Object>(Time.time + t, o));
        }

        static void DoDestroy(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject g)
            {
                foreach (var c in g.GetComponentsInChildren<Component>(true).ToList()) if (!(c is Transform)) DoDestroy(c);
                var t = g.transform;
                if (t.parentT != null) t.parentT.children.Remove(t); else roots.Remove(g);
                MarkDestroyed(g);
            }
            else if (o is Component c)
            {
                if (c is Transform) { DoDestroy(c.go); return; }
                c.destroyed = true;
                c.go.components.Remove(c);
                live.Remove(c);
                if (c.awakened) Call(c, "OnDestroy");
            }
        }

        static void MarkDestroyed(GameObject g)
        {
            g.destroyed = true;
            g.transform.destroyed = true;
            foreach (var ch in g.transform.children) MarkDestroyed(ch.go);
        }

        static void RunStarts()
        {
            foreach (var mb in Live<MonoBehaviour>())
                if (!mb.started && !mb.destroyPending && mb.isActiveAndEnabled) { mb.started = true; Call(mb, "Start"); }
        }

        static void Each(string method, bool needStarted = true)
        {
            foreach (var mb in Live<MonoBehaviour>())
                if (mb.isActiveAndEnabled && (mb.started || !needStarted)) Call(mb, method);
        }

        // ---- host-side API ----

        /// <summary>Runs one frame: Starts, due fixed steps with physics, Update, coroutines, tweens, LateUpdate, destroys.</summary>
        public static void Frame()
        {
            Time.frameCount++;
            // Each frame advances a fixed 1/60 second, scaled by the constant timeScale, unlike
            // Unity, where deltaTime is the measured time since the last frame.
            Time.deltaTime = Time.timeScale / 60f;
            Time.time += Time.deltaTime;
            RunStarts();
            while (fixedTime + Time.fixedDeltaTime <= Time.time + 1e-6f)
            {
                fixedTime += Time.fixedDeltaTime;
                Each("FixedUpdate");
                Physics2D.Step(Time.fixedDeltaTime);
            }
            RunStarts();
            Each("Update");
            foreach (var co in coroutines.ToList())
            {
                if (co.done) continue;
                if (co.owner.destroyed || !co.owner.go.activeInHierarchy) { co.done = true; continue; }
                if (Time.frameCount >= co.waitFrame && Time.time + 1e-6f >= co.waitUntil) Step(co);
            }
            coroutines.RemoveAll(c => c.done);
            AfterUpdate?.Invoke();
            Each("LateUpdate");
            Input.EndFrame();
            var due = timed.Where(p => p.Key <= Time.time + 1e-6f).ToList();
            foreach (var p in due) { timed.Remove(p); endOfFrame.Add(p.Value); }
            foreach (var o in endOfFrame.ToList()) DoDestroy(o);
            endOfFrame.Clear();
        }

        /// <summary>Ends the running scene at once, as a quit does: every object is destroyed and the loop starts empty.</summary>
        public static void Reset()
        {
            foreach (var g in roots.ToList()) DoDestroy(g);
            roots.Clear(); live.Clear(); coroutines.Clear(); endOfFrame.Clear(); timed.Clear(); Errors.Clear();
            Time.time = 0; Time.frameCount = 0; fixedTime = 0;
            Input.Pointer(Vector2.zero, false);
            pressed = null;
            Physics2D.Reset();
            PlayerPrefs.Reload();
        }

        public static void Frames(int n) { for (int i = 0; i < n; i++) Frame(); }
        public static void Wait(float seconds) => Frames((int)Math.Ceiling(seconds * 60 - 1e-4));

        /// <summary>Screen pixels (origin bottom left) to world units.</summary>
        static Vector2 ScreenToWorld(Vector2 p) => new Vector2((p.x - Screen.width / 2f) / PixelsPerUnit, (p.y - Screen.height / 2f) / PixelsPerUnit);
        static Vector2 WorldToScreen(Vector3 p) => new Vector2(p.x * PixelsPerUnit + Screen.width / 2f, p.y * PixelsPerUnit + Screen.height / 2f);

        static GameObject pressed;
        static bool dragging;
        static PointerEventData Data(Vector2 p) => new PointerEventData { position = p };

        /// <summary>Puts the pointer down at a screen point, then runs a frame.</summary>
        public static void Press(float x, float y)
        {
            var p = new Vector2(x, y);
            Input.Pointer(p, true);
            pressed = RaycastTop(p);
            dragging = false;
            Send<IPointerDownHandler>(pressed, h => h.OnPointerDown(Data(p)));
            Frame();
        }

        /// <summary>Moves the pointer (dragging what was pressed), then runs a frame.</summary>
        public static void Move(float x, float y)
        {
            var p = new Vector2(x, y);
            Input.Pointer(p, Input.GetMouseButton(0));
            if (Input.GetMouseButton(0) && pressed != null)
            {
                // A drag begins on the first move with the button held, with no distance
                // threshold, unlike Unity's EventSystem, which waits for the pointer to pass its
                // drag threshold.
                if (!dragging) { dragging = true; Send<IBeginDragHandler>(pressed, h => h.OnBeginDrag(Data(p))); }
                Send<IDragHandler>(pressed, h => h.OnDrag(Data(p)));
            }
            Frame();
        }

        /// <summary>Lifts the pointer; a release over the pressed object clicks its Button. Then runs a frame.</summary>
        public static void Release(float x, float y)
        {
            var p = new Vector2(x, y);
            Input.Pointer(p, true);
            if (dragging) Send<IEndDragHandler>(pressed, h => h.OnEndDrag(Data(p)));
            Send<IPointerUpHandler>(pressed, h => h.OnPointerUp(Data(p)));
            var target = pressed;
            Input.Pointer(p, false);
            if (!dragging && target != null && RaycastTop(p) == target)
            {
                // Only a Button's onClick answers a click here; Unity also sends the click to any
                // other IPointerClickHandler.
                var b = Handler<UI.Button>(target);
                if (b != null) b.onClick.Invoke();
            }
            pressed = null;
            dragging = false;
            Frame();
        }

        public static void Drag(float x1, float y1, float x2, float y2, int steps = 10)
        {
            Press(x1, y1);
            for (int i = 1; i <= steps; i++) Move(x1 + (x2 - x1) * i / steps, y1 + (y2 - y1) * i / steps);
            Release(x2, y2);
        }

        /// <summary>Holds a key down for one frame.</summary>
        public static void Key(KeyCode key) { Input.Down(key); Frame(); }

        static void Send<T>(GameObject target, Action<T> act) where T : class
        {
            for (var t = target?.transform; t != null; t = t.parentT)
            {
                var hs = t.go.components.OfType<T>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToList();
                if (hs.Count == 0) continue;
                foreach (var h in hs)
                {
                    try { act(h); } catch (Exception ex) { LogException(ex); }
                }
                return;
            }
        }

        static T Handler<T>(GameObject target) where T : Behaviour
        {
            for (var t = target?.transform; t != null; t = t.parentT)
            {
                var h = t.go.GetComponent<T>();
                if (h != null && h.isActiveAndEnabled) return h;
            }
            return null;
        }

        /// <summary>Active objects in drawing order, later ones drawn on top.</summary>
        static IEnumerable<GameObject> Drawn(IEnumerable<GameObject> list)
        {
            foreach (var g in list.ToList())
            {
                if (!g.activeSelfValue || g.destroyed) continue;
                yield return g;
                foreach (var ch in Drawn(g.transform.children.Select(c => c.go))) yield return ch;
            }
        }

        /// <summary>The top touchable object at a screen point; nothing outside the screen.</summary>
        static GameObject RaycastTop(Vector2 screen)
        {
            if (screen.x < 0 || screen.y < 0 || screen.x > Screen.width || screen.y > Screen.height) return null;
            Vector3 w = ScreenToWorld(screen);
            GameObject top = null;
            foreach (var g in Drawn(roots))
            {
                // Only an enabled Image with raycastTarget can be hit here; Unity's
                // GraphicRaycaster also hits other Graphics such as Text.
                var img = g.GetComponent<UI.Image>();
                if (img == null || !img.enabled || !img.raycastTarget) continue;
                var rt = (RectTransform)g.transform;
                var l = rt.InverseTransformPoint(w);
                // The rect is taken as centred on the transform's position, unlike Unity, which
                // places it by the RectTransform's pivot.
                if (Math.Abs(l.x) <= rt.sizeDelta.x / 2 && Math.Abs(l.y) <= rt.sizeDelta.y / 2) top = g;
            }
            return top;
        }

        static string PathOf(GameObject g) => g.transform.parentT == null ? g.name : PathOf(g.transform.parentT.go) + "/" + g.name;
        static IEnumerable<GameObject> Named(string name) => Drawn(roots).Where(g => { var p = PathOf(g); return p == name || p.EndsWith("/" + name); });

        /// <summary>The first active object whose name or path ends with the given name or path.</summary>
        public static GameObject Find(string name) => Named(name).FirstOrDefault();

        /// <summary>
        /// Taps the centre of the Button of the first active object named so; false when there is none or
        /// it is not the top touchable object there on the screen.
        /// </summary>
        public static bool Click(string name)
        {
            var b = Named(name).Select(g => g.GetComponent<UI.Button>()).FirstOrDefault(x => x != null && x.isActiveAndEnabled);
            if (b == null) return false;
            var p = WorldToScreen(b.transform.position);
            if (Handler<UI.Button>(RaycastTop(p)) != b) return false;
            Press(p.x, p.y);
            Release(p.x, p.y);
            return true;
        }

        /// <summary>The screen as text: each active object under path, indented, with its screen position and what it draws.</summary>
        public static string Show(string path = null)
        {
            var sb = new StringBuilder();
            IEnumerable<GameObject> start = roots;
            if (!string.IsNullOrEmpty(path))
            {
                var g = Find(path);
                if (g == null) return null;
                start = new[] { g };
            }
            foreach (var g in start.ToList()) Print(g, 0, sb);
            return sb.ToString();
        }

        static void Print(GameObject g, int depth, StringBuilder sb)
        {
            if (!g.activeSelfValue || g.destroyed) return;
            var s = WorldToScreen(g.transform.position);
            sb.Append(new string(' ', depth * 2)).Append(g.name).Append($" ({Math.Round(s.x)}, {Math.Round(s.y)})");
            var text = g.GetComponent<UI.Text>();
            if (text != null && text.enabled && !string.IsNullOrEmpty(text.text)) sb.Append(" text=\"").Append(text.text.Replace("\n", "\\n")).Append('"');
            var img = g.GetComponent<UI.Image>();
            if (img != null && img.enabled)
            {
                var sp = img.overrideSprite ?? img.sprite;
                if (sp != null) sb.Append(" image=").Append(sp.name);
                if (img.fillAmount < 1) sb.Append($" fill={img.fillAmount:0.##}");
            }
            var cg = g.GetComponent<CanvasGroup>();
            if (cg != null && cg.alpha < 1) sb.Append($" alpha={cg.alpha:0.##}");
            sb.Append('\n');
            foreach (var ch in g.transform.children.ToList()) Print(ch.go, depth + 1, sb);
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; } = 1 / 60f;
        /// <summary>
        /// Fixed at 0.02 and read-only; Unity's default is also 0.02, but scripts can set it.
        /// </summary>
        public static float fixedDeltaTime => 0.02f;
        /// <summary>
        /// Always 1 and read-only, so nothing can pause or slow time; Unity lets scripts set it.
        /// </summary>
        public static float timeScale => 1;
        public static int frameCount { get; internal set; }
    }

    /// <summary>
    /// Only these four keys exist; Unity's KeyCode names many more, with other numeric values.
    /// </summary>
    public enum KeyCode { None, Escape, Q, W }

    public static class Input
    {
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        static bool button;
        public static Vector3 mousePosition { get; private set; }
        /// <summary>
        /// Only button 0 ever reads as held; Unity also reports buttons 1 and 2.
        /// </summary>
        public static bool GetMouseButton(int i) => i == 0 && button;
        public static bool GetKeyDown(KeyCode k) => down.Contains(k);
        internal static void Pointer(Vector2 p, bool held) { mousePosition = p; button = held; }
        internal static void Down(KeyCode k) => down.Add(k);
        internal static void EndFrame() => down.Clear();
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed portrait size; Unity reports the actual window or display size.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
    }

    public static class Application
    {
        public static string persistentDataPath
        {
            get
            {
                // Comes from GAME_DATA_PATH or a save folder under the working directory, created
                // on each read; Unity gives a fixed per-platform folder.
                var p = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (string.IsNullOrEmpty(p)) p = Path.Combine(Directory.GetCurrentDirectory(), "save");
                Directory.CreateDirectory(p);
                return p;
            }
        }
    }

    /// <summary>Key-value settings kept as JSON in persistentDataPath/PlayerPrefs.json, written on each change.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string loadedFrom;

        static Dictionary<string, string> Values
        {
            get
            {
                var file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (values == null || loadedFrom != file)
                {
                    loadedFrom = file;
                    values = File.Exists(file) ? LitJson.JsonMapper.ToObject<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();
                }
                return values;
            }
        }
        internal static void Reload() => values = null;
        static void Save() => File.WriteAllText(loadedFrom, LitJson.JsonMapper.ToJson(values));

        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) && int.TryParse(v, out var i) ? i : defaultValue;
        /// <summary>
        /// Each set writes the whole file at once, whereas Unity keeps changes in memory until
        /// PlayerPrefs.Save or quit.
        /// </summary>
        public static void SetInt(string key, int value) { Values[key] = value.ToString(); Save(); }
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetString(string key, string value) { Values[key] = value; Save(); }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>Unity's scene manager; the scripts name its namespace and call none of it.</summary>
    public static class SceneManager { }
}
