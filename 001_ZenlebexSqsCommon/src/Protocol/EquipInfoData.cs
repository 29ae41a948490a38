/*
 * Serializes an equipment record as its id, its type id and the wearer's character id, in that
 * order. Deserialize must read them in the same order and widths, because the bytes carry no field
 * markers.
 */
using System;

namespace Zenlebex.Sqs.Common
{
    /// <summary>
    /// One equipment a player owns and the character wearing it.
    /// </summary>
    public struct EquipInfoData : ICustomSerialize<EquipInfoData>
    {
        public UInt64 EquipID;
        public UInt32 EquipTypeID;
        public UInt64 OwnerCharID;

        public void Serialize(EquipInfoData src, ref byte[] dest)
        {
            dest = src.Write(new ProtocolBuffer()).ToArray();
        }

        public void Deserialize(byte[] src, ref EquipInfoData dest)
        {
            ProtocolBuffer b = new ProtocolBuffer(src);
            dest.EquipID = b.GetUInt64();
            dest.EquipTypeID = b.GetUInt32();
            dest.OwnerCharID = b.GetUInt64();
        }

        public int Size()
        {
            return Write(new ProtocolBuffer()).Length;
        }

        private ProtocolBuffer Write(ProtocolBuffer b)
        {
            return b.Put(EquipID).Put(EquipTypeID).Put(OwnerCharID);
        }
    }
}
