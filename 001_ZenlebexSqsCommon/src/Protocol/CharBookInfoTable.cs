/*
 * Sends the character book as an Int32 pair count followed by each key and flag. A null table is
 * written as a count of -1 so the receiver gets null, not an empty dictionary.
 */
using System;
using System.Collections.Generic;

namespace Zenlebex.Sqs.Common
{
    /// <summary>
    /// A player's character book: each character type id seen, with whether it reached max level.
    /// Listeners take it as the Dictionary it wraps.
    /// </summary>
    public struct CharBookInfoTable : ICustomSerialize<CharBookInfoTable>
    {
        public Dictionary<UInt32, bool> Table;

        /// <summary>
        /// Returns the wrapped dictionary itself, so changes made through the result show in this
        /// struct.
        /// </summary>
        public static implicit operator Dictionary<UInt32, bool>(CharBookInfoTable src)
        {
            return src.Table;
        }

        public void Serialize(CharBookInfoTable src, ref byte[] dest)
        {
            dest = src.Write(new ProtocolBuffer()).ToArray();
        }

        public void Deserialize(byte[] src, ref CharBookInfoTable dest)
        {
            ProtocolBuffer b = new ProtocolBuffer(src);
            int count = b.GetInt32();
            // A count of 0 gives an empty dictionary. A negative count gives null, and the loop
            // below does not run.
            dest.Table = count < 0 ? null : new Dictionary<UInt32, bool>(count);
            for (int i = 0; i < count; i++)
            {
                dest.Table.Add(b.GetUInt32(), b.GetBool());
            }
        }

        public int Size()
        {
            return Write(new ProtocolBuffer()).Length;
        }

        private ProtocolBuffer Write(ProtocolBuffer b)
        {
            if (Table == null)
            {
                return b.Put(-1);
            }
            b.Put(Table.Count);
            // Pairs go out in the dictionary's enumeration order; the reader adds them by key, so
            // the order does not matter.
            foreach (KeyValuePair<UInt32, bool> pair in Table)
            {
                b.Put(pair.Key).Put(pair.Value);
            }
            return b;
        }
    }
}
