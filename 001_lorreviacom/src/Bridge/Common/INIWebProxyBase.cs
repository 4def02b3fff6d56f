/*
 * Loads and saves proxy settings held in an INI file chosen by system code and file name, and
 * exposes them as plain properties. The constructor loads at once; Reload always rereads, while
 * Refresh rereads only when INIFile.Refresh returns true. The account, password and domain are
 * stored encoded with CryptoP2, decoded on load and encoded on save, and empty values stay empty.
 * Save writes every field and then empties the SOAP client pools so that clients made later pick
 * up the new proxy.
 */
namespace lorrevia.com.Bridge.Common
{
    /// <summary>
    /// INIファイル（BRGWebProxy.ini）
    /// </summary>
    public abstract class INIWebProxyBase
    {
        private string m_SystemCD;
        private string m_FileName;
        /// <summary>
        /// Set by every doLoad, so after construction ExistsINIFile, INIFilePath, Refresh and Save
        /// can rely on it.
        /// </summary>
        private INIFile m_INIFile;

        private const string c_CryptoKey1 = "CRYPTO_KEY_PLACEHOLDER";
        private const string c_CryptoKey2 = "010000";
        /// <summary>
        /// Built on first use from the two key constants joined together, then reused for all three
        /// credential fields.
        /// </summary>
        private CryptoP2 m_Crypto;

        private CryptoP2 Crypto
        {
            get
            {
                if (m_Crypto == null)
                {
                    m_Crypto = new CryptoP2(c_CryptoKey1 + c_CryptoKey2);
                }
                return m_Crypto;
            }
        }

        private const string c_UseProxyServer = "UseProxyServer";
        private const string c_UseProxyServerSettings = "UseProxyServerSettings";
        private const string c_ProxyServerFQDN = "ProxyServerFQDN";
        private const string c_ProxyServerPort = "ProxyServerPort";
        private const string c_UseProxyDefaultCredential = "UseProxyDefaultCredential";
        private const string c_UseProxyClearTextCredential = "UseProxyClearTextCredential";
        private const string c_ProxyServerUserCD = "ProxyServerUserCD";
        private const string c_ProxyServerUserPassword = "ProxyServerUserPassword";
        private const string c_ProxyServerUserDomain = "ProxyServerUserDomain";

        public bool UseProxyServer { get; set; }
        public bool UseProxyServerSettings { get; set; }
        public string ProxyServerFQDN { get; set; }
        public int ProxyServerPort { get; set; }
        public bool UseProxyDefaultCredential { get; set; }
        public bool UseProxyClearTextCredential { get; set; }
        public string ProxyServerUserCD { get; set; }
        public string ProxyServerUserPassword { get; set; }
        public string ProxyServerUserDomain { get; set; }

        public INIWebProxyBase(string inSystemCD, string inFileName)
            : base()
        {
            this.m_SystemCD = inSystemCD;
            this.m_FileName = inFileName;

            this.Reload();
        }

        public void Reload()
        {
            this.doLoad();
        }

        public bool ExistsINIFile
        {
            get
            {
                return m_INIFile.INIAttribute.Exists;
            }
        }

        public string INIFilePath
        {
            get
            {
                return m_INIFile.INIFilePath;
            }
        }

