/*
 * Carries a player's PvP standing as a struct that converts to and from bytes through
 * ProtocolBuffer. Serialize and Size both run the private Write chain, which puts the nine fields
 * in one fixed order. Deserialize reads them back in that same order, so the two lists must change
 * together.
 */
using System;

namespace Zenlebex.Sqs.Common
{
    /// <summary>
    /// A player's PvP standing.
    /// </summary>
    public struct PvPInfoData : ICustomSerialize<PvPInfoData>
    {
        public UInt64 MemberID;
        public string Nickname;
        public UInt32 Ranking;
        public UInt32 Rating;
        public UInt32 BattlePoint;
        public UInt32 CountWins;
        public UInt32 CountPlay;
        public UInt32 CountWinngStreak;
        public UInt32 BestWinngStreak;

        /// <summary>
        /// Encodes src rather than the instance this is called on, and replaces dest with a new
        /// array.
        /// </summary>
        public void Serialize(PvPInfoData src, ref byte[] dest)
        {
            dest = src.Write(new ProtocolBuffer()).ToArray();
        }

        public void Deserialize(byte[] src, ref PvPInfoData dest)
        {
            ProtocolBuffer b = new ProtocolBuffer(src);
            dest.MemberID = b.GetUInt64();
            dest.Nickname = b.GetString();
            dest.Ranking = b.GetUInt32();
            dest.Rating = b.GetUInt32();
            dest.BattlePoint = b.GetUInt32();
            dest.CountWins = b.GetUInt32();
            dest.CountPlay = b.GetUInt32();
            dest.CountWinngStreak = b.GetUInt32();
            dest.BestWinngStreak = b.GetUInt32();
        }

        /// <summary>
        /// Encodes the whole struct into a throwaway buffer just to measure its length.
        /// </summary>
        public int Size()
        {
            return Write(new ProtocolBuffer()).Length;
        }

        private ProtocolBuffer Write(ProtocolBuffer b)
        {
            return b.Put(MemberID).Put(Nickname).Put(Ranking).Put(Rating).Put(BattlePoint)
                .Put(CountWins).Put(CountPlay).Put(CountWinngStreak).Put(BestWinngStreak);
        }
    }
}
