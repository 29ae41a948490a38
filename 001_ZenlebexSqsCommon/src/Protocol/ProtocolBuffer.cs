/*
 * Turns the fields of the protocol structs into bytes and back. A buffer serves one role. The
 * parameterless constructor gives a writer whose Put methods append to a growing list and return
 * the buffer, so calls chain. The byte-array constructor gives a reader whose Get methods consume
 * bytes from a cursor that only moves forward. Each struct's Write and Deserialize call these in
 * matching order, and a nested struct is read through a fresh buffer over its own block.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Zenlebex.Sqs.Common
{
    /// <summary>
    /// Writes or reads the fields of a protocol struct in order. Numbers use BitConverter's byte
    /// order; strings are an Int32 UTF8 byte count and the bytes; arrays are an Int32 count and the
    /// items; a nested struct is an Int32 byte count and its own serialized bytes. A count of -1
    /// stands for null.
    /// </summary>
    internal class ProtocolBuffer
    {
        /// <summary>
        /// Only a writer sets this list and only a reader sets the array below, so Put and Get
        /// members must not be mixed on one buffer.
        /// </summary>
        private readonly List<byte> _out;
        private readonly byte[] _in;
        /// <summary>
        /// The offset of the next unread byte. It starts at 0, and Skip is the only member that
        /// moves it.
        /// </summary>
        private int _pos;

        /// <summary>
        /// A buffer to write into.
        /// </summary>
        public ProtocolBuffer()
        {
            _out = new List<byte>();
        }

        /// <summary>
        /// A buffer that reads src from its start.
        /// </summary>
        public ProtocolBuffer(byte[] src)
        {
            _in = src;
        }

        /// <summary>
        /// The number of bytes written so far; the structs' Size methods read it after writing into
        /// a fresh buffer.
        /// </summary>
        public int Length { get { return _out.Count; } }

        public byte[] ToArray()
        {
            return _out.ToArray();
        }

        private ProtocolBuffer PutBytes(byte[] v)
        {
            _out.AddRange(v);
            return this;
        }

        public ProtocolBuffer Put(byte v) { _out.Add(v); return this; }
        /// <summary>
        /// BitConverter gives one byte for a bool, which GetBool reads back.
        /// </summary>
        public ProtocolBuffer Put(bool v) { return PutBytes(BitConverter.GetBytes(v)); }
        public ProtocolBuffer Put(int v) { return PutBytes(BitConverter.GetBytes(v)); }
        public ProtocolBuffer Put(uint v) { return PutBytes(CustomTypeSerializer.SerializeUint(v)); }
        public ProtocolBuffer Put(ulong v) { return PutBytes(CustomTypeSerializer.SerializeUlong(v)); }
        public ProtocolBuffer Put(DateTime v) { return PutBytes(CustomTypeSerializer.SerializeDateTime(v)); }
        public ProtocolBuffer Put(TimeSpan v) { return PutBytes(CustomTypeSerializer.SerializeTimeSpan(v)); }

        public ProtocolBuffer Put(string v)
        {
            // The prefix is the UTF8 byte count, not the character count: "é" is one character but
            // two bytes, so it goes out as count 2 and then the two bytes. An empty string writes
            // count 0 and reads back as empty, unlike null.
            return v == null ? Put(-1) : PutBlock(Encoding.UTF8.GetBytes(v));
        }

        public ProtocolBuffer Put(ulong[] v)
        {
            if (v == null)
            {
                return Put(-1);
            }
            Put(v.Length);
            foreach (ulong item in v)
            {
                Put(item);
            }
            return this;
        }

        public ProtocolBuffer PutData<T>(T v) where T : struct, ICustomSerialize<T>
        {
            byte[] bytes = null;
            v.Serialize(v, ref bytes);
            return PutBlock(bytes);
        }

        public ProtocolBuffer PutDataArray<T>(T[] v) where T : struct, ICustomSerialize<T>
        {
            if (v == null)
            {
                return Put(-1);
            }
            Put(v.Length);
            foreach (T item in v)
            {
                PutData(item);
            }
            return this;
        }

        private ProtocolBuffer PutBlock(byte[] v)
        {
            return Put(v.Length).PutBytes(v);
        }

        /// <summary>
        /// Moves past n bytes and returns where they start.
        /// </summary>
        private int Skip(int n)
        {
            // Example: with _pos at 4, Skip(8) moves it to 12 and returns 4, where the eight bytes
            // begin.
            _pos += n;
            return _pos - n;
        }

        private byte[] Take(int n)
        {
            byte[] bytes = new byte[n];
            Array.Copy(_in, Skip(n), bytes, 0, n);
            return bytes;
        }

        public byte GetByte() { return _in[Skip(1)]; }
        public bool GetBool() { return BitConverter.ToBoolean(_in, Skip(1)); }
        public int GetInt32() { return BitConverter.ToInt32(_in, Skip(4)); }
        public uint GetUInt32() { return BitConverter.ToUInt32(_in, Skip(4)); }
        public ulong GetUInt64() { return BitConverter.ToUInt64(_in, Skip(8)); }
        /// <summary>
        /// DateTime and TimeSpan are read as 8 bytes each, so CustomTypeSerializer's forms of them
        /// must be that long for the later fields to line up.
        /// </summary>
        public DateTime GetDateTime() { return (DateTime)CustomTypeSerializer.DeserializeDateTime(Take(8)); }
        public TimeSpan GetTimeSpan() { return (TimeSpan)CustomTypeSerializer.DeserializeTimeSpan(Take(8)); }

        public string GetString()
        {
            int count = GetInt32();
            return count < 0 ? null : Encoding.UTF8.GetString(_in, Skip(count), count);
        }

        public ulong[] GetUInt64Array()
        {
            int count = GetInt32();
            if (count < 0)
            {
                return null;
            }
            ulong[] result = new ulong[count];
            for (int i = 0; i < count; i++)
            {
                result[i] = GetUInt64();
            }
            return result;
        }

        public T GetData<T>() where T : struct, ICustomSerialize<T>
        {
            T result = new T();
            // The Int32 prefix says how many bytes belong to the nested struct. Only those bytes
            // go to its Deserialize, which reads them from a new buffer starting at 0.
            result.Deserialize(Take(GetInt32()), ref result);
            return result;
        }

        public T[] GetDataArray<T>() where T : struct, ICustomSerialize<T>
        {
            int count = GetInt32();
            if (count < 0)
            {
                return null;
            }
            T[] result = new T[count];
            for (int i = 0; i < count; i++)
            {
                result[i] = GetData<T>();
            }
            return result;
        }
    }
}
