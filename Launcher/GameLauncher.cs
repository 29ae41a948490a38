using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using Zenlebex.GameServer;

namespace Zenlebex.Launcher
{
    /// <summary>
    /// Does the engine's part with the first scene: starts the server stand-ins, builds the first
    /// scene's objects, then runs frames and carries out the commands a player would give.
    /// </summary>
    public class GameLauncher
    {
        /// <summary>Frames a command lets pass after acting, so the game can answer it.</summary>
        public const int FramesAfterInput = 10;

        private readonly TextWriter _output;

        public GameLauncher(TextWriter output)
        {
            _output = output;
        }

        /// <summary>
        /// Starts the servers and the first scene: "GameSystem" with LMOGameSystem, its config
        /// TextAsset, its canvas and event-system objects, filled before Awake as a scene load does.
        /// </summary>
        public void Start()
        {
            EngineLoop.Reset();
            ServerStandIns.Start();
            NFCIntegration.Register();
            GameObject canvas = new GameObject("Canvas");
            GameObject eventSystem = new GameObject("EventSystem");
            GameObject system = new GameObject("GameSystem");
            system.SetActive(false);
            LMOGameSystem gameSystem = system.AddComponent<LMOGameSystem>();
            gameSystem.textAsset = Resources.Load<TextAsset>("Config");
            SetField(gameSystem, "_canvas", canvas);
            SetField(gameSystem, "_eventSystem", eventSystem);
            system.SetActive(true);
        }

        public void Stop()
        {
            ServerStandIns.Stop();
        }

        private static void SetField(object target, string name, object value)
        {
            Type type = target.GetType();
            FieldInfo field = null;
            for (; field == null && type != null; type = type.BaseType)
            {
                field = type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }
            field.SetValue(target, value);
        }

        /// <summary>
        /// Carries out one command line; returns false once the run should end.
        /// </summary>
        public bool Execute(string line)
        {
            string[] words = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#"))
            {
                return true;
            }
            bool done = true;
            switch (words[0])
            {
                case "frames":
                    EngineLoop.Run(int.Parse(words[1]));
                    return !EngineLoop.IsQuitRequested;
                case "screen":
                    _output.Write(Screen());
                    return true;
                case "quit":
                    return false;
                case "click":
                    done = EngineLoop.Click(Rest(line));
                    break;
                case "tap":
                    done = EngineLoop.Tap(Rest(line));
                    break;
                case "type":
                    done = EngineLoop.Type(words[1], words.Length > 2 ? words[2] : string.Empty);
                    break;
                case "drag":
                    string[] drag = line.Trim().Split(' ');
                    done = EngineLoop.Drag(drag[1], new Vector2(float.Parse(drag[2]), float.Parse(drag[3])));
                    break;
                case "nfc":
                    if (words.Length > 1) NFCIntegration.Instance.Present(words[1]); else NFCIntegration.Instance.TakeOff();
                    break;
                default:
                    _output.WriteLine("unknown command: " + words[0]);
                    return true;
            }
            if (!done)
            {
                _output.WriteLine("nothing at " + Rest(line));
            }
            EngineLoop.Run(FramesAfterInput);
            return !EngineLoop.IsQuitRequested;
        }

        private static string Rest(string line)
        {
            string trimmed = line.Trim();
            int space = trimmed.IndexOf(' ');
            return space < 0 ? string.Empty : trimmed.Substring(space + 1).Trim();
        }

        /// <summary>
        /// The active panels, each with its labels' texts, sprites and buttons, by hierarchy path, then
        /// the texts and buttons of the engine's UI.
        /// </summary>
        public static string Screen()
        {
            StringBuilder text = new StringBuilder();
            foreach (UIPanel panel in UIPanel.list.Where(p => p != null && p.gameObject.activeInHierarchy).OrderBy(p => p.depth))
            {
                text.AppendLine("panel " + EngineLoop.PathOf(panel.gameObject));
                Describe(panel.transform, text, true);
            }
            // The engine's own UI (the update window) shows beside the panels.
            foreach (UnityEngine.UI.Text label in UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Text>())
            {
                text.AppendLine("  text " + EngineLoop.PathOf(label.gameObject) + ": " + label.text);
            }
            foreach (UnityEngine.UI.Button button in UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Button>())
            {
                text.AppendLine("  button " + EngineLoop.PathOf(button.gameObject));
            }
            return text.ToString();
        }

        private static void Describe(Transform node, StringBuilder text, bool isPanel)
        {
            if (!node.gameObject.activeInHierarchy || (!isPanel && node.GetComponent<UIPanel>() != null))
            {
                return;
            }
            string path = EngineLoop.PathOf(node.gameObject);
            UILabel label = node.GetComponent<UILabel>();
            if (label != null && label.enabled)
            {
                text.AppendLine("  label " + path + ": " + label.text);
            }
            UISprite sprite = node.GetComponent<UISprite>();
            if (sprite != null && sprite.enabled)
            {
                text.AppendLine("  sprite " + path + ": " + sprite.spriteName);
            }
            if (node.GetComponent<Collider>() != null || node.GetComponent<UIEventListener>() != null)
            {
                text.AppendLine("  button " + path);
            }
            for (int i = 0; i < node.childCount; i++)
            {
                Describe(node.GetChild(i), text, false);
            }
        }
    }
}
