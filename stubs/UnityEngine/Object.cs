// Stand-in for the engine's object model (UnityEngine): Object with its destroyed-equals-null
// rule and Instantiate, GameObject, Component, Behaviour, MonoBehaviour with coroutines and
// Invoke, the Transform hierarchy, RectTransform, and the serialization attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class SerializeField : Attribute
    {
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max)
        {
        }
    }

    public class ContextMenu : Attribute
    {
        public ContextMenu(string itemName)
        {
        }
    }

    public class Object
    {
        private string _name;
        internal bool _destroyed;

        public virtual string name
        {
            get => _name;
            set => _name = value;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a._destroyed;
            bool bNull = (object)b == null || b._destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o != null;
        public override bool Equals(object other) => other is Object o ? this == o : other == null && this == null;
        public override int GetHashCode() => base.GetHashCode();
        /// <summary>
        /// Unity's ToString puts the type in parentheses after the name, but this one gives the
        /// name alone.
        /// </summary>
        public override string ToString() => name;

        /// <summary>
        /// The object goes at the end of the frame, a GameObject with its children.
        /// </summary>
        public static void Destroy(Object obj) => EngineHost.Destroy(obj);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => Clone(original, parent, null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            Clone(original, null, (position, rotation));

        /// <summary>
        /// Copies the whole object with its children and components. Fields that are public or
        /// [SerializeField] are copied (all of the engine's own), references into the copied
        /// hierarchy point at the copies, and the rest start as the class sets them.
        /// </summary>
        private static T Clone<T>(T original, Transform parent, (Vector3, Quaternion)? pose) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject root = CloneTree(source, parent, map);
            root.name = source.name + "(Clone)";
            if (pose.HasValue)
            {
                root.transform.position = pose.Value.Item1;
                root.transform.rotation = pose.Value.Item2;
            }
            foreach (var pair in map.Where(p => p.Key is Component).ToList())
            {
                for (Type t = pair.Key.GetType(); t != typeof(Component) && t != typeof(Transform); t = t.BaseType)
                {
                    foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        // Unity skips readonly fields and types it cannot serialize, such as
                        // dictionaries, and copies serializable class instances by value. This
                        // stub instead copies each chosen field's reference as it is. Only arrays
                        // and generic lists get new containers, which hold the same items apart
                        // from remapped objects.
                        if (!field.IsNotSerialized && (field.IsPublic || field.IsDefined(typeof(SerializeField)) || t.Assembly == typeof(Object).Assembly))
                        {
                            field.SetValue(pair.Value, Remap(field.GetValue(pair.Key), map));
                        }
                    }
                }
            }
            return (T)map[original];
        }

        private static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            copy.tag = source.tag;
            copy.layer = source.layer;
            copy.SetActive(source.activeSelf);
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.SetParent(parent, false);
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            foreach (var component in source._components.Where(c => !(c is Transform)))
            {
                map[component] = copy.AddComponent(component.GetType());
            }
            foreach (var child in source.transform._children)
            {
                CloneTree(child.gameObject, copy.transform, map);
            }
            return copy;
        }

        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o)
            {
                return map.TryGetValue(o, out var copy) ? copy : o;
            }
            if (value is Array array)
            {
                var copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++)
                {
                    copy.SetValue(Remap(array.GetValue(i), map), i);
                }
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (var item in list)
                {
                    copy.Add(Remap(item, map));
                }
                return copy;
            }
            return value;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        private bool _activeSelf = true;

        /// <summary>
        /// Unity's tag is a property that throws when set to a tag the project does not define, but
        /// this field takes any string.
        /// </summary>
        public string tag = "Untagged";
        public int layer;

        public GameObject(string name) : this(name, Type.EmptyTypes)
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = (Transform)AddComponent(components.Contains(typeof(RectTransform)) ? typeof(RectTransform) : typeof(Transform));
            EngineHost.Register(this);
            foreach (var type in components.Where(t => !typeof(Transform).IsAssignableFrom(t)))
            {
                AddComponent(type);
            }
        }

        public Transform transform { get; }
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Unity also sends OnEnable or OnDisable to the object's behaviours when their active
        /// state changes, but this only sets the flag.
        /// </summary>
        public void SetActive(bool value) => _activeSelf = value;

        public T GetComponent<T>() => _components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// Unity's overload without includeInactive skips components on inactive objects, but this
        /// one returns those of every object in the hierarchy, active or not.
        /// </summary>
        public T[] GetComponentsInChildren<T>() => _components.OfType<T>()
            .Concat(transform._children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>())).ToArray();

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            var component = (Component)Activator.CreateInstance(componentType, true);
            component._gameObject = this;
            _components.Add(component);
            return component;
        }
    }

    public class Component : Object
    {
        [NonSerialized]
        internal GameObject _gameObject;

        public GameObject gameObject => _gameObject;
        public Transform transform => _gameObject.transform;

        public override string name
        {
            get => _gameObject.name;
            set => _gameObject.name = value;
        }

        public T GetComponent<T>() => _gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// This is a plain field, while Unity's enabled is a property whose change sends OnEnable
        /// or OnDisable.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized]
        internal bool _awake;
        [NonSerialized]
        internal bool _started;
        [NonSerialized]
        private readonly List<Coroutine> _coroutines = new List<Coroutine>();
        [NonSerialized]
        private readonly List<(float time, string method)> _invokes = new List<(float, string)>();

        /// <summary>
        /// Runs the routine up to its first yield now, then on from each frame's coroutine step.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // Unity refuses to start a coroutine on an inactive object and logs an error, but this
            // starts it regardless.
            var coroutine = new Coroutine(routine);
            _coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public void StopAllCoroutines()
        {
            _coroutines.ForEach(c => c._done = true);
            _coroutines.Clear();
        }

        public void Invoke(string methodName, float time) => _invokes.Add((Time.time + time, methodName));

        /// <summary>
        /// Calls the invokes that are due, then steps the coroutines; an inactive object's
        /// coroutines stop.
        /// </summary>
        internal void RunScheduled()
        {
            var due = _invokes.Where(i => i.time <= Time.time).ToList();
            _invokes.RemoveAll(due.Contains);
            due.ForEach(i => EngineHost.Send(this, i.method));
            if (!gameObject.activeInHierarchy)
            {
                StopAllCoroutines();
            }
            _coroutines.ToList().ForEach(c => c.Step());
            _coroutines.RemoveAll(c => c._done);
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float _seconds;

        public WaitForSeconds(float seconds)
        {
            _seconds = seconds;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        private readonly IEnumerator _routine;
        private float _resumeTime;
        internal bool _done;

        internal Coroutine(IEnumerator routine)
        {
            _routine = routine;
        }

        private bool Waiting => _routine.Current switch
        {
            WaitForSeconds _ => Time.time < _resumeTime,
            Coroutine other => !other._done,
            _ => false
        };

        internal void Step()
        {
            if (_done || Waiting)
            {
                return;
            }
            if (!_routine.MoveNext())
            {
                _done = true;
            }
            else if (_routine.Current is WaitForSeconds wait)
            {
                _resumeTime = Time.time + wait._seconds;
            }
        }
    }

    public class Transform : Component
    {
        private Transform _parent;
        internal readonly List<Transform> _children = new List<Transform>();

        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get => _parent;
            set => SetParent(value, true);
        }

        public int childCount => _children.Count;
        public Vector3 lossyScale => _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale);
        public Vector3 forward => rotation * Vector3.forward;

        public Vector3 position
        {
            get => _parent == null ? localPosition : _parent.TransformPoint(localPosition);
            set => localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => _parent == null ? localRotation : _parent.rotation * localRotation;
            set => localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }

        public Transform GetChild(int index) => _children[index];

        public Vector3 TransformPoint(Vector3 point) => position + rotation * Vector3.Scale(lossyScale, point);

        public Vector3 InverseTransformPoint(Vector3 point) => Divide(Quaternion.Inverse(rotation) * (point - position), lossyScale);

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            _parent?._children.Remove(this);
            _parent = parent;
            parent?._children.Add(this);
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                localScale = Divide(worldScale, parent == null ? Vector3.one : parent.lossyScale);
            }
        }

        public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);

        public void LookAt(Vector3 worldPosition, Vector3 worldUp) => rotation = Quaternion.LookRotation(worldPosition - position, worldUp);

        public void Rotate(Vector3 eulers) => localRotation = localRotation * Quaternion.Euler(eulers);

        private static Vector3 Divide(Vector3 a, Vector3 b) =>
            new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 anchoredPosition;
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta = new Vector2(100, 100);
    }
}
