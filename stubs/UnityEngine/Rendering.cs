// Stand-in for the Unity engine's rendering types (UnityEngine.Camera, Light, Projector, Renderer,
// Material, Shader, Texture, Texture2D, Cubemap): nothing is drawn; they keep their
// state, and Camera maps between world, viewport and screen with real projection math.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum LightType { Spot, Directional, Point, Area }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public float orthographicSize = 5f;
        public bool orthographic;
        public float depth;
        public int cullingMask = -1;
        public Color backgroundColor = new Color(0.2f, 0.3f, 0.5f, 0f);
        public Rect rect = new Rect(0f, 0f, 1f, 1f);

        public bool isOrthoGraphic { get { return orthographic; } set { orthographic = value; } }

        /// <summary>The first enabled camera tagged MainCamera on an active object.</summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject g in Engine.SceneObjects())
                {
                    if (g.tag != "MainCamera" || !g.activeInHierarchy) continue;
                    Camera c = g.GetComponent<Camera>();
                    if (c != null && c.enabled) return c;
                }
                return null;
            }
        }

        public Rect pixelRect
        {
            get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); }
            set { rect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height); }
        }

        public float aspect { get { Rect r = pixelRect; return r.height > 0f ? r.width / r.height : 1f; } }

        float HalfHeightAt(float z) { return orthographic ? orthographicSize : z * (float)Math.Tan(fieldOfView * Math.PI / 360.0); }

        /// <summary>Screen pixels (x, y) and the distance in front of the camera (z).</summary>
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 v = WorldToViewportPoint(p);
            Rect r = pixelRect;
            return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z);
        }

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Transform t = transform;
            Vector3 v = Quaternion.Inverse(t.rotation) * (p - t.position);
            float h = HalfHeightAt(v.z);
            if (Math.Abs(h) < 1e-9f) h = 1e-9f;
            return new Vector3((v.x / (h * aspect) + 1f) * 0.5f, (v.y / h + 1f) * 0.5f, v.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            float h = HalfHeightAt(v.z);
            Vector3 local = new Vector3((v.x * 2f - 1f) * h * aspect, (v.y * 2f - 1f) * h, v.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            Rect r = pixelRect;
            return ViewportToWorldPoint(new Vector3((s.x - r.x) / r.width, (s.y - r.y) / r.height, s.z));
        }

        public Ray ScreenPointToRay(Vector3 s)
        {
            Vector3 near = ScreenToWorldPoint(new Vector3(s.x, s.y, nearClipPlane));
            if (orthographic) return new Ray(near, transform.forward);
            return new Ray(near, near - transform.position);
        }
    }

    public class Light : Behaviour
    {
        public LightType type = LightType.Point;
        public Color color = Color.white;
        public float intensity = 1f;
        public float range = 10f;
    }

    public class Projector : Behaviour
    {
        public Material material;
        public float orthographicSize = 2f;
    }

    /// <summary>Draws nothing; keeps its material and on/off state.</summary>
    public class Renderer : Component
    {
        public Material sharedMaterial;

        public Material material
        {
            // Unlike Unity, whose getter makes this renderer its own copy of the shared material
            // on first access, this returns the shared material itself, so a change made through
            // it reaches every holder of that material; when none is set, a new material with no
            // shader becomes the shared one.
            get { if (sharedMaterial == null) sharedMaterial = new Material((Shader)null); return sharedMaterial; }
            set { sharedMaterial = value; }
        }
    }

    public class MeshRenderer : Renderer { }

    /// <summary>Keeps its shader, colour, textures and named properties.</summary>
    public class Material : Object
    {
        public Shader shader;
        public int renderQueue = -1;
        readonly Dictionary<string, object> _props = new Dictionary<string, object>();

        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : "Material"; }
        public Material(Material source) { shader = source.shader; name = source.name; renderQueue = source.renderQueue; foreach (KeyValuePair<string, object> kv in source._props) _props[kv.Key] = kv.Value; }
        internal Material() : this((Shader)null) { }

        internal override Object CloneAsset() { return new Material(this); }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

        T Get<T>(string n, T d) { object v; return _props.TryGetValue(n, out v) && v is T ? (T)v : d; }
        public void SetColor(string n, Color c) { _props[n] = c; }
        public Color GetColor(string n) { return Get(n, Color.white); }
    }

    /// <summary>Shaders are found by name; global properties are kept.</summary>
    public class Shader : Object
    {
        static readonly Dictionary<string, object> _globals = new Dictionary<string, object>();
        public static int globalMaximumLOD { get; set; }

        /// <summary>
        /// Has an empty body in this stub, while Unity's call prepares every shader ahead of first
        /// use.
        /// </summary>
        public static void WarmupAllShaders() { }
        /// <summary>
        /// The global values set here are only stored in this stub and nothing reads them back,
        /// whereas Unity makes them visible to every shader that uses a property of that name.
        /// </summary>
        public static void SetGlobalFloat(string n, float v) { _globals[n] = v; }
        public static void SetGlobalColor(string n, Color v) { _globals[n] = v; }
        public static void SetGlobalVector(string n, Vector4 v) { _globals[n] = v; }
        public static void SetGlobalTexture(string n, Texture v) { _globals[n] = v; }
    }

    public class Texture : Object
    {
        internal int _width = 1, _height = 1;
    }

    /// <summary>Keeps its size and the encoded image it was given; no pixels are decoded.</summary>
    public class Texture2D : Texture
    {
        byte[] _encoded;

        public Texture2D(int width, int height) { _width = width; _height = height; }
        internal Texture2D() { }

        /// <summary>Reads the size from PNG or JPEG data; false (size unchanged) for anything else.</summary>
        public bool LoadImage(byte[] data)
        {
            if (data == null) return false;
            int w, h;
            if (!ImageSize(data, out w, out h)) return false;
            _width = w;
            _height = h;
            _encoded = (byte[])data.Clone();
            return true;
        }

        static int BE(byte[] d, int i, int n) { int v = 0; for (int k = 0; k < n; k++) v = (v << 8) | d[i + k]; return v; }

        static bool ImageSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
            {
                w = BE(d, 16, 4); h = BE(d, 20, 4);
                return w > 0 && h > 0;
            }
            if (d.Length >= 4 && d[0] == 0xFF && d[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < d.Length && d[i] == 0xFF)
                {
                    int marker = d[i + 1], len = BE(d, i + 2, 2);
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    {
                        h = BE(d, i + 5, 2); w = BE(d, i + 7, 2);
                        return w > 0 && h > 0;
                    }
                    i += 2 + len;
                }
            }
            return false;
        }
    }

    public class Cubemap : Texture { }
}
