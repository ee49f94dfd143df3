// Stand-in for the Unity engine's core (UnityEngine): objects, components, the frame loop, scenes,
// coroutines, input, time and random numbers. Plain behaviour only, no rendering and no physics;
// the host program (example/) registers the scenes and drives the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    /// <summary>The frame loop and the world's state; one world per process, made anew by Reset.</summary>
    public static class Engine
    {
        public static readonly List<Exception> Errors = new List<Exception>();
        public static bool QuitRequested;
        /// <summary>While true, new GameObjects are assets (prefabs): outside every scene, no callbacks.</summary>
        public static bool BuildingAssets;
        public static int FrameCount { get; private set; }
        /// <summary>
        /// Every frame is exactly 0.02 seconds of game time, so Time.time, Time.deltaTime and
        /// WaitForSeconds follow the frame count rather than the clock as in Unity; frame 50 is one
        /// second.
        /// </summary>
        internal static double Now => FrameCount * 0.02;
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        internal static readonly List<KeyValuePair<Func<bool>, Action>> Waits = new List<KeyValuePair<Func<bool>, Action>>();
        internal static readonly HashSet<object> Pressed = new HashSet<object>();
        static readonly List<Object> toDestroy = new List<Object>();
        static readonly Dictionary<string, KeyValuePair<string, Action>> scenes = new Dictionary<string, KeyValuePair<string, Action>>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> messages = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();
        internal static string ActiveScene, LoadingScene;
        static string pendingScene;

        public static void Reset()
        {
            foreach (var go in Objects) go.destroyed = true;
            Errors.Clear(); Objects.Clear(); Behaviours.Clear(); Coroutines.Clear(); Waits.Clear();
            Pressed.Clear(); toDestroy.Clear(); scenes.Clear();
            QuitRequested = false; BuildingAssets = false; FrameCount = 0;
            ActiveScene = LoadingScene = pendingScene = null;
            Input.mousePosition = Vector3.zero;
            EventSystems.EventSystem.current = null;
            Random.InitState(0);
        }

        public static void RegisterScene(string name, Action build) { scenes[name] = new KeyValuePair<string, Action>(name, build); }

        internal static void RequestScene(string name)
        {
            if (!scenes.ContainsKey(name)) throw new ArgumentException("Scene '" + name + "' is not registered");
            pendingScene = name;
        }

        /// <summary>Presses a key (KeyCode) or a mouse button (int) for the next frame.</summary>
        public static void Press(object keyOrButton) { Pressed.Add(keyOrButton); }

        /// <summary>One frame, in Unity's order.</summary>
        public static void Step()
        {
            FrameCount++;
            if (pendingScene != null) Load();
            foreach (var b in Behaviours.ToArray())
                if (!b.started && b.awoken && b.Runs) { b.started = true; Send(b, "Start"); }
            // FixedUpdate runs exactly once per frame here, before Update, whereas Unity may run
            // it zero or several times in a frame depending on the fixed timestep.
            foreach (var b in Behaviours.ToArray()) if (b.Runs) Send(b, "FixedUpdate");
            foreach (var b in Behaviours.ToArray()) if (b.Runs) Send(b, "Update");
            foreach (var c in Coroutines.ToArray())
            {
                if (c.done) continue;
                // Only destroying or deactivating the owning object ends a coroutine here.
                // Destroying the MonoBehaviour alone leaves it running, although Unity stops it.
                if (c.owner.gameObject.destroyed || !c.owner.gameObject.activeInHierarchy) { c.done = true; continue; }
                if (c.lastFrame < FrameCount && Now >= c.wakeAt - 1e-9) c.Step();
            }
            Coroutines.RemoveAll(c => c.done);
            foreach (var w in Waits.ToArray())
            {
                bool ready;
                try { ready = w.Key(); } catch (Exception e) { Waits.Remove(w); Log(e); continue; }
                if (!ready) continue;
                Waits.Remove(w);
                try { w.Value(); } catch (Exception e) { Log(e); }
            }
            foreach (var b in Behaviours.ToArray()) if (b.Runs) Send(b, "LateUpdate");
            foreach (var o in toDestroy.ToArray()) DestroyNow(o);
            toDestroy.Clear();
            Pressed.Clear();
        }

        static void Load()
        {
            var scene = scenes[pendingScene];
            pendingScene = null;
            foreach (var go in Objects.ToArray())
                if (!go.destroyed && go.transform.parent == null && !go.dontDestroy) DestroyNow(go);
            LoadingScene = scene.Key;
            try { scene.Value(); }
            finally { LoadingScene = null; }
            ActiveScene = scene.Key;
            foreach (var go in Objects.ToArray())
                if (go.scene == scene.Key && go.transform.parent == null) Activate(go);
        }

        public static void Log(Exception e)
        {
            if (e is TargetInvocationException t && t.InnerException != null) e = t.InnerException;
            Errors.Add(e);
            Console.Error.WriteLine(e);
        }

        internal static void Send(MonoBehaviour b, string message)
        {
            var key = new KeyValuePair<Type, string>(b.GetType(), message);
            if (!messages.TryGetValue(key, out var m))
            {
                for (var t = b.GetType(); t != null && m == null; t = t.BaseType)
                    m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                messages[key] = m;
            }
            if (m == null) return;
            try { m.Invoke(b, null); } catch (Exception e) { Log(e); }
        }

        /// <summary>Awake (once) and OnEnable for every behaviour of go and its children that is active.</summary>
        internal static void Activate(GameObject go)
        {
            if (go.scene == null || LoadingScene != null || !go.activeInHierarchy) return;
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour b) Wake(b);
            foreach (var child in go.transform.children.ToArray()) Activate(child.gameObject);
        }

        internal static void Wake(MonoBehaviour b)
        {
            if (!b.awoken) { b.awoken = true; Send(b, "Awake"); }
            if (b.enabled && b.gameObject.activeInHierarchy) Send(b, "OnEnable");
        }

        internal static void Destroy(Object o) { if (o != null && !toDestroy.Contains(o)) toDestroy.Add(o); }

        static void DestroyNow(Object o)
        {
            // No OnDisable or OnDestroy message is sent when an object or component is destroyed,
            // unlike Unity.
            if (o is Component c) { c.gameObject.components.Remove(c); if (c is MonoBehaviour mb) Behaviours.Remove(mb); c.destroyed = true; return; }
            var go = (GameObject)o;
            if (go.destroyed) return;
            foreach (var child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
            go.destroyed = true;
            go.transform.parent?.children.Remove(go.transform);
            Objects.Remove(go);
            foreach (var comp in go.components)
            {
                comp.destroyed = true;
                if (comp is MonoBehaviour mb) Behaviours.Remove(mb);
            }
        }

        internal static GameObject Clone(GameObject original)
        {
            var map = new Dictionary<Object, Object>();
            var root = CloneTree(original, null, map);
            root.name = original.name + "(Clone)";
            root.transform.localPosition = original.transform.position;
            foreach (var pair in map)
                if (pair.Value is Component comp && !(comp is Transform)) Remap(comp, map);
            Activate(root);
            return root;
        }

        static GameObject CloneTree(GameObject original, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(original.name);
            go.tag = original.tag;
            go.activeSelf = original.activeSelf;
            go.transform.parent = parent;
            go.transform.localPosition = original.transform.localPosition;
            map[original] = go;
            map[original.transform] = go.transform;
            foreach (var c in original.components)
            {
                if (c is Transform) continue;
                var copy = c.CloneFor(go);
                go.Attach(copy);
                map[c] = copy;
            }
            foreach (var child in original.transform.children) CloneTree(child.gameObject, go.transform, map);
            return go;
        }

        static void Remap(Component comp, Dictionary<Object, Object> map)
        {
            // Only Object fields and arrays are remapped or copied. A List or other reference
            // field stays shared between original and clone, whereas Unity's Instantiate gives the
            // clone its own copy of serialized lists.
            for (var t = comp.GetType(); t != typeof(Component); t = t.BaseType)
            {
                if (t == typeof(MonoBehaviour) || t == typeof(Behaviour)) continue;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var v = f.GetValue(comp);
                    if (v is Object o && map.TryGetValue(o, out var mapped)) f.SetValue(comp, mapped);
                    else if (v is Array a)
                    {
                        var copy = (Array)a.Clone();
                        if (typeof(Object).IsAssignableFrom(a.GetType().GetElementType()))
                            for (int i = 0; i < copy.Length; i++)
                                if (copy.GetValue(i) is Object e && map.TryGetValue(e, out var m)) copy.SetValue(m, i);
                        f.SetValue(comp, copy);
                    }
                }
            }
        }
    }

    public class Object
    {
        internal bool destroyed;
        string objectName;
        public virtual string name { get => objectName; set => objectName = value; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object other) { return ReferenceEquals(this, other); }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name; }

        public static T Instantiate<T>(T original) where T : Object
        {
            if (original is GameObject go) return Engine.Clone(go) as T;
            var comp = (Component)(Object)original;
            var clone = Engine.Clone(comp.gameObject);
            return clone.components[comp.gameObject.components.IndexOf(comp)] as T;
        }

        public static void Destroy(Object obj) { Engine.Destroy(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? ((Component)target).gameObject;
            go.transform.root.gameObject.dontDestroy = true;
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (var go in Engine.Objects)
                if (!go.destroyed && go.activeInHierarchy)
                    foreach (var c in go.components)
                        if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Engine.Objects.Where(go => !go.destroyed && go.activeInHierarchy).SelectMany(go => go.components.OfType<T>()).ToArray();
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal string scene;
        internal bool dontDestroy;
        public string tag = "Untagged";
        public bool activeSelf { get; internal set; } = true;
        public Transform transform { get; }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            if (!Engine.BuildingAssets)
            {
                scene = Engine.LoadingScene ?? Engine.ActiveScene ?? "";
                Engine.Objects.Add(this);
            }
            foreach (var t in components) AddComponent(t);
        }

        internal void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            if (scene != null && c is MonoBehaviour b) Engine.Behaviours.Add(b);
        }

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            bool was = activeInHierarchy;
            activeSelf = value;
            if (!was && activeInHierarchy) Engine.Activate(this);
        }

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (c is MonoBehaviour b && scene != null && Engine.LoadingScene == null && activeInHierarchy) Engine.Wake(b);
            return c;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }

        public static GameObject FindWithTag(string tag)
        {
            return Engine.Objects.FirstOrDefault(go => !go.destroyed && go.activeInHierarchy && go.tag == tag);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }

        /// <summary>A copy for a clone of the owning object; stand-ins with their own collections copy them.</summary>
        internal virtual Component CloneFor(GameObject owner)
        {
            var copy = (Component)MemberwiseClone();
            copy.gameObject = owner;
            return copy;
        }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;
        public bool enabled
        {
            get => isEnabled;
            set
            {
                bool was = isEnabled;
                isEnabled = value;
                // Setting enabled to false sends no OnDisable, and SetActive(false) sends none
                // either, unlike Unity.
                if (!was && value && this is MonoBehaviour b && b.awoken && gameObject.activeInHierarchy) Engine.Send(b, "OnEnable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        internal bool Runs => enabled && !gameObject.destroyed && gameObject.activeInHierarchy;

        internal override Component CloneFor(GameObject owner)
        {
            var copy = (MonoBehaviour)base.CloneFor(owner);
            copy.awoken = copy.started = false;
            return copy;
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine { routine = routine, owner = this };
            Engine.Coroutines.Add(c);
            c.Step();
            return c;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var c in Engine.Coroutines) if (c.routine == routine) c.done = true;
        }
    }

    public sealed class Coroutine
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal double wakeAt;
        internal int lastFrame;
        internal bool done;

        internal void Step()
        {
            lastFrame = Engine.FrameCount;
            try
            {
                if (!routine.MoveNext()) { done = true; return; }
                wakeAt = routine.Current is WaitForSeconds w ? Engine.Now + w.seconds : 0;
            }
            catch (Exception e) { done = true; Engine.Log(e); }
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class Transform : Component
    {
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;

        public Vector3 position
        {
            // Position is only the sum of local offsets up the parent chain. Rotation and scale do
            // not exist, so a child never turns or scales with its parent as it would in Unity.
            get => parentTransform == null ? localPosition : parentTransform.position + localPosition;
            set => localPosition = parentTransform == null ? value : value - parentTransform.position;
        }

        /// <summary>Setting the parent keeps the world position, as Unity does.</summary>
        public Transform parent
        {
            get => parentTransform;
            set
            {
                var world = position;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                position = world;
            }
        }

        public Transform root => parentTransform == null ? this : parentTransform.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) { return children[index]; }
    }

    public enum KeyCode { A = 97, D = 100, S = 115, W = 119, Space = 32 }

    public static class Input
    {
        public static Vector3 mousePosition { get; set; }
        public static bool GetKeyDown(KeyCode key) { return Engine.Pressed.Contains(key); }
        public static bool GetMouseButtonDown(int button) { return Engine.Pressed.Contains(button); }
    }

    public static class Time
    {
        public static float deltaTime => 0.02f;
        public static float time => (float)Engine.Now;
    }

    public static class Random
    {
        static System.Random rng = new System.Random(0);
        public static void InitState(int seed) { rng = new System.Random(seed); }
        /// <summary>
        /// NextDouble never returns 1, whereas Unity's Random.value can return 1.0. The sequence
        /// for a given seed also differs from Unity's.
        /// </summary>
        public static float value => (float)rng.NextDouble();
        public static int Range(int minInclusive, int maxExclusive) { return maxExclusive <= minInclusive ? minInclusive : rng.Next(minInclusive, maxExclusive); }
    }

    public static class Mathf
    {
        public static int RoundToInt(float f) { return (int)Math.Round(f); }
    }

    public static class Application
    {
        /// <summary>
        /// This only sets a flag for the host to read and nothing stops, whereas Unity closes the
        /// player.
        /// </summary>
        public static void Quit() { Engine.QuitRequested = true; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine(message); }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        /// <summary>
        /// Returns nothing and swaps the scene synchronously at the start of the next Engine.Step,
        /// whereas Unity returns an AsyncOperation and may take several frames.
        /// </summary>
        public static void LoadSceneAsync(string sceneName) { Engine.RequestScene(sceneName); }
        public static Scene GetActiveScene() { return new Scene { name = Engine.ActiveScene }; }
    }
}
