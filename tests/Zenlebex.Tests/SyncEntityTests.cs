/*
 * Checks the sync entity framework with two views joined by a pair of in-memory peers: entity
 * creation with property values, property change handlers, and RPC argument binding with arrays
 * and params. Each peer forwards its sends straight into the other side's view, and a view handles
 * what it has received when UpdateTree runs through View.Update. Join must run first in each test;
 * it builds both views, attaches the peers and creates one entity on the server.
 */
using System.Collections.Generic;
using Xunit;
using Zenlebex.Framework.SyncEntityFramework;

namespace Zenlebex.Tests
{
    public class SyncEntityTests
    {
        public class Peer : ISyncPeer<Peer>
        {
            public Peer Other;
            public SyncViewBase<Peer> View { get; set; }
            /// <summary>
            /// Hands the other side's peer to the receiving view along with the entity data.
            /// </summary>
            public void SendCreateEntity(int id, byte type, Dictionary<byte, object> props) { Other.View.ReceiveCreateEntity(Other, id, type, props); }
            public void SendRPC(int id, int rpcID, object[] args) { Other.View.ReceiveRPC(id, rpcID, args); }
        }

        public class Entity : SyncEntityBase<Entity, Peer, View>
        {
            [EntityProp(ID = 0)] public int Score;
            [EntityProp(ID = 1)] public string Name;
            public object[] Got;
            public Entity(int id, byte type, Dictionary<byte, object> props) : base(id, type, props) { }
            public void Send(params object[] args) { SendRPC(7, args); }
            [EntityRPC(ID = 7)]
            protected virtual void OnHit(int n, string[] names, params object[] rest) { }
        }

        // Handlers are overridden as LobbyAgent does; the call reaches the override.
        public class Hit : Entity
        {
            public Hit(int id, byte type, Dictionary<byte, object> props) : base(id, type, props) { }
            protected override void OnHit(int n, string[] names, params object[] rest) { Got = new object[] { n, names, rest }; }
        }

        public class View : SyncViewBase<Peer>
        {
            public Entity Last;
            public View(int first) : base(first) { }
            public void Update() { UpdateTree(); }
            /// <summary>
            /// Both views build Hit, so RPC 7 reaches the overriding handler on either side.
            /// </summary>
            protected override SyncEntityBase<Peer> OnCreateEntityFromView(int id, byte type, object state) { return new Hit(id, type, (Dictionary<byte, object>)state); }
            protected override SyncEntityBase<Peer> OnCreateEntityFromPeer(Peer peer, int id, byte type, Dictionary<byte, object> props)
            {
                // A create for an id not yet seen makes a new Hit; a repeat of the last id only
                // copies Score from property 0 and fires its change handler, then returns null so
                // no second entity is made.
                if (Last == null || Last.EntityID != id)
                    return Last = new Hit(id, type, props);
                Last.Score = (int)props[0];
                Last.InvokePropertyChangeHandler(0);
                return null;
            }
        }

        private View server, client;

        private Entity Join()
        {
            // The server view is built with 100, and the first entity it creates gets id 100.
            server = new View(100);
            client = new View(0);
            var a = new Peer();
            var b = new Peer { Other = a };
            a.Other = b;
            server.AttachPeer(a);
            client.AttachPeer(b);
            // A byte sent for the int field is widened on construction.
            var e = (Entity)server.CreateEntity(3, new Dictionary<byte, object> { { 0, (byte)5 }, { 1, "neo" } });
            // The client handles the forwarded create only when its tree is updated.
            client.Update();
            return e;
        }

        [Fact]
        public void CreatedEntityAppearsWithPropsAndChangeFiresHandler()
        {
            var e = Join();
            Assert.Equal(100, client.Last.EntityID);
            Assert.Equal(5, client.Last.Score);
            Assert.Equal("neo", client.Last.Name);
            object seen = null;
            client.Last.AddPropertyChangeHandler(0, (id, v) => seen = v);
            e.Score = 9;
            // Resending the entity takes the client view's repeat-id branch, since id 100 is
            // already in Last, so the handler sees 9.
            server.SendEntity(e);
            client.Update();
            Assert.Equal(9, seen);
        }

        [Fact]
        public void RPCBindsArraysAndParams()
        {
            var e = Join();
            var names = new[] { "a", "b" };
            // An object[] given as the last argument binds as the params array itself: args 2,
            // names and {"x"} give rest = {"x"}.
            client.Last.Send(2, names, new object[] { "x" });
            server.Update();
            Assert.Equal(new object[] { 2, names, new object[] { "x" } }, e.Got);
            // Loose trailing values are gathered instead: 4, null, 8 and 9 give rest = {8, 9}.
            client.Last.Send(4, null, 8, 9);
            server.Update();
            Assert.Equal(new object[] { 8, 9 }, (object[])e.Got[2]);
            e.Got = null;
            // A string where the int should come first does not bind, so the handler never runs
            // and Got stays null.
            client.Last.Send("wrong", names);
            server.Update();
            Assert.Null(e.Got);
        }
    }
}
