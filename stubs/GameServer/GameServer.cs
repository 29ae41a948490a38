// Stand-in for the game server: authenticates the session the login server handed out
// (OpCode.AuthSession), then runs the server side of the player's lobby agent over the entity sync,
// mirroring the client's SyncPhotonPeerBase: creations and RPCs come as operations 0 and 1 and go
// back as events 0 and 1, with entity ID (0), then type (1) and props (2) or RPC ID (1) and args (2).
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using ExitGames.Client.Photon;
using Zenlebex.Framework.SyncEntityFramework;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Protocol;

namespace Zenlebex.GameServer
{
    /// <summary>An account: how it logs in and its player record.</summary>
    public class Player
    {
        public string Account;
        public string Password;
        public PlayerRecord Record;
        /// <summary>The agent of its open connection, or null.</summary>
        public ServerLobbyAgent Agent;
    }

    public class GameServer
    {
        /// <summary>Type of the lobby agent entity (the client's EntityType.ServerPlayer).</summary>
        public const byte ServerPlayer = 0;

        private readonly Dictionary<string, Player> _players = new Dictionary<string, Player>();
        private readonly Dictionary<Guid, Player> _sessions = new Dictionary<Guid, Player>();
        private ulong _nextMemberID = 10001;

        public GameServer(string address, string applicationName)
        {
            Address = address;
            ApplicationName = applicationName;
            DataPath = Path.Combine(AppContext.BaseDirectory, "PlayerRecord.xml");
            // Accounts that exist before anyone logs in (the back-door account+password logins).
            foreach (XElement a in XDocument.Load(DataPath).Root.Elements("Account"))
                Add(a.Attribute("Name").Value, (AccountType)Enum.Parse(typeof(AccountType), a.Attribute("Type").Value),
                    a.Attribute("Password").Value, a.Attribute("Nickname").Value);
        }

        public string Address { get; private set; }
        public string ApplicationName { get; private set; }
        /// <summary>The data file every new account's record is seeded from.</summary>
        public string DataPath { get; private set; }

        public IEnumerable<Player> Players { get { return _players.Values; } }

        public void Start()
        {
            PeerServer.Listen(Address, peer => new ServerGamePeer(this, peer));
        }

        public void Stop()
        {
            PeerServer.Stop(Address);
        }

        /// <summary>
        /// The account, made on its first login unless it logs in by account+password (those exist
        /// beforehand); null for a wrong password or an account that may not be made.
        /// </summary>
        public Player LogIn(string account, AccountType type, string password, string nickname)
        {
            Player p;
            if (_players.TryGetValue(type + ":" + account, out p))
                return (p.Password ?? "") == (password ?? "") ? p : null;
            if (type == AccountType.OnlyPassword || string.IsNullOrEmpty(account))
                return null;
            return Add(account, type, password, nickname);
        }

        public Player FindSession(Guid session)
        {
            Player p;
            return _sessions.TryGetValue(session, out p) ? p : null;
        }

        public Guid NewSession(Player player)
        {
            Guid session = Guid.NewGuid();
            _sessions[session] = player;
            return session;
        }

        /// <summary>Applies an edit to every logged-in player's record and resends their agents.</summary>
        public void Edit(Action<PlayerRecord> edit)
        {
            foreach (Player p in _players.Values)
            {
                if (p.Agent == null)
                    continue;
                edit(p.Record);
                p.Agent.SendProps();
            }
        }

        /// <summary>Sets the gold (prop GamePoint) of every logged-in player; the client sees it change.</summary>
        public void SetGamePoint(ulong gamePoint)
        {
            Edit(r => r.GamePoint = gamePoint);
        }

        private Player Add(string account, AccountType type, string password, string nickname)
        {
            var p = new Player { Account = account, Password = password };
            p.Record = PlayerRecord.Load(DataPath, _nextMemberID++, nickname);
            p.Record.Bound.Add(type + ":" + account);
            _players[type + ":" + account] = p;
            return p;
        }
    }

    /// <summary>One client connection: the sync peer of the view holding that player's agent.</summary>
    public sealed class ServerGamePeer : ISyncPeer<ServerGamePeer>
    {
        private readonly GameServer _server;
        private readonly ServerPeer _peer;
        private readonly ServerLobbyView _view = new ServerLobbyView();
        private Player _player;
        private ServerLobbyAgent _agent;

        public ServerGamePeer(GameServer server, ServerPeer peer)
        {
            _server = server;
            _peer = peer;
            peer.OnOperationRequest = OnRequest;
            peer.OnDisconnected = () =>
            {
                if (_player != null && _player.Agent == _agent)
                    _player.Agent = null;
            };
        }

        public SyncViewBase<ServerGamePeer> View { get; set; }

        private void OnRequest(OperationRequest request)
        {
            Dictionary<byte, object> p = request.Parameters;
            if (request.OperationCode == (byte)OpCode.AuthSession)
            {
                Player player = _server.FindSession((Guid)p[1]);
                bool ok = player != null && player.Account == (string)p[0];
                // Any code but Success (0) and ServerShutdown (1) refuses the session.
                _peer.SendOperationResponse(new OperationResponse { OperationCode = request.OperationCode, ReturnCode = (short)(ok ? 0 : 2) });
                if (ok && _player == null)
                {
                    _player = player;
                    _agent = (ServerLobbyAgent)_view.CreateEntity(GameServer.ServerPlayer, player.Record);
                    player.Agent = _agent;
                    _view.AttachPeer(this);
                }
            }
            else if (request.OperationCode == 1 && View != null)
            {
                View.ReceiveRPC((int)p[0], (int)p[1], (object[])p[2]);
                _view.Update();
            }
        }

        public void SendCreateEntity(int entityID, byte entityType, Dictionary<byte, object> serializedProps)
        {
            _peer.SendEvent(new EventData { Code = 0, Parameters = new Dictionary<byte, object>
            {
                { 0, entityID }, { 1, entityType }, { 2, ServerLobbyAgent.ToWire(serializedProps) },
            } });
        }

        public void SendRPC(int entityID, int rpcID, object[] args)
        {
            _peer.SendEvent(new EventData { Code = 1, Parameters = new Dictionary<byte, object>
            {
                { 0, entityID }, { 1, rpcID }, { 2, args },
            } });
        }
    }

    /// <summary>A connection's entities; only the server makes them.</summary>
    public sealed class ServerLobbyView : SyncViewBase<ServerGamePeer>
    {
        public ServerLobbyView() : base(1) { }

        protected override SyncEntityBase<ServerGamePeer> OnCreateEntityFromView(int entityID, byte entityType, object state)
        {
            return new ServerLobbyAgent(entityID, entityType, (PlayerRecord)state, this);
        }

        protected override SyncEntityBase<ServerGamePeer> OnCreateEntityFromPeer(ServerGamePeer peer, int entityID, byte entityType, Dictionary<byte, object> serializedProps)
        {
            return null;
        }

        public void Update()
        {
            UpdateTree();
        }
    }
}
