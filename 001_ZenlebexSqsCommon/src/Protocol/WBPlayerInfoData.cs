/*
 * Carries one player's standing in a world boss round as a struct that converts to and from bytes
 * through ProtocolBuffer. Write sets the order round, member, nickname, rank, rating, and
 * Deserialize reads in that same order.
 */
using System;

namespace Zenlebex.Sqs.Common
{
    /// <summary>
    /// A player's rating and rank in a world boss round.
    /// </summary>
    public struct WBPlayerInfoData : ICustomSerialize<WBPlayerInfoData>
    {
        public UInt64 RoundID;
        public UInt64 MemberID;
        public string Nickname;
        public Int32 Rank;
        public Int32 Rating;

        public void Serialize(WBPlayerInfoData src, ref byte[] dest)
        {
            dest = src.Write(new ProtocolBuffer()).ToArray();
        }

        public void Deserialize(byte[] src, ref WBPlayerInfoData dest)
        {
            ProtocolBuffer b = new ProtocolBuffer(src);
            dest.RoundID = b.GetUInt64();
            dest.MemberID = b.GetUInt64();
            dest.Nickname = b.GetString();
            // Rank and Rating are signed here, unlike the unsigned Ranking and Rating of
            // PvPInfoData, so they use the Int32 reader.
            dest.Rank = b.GetInt32();
            dest.Rating = b.GetInt32();
        }

        public int Size()
        {
            return Write(new ProtocolBuffer()).Length;
        }

        private ProtocolBuffer Write(ProtocolBuffer b)
        {
            return b.Put(RoundID).Put(MemberID).Put(Nickname).Put(Rank).Put(Rating);
        }
    }
}
