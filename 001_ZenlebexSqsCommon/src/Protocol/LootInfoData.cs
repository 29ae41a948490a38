/*
 * Serializes one loot entry field by field, with the ItemType enum travelling as an Int32. The six
 * fields must be written and read in the same order.
 */
using System;

namespace Zenlebex.Sqs.Common
{
    /// <summary>
    /// One dropped or bought item: its kind, type id, unique id when it is a new object, and amount.
    /// </summary>
    public struct LootInfoData : ICustomSerialize<LootInfoData>
    {
        public UInt64 UID;
        public UInt32 TypeID;
        public Int32 Quantity;
        public ItemType Type;
        public Int32 AttrID;
        public bool BeCamouflage;

        public void Serialize(LootInfoData src, ref byte[] dest)
        {
            dest = src.Write(new ProtocolBuffer()).ToArray();
        }

        public void Deserialize(byte[] src, ref LootInfoData dest)
        {
            ProtocolBuffer b = new ProtocolBuffer(src);
            dest.UID = b.GetUInt64();
            dest.TypeID = b.GetUInt32();
            dest.Quantity = b.GetInt32();
            // The cast accepts any Int32, so a number that matches no ItemType member still comes
            // through as that raw value.
            dest.Type = (ItemType)b.GetInt32();
            dest.AttrID = b.GetInt32();
            // The flag takes one byte; any nonzero byte reads as true.
            dest.BeCamouflage = b.GetBool();
        }

        public int Size()
        {
            return Write(new ProtocolBuffer()).Length;
        }

        private ProtocolBuffer Write(ProtocolBuffer b)
        {
            return b.Put(UID).Put(TypeID).Put(Quantity).Put((int)Type).Put(AttrID).Put(BeCamouflage);
        }
    }
}
