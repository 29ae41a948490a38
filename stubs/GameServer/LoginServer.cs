// Stand-in for the login server: answers the client's version check and logs an account in with a
// session for the game server (OpCode.CheckVersion, OpCode.Login).
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Protocol;

namespace Zenlebex.GameServer
{
    public class LoginServer
    {
        /// <summary>
        /// Answer to a wrong password or an account that may not be made: any code but Success and
        /// the bans makes the client show its "login failed" message (SystemMessage 2).
        /// </summary>
        public const short LoginFailed = 0;

        private readonly GameServer _game;
        private readonly string[] _addresses;

        public LoginServer(string expectedVersion, GameServer game, params string[] addresses)
        {
            ExpectedVersion = expectedVersion;
            _game = game;
            _addresses = addresses;
        }

        /// <summary>The version the client must have: SERVER_VERSION, or else the config's BundleVersion.</summary>
        public string ExpectedVersion { get; private set; }

        public void Start()
        {
            foreach (string a in _addresses)
                PeerServer.Listen(a, peer => peer.OnOperationRequest = r => OnRequest(peer, r));
        }

        public void Stop()
        {
            foreach (string a in _addresses)
                PeerServer.Stop(a);
        }

        private void OnRequest(ServerPeer peer, OperationRequest request)
        {
            var response = new OperationResponse { OperationCode = request.OperationCode, Parameters = new Dictionary<byte, object>() };
            switch ((OpCode)request.OperationCode)
            {
                case OpCode.CheckVersion:
                    // < 0: the client must update, > 0: it is newer than this server (go to the
                    // second one), 0: go on.
                    response.ReturnCode = (short)CompareVersions((string)request.Parameters[0], ExpectedVersion);
                    break;
                case OpCode.Login:
                    Player player = _game.LogIn((string)request.Parameters[0], (AccountType)(short)request.Parameters[1],
                        (string)request.Parameters[2], (string)request.Parameters[3]);
                    if (player == null)
                    {
                        response.ReturnCode = LoginFailed;
                        break;
                    }
                    response.ReturnCode = (short)LoginResponseContract.ResponseCode.Success;
                    response.Parameters[0] = _game.Address;
                    response.Parameters[1] = _game.ApplicationName;
                    response.Parameters[2] = _game.NewSession(player);
                    response.Parameters[3] = DateTime.Now.AddDays(1);
                    break;
                default:
                    return;
            }
            peer.SendOperationResponse(response);
        }

        /// <summary>Compares "1,0,0"-style versions part by part as numbers.</summary>
        public static int CompareVersions(string a, string b)
        {
            char[] sep = { ',', '.' };
            string[] x = (a ?? "").Split(sep), y = (b ?? "").Split(sep);
            for (int i = 0; i < Math.Max(x.Length, y.Length); i++)
            {
                int p, q;
                int.TryParse(i < x.Length ? x[i] : "0", out p);
                int.TryParse(i < y.Length ? y[i] : "0", out q);
                if (p != q)
                    return p < q ? -1 : 1;
            }
            return 0;
        }
    }
}
