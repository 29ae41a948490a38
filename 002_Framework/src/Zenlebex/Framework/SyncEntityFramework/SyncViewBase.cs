using System;
using System.Collections.Generic;
using Zenlebex.Framework.Logging;

namespace Zenlebex.Framework.SyncEntityFramework
{
    /// <summary>
    /// One side's set of sync entities, joined through its attached peers to the views on the
    /// other ends. What the peers receive is queued and handled in UpdateTree.
    /// </summary>
    public abstract class SyncViewBase<TPeer> where TPeer : class, ISyncPeer<TPeer>
    {
        private readonly Dictionary<int, SyncEntityBase<TPeer>> _entities = new Dictionary<int, SyncEntityBase<TPeer>>();
        private readonly List<TPeer> _peers = new List<TPeer>();
        private readonly Queue<Action> _received = new Queue<Action>();
        private int _nextEntityID;

        /// <summary>
        /// Entities this view creates get IDs counting up from firstEntityID.
        /// </summary>
        protected SyncViewBase(int firstEntityID)
        {
            _nextEntityID = firstEntityID;
        }

        /// <summary>
        /// Builds the entity for CreateEntity, or returns null to create none.
        /// </summary>
        protected abstract SyncEntityBase<TPeer> OnCreateEntityFromView(int entityID, byte entityType, object state);

        /// <summary>
        /// Called for each entity a peer delivers, also for an ID the view already holds. A
        /// returned entity is added under its ID; null adds nothing.
        /// </summary>
        protected abstract SyncEntityBase<TPeer> OnCreateEntityFromPeer(TPeer peer, int entityID, byte entityType, Dictionary<byte, object> serializedProps);

        protected virtual void OnPeerAttached(TPeer peer)
        {
        }

        protected virtual void OnPeerDetached(TPeer peer)
        {
        }

        /// <summary>
        /// Creates an entity under the next ID, adds it and sends it to every peer.
        /// </summary>
        public SyncEntityBase<TPeer> CreateEntity(byte entityType, object state)
        {
            var entity = OnCreateEntityFromView(_nextEntityID++, entityType, state);
            if (entity != null)
            {
                AddEntity(entity);
                SendEntity(entity);
            }
            return entity;
        }

        /// <summary>
        /// Sends the entity's ID, type and current props to every peer.
        /// </summary>
        public void SendEntity(SyncEntityBase<TPeer> entity)
        {
            foreach (var peer in _peers)
                peer.SendCreateEntity(entity.EntityID, entity.EntityTypeID, entity.SerializeProps());
        }

        /// <summary>
        /// Joins the peer to this view and sends it the entities the view holds.
        /// </summary>
        public void AttachPeer(TPeer peer)
        {
            if (_peers.Contains(peer))
                return;
            _peers.Add(peer);
            peer.View = this;
            OnPeerAttached(peer);
            foreach (var entity in _entities.Values)
                peer.SendCreateEntity(entity.EntityID, entity.EntityTypeID, entity.SerializeProps());
        }

        /// <summary>
        /// Queues an entity a peer received for OnCreateEntityFromPeer.
        /// </summary>
        public void ReceiveCreateEntity(TPeer peer, int entityID, byte entityType, Dictionary<byte, object> serializedProps)
        {
            _received.Enqueue(() =>
            {
                var entity = OnCreateEntityFromPeer(peer, entityID, entityType, serializedProps);
                if (entity != null)
                    AddEntity(entity);
            });
        }

        /// <summary>
        /// Queues an RPC a peer received for the entity of entityID.
        /// </summary>
        public void ReceiveRPC(int entityID, int rpcID, object[] args)
        {
            _received.Enqueue(() =>
            {
                SyncEntityBase<TPeer> entity;
                if (_entities.TryGetValue(entityID, out entity))
                    entity.InvokeRPC(rpcID, args);
                else
                    CommonLogger.Warn("[SyncViewBase.ReceiveRPC] no entity " + entityID + " for RPC " + rpcID);
            });
        }

        /// <summary>
        /// Handles what the peers delivered since the last call, in arrival order.
        /// </summary>
        protected void UpdateTree()
        {
            while (_received.Count > 0)
                _received.Dequeue()();
        }

        internal void SendRPC(int entityID, int rpcID, object[] args)
        {
            foreach (var peer in _peers)
                peer.SendRPC(entityID, rpcID, args);
        }

        internal void RemoveEntity(SyncEntityBase<TPeer> entity)
        {
            SyncEntityBase<TPeer> held;
            if (_entities.TryGetValue(entity.EntityID, out held) && held == entity)
                _entities.Remove(entity.EntityID);
        }

        private void AddEntity(SyncEntityBase<TPeer> entity)
        {
            entity.View = this;
            _entities[entity.EntityID] = entity;
        }
    }
}
