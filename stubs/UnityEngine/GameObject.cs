// Stand-in for the UnityEngine engine's GameObject, Component, Behaviour and MonoBehaviour, with the messages sent by name (not the engine itself).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public partial class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        public Transform transform { get; }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            // Every game object gets a RectTransform here, unlike Unity, where a plain game object
            // has a Transform and only UI objects have a RectTransform.
            transform = new RectTransform();
            Attach(transform);
            EngineLoop.objects.Add(this);
            foreach (Type t in components) AddComponent(t);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (value == active) return;
            bool was = activeInHierarchy;
            active = value;
            // No OnEnable or OnDisable message is sent when activity changes, unlike Unity. Only
            // two things happen here: behaviours that are not yet awoken get Awake, and coroutines
            // stop on deactivation.
            HierarchyChanged(was);
        }

        internal void HierarchyChanged(bool was)
        {
            bool now = activeInHierarchy;
            if (now && !was) Activate(this);
            else if (was && !now) Deactivate(this);
        }

        // Awake for every not yet awoken behaviour in the active part of the tree, parents first.
        internal static void Activate(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour mb && !mb.awoken && !mb.destroyed && go.activeInHierarchy) mb.DoAwake();
            foreach (Transform child in go.transform.children.ToArray()) Activate(child.gameObject);
        }

        static void Deactivate(GameObject go)
        {
            foreach (Component c in go.components)
                if (c is MonoBehaviour mb) EngineLoop.StopCoroutines(mb, null);
            foreach (Transform child in go.transform.children) Deactivate(child.gameObject);
        }

        internal void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour mb) { mb.msgs = Msgs.For(mb.GetType()); EngineLoop.behaviours.Add(mb); }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type need in r.types)
                    if (GetComponent(need) == null) AddComponent(need);
            if (typeof(Transform).IsAssignableFrom(type)) return transform;
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (c is MonoBehaviour mb && activeInHierarchy) mb.DoAwake();
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components) if (c is T t) return t;
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in components) if (c is T t) list.Add(t);
            return list.ToArray();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            foreach (Component c in go.components) if (c is T t) list.Add(t);
            foreach (Transform child in go.transform.children) Collect(child.gameObject, includeInactive, list);
        }

        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy) continue;
                T found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default(T);
        }
    }

    public partial class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public override string name
        {
            get => gameObject != null ? gameObject.name : base.name;
            set { if (gameObject != null) gameObject.name = value; else base.name = value; }
        }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => gameObject.GetComponent(type);
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>(bool includeInactive = false) => gameObject.GetComponentInParent<T>(includeInactive);
    }

    public partial class Behaviour : Component
    {
        /// <summary>
        /// A plain field here, so setting it sends no OnEnable or OnDisable, unlike Unity, where
        /// enabled is a property that sends them.
        /// </summary>
        public bool enabled = true;
        public bool isActiveAndEnabled => enabled && !destroyed && gameObject != null && gameObject.activeInHierarchy;
    }

    public partial class MonoBehaviour : Behaviour
    {
        internal Msgs msgs;
        internal bool awoken, started;

        internal void DoAwake()
        {
            awoken = true;
            if (msgs.Awake != null) EngineLoop.Call(this, msgs.Awake);
        }

        internal void DoStart()
        {
            started = true;
            if (msgs.Start != null && EngineLoop.Call(this, msgs.Start) is IEnumerator e) StartCoroutine(e);
        }


        public Coroutine StartCoroutine(IEnumerator routine) => StartCoroutine(routine, null);

        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo m = Msgs.Find(GetType(), methodName, 0);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            return EngineLoop.Call(this, m) is IEnumerator e ? StartCoroutine(e, methodName) : null;
        }

        Coroutine StartCoroutine(IEnumerator routine, string methodName)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine, methodName);
            EngineLoop.coroutines.Add(c);
            c.Advance();
            return c;
        }

        public void StopCoroutine(string methodName) => EngineLoop.StopCoroutines(this, c => c.methodName == methodName);

        public void Invoke(string methodName, float time) => EngineLoop.invokes.Add(new EngineLoop.Invocation { owner = this, method = methodName, due = Time.time + time });
    }

    // The messages of one behaviour type, found by name, public or not, in the type and its bases.
    internal sealed class Msgs
    {
        /// <summary>
        /// Only these five messages are ever called by this stub. Any other message Unity sends,
        /// such as OnEnable, OnDisable, OnDestroy, LateUpdate or FixedUpdate, is never called.
        /// </summary>
        internal MethodInfo Awake, Start, Update, OnApplicationPause, OnApplicationQuit;
        static readonly Dictionary<Type, Msgs> cache = new Dictionary<Type, Msgs>();

        internal static Msgs For(Type t)
        {
            if (cache.TryGetValue(t, out Msgs m)) return m;
            return cache[t] = new Msgs
            {
                Awake = Find(t, "Awake", 0), Start = Find(t, "Start", 0), Update = Find(t, "Update", 0),
                OnApplicationPause = Find(t, "OnApplicationPause", 1), OnApplicationQuit = Find(t, "OnApplicationQuit", 0),
            };
        }

        internal static MethodInfo Find(Type t, string name, int argc)
        {
            for (; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length == argc) return m;
            return null;
        }
    }
}
