// Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, Component,
// Behaviour, MonoBehaviour): objects with components, names, tags, layers and active flags; the
// life cycle (Awake, OnEnable, Start, OnDisable, OnDestroy) is driven by Engine and EngineLoop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Models Unity's object model: objects get an id from a shared counter and compare equal to
    /// null once destroyed. Each GameObject keeps its components in a list and is built through
    /// Engine, which sets the owner in a thread-static field before a component's constructor runs.
    /// Life-cycle calls, messages, searches and destroys are passed on to Engine and EngineLoop.
    /// </summary>
    [Flags]
    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
    public enum Space { World, Self }

    /// <summary>Base of everything the engine owns. A destroyed object compares equal to null.</summary>
    public class Object
    {
        static int _nextId;
        int _id = System.Threading.Interlocked.Increment(ref _nextId);
        string _name = "";
        internal bool _destroyed;
        public HideFlags hideFlags;

        public virtual string name { get { return _name; } set { _name = value ?? ""; } }
        public int GetInstanceID() { return _id; }
        public override int GetHashCode() { return _id; }
        /// <summary>
        /// This stub uses plain reference equality, so a destroyed object's Equals(null) is false,
        /// unlike Unity, where Equals treats a destroyed object as null, as == does.
        /// </summary>
        public override bool Equals(object other) { return ReferenceEquals(this, other); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o._destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = ReferenceEquals(a, null), bn = ReferenceEquals(b, null);
            if (an && bn) return true;
            if (bn) return a._destroyed;
            if (an) return b._destroyed;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }

        /// <summary>A shallow copy with its own identity (assets such as TextAsset and Material).</summary>
        internal virtual Object CloneAsset()
        {
            Object o = (Object)MemberwiseClone();
            o._id = System.Threading.Interlocked.Increment(ref _nextId);
            o._destroyed = false;
            return o;
        }

        public static Object Instantiate(Object original) { return Engine.Instantiate(original, null, null, null); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Instantiate(original, null, null, null); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Engine.Instantiate(original, position, rotation, null); }

        /// <summary>Destroys at the end of the frame (or after t seconds of game time).</summary>
        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t) { if (!IsNull(obj)) Engine.QueueDestroy(obj, t); }
        public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) Engine.DestroyNow(obj); }
        public static void DontDestroyOnLoad(Object target) { Engine.DontDestroyOnLoad(target); }

        public static Object FindObjectOfType(Type type) { foreach (Object o in Engine.FindObjects(type, true)) return o; return null; }
        public static T[] FindObjectsOfType<T>() where T : Object { List<T> l = new List<T>(); foreach (Object o in Engine.FindObjects(typeof(T), false)) l.Add((T)o); return l.ToArray(); }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal Transform _transform;
        internal bool _activeSelf = true;
        internal bool _isAsset;      // a prefab loaded from Resources: outside the scene, no life cycle
        internal bool _building;     // being assembled by Instantiate or the prefab loader
        internal bool _dontDestroyOnLoad;
        internal bool _destroying;
        string _tag = "Untagged";
        int _layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { Engine.Register(this); }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type t in components) AddComponent(t);
        }

        internal GameObject(string name, bool building)
        {
            this.name = name;
            _building = building;
            _transform = (Transform)Engine.CreateComponent(typeof(Transform), this);
        }

        public Transform transform { get { return _transform; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any int is accepted here, unlike Unity, which rejects a layer outside 0 to 31.
        /// </summary>
        public int layer { get { return _layer; } set { _layer = value; } }
        /// <summary>
        /// Any string is accepted here and null becomes Untagged, unlike Unity, which throws for a
        /// tag that is not defined.
        /// </summary>
        public string tag { get { return _tag; } set { _tag = value ?? "Untagged"; } }
        public bool activeSelf { get { return _activeSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = _transform; t != null; t = t._parent)
                    if (!t._gameObject._activeSelf) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value || _destroyed) return;
            _activeSelf = value;
            Engine.RefreshTree(this);
        }

        public Collider collider { get { return GetComponent<Collider>(); } }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type componentType)
        {
            if (_destroyed) throw new MissingReferenceException("The GameObject " + name + " has been destroyed.");
            return Engine.AddComponent(this, componentType);
        }

        /// <summary>Adds the component whose class has this name.</summary>
        public Component AddComponent(string className)
        {
            Type t = Engine.FindComponentType(className);
            if (t == null) { Debug.LogError("AddComponent: no class named " + className); return null; }
            return AddComponent(t);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in _components) if (c is T) return (T)(object)c;
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in _components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public Component GetComponent(string type)
        {
            foreach (Component c in _components) if (c.GetType().Name == type || c.GetType().FullName == type) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> l = new List<T>();
            foreach (Component c in _components) if (c is T) l.Add((T)(object)c);
            return l.ToArray();
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            foreach (T c in Engine.InChildren<T>(this, includeInactive)) return c;
            return default(T);
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return new List<T>(Engine.InChildren<T>(this, includeInactive)).ToArray(); }

        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!Engine.SendMessage(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver on " + name);
        }

        public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }

        public void BroadcastMessage(string methodName, object value, SendMessageOptions options)
        {
            bool any = false;
            foreach (Transform t in Engine.Subtree(_transform))
                if (t._gameObject.activeInHierarchy) any |= Engine.SendMessage(t._gameObject, methodName, value);
            if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + methodName + " has no receiver on " + name);
        }

        /// <summary>An active object by name, or by path ("A/B", "/Root/B").</summary>
        public static GameObject Find(string name) { return Engine.Find(name); }
    }

    public class Component : Object
    {
        [ThreadStatic] internal static GameObject _pendingOwner;
        internal GameObject _gameObject;

        public Component() { _gameObject = _pendingOwner; _pendingOwner = null; }

        public GameObject gameObject { get { return _gameObject; } }
        public Transform transform { get { return _gameObject == null ? null : _gameObject._transform; } }
        public override string name { get { return _gameObject == null ? base.name : _gameObject.name; } set { if (_gameObject != null) _gameObject.name = value; else base.name = value; } }
        public Collider collider { get { return GetComponent<Collider>(); } }

        public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }
        public Component GetComponent(string type) { return _gameObject.GetComponent(type); }
        public T[] GetComponentsInChildren<T>() { return _gameObject.GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return _gameObject.GetComponentsInChildren<T>(includeInactive); }

        /// <summary>Called once per frame for engine components that move or play by themselves.</summary>
        internal virtual void EngineTick() { }
        internal virtual bool HasEngineTick { get { return false; } }
    }

    /// <summary>A component that can be switched on and off.</summary>
    public class Behaviour : Component
    {
        internal bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (_gameObject != null && !_destroyed) Engine.RefreshComponent(this);
            }
        }

        public bool isActiveAndEnabled { get { return _enabled && _gameObject != null && _gameObject.activeInHierarchy; } }
    }

    /// <summary>Base of the game's scripts: its messages (Awake, Start, Update, ...) are found by name.</summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool _awoken, _onEnabled, _started, _startQueued;
        internal Action _update, _lateUpdate, _fixedUpdate, _onGUI;
        internal bool _hooksResolved;

        /// <summary>Runs the routine now up to its first yield, then once per frame as it asks.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            return Coroutines.Start(this, routine);
        }

        /// <summary>Starts the IEnumerator method of that name (with at most one argument).</summary>
        public Coroutine StartCoroutine(string methodName, object value)
        {
            System.Reflection.MethodInfo mi = Engine.FindMethod(GetType(), methodName, value);
            if (mi == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started on " + name); return null; }
            object r = mi.Invoke(this, mi.GetParameters().Length == 0 ? null : new object[] { value });
            IEnumerator routine = r as IEnumerator;
            return routine == null ? null : Coroutines.Start(this, routine);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate) { Engine.AddInvoke(this, methodName, time, repeatRate); }
        public void CancelInvoke(string methodName) { Engine.CancelInvoke(this, methodName); }
    }

    public class UnityException : Exception
    {
        public UnityException() { }
        public UnityException(string message) : base(message) { }
    }

    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string message) : base(message) { }
    }
}
