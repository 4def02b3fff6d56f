using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace lorrevia.com.Bridge.Common
{
    /// <summary>
    /// Conversions between bytes, strings and numbers; the byte and string helpers also serve as
    /// extension methods.
    /// </summary>
    public static class ConvertMethod
    {
        /// <summary>
        /// Upper-case hex text, two characters a byte.
        /// </summary>
        public static string Byte2HexString(this byte[] inBytes)
        {
            var sb = new StringBuilder(inBytes.Length * 2);
            foreach (byte b in inBytes)
            {
                sb.Append(b.ToString("X2"));
            }
            return sb.ToString();
        }

        public static byte[] HexString2Byte(string inHexString)
        {
            if (inHexString.Length % 2 != 0)
            {
                throw new FormatException("Hex String Length Error");
            }
            byte[] outBytes = new byte[inHexString.Length / 2];
            for (int i = 0; i < outBytes.Length; i++)
            {
                outBytes[i] = Convert.ToByte(inHexString.Substring(i * 2, 2), 16);
            }
            return outBytes;
        }

        public static string Byte2Base64(this byte[] inBytes)
        {
            return Convert.ToBase64String(inBytes);
        }

        public static byte[] Base642Byte(string inBase64)
        {
            return Convert.FromBase64String(inBase64);
        }

        public static byte[] String2UTF8Byte(string inString)
        {
            return Encoding.UTF8.GetBytes(inString);
        }

        public static string UTF8Byte2String(byte[] inBytes)
        {
            return Encoding.UTF8.GetString(inBytes);
        }

        public static byte[] Int2BigEndianBytes(int inValue)
        {
            return new byte[] { (byte)(inValue >> 24), (byte)(inValue >> 16), (byte)(inValue >> 8), (byte)inValue };
        }

        public static byte[] Long2BigEndianBytes(long inValue)
        {
            byte[] outBytes = new byte[8];
            for (int i = 0; i < 8; i++)
            {
                outBytes[i] = (byte)(inValue >> (56 - i * 8));
            }
            return outBytes;
        }

        public static int BigEndianBytes2Int(byte[] inBytes)
        {
            return (inBytes[0] << 24) | (inBytes[1] << 16) | (inBytes[2] << 8) | inBytes[3];
        }

        public static long BigEndianBytes2Long(byte[] inBytes)
        {
            long outValue = 0;
            for (int i = 0; i < 8; i++)
            {
                outValue = (outValue << 8) | inBytes[i];
            }
            return outValue;
        }

        /// <summary>
        /// Replaces every key of the dictionary found in the input by its value.
        /// </summary>
        public static string StringReplace(string inString, Dictionary<string, string> inReplaces, bool inIgnoreCase)
        {
            string outString = inString;
            foreach (var kv in inReplaces)
            {
                outString = System.Text.RegularExpressions.Regex.Replace(
                    outString,
                    System.Text.RegularExpressions.Regex.Escape(kv.Key),
                    kv.Value.Replace("$", "$$"),
                    inIgnoreCase ? System.Text.RegularExpressions.RegexOptions.IgnoreCase : System.Text.RegularExpressions.RegexOptions.None);
            }
            return outString;
        }

        public static byte[] GetSHA256(this byte[] inBytes)
        {
            using (var sha = SHA256.Create())
            {
                return sha.ComputeHash(inBytes);
            }
        }

        /// <summary>
        /// MD5 of the UTF-8 bytes of the string.
        /// </summary>
        public static byte[] GetMD5_UTF8(this string inString)
        {
            using (var md5 = MD5.Create())
            {
                return md5.ComputeHash(String2UTF8Byte(inString));
            }
        }
    }
}
