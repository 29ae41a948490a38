/*
 * Wraps a DateTime in a protocol struct so it can be registered and nested like the others. Its
 * bytes are those of CustomTypeSerializer.SerializeDateTime, which the reader takes back as
 * exactly 8 bytes.
 */
using System;

namespace Zenlebex.Sqs.Common
{
    /// <summary>
    /// A DateTime as it travels between server and client.
    /// </summary>
    public struct CustomDateTime : ICustomSerialize<CustomDateTime>
    {
        public DateTime DateTime;

        public void Serialize(CustomDateTime src, ref byte[] dest)
        {
            dest = src.Write(new ProtocolBuffer()).ToArray();
        }

        public void Deserialize(byte[] src, ref CustomDateTime dest)
        {
            ProtocolBuffer b = new ProtocolBuffer(src);
            dest.DateTime = b.GetDateTime();
        }

        public int Size()
        {
            return Write(new ProtocolBuffer()).Length;
        }

        private ProtocolBuffer Write(ProtocolBuffer b)
        {
            return b.Put(DateTime);
        }
    }
}
