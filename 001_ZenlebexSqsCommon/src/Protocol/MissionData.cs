/*
 * Serializes one mission as its id and reset count, followed by its conditions as nested
 * MissionConditionData blocks.
 */
using System;

namespace Zenlebex.Sqs.Common
{
    /// <summary>
    /// One active mission with its condition progress.
    /// </summary>
    public struct MissionData : ICustomSerialize<MissionData>
    {
        public UInt32 MissionID;
        public UInt32 ResetCount;
        public MissionConditionData[] MissionCondiData;

        public void Serialize(MissionData src, ref byte[] dest)
        {
            dest = src.Write(new ProtocolBuffer()).ToArray();
        }

        public void Deserialize(byte[] src, ref MissionData dest)
        {
            ProtocolBuffer b = new ProtocolBuffer(src);
            dest.MissionID = b.GetUInt32();
            dest.ResetCount = b.GetUInt32();
            dest.MissionCondiData = b.GetDataArray<MissionConditionData>();
        }

        public int Size()
        {
            return Write(new ProtocolBuffer()).Length;
        }

        private ProtocolBuffer Write(ProtocolBuffer b)
        {
            // PutDataArray writes an Int32 count and then each condition as a length-prefixed
            // block, so two conditions give the count 2 and two blocks. A null array goes out as
            // -1 and comes back as null.
            return b.Put(MissionID).Put(ResetCount).PutDataArray(MissionCondiData);
        }
    }
}
