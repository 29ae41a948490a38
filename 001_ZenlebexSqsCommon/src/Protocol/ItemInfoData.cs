/*
 * Serializes one owned item as its UInt64 id followed by its UInt32 type id. Deserialize reads the
 * same two fields in the same order, taking 8 bytes and then 4.
 */
using System;

namespace Zenlebex.Sqs.Common
{
    /// <summary>
    /// One material item a player owns.
    /// </summary>
    public struct ItemInfoData : ICustomSerialize<ItemInfoData>
    {
        public UInt64 ItemID;
        public UInt32 ItemTypeID;

        public void Serialize(ItemInfoData src, ref byte[] dest)
        {
            dest = src.Write(new ProtocolBuffer()).ToArray();
        }

        public void Deserialize(byte[] src, ref ItemInfoData dest)
        {
            ProtocolBuffer b = new ProtocolBuffer(src);
            dest.ItemID = b.GetUInt64();
            dest.ItemTypeID = b.GetUInt32();
        }

        public int Size()
        {
            return Write(new ProtocolBuffer()).Length;
        }

        private ProtocolBuffer Write(ProtocolBuffer b)
        {
            return b.Put(ItemID).Put(ItemTypeID);
        }
    }
}
