// Stand-in for the Unity engine's serialization (internal part): which fields Instantiate copies
// (public or [SerializeField] fields of serializable types; for the stand-ins' own components every
// field of a serializable type), how values are copied (object references inside the copied
// hierarchy point at the copies), and the blank values a loaded prefab gives unset fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Serializer
    {
        static readonly Dictionary<Type, FieldInfo[]> _fields = new Dictionary<Type, FieldInfo[]>();
        static readonly Assembly _stubs = typeof(Object).Assembly;

        static bool IsEngineBase(Type t)
        {
            return t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component) || t == typeof(Object) || t == typeof(object) || t == typeof(ValueType);
        }

        /// <summary>The fields of a component or [Serializable] type that the engine would serialize.</summary>
        internal static FieldInfo[] Fields(Type type)
        {
            FieldInfo[] r;
            if (_fields.TryGetValue(type, out r)) return r;
            List<FieldInfo> l = new List<FieldInfo>();
            for (Type t = type; t != null && !IsEngineBase(t); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    bool stub = t.Assembly == _stubs;
                    if (!f.IsPublic && !stub && f.GetCustomAttributes(typeof(SerializeField), true).Length == 0) continue;
                    if (f.Name.StartsWith("<", StringComparison.Ordinal) && !stub) continue;
                    if (IsSerializable(f.FieldType, 0)) l.Add(f);
                }
            r = l.ToArray();
            _fields[type] = r;
            return r;
        }

        internal static bool IsGameField(FieldInfo f) { return f.DeclaringType.Assembly != _stubs; }

        static bool IsSystem(Type t)
        {
            string n = t.Assembly.GetName().Name;
            return n == "System.Private.CoreLib" || n == "mscorlib" || n.StartsWith("System.", StringComparison.Ordinal) || n == "System" || n == "netstandard";
        }

        internal static bool IsSerializable(Type t, int depth)
        {
            if (depth > 1) return false;
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsPointer || t.IsInterface) return false;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType(), depth + 1);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0], depth + 1);
            if (t.Assembly == _stubs && (t.IsValueType || t == typeof(AnimationCurve))) return true;
            if (IsSystem(t) || t.IsAbstract || t.IsGenericTypeDefinition) return false;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        static Type ElementType(Type t)
        {
            if (t.IsArray) return t.GetElementType();
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return t.GetGenericArguments()[0];
            return null;
        }

        internal static object New(Type t)
        {
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                return Activator.CreateInstance(t, true);
            return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
        }

        internal static void CopyComponent(Component src, Component dst, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in Fields(src.GetType()))
                f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, map, 0));
        }

        /// <summary>A copy as the engine's serializer would make it: engine objects remapped, the rest by value.</summary>
        static object CopyValue(object v, Type declared, Dictionary<Object, Object> map, int depth)
        {
            // A null plain [Serializable] object is copied as null in this stub, whereas Unity's
            // serializer cannot store null for such a field and gives the copy a new instance of
            // the type instead.
            if (v == null) return null;
            Object o = v as Object;
            if (o != null) { Object m; return map.TryGetValue(o, out m) ? m : o; }
            Type t = v.GetType();
            if (t.IsValueType || t == typeof(string)) return v;
            if (t.IsArray)
            {
                Array a = (Array)v, r = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) r.SetValue(CopyValue(a.GetValue(i), t.GetElementType(), map, depth), i);
                return r;
            }
            Type et = ElementType(t);
            if (et != null)
            {
                IList src = (IList)v, r = (IList)Activator.CreateInstance(t);
                foreach (object e in src) r.Add(CopyValue(e, et, map, depth));
                return r;
            }
            if (t == typeof(AnimationCurve)) return new AnimationCurve(((AnimationCurve)v).keys);
            // This stub stops nesting plain serializable objects at seven levels and gives null
            // beyond that, whereas Unity's serializer goes down to its own depth limit of ten
            // levels.
            if (depth >= 7 || !IsSerializable(t, 0)) return null;
            object n = New(t);
            foreach (FieldInfo f in Fields(t)) f.SetValue(n, CopyValue(f.GetValue(v), f.FieldType, map, depth + 1));
            return n;
        }

        // ---- blanks for a loaded prefab ----

        /// <summary>
        /// Gives the unset serialized fields of the game's scripts on a prefab the values a loaded
        /// scene would have: "" for text, empty arrays and lists, new [Serializable] objects, and for
        /// engine object types a blank: a child object named after the field carrying that component,
        /// or a blank asset. Fields listed in keepNull stay null.
        /// </summary>
        internal static void FillBlanks(Component c, HashSet<string> keepNull, List<Type> chain)
        {
            foreach (FieldInfo f in Fields(c.GetType()))
            {
                if (!IsGameField(f) || f.GetValue(c) != null) continue;
                if (keepNull != null && keepNull.Contains(c.GetInstanceID() + ":" + f.Name)) continue;
                object v = Blank(f.FieldType, f.Name, c, chain, 0);
                if (v != null) f.SetValue(c, v);
            }
        }

        static object Blank(Type t, string name, Component owner, List<Type> chain, int depth)
        {
            if (t == typeof(string)) return "";
            if (t.IsArray || ElementType(t) != null) return New(t);
            // In Unity, an unassigned engine object reference on a loaded prefab stays null. Here
            // a GameObject or component field instead gets a newly built child object, and the
            // next branch gives any other engine asset type a placeholder asset.
            if (typeof(GameObject) == t || typeof(Component).IsAssignableFrom(t)) return BlankObject(t, name, owner, chain);
            if (typeof(Object).IsAssignableFrom(t)) return Resources.Placeholder(t, name);
            if (t.IsValueType || depth >= 7) return null;
            object n = New(t);
            foreach (FieldInfo f in Fields(t))
                if (f.GetValue(n) == null && !typeof(Object).IsAssignableFrom(f.FieldType))
                    f.SetValue(n, Blank(f.FieldType, f.Name, owner, chain, depth + 1));
            return n;
        }

        static object BlankObject(Type t, string name, Component owner, List<Type> chain)
        {
            Type ct = t;
            if (t == typeof(GameObject) || t == typeof(Transform)) ct = null;
            else if (t == typeof(Collider)) ct = typeof(BoxCollider);
            else if (t == typeof(Renderer)) ct = typeof(MeshRenderer);
            else if (t.IsAbstract) return null;
            if (chain.Count >= 3 || (ct != null && chain.Contains(ct))) return null;
            GameObject g = new GameObject(name, true);
            g._isAsset = owner._gameObject._isAsset;
            g._building = owner._gameObject._building;
            g.layer = owner._gameObject.layer;
            g._transform._parent = owner.transform;
            owner.transform._children.Add(g._transform);
            if (ct == null) return t == typeof(GameObject) ? (object)g : g._transform;
            Engine.AddComponent(g, ct);
            List<Type> next = new List<Type>(chain);
            next.Add(ct);
            foreach (Component c in g._components.ToArray()) if (!(c is Transform)) FillBlanks(c, null, next);
            return g.GetComponent(t);
        }
    }
}
