using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace Zenlebex.Sqs.Common
{
    /// <summary>
    /// Small helpers shared by the common code and the client.
    /// </summary>
    public static class CommonUtility
    {
        /// <summary>
        /// The items joined by commas, for logs: "1,2,3". A null array gives "null".
        /// </summary>
        public static string GetArrayString<T>(T[] array)
        {
            return array == null ? "null" : string.Join(",", array);
        }

        /// <summary>
        /// True when both are null, or both have equal items in the same order.
        /// </summary>
        public static bool ArrayEqual<T>(T[] a, T[] b)
        {
            if (a == null || b == null)
            {
                return a == b;
            }
            if (a.Length != b.Length)
            {
                return false;
            }
            for (int i = 0; i < a.Length; i++)
            {
                if (!Equals(a[i], b[i]))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Reads "x,y,z", with or without brackets: "(1, 2.5, 3)" gives (1, 2.5, 3).
        /// </summary>
        public static Vector3 ParseStringToVector3(string value)
        {
            string[] parts = value.Trim('(', ')', ' ').Split(',');
            return new Vector3(float.Parse(parts[0]), float.Parse(parts[1]), float.Parse(parts[2]));
        }

        /// <summary>
        /// The text without leading and trailing white space; null stays null.
        /// </summary>
        public static string Trim(string value)
        {
            return value == null ? null : value.Trim();
        }

        /// <summary>
        /// Turns each number into the enum member of that value.
        /// </summary>
        public static void TArrToEnumArr<T, TEnum>(T[] source, out TEnum[] result)
        {
            result = new TEnum[source.Length];
            for (int i = 0; i < source.Length; i++)
            {
                result[i] = (TEnum)Enum.ToObject(typeof(TEnum), source[i]);
            }
        }

        /// <summary>
        /// The MD5 of the text's UTF-8 bytes, as 32 lower-case hex digits.
        /// </summary>
        public static string GetMD5(string text)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text));
                StringBuilder builder = new StringBuilder();
                foreach (byte b in hash)
                {
                    builder.Append(b.ToString("x2"));
                }
                return builder.ToString();
            }
        }
    }
}
