// Stand-in for Unity's engine objects (UnityEngine.Object, GameObject, Component, Transform,
// Behaviour, MonoBehaviour): no rendering, just the object model, the message lifecycle
// (Awake, OnEnable, Start, Update, OnDisable, OnDestroy) and coroutines, driven by EngineLoop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public partial class Object
    {
        internal bool destroyed;

        public string name { get; set; }

        public Object() { }

        // Unity's rule: a destroyed object compares equal to null.
        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => !IsNull(o);

        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;

        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);

        /// <summary>
        /// Takes effect at once, unlike Unity, which destroys the object at the end of the current
        /// frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (IsNull(obj)) return;
            if (obj is GameObject go) go.DestroyAll();
            else if (obj is Component c) c.DestroyComponent();
            else obj.destroyed = true;
        }

        public static void DestroyImmediate(Object obj) => Destroy(obj);

        /// <summary>
        /// Does nothing here; Unity moves the object to a scene kept across scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        /// <summary>
        /// Includes inactive objects and their components here; Unity's FindObjectsOfType skips
        /// inactive objects by default.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var found = new List<T>();
            foreach (var go in GameObject.Live())
            {
                if (go is T t) found.Add(t);
                found.AddRange(go.components.OfType<T>());
            }
            return found.ToArray();
        }

        public override string ToString() => name ?? GetType().Name;
    }

    public partial class GameObject : Object
    {
        static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        bool activeSelf_ = true;

        public Transform transform { get; }
        public GameObject gameObject => this;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            transform.Attach(this);
            components.Add(transform);
            lock (all) all.Add(this);
        }

        internal static List<GameObject> Live()
        {
            lock (all) return all.Where(g => !g.destroyed).ToList();
        }

        public bool activeSelf => activeSelf_;

        public bool activeInHierarchy => activeSelf_ && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (activeSelf_ == value) return;
            activeSelf_ = value;
            if (value && activeInHierarchy) WakeAsleep();
            // OnEnable or OnDisable goes to every Behaviour on this object, enabled or not and
            // even under an inactive parent, and never to children; Unity messages only enabled
            // behaviours whose hierarchy state changes, children included.
            foreach (var b in components.OfType<Behaviour>().ToList())
                b.SendMessageIfPresent(value ? "OnEnable" : "OnDisable");
        }

        /// <summary>
        /// Matches the whole name only; Unity's GameObject.Find also takes a path with slashes.
        /// </summary>
        public static GameObject Find(string name) => Live().FirstOrDefault(g => g.name == name && g.activeInHierarchy);

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.Attach(this);
            components.Add(c);
            if (c is MonoBehaviour mb)
            {
                EngineLoop.Register(mb);
                Wake(mb);
            }
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        public T GetComponentInChildren<T>() => transform.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => transform.GetComponentsInChildren<T>(includeInactive);

        internal void DestroyAll()
        {
            foreach (var child in transform.Children().ToList()) child.gameObject.DestroyAll();
            foreach (var c in components.ToList()) c.DestroyComponent();
            destroyed = true;
        }
    }

    public partial class Component : Object
    {
        public GameObject gameObject { get; private set; }
        public virtual Transform transform => gameObject?.transform;
        /// <summary>
        /// Stored per component here; in Unity a component's tag is its GameObject's tag.
        /// </summary>
        public string tag { get; set; }

        internal void Attach(GameObject go)
        {
            gameObject = go;
            name = go.name;
        }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => gameObject.GetComponent(type);
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);

        internal virtual void DestroyComponent()
        {
            if (destroyed) return;
            if (this is MonoBehaviour mb)
            {
                if (gameObject.activeInHierarchy && mb.enabled) mb.SendMessageIfPresent("OnDisable");
                mb.SendMessageIfPresent("OnDestroy");
            }
            gameObject.components.Remove(this);
            destroyed = true;
        }
    }

    public partial class Transform : Component, IEnumerable
    {
        readonly List<Transform> children = new List<Transform>();
        Transform parent_;

        public override Transform transform => this;
        /// <summary>
        /// position and localPosition are independent values here; Unity derives each from the
        /// other through the parents.
        /// </summary>
        public Vector3 position { get; set; }
        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent
        {
            get => parent_;
            set => SetParent(value);
        }

        /// <summary>
        /// Only moves the transform between child lists; Unity's SetParent by default also changes
        /// the local position so the world position stays.
        /// </summary>
        public void SetParent(Transform p)
        {
            parent_?.children.Remove(this);
            parent_ = p;
            p?.children.Add(this);
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        internal IEnumerable<Transform> Children() => children;
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        /// <summary>
        /// Direct children only; Unity's Transform.Find also follows a path with slashes.
        /// </summary>
        public Transform Find(string n) => children.FirstOrDefault(c => c.gameObject.name == n);

        internal new T GetComponentInChildren<T>() => GetComponentsInChildren<T>(false).FirstOrDefault();

        internal new T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var found = new List<T>();
            if (!includeInactive && !gameObject.activeInHierarchy) return found.ToArray();
            found.AddRange(gameObject.components.OfType<T>());
            foreach (var c in children) found.AddRange(c.GetComponentsInChildren<T>(includeInactive));
            return found.ToArray();
        }
    }

    public partial class Behaviour : Component
    {
        bool enabled_ = true;

        public bool enabled
        {
            get => enabled_;
            set
            {
                if (enabled_ == value) return;
                enabled_ = value;
                if (gameObject != null && gameObject.activeInHierarchy) SendMessageIfPresent(value ? "OnEnable" : "OnDisable");
            }
        }

        public bool isActiveAndEnabled => enabled && gameObject != null && gameObject.activeInHierarchy;

        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        // Unity calls its messages by name, private ones included, declared anywhere up the class chain.
        internal static MethodInfo FindMessage(Type type, string message)
        {
            lock (messages)
            {
                if (messages.TryGetValue((type, message), out var m)) return m;
                for (var t = type; t != null && m == null; t = t.BaseType)
                    m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                return messages[(type, message)] = m;
            }
        }

        internal void SendMessageIfPresent(string message)
        {
            var m = FindMessage(GetType(), message);
            if (m == null) return;
            try
            {
                var r = m.Invoke(this, null);
                if (r is IEnumerator routine && this is MonoBehaviour mb) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }
    }

    public partial class MonoBehaviour : Behaviour
    {
        internal bool started;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine(routine);
            coroutines.Add(c);
            c.Step();
            return c;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) routine.done = true;
        }

        public void StopAllCoroutines()
        {
            foreach (var c in coroutines) c.done = true;
        }

        public void Invoke(string methodName, float time) =>
            StartCoroutine(Delayed(methodName, time));

        IEnumerator Delayed(string methodName, float time)
        {
            yield return new WaitForSeconds(time);
            SendMessageIfPresent(methodName);
        }
    }

    public partial class YieldInstruction
    {
        internal virtual bool KeepWaiting => false;
    }

    public sealed partial class WaitForSeconds : YieldInstruction
    {
        readonly float until;
        public WaitForSeconds(float seconds) { until = Time.time + seconds; }
        internal override bool KeepWaiting => Time.time < until;
    }

    public sealed partial class Coroutine : YieldInstruction
    {
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;

        internal Coroutine(IEnumerator routine) { stack.Push(routine); }

        internal override bool KeepWaiting => !done;

        // Runs the routine until its next yield, unless what it last yielded still waits.
        internal void Step()
        {
            while (!done)
            {
                var top = stack.Peek();
                if (top.Current is YieldInstruction y && y.KeepWaiting) return;
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); done = true; return; }
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0) { done = true; return; }
                    continue;
                }
                if (top.Current is IEnumerator nested) { stack.Push(nested); continue; }
                return;
            }
        }
    }

    public partial class AsyncOperation : YieldInstruction
    {
        Action<AsyncOperation> completed_;
        public bool isDone { get; private set; }
        public float progress => isDone ? 1f : loadProgress;
        internal override bool KeepWaiting => !isDone;

        // As in Unity, a handler added after completion runs at once.
        public event Action<AsyncOperation> completed
        {
            add { if (isDone) value(this); else completed_ += value; }
            remove { completed_ -= value; }
        }

        protected internal void Complete()
        {
            isDone = true;
            completed_?.Invoke(this);
        }
    }
}
