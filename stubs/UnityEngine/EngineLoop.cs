// Stand-in for the Unity engine's player loop: not a Unity API but the handle the Launcher and the
// tests drive the engine stand-in with. Step() runs one frame; Reset() clears the scene; Click,
// Tap, Drag and Type act on objects named by their hierarchy path, through handlers that the UI
// kit's replacement may install.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class EngineLoop
    {
        /// <summary>Game time one frame lasts (seconds).</summary>
        public static float FrameTime = 1f / 30f;
        /// <summary>The Resources folder that Resources.Load reads.</summary>
        public static string ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
        /// <summary>The folder under which Application's data, persistent, cache and streaming paths lie.</summary>
        public static string DataPath = AppContext.BaseDirectory;
        static string _prefsPath;
        /// <summary>The file PlayerPrefs keeps its values in (default: PlayerPrefs.txt in persistentDataPath).</summary>
        public static string PlayerPrefsPath
        {
            get { return _prefsPath ?? Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); }
            set { _prefsPath = value; }
        }
        /// <summary>What Debug.isDebugBuild answers.</summary>
        public static bool DebugBuild;
        /// <summary>The name Application.loadedLevelName gives the first scene (level 0) until a scene is loaded.</summary>
        public static string FirstSceneName = "";
        /// <summary>The seed UnityEngine.Random starts from after Reset().</summary>
        public static int RandomSeed = 12345;

        /// <summary>Exceptions thrown by scripts (logged and swallowed, as the engine does).</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();
        public static event Action<Exception> ExceptionLogged;
        /// <summary>Addresses Application.OpenURL was asked to open.</summary>
        public static readonly List<string> OpenedUrls = new List<string>();

        /// <summary>Performs a click on an object; return true if handled (else a UI Button is pressed, or OnPress/OnClick messages are sent).</summary>
        public static Func<GameObject, bool> ClickHandler;
        /// <summary>Performs a tap on a world object; return true if handled (else a touch at its screen point is fed to Input).</summary>
        public static Func<GameObject, bool> TapHandler;
        /// <summary>Performs a drag by a screen delta; return true if handled (else an OnDrag message is sent).</summary>
        public static Func<GameObject, Vector2, bool> DragHandler;
        /// <summary>Types text into an object; return true if handled (nothing happens otherwise).</summary>
        public static Func<GameObject, string, bool> TypeHandler;

        static bool _quit, _quitSent;

        public static bool IsQuitRequested { get { return _quit; } }

        internal static void RequestQuit() { _quit = true; }

        public static void LogException(Exception e)
        {
            Exceptions.Add(e);
            Console.Error.WriteLine("Exception: " + e);
            Action<Exception> h = ExceptionLogged;
            if (h != null) h(e);
        }

        /// <summary>One frame: time, input, Start, FixedUpdate and triggers, Update, Invoke, coroutines,
        /// engine components, LateUpdate, OnGUI, end-of-frame coroutines, destroys, scene loads.</summary>
        public static void Step()
        {
            Time.Advance(FrameTime);
            Input.BeginFrame();
            Engine.RunPendingStarts();
            if (Time.timeScale > 0f)
            {
                Engine.RunUpdates(2);
                Physics.Step();
            }
            Engine.RunPendingStarts();
            Engine.RunUpdates(0);
            Engine.RunInvokes();
            Coroutines.Run(Coroutines.Phase.Update);
            foreach (Component c in Engine.Tickers.ToArray())
            {
                if (c._destroyed) continue;
                try { c.EngineTick(); }
                catch (Exception e) { LogException(e); }
            }
            Engine.RunUpdates(1);
            Engine.RunUpdates(3);
            Coroutines.Run(Coroutines.Phase.EndOfFrame);
            Engine.ProcessDestroys();
            Engine.ProcessLoads();
            Engine.ProcessDestroys();
            if (_quit && !_quitSent)
            {
                _quitSent = true;
                Engine.Broadcast("OnApplicationQuit", null);
            }
            Engine.Compact();
        }

        /// <summary>Runs up to that many frames, stopping early once Application.Quit was called; returns the frames run.</summary>
        public static int Run(int frames)
        {
            int n = 0;
            for (; n < frames && !_quit; n++) Step();
            return n;
        }

        /// <summary>A fresh start: no objects, time 0, seeded Random, no input, no quit; the next object made opens an empty scene.</summary>
        public static void Reset()
        {
            Engine.Clear();
            Time.Reset();
            UnityEngine.Random.seed = RandomSeed;
            Input.Reset();
            Resources.ClearCache();
            Screen._width = 1280;
            Screen._height = 720;
            _quit = _quitSent = false;
            Exceptions.Clear();
            OpenedUrls.Clear();
        }

        // ---- objects by path ----

        /// <summary>The object's hierarchy path, names joined by '/'.</summary>
        public static string PathOf(GameObject g)
        {
            string p = g.name;
            for (Transform t = g.transform.parent; t != null; t = t.parent) p = t.gameObject.name + "/" + p;
            return p;
        }

        /// <summary>An active object by hierarchy path ('/' or '\' between names), from a root object or else from any object.</summary>
        public static GameObject FindByPath(string path)
        {
            if (string.IsNullOrEmpty(path)) return null;
            string[] parts = path.Replace('\\', '/').Trim('/').Split('/');
            string rest = string.Join("/", parts, 1, parts.Length - 1);
            GameObject found = null;
            foreach (bool rootsOnly in new[] { true, false })
            {
                foreach (GameObject g in Engine.SceneObjects())
                {
                    if (g.name != parts[0] || (rootsOnly && g.transform._parent != null) || !g.activeInHierarchy) continue;
                    Transform t = rest.Length == 0 ? g.transform : g.transform.Find(rest);
                    if (t != null && t.gameObject.activeInHierarchy) { found = t.gameObject; break; }
                }
                if (found != null) break;
            }
            return found;
        }

        static GameObject Need(string path)
        {
            GameObject g = FindByPath(path);
            if (g == null) Console.Error.WriteLine("No active object at " + path);
            return g;
        }

        /// <summary>Clicks the object at the path now; false if there is none.</summary>
        public static bool Click(string path)
        {
            GameObject g = Need(path);
            if (g == null) return false;
            if (ClickHandler != null && ClickHandler(g)) return true;
            UnityEngine.UI.Button b = g.GetComponent<UnityEngine.UI.Button>();
            if (b != null) { b.Press(); return true; }
            g.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
            g.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
            g.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
            return true;
        }

        /// <summary>Taps the world object at the path: by default a touch at its screen point (main camera) over the next two frames.</summary>
        public static bool Tap(string path)
        {
            GameObject g = Need(path);
            if (g == null) return false;
            if (TapHandler != null && TapHandler(g)) return true;
            Camera cam = Camera.main;
            if (cam == null) return false;
            Collider c = g.GetComponent<Collider>();
            Vector3 s = cam.WorldToScreenPoint(c != null ? c.bounds.center : g.transform.position);
            QueueTouch(new Vector2(s.x, s.y));
            return true;
        }

        /// <summary>Drags the object by a screen delta (by default an OnDrag(Vector2) message).</summary>
        public static bool Drag(string path, Vector2 delta)
        {
            GameObject g = Need(path);
            if (g == null) return false;
            if (DragHandler != null && DragHandler(g, delta)) return true;
            g.SendMessage("OnDrag", delta, SendMessageOptions.DontRequireReceiver);
            return true;
        }

        /// <summary>Types text into the object through TypeHandler; false if none handles it.</summary>
        public static bool Type(string path, string text)
        {
            GameObject g = Need(path);
            return g != null && TypeHandler != null && TypeHandler(g, text);
        }

        // ---- device input ----

        /// <summary>A touch (and mouse button 0) at a screen point: pressed next frame, released the frame after.</summary>
        public static void QueueTouch(Vector2 screenPosition)
        {
            Input.Schedule(Time.frameCount + 1, () => Input.Press(screenPosition));
            Input.Schedule(Time.frameCount + 2, Input.Release);
        }
    }
}
