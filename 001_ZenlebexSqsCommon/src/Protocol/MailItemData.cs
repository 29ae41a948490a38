/*
 * Serializes one mail and its attachment. Both enums go out as Int32 and are cast back on reading,
 * and the remaining time travels as a TimeSpan. The order in Write is the order Deserialize must
 * follow.
 */
using System;

namespace Zenlebex.Sqs.Common
{
    /// <summary>
    /// One mail with its attached item.
    /// </summary>
    public struct MailItemData : ICustomSerialize<MailItemData>
    {
        public UInt64 RowID;
        public UInt64 From;
        public string FromName;
        public MailDescibeType DescribeID;
        public ItemType ItemType;
        public UInt32 TypeID;
        public UInt32 Quantity;
        public TimeSpan RemainTime;

        public void Serialize(MailItemData src, ref byte[] dest)
        {
            dest = src.Write(new ProtocolBuffer()).ToArray();
        }

        public void Deserialize(byte[] src, ref MailItemData dest)
        {
            ProtocolBuffer b = new ProtocolBuffer(src);
            dest.RowID = b.GetUInt64();
            dest.From = b.GetUInt64();
            // A null FromName is written as a -1 count and read back as null, while an empty name
            // comes back as an empty string.
            dest.FromName = b.GetString();
            dest.DescribeID = (MailDescibeType)b.GetInt32();
            dest.ItemType = (ItemType)b.GetInt32();
            dest.TypeID = b.GetUInt32();
            dest.Quantity = b.GetUInt32();
            dest.RemainTime = b.GetTimeSpan();
        }

        public int Size()
        {
            return Write(new ProtocolBuffer()).Length;
        }

        private ProtocolBuffer Write(ProtocolBuffer b)
        {
            return b.Put(RowID).Put(From).Put(FromName).Put((int)DescribeID).Put((int)ItemType)
                .Put(TypeID).Put(Quantity).Put(RemainTime);
        }
    }
}
