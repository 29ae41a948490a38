/*
 * Serializes a level id and a wave as two 4-byte Int32 values, 8 bytes in all; a Wave of 0 is
 * written like any other value.
 */
using System;

namespace Zenlebex.Sqs.Common
{
    /// <summary>
    /// A player's best wave on one infinite challenge level; 0 means no record.
    /// </summary>
    public struct InfChlLevelInfoData : ICustomSerialize<InfChlLevelInfoData>
    {
        public Int32 LevelID;
        public Int32 Wave;

        public void Serialize(InfChlLevelInfoData src, ref byte[] dest)
        {
            dest = src.Write(new ProtocolBuffer()).ToArray();
        }

        /// <summary>
        /// Reads LevelID and then Wave, the order Write puts them in.
        /// </summary>
        public void Deserialize(byte[] src, ref InfChlLevelInfoData dest)
        {
            ProtocolBuffer b = new ProtocolBuffer(src);
            dest.LevelID = b.GetInt32();
            dest.Wave = b.GetInt32();
        }

        public int Size()
        {
            return Write(new ProtocolBuffer()).Length;
        }

        private ProtocolBuffer Write(ProtocolBuffer b)
        {
            return b.Put(LevelID).Put(Wave);
        }
    }
}
