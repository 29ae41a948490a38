/*
 * Carries one purchase order as a flat run of untagged fields. Write lays them out and Deserialize
 * reads them back in the same order with the same widths, so adding, removing or reordering a
 * field needs the same change in both.
 */
using System;

namespace Zenlebex.Sqs.Common
{
    /// <summary>
    /// One in-app purchase order. PurchaseState holds a PurchaseState value.
    /// </summary>
    public struct BillingData : ICustomSerialize<BillingData>
    {
        public UInt64 TransID;
        public string OrderID;
        /// <summary>
        /// A single byte on the wire, picked by the Put(byte) overload and read back with GetByte.
        /// </summary>
        public byte PurchaseState;
        public string ProductID;
        public UInt32 ItemMallID;
        public DateTime CreateTime;
        public UInt64 MallPointAmount;
        public Int32 BillingSource;
        public UInt64 CurrencyAmountMicros;
        public string CurrencyType;
        public string PurchaseToken;
        public string VerifyData;

        /// <summary>
        /// Serializes src, not the receiver; the result replaces whatever dest held.
        /// </summary>
        public void Serialize(BillingData src, ref byte[] dest)
        {
            dest = src.Write(new ProtocolBuffer()).ToArray();
        }

        public void Deserialize(byte[] src, ref BillingData dest)
        {
            ProtocolBuffer b = new ProtocolBuffer(src);
            dest.TransID = b.GetUInt64();
            dest.OrderID = b.GetString();
            dest.PurchaseState = b.GetByte();
            dest.ProductID = b.GetString();
            dest.ItemMallID = b.GetUInt32();
            dest.CreateTime = b.GetDateTime();
            dest.MallPointAmount = b.GetUInt64();
            dest.BillingSource = b.GetInt32();
            dest.CurrencyAmountMicros = b.GetUInt64();
            dest.CurrencyType = b.GetString();
            dest.PurchaseToken = b.GetString();
            dest.VerifyData = b.GetString();
        }

        /// <summary>
        /// Builds the whole byte form just to count it, so the result equals the length of
        /// Serialize's output and costs as much to get.
        /// </summary>
        public int Size()
        {
            return Write(new ProtocolBuffer()).Length;
        }

        private ProtocolBuffer Write(ProtocolBuffer b)
        {
            return b.Put(TransID).Put(OrderID).Put(PurchaseState).Put(ProductID).Put(ItemMallID)
                .Put(CreateTime).Put(MallPointAmount).Put(BillingSource).Put(CurrencyAmountMicros)
                .Put(CurrencyType).Put(PurchaseToken).Put(VerifyData);
        }
    }
}
