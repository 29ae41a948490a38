/*
 * Carries one recommended player, ID then nickname, as a struct that converts to and from bytes
 * through ProtocolBuffer; the private Write sets the byte order that Deserialize must follow.
 */
using System;

namespace Zenlebex.Sqs.Common
{
    /// <summary>
    /// A player the server recommends as a friend.
    /// </summary>
    public struct RecommendPlayerInfoData : ICustomSerialize<RecommendPlayerInfoData>
    {
        public UInt64 MemberID;
        public string Nickname;

        public void Serialize(RecommendPlayerInfoData src, ref byte[] dest)
        {
            dest = src.Write(new ProtocolBuffer()).ToArray();
        }

        public void Deserialize(byte[] src, ref RecommendPlayerInfoData dest)
        {
            ProtocolBuffer b = new ProtocolBuffer(src);
            dest.MemberID = b.GetUInt64();
            dest.Nickname = b.GetString();
        }

        /// <summary>
        /// Builds the full encoding only to return its length, so the cost grows with the nickname.
        /// </summary>
        public int Size()
        {
            return Write(new ProtocolBuffer()).Length;
        }

        private ProtocolBuffer Write(ProtocolBuffer b)
        {
            return b.Put(MemberID).Put(Nickname);
        }
    }
}
