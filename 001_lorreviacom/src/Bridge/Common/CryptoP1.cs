using System;
using System.Security.Cryptography;

namespace lorrevia.com.Bridge.Common
{
    /// <summary>
    /// Symmetric encryption (AES-256-CBC) with a key and an initial vector derived from text keys.
    /// Without padding the length of the input must be a multiple of 16 bytes and is kept.
    /// </summary>
    public class CryptoP1
    {
        private byte[] m_Key;
        private byte[] m_IV;

        /// <summary>
        /// PKCS7 padding when true (the default); none when false.
        /// </summary>
        public bool Padding { get; set; }

        public CryptoP1(string inKey)
            : this(inKey, inKey, true)
        { }

        /// <param name="inKey">text the AES key is derived from</param>
        /// <param name="inIVKey">text the initial vector is derived from</param>
        /// <param name="inPadding">initial value of Padding</param>
        public CryptoP1(string inKey, string inIVKey, bool inPadding)
            : this(ConvertMethod.String2UTF8Byte(inKey).GetSHA256(), ConvertMethod.String2UTF8Byte("P1" + inIVKey).GetSHA256(), inPadding)
        { }

        /// <summary>
        /// The key as it is; the first 16 bytes of inIV as the initial vector.
        /// </summary>
        internal CryptoP1(byte[] inKey, byte[] inIV, bool inPadding)
        {
            m_Key = inKey;
            m_IV = new byte[16];
            Array.Copy(inIV, m_IV, 16);
            this.Padding = inPadding;
        }

        public byte[] Encode(byte[] inBytes)
        {
            using (var aes = doCreate())
            using (var t = aes.CreateEncryptor())
            {
                return t.TransformFinalBlock(inBytes, 0, inBytes.Length);
            }
        }

        public byte[] Decode(byte[] inBytes)
        {
            using (var aes = doCreate())
            using (var t = aes.CreateDecryptor())
            {
                return t.TransformFinalBlock(inBytes, 0, inBytes.Length);
            }
        }

        /// <summary>
        /// UTF-8 text in, Base64 text out; empty stays empty.
        /// </summary>
        public string Encode(string inString)
        {
            if (string.IsNullOrEmpty(inString))
            {
                return string.Empty;
            }
            return this.Encode(ConvertMethod.String2UTF8Byte(inString)).Byte2Base64();
        }

        public string Decode(string inString)
        {
            if (string.IsNullOrEmpty(inString))
            {
                return string.Empty;
            }
            return ConvertMethod.UTF8Byte2String(this.Decode(ConvertMethod.Base642Byte(inString)));
        }

        private Aes doCreate()
        {
            var aes = Aes.Create();
            aes.Mode = CipherMode.CBC;
            aes.Padding = this.Padding ? PaddingMode.PKCS7 : PaddingMode.None;
            aes.Key = m_Key;
            aes.IV = m_IV;
            return aes;
        }
    }
}
