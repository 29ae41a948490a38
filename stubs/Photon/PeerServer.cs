// Replacement for the Photon client library (ExitGames.Client.Photon): the server side of the
// in-process connection. A server stand-in listens at an address; each PhotonPeer that connects
// there becomes a ServerPeer that receives the client's requests and sends responses and events.
using System;
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    /// <summary>The registry of servers listening in this process, by address ("host:port").</summary>
    public static class PeerServer
    {
        private static readonly Dictionary<string, Action<ServerPeer>> _listeners =
            new Dictionary<string, Action<ServerPeer>>(StringComparer.OrdinalIgnoreCase);
        private static readonly List<ServerPeer> _peers = new List<ServerPeer>();

        /// <summary>
        /// Listens at the address: onConnect gets each new connection before the client hears of
        /// it, to set its handlers. A later Listen at the same address replaces the earlier one.
        /// </summary>
        public static void Listen(string address, Action<ServerPeer> onConnect)
        {
            if (address == null || onConnect == null)
                throw new ArgumentNullException(address == null ? "address" : "onConnect");
            lock (_listeners)
                _listeners[address.Trim()] = onConnect;
        }

        /// <summary>Stops listening at the address and closes the connections made to it.</summary>
        public static void Stop(string address)
        {
            List<ServerPeer> closing = new List<ServerPeer>();
            lock (_listeners)
            {
                _listeners.Remove(address.Trim());
                foreach (var p in _peers)
                    if (string.Equals(p.Address, address.Trim(), StringComparison.OrdinalIgnoreCase))
                        closing.Add(p);
            }
            foreach (var p in closing)
                p.Disconnect();
        }

        internal static ServerPeer Accept(string address, string appName, PhotonPeer client)
        {
            Action<ServerPeer> onConnect;
            lock (_listeners)
            {
                if (address == null || !_listeners.TryGetValue(address.Trim(), out onConnect))
                    return null;
            }
            var peer = new ServerPeer(address.Trim(), appName, client);
            lock (_listeners)
                _peers.Add(peer);
            onConnect(peer);
            return peer;
        }

        internal static void Remove(ServerPeer peer)
        {
            lock (_listeners)
                _peers.Remove(peer);
        }
    }

    /// <summary>
    /// One client connection as the server sees it. Requests reach OnOperationRequest as the
    /// client's Service() sends them; responses and events go back as bytes and reach the client's
    /// listener in its next Service().
    /// </summary>
    public sealed class ServerPeer
    {
        private PhotonPeer _client;

        internal ServerPeer(string address, string applicationName, PhotonPeer client)
        {
            Address = address;
            ApplicationName = applicationName;
            _client = client;
        }

        public string Address { get; private set; }
        public string ApplicationName { get; private set; }
        public bool Connected { get; private set; }

        /// <summary>Called once the connection is open (after the onConnect of Listen).</summary>
        public Action OnConnected;

        /// <summary>Called with each request the client sends, deserialized from its bytes.</summary>
        public Action<OperationRequest> OnOperationRequest;

        /// <summary>Called once when the connection closes, from either side.</summary>
        public Action OnDisconnected;

        public bool SendOperationResponse(OperationResponse response)
        {
            return Send(PhotonSerializer.SerializeResponse(response));
        }

        public bool SendEvent(EventData eventData)
        {
            return Send(PhotonSerializer.SerializeEvent(eventData));
        }

        /// <summary>Closes the connection from the server side: the client gets StatusCode.Disconnect.</summary>
        public void Disconnect()
        {
            PhotonPeer client = _client;
            if (!Close())
                return;
            if (client != null)
                client.ClosedByServer(this);
        }

        private bool Send(byte[] data)
        {
            PhotonPeer client = _client;
            if (!Connected || client == null)
                return false;
            client.Receive(data);
            return true;
        }

        internal void Opened()
        {
            Connected = true;
            if (OnConnected != null)
                OnConnected();
        }

        internal void Deliver(byte[] data)
        {
            // A failure on the server side stays there, as it would on a remote machine: the
            // client just gets no answer.
            try
            {
                var request = (OperationRequest)PhotonSerializer.DeserializeMessage(data);
                if (Connected && OnOperationRequest != null)
                    OnOperationRequest(request);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("[PeerServer " + Address + "] request failed: " + e);
            }
        }

        internal void Closed()
        {
            Close();
        }

        private bool Close()
        {
            if (_client == null)
                return false;
            _client = null;
            bool wasOpen = Connected;
            Connected = false;
            PeerServer.Remove(this);
            if (wasOpen && OnDisconnected != null)
                OnDisconnected();
            return true;
        }
    }
}
