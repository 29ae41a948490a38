/*
 * Serializes a confirmation request as two Int32 values, the message type and then its parameter,
 * 8 bytes in all.
 */
using System;

namespace Zenlebex.Sqs.Common
{
    /// <summary>
    /// A message the player must confirm, with its parameter.
    /// </summary>
    public struct ConfirmMsgData : ICustomSerialize<ConfirmMsgData>
    {
        public ConfirmMessageEnum Type;
        public Int32 ParamInt0;

        public void Serialize(ConfirmMsgData src, ref byte[] dest)
        {
            dest = src.Write(new ProtocolBuffer()).ToArray();
        }

        public void Deserialize(byte[] src, ref ConfirmMsgData dest)
        {
            ProtocolBuffer b = new ProtocolBuffer(src);
            dest.Type = (ConfirmMessageEnum)b.GetInt32();
            dest.ParamInt0 = b.GetInt32();
        }

        public int Size()
        {
            return Write(new ProtocolBuffer()).Length;
        }

        private ProtocolBuffer Write(ProtocolBuffer b)
        {
            // The enum is cast to int so it goes out as 4 bytes, matching the GetInt32 and cast on
            // the reading side.
            return b.Put((int)Type).Put(ParamInt0);
        }
    }
}
