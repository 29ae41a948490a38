// Stand-in for the Unity engine's asset loading (UnityEngine.Resources, TextAsset, AssetBundle):
// assets are read from the Resources folder (EngineLoop.ResourcesPath) by path without extension.
// A .prefab file is a GameObject in the plain prefab format (see PrefabLoader.cs); a text file
// (.txt .xml .bytes .json ...) is a TextAsset; missing art (textures, materials, sounds, ...) is a
// blank placeholder of the asked type. An AssetBundle reads the Resources folder of its name.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        internal byte[] _bytes = new byte[0];

        public TextAsset() { }

        public byte[] bytes { get { return (byte[])_bytes.Clone(); } }

        /// <summary>The bytes as UTF-8 text (a byte-order mark is dropped).</summary>
        public string text
        {
            get
            {
                int skip = _bytes.Length >= 3 && _bytes[0] == 0xEF && _bytes[1] == 0xBB && _bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(_bytes, skip, _bytes.Length - skip);
            }
        }

        public override string ToString() { return text; }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> _cache = new Dictionary<string, Object>();
        static readonly string[] _textExt = { ".txt", ".xml", ".bytes", ".json", ".csv", ".html", ".htm", ".yaml", ".fnt" };
        static readonly string[] _imageExt = { ".png", ".jpg", ".jpeg" };

        internal static void ClearCache() { _cache.Clear(); }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        /// <summary>
        /// The asset at that path that is of the type: a prefab GameObject (or its root's component),
        /// a TextAsset, or for other asset types a placeholder (the same object on every load).
        /// Null when nothing fits.
        /// </summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            Type type = systemTypeInstance ?? typeof(Object);
            if (string.IsNullOrEmpty(path)) return null;
            path = path.Replace('\\', '/').Trim('/');
            if (typeof(Component).IsAssignableFrom(type))
            {
                GameObject g = Load(path, typeof(GameObject)) as GameObject;
                return g == null ? null : g.GetComponent(type);
            }
            foreach (string file in Files(path))
            {
                string ext = Path.GetExtension(file).ToLowerInvariant();
                Type kind = ext == ".prefab" ? typeof(GameObject) : Array.IndexOf(_textExt, ext) >= 0 ? typeof(TextAsset)
                    : Array.IndexOf(_imageExt, ext) >= 0 ? typeof(Texture2D) : null;
                if (kind == null || !type.IsAssignableFrom(kind)) continue;
                string key = path + "|" + kind.Name;
                Object o;
                if (_cache.TryGetValue(key, out o) && !o._destroyed) return o;
                o = ReadAsset(file, kind);
                o.name = Path.GetFileNameWithoutExtension(file);
                _cache[key] = o;
                return o;
            }
            if (type == typeof(Object) || type == typeof(GameObject) || type == typeof(TextAsset)) return null;
            string pkey = path + "|" + type.FullName;
            Object p;
            if (_cache.TryGetValue(pkey, out p) && !p._destroyed) return p;
            p = Placeholder(type, path.Substring(path.LastIndexOf('/') + 1));
            if (p != null) _cache[pkey] = p;
            return p;
        }

        static Object ReadAsset(string file, Type kind)
        {
            if (kind == typeof(GameObject)) return PrefabLoader.Load(file);
            byte[] data = File.ReadAllBytes(file);
            if (kind == typeof(TextAsset)) return new TextAsset { _bytes = data };
            Texture2D t = new Texture2D();
            t.LoadImage(data);
            return t;
        }

        /// <summary>The files under Resources named path plus an extension (exact case first), prefabs first.</summary>
        static List<string> Files(string path)
        {
            List<string> r = new List<string>();
            string full = Path.Combine(EngineLoop.ResourcesPath, path);
            string dir = Path.GetDirectoryName(full), name = Path.GetFileName(full);
            if (!Directory.Exists(dir)) return r;
            foreach (string f in Directory.GetFiles(dir))
                if (Path.GetFileNameWithoutExtension(f) == name) r.Add(f);
            if (r.Count == 0)
                foreach (string f in Directory.GetFiles(dir))
                    if (string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase)) r.Add(f);
            r.Sort((a, b) =>
            {
                int pa = Path.GetExtension(a) == ".prefab" ? 0 : 1, pb = Path.GetExtension(b) == ".prefab" ? 0 : 1;
                return pa != pb ? pa.CompareTo(pb) : string.CompareOrdinal(a, b);
            });
            return r;
        }

        /// <summary>Every asset under a Resources folder (by Resources path), of the type.</summary>
        public static Object[] LoadAll(string path, Type type)
        {
            List<Object> l = new List<Object>();
            string dir = Path.Combine(EngineLoop.ResourcesPath, path.Replace('\\', '/').Trim('/'));
            if (!Directory.Exists(dir)) return l.ToArray();
            List<string> files = new List<string>(Directory.GetFiles(dir, "*", SearchOption.AllDirectories));
            files.Sort(string.CompareOrdinal);
            HashSet<string> seen = new HashSet<string>();
            foreach (string f in files)
            {
                string rel = Path.GetRelativePath(EngineLoop.ResourcesPath, f).Replace('\\', '/');
                rel = rel.Substring(0, rel.Length - Path.GetExtension(rel).Length);
                if (!seen.Add(rel)) continue;
                Object o = Load(rel, type ?? typeof(Object));
                if (o != null) l.Add(o);
            }
            return l.ToArray();
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation op = new AsyncOperation();
            op.Complete();
            return op;
        }

        /// <summary>A blank asset of the type (a texture for Texture), or null for types that have none.</summary>
        internal static Object Placeholder(Type type, string name)
        {
            if (type == typeof(Texture)) type = typeof(Texture2D);
            if (type.IsAbstract || type == typeof(Object) || typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject)) return null;
            Object o = (Object)Serializer.New(type);
            o.name = name;
            return o;
        }
    }

    /// <summary>A bundle named after its file: its assets are those under Resources/NAME/ (and Resources itself).</summary>
    public class AssetBundle : Object
    {
        internal string _bundle;
        bool _unloaded;

        internal AssetBundle(string bundleName) { _bundle = bundleName; name = bundleName; }

        string Resolve(string assetName, Type type)
        {
            string n = assetName.Replace('\\', '/');
            int a = n.IndexOf("Resources/", StringComparison.Ordinal);
            if (a >= 0) n = n.Substring(a + 10);
            if (Path.HasExtension(n)) n = n.Substring(0, n.Length - Path.GetExtension(n).Length);
            if (Resources.Load(_bundle + "/" + n, type) != null) return _bundle + "/" + n;
            return n;
        }

        public bool Contains(string assetName) { return !_unloaded && Resources.Load(Resolve(assetName, typeof(Object)), typeof(Object)) != null; }
        public Object Load(string assetName, Type type) { return _unloaded ? null : Resources.Load(Resolve(assetName, type), type); }
        public Object[] LoadAll() { return LoadAll(typeof(Object)); }
        public Object[] LoadAll(Type type) { return _unloaded ? new Object[0] : Resources.LoadAll(_bundle, type); }
        public void Unload(bool unloadAllLoadedObjects) { _unloaded = true; }
    }
}
