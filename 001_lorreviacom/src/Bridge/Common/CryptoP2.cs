namespace lorrevia.com.Bridge.Common
{
    /// <summary>
    /// Symmetric encryption (AES-256-CBC) with a key and an initial vector both derived from one
    /// text key. Without padding the length of the input must be a multiple of 16 bytes and is kept.
    /// </summary>
    public class CryptoP2
    {
        public enum PaddingCode
        {
            PKCS7,
            None,
        }

        private CryptoP1 m_Crypto;

        public CryptoP2(string inKey)
            : this(inKey, PaddingCode.PKCS7)
        { }

        public CryptoP2(string inKey, PaddingCode inPadding)
        {
            m_Crypto = new CryptoP1(
                ConvertMethod.String2UTF8Byte(inKey).GetSHA256(),
                ConvertMethod.String2UTF8Byte("P2" + inKey).GetSHA256(),
                inPadding != PaddingCode.None);
        }

        public byte[] Encode(byte[] inBytes)
        {
            return m_Crypto.Encode(inBytes);
        }

        public byte[] Decode(byte[] inBytes)
        {
            return m_Crypto.Decode(inBytes);
        }

        /// <summary>
        /// UTF-8 text in, Base64 text out; empty stays empty.
        /// </summary>
        public string Encode(string inString)
        {
            return m_Crypto.Encode(inString);
        }

        public string Decode(string inString)
        {
            return m_Crypto.Decode(inString);
        }
    }
}
