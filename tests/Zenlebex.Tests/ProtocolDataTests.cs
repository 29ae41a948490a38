using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Xunit;
using Zenlebex.Sqs.Common;

namespace Zenlebex.Tests
{
    public class ProtocolDataTests
    {
        static T RoundTrip<T>(T src) where T : struct, ICustomSerialize<T>
        {
            byte[] bytes = null;
            src.Serialize(src, ref bytes);
            Assert.Equal(src.Size(), bytes.Length);
            T dest = new T();
            dest.Deserialize(bytes, ref dest);
            return dest;
        }

        [Fact]
        public void NestedStructStringsAndArraysRoundTrip()
        {
            DateTime assist = new DateTime(2015, 3, 4, 5, 6, 7, DateTimeKind.Utc);
            FriendInfoData got = RoundTrip(new FriendInfoData
            {
                FriendID = 42, Nickname = "勇者A", LastAssistTime = assist, WBRating = -5,
                CharData = new CharInfoData { CharID = 7, AIType = 2, EquipIDs = new ulong[] { 11, 12 } },
            });
            Assert.Equal("勇者A", got.Nickname);
            Assert.Equal(assist, got.LastAssistTime);
            Assert.Equal(DateTimeKind.Utc, got.LastAssistTime.Kind);
            Assert.Equal(-5, got.WBRating);
            Assert.Equal(7UL, got.CharData.CharID);
            Assert.Equal(new ulong[] { 11, 12 }, got.CharData.EquipIDs);
        }

        [Fact]
        public void NullStringsAndArraysStayNull()
        {
            FriendInfoData got = RoundTrip(new FriendInfoData { FriendID = 1 });
            Assert.Null(got.Nickname);
            Assert.Null(got.CharData.EquipIDs);
            Assert.Null(RoundTrip(new MissionData()).MissionCondiData);
        }

        [Fact]
        public void StructArrayRoundTrips()
        {
            MissionData got = RoundTrip(new MissionData
            {
                MissionID = 3,
                MissionCondiData = new[] { new MissionConditionData { Type = 5, ConditionCount = 2 }, new MissionConditionData { ConditionValue = 9 } },
            });
            Assert.Equal(3u, got.MissionID);
            Assert.Equal(2, got.MissionCondiData.Length);
            Assert.Equal(2u, got.MissionCondiData[0].ConditionCount);
            Assert.Equal(9u, got.MissionCondiData[1].ConditionValue);
        }

        [Fact]
        public void PlainFieldsAndEnumsRoundTrip()
        {
            LootInfoData src = new LootInfoData { UID = 9, TypeID = 20000000, Quantity = 3, Type = ItemType.Egg, AttrID = 4, BeCamouflage = true };
            Assert.Equal(src, RoundTrip(src));
        }

        [Fact]
        public void CharBookRoundTripsAsDictionary()
        {
            Dictionary<uint, bool> book = RoundTrip(new CharBookInfoTable { Table = new Dictionary<uint, bool> { { 1, true }, { 2, false } } });
            Assert.Equal(2, book.Count);
            Assert.True(book[1]);
            Assert.False(book[2]);
        }

        class Listener : IPhotonPeerListener
        {
            public OperationResponse Response;
            public void DebugReturn(DebugLevel level, string message) { }
            public void OnOperationResponse(OperationResponse operationResponse) { Response = operationResponse; }
            public void OnStatusChanged(StatusCode statusCode) { }
            public void OnEvent(EventData eventData) { }
        }

        [Fact]
        public void RegisteredTypesCrossThePeerAsBytes()
        {
            CustomSerializeUtil.Instance.RegisterSerializeDataClient(PhotonPeer.RegisterType);
            PeerServer.Listen("127.0.0.1:4530", peer => peer.OnOperationRequest = req =>
                peer.SendOperationResponse(new OperationResponse { OperationCode = req.OperationCode, Parameters = req.Parameters }));
            var listener = new Listener();
            var client = new PhotonPeer(listener, ConnectionProtocol.Tcp);
            client.Connect("127.0.0.1:4530", "Test");
            client.Service();
            client.Service();
            var sent = new Dictionary<byte, object>
            {
                { 0, new CharInfoData[] { new CharInfoData { CharID = 9, EquipIDs = new ulong[] { 3 } } } },
                { 1, 7UL },
                { 2, new TimeSpan(0, 5, 0) },
            };
            Assert.True(client.OpCustom(new OperationRequest { OperationCode = 1, Parameters = sent }, true, 0, false));
            client.Service();
            client.Service();
            PeerServer.Stop("127.0.0.1:4530");

            var chars = (CharInfoData[])listener.Response.Parameters[0];
            Assert.Equal(9UL, chars[0].CharID);
            Assert.Equal(new ulong[] { 3 }, chars[0].EquipIDs);
            Assert.Equal(7UL, listener.Response.Parameters[1]);
            Assert.Equal(new TimeSpan(0, 5, 0), listener.Response.Parameters[2]);
        }
    }
}
