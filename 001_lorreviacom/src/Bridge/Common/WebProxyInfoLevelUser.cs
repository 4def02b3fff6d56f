/*
 * User-level proxy settings, kept in the per-user registry area for the Bridge system under the
 * value WebProxyInfo. The packed string from the base class is encoded with CryptoP1 before it is
 * written and decoded after it is read.
 */
namespace lorrevia.com.Bridge.Common
{
    /// <summary>
    /// ユーザ単位WebProxy情報設定ユーティリティ
    /// </summary>
    public class WebProxyInfoLevelUser : WebProxyInfoBase
    {
        private const string c_CryptoKey = "CRYPTO_KEY_PLACEHOLDER";

        private string c_RegKey = "WebProxyInfo";

        public override string EncodeString
        {
            get
            {
                CryptoP1 oCryptoP1 = new CryptoP1(c_CryptoKey);
                return oCryptoP1.Encode(base.EncodeString);
            }
            set
            {
                CryptoP1 oCryptoP1 = new CryptoP1(c_CryptoKey);
                base.EncodeString = oCryptoP1.Decode(value);
            }
        }

        /// <summary>
        /// コンストラクタ（ユーザ格納領域から情報を取得）
        /// </summary>
        public WebProxyInfoLevelUser() : base()
        {
            // A missing value is read as an empty string and decoded before it reaches the base
            // setter, which clears the settings when the decoded text is empty.
            using (RegReader oRegReader = new RegReader(RegBase.RegTypeCode.User, BRGEnvironments.BridgeSystemCD))
            {
                this.EncodeString = oRegReader.GetString(c_RegKey, string.Empty);
            }
        }

        /// <summary>
        /// Refresh is not overridden, so other instances see a saved change only when they are
        /// constructed again.
        /// </summary>
        public override void Save()
        {
            using (RegWriter oRegWriter = new RegWriter(RegBase.RegTypeCode.User, BRGEnvironments.BridgeSystemCD))
            {
                oRegWriter.SaveString(c_RegKey, this.EncodeString);
            }
        }
    }
}
