using System.Collections.Generic;

namespace Zenlebex.Framework.SyncEntityFramework
{
    /// <summary>
    /// Sync entity typed by its own class, its peer and its view.
    /// </summary>
    public abstract class SyncEntityBase<TSelf, TPeer, TView> : SyncEntityBase<TPeer>
        where TSelf : SyncEntityBase<TSelf, TPeer, TView>
        where TPeer : class, ISyncPeer<TPeer>
        where TView : SyncViewBase<TPeer>
    {
        protected SyncEntityBase(int entityID, byte entityType, Dictionary<byte, object> serializedProps)
            : base(entityID, entityType, serializedProps)
        {
        }
    }
}
