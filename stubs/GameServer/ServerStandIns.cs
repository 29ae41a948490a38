// Stand-in for the game's servers: the login server, the game server and the chat/marquee web
// server, started in this process at the addresses of Resources/Config.xml.
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using ExitGames.Client.Photon;
using UnityEngine;
using Zenlebex.Sqs.Common;

namespace Zenlebex.GameServer
{
    public static class ServerStandIns
    {
        public static LoginServer Login { get; private set; }
        public static GameServer Game { get; private set; }
        public static WebServer Web { get; private set; }

        /// <summary>Reads the config and starts the three servers; a running set is stopped first.</summary>
        public static void Start()
        {
            Stop();
            var config = new Dictionary<string, string>();
            foreach (XElement e in XDocument.Load(Path.Combine(EngineLoop.ResourcesPath, "Config.xml")).Root.Elements())
                config[e.Name.LocalName] = e.Value.Trim();
            // The protocol types travel as bytes; registering twice is refused and harmless.
            CustomSerializeUtil.Instance.RegisterSerializeDataClient(PhotonPeer.RegisterType);

            Game = new GameServer("127.0.0.1:5060", "Game");
            Login = new LoginServer(System.Environment.GetEnvironmentVariable("SERVER_VERSION") ?? config["BundleVersion"], Game,
                config["ServerIP"] + ":" + config["Port"], config["SecondServerIP"] + ":" + config["SecondPort"]);
            Web = new WebServer("http://" + config["WebServerIP"] + "/");
            Game.Start();
            Login.Start();
            Web.Start();
        }

        public static void Stop()
        {
            if (Login != null) Login.Stop();
            if (Game != null) Game.Stop();
            if (Web != null) Web.Stop();
            Login = null;
            Game = null;
            Web = null;
        }
    }
}
