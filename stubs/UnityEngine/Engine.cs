// Stand-in for the engine's player loop and its static services (UnityEngine): Time, Input,
// Random, Debug, Cursor and Screen. EngineHost is the host's side, which the engine itself does
// not have: it runs one frame, holds keys and the mouse, names user layers and unloads the scene.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        private static readonly List<GameObject> _objects = new List<GameObject>();
        private static readonly HashSet<Object> _toDestroy = new HashSet<Object>(ReferenceEqualityComparer.Instance);
        private static readonly Dictionary<(Type, string), MethodInfo> _messages = new Dictionary<(Type, string), MethodInfo>();
        internal static readonly Dictionary<int, string> _layers = new Dictionary<int, string>();
        private static HashSet<KeyCode> _keys = new HashSet<KeyCode>();

        /// <summary>
        /// Every object of the scene, in the order it was made.
        /// </summary>
        public static IEnumerable<GameObject> Objects => _objects;

        public static Texture2D CursorTexture { get; internal set; }
        public static Vector2 CursorHotspot { get; internal set; }

        /// <summary>
        /// The keys held from the next frame on; all others are up.
        /// </summary>
        public static void SetKeys(params KeyCode[] keys) => _keys = new HashSet<KeyCode>(keys);

        public static void SetMouse(float x, float y) => Input.mousePosition = new Vector3(x, y, 0);

        /// <summary>
        /// Names a user layer, as the project's layer setting does.
        /// </summary>
        public static void NameLayer(int layer, string name) => _layers[layer] = name;

        /// <summary>
        /// Runs one frame in the engine's order.
        /// </summary>
        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Input.Next(_keys);

            // In this stub, Awake runs only when a frame starts, for behaviours on active objects,
            // so a component added between frames waits for the next frame. Unity calls Awake
            // inside AddComponent when the object is active.
            foreach (var behaviour in Behaviours().Where(b => !b._awake && b.gameObject.activeInHierarchy))
            {
                behaviour._awake = true;
                Send(behaviour, "Awake");
            }
            foreach (var behaviour in Behaviours().Where(b => b._awake && !b._started && Runs(b)))
            {
                behaviour._started = true;
                Send(behaviour, "Start");
            }

            // Physics steps once per frame by the frame's deltaTime, and no FixedUpdate is sent.
            // Unity steps physics on a fixed timestep, which can run zero or several times in one
            // frame.
            Physics.Step(deltaTime);

            SendToRunning("Update");
            foreach (var behaviour in Behaviours())
            {
                behaviour.RunScheduled();
            }
            SendToRunning("LateUpdate");
            // OnDrawGizmos is sent every frame here, while Unity calls it only in the editor.
            SendToRunning("OnDrawGizmos");

            foreach (var obj in _toDestroy.ToList())
            {
                if (obj is GameObject gameObject)
                {
                    gameObject.transform.SetParent(null, false);
                    Remove(gameObject);
                }
                else if (obj is Component component)
                {
                    component.gameObject._components.Remove(component);
                    component._destroyed = true;
                }
            }
            _toDestroy.Clear();
        }

        /// <summary>
        /// Destroys every object and resets time, input, layers and the cursor.
        /// </summary>
        public static void Unload()
        {
            _objects.ForEach(o =>
            {
                o._destroyed = true;
                o._components.ForEach(c => c._destroyed = true);
            });
            _objects.Clear();
            _toDestroy.Clear();
            _layers.Clear();
            _keys.Clear();
            Input.Next(_keys);
            Input.mousePosition = Vector3.zero;
            Time.time = 0;
            Time.deltaTime = 0;
            CursorTexture = null;
            CursorHotspot = Vector2.zero;
            Physics.Reset();
        }

        internal static void Register(GameObject gameObject) => _objects.Add(gameObject);

        internal static void Destroy(Object obj) => _toDestroy.Add(obj);

        internal static IEnumerable<T> Components<T>() => _objects.SelectMany(o => o._components.OfType<T>()).ToList();

        /// <summary>
        /// Calls the named message on the behaviour, found on its class or a base class, private
        /// ones included. An exception is logged, as the engine's console does, and the frame goes
        /// on.
        /// </summary>
        internal static void Send(MonoBehaviour behaviour, string message, object argument = null)
        {
            if (behaviour._destroyed)
            {
                return;
            }
            var key = (behaviour.GetType(), message);
            if (!_messages.TryGetValue(key, out var method))
            {
                for (Type t = key.Item1; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == message);
                }
                _messages[key] = method;
            }
            try
            {
                method?.Invoke(behaviour, method.GetParameters().Length == 1 ? new[] { argument } : null);
            }
            catch (TargetInvocationException e)
            {
                Console.Error.WriteLine(e.InnerException);
            }
        }

        internal static void SendToAll(GameObject gameObject, string message, object argument)
        {
            foreach (var behaviour in gameObject._components.OfType<MonoBehaviour>().ToList())
            {
                Send(behaviour, message, argument);
            }
        }

        private static IEnumerable<MonoBehaviour> Behaviours() => Components<MonoBehaviour>();

        private static bool Runs(MonoBehaviour b) => !b._destroyed && b.enabled && b.gameObject.activeInHierarchy;

        private static void SendToRunning(string message)
        {
            foreach (var behaviour in Behaviours().Where(b => b._started))
            {
                if (Runs(behaviour))
                {
                    Send(behaviour, message);
                }
            }
        }

        private static void Remove(GameObject gameObject)
        {
            gameObject.transform._children.ToList().ForEach(c => Remove(c.gameObject));
            gameObject._destroyed = true;
            gameObject._components.ForEach(c => c._destroyed = true);
            _objects.Remove(gameObject);
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public enum KeyCode
    {
        None = 0,
        Space = 32,
        A = 97,
        D = 100,
        E = 101,
        S = 115,
        W = 119,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276
    }

    public static class Input
    {
        private static HashSet<KeyCode> _held = new HashSet<KeyCode>();
        private static HashSet<KeyCode> _down = new HashSet<KeyCode>();
        private static HashSet<KeyCode> _up = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; internal set; }

        public static bool GetKey(KeyCode key) => _held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => _down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => _up.Contains(key);

        /// <summary>
        /// The default axes: Horizontal from A/D and the left/right arrows, Vertical from S/W and
        /// the down/up arrows.
        /// </summary>
        public static float GetAxisRaw(string axisName) => axisName switch
        {
            "Horizontal" => Axis(KeyCode.D, KeyCode.RightArrow) - Axis(KeyCode.A, KeyCode.LeftArrow),
            "Vertical" => Axis(KeyCode.W, KeyCode.UpArrow) - Axis(KeyCode.S, KeyCode.DownArrow),
            _ => throw new ArgumentException("Input Axis " + axisName + " is not setup.")
        };

        private static float Axis(KeyCode key, KeyCode arrow) => GetKey(key) || GetKey(arrow) ? 1 : 0;

        internal static void Next(HashSet<KeyCode> held)
        {
            _down = new HashSet<KeyCode>(held.Except(_held));
            _up = new HashSet<KeyCode>(_held.Except(held));
            _held = new HashSet<KeyCode>(held);
        }
    }

    public static class Random
    {
        /// <summary>
        /// The generator is seeded with 0, so every run repeats the same numbers unless InitState
        /// is called. Unity seeds its generator differently at each start.
        /// </summary>
        private static System.Random _random = new System.Random(0);

        public static void InitState(int seed) => _random = new System.Random(seed);

        public static float value => (float)_random.NextDouble();

        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;

        public static int Range(int minInclusive, int maxExclusive) => maxExclusive > minInclusive ? _random.Next(minInclusive, maxExclusive) : minInclusive;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public enum CursorMode
    {
        Auto = 0,
        ForceSoftware = 1
    }

    public static class Cursor
    {
        /// <summary>
        /// This stub ignores cursorMode, while Unity uses it to choose between a hardware and a
        /// software cursor.
        /// </summary>
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
            EngineHost.CursorTexture = texture;
            EngineHost.CursorHotspot = hotspot;
        }
    }

    /// <summary>
    /// The stand-in's screen is a fixed 1920x1080.
    /// </summary>
    public static class Screen
    {
        public static int width => 1920;
        public static int height => 1080;
    }
}
