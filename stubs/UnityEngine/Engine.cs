// Stand-in for the Unity engine's core (internal part): the scene's object registry, the life
// cycle messages found by reflection, Instantiate, Destroy, Find, Invoke and scene loading.
// EngineLoop (public) drives it frame by frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Component> Tickers = new List<Component>();
        internal static readonly List<MonoBehaviour> PendingStarts = new List<MonoBehaviour>();
        static readonly List<Object> _destroyQueue = new List<Object>();
        static readonly List<KeyValuePair<float, Object>> _delayedDestroys = new List<KeyValuePair<float, Object>>();
        static readonly List<InvokeEntry> _invokes = new List<InvokeEntry>();

        internal static string LoadedLevelName;  // null: still the first scene
        internal static int LoadedLevel;
        internal static float LevelLoadTime;
        static readonly List<string> _levelNames = new List<string>();
        static readonly List<KeyValuePair<string, AsyncOperation>> _pendingLoads = new List<KeyValuePair<string, AsyncOperation>>();

        class InvokeEntry { public MonoBehaviour Owner; public string Method; public float Due; public float Rate; public bool Cancelled; }

        internal static bool IsLive(GameObject g) { return !g._isAsset && !g._building && !g._destroyed; }

        // ---- registry ----

        static bool _sceneOpen;

        internal static void Register(GameObject g)
        {
            if (!IsLive(g)) return;
            // The first scene holds only a Main Camera, which is created when the first live
            // object registers. Unity instead opens the first scene listed in the build, with all
            // of that scene's saved objects.
            if (!_sceneOpen) { _sceneOpen = true; NewScene(); }
            Objects.Add(g);
            foreach (Component c in g._components) RegisterComponent(c);
        }

        static void RegisterComponent(Component c)
        {
            if (c is MonoBehaviour) Behaviours.Add((MonoBehaviour)c);
            if (c.HasEngineTick) Tickers.Add(c);
            if (c is Collider) Physics.Colliders.Add((Collider)c);
        }

        internal static IEnumerable<GameObject> SceneObjects()
        {
            for (int i = 0; i < Objects.Count; i++) if (!Objects[i]._destroyed) yield return Objects[i];
        }

        internal static List<GameObject> Roots()
        {
            List<GameObject> l = new List<GameObject>();
            foreach (GameObject g in SceneObjects()) if (g._transform._parent == null) l.Add(g);
            return l;
        }

        /// <summary>Drops destroyed entries from the registry lists.</summary>
        internal static void Compact()
        {
            Objects.RemoveAll(g => g._destroyed);
            Behaviours.RemoveAll(b => b._destroyed);
            Tickers.RemoveAll(c => c._destroyed);
            Physics.Colliders.RemoveAll(c => c._destroyed);
        }

        internal static List<Transform> Subtree(Transform root)
        {
            List<Transform> l = new List<Transform>();
            AddSubtree(root, l);
            return l;
        }

        static void AddSubtree(Transform t, List<Transform> l)
        {
            l.Add(t);
            for (int i = 0; i < t._children.Count; i++) AddSubtree(t._children[i], l);
        }

        internal static IEnumerable<T> InChildren<T>(GameObject g, bool includeInactive)
        {
            foreach (Transform t in Subtree(g._transform))
            {
                if (!includeInactive && !t._gameObject.activeInHierarchy) continue;
                foreach (Component c in t._gameObject._components.ToArray()) if (c is T) yield return (T)(object)c;
            }
        }

        // ---- components and life cycle ----

        internal static Component CreateComponent(Type t, GameObject g)
        {
            GameObject saved = Component._pendingOwner;
            Component c;
            Component._pendingOwner = g;
            try { c = (Component)Activator.CreateInstance(t, true); }
            catch (TargetInvocationException e) { throw e.InnerException ?? e; }
            finally { Component._pendingOwner = saved; }
            c._gameObject = g;
            g._components.Add(c);
            return c;
        }

        internal static Component AddComponent(GameObject g, Type type)
        {
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("AddComponent: " + type + " is not a component type that can be added");
                return null;
            }
            if (type == typeof(Transform)) return g._transform;
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type req in rc.Types)
                    if (req != null && !req.IsAbstract && g.GetComponent(req) == null) AddComponent(g, req);
            Component c = CreateComponent(type, g);
            if (IsLive(g))
            {
                RegisterComponent(c);
                RefreshComponent(c);
            }
            return c;
        }

        /// <summary>Brings one component's Awake/OnEnable/OnDisable state in line with its object.</summary>
        internal static void RefreshComponent(Component c)
        {
            MonoBehaviour b = c as MonoBehaviour;
            if (b == null || b._destroyed || !IsLive(b._gameObject)) return;
            GameObject g = b._gameObject;
            if (!b._awoken && g.activeInHierarchy)
            {
                b._awoken = true;
                CallMessage(b, "Awake");
                if (b._destroyed) return;
            }
            bool active = g.activeInHierarchy;
            bool want = active && b._enabled && b._awoken;
            if (want && !b._onEnabled)
            {
                b._onEnabled = true;
                if (!b._started && !b._startQueued) { b._startQueued = true; PendingStarts.Add(b); }
                CallMessage(b, "OnEnable");
            }
            else if (!want && b._onEnabled)
            {
                b._onEnabled = false;
                CallMessage(b, "OnDisable");
            }
            if (!g.activeInHierarchy) Coroutines.Stop(b, co => true);
        }

        /// <summary>Refreshes every component under the object after its active state changed.</summary>
        internal static void RefreshTree(GameObject g)
        {
            if (!IsLive(g)) return;
            foreach (Transform t in Subtree(g._transform))
                foreach (Component c in t._gameObject._components.ToArray())
                    if (c is MonoBehaviour) RefreshComponent(c);
        }

        /// <summary>Runs Start for behaviours enabled since the last call (Start may enable more).</summary>
        internal static void RunPendingStarts()
        {
            for (int round = 0; round < 100 && PendingStarts.Count > 0; round++)
            {
                MonoBehaviour[] list = PendingStarts.ToArray();
                PendingStarts.Clear();
                foreach (MonoBehaviour b in list)
                {
                    b._startQueued = false;
                    if (b._destroyed || b._started) continue;
                    if (!b._onEnabled) continue; // queued again when enabled
                    b._started = true;
                    object r = CallMessage(b, "Start");
                    if (r is IEnumerator && !b._destroyed && b._gameObject.activeInHierarchy) Coroutines.Start(b, (IEnumerator)r);
                }
            }
        }

        internal static void RunUpdates(int which)
        {
            MonoBehaviour[] list = Behaviours.ToArray();
            foreach (MonoBehaviour b in list)
            {
                if (b._destroyed || !b._started || !b._onEnabled) continue;
                if (!b._hooksResolved) ResolveHooks(b);
                Action a = which == 0 ? b._update : which == 1 ? b._lateUpdate : which == 3 ? b._onGUI : b._fixedUpdate;
                if (a == null) continue;
                try { a(); }
                catch (Exception e) { EngineLoop.LogException(e); }
            }
        }

        static void ResolveHooks(MonoBehaviour b)
        {
            b._hooksResolved = true;
            b._update = Hook(b, "Update");
            b._lateUpdate = Hook(b, "LateUpdate");
            b._fixedUpdate = Hook(b, "FixedUpdate");
            b._onGUI = Hook(b, "OnGUI");
        }

        static Action Hook(MonoBehaviour b, string name)
        {
            MethodInfo mi = FindMessage(b.GetType(), name, 0);
            if (mi == null) return null;
            if (mi.ReturnType == typeof(void)) return (Action)Delegate.CreateDelegate(typeof(Action), b, mi);
            return () => Unwrap(mi, b, null);
        }

        // ---- messages by name ----

        static readonly Dictionary<(Type, string, int), MethodInfo> _messageCache = new Dictionary<(Type, string, int), MethodInfo>();
        static readonly Dictionary<(Type, string), MethodInfo[]> _nameCache = new Dictionary<(Type, string), MethodInfo[]>();

        /// <summary>All instance methods of that name, most derived class first, down to MonoBehaviour.</summary>
        static MethodInfo[] MethodsNamed(Type type, string name)
        {
            (Type, string) key = (type, name);
            MethodInfo[] r;
            if (_nameCache.TryGetValue(key, out r)) return r;
            List<MethodInfo> l = new List<MethodInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
                foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (mi.Name == name && !mi.IsGenericMethodDefinition) l.Add(mi);
            r = l.ToArray();
            _nameCache[key] = r;
            return r;
        }

        /// <summary>A message method with exactly that many parameters, or null.</summary>
        internal static MethodInfo FindMessage(Type type, string name, int paramCount)
        {
            (Type, string, int) key = (type, name, paramCount);
            MethodInfo r;
            if (_messageCache.TryGetValue(key, out r)) return r;
            foreach (MethodInfo mi in MethodsNamed(type, name))
                if (mi.GetParameters().Length == paramCount) { r = mi; break; }
            _messageCache[key] = r;
            return r;
        }

        /// <summary>The method to call with one optional argument: one taking the value if it fits, else one taking none.</summary>
        internal static MethodInfo FindMethod(Type type, string name, object value)
        {
            MethodInfo none = null, one = null;
            foreach (MethodInfo mi in MethodsNamed(type, name))
            {
                ParameterInfo[] ps = mi.GetParameters();
                if (ps.Length == 0 && none == null) none = mi;
                else if (ps.Length == 1 && one == null && (value == null ? !ps[0].ParameterType.IsValueType || Nullable.GetUnderlyingType(ps[0].ParameterType) != null : ps[0].ParameterType.IsInstanceOfType(value))) one = mi;
            }
            if (value != null && one != null) return one;
            return none ?? one;
        }

        static object Unwrap(MethodInfo mi, object target, object[] args)
        {
            try { return mi.Invoke(target, args); }
            catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); return null; }
        }

        /// <summary>Calls a parameterless message if the script has it; exceptions are logged.</summary>
        internal static object CallMessage(MonoBehaviour b, string name)
        {
            MethodInfo mi = FindMessage(b.GetType(), name, 0);
            if (mi == null) return null;
            try { return Unwrap(mi, b, null); }
            catch (Exception e) { EngineLoop.LogException(e); return null; }
        }

        /// <summary>Calls the message with one argument if declared so, else without; exceptions are logged.</summary>
        internal static bool CallMessage(MonoBehaviour b, string name, object arg)
        {
            MethodInfo mi = FindMethod(b.GetType(), name, arg);
            if (mi == null) return false;
            try { Unwrap(mi, b, mi.GetParameters().Length == 0 ? null : new object[] { arg }); }
            catch (Exception e) { EngineLoop.LogException(e); }
            return true;
        }

        /// <summary>SendMessage: every script on the object that has the method, enabled or not.</summary>
        internal static bool SendMessage(GameObject g, string name, object value)
        {
            bool any = false;
            foreach (Component c in g._components.ToArray())
                if (c is MonoBehaviour && !c._destroyed) any |= CallMessage((MonoBehaviour)c, name, value);
            return any;
        }

        /// <summary>Sends a message to every live script in the scene (active objects only).</summary>
        internal static void Broadcast(string name, object value)
        {
            foreach (MonoBehaviour b in Behaviours.ToArray())
                if (!b._destroyed && b._gameObject.activeInHierarchy) CallMessage(b, name, value);
        }

        // ---- types by name ----

        static readonly Dictionary<string, Type> _types = new Dictionary<string, Type>();

        /// <summary>A component class by full or short name, from any loaded assembly.</summary>
        internal static Type FindComponentType(string name)
        {
            Type r;
            if (_types.TryGetValue(name, out r)) return r;
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] ts;
                try { ts = a.GetTypes(); } catch (ReflectionTypeLoadException e) { ts = e.Types; }
                foreach (Type t in ts)
                {
                    if (t == null || !typeof(Component).IsAssignableFrom(t)) continue;
                    if (t.FullName == name) { r = t; break; }
                    if (t.Name == name && r == null) r = t;
                }
                if (r != null && r.FullName == name) break;
            }
            if (r != null) _types[name] = r;
            return r;
        }

        // ---- find ----

        internal static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (name.IndexOf('/') < 0)
            {
                foreach (GameObject g in SceneObjects()) if (g.name == name && g.activeInHierarchy) return g;
                return null;
            }
            bool rooted = name[0] == '/';
            string path = name.TrimStart('/');
            int slash = path.IndexOf('/');
            string first = slash < 0 ? path : path.Substring(0, slash);
            string rest = slash < 0 ? "" : path.Substring(slash + 1);
            foreach (GameObject g in SceneObjects())
            {
                if (g.name != first || (rooted && g._transform._parent != null)) continue;
                Transform t = rest.Length == 0 ? g._transform : g._transform.Find(rest);
                if (t != null && t._gameObject.activeInHierarchy) return t._gameObject;
            }
            return null;
        }

        internal static IEnumerable<Object> FindObjects(Type type, bool firstOnly)
        {
            foreach (GameObject g in SceneObjects())
            {
                if (!g.activeInHierarchy) continue;
                if (type.IsInstanceOfType(g)) { yield return g; continue; }
                foreach (Component c in g._components.ToArray())
                    if (!c._destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        // ---- instantiate ----

        internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation, Transform parent)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject;
            Component comp = original as Component;
            if (src == null && comp != null) src = comp._gameObject;
            if (src == null)
            {
                Object o = original.CloneAsset();
                o.name = original.name + "(Clone)";
                return o;
            }
            Dictionary<Object, Object> map;
            GameObject root = CloneHierarchy(src, out map);
            root.name = src.name + "(Clone)";
            Transform rt = root._transform;
            if (parent != null) rt.SetParent(parent, false);
            if (position.HasValue) { rt.position = position.Value; rt.rotation = rotation.Value; }
            else if (parent == null && src._transform._parent != null) { rt.position = src._transform.position; rt.rotation = src._transform.rotation; }
            GoLive(root);
            return comp != null ? (Object)map[comp] : root;
        }

        static GameObject CloneHierarchy(GameObject src, out Dictionary<Object, Object> map)
        {
            map = new Dictionary<Object, Object>();
            GameObject root = CloneNode(src, null, map);
            foreach (KeyValuePair<Object, Object> kv in new List<KeyValuePair<Object, Object>>(map))
                if (kv.Key is Component && !(kv.Key is Transform)) Serializer.CopyComponent((Component)kv.Key, (Component)kv.Value, map);
            return root;
        }

        /// <summary>Puts a built hierarchy into the scene, then runs Awake/OnEnable on it.</summary>
        static void GoLive(GameObject root)
        {
            foreach (Transform t in Subtree(root._transform)) { t._gameObject._building = false; Register(t._gameObject); }
            RefreshTree(root);
        }

        static GameObject CloneNode(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject g = new GameObject(src.name, true);
            g.tag = src.tag;
            g.layer = src.layer;
            g._activeSelf = src._activeSelf;
            g.hideFlags = src.hideFlags;
            Transform st = src._transform, t = g._transform;
            t._localPosition = st._localPosition;
            t._localRotation = st._localRotation;
            t._localScale = st._localScale;
            if (parent != null) { t._parent = parent; parent._children.Add(t); }
            map[src] = g;
            map[st] = t;
            foreach (Component c in src._components)
            {
                if (c is Transform) continue;
                Component nc = CreateComponent(c.GetType(), g);
                if (c is Behaviour) ((Behaviour)nc)._enabled = ((Behaviour)c)._enabled;
                map[c] = nc;
            }
            foreach (Transform ch in st._children) CloneNode(ch._gameObject, t, map);
            return g;
        }

        // ---- destroy ----

        internal static void QueueDestroy(Object obj, float delay)
        {
            if (delay <= 0f) { if (!_destroyQueue.Contains(obj)) _destroyQueue.Add(obj); }
            else _delayedDestroys.Add(new KeyValuePair<float, Object>(Time.time + delay, obj));
        }

        /// <summary>Destroys what was queued for this frame and what is due by now.</summary>
        internal static void ProcessDestroys()
        {
            for (int i = 0; i < _delayedDestroys.Count; i++)
                if (_delayedDestroys[i].Key <= Time.time) { _destroyQueue.Add(_delayedDestroys[i].Value); _delayedDestroys.RemoveAt(i--); }
            while (_destroyQueue.Count > 0)
            {
                Object[] list = _destroyQueue.ToArray();
                _destroyQueue.Clear();
                foreach (Object o in list) if (!o._destroyed) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is GameObject) DestroyGameObject((GameObject)obj);
            else if (obj is Transform) Debug.LogError("Can't destroy the Transform of " + obj.name + "; destroy its GameObject instead.");
            else if (obj is Component) DestroyComponent((Component)obj);
            else obj._destroyed = true;
        }

        static void DestroyGameObject(GameObject g)
        {
            if (g._destroyed || g._destroying) return;
            List<Transform> nodes = Subtree(g._transform);
            foreach (Transform t in nodes) t._gameObject._destroying = true;
            bool live = IsLive(g);
            if (live)
            {
                foreach (Transform t in nodes)
                    foreach (Component c in t._gameObject._components.ToArray())
                    {
                        MonoBehaviour b = c as MonoBehaviour;
                        if (b != null && b._onEnabled) { b._onEnabled = false; CallMessage(b, "OnDisable"); }
                    }
                foreach (Transform t in nodes)
                    foreach (Component c in t._gameObject._components.ToArray())
                    {
                        MonoBehaviour b = c as MonoBehaviour;
                        if (b != null && b._awoken && !b._destroyed) CallMessage(b, "OnDestroy");
                    }
            }
            Transform rt = g._transform;
            if (rt._parent != null) { rt._parent._children.Remove(rt); rt._parent = null; }
            foreach (Transform t in nodes)
            {
                t._gameObject._destroyed = true;
                foreach (Component c in t._gameObject._components) MarkDestroyed(c);
            }
        }

        static void DestroyComponent(Component c)
        {
            MonoBehaviour b = c as MonoBehaviour;
            if (b != null && IsLive(b._gameObject))
            {
                if (b._onEnabled) { b._onEnabled = false; CallMessage(b, "OnDisable"); }
                if (b._awoken && !b._destroyed) CallMessage(b, "OnDestroy");
            }
            if (c._gameObject != null) c._gameObject._components.Remove(c);
            MarkDestroyed(c);
        }

        static void MarkDestroyed(Component c)
        {
            c._destroyed = true;
            MonoBehaviour b = c as MonoBehaviour;
            if (b != null)
            {
                Coroutines.Stop(b, co => true);
                CancelInvoke(b, null);
            }
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            GameObject g = target as GameObject;
            if (g == null && target is Component) g = ((Component)target)._gameObject;
            // Here a non-root object is also marked. LoadNow then moves it to the scene root so it
            // survives the load. Unity keeps only root objects, or components on root objects,
            // with DontDestroyOnLoad, and warns for any other object.
            if (g != null && !g._destroyed) g._dontDestroyOnLoad = true;
        }

        // ---- invoke ----

        internal static void AddInvoke(MonoBehaviour b, string method, float time, float rate)
        {
            _invokes.Add(new InvokeEntry { Owner = b, Method = method, Due = Time.time + Math.Max(0f, time), Rate = rate });
        }

        internal static void CancelInvoke(MonoBehaviour b, string method)
        {
            foreach (InvokeEntry e in _invokes)
                if (e.Owner == b && (method == null || e.Method == method)) e.Cancelled = true;
            _invokes.RemoveAll(e => e.Cancelled);
        }

        /// <summary>Calls the Invoke/InvokeRepeating entries that are due, in time order.</summary>
        internal static void RunInvokes()
        {
            List<InvokeEntry> due = _invokes.FindAll(e => !e.Cancelled && e.Due <= Time.time);
            due.Sort((a, c) => a.Due.CompareTo(c.Due));
            foreach (InvokeEntry e in due)
            {
                if (e.Cancelled) continue;
                if (e.Owner._destroyed) { e.Cancelled = true; continue; }
                if (e.Rate > 0f) e.Due += e.Rate; else e.Cancelled = true;
                MethodInfo mi = FindMessage(e.Owner.GetType(), e.Method, 0);
                if (mi == null) { Debug.LogError("Trying to Invoke method: " + e.Owner.GetType().Name + "." + e.Method + " couldn't be called."); continue; }
                try { Unwrap(mi, e.Owner, null); }
                catch (Exception ex) { EngineLoop.LogException(ex); }
            }
            _invokes.RemoveAll(e => e.Cancelled);
        }

        // ---- scenes ----

        internal static void QueueLoad(string name, AsyncOperation op)
        {
            _pendingLoads.Add(new KeyValuePair<string, AsyncOperation>(name, op));
        }

        internal static void ProcessLoads()
        {
            while (_pendingLoads.Count > 0)
            {
                KeyValuePair<string, AsyncOperation> p = _pendingLoads[0];
                _pendingLoads.RemoveAt(0);
                LoadNow(p.Key);
                if (p.Value != null) p.Value.Complete();
            }
        }

        /// <summary>
        /// Index 0 is the first scene's name, and every other name gets the next index the first
        /// time it is asked for. Unity instead takes scene indices from the build settings.
        /// </summary>
        internal static int LevelIndex(string name)
        {
            if (_levelNames.Count == 0) _levelNames.Add(EngineLoop.FirstSceneName);
            int i = _levelNames.IndexOf(name);
            if (i < 0) { _levelNames.Add(name); i = _levelNames.Count - 1; }
            return i;
        }

        /// <summary>Replaces the scene: all but the kept objects go, an empty scene (its main camera) comes.</summary>
        static void LoadNow(string name)
        {
            foreach (GameObject g in new List<GameObject>(SceneObjects()))
                if (g._dontDestroyOnLoad && g._transform._parent != null && !g._transform.root._gameObject._dontDestroyOnLoad)
                    g._transform.SetParent(null, true);
            foreach (GameObject g in Roots())
                if (!g._dontDestroyOnLoad) DestroyGameObject(g);
            Compact();
            NewScene();
            LoadedLevelName = name;
            LoadedLevel = LevelIndex(name);
            LevelLoadTime = Time.time;
            Broadcast("OnLevelWasLoaded", LoadedLevel);
        }

        internal static void NewScene()
        {
            GameObject cam = new GameObject("Main Camera");
            cam.tag = "MainCamera";
            cam._transform.position = new Vector3(0f, 1f, -10f);
            cam.AddComponent<Camera>();
        }

        /// <summary>Forgets everything (between tests): the scene, queues and caches.</summary>
        internal static void Clear()
        {
            for (int round = 0; round < 10 && Roots().Count > 0; round++)
                foreach (GameObject g in Roots()) DestroyGameObject(g);
            Objects.Clear();
            Behaviours.Clear();
            Tickers.Clear();
            PendingStarts.Clear();
            _destroyQueue.Clear();
            _delayedDestroys.Clear();
            _invokes.Clear();
            _pendingLoads.Clear();
            _levelNames.Clear();
            Physics.Clear();
            Coroutines.Clear();
            _sceneOpen = false;
            LoadedLevelName = null;
            LoadedLevel = 0;
            LevelLoadTime = 0f;
        }
    }
}
