/*
 * Serializes protocol structs to bytes and back through ICustomSerialize, checking that nested
 * structs, arrays, non-ASCII strings, UTC DateTimes and nulls all come out unchanged.
 */
using System;
using Xunit;
using Zenlebex.Sqs.Common;

namespace Zenlebex.Tests
{
    public class ProtocolDataTests
    {
        static T RoundTrip<T>(T src) where T : struct, ICustomSerialize<T>
        {
            byte[] bytes = null;
            // Serialize fills bytes through the ref parameter, and the resulting length must equal
            // Size().
            src.Serialize(src, ref bytes);
            Assert.Equal(src.Size(), bytes.Length);
            T dest = new T();
            // Deserializes into a fresh default struct, so nothing from src can carry over into
            // the result.
            dest.Deserialize(bytes, ref dest);
            return dest;
        }

        [Fact]
        public void NestedStructStringsArraysAndNullsRoundTrip()
        {
            DateTime assist = new DateTime(2015, 3, 4, 5, 6, 7, DateTimeKind.Utc);
            FriendInfoData got = RoundTrip(new FriendInfoData
            {
                FriendID = 42, Nickname = "勇者A", LastAssistTime = assist, WBRating = -5,
                CharData = new CharInfoData { CharID = 7, AIType = 2, EquipIDs = new ulong[] { 11, 12 } },
            });
            Assert.Equal("勇者A", got.Nickname);
            Assert.Equal(assist, got.LastAssistTime);
            // Kind is checked on its own because DateTime equality compares ticks only.
            Assert.Equal(DateTimeKind.Utc, got.LastAssistTime.Kind);
            Assert.Equal(-5, got.WBRating);
            Assert.Equal(7UL, got.CharData.CharID);
            Assert.Equal(new ulong[] { 11, 12 }, got.CharData.EquipIDs);
            // String and array fields left unset come back null, not empty.
            FriendInfoData blank = RoundTrip(new FriendInfoData { FriendID = 1 });
            Assert.Null(blank.Nickname);
            Assert.Null(blank.CharData.EquipIDs);
        }
    }
}
