/*
 * Carries the current world boss round as a struct that converts to and from bytes through
 * ProtocolBuffer. Write puts the round, the boss type, the HP and the level index in that order,
 * and Deserialize must mirror that order.
 */
using System;

namespace Zenlebex.Sqs.Common
{
    /// <summary>
    /// The current world boss round.
    /// </summary>
    public struct WBInfoData : ICustomSerialize<WBInfoData>
    {
        public UInt64 RoundID;
        public UInt32 BossTypeID;
        public Int32 CurrentHP;
        public Int32 LevelIndex;

        public void Serialize(WBInfoData src, ref byte[] dest)
        {
            dest = src.Write(new ProtocolBuffer()).ToArray();
        }

        public void Deserialize(byte[] src, ref WBInfoData dest)
        {
            ProtocolBuffer b = new ProtocolBuffer(src);
            dest.RoundID = b.GetUInt64();
            dest.BossTypeID = b.GetUInt32();
            // CurrentHP and LevelIndex are signed, so they take the Int32 readers, matching the
            // Int32 values that Write puts.
            dest.CurrentHP = b.GetInt32();
            dest.LevelIndex = b.GetInt32();
        }

        public int Size()
        {
            return Write(new ProtocolBuffer()).Length;
        }

        private ProtocolBuffer Write(ProtocolBuffer b)
        {
            return b.Put(RoundID).Put(BossTypeID).Put(CurrentHP).Put(LevelIndex);
        }
    }
}
