using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;

namespace Zenlebex.Tests
{
    /// <summary>
    /// The program started in process as the Launcher starts it. Each run loads the game, the
    /// stand-ins and the Launcher afresh, as a new start of the program would, so no static state
    /// carries over from another run; it keeps its own PlayerPrefs file. Commands go through the
    /// Launcher and the screen is read as its `screen` command shows it.
    /// </summary>
    public sealed class GameRun : IDisposable
    {
        public const string Login = "NGUIRoot/Camera1DesignerUIRootCenter/LoginCenter_Panel/";
        public const string Upper = "NGUIRoot/Camera1DesignerUIRootTop/LobbyUpperFunctionList_Panel/";

        static readonly string[] Fresh = { "Launcher", "Assembly-CSharp", "Stubs", "GameServer" };

        sealed class ProgramContext : AssemblyLoadContext
        {
            protected override Assembly Load(AssemblyName name)
            {
                return Fresh.Contains(name.Name) ? LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll")) : null;
            }
        }

        private readonly ProgramContext _context = new ProgramContext();
        private readonly object _launcher;
        public readonly StringWriter Output = new StringWriter();
        public readonly string PrefsPath;
        private readonly bool _ownPrefs;

        public GameRun(string prefs = null, Action<GameRun> beforeFirstFrame = null)
        {
            foreach (string name in Fresh) _context.LoadFromAssemblyName(new AssemblyName(name));
            _ownPrefs = prefs == null;
            PrefsPath = prefs ?? Path.Combine(Path.GetTempPath(), "zenlebex-" + Guid.NewGuid() + ".prefs");
            Set("UnityEngine.EngineLoop", "PlayerPrefsPath", PrefsPath);
            _launcher = Activator.CreateInstance(Type("Zenlebex.Launcher.GameLauncher"), Output);
            _launcher.GetType().GetMethod("Start").Invoke(_launcher, null);
            if (beforeFirstFrame != null) beforeFirstFrame(this);
            Call("UnityEngine.EngineLoop", "Run", Get("Zenlebex.Launcher.Program", "StartFrames"));
        }

        public Type Type(string name)
        {
            return _context.Assemblies.Select(a => a.GetType(name)).First(t => t != null);
        }

        /// <summary>A static field or property of the run's program, by type and member name.</summary>
        public object Get(string type, string member)
        {
            Type t = Type(type);
            FieldInfo f = t.GetField(member);
            return f != null ? f.GetValue(null) : t.GetProperty(member).GetValue(null);
        }

        public void Set(string type, string member, object value)
        {
            Type t = Type(type);
            FieldInfo f = t.GetField(member);
            if (f != null) f.SetValue(null, value); else t.GetProperty(member).SetValue(null, value);
        }

        public object Call(string type, string method, params object[] args)
        {
            return Type(type).GetMethods().First(m => m.Name == method && m.GetParameters().Length == args.Length).Invoke(null, args);
        }

        public string Screen()
        {
            return (string)Call("Zenlebex.Launcher.GameLauncher", "Screen");
        }

        /// <summary>Runs the commands and returns what the screen shows after them.</summary>
        public string Do(params string[] commands)
        {
            foreach (string command in commands) _launcher.GetType().GetMethod("Execute").Invoke(_launcher, new object[] { command });
            return Screen();
        }

        /// <summary>Touches the title screen and signs in as a guest with that name.</summary>
        public string GuestLogin(string name)
        {
            return Do("tap NGUIRoot", "frames 40", "click " + Login + "GuestBtn", "frames 60",
                "type " + Login + "AccountInput " + name, "click " + Login + "SignInBtn", "frames 300");
        }

        public void Dispose()
        {
            _launcher.GetType().GetMethod("Stop").Invoke(_launcher, null);
            if (_ownPrefs) File.Delete(PrefsPath);
        }
    }
}
