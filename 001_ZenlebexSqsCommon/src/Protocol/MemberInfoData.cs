/*
 * Serializes the public facts of one member in a fixed order: id, nickname, lead character type,
 * experience and deposit total. Write and Deserialize must agree on that order.
 */
using System;

namespace Zenlebex.Sqs.Common
{
    /// <summary>
    /// Public facts about a member: name, lead character and deposit total. MemberID 0 means not found.
    /// </summary>
    public struct MemberInfoData : ICustomSerialize<MemberInfoData>
    {
        public UInt64 MemberID;
        public string NickName;
        public UInt32 CharTypeID;
        public UInt64 Exp;
        public UInt64 DepositValue;

        public void Serialize(MemberInfoData src, ref byte[] dest)
        {
            dest = src.Write(new ProtocolBuffer()).ToArray();
        }

        public void Deserialize(byte[] src, ref MemberInfoData dest)
        {
            ProtocolBuffer b = new ProtocolBuffer(src);
            dest.MemberID = b.GetUInt64();
            // The nickname is a length-prefixed UTF8 block, so where the later fields start
            // depends on the name's byte count.
            dest.NickName = b.GetString();
            dest.CharTypeID = b.GetUInt32();
            dest.Exp = b.GetUInt64();
            dest.DepositValue = b.GetUInt64();
        }

        public int Size()
        {
            return Write(new ProtocolBuffer()).Length;
        }

        private ProtocolBuffer Write(ProtocolBuffer b)
        {
            return b.Put(MemberID).Put(NickName).Put(CharTypeID).Put(Exp).Put(DepositValue);
        }
    }
}
