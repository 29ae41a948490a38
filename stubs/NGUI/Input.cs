// Replacement for NGUI: the event path (UICamera, UIEventListener). A touch on a UI object sends
// OnPress/OnClick/OnDrag... to the object's components through the engine's SendMessage; the
// Launcher and tests deliver them with UICamera.Click, Drag and Type on an object found by path.
using System.Collections.Generic;
using UnityEngine;

/// <summary>Sits on a UI camera and hands touches on UI objects to their handlers.</summary>
public class UICamera : MonoBehaviour
{
    /// <summary>State of one touch (id 0 is the mouse or first finger).</summary>
    public class MouseOrTouch
    {
        public Vector2 pos;
    }

    private static readonly List<UICamera> cameras = new List<UICamera>();
    private static readonly Dictionary<int, MouseOrTouch> touches = new Dictionary<int, MouseOrTouch>();

    /// <summary>The last UI object hit by a touch.</summary>
    public static RaycastHit lastHit;
    /// <summary>Camera of the UI that events go through.</summary>
    public static Camera currentCamera;

    public bool useMouse = true;
    public bool useTouch = true;
    public bool useKeyboard = true;
    public bool useController = true;

    /// <summary>The first active UI camera; its use* flags switch input on and off.</summary>
    public static UICamera eventHandler
    {
        get
        {
            foreach (UICamera c in cameras)
                if (c != null && c.enabled && c.gameObject.activeInHierarchy) return c;
            return null;
        }
    }

    public static MouseOrTouch GetTouch(int id)
    {
        MouseOrTouch t;
        if (!touches.TryGetValue(id, out t)) touches[id] = t = new MouseOrTouch();
        return t;
    }

    protected virtual void Awake()
    {
        cameras.RemoveAll(c => c == null);
        cameras.Add(this);
        if (currentCamera == null) currentCamera = GetComponent<Camera>();
        // The engine's click, drag and type commands come through here once a UI camera exists
        // (engine UI buttons are left to the engine).
        if (EngineLoop.ClickHandler == null) EngineLoop.ClickHandler = g => g.GetComponent<UnityEngine.UI.Button>() == null && Report(Click(g), "click", g);
        if (EngineLoop.DragHandler == null) EngineLoop.DragHandler = (g, d) => Report(Drag(g, d), "drag", g);
        if (EngineLoop.TypeHandler == null) EngineLoop.TypeHandler = (g, s) => Report(Type(g, s), "type into", g);
    }

    private static bool Report(bool done, string what, GameObject go)
    {
        if (!done) Debug.LogWarning("UI input did not " + what + " " + NGUITools.GetHierarchy(go) + " (inactive, no input field, or input switched off)");
        return true;
    }

    protected virtual void OnDestroy()
    {
        cameras.Remove(this);
        Camera mine = GetComponent<Camera>();
        if (currentCamera == null || currentCamera == mine)
        {
            currentCamera = null;
            foreach (UICamera c in cameras)
                if (c != null && (currentCamera = c.GetComponent<Camera>()) != null) break;
        }
    }

    /// <summary>Follows the engine's pointer, as the touch position; a touch of the world clears lastHit.</summary>
    protected virtual void Update()
    {
        if (eventHandler != this) return;
        if (Input.GetMouseButtonDown(0)) lastHit = new RaycastHit();
        MouseOrTouch t = GetTouch(0);
        t.pos = Input.touchCount > 0 ? Input.GetTouch(0).position : (Vector2)Input.mousePosition;
    }

    /// <summary>Sends the event to the object's components, if the object is active.</summary>
    public static void Notify(GameObject go, string funcName, object obj)
    {
        if (go != null && go.activeInHierarchy)
            go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
    }

    private static bool Touch(GameObject go)
    {
        if (go == null || !go.activeInHierarchy) return false;
        UICamera h = eventHandler;
        if (h != null && !h.useMouse && !h.useTouch) return false;
        lastHit = new RaycastHit();
        Collider col = go.GetComponent<Collider>();
        if (col != null) lastHit.collider = col;
        return true;
    }

    /// <summary>A tap on the object: press, release, click. False when it takes no input now.</summary>
    public static bool Click(GameObject go)
    {
        if (!Touch(go)) return false;
        Notify(go, "OnPress", true);
        Notify(go, "OnPress", false);
        Notify(go, "OnClick", null);
        return true;
    }

    /// <summary>A press on the object moved by delta (UI units), then released.</summary>
    public static bool Drag(GameObject go, Vector2 delta)
    {
        if (!Touch(go)) return false;
        Notify(go, "OnPress", true);
        Notify(go, "OnDragStart", null);
        Notify(go, "OnDrag", delta);
        Notify(go, "OnDragEnd", null);
        Notify(go, "OnPress", false);
        return true;
    }

    /// <summary>Types text into the UIInput on the object (or above it), replacing its value.</summary>
    public static bool Type(GameObject go, string text)
    {
        UIInput input = go != null ? NGUITools.FindInParents<UIInput>(go.transform) : null;
        if (input == null || !Touch(go)) return false;
        Notify(go, "OnSelect", true);
        input.value = text;
        Notify(go, "OnSelect", false);
        return true;
    }
}

/// <summary>Turns the events an object receives into delegates other code subscribes to.</summary>
public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);
    public delegate void VectorDelegate(GameObject go, Vector2 delta);

    public VoidDelegate onClick;
    public VectorDelegate onDrag;

    protected virtual void OnClick() { if (onClick != null) onClick(gameObject); }
    protected virtual void OnDrag(Vector2 delta) { if (onDrag != null) onDrag(gameObject, delta); }

    /// <summary>The object's listener, added when it has none.</summary>
    public static UIEventListener Get(GameObject go)
    {
        UIEventListener listener = go.GetComponent<UIEventListener>();
        if (listener == null) listener = go.AddComponent<UIEventListener>();
        return listener;
    }
}
