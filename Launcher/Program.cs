using System;
using System.IO;
using UnityEngine;

namespace Zenlebex.Launcher
{
    /// <summary>
    /// dotnet run --project Launcher [-- [--debug] script-file]: starts the game, runs its first frames, then
    /// reads commands from the script file or standard input (click, type, drag, tap, nfc, frames,
    /// screen, quit).
    /// </summary>
    public static class Program
    {
        public const int StartFrames = 300;

        public static int Main(string[] args)
        {
            // --debug runs the program as a debug build (Debug.isDebugBuild), with the debug tools.
            EngineLoop.DebugBuild = Array.IndexOf(args, "--debug") >= 0;
            string script = Array.Find(args, a => a != "--debug");
            TextReader input = script != null ? new StreamReader(script) : Console.In;
            GameLauncher launcher = new GameLauncher(Console.Out);
            launcher.Start();
            EngineLoop.Run(StartFrames);
            string line;
            while ((line = input.ReadLine()) != null && launcher.Execute(line))
            {
            }
            launcher.Stop();
            return 0;
        }
    }
}
