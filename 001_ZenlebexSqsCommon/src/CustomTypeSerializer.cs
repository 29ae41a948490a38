/*
 * Converts a few Unity and system value types to and from byte arrays with BitConverter, so the
 * byte order is that of the running machine. Every method takes or returns object, so callers pass
 * boxed values, and unboxing a different type, such as an int passed to SerializeUint, throws
 * InvalidCastException. Deserializers do not check content: on a null or wrongly sized array they
 * return the type's default value.
 */
using System;
using System.Text;
using UnityEngine;

namespace Zenlebex.Sqs.Common {
	public static class CustomTypeSerializer {
		/// <summary>
		/// Byte sizes of the primitives; vector sizes are multiples of the float size, so a Vector3
		/// takes 12 bytes.
		/// </summary>
		public const int SIZEOF_FLOAT = 4;
		public const int SIZEOF_LONG = 8;
		public const int SIZEOF_INT = 4;
		public const int SIZEOF_VECTOR2 = 2 * SIZEOF_FLOAT;
		public const int SIZEOF_VECTOR3 = 3 * SIZEOF_FLOAT;
		public const int SIZEOF_VECTOR4 = 4 * SIZEOF_FLOAT;

		//Vector2
		public static byte[] SerializeVector2(object obj) {
			Vector2 inval = (Vector2)obj;
			byte[] buffer = new byte[SIZEOF_VECTOR2];

			System.Array.Copy(System.BitConverter.GetBytes(inval.x), 0, buffer, 0, SIZEOF_FLOAT);
			System.Array.Copy(System.BitConverter.GetBytes(inval.y), 0, buffer, SIZEOF_FLOAT, SIZEOF_FLOAT);

			return buffer;
		}

		/// <summary>
		/// Input shorter than 8 bytes yields a zero vector; longer input is accepted and bytes from
		/// offset 8 on are ignored.
		/// </summary>
		public static object DeserializeVector2(byte[] source) {
			if(source == null || source.Length < SIZEOF_VECTOR2) {
				return new Vector2();
			}

			Vector2 outval = new Vector2();
			outval.x = System.BitConverter.ToSingle(source, 0);
			outval.y = System.BitConverter.ToSingle(source, SIZEOF_FLOAT);

			return outval;
		}

		//Vector3
		public static byte[] SerializeVector3(object obj) {
			Vector3 inval = (Vector3)obj;
			byte[] buffer = new byte[SIZEOF_VECTOR3];

			System.Array.Copy(System.BitConverter.GetBytes(inval.x), 0, buffer, 0, SIZEOF_FLOAT);
			System.Array.Copy(System.BitConverter.GetBytes(inval.y), 0, buffer, SIZEOF_FLOAT, SIZEOF_FLOAT);
			System.Array.Copy(System.BitConverter.GetBytes(inval.z), 0, buffer, 2 * SIZEOF_FLOAT, SIZEOF_FLOAT);

			return buffer;
		}

		public static object DeserializeVector3(byte[] source) {
			if(source == null || source.Length < SIZEOF_VECTOR3) {
				return new Vector3();
			}

			Vector3 outval = new Vector3();
			outval.x = System.BitConverter.ToSingle(source, 0);
			outval.y = System.BitConverter.ToSingle(source, SIZEOF_FLOAT);
			outval.z = System.BitConverter.ToSingle(source, 2 * SIZEOF_FLOAT);

			return outval;
		}

		//Vector4
		public static byte[] SerializeVector4(object obj) {
			Vector4 inval = (Vector4)obj;
			byte[] buffer = new byte[SIZEOF_VECTOR4];

			System.Array.Copy(System.BitConverter.GetBytes(inval.w), 0, buffer, 0, SIZEOF_FLOAT);
			System.Array.Copy(System.BitConverter.GetBytes(inval.x), 0, buffer, SIZEOF_FLOAT, SIZEOF_FLOAT);
			System.Array.Copy(System.BitConverter.GetBytes(inval.y), 0, buffer, 2 * SIZEOF_FLOAT, SIZEOF_FLOAT);
			System.Array.Copy(System.BitConverter.GetBytes(inval.z), 0, buffer, 3 * SIZEOF_FLOAT, SIZEOF_FLOAT);

			return buffer;
		}

		public static object DeserializeVector4(byte[] source) {
			if(source == null || source.Length < SIZEOF_VECTOR4) {
				return new Vector4();
			}

			Vector4 outval = new Vector4();
			outval.w = System.BitConverter.ToSingle(source, 0);
			outval.x = System.BitConverter.ToSingle(source, SIZEOF_FLOAT);
			outval.y = System.BitConverter.ToSingle(source, 2 * SIZEOF_FLOAT);
			outval.z = System.BitConverter.ToSingle(source, 3 * SIZEOF_FLOAT);

			return outval;
		}

		//System.Guid
		public static byte[] SerializeGuid(object obj) {
			return ((System.Guid)obj).ToByteArray();
		}

		/// <summary>
		/// A Guid is 16 bytes, the same as SIZEOF_VECTOR4; any other length, including a longer
		/// one, gives Guid.Empty.
		/// </summary>
		public static object DeserializeGuid(byte[] source) {
			if(source == null || source.Length != SIZEOF_VECTOR4) {
				return new System.Guid();
			}

			return new System.Guid(source);
		}

		//System.DateTime
		public static byte[] SerializeDateTime(object obj) {
			return System.BitConverter.GetBytes(((System.DateTime)obj).ToBinary());
		}

		public static object DeserializeDateTime(byte[] source) {
			if(source == null || source.Length != SIZEOF_LONG) {
				return new System.DateTime();
			}

			return System.DateTime.FromBinary(System.BitConverter.ToInt64(source, 0));
		}

		//System.TimeSpan
		public static byte[] SerializeTimeSpan(object obj) {
			return System.BitConverter.GetBytes(((System.TimeSpan)obj).Ticks);
		}

		/// <summary>
		/// Stores the raw tick count; a wrong length returns TimeSpan.Zero.
		/// </summary>
		public static object DeserializeTimeSpan(byte[] source) {
			if(source == null || source.Length != SIZEOF_LONG) {
				return new System.TimeSpan();
			}

			return new System.TimeSpan(System.BitConverter.ToInt64(source, 0));
		}

		//uLong
		public static byte[] SerializeUlong(object obj) {
			ulong inval = (ulong)obj;
			return System.BitConverter.GetBytes(inval);
		}

		/// <summary>
		/// Unlike the vector readers, these integer readers require the exact length, so 9 bytes
		/// for a ulong also give 0.
		/// </summary>
		public static object DeserializeUlong(byte[] source) {
			if(source == null || source.Length != 8) {
				return (ulong)0;
			}

			return System.BitConverter.ToUInt64(source, 0);
		}

		//uInt
		public static byte[] SerializeUint(object obj) {
			uint inval = (uint)obj;
			return System.BitConverter.GetBytes(inval);
		}

		public static object DeserializeUint(byte[] source) {
			if(source == null || source.Length != 4) {
				return (uint)0;
			}

			return System.BitConverter.ToUInt32(source, 0);
		}

		//uShort
		public static byte[] SerializeUshort(object obj) {
			ushort inval = (ushort)obj;
			return System.BitConverter.GetBytes(inval);
		}

		public static object DeserializeUshort(byte[] source) {
			if(source == null || source.Length != 2) {
				return (ushort)0;
			}

			return System.BitConverter.ToUInt16(source, 0);
		}
	}
}
