/*
 * Serializes a mall good's day limit: its UInt32 mall id, the signed Int32 remaining and maximum
 * counts, then the UInt64 price. Deserialize reads 4, 4, 4 and 8 bytes in that order.
 */
using System;

namespace Zenlebex.Sqs.Common
{
    /// <summary>
    /// The day limit of one mall good and its price.
    /// </summary>
    public struct MallDayLimitedData : ICustomSerialize<MallDayLimitedData>
    {
        public UInt32 ItemMallID;
        public Int32 RemainCount;
        public Int32 MaxCount;
        public UInt64 Price;

        public void Serialize(MallDayLimitedData src, ref byte[] dest)
        {
            dest = src.Write(new ProtocolBuffer()).ToArray();
        }

        public void Deserialize(byte[] src, ref MallDayLimitedData dest)
        {
            ProtocolBuffer b = new ProtocolBuffer(src);
            dest.ItemMallID = b.GetUInt32();
            // The counts are signed, so a negative value comes through the round trip unchanged.
            dest.RemainCount = b.GetInt32();
            dest.MaxCount = b.GetInt32();
            dest.Price = b.GetUInt64();
        }

        public int Size()
        {
            return Write(new ProtocolBuffer()).Length;
        }

        private ProtocolBuffer Write(ProtocolBuffer b)
        {
            return b.Put(ItemMallID).Put(RemainCount).Put(MaxCount).Put(Price);
        }
    }
}
