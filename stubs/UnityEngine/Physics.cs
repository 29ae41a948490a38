// Stand-in for the Unity engine's physics (UnityEngine.Physics, Collider, BoxCollider,
// SphereCollider, CapsuleCollider, Rigidbody, RaycastHit, LayerMask): colliders have simple
// world-aligned bounds; each frame OnTriggerEnter/Stay/Exit fire as bounds start, keep and stop
// overlapping; Raycast and the other casts test those bounds. Nothing is simulated beyond that.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        bool _enabled = true;
        public bool isTrigger;

        public bool enabled { get { return _enabled; } set { _enabled = value; } }

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t._parent)
                {
                    Rigidbody r = t._gameObject.GetComponent<Rigidbody>();
                    if (r != null) return r;
                }
                return null;
            }
        }

        internal bool Active { get { return _enabled && !_destroyed && gameObject.activeInHierarchy && Engine.IsLive(gameObject); } }

        /// <summary>World-aligned box around the collider.</summary>
        public Bounds bounds { get { return WorldBounds(); } }

        internal virtual Bounds WorldBounds() { return new Bounds(transform.position, Vector3.zero); }

        /// <summary>World-aligned bounds of a local box (center, half size) under this transform.</summary>
        internal Bounds BoxBounds(Vector3 center, Vector3 half)
        {
            Transform t = transform;
            Vector3 s = t.lossyScale;
            half = new Vector3(Math.Abs(half.x * s.x), Math.Abs(half.y * s.y), Math.Abs(half.z * s.z));
            Quaternion q = t.rotation;
            Vector3 ax = q * new Vector3(half.x, 0f, 0f), ay = q * new Vector3(0f, half.y, 0f), az = q * new Vector3(0f, 0f, half.z);
            Vector3 ext = new Vector3(Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x), Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y), Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
            return new Bounds(t.TransformPoint(center), ext * 2f);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;
        internal override Bounds WorldBounds() { return BoxBounds(center, size * 0.5f); }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;
        internal override Bounds WorldBounds() { return BoxBounds(center, Vector3.one * radius); }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;
        public float height = 2f;
        /// <summary>The axis the capsule runs along: 0 x, 1 y, 2 z.</summary>
        public int direction = 1;

        internal override Bounds WorldBounds()
        {
            Vector3 half = Vector3.one * radius;
            half[direction] = Math.Max(radius, height * 0.5f);
            return BoxBounds(center, half);
        }
    }

    /// <summary>Holds its settings; nothing is simulated, so only the scripts move it.</summary>
    public class Rigidbody : Component
    {
        public bool isKinematic;
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider { get; internal set; }
    }

    public struct LayerMask
    {
        int _mask;

        public static implicit operator int(LayerMask m) { return m._mask; }
        public static implicit operator LayerMask(int i) { LayerMask m = new LayerMask(); m._mask = i; return m; }

        static readonly List<string> _names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

        /// <summary>The layer number of a name: the engine's built-in ones, then each new name takes the next free number from 8.</summary>
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            // Unity returns -1 for any name not set up as a layer in the project; here an unknown
            // name gets a new number.
            int i = _names.IndexOf(layerName);
            if (i >= 0) return i;
            while (_names.Count < 8) _names.Add("");
            if (_names.Count >= 32) return -1;
            _names.Add(layerName);
            return _names.Count - 1;
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        internal static readonly List<Collider> Colliders = new List<Collider>();
        static readonly HashSet<long> _ignored = new HashSet<long>();
        static HashSet<long> _touching = new HashSet<long>();
        static readonly Dictionary<long, KeyValuePair<Collider, Collider>> _pairs = new Dictionary<long, KeyValuePair<Collider, Collider>>();

        static long Key(Collider a, Collider b)
        {
            int x = a.GetInstanceID(), y = b.GetInstanceID();
            if (x > y) { int t = x; x = y; y = t; }
            return ((long)x << 32) | (uint)y;
        }

        public static void IgnoreCollision(Collider a, Collider b) { IgnoreCollision(a, b, true); }

        public static void IgnoreCollision(Collider a, Collider b, bool ignore)
        {
            if (a == null || b == null) return;
            if (ignore) _ignored.Add(Key(a, b)); else _ignored.Remove(Key(a, b));
        }

        internal static void Clear() { Colliders.Clear(); _ignored.Clear(); _touching.Clear(); _pairs.Clear(); }

        /// <summary>Fires trigger messages for pairs (one of them a trigger) whose bounds overlap;
        /// pairs where no script on either side has a trigger message are skipped.</summary>
        internal static void Step()
        {
            List<Collider> live = new List<Collider>();
            List<bool> listens = new List<bool>();
            foreach (Collider c in Colliders)
            {
                if (!c.Active)
                {
                    // like the engine: a collider switched off or deactivated forgets its ignored pairs
                    if (_ignored.Count > 0) { long id = (uint)c.GetInstanceID(); _ignored.RemoveWhere(k => (uint)(k >> 32) == id || (uint)k == id); }
                    continue;
                }
                bool l = Listens(c);
                live.Add(c);
                listens.Add(l);
            }
            int n = live.Count;
            Bounds[] bs = new Bounds[n];
            for (int i = 0; i < n; i++) bs[i] = live[i].WorldBounds();
            HashSet<long> now = new HashSet<long>();
            List<KeyValuePair<Collider, Collider>> enter = new List<KeyValuePair<Collider, Collider>>(), stay = new List<KeyValuePair<Collider, Collider>>();
            for (int i = 0; i < n; i++)
                for (int j = i + 1; j < n; j++)
                {
                    Collider a = live[i], b = live[j];
                    // No rigidbody is needed on either side here; Unity only sends trigger
                    // messages when at least one of the pair has a Rigidbody.
                    if ((!a.isTrigger && !b.isTrigger) || (!listens[i] && !listens[j])) continue;
                    if (ReferenceEquals(a.gameObject, b.gameObject) || !bs[i].Intersects(bs[j])) continue;
                    long k = Key(a, b);
                    if (_ignored.Contains(k)) continue;
                    now.Add(k);
                    KeyValuePair<Collider, Collider> p = new KeyValuePair<Collider, Collider>(a, b);
                    if (_touching.Contains(k)) stay.Add(p); else { enter.Add(p); _pairs[k] = p; }
                }
            List<KeyValuePair<Collider, Collider>> exit = new List<KeyValuePair<Collider, Collider>>();
            foreach (long k in _touching)
                if (!now.Contains(k))
                {
                    KeyValuePair<Collider, Collider> p = _pairs[k];
                    _pairs.Remove(k);
                    // like the engine: a collider switched off or destroyed leaves without a message
                    if (p.Key.Active && p.Value.Active) exit.Add(p);
                }
            _touching = now;
            foreach (KeyValuePair<Collider, Collider> p in enter) Notify(p, "OnTriggerEnter");
            foreach (KeyValuePair<Collider, Collider> p in stay) Notify(p, "OnTriggerStay");
            foreach (KeyValuePair<Collider, Collider> p in exit) Notify(p, "OnTriggerExit");
        }

        static readonly string[] _messages = { "OnTriggerEnter", "OnTriggerStay", "OnTriggerExit" };

        /// <summary>Whether a script on the collider's object (or its rigidbody's) has a trigger message.</summary>
        static bool Listens(Collider c)
        {
            GameObject g = c.gameObject;
            Rigidbody rb = c.attachedRigidbody;
            foreach (GameObject o in rb == null || ReferenceEquals(rb.gameObject, g) ? new[] { g } : new[] { g, rb.gameObject })
                foreach (Component m in o._components)
                    if (m is MonoBehaviour)
                        foreach (string msg in _messages)
                            if (Engine.FindMessage(m.GetType(), msg, 1) != null || Engine.FindMessage(m.GetType(), msg, 0) != null) return true;
            return false;
        }

        static void Notify(KeyValuePair<Collider, Collider> p, string message)
        {
            Send(p.Key, p.Value, message);
            Send(p.Value, p.Key, message);
        }

        static void Send(Collider self, Collider other, string message)
        {
            if (self._destroyed || other._destroyed) return;
            Engine.SendMessage(self.gameObject, message, other);
            Rigidbody rb = self.attachedRigidbody;
            if (rb != null && !ReferenceEquals(rb.gameObject, self.gameObject)) Engine.SendMessage(rb.gameObject, message, other);
        }

        internal static RaycastHit MakeHit(Collider c, Ray ray, float d)
        {
            RaycastHit h = new RaycastHit();
            h.collider = c;
            h.distance = d;
            h.point = ray.GetPoint(d);
            Bounds b = c.WorldBounds();
            Vector3 rel = h.point - b.center, e = b.extents;
            int axis = 0;
            float best = -1f;
            for (int i = 0; i < 3; i++) { float f = e[i] > 0f ? Math.Abs(rel[i]) / e[i] : 0f; if (f > best) { best = f; axis = i; } }
            Vector3 n = Vector3.zero;
            n[axis] = rel[axis] >= 0f ? 1f : -1f;
            h.normal = n;
            return h;
        }

        /// <summary>The nearest collider whose bounds, grown by radius, the ray meets.</summary>
        static bool Cast(Ray ray, float radius, out RaycastHit hit, float maxDistance, int layerMask)
        {
            hit = new RaycastHit();
            float best = float.MaxValue;
            foreach (Collider c in Colliders)
            {
                if (!c.Active || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                Bounds b = c.WorldBounds();
                if (radius > 0f) b.Expand(radius * 2f);
                float d;
                // A ray starting inside a collider's bounds hits it at distance 0 here; Unity's
                // casts report no hit for a collider they start inside.
                if (b.IntersectRay(ray, out d) && d <= maxDistance && d < best)
                {
                    best = d;
                    hit = MakeHit(c, ray, d);
                }
            }
            return best < float.MaxValue;
        }

        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) { return Cast(ray, 0f, out hit, maxDistance, layerMask); }

        /// <summary>Casts from the capsule's middle with its bounds' reach (half its length plus radius).</summary>
        public static bool CapsuleCast(Vector3 point1, Vector3 point2, float radius, Vector3 direction, out RaycastHit hit, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            Vector3 mid = (point1 + point2) * 0.5f;
            return Cast(new Ray(mid, direction), radius + Vector3.Distance(point1, point2) * 0.5f, out hit, maxDistance, layerMask);
        }
    }
}
