// Replacement for the Photon client library (ExitGames.Client.Photon): the wire format. Requests,
// responses and events become bytes with a type-tagged binary writer and are read back on the
// other side. Supported values: null, bool, byte, short, int, long, float, double, string, enums
// (sent as their underlying number, read back as that number), one-dimensional arrays of
// supported types (object[] included), Dictionary<K,V> of supported types, and every type
// registered through PhotonPeer.RegisterType. Anything else is refused.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ExitGames.Client.Photon
{
    internal static class PhotonSerializer
    {
        private const byte TNull = 0, TObject = 1, TBool = 2, TByte = 3, TShort = 4, TInt = 5, TLong = 6,
            TFloat = 7, TDouble = 8, TString = 9, TArray = 10, TDictionary = 11, TCustom = 12;
        private const byte MRequest = 1, MResponse = 2, MEvent = 3;

        private sealed class Custom
        {
            public Type Type;
            public byte Code;
            public SerializeMethod Serialize;
            public DeserializeMethod Deserialize;
        }

        private static readonly Dictionary<Type, Custom> _byType = new Dictionary<Type, Custom>();
        private static readonly Dictionary<byte, Custom> _byCode = new Dictionary<byte, Custom>();

        public static bool RegisterType(Type type, byte code, SerializeMethod serialize, DeserializeMethod deserialize)
        {
            if (type == null || serialize == null || deserialize == null)
                return false;
            lock (_byType)
            {
                if (_byType.ContainsKey(type) || _byCode.ContainsKey(code))
                    return false;
                var c = new Custom { Type = type, Code = code, Serialize = serialize, Deserialize = deserialize };
                _byType.Add(type, c);
                _byCode.Add(code, c);
                return true;
            }
        }

        public static byte[] SerializeRequest(OperationRequest r)
        {
            return Write(MRequest, r.OperationCode, 0, null, r.Parameters);
        }

        public static byte[] SerializeResponse(OperationResponse r)
        {
            return Write(MResponse, r.OperationCode, r.ReturnCode, r.DebugMessage, r.Parameters);
        }

        public static byte[] SerializeEvent(EventData e)
        {
            return Write(MEvent, e.Code, 0, null, e.Parameters);
        }

        /// <summary>An OperationRequest, OperationResponse or EventData read from its bytes.</summary>
        public static object DeserializeMessage(byte[] data)
        {
            using (var r = new BinaryReader(new MemoryStream(data), Encoding.UTF8))
            {
                byte kind = r.ReadByte();
                byte code = r.ReadByte();
                switch (kind)
                {
                    case MRequest:
                        return new OperationRequest { OperationCode = code, Parameters = ReadParameters(r) };
                    case MResponse:
                        short ret = r.ReadInt16();
                        string msg = r.ReadBoolean() ? r.ReadString() : null;
                        return new OperationResponse { OperationCode = code, ReturnCode = ret, DebugMessage = msg, Parameters = ReadParameters(r) };
                    case MEvent:
                        return new EventData { Code = code, Parameters = ReadParameters(r) };
                }
                throw new InvalidDataException("Unknown message kind " + kind + ".");
            }
        }

        /// <summary>
        /// The layout is this stub's own, not the Protocol16 or Protocol18 encoding the Photon
        /// library sends, so only DeserializeMessage here can read it back. The layout is the kind
        /// byte and the code byte, then, for responses only, the return code as a short, a bool and
        /// the debug string if present. Next comes an int count (−1 stands for null parameters) and
        /// each key byte with its tagged value. Example: a request with code 5 and null parameters
        /// becomes 1, 5, FF FF FF FF.
        /// </summary>
        private static byte[] Write(byte kind, byte code, short returnCode, string message, Dictionary<byte, object> parameters)
        {
            var ms = new MemoryStream();
            using (var w = new BinaryWriter(ms, Encoding.UTF8))
            {
                w.Write(kind);
                w.Write(code);
                if (kind == MResponse)
                {
                    w.Write(returnCode);
                    w.Write(message != null);
                    if (message != null)
                        w.Write(message);
                }
                int count = parameters == null ? -1 : parameters.Count;
                w.Write(count);
                if (parameters != null)
                {
                    foreach (var p in parameters)
                    {
                        w.Write(p.Key);
                        WriteValue(w, p.Value);
                    }
                }
            }
            return ms.ToArray();
        }

        private static Dictionary<byte, object> ReadParameters(BinaryReader r)
        {
            int count = r.ReadInt32();
            if (count < 0)
                return null;
            var d = new Dictionary<byte, object>(count);
            for (int i = 0; i < count; i++)
            {
                byte key = r.ReadByte();
                d[key] = ReadValue(r);
            }
            return d;
        }

        private static Custom FindCustom(Type t)
        {
            lock (_byType)
            {
                Custom c;
                return _byType.TryGetValue(t, out c) ? c : null;
            }
        }

        // The type descriptor: a tag, then the custom code, the element type or the key and value types.
        private static void WriteType(BinaryWriter w, Type t)
        {
            Custom c = FindCustom(t);
            if (c != null) { w.Write(TCustom); w.Write(c.Code); return; }
            if (t.IsEnum) { WriteType(w, Enum.GetUnderlyingType(t)); return; }
            if (t == typeof(object)) { w.Write(TObject); return; }
            if (t == typeof(bool)) { w.Write(TBool); return; }
            if (t == typeof(byte)) { w.Write(TByte); return; }
            if (t == typeof(short)) { w.Write(TShort); return; }
            if (t == typeof(int)) { w.Write(TInt); return; }
            if (t == typeof(long)) { w.Write(TLong); return; }
            if (t == typeof(float)) { w.Write(TFloat); return; }
            if (t == typeof(double)) { w.Write(TDouble); return; }
            if (t == typeof(string)) { w.Write(TString); return; }
            if (t.IsArray && t.GetArrayRank() == 1)
            {
                w.Write(TArray);
                WriteType(w, t.GetElementType());
                return;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>))
            {
                Type[] args = t.GetGenericArguments();
                w.Write(TDictionary);
                WriteType(w, args[0]);
                WriteType(w, args[1]);
                return;
            }
            throw new NotSupportedException("Type " + t.FullName + " cannot be serialized; register it with PhotonPeer.RegisterType.");
        }

        private static Type ReadType(BinaryReader r, byte tag)
        {
            switch (tag)
            {
                case TObject: return typeof(object);
                case TBool: return typeof(bool);
                case TByte: return typeof(byte);
                case TShort: return typeof(short);
                case TInt: return typeof(int);
                case TLong: return typeof(long);
                case TFloat: return typeof(float);
                case TDouble: return typeof(double);
                case TString: return typeof(string);
                case TArray: return ReadType(r, r.ReadByte()).MakeArrayType();
                case TDictionary:
                    Type k = ReadType(r, r.ReadByte());
                    Type v = ReadType(r, r.ReadByte());
                    return typeof(Dictionary<,>).MakeGenericType(k, v);
                case TCustom:
                    byte code = r.ReadByte();
                    lock (_byType)
                    {
                        Custom c;
                        if (_byCode.TryGetValue(code, out c))
                            return c.Type;
                    }
                    throw new InvalidDataException("Custom type code " + code + " is not registered.");
            }
            throw new InvalidDataException("Unknown type tag " + tag + ".");
        }

        private static void WriteValue(BinaryWriter w, object value)
        {
            if (value == null)
            {
                w.Write(TNull);
                return;
            }
            Type t = value.GetType();
            WriteType(w, t);
            WritePayload(w, t, value);
        }

        private static void WritePayload(BinaryWriter w, Type t, object value)
        {
            Custom c = FindCustom(t);
            if (c != null)
            {
                byte[] bytes = c.Serialize(value) ?? new byte[0];
                w.Write(bytes.Length);
                w.Write(bytes);
                return;
            }
            if (t.IsEnum)
            {
                Type u = Enum.GetUnderlyingType(t);
                WritePayload(w, u, Convert.ChangeType(value, u));
                return;
            }
            switch (Type.GetTypeCode(t))
            {
                case TypeCode.Boolean: w.Write((bool)value); return;
                case TypeCode.Byte: w.Write((byte)value); return;
                case TypeCode.Int16: w.Write((short)value); return;
                case TypeCode.Int32: w.Write((int)value); return;
                case TypeCode.Int64: w.Write((long)value); return;
                case TypeCode.Single: w.Write((float)value); return;
                case TypeCode.Double: w.Write((double)value); return;
                case TypeCode.String: w.Write((string)value); return;
            }
            if (t.IsArray)
            {
                var array = (Array)value;
                w.Write(array.Length);
                if (IsByteArray(t))
                {
                    // Raw bytes, as byte[] (an array of byte-based enums arrives as byte[]).
                    foreach (object e in array)
                        w.Write(Convert.ToByte(e));
                    return;
                }
                foreach (object e in array)
                    WriteValue(w, e);
                return;
            }
            var dict = (IDictionary)value;
            w.Write(dict.Count);
            foreach (DictionaryEntry e in dict)
            {
                WriteValue(w, e.Key);
                WriteValue(w, e.Value);
            }
        }

        private static bool IsByteArray(Type t)
        {
            if (!t.IsArray)
                return false;
            Type e = t.GetElementType();
            if (FindCustom(e) != null)
                return false;
            return e == typeof(byte) || (e.IsEnum && Enum.GetUnderlyingType(e) == typeof(byte));
        }

        private static object ReadValue(BinaryReader r)
        {
            byte tag = r.ReadByte();
            if (tag == TNull)
                return null;
            Type t = ReadType(r, tag);
            return ReadPayload(r, t);
        }

        private static object ReadPayload(BinaryReader r, Type t)
        {
            Custom c = FindCustom(t);
            if (c != null)
                return c.Deserialize(r.ReadBytes(r.ReadInt32()));
            switch (Type.GetTypeCode(t))
            {
                case TypeCode.Boolean: return r.ReadBoolean();
                case TypeCode.Byte: return r.ReadByte();
                case TypeCode.Int16: return r.ReadInt16();
                case TypeCode.Int32: return r.ReadInt32();
                case TypeCode.Int64: return r.ReadInt64();
                case TypeCode.Single: return r.ReadSingle();
                case TypeCode.Double: return r.ReadDouble();
                case TypeCode.String: return r.ReadString();
            }
            if (IsByteArray(t))
                return r.ReadBytes(r.ReadInt32());
            if (t.IsArray)
            {
                int n = r.ReadInt32();
                var array = Array.CreateInstance(t.GetElementType(), n);
                for (int i = 0; i < n; i++)
                    array.SetValue(ReadValue(r), i);
                return array;
            }
            var dict = (IDictionary)Activator.CreateInstance(t);
            int count = r.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                object key = ReadValue(r);
                dict[key] = ReadValue(r);
            }
            return dict;
        }
    }
}
