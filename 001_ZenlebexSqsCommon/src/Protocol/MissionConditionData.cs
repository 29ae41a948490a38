/*
 * Serializes one condition's progress as an Int32 type followed by two UInt32 values, the
 * condition value and the count reached. The reader consumes 12 bytes in that order.
 */
using System;

namespace Zenlebex.Sqs.Common
{
    /// <summary>
    /// The progress of one mission or achievement condition: condition type and value, and the count reached.
    /// </summary>
    public struct MissionConditionData : ICustomSerialize<MissionConditionData>
    {
        /// <summary>
        /// Type is a plain Int32, not an enum, so any number passes through unchanged.
        /// </summary>
        public Int32 Type;
        public UInt32 ConditionValue;
        public UInt32 ConditionCount;

        public void Serialize(MissionConditionData src, ref byte[] dest)
        {
            dest = src.Write(new ProtocolBuffer()).ToArray();
        }

        public void Deserialize(byte[] src, ref MissionConditionData dest)
        {
            ProtocolBuffer b = new ProtocolBuffer(src);
            dest.Type = b.GetInt32();
            dest.ConditionValue = b.GetUInt32();
            dest.ConditionCount = b.GetUInt32();
        }

        public int Size()
        {
            return Write(new ProtocolBuffer()).Length;
        }

        private ProtocolBuffer Write(ProtocolBuffer b)
        {
            return b.Put(Type).Put(ConditionValue).Put(ConditionCount);
        }
    }
}
