/*
 * Carries a season winner's nickname as a struct that converts to and from bytes through
 * ProtocolBuffer, with that one string as the whole encoding.
 */
using System;

namespace Zenlebex.Sqs.Common
{
    /// <summary>
    /// The winner of a PvP season.
    /// </summary>
    public struct SeasonWinnerData : ICustomSerialize<SeasonWinnerData>
    {
        public string NickName;

        /// <summary>
        /// Encodes src rather than the instance it is called on; dest gets a new array.
        /// </summary>
        public void Serialize(SeasonWinnerData src, ref byte[] dest)
        {
            dest = src.Write(new ProtocolBuffer()).ToArray();
        }

        public void Deserialize(byte[] src, ref SeasonWinnerData dest)
        {
            ProtocolBuffer b = new ProtocolBuffer(src);
            dest.NickName = b.GetString();
        }

        public int Size()
        {
            return Write(new ProtocolBuffer()).Length;
        }

        private ProtocolBuffer Write(ProtocolBuffer b)
        {
            return b.Put(NickName);
        }
    }
}
