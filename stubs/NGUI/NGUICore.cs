// Replacement for NGUI: EventDelegate (callbacks kept in lists, run in order, by delegate or by
// target and method name), the NGUITools/NGUIMath helpers, NGUIText, Localization and UILocalize.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>A callback that is either a delegate or a method named on a target behaviour.</summary>
[Serializable]
public class EventDelegate
{
    public delegate void Callback();

    /// <summary>Target and method name, as an inspector (or a prefab) wires them.</summary>
    public MonoBehaviour target;
    public string methodName;
    /// <summary>Removed from its list after it has run once.</summary>
    public bool oneShot;

    private Callback mCallback;

    public EventDelegate() { }
    public EventDelegate(Callback call) { Set(call); }

    public bool isValid { get { return mCallback != null || (target != null && !string.IsNullOrEmpty(methodName)); } }

    public void Set(Callback call)
    {
        mCallback = call;
        target = call != null ? call.Target as MonoBehaviour : null;
        methodName = call != null ? call.Method.Name : null;
    }

    public void Set(MonoBehaviour target, string methodName)
    {
        mCallback = null;
        this.target = target;
        this.methodName = methodName;
    }

    /// <summary>Runs the callback; false when there is nothing valid to run.</summary>
    public bool Execute()
    {
        if (mCallback != null)
        {
            mCallback();
            return true;
        }
        if (target == null || string.IsNullOrEmpty(methodName)) return false;
        MethodInfo m = FindMethod(target.GetType(), methodName);
        if (m == null)
        {
            Debug.LogError("EventDelegate: " + target.GetType().Name + " has no method " + methodName + "()");
            return false;
        }
        try { m.Invoke(target, null); }
        catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        return true;
    }

    private static MethodInfo FindMethod(Type type, string name)
    {
        for (Type t = type; t != null; t = t.BaseType)
        {
            MethodInfo m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            if (m != null) return m;
        }
        return null;
    }

    public override bool Equals(object obj)
    {
        if (obj == null) return false;
        Callback cb = obj as Callback;
        if (cb != null) return mCallback != null ? mCallback.Equals(cb) : (target == (cb.Target as MonoBehaviour) && methodName == cb.Method.Name);
        EventDelegate d = obj as EventDelegate;
        if (d == null) return false;
        if (ReferenceEquals(d, this)) return true;
        if (mCallback != null || d.mCallback != null) return mCallback != null && mCallback.Equals(d.mCallback);
        return target == d.target && methodName == d.methodName;
    }

    public override int GetHashCode() { return methodName != null ? methodName.GetHashCode() : 0; }

    public override string ToString() { return (target != null ? target.GetType().Name + "." : "") + (methodName ?? "(none)"); }

    /// <summary>Runs every delegate of the list in order; one-shot ones are removed after running.</summary>
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null) return;
        for (int i = 0; i < list.Count;)
        {
            EventDelegate del = list[i];
            if (del == null) { list.RemoveAt(i); continue; }
            del.Execute();
            // The callback may have changed the list.
            if (i >= list.Count || list[i] != del) continue;
            if (del.oneShot) { list.RemoveAt(i); continue; }
            ++i;
        }
    }

    /// <summary>Adds the callback unless the list already holds it; returns the list's entry.</summary>
    public static EventDelegate Add(List<EventDelegate> list, Callback callback) { return Add(list, callback, false); }

    public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
    {
        if (list == null || callback == null) return null;
        foreach (EventDelegate d in list)
            if (d != null && d.Equals(callback)) return d;
        EventDelegate ed = new EventDelegate(callback);
        ed.oneShot = oneShot;
        list.Add(ed);
        return ed;
    }

    public static void Add(List<EventDelegate> list, EventDelegate ev)
    {
        if (list == null || ev == null || !ev.isValid) return;
        foreach (EventDelegate d in list)
            if (d != null && d.Equals(ev)) return;
        list.Add(ev);
    }

    public static bool Remove(List<EventDelegate> list, EventDelegate ev)
    {
        if (list == null || ev == null) return false;
        for (int i = 0; i < list.Count; ++i)
        {
            if (list[i] != null && list[i].Equals(ev)) { list.RemoveAt(i); return true; }
        }
        return false;
    }
}

/// <summary>Helpers on game objects.</summary>
public static class NGUITools
{
    /// <summary>The object's path from its root, names joined by '/', as GameObject.Find takes it.</summary>
    public static string GetHierarchy(GameObject obj)
    {
        if (obj == null) return "";
        string path = obj.name;
        for (Transform t = obj.transform.parent; t != null; t = t.parent)
            path = t.name + "/" + path;
        return path;
    }

    /// <summary>Sets the layer of the object and all its descendants.</summary>
    public static void SetLayer(GameObject go, int layer)
    {
        if (go == null) return;
        go.layer = layer;
        Transform t = go.transform;
        for (int i = 0; i < t.childCount; ++i)
            SetLayer(t.GetChild(i).gameObject, layer);
    }

    /// <summary>Instantiates the prefab under the parent, at the parent's origin, on its layer.</summary>
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = Object.Instantiate(prefab) as GameObject;
        if (go != null && parent != null)
        {
            Transform t = go.transform;
            t.SetParent(parent.transform, false);
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
            go.layer = parent.layer;
        }
        return go;
    }

    internal static T FindInParents<T>(Transform t) where T : Component
    {
        for (; t != null; t = t.parent)
        {
            T c = t.GetComponent<T>();
            if (c != null) return c;
        }
        return null;
    }
}

/// <summary>Geometry helpers.</summary>
public static class NGUIMath
{
    /// <summary>Bounds of the active widgets under t (t included), in t's local space.</summary>
    public static Bounds CalculateRelativeWidgetBounds(Transform t) { return CalculateRelativeWidgetBounds(t, t); }

    public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content)
    {
        bool any = false;
        Vector3 mn = Vector3.zero, mx = Vector3.zero;
        foreach (UIWidget w in content.GetComponentsInChildren<UIWidget>())
        {
            if (!w.enabled) continue;
            Vector4 r = w.drawingDimensions;
            Vector3[] corners = { new Vector3(r.x, r.y), new Vector3(r.x, r.w), new Vector3(r.z, r.w), new Vector3(r.z, r.y) };
            foreach (Vector3 c in corners)
            {
                Vector3 p = ToSpace(w.transform, relativeTo, c);
                if (!any) { mn = mx = p; any = true; }
                else { mn = Vector3.Min(mn, p); mx = Vector3.Max(mx, p); }
            }
        }
        Bounds b = new Bounds(Vector3.zero, Vector3.zero);
        if (any) b.SetMinMax(mn, mx);
        return b;
    }

    /// <summary>A point in from's local space, expressed in to's local space.</summary>
    internal static Vector3 ToSpace(Transform from, Transform to, Vector3 p)
    {
        if (from == to) return p;
        Vector3 world = from.TransformPoint(p);
        return to != null ? to.InverseTransformPoint(world) : world;
    }
}

/// <summary>Text settings shared by labels.</summary>
public static class NGUIText
{
    public enum Alignment { Automatic, Left, Center, Right, Justified }
}

/// <summary>The selected language; the game's texts come from its own tables.</summary>
public static class Localization
{
    public static string language { get; set; }
}

/// <summary>Marks a label as localized; ID names the system message entries code refers to.</summary>
public class UILocalize : MonoBehaviour
{
    /// <summary>Entries of the game's SystemMessage table.</summary>
    public static class ID
    {
        public const uint CONTENT_NOTICE_CONNECT_FAIL = 122;
        public const uint CONTENT_IS_CONTINUE_CONNECT = 123;
    }
}
