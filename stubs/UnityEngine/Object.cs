// Stand-in of the Unity engine (UnityEngine): objects, components, the frame loop and input.
// Not Unity: a plain replacement written for the plug-ins' calls, driven by the host through Engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int _nextId;
        int _id = ++_nextId;
        internal bool destroyed;

        public string name { get; set; } = "";

        public int GetInstanceID() => _id;

        public static void Destroy(Object obj) => Engine.pendingDestroy.Add(obj);

        public static void DontDestroyOnLoad(Object target) { } // no scenes are loaded here

        public static Object FindObjectOfType(Type type) =>
            Engine.Components().FirstOrDefault(type.IsInstanceOfType);

        /// <summary>
        /// includeInactive is ignored here, as this stub has no inactive objects.
        /// </summary>
        public static T FindObjectOfType<T>(bool includeInactive = false) where T : Object =>
            (T)FindObjectOfType(typeof(T));

        public static T Instantiate<T>(T original) where T : Object
        {
            // Unity clones a component's whole GameObject with its children and puts the copy in
            // the scene. This copies only the given object: engine objects its fields reference,
            // its GameObject or components among them, stay shared, and a copied GameObject is not
            // added to the scene.
            var copy = (T)DeepCopy(original);
            copy._id = ++_nextId;
            copy.name = original.name + "(Clone)";
            return copy;
        }

        // Copies the object and every nested settings object it holds, as Unity's serializer does;
        // other engine objects (textures, materials) stay shared references.
        static object DeepCopy(object source)
        {
            Type type = source.GetType();
            if (type.IsPrimitive || type.IsEnum || source is string) return source;
            if (source is Array array)
            {
                var arrayCopy = (Array)array.Clone();
                for (int i = 0; i < arrayCopy.Length; i++)
                    if (arrayCopy.GetValue(i) is object item && !(item is Object)) arrayCopy.SetValue(DeepCopy(item), i);
                return arrayCopy;
            }
            object copy = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(source, null);
            for (Type t = type; t != null; t = t.BaseType)
                foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (field.GetValue(source) is object value && !(value is Object) && !field.FieldType.IsPrimitive)
                        field.SetValue(copy, DeepCopy(value));
            return copy;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a.destroyed, bNull = (object)b == null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object obj) => obj != null;

        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;

        public override int GetHashCode() => _id;

        public override string ToString() => name;
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            Engine.objects.Add(this);
            AddComponent<Transform>();
        }

        public Transform transform => (Transform)components[0];

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        // Awake and OnEnable run at once; Start waits for the component's first frame.
        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            if (component is ParticleSystem) AddComponent<ParticleSystemRenderer>();
            if (component is MonoBehaviour behaviour)
            {
                behaviour.Send("Awake");
                behaviour.Send("OnEnable");
            }
            return component;
        }

        public T GetComponent<T>() where T : Component =>
            (T)components.FirstOrDefault(c => c is T && !c.destroyed);
    }

    public class Component : Object
    {
        GameObject _gameObject;

        public GameObject gameObject
        {
            get => _gameObject;
            internal set { _gameObject = value; name = value.name; }
        }

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
    }

    public sealed class Transform : Component
    {
        Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Quaternion rotation { get; set; } = Quaternion.identity;

        public Vector3 position
        {
            // Unlike Unity, parents' rotation and scale are not applied, so the world position is
            // only the sum of the local positions up the chain.
            get => _parent == null ? localPosition : _parent.position + localPosition;
            set => localPosition = _parent == null ? value : value - _parent.position;
        }

        public void SetParent(Transform parent)
        {
            Vector3 world = position;
            _parent?.children.Remove(this);
            _parent = parent;
            parent?.children.Add(this);
            position = world;
        }
    }

    public class MonoBehaviour : Component
    {
        static readonly Dictionary<(Type, string), MethodInfo> _messages = new Dictionary<(Type, string), MethodInfo>();
        internal readonly List<(IEnumerator routine, int frame)> coroutines = new List<(IEnumerator, int)>();
        internal bool started;

        // Calls a message method (Awake, Update, OnGUI...) that the behaviour declares, public or not.
        internal void Send(string message)
        {
            var key = (GetType(), message);
            if (!_messages.TryGetValue(key, out var method))
            {
                for (Type t = GetType(); t != null && method == null; t = t.BaseType)
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                _messages[key] = method;
            }
            method?.Invoke(this, null);
        }

        // Runs to the first yield at once; each later step waits one frame.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // Every yielded value, a wait for seconds included, resumes on the next frame, where
            // Unity waits as the yielded instruction asks.
            if (routine.MoveNext()) coroutines.Add((routine, Time.frameCount));
            return new Coroutine();
        }

        public void StopAllCoroutines() => coroutines.Clear();
    }

    public sealed class Coroutine { }

    public sealed class Camera : MonoBehaviour
    {
        /// <summary>
        /// Gives the first Camera in the scene, where Unity gives the first enabled one tagged
        /// MainCamera.
        /// </summary>
        public static Camera main => FindObjectOfType<Camera>();
    }

    public enum KeyCode { None = 0, LeftShift = 304, RightShift = 303, F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12 }

    public static class Input
    {
        internal static HashSet<KeyCode> down = new HashSet<KeyCode>();

        public static bool GetKeyDown(KeyCode key) => down.Contains(key);

        /// <summary>
        /// True only in the frame stepped after PressKeys, the same as GetKeyDown; in Unity GetKey
        /// stays true for as long as the key is held.
        /// </summary>
        public static bool GetKey(KeyCode key) => down.Contains(key);
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time => (float)timeAsDouble;
        public static double timeAsDouble { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        public static void LogWarning(object message) => Console.WriteLine("[Warning] " + message);

        public static void LogError(object message) => Console.WriteLine("[Error] " + message);
    }

    public static class Random
    {
        static readonly System.Random _random = new System.Random();

        public static int Range(int minInclusive, int maxExclusive) => _random.Next(minInclusive, maxExclusive);
    }

    public static class RenderSettings
    {
        public static float ambientIntensity = 1f;
        public static float reflectionIntensity = 1f;
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed values here, where Unity reports the size of the actual window.
        /// </summary>
        public static int width = 1920;
        public static int height = 1080;
    }

    /// <summary>
    /// The host's side of the engine: steps frames, feeds input to the next frame and tells what the
    /// last frame's GUI drew.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly HashSet<KeyCode> _pendingKeys = new HashSet<KeyCode>();

        internal static IEnumerable<Component> Components() =>
            objects.Where(o => !o.destroyed).SelectMany(o => o.components).Where(c => !c.destroyed);

        /// <summary>Everything the last frame's OnGUI drew: windows and areas with their controls.</summary>
        public static IReadOnlyList<DrawnWindow> Screen => IMGUI.drawn;

        /// <summary>Whether the last frame used the click, slider value or drag that was given for it.</summary>
        public static bool ClickFound => IMGUI.clickFound;
        public static bool SlideFound => IMGUI.slideFound;
        public static bool DragFound => IMGUI.dragFound;

        /// <summary>Forgets the whole scene and the engine's state, for a new start.</summary>
        public static void Reset()
        {
            foreach (var o in objects) foreach (var c in o.components) c.destroyed = o.destroyed = true;
            objects.Clear();
            pendingDestroy.Clear();
            Time.deltaTime = 0f;
            Time.timeAsDouble = 0;
            Time.frameCount = 0;
            RenderSettings.ambientIntensity = RenderSettings.reflectionIntensity = 1f;
            IMGUI.drawn.Clear();
            IMGUI.draggable.Clear();
        }

        public static void PressKeys(params KeyCode[] keys) => _pendingKeys.UnionWith(keys);

        public static void Click(string text) => IMGUI.click = text.Trim();

        public static void Slide(int number, float value) => IMGUI.slide = (number, value);

        public static void Drag(int windowId, float x, float y) => IMGUI.drag = (windowId, x, y);

        /// <summary>
        /// One frame: Start for new behaviours, Update, coroutine steps, LateUpdate, one OnGUI pass
        /// (a Layout event), then the destroys asked for during the frame.
        /// </summary>
        public static void Step(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.timeAsDouble += deltaTime;
            Time.frameCount++;
            Input.down = new HashSet<KeyCode>(_pendingKeys);
            _pendingKeys.Clear();

            var behaviours = Components().OfType<MonoBehaviour>().ToList();
            foreach (var b in behaviours.Where(b => !b.started))
            {
                b.started = true;
                b.Send("Start");
            }
            ForEachLive(behaviours, b => b.Send("Update"));
            ForEachLive(behaviours, StepCoroutines);
            ForEachLive(behaviours, b => b.Send("LateUpdate"));
            IMGUI.BeginFrame();
            ForEachLive(behaviours, IMGUI.OnGUI);
            IMGUI.EndFrame();

            foreach (var obj in pendingDestroy.ToList()) DestroyNow(obj);
            pendingDestroy.Clear();
        }

        static void ForEachLive(List<MonoBehaviour> behaviours, Action<MonoBehaviour> action)
        {
            foreach (var b in behaviours)
                if (!b.destroyed) action(b);
        }

        static void StepCoroutines(MonoBehaviour b)
        {
            foreach (var entry in b.coroutines.Where(c => c.frame < Time.frameCount).ToList())
            {
                if (!b.coroutines.Remove(entry)) continue;
                if (entry.routine.MoveNext()) b.coroutines.Add((entry.routine, Time.frameCount));
            }
        }

        static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (var child in go.transform.children.ToList()) DestroyNow(child.gameObject);
                foreach (var c in go.components) DestroyNow(c);
                objects.Remove(go);
            }
            else if (obj is MonoBehaviour behaviour)
                behaviour.Send("OnDestroy");
            obj.destroyed = true;
        }
    }
}
