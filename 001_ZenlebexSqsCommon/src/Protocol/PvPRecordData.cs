/*
 * Carries one past PvP battle as a struct that converts to and from bytes through ProtocolBuffer.
 * Write puts the flag, the rating change, the opponent's name and the time in that order, and
 * Deserialize must read them in the same order or later fields come out wrong.
 */
using System;

namespace Zenlebex.Sqs.Common
{
    /// <summary>
    /// One past PvP battle. RatingDiff is the size of the rating change, won or lost.
    /// </summary>
    public struct PvPRecordData : ICustomSerialize<PvPRecordData>
    {
        public bool BeWin;
        public UInt32 RatingDiff;
        public string OpponentName;
        public DateTime CreateTime;

        public void Serialize(PvPRecordData src, ref byte[] dest)
        {
            dest = src.Write(new ProtocolBuffer()).ToArray();
        }

        /// <summary>
        /// Fills the fields of dest in place, so the caller passes the struct to fill by ref.
        /// </summary>
        public void Deserialize(byte[] src, ref PvPRecordData dest)
        {
            ProtocolBuffer b = new ProtocolBuffer(src);
            dest.BeWin = b.GetBool();
            dest.RatingDiff = b.GetUInt32();
            dest.OpponentName = b.GetString();
            dest.CreateTime = b.GetDateTime();
        }

        public int Size()
        {
            return Write(new ProtocolBuffer()).Length;
        }

        private ProtocolBuffer Write(ProtocolBuffer b)
        {
            return b.Put(BeWin).Put(RatingDiff).Put(OpponentName).Put(CreateTime);
        }
    }
}