        private void doLoad()
        {
            // A new INIFile replaces the previous one on each load, so a later Save writes through
            // the freshly read file.
            m_INIFile = new INIFile(
                new BRGEnvironments(m_SystemCD).INIFileFolderPath,
                m_FileName,
                false, false);

            // Defaults when a key is missing: proxy off, explicit settings off, port 80, and
            // neither kind of credential.
            this.UseProxyServer = m_INIFile[c_UseProxyServer].GetBoolSingleValue(false);
            this.UseProxyServerSettings = m_INIFile[c_UseProxyServerSettings].GetBoolSingleValue(false);
            this.ProxyServerFQDN = m_INIFile[c_ProxyServerFQDN].SingleValue;
            this.ProxyServerPort = m_INIFile[c_ProxyServerPort].GetIntSingleValue(80);
            this.UseProxyDefaultCredential = m_INIFile[c_UseProxyDefaultCredential].GetBoolSingleValue(false);
            this.UseProxyClearTextCredential = m_INIFile[c_UseProxyClearTextCredential].GetBoolSingleValue(false);

            // Empty values skip Decode and stay empty, so an unset credential never goes through
            // the cipher; the password and domain below follow the same rule.
            if (m_INIFile[c_ProxyServerUserCD].SingleValue.Length == 0)
            {
                this.ProxyServerUserCD = string.Empty;
            }
            else
            {
                this.ProxyServerUserCD = Crypto.Decode(m_INIFile[c_ProxyServerUserCD].SingleValue);
            }
            if (m_INIFile[c_ProxyServerUserPassword].SingleValue.Length == 0)
            {
                this.ProxyServerUserPassword = string.Empty;
            }
            else
            {
                this.ProxyServerUserPassword = Crypto.Decode(m_INIFile[c_ProxyServerUserPassword].SingleValue);
            }
            if (m_INIFile[c_ProxyServerUserDomain].SingleValue.Length == 0)
            {
                this.ProxyServerUserDomain = string.Empty;
            }
            else
            {
                this.ProxyServerUserDomain = Crypto.Decode(m_INIFile[c_ProxyServerUserDomain].SingleValue);
            }
        }

        public bool Refresh()
        {
            // When INIFile.Refresh returns false the properties keep their current values, unsaved
            // edits included, and false is returned.
            if (!m_INIFile.Refresh())
            {
                return false;
            }
            this.doLoad();
            return true;
        }

        /// <summary>
        /// Overwrites every key from the properties and encodes the non-empty credentials;
        /// ProxyServerFQDN is written as it is.
        /// </summary>
        public void Save()
        {
            m_INIFile[c_UseProxyServer].SetBoolSingleValue(this.UseProxyServer);
            m_INIFile[c_UseProxyServerSettings].SetBoolSingleValue(this.UseProxyServerSettings);
            m_INIFile[c_ProxyServerFQDN].SetStringSingleValue(this.ProxyServerFQDN);
            m_INIFile[c_ProxyServerPort].SetIntSingleValue(this.ProxyServerPort);
            m_INIFile[c_UseProxyDefaultCredential].SetBoolSingleValue(this.UseProxyDefaultCredential);
            m_INIFile[c_UseProxyClearTextCredential].SetBoolSingleValue(this.UseProxyClearTextCredential);

            // Length is read on each credential, so these properties must hold strings, empty for
            // none, when Save is called.
            if (this.ProxyServerUserCD.Length == 0)
            {
                m_INIFile[c_ProxyServerUserCD].SetStringSingleValue(string.Empty);
            }
            else
            {
                m_INIFile[c_ProxyServerUserCD].SetStringSingleValue(Crypto.Encode(this.ProxyServerUserCD));
            }
            if (this.ProxyServerUserPassword.Length == 0)
            {
                m_INIFile[c_ProxyServerUserPassword].SetStringSingleValue(string.Empty);
            }
            else
            {
                m_INIFile[c_ProxyServerUserPassword].SetStringSingleValue(Crypto.Encode(this.ProxyServerUserPassword));
            }
            if (this.ProxyServerUserDomain.Length == 0)
            {
                m_INIFile[c_ProxyServerUserDomain].SetStringSingleValue(string.Empty);
            }
            else
            {
                m_INIFile[c_ProxyServerUserDomain].SetStringSingleValue(Crypto.Encode(this.ProxyServerUserDomain));
            }
            m_INIFile.Save(m_SystemCD);

            // Pooled SOAP clients keep the proxy they were built with, so the pools are dropped
            // and later GetSOAPClient calls build new pools and clients instead of reusing ones
            // configured before the save.
            SOAPClientStack.ClearSOAPClient();
        }
    }
}
