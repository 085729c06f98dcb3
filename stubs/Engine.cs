// Stand-in for the Unity engine's object model and player loop, written from the game's callers and
// not from the engine: GameObjects with components and a transform hierarchy, MonoBehaviour messages
// and coroutines, Instantiate and Destroy, tags, keys and mouse of each frame, and one main-thread
// SynchronizationContext. Engine is the host-facing part: it loads a scene built in code and runs frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class Header : Attribute { public Header(string header) { } }
    [AttributeUsage(AttributeTargets.Class)] public class RequireComponent : Attribute { public RequireComponent(Type type) { } }
    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenu : Attribute { public string fileName, menuName; public int order; }

    public class Object
    {
        public string name;
        internal bool dead;

        // A destroyed object compares equal to null, as in the engine.
        public static bool operator ==(Object a, Object b) => a is null || a.dead ? b is null || b.dead : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => ReferenceEquals(this, o);
        public override int GetHashCode() => base.GetHashCode();

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent = null)
        {
            var map = new Dictionary<object, object>();
            var copy = Copy(original, parent, map);
            foreach (var pair in map) if (pair.Key is Component c && c is not Transform) CopyFields(c, (Component)pair.Value, map);
            copy.transform.position = position;
            // The rotation is set as the local rotation. With a parent this differs from Unity,
            // which sets the copy's world rotation.
            copy.transform.localRotation = rotation;
            copy.Refresh();
            return copy;
        }

        static GameObject Copy(GameObject src, Transform parent, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name, parent) { tag = src.tag, layer = src.layer, activeSelf = src.activeSelf };
            map[src] = go;
            map[src.transform] = go.transform;
            go.transform.localPosition = src.transform.localPosition;
            go.transform.localRotation = src.transform.localRotation;
            foreach (var c in src.components.Skip(1)) map[c] = go.Attach((Component)Activator.CreateInstance(c.GetType(), true));
            foreach (var child in src.transform.children) Copy(child.gameObject, go.transform, map);
            return go;
        }

        // Copies what the engine serializes (public and [SerializeField] fields of plain values, objects,
        // arrays and curves); a reference into the original's hierarchy is pointed at the copy, assets
        // stay shared, and other classes keep the copy's own new instance.
        static void CopyFields(Component from, Component to, Dictionary<object, object> map)
        {
            for (var t = from.GetType(); t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField))) continue;
                    var v = f.GetValue(from);
                    if (v is Array a)
                    {
                        var b = (Array)a.Clone();
                        for (int i = 0; i < b.Length; i++) b.SetValue(Map(b.GetValue(i), map), i);
                        f.SetValue(to, b);
                    }
                    else if (v is null || v is Object || v is string || v is AnimationCurve || f.FieldType.IsValueType) f.SetValue(to, Map(v, map));
                }
        }

        static object Map(object v, Dictionary<object, object> map) => v != null && map.TryGetValue(v, out var c) ? c : v;

        /// <summary>
        /// Only GameObjects are accepted here, whereas Unity's Destroy also takes components and
        /// assets.
        /// </summary>
        public static void Destroy(GameObject obj) => Engine.doomed.Add(obj);
        /// <summary>
        /// This does nothing here. In Unity the object survives a scene load, while Engine.Load
        /// here destroys every object.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }
        public static T[] FindObjectsOfType<T>() => Engine.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
    }

    public class GameObject : Object
    {
        /// <summary>
        /// Any string is accepted as a tag here, whereas Unity throws when a tag is set that the
        /// project does not define.
        /// </summary>
        public string tag = "Untagged";
        public int layer;
        public Transform transform { get; }
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelf = true, inScene = true;

        /// <summary>
        /// Unlike Unity's constructor, whose extra arguments are component types, this one takes a
        /// parent transform and registers the object in Engine.objects.
        /// </summary>
        public GameObject(string name, Transform parent = null)
        {
            this.name = name;
            transform = (Transform)Attach(new Transform());
            transform.parent = parent;
            Engine.objects.Add(this);
        }

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        internal Component Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var c = (T)Attach(new T());
            // During loading, Awake and OnEnable wait for Load's final Refresh. Unity runs them
            // inside AddComponent when the object is active.
            if (!Engine.loading) Refresh();
            return c;
        }

        public void SetActive(bool value)
        {
            activeSelf = value;
            Refresh();
        }

        // Brings every behaviour below this object up to date: Awake on first activation, then
        // OnEnable or OnDisable as it comes on or goes off; coroutines end with the object's activity.
        internal void Refresh()
        {
            if (!inScene || dead) return;
            foreach (var b in components.OfType<MonoBehaviour>().ToList())
            {
                if (activeInHierarchy && !b.awoken) { b.awoken = true; Engine.Send(b, "Awake"); }
                if (!activeInHierarchy) b.coroutines.Clear();
                bool on = activeInHierarchy && b.enabled && !dead;
                if (on == b.live) continue;
                b.live = on;
                Engine.Send(b, on ? "OnEnable" : "OnDisable");
            }
            foreach (var child in transform.children.ToList()) child.gameObject.Refresh();
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T GetComponentInChildren<T>() => transform.GetComponentsInChildren<T>().FirstOrDefault();
        public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.objects.Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public bool TryGetComponent<T>(out T component) => (component = GetComponent<T>()) != null;
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

        // Depth first, the object itself included, inactive objects skipped.
        public T[] GetComponentsInChildren<T>()
        {
            if (!gameObject.activeInHierarchy) return new T[0];
            return gameObject.components.OfType<T>().Concat(transform.children.SelectMany(c => c.GetComponentsInChildren<T>())).ToArray();
        }
    }

    public class Behaviour : Component
    {
        [SerializeField] bool isEnabled = true;
        public bool enabled { get => isEnabled; set { isEnabled = value; gameObject?.Refresh(); } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, live;
        internal readonly List<IEnumerator> coroutines = new List<IEnumerator>();

        // Runs the routine to its first yield now; the frames resume it after Update.
        public void StartCoroutine(IEnumerator routine)
        {
            // This returns nothing, whereas Unity returns a Coroutine. A routine that ends before
            // its first yield is never stored.
            if (routine.MoveNext()) coroutines.Add(routine);
        }
    }

    public class ScriptableObject : Object { }

    public class WaitWhile
    {
        internal readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) => this.predicate = predicate;
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentT;
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;

        // Host-facing: re-links this transform under another, keeping its local values.
        public Transform parent
        {
            get => parentT;
            // Unity's parent setter keeps the world position instead, changing the local values.
            set { parentT?.children.Remove(this); parentT = value; value?.children.Add(this); }
        }
        internal Quaternion rotation => parent == null ? localRotation : parent.rotation * localRotation;
        public Vector3 position
        {
            // Scale plays no part here, unlike Unity, where a parent's scale also affects the
            // world position.
            get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
            set => localPosition = parent == null ? value : Inverse(parent.rotation) * (value - parent.position);
        }
        static Quaternion Inverse(Quaternion r) => new Quaternion { q = System.Numerics.Quaternion.Inverse(r.q) };
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;
        public Transform GetChild(int index) => children[index];
        public int childCount => children.Count;
    }

    public class Material : Object
    {
        public Color color = new Color(1, 1, 1, 1);
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial = new Material();
        bool ownMaterial;

        // The first use gives this renderer its own copy of the shared material, as the engine does.
        public Material material
        {
            get
            {
                if (!ownMaterial) sharedMaterial = new Material { color = sharedMaterial.color };
                ownMaterial = true;
                return sharedMaterial;
            }
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
    }

    public struct Keyframe
    {
        public float time, value;
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    // Goes straight from key to key, holding the end values outside them.
    public class AnimationCurve
    {
        readonly Keyframe[] keys;
        public AnimationCurve(params Keyframe[] keys) => this.keys = keys;
        /// <summary>
        /// Unity interpolates with the keys' tangents instead. Keys made from a time and value
        /// alone have flat tangents, so Unity eases between them where this curve is linear.
        /// </summary>
        public float Evaluate(float time)
        {
            if (keys.Length == 0) return 0;
            if (time <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
                if (time <= keys[i].time)
                    return Mathf.Lerp(keys[i - 1].value, keys[i].value, (time - keys[i - 1].time) / (keys[i].time - keys[i - 1].time));
            return keys[^1].value;
        }
    }

    public static class Time
    {
        /// <summary>
        /// This is always Engine.step, 0.02 s. In Unity it is the measured frame time in Update and
        /// the fixed step in FixedUpdate.
        /// </summary>
        public static float deltaTime => Engine.step;
    }

    public enum KeyCode { None, W, A, S, D, Space, LeftShift, Mouse0, Mouse1, R, Tab, Escape }

    public static class Input
    {
        internal static HashSet<KeyCode> held = new HashSet<KeyCode>(), before = new HashSet<KeyCode>();
        internal static Vector2 mouse;
        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => held.Contains(key) && !before.Contains(key);
        public static bool GetKeyUp(KeyCode key) => !held.Contains(key) && before.Contains(key);
        static float Axis(KeyCode plus, KeyCode minus) => (GetKey(plus) ? 1 : 0) - (GetKey(minus) ? 1 : 0);
        public static float GetAxisRaw(string axis) => axis switch
        {
            "Mouse X" => mouse.x,
            "Mouse Y" => mouse.y,
            "Horizontal" => Axis(KeyCode.D, KeyCode.A),
            "Vertical" => Axis(KeyCode.W, KeyCode.S),
            _ => throw new ArgumentException("Input Axis " + axis + " is not setup"),
        };
    }

    public enum CursorLockMode { None, Locked }

    public static class Cursor
    {
        public static CursorLockMode lockState;
    }

    public static class Application
    {
        public static void Quit() => Engine.quit = true;
    }

    public static class QualitySettings
    {
        // The project's default quality level, the highest of low, medium and high.
        public static int GetQualityLevel() => 2;
    }

    public static class Random
    {
        static System.Random random = new System.Random();

        // Both ends included, as in the engine.
        public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
        public static int Range(int min, int max) => random.Next(min, max);
    }

    public static class Debug
    {
        /// <summary>
        /// Messages go to standard error here, apart from the status lines on standard output.
        /// Unity writes them to its console and log.
        /// </summary>
        public static void Log(object message) => Console.Error.WriteLine(message);
        /// <summary>
        /// This draws nothing here, whereas Unity draws the line in the Scene view for the given
        /// duration.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
    }

    // The host-facing side of the stand-in: loads a scene built in code and runs its frames.
    public static class Engine
    {
        internal static List<GameObject> objects = new List<GameObject>(), doomed = new List<GameObject>();
        internal static bool loading;
        internal const float step = 0.02f;
        public static bool quit;
        static MainThread thread = new MainThread();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        // Starts afresh as a new run would: the old objects destroyed, the statics of the game and of
        // this stand-in fresh (objects and events gone, collections and services new), then builds the
        // scene (fields set first) and wakes its active objects.
        public static void Load(Action build)
        {
            objects.ToList().ForEach(Kill);
            doomed.Clear();
            quit = false;
            thread = new MainThread();
            foreach (var t in typeof(Engine).Assembly.GetTypes())
            {
                if (t == typeof(Engine) || t.ContainsGenericParameters || t.IsDefined(typeof(System.Runtime.CompilerServices.CompilerGeneratedAttribute))) continue;
                foreach (var f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsLiteral && !f.IsInitOnly && f.GetValue(null) is object v)
                        f.SetValue(null, v is Object || v is Delegate || v is string || v.GetType().IsValueType ? null : v.GetType().GetConstructor(Type.EmptyTypes)?.Invoke(null) ?? v);
            }
            SynchronizationContext.SetSynchronizationContext(thread);
            loading = true;
            build();
            loading = false;
            foreach (var go in objects.ToList()) if (go.transform.parent == null) go.Refresh();
        }

        // Takes a built object and its children out of the scene, to serve as a prefab.
        public static GameObject Prefab(GameObject go)
        {
            objects.Remove(go);
            go.inScene = false;
            foreach (var child in go.transform.children) Prefab(child.gameObject);
            return go;
        }

        // One frame with these keys held and this mouse movement.
        public static void Frame(IEnumerable<KeyCode> keys, Vector2 mouse)
        {
            SynchronizationContext.SetSynchronizationContext(thread);
            Input.held = new HashSet<KeyCode>(keys);
            Input.mouse = mouse;
            foreach (var b in Live(false)) if (b.live && !b.started) { b.started = true; Send(b, "Start"); }
            var live = Live(true);
            // FixedUpdate and the physics step run exactly once per frame here, and every frame
            // lasts one step. Unity runs them zero or more times per frame, depending on elapsed
            // time.
            Call(live, "FixedUpdate");
            Physics.Step(step);
            InputSystem.InputAction.Fire();
            Call(live, "Update");
            foreach (var b in live)
                foreach (var routine in b.coroutines.ToList())
                    if (b.live && b.coroutines.Contains(routine) && !(routine.Current is WaitWhile w && w.predicate()) && !routine.MoveNext())
                        b.coroutines.Remove(routine);
            thread.Run();
            Call(live, "LateUpdate");
            foreach (var go in doomed.ToList()) Kill(go);
            doomed.Clear();
            Input.before = Input.held;
        }

        static List<MonoBehaviour> Live(bool started) =>
            objects.SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(b => b.live && (b.started || !started)).ToList();

        static void Call(List<MonoBehaviour> behaviours, string message)
        {
            foreach (var b in behaviours) if (b.live) Send(b, message);
        }

        static void Kill(GameObject go)
        {
            if (go.dead) return;
            go.activeSelf = false;
            go.Refresh();
            foreach (var child in go.transform.children.ToList()) Kill(child.gameObject);
            foreach (var b in go.components.OfType<MonoBehaviour>()) if (b.awoken) Send(b, "OnDestroy");
            go.dead = true;
            go.components.ForEach(c => c.dead = true);
            go.transform.parent = null;
            objects.Remove(go);
        }

        // Calls a message if the behaviour has it; an exception is logged and the frame goes on.
        internal static void Send(MonoBehaviour b, string message)
        {
            var key = (b.GetType(), message);
            if (!messages.TryGetValue(key, out var m))
                messages[key] = m = key.Item1.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            try { m?.Invoke(b, null); }
            catch (TargetInvocationException e) { Debug.Log(e.InnerException); }
        }

        // The main thread's queue: awaits resume here, inside the frame.
        class MainThread : SynchronizationContext
        {
            readonly Queue<(SendOrPostCallback, object)> queue = new Queue<(SendOrPostCallback, object)>();
            public override void Post(SendOrPostCallback d, object state) { lock (queue) queue.Enqueue((d, state)); }
            public override void Send(SendOrPostCallback d, object state) => d(state);

            public void Run()
            {
                while (true)
                {
                    (SendOrPostCallback d, object state) item;
                    lock (queue) { if (queue.Count == 0) return; item = queue.Dequeue(); }
                    try { item.d(item.state); }
                    catch (Exception e) { Debug.Log(e); }
                }
            }
        }
    }
}
