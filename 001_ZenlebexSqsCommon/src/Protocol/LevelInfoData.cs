/*
 * Serializes a level record as its Int32 id, the best time as a TimeSpan and the play count as an
 * Int32. Write and Deserialize share this order.
 */
using System;

namespace Zenlebex.Sqs.Common
{
    /// <summary>
    /// A player's record on one PvE level: best time and how often it was played.
    /// </summary>
    public struct LevelInfoData : ICustomSerialize<LevelInfoData>
    {
        public Int32 LevelID;
        public TimeSpan BestTime;
        public Int32 Count;

        public void Serialize(LevelInfoData src, ref byte[] dest)
        {
            dest = src.Write(new ProtocolBuffer()).ToArray();
        }

        public void Deserialize(byte[] src, ref LevelInfoData dest)
        {
            ProtocolBuffer b = new ProtocolBuffer(src);
            dest.LevelID = b.GetInt32();
            // The TimeSpan is read back from exactly 8 bytes, so its serialized form must be that
            // wide for Count to be read from the right place.
            dest.BestTime = b.GetTimeSpan();
            dest.Count = b.GetInt32();
        }

        public int Size()
        {
            return Write(new ProtocolBuffer()).Length;
        }

        private ProtocolBuffer Write(ProtocolBuffer b)
        {
            return b.Put(LevelID).Put(BestTime).Put(Count);
        }
    }
}
