// Replacement for the Photon client library (ExitGames.Client.Photon): the client peer, its
// listener and the operation/event messages. A peer reaches a server stand-in registered in this
// process (PeerServer); everything sent travels as bytes through PhotonSerializer, and whatever
// arrives reaches the listener only inside Service(), on the caller's thread.
using System;
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    public enum ConnectionProtocol : byte { Tcp }

    public enum DebugLevel : byte { OFF, ERROR, WARNING, INFO, ALL }

    public enum PeerStateValue : byte { Disconnected, Connecting, Connected, Disconnecting }

    /// <summary>Turns a registered custom type into bytes.</summary>
    public delegate byte[] SerializeMethod(object customObject);

    /// <summary>Makes a registered custom type from its bytes.</summary>
    public delegate object DeserializeMethod(byte[] serializedCustomObject);

    public interface IPhotonPeerListener
    {
        void DebugReturn(DebugLevel level, string message);
        void OnOperationResponse(OperationResponse operationResponse);
        void OnStatusChanged(StatusCode statusCode);
        void OnEvent(EventData eventData);
    }

    public class OperationRequest
    {
        public byte OperationCode;
        public Dictionary<byte, object> Parameters;
    }

    public class OperationResponse
    {
        public byte OperationCode;
        public short ReturnCode;
        public string DebugMessage;
        public Dictionary<byte, object> Parameters;

        public override string ToString()
        {
            return "OperationResponse " + OperationCode + ": ReturnCode: " + ReturnCode + ".";
        }
    }

    public class EventData
    {
        public byte Code;
        public Dictionary<byte, object> Parameters;

        public override string ToString()
        {
            return "Event " + Code + ".";
        }
    }

    /// <summary>
    /// Client peer. Connect, OpCustom, EstablishEncryption and Disconnect only queue commands;
    /// Service() first dispatches what has arrived (status changes, responses, events) to the
    /// listener, then sends the queued commands to the server, whose answers arrive for the next
    /// Service() call, as a round trip does.
    /// </summary>
    public class PhotonPeer
    {
        private enum Kind { Connect, Disconnect, Encrypt, Message, Status }

        private struct Item
        {
            public Kind Kind;
            public StatusCode Status;
            public byte[] Data;
        }

        private readonly object _lock = new object();
        private readonly Queue<Item> _outgoing = new Queue<Item>();
        private readonly Queue<Item> _incoming = new Queue<Item>();
        private ServerPeer _remote;
        private string _appName;

        public PhotonPeer(IPhotonPeerListener listener, ConnectionProtocol protocolType)
        {
            Listener = listener;
            UsedProtocol = protocolType;
            DebugOut = DebugLevel.ERROR;
        }

        public IPhotonPeerListener Listener { get; private set; }
        public ConnectionProtocol UsedProtocol { get; private set; }
        public DebugLevel DebugOut { get; set; }
        public PeerStateValue PeerState { get; private set; }
        public string ServerAddress { get; private set; }
        public bool IsEncryptionAvailable { get; private set; }

        /// <summary>
        /// Registers a custom type for serialization. False when the type or the code is already
        /// registered.
        /// </summary>
        public static bool RegisterType(Type customType, byte code, SerializeMethod serializeMethod, DeserializeMethod constructor)
        {
            return PhotonSerializer.RegisterType(customType, code, serializeMethod, constructor);
        }

        /// <summary>
        /// Starts connecting to the server at the address ("host:port"). The outcome arrives in a
        /// later Service(): StatusCode.Connect, or StatusCode.ExceptionOnConnect when nothing
        /// listens there. False when the peer is not disconnected.
        /// </summary>
        public virtual bool Connect(string serverAddress, string applicationName)
        {
            lock (_lock)
            {
                if (PeerState != PeerStateValue.Disconnected)
                {
                    Report(DebugLevel.WARNING, "Connect() called while the peer is " + PeerState + ".");
                    return false;
                }
                if (string.IsNullOrEmpty(serverAddress))
                    return false;
                ServerAddress = serverAddress;
                _appName = applicationName;
                IsEncryptionAvailable = false;
                PeerState = PeerStateValue.Connecting;
                _incoming.Clear();
                _outgoing.Clear();
                _outgoing.Enqueue(new Item { Kind = Kind.Connect });
                return true;
            }
        }

        /// <summary>
        /// Closes the connection; what was still queued either way is dropped. StatusCode.Disconnect
        /// arrives in a later Service().
        /// </summary>
        public virtual void Disconnect()
        {
            lock (_lock)
            {
                if (PeerState == PeerStateValue.Disconnected || PeerState == PeerStateValue.Disconnecting)
                    return;
                PeerState = PeerStateValue.Disconnecting;
                _incoming.Clear();
                _outgoing.Clear();
                _outgoing.Enqueue(new Item { Kind = Kind.Disconnect });
            }
        }

        /// <summary>
        /// Asks for encryption on a connected peer; StatusCode.EncryptionEstablished arrives after
        /// the round trip. No cipher is run.
        /// </summary>
        public bool EstablishEncryption()
        {
            lock (_lock)
            {
                if (PeerState != PeerStateValue.Connected || IsEncryptionAvailable)
                    return false;
                _outgoing.Enqueue(new Item { Kind = Kind.Encrypt });
                return true;
            }
        }

        /// <summary>
        /// Serializes the request and queues it for sending. False when not connected, when
        /// encryption is asked for before it is established, or when a parameter cannot be
        /// serialized.
        /// </summary>
        public virtual bool OpCustom(OperationRequest operationRequest, bool sendReliable, byte channelId, bool encrypt)
        {
            if (operationRequest == null)
                return false;
            lock (_lock)
            {
                if (PeerState != PeerStateValue.Connected)
                {
                    Report(DebugLevel.ERROR, "Cannot send op " + operationRequest.OperationCode + ": not connected (" + PeerState + ").");
                    return false;
                }
                if (encrypt && !IsEncryptionAvailable)
                {
                    Report(DebugLevel.ERROR, "Cannot send op " + operationRequest.OperationCode + " encrypted: encryption is not established.");
                    return false;
                }
            }
            byte[] data;
            try
            {
                data = PhotonSerializer.SerializeRequest(operationRequest);
            }
            catch (Exception e)
            {
                Report(DebugLevel.ERROR, "Cannot serialize op " + operationRequest.OperationCode + ": " + e.Message);
                return false;
            }
            lock (_lock)
                _outgoing.Enqueue(new Item { Kind = Kind.Message, Data = data });
            return true;
        }

        /// <summary>Dispatches everything received, then sends everything queued.</summary>
        public virtual void Service()
        {
            while (DispatchIncomingCommands())
            {
            }
            while (SendOutgoingCommands())
            {
            }
        }

        /// <summary>Hands one received item to the listener. False when nothing was waiting.</summary>
        public virtual bool DispatchIncomingCommands()
        {
            Item item;
            lock (_lock)
            {
                if (_incoming.Count == 0)
                    return false;
                item = _incoming.Dequeue();
                if (item.Kind == Kind.Status)
                {
                    switch (item.Status)
                    {
                        case StatusCode.Connect:
                            PeerState = PeerStateValue.Connected;
                            break;
                        case StatusCode.EncryptionEstablished:
                            IsEncryptionAvailable = true;
                            break;
                        default:
                            PeerState = PeerStateValue.Disconnected;
                            IsEncryptionAvailable = false;
                            _remote = null;
                            _outgoing.Clear();
                            break;
                    }
                }
            }
            if (item.Kind == Kind.Status)
            {
                Listener.OnStatusChanged(item.Status);
                return true;
            }
            object message;
            try
            {
                message = PhotonSerializer.DeserializeMessage(item.Data);
            }
            catch (Exception e)
            {
                Report(DebugLevel.ERROR, "Cannot deserialize a received message: " + e.Message);
                return true;
            }
            var response = message as OperationResponse;
            if (response != null)
                Listener.OnOperationResponse(response);
            else if (message is EventData)
                Listener.OnEvent((EventData)message);
            return true;
        }

        /// <summary>Sends one queued command to the server. False when nothing was queued.</summary>
        public virtual bool SendOutgoingCommands()
        {
            Item item;
            ServerPeer remote;
            lock (_lock)
            {
                if (_outgoing.Count == 0)
                    return false;
                item = _outgoing.Dequeue();
                remote = _remote;
            }
            switch (item.Kind)
            {
                case Kind.Connect:
                    remote = PeerServer.Accept(ServerAddress, _appName, this);
                    lock (_lock)
                    {
                        if (remote == null)
                        {
                            _incoming.Enqueue(new Item { Kind = Kind.Status, Status = StatusCode.ExceptionOnConnect });
                        }
                        else
                        {
                            _remote = remote;
                            _incoming.Enqueue(new Item { Kind = Kind.Status, Status = StatusCode.Connect });
                        }
                    }
                    if (remote != null)
                        remote.Opened();
                    break;
                case Kind.Disconnect:
                    lock (_lock)
                    {
                        _remote = null;
                        _incoming.Clear();
                        _incoming.Enqueue(new Item { Kind = Kind.Status, Status = StatusCode.Disconnect });
                    }
                    if (remote != null)
                        remote.Closed();
                    break;
                case Kind.Encrypt:
                    if (remote != null && remote.Connected)
                        Receive(new Item { Kind = Kind.Status, Status = StatusCode.EncryptionEstablished });
                    break;
                case Kind.Message:
                    if (remote != null && remote.Connected)
                        remote.Deliver(item.Data);
                    break;
            }
            return true;
        }

        // Called by the server side.
        internal void Receive(byte[] data)
        {
            Receive(new Item { Kind = Kind.Message, Data = data });
        }

        internal void ClosedByServer(ServerPeer remote)
        {
            lock (_lock)
            {
                if (_remote != remote)
                    return;
                _remote = null;
                PeerState = PeerStateValue.Disconnecting;
                _outgoing.Clear();
                _incoming.Enqueue(new Item { Kind = Kind.Status, Status = StatusCode.Disconnect });
            }
        }

        private void Receive(Item item)
        {
            lock (_lock)
            {
                if (PeerState == PeerStateValue.Connected || PeerState == PeerStateValue.Connecting)
                    _incoming.Enqueue(item);
            }
        }

        private void Report(DebugLevel level, string message)
        {
            if (DebugOut >= level && Listener != null)
                Listener.DebugReturn(level, message);
        }
    }
}
