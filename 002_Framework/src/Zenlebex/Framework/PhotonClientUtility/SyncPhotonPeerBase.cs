using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Zenlebex.Framework.Logging;
using Zenlebex.Framework.SyncEntityFramework;

namespace Zenlebex.Framework.PhotonClientUtility
{
    /// <summary>
    /// Event codes under which a peer can receive sync messages; SetReceiveCode picks them.
    /// </summary>
    public enum ReceiveCode : byte
    {
        Receive1,
        Receive2,
        Receive3,
        Receive4,
        Receive5,
        Receive6,
        Receive7,
    }

    /// <summary>
    /// A Photon client peer that is also the sync peer of the view attached to it. Entity
    /// creations and RPCs go to the server as operations under the send codes and come back as
    /// events under the receive codes, with the parameters entity ID (0), then entity type (1) and
    /// props (2), or RPC ID (1) and args (2). Everything else the peer gets goes to the OnPeer
    /// handlers. Nothing arrives outside Update.
    /// </summary>
    public abstract class SyncPhotonPeerBase<TPeer> : IPhotonPeerListener, ISyncPeer<TPeer>
        where TPeer : SyncPhotonPeerBase<TPeer>
    {
        private const byte EntityIDKey = 0;
        private const byte EntityTypeKey = 1;
        private const byte PropsKey = 2;
        private const byte RPCIDKey = 1;
        private const byte ArgsKey = 2;

        private static byte[] _sendCodes;
        private static ReceiveCode[] _receiveCodes;

        private readonly bool _sendReliable;
        private readonly bool _encrypt;
        private Guid _sessionID;

        /// <summary>
        /// Sync messages are sent reliable or not, on the channel and encrypted or not as given.
        /// </summary>
        protected SyncPhotonPeerBase(ConnectionProtocol protocol, bool sendReliable, byte defaultChannelID, bool encrypt)
        {
            Peer = new PhotonPeer(this, protocol);
            _sendReliable = sendReliable;
            DefaultChannelID = defaultChannelID;
            _encrypt = encrypt;
        }

        public PhotonPeer Peer { get; private set; }

        public byte DefaultChannelID { get; private set; }

        public SyncViewBase<TPeer> View { get; set; }

        public bool IsConnected
        {
            get { return Peer.PeerState == PeerStateValue.Connected; }
        }

        /// <summary>
        /// The operation codes of the sync messages this peer type sends: the first for entity
        /// creations, the second for RPCs; the rest are reserved.
        /// </summary>
        protected static void SetSendCode(params byte[] codes)
        {
            _sendCodes = codes;
        }

        /// <summary>
        /// The event codes of the sync messages this peer type receives, in the order of
        /// SetSendCode.
        /// </summary>
        protected static void SetReceiveCode(params ReceiveCode[] codes)
        {
            _receiveCodes = codes;
        }

        public void SetSessionID(Guid sessionID)
        {
            _sessionID = sessionID;
        }

        /// <summary>
        /// Dispatches what has arrived and sends what is queued; call once a frame.
        /// </summary>
        public void Update()
        {
            Peer.Service();
        }

        public void Disconnect()
        {
            Peer.Disconnect();
        }

        public void SendCreateEntity(int entityID, byte entityType, Dictionary<byte, object> serializedProps)
        {
            Send(_sendCodes[0], new Dictionary<byte, object>
            {
                { EntityIDKey, entityID },
                { EntityTypeKey, entityType },
                { PropsKey, serializedProps },
            });
        }

        public void SendRPC(int entityID, int rpcID, object[] args)
        {
            Send(_sendCodes[1], new Dictionary<byte, object>
            {
                { EntityIDKey, entityID },
                { RPCIDKey, rpcID },
                { ArgsKey, args },
            });
        }

        private void Send(byte operationCode, Dictionary<byte, object> parameters)
        {
            var request = new OperationRequest { OperationCode = operationCode, Parameters = parameters };
            if (!Peer.OpCustom(request, _sendReliable, DefaultChannelID, _encrypt))
                CommonLogger.Warn("[SyncPhotonPeerBase.Send] sync operation " + operationCode + " not sent");
        }

        protected virtual void OnPeerStatusChanged(StatusCode statusCode)
        {
        }

        protected virtual void OnPeerDebugReturn(DebugLevel level, string message)
        {
        }

        protected virtual void OnPeerEvent(EventData eventData)
        {
        }

        protected virtual void OnPeerOperationResponse(OperationResponse operationResponse)
        {
        }

        void IPhotonPeerListener.OnStatusChanged(StatusCode statusCode)
        {
            OnPeerStatusChanged(statusCode);
        }

        void IPhotonPeerListener.DebugReturn(DebugLevel level, string message)
        {
            OnPeerDebugReturn(level, message);
        }

        void IPhotonPeerListener.OnOperationResponse(OperationResponse operationResponse)
        {
            OnPeerOperationResponse(operationResponse);
        }

        /// <summary>
        /// Hands a sync event to the view; an event under another code goes to OnPeerEvent.
        /// </summary>
        void IPhotonPeerListener.OnEvent(EventData eventData)
        {
            bool isCreate = eventData.Code == (byte)_receiveCodes[0];
            if (!isCreate && eventData.Code != (byte)_receiveCodes[1])
            {
                OnPeerEvent(eventData);
                return;
            }
            if (View == null)
            {
                CommonLogger.Warn("[SyncPhotonPeerBase.OnEvent] no view, sync event " + eventData.Code + " dropped");
                return;
            }
            Dictionary<byte, object> parameters = eventData.Parameters;
            int entityID = (int)parameters[EntityIDKey];
            if (isCreate)
                View.ReceiveCreateEntity((TPeer)this, entityID, (byte)parameters[EntityTypeKey], (Dictionary<byte, object>)parameters[PropsKey]);
            else
                View.ReceiveRPC(entityID, (int)parameters[RPCIDKey], (object[])parameters[ArgsKey]);
        }
    }
}
