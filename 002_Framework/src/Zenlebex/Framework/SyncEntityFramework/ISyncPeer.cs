using System.Collections.Generic;

namespace Zenlebex.Framework.SyncEntityFramework
{
    /// <summary>
    /// A connection that carries entity creations and RPCs to the view on its other end. The view
    /// that attaches the peer sets View; the peer hands what it receives to that view's
    /// ReceiveCreateEntity and ReceiveRPC.
    /// </summary>
    public interface ISyncPeer<TPeer> where TPeer : class, ISyncPeer<TPeer>
    {
        SyncViewBase<TPeer> View { get; set; }

        void SendCreateEntity(int entityID, byte entityType, Dictionary<byte, object> serializedProps);

        void SendRPC(int entityID, int rpcID, object[] args);
    }
}
