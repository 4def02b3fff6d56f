/*
 * Turns an upload ID and an owner ID into one hex key for anonymous download, and turns such a key
 * back into the two IDs. Both methods use CryptoP1 with padding off. Its cipher key is built from
 * the download password, the authorization time string and c_AlphaKey, in that order. A key
 * therefore decodes only with the same password and the same time string that EncodeKey took from
 * SaveDateTimeWithMillisec.
 */
using lorrevia.com.Bridge.Common;

namespace lorrevia.com.DTS.Common
{
    public class AnonymosDownload
    {
        /// <summary>
        /// Appended last to the cipher key text in both methods; changing it makes every key issued
        /// before undecodable.
        /// </summary>
        private const string c_AlphaKey = "YOUR_ALPHA_KEY";
        public string EncodeKey(string inOwnerID, string inUploadID, UTCDateTime inAnonymousDownloadAuthorizationTime,string inAnonymousDownloadPassword)
        {
            CryptoP1 t_OwnerCrypto = new CryptoP1(inAnonymousDownloadPassword + inAnonymousDownloadAuthorizationTime.SaveDateTimeWithMillisec + c_AlphaKey);
            t_OwnerCrypto.Padding= false;
            // The upload ID comes first and the owner ID second, and DecodeKey splits the decoded
            // bytes in that order.
            byte[] t_Bytes = ConvertMethod.HexString2Byte(inUploadID + inOwnerID);
            t_Bytes = t_OwnerCrypto.Encode(t_Bytes);
            return ConvertMethod.Byte2HexString(t_Bytes);
        }
        public static bool DecodeKey(string inKey, string inAnonymousDownloadAuthorizationTimeString, string inAnonymousDownloadPassword,out string outOwnerID, out string outUploadID)
        {
            outOwnerID = null;
            outUploadID = null;
            if(!CheckMethod.IsHexString(inKey))
            {
                return false;
            }
            if (string.IsNullOrEmpty(inAnonymousDownloadAuthorizationTimeString))
            {
                return false;
            }
            // The time string must be exactly 17 characters and pass CheckMethod.IsSuji before it
            // is used as key material.
            if (inAnonymousDownloadAuthorizationTimeString.Length != 17)
            {
                return false;
            }
            if (!CheckMethod.IsSuji(inAnonymousDownloadAuthorizationTimeString))
            {
                return false;
            }
            if(string.IsNullOrEmpty(inAnonymousDownloadPassword))
            {
                return false;
            }
            byte[] t_KeyBytes = ConvertMethod.HexString2Byte(inKey);
            // Any exception while building the cipher or decoding is reported as a false result
            // rather than thrown.
            try
            {
                CryptoP1 t_Crypto = new CryptoP1(inAnonymousDownloadPassword + inAnonymousDownloadAuthorizationTimeString + c_AlphaKey);
                t_Crypto.Padding = false;
                t_KeyBytes = t_Crypto.Decode(t_KeyBytes);
            }
            catch
            {
                return false;
            }
            // A valid key decodes to 32 bytes, which is 64 hex characters: the first 32 are the
            // upload ID and the last 32 the owner ID. Any other length is rejected.
            if (t_KeyBytes.Length != 32)
            {
                return false;
            }
            string t_KeyString = ConvertMethod.Byte2HexString(t_KeyBytes);
            outUploadID = t_KeyString.Substring(0, 32);
            outOwnerID = t_KeyString.Substring(32, 32);
            return true;
        }
    }
}
