// Stand-in for the Unity engine's core (UnityEngine): objects, components, transforms, a 2D rigid body, the scene
// with its player loop, time, input, application, player prefs and resources. No renderer and no physics engine:
// only what the game's scripts call, so that they run as they would in Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        public virtual string name { get; set; }

        // A destroyed object compares equal to null and tests false, as in Unity.
        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
        public static bool operator ==(Object a, Object b) => !a ? !b : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => ReferenceEquals(this, o);
        public override int GetHashCode() => base.GetHashCode();

        /// <summary>
        /// Destruction is immediate here, OnDestroy included, whereas Unity waits until the end of
        /// the current frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject g) g.destroy();
            else if (obj is Component c && c) c.gameObject.remove(c);
        }

        public static void DontDestroyOnLoad(Object target) => ((target as Component)?.gameObject ?? (GameObject)target).keep = true;

        public static T[] FindObjectsOfType<T>() where T : Object =>
            Player.objects().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<T>()).ToArray();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool keep;
        /// <summary>
        /// Any string can be set as a tag here; Unity throws for a tag not defined in the project.
        /// </summary>
        public string tag = "Untagged";
        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; }
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            // Every object gets a RectTransform here, whereas Unity gives an object created this
            // way a plain Transform.
            transform = attach(new RectTransform());
            Player.roots.Add(this);
        }

        public static GameObject Find(string name) => Player.objects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);

        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            Player.objects().Where(g => g.tag == tag && g.activeInHierarchy).ToArray();

        public T AddComponent<T>() where T : Component, new()
        {
            var c = attach(new T());
            if (activeInHierarchy && c is MonoBehaviour b)
            {
                b.awake();
                b.call("OnEnable");
            }
            return c;
        }

        T attach<T>(T c) where T : Component
        {
            c.gameObject = this;
            // Fills null serializable public fields as Unity's serializer does.
            foreach (var f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                var t = f.FieldType;
                if (f.GetValue(c) == null && (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)
                    || t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && t.GetConstructor(Type.EmptyTypes) != null && !typeof(Object).IsAssignableFrom(t)))
                    f.SetValue(c, Activator.CreateInstance(t));
            }
            components.Add(c);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            Player.tree(this).Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.GetComponents<T>()).ToArray();

        public void SetActive(bool value)
        {
            if (activeSelf == value || destroyed) return;
            var before = activeInHierarchy;
            activeSelf = value;
            if (before != activeInHierarchy) Player.activate(this, value);
        }

        internal void destroy()
        {
            if (destroyed) return;
            // OnDisable through the whole subtree first, then OnDestroy, as in Unity.
            SetActive(false);
            foreach (var g in Player.tree(this).ToArray())
            {
                foreach (var b in g.GetComponents<MonoBehaviour>()) if (b.awoken) b.call("OnDestroy");
                foreach (var c in g.components) c.destroyed = true;
                g.destroyed = true;
            }
            if (transform.parent) transform.parent.children.Remove(transform);
            Player.roots.Remove(this);
        }

        internal void remove(Component c)
        {
            if (c is MonoBehaviour b)
            {
                if (activeInHierarchy && b.awoken) b.call("OnDisable");
                if (b.awoken) b.call("OnDestroy");
            }
            c.destroyed = true;
            components.Remove(c);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
    }

    public class MonoBehaviour : Component
    {
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        internal bool awoken, started;

        // Unity calls its messages by name, whatever their access.
        internal void call(string message)
        {
            var key = (GetType(), message);
            if (!messages.TryGetValue(key, out var m))
                messages[key] = m = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            m?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
        }

        internal void awake()
        {
            if (awoken) return;
            awoken = true;
            call("Awake");
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine { owner = this, routine = routine };
            if (c.next()) Player.coroutines.Add(c);
            return c;
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal int frame;

        // Runs to the next yield; null waits a frame, WaitForSeconds its time.
        internal bool next()
        {
            if (!routine.MoveNext()) return false;
            var wait = routine.Current is WaitForSeconds w ? w.seconds : 0;
            frame = Time.frameCount + Math.Max(1, (int)Math.Ceiling(wait / Time.deltaTime - 1e-4));
            return true;
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 angles;
        public Vector3 localPosition;
        public Transform parent { get; private set; }
        public int childCount => children.Count;
        /// <summary>
        /// Position here is the sum of local positions, with no parent rotation or scale, unlike
        /// Unity.
        /// </summary>
        public Vector3 position => parent == null ? localPosition : parent.position + localPosition;

        public Vector3 localEulerAngles
        {
            get => new Vector3(Mathf.Repeat(angles.x, 360), Mathf.Repeat(angles.y, 360), Mathf.Repeat(angles.z, 360));
            set => angles = value;
        }

        public Quaternion localRotation
        {
            get => new Quaternion { eulerAngles = localEulerAngles };
            set => localEulerAngles = value.eulerAngles;
        }

        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform p)
        {
            if (parent) parent.children.Remove(this);
            else Player.roots.Remove(gameObject);
            parent = p;
            if (p) p.children.Add(this);
            else Player.roots.Add(gameObject);
        }

        public void SetAsLastSibling()
        {
            // On a root object the parent is null and this throws, while Unity moves a root object
            // to the end of the scene's roots.
            parent.children.Remove(this);
            parent.children.Add(this);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta = new Vector2(100, 100);
        public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);
    }

    public enum ForceMode2D { Impulse }

    public class Rigidbody2D : Component
    {
        // Degrees a second.
        public float angularVelocity;
        public float inertia = 1, angularDrag = 0.05f;

        public void AddTorque(float torque, ForceMode2D mode) => angularVelocity += torque / inertia * Mathf.Rad2Deg;

        internal void step()
        {
            var e = transform.localEulerAngles;
            e.z += angularVelocity * Time.deltaTime;
            transform.localEulerAngles = e;
            angularVelocity *= 1 / (1 + Time.deltaTime * angularDrag);
        }
    }

    public class Camera
    {
        /// <summary>
        /// Unlike Unity's camera, this one projects nothing: WorldToScreenPoint returns the point
        /// unchanged.
        /// </summary>
        public static Camera main { get; } = new Camera();
        // The world is laid out in screen points.
        public Vector3 WorldToScreenPoint(Vector3 position) => position;
    }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            // The camera, rotation and scale are ignored and the result is always true; Unity
            // returns false when the screen ray misses the rectangle's plane.
            localPoint = screenPoint - (Vector2)rect.position;
            return true;
        }
    }

    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }

    /// <summary>
    /// The scene and the player loop, driven by the console start or a test: one call a frame.
    /// </summary>
    public static class Player
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        public static bool quit;

        /// <summary>Destroys the scene's objects, as loading a new scene does.</summary>
        public static void NewScene()
        {
            foreach (var g in roots.ToArray()) if (!g.keep) g.destroy();
            quit = false;
        }

        public static void Press(KeyCode key) => Input.pressed.Add(key);

        public static void Frame()
        {
            Time.frameCount++;
            Input.down.Clear();
            Input.down.UnionWith(Input.pressed);
            Input.pressed.Clear();
            foreach (var b in behaviours()) if (!b.started && live(b)) { b.started = true; b.call("Start"); }
            // Bodies step once a frame at deltaTime and before Update, not on Unity's fixed
            // physics timestep.
            foreach (var r in objects().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Rigidbody2D>())) r.step();
            foreach (var b in behaviours()) if (b.started && live(b)) b.call("Update");
            foreach (var c in coroutines.ToArray())
                if (!live(c.owner) || c.frame <= Time.frameCount && !c.next()) coroutines.Remove(c);
        }

        /// <summary>Runs frames for the given seconds, one at the least.</summary>
        public static void Run(float seconds)
        {
            for (var i = Math.Max(1, (int)Math.Round(seconds / Time.deltaTime)); i > 0; i--) Frame();
        }

        static bool live(MonoBehaviour b) => b && b.gameObject.activeInHierarchy;

        static MonoBehaviour[] behaviours() =>
            objects().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<MonoBehaviour>()).ToArray();

        internal static IEnumerable<GameObject> objects() => roots.ToArray().SelectMany(tree);

        internal static IEnumerable<GameObject> tree(GameObject g) =>
            new[] { g }.Concat(g.transform.children.ToArray().SelectMany(c => tree(c.gameObject)));

        // Awake (the first time) and OnEnable, or OnDisable, for each behaviour whose object changes state.
        internal static void activate(GameObject g, bool on)
        {
            // A sound stops with its object.
            if (!on) foreach (var a in g.GetComponents<AudioSource>()) a.Stop();
            foreach (var b in g.GetComponents<MonoBehaviour>())
            {
                if (!b || g.activeInHierarchy != on) continue;
                if (on) b.awake();
                if (b && g.activeInHierarchy == on) b.call(on ? "OnEnable" : "OnDisable");
            }
            foreach (var child in g.transform.children.ToArray())
                if (child.gameObject.activeSelf) activate(child.gameObject, on);
        }
    }

    public static class Time
    {
        /// <summary>
        /// Frames here are a fixed 1/60 second, while Unity's deltaTime follows real frame time.
        /// </summary>
        public static float deltaTime => 1 / 60f;
        public static int frameCount { get; internal set; }
        public static float time => frameCount * deltaTime;
    }

    public enum KeyCode { Escape }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
    }

    public enum SystemLanguage { English, Russian }

    public static class Application
    {
        /// <summary>
        /// Any language but Russian reads as English here; Unity reports many more languages.
        /// </summary>
        public static SystemLanguage systemLanguage =>
            CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "ru" ? SystemLanguage.Russian : SystemLanguage.English;

        /// <summary>
        /// Prints the link instead of opening it.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("open " + url);

        /// <summary>
        /// Only sets Player.quit, whereas Unity ends the player.
        /// </summary>
        public static void Quit() => Player.quit = true;
    }

    public static class Debug
    {
        public static void LogError(object message) => Console.WriteLine("error: " + message);
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        /// <summary>
        /// Ignored here; Unity adds the required component when the script is added.
        /// </summary>
        public RequireComponent(Type type) { }
    }

    /// <summary>
    /// Kept as key=value lines in a plain file beside the program, read once.
    /// </summary>
    public static class PlayerPrefs
    {
        static readonly string path = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");
        static Dictionary<string, string> prefs;

        static Dictionary<string, string> read() => prefs ??= !File.Exists(path) ? new Dictionary<string, string>()
            : File.ReadAllLines(path).Select(l => l.Split('=', 2)).ToDictionary(p => p[0], p => p[1]);

        static string get(string key) => read().TryGetValue(key, out var v) ? v : null;

        static void set(string key, string value)
        {
            read()[key] = value;
            // Every set rewrites the whole file at once; Unity writes its prefs on Save or on
            // quit.
            File.WriteAllLines(path, prefs.Select(p => p.Key + "=" + p.Value));
        }

        public static int GetInt(string key, int defaultValue = 0) =>
            int.TryParse(get(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out var v) ? v : defaultValue;

        public static float GetFloat(string key, float defaultValue = 0) =>
            float.TryParse(get(key), NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v : defaultValue;

        public static void SetInt(string key, int value) => set(key, value.ToString(CultureInfo.InvariantCulture));

        public static void SetFloat(string key, float value) => set(key, value.ToString("R", CultureInfo.InvariantCulture));

        public static void DeleteAll()
        {
            prefs = null;
            File.Delete(path);
        }
    }

    /// <summary>
    /// Loads clips from the project's Resources folder, the first one found above the program.
    /// </summary>
    public static class Resources
    {
        // An asset loads once; later loads give the same object.
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object
        {
            if (loaded.TryGetValue(path, out var asset)) return (T)asset;
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (dir != null && !Directory.Exists(Path.Combine(dir.FullName, "Resources"))) dir = dir.Parent;
            var file = Path.Combine(dir?.FullName ?? ".", "Resources", path + ".wav");
            // Only WAV audio clips load here and any other asset type gives null, whereas Unity
            // loads any asset type.
            if (typeof(T) != typeof(AudioClip) || !File.Exists(file)) return null;
            var wav = File.ReadAllBytes(file);
            // Data size over bytes a second, from the WAV header.
            return (T)(loaded[path] = new AudioClip { name = Path.GetFileName(path), length = BitConverter.ToInt32(wav, 40) / (float)BitConverter.ToInt32(wav, 28) });
        }
    }
}
