/*
 * Packs one character into bytes field by field. Write and Deserialize must keep the same order
 * and types, because only position tells the fields apart.
 */
using System;

namespace Zenlebex.Sqs.Common
{
    /// <summary>
    /// One character of a player: its id, type, owner, experience, AI type and mounted equipment.
    /// </summary>
    public struct CharInfoData : ICustomSerialize<CharInfoData>
    {
        public UInt64 CharID;
        public UInt32 CharTypeID;
        public UInt64 TagID;
        public UInt64 OwnerMemberID;
        public UInt64 Exp;
        public UInt64 EnhanceExp;
        public byte AIType;
        public UInt64[] EquipIDs;

        public void Serialize(CharInfoData src, ref byte[] dest)
        {
            dest = src.Write(new ProtocolBuffer()).ToArray();
        }

        public void Deserialize(byte[] src, ref CharInfoData dest)
        {
            ProtocolBuffer b = new ProtocolBuffer(src);
            dest.CharID = b.GetUInt64();
            dest.CharTypeID = b.GetUInt32();
            dest.TagID = b.GetUInt64();
            dest.OwnerMemberID = b.GetUInt64();
            dest.Exp = b.GetUInt64();
            dest.EnhanceExp = b.GetUInt64();
            dest.AIType = b.GetByte();
            // A null EquipIDs is written as -1 and read back as null. An empty array is written as
            // 0 and read back as an empty array.
            dest.EquipIDs = b.GetUInt64Array();
        }

        public int Size()
        {
            return Write(new ProtocolBuffer()).Length;
        }

        private ProtocolBuffer Write(ProtocolBuffer b)
        {
            return b.Put(CharID).Put(CharTypeID).Put(TagID).Put(OwnerMemberID).Put(Exp)
                .Put(EnhanceExp).Put(AIType).Put(EquipIDs);
        }
    }
}
