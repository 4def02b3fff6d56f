/*
 * Holds one set of proxy settings and turns it into an IWebProxy for requests. Subclasses load and
 * save the values from their own storage by overriding Refresh and Save, which do nothing here.
 * EncodeString packs the same nine values into one string and reads them back. The constructor
 * calls Clear, so a new object starts with the proxy off, port 80 and empty strings.
 */
using System.Net;

namespace lorrevia.com.Bridge.Common
{
    /// <summary>
    /// WebProxy情報規定クラス
    /// </summary>
    public abstract class WebProxyInfoBase
    {
        /// <summary>
        /// Master switch: when false, GetWebProxy returns null whatever the other fields hold.
        /// </summary>
        private bool m_UseProxyServer;
        /// <summary>
        /// True uses ProxyServerFQDN and ProxyServerPort; false uses the system proxy.
        /// </summary>
        private bool m_UseProxyServerSettings;
        private string m_ProxyServerFQDN;
        private int m_ProxyServerPort;
        private bool m_UseProxyDefaultCredential;
        private bool m_UseProxyClearTextCredential;
        private string m_ProxyServerUserCD;
        private string m_ProxyServerUserPassword;
        private string m_ProxyServerUserDomain;

        /// <summary>
        /// WebProxy利用
        /// </summary>
        public bool UseProxyServer
        {
            get
            {
                return m_UseProxyServer;
            }
            set
            {
                m_UseProxyServer = value;
            }
        }
        /// <summary>
        /// サーバの接続情報使用
        /// </summary>
        public bool UseProxyServerSettings
        {
            get
            {
                return m_UseProxyServerSettings;
            }
            set
            {
                m_UseProxyServerSettings = value;
            }
        }
        /// <summary>
        /// プロキシに対するFQDN
        /// </summary>
        public string ProxyServerFQDN
        {
            get
            {
                return m_ProxyServerFQDN;
            }
            set
            {
                m_ProxyServerFQDN = value;
            }
        }
        /// <summary>
        /// プロキシに対するポート番号（指定なし：80）
        /// </summary>
        public int ProxyServerPort
        {
            get
            {
                return m_ProxyServerPort;
            }
            set
            {
                m_ProxyServerPort = value;
            }
        }
        /// <summary>
        /// 認証方式 = Windows認証
        /// </summary>
        public bool UseProxyDefaultCredential
        {
            get
            {
                return m_UseProxyDefaultCredential;
            }
            set
            {
                m_UseProxyDefaultCredential = value;
            }
        }
        /// <summary>
        /// 認証方式 = 基本認証
        /// </summary>
        public bool UseProxyClearTextCredential
        {
            get
            {
                return m_UseProxyClearTextCredential;
            }
            set
            {
                m_UseProxyClearTextCredential = value;
            }
        }
        /// <summary>
        /// アカウント
        /// </summary>
        public string ProxyServerUserCD
        {
            get
            {
                return m_ProxyServerUserCD;
            }
            set
            {
                m_ProxyServerUserCD = value;
            }
        }
        /// <summary>
        /// パスワード
        /// </summary>
        public string ProxyServerUserPassword
        {
            get
            {
                return m_ProxyServerUserPassword;
            }
            set
            {
                m_ProxyServerUserPassword = value;
            }
        }
        /// <summary>
        /// ドメイン
        /// </summary>
        public string ProxyServerUserDomain
        {
            get
            {
                return m_ProxyServerUserDomain;
            }
            set
            {
                m_ProxyServerUserDomain = value;
            }
        }

        /// <summary>
        /// 入出力形式（単一文字列）
        /// </summary>
        public virtual string EncodeString
        {
            get
            {
                // Nine slots, with UseProxyServer stored last at index 8; the setter reads each
                // item from the same slot, and bool.ToString writes True or False, which
                // bool.Parse accepts.
                BSTRX oBSTRX = new BSTRX(9);
                oBSTRX[0] = UseProxyServerSettings.ToString();
                oBSTRX[1] = ProxyServerFQDN;
                oBSTRX[2] = ProxyServerPort.ToString();
                oBSTRX[3] = UseProxyDefaultCredential.ToString();
                oBSTRX[4] = UseProxyClearTextCredential.ToString();
                oBSTRX[5] = ProxyServerUserCD;
                oBSTRX[6] = ProxyServerUserPassword;
                oBSTRX[7] = ProxyServerUserDomain;
                oBSTRX[8] = UseProxyServer.ToString();
                return oBSTRX.Plain;
            }
            set
            {
                // An empty string resets to the defaults instead of being parsed.
                if (value.Length == 0)
                {
                    this.Clear();
                    return;
                }

                // A malformed item makes bool.Parse or int.Parse throw partway, so the fields
                // before it keep their new values and the ones after it keep their old ones.
                BSTRX oBSTRX = new BSTRX(value, BSTRX.StringStyle.Plain);
                UseProxyServerSettings = bool.Parse(oBSTRX[0]);
                ProxyServerFQDN = oBSTRX[1];
                ProxyServerPort = int.Parse(oBSTRX[2]);
                UseProxyDefaultCredential = bool.Parse(oBSTRX[3]);
                UseProxyClearTextCredential = bool.Parse(oBSTRX[4]);
                ProxyServerUserCD = oBSTRX[5];
                ProxyServerUserPassword = oBSTRX[6];
                ProxyServerUserDomain = oBSTRX[7];
                UseProxyServer = bool.Parse(oBSTRX[8]);
            }
        }

        /// <summary>
        /// 情報クリア
        /// </summary>
        public void Clear()
        {
            // Writes the fields directly, with 80 as the default port.
            m_UseProxyServer = false;
            m_UseProxyServerSettings = false;
            m_ProxyServerFQDN = string.Empty;
            m_ProxyServerPort = 80;
            m_UseProxyDefaultCredential = false;
            m_UseProxyClearTextCredential = false;
            m_ProxyServerUserCD = string.Empty;
            m_ProxyServerUserPassword = string.Empty;
            m_ProxyServerUserDomain = string.Empty;
        }

        /// <summary>
        /// The base version keeps the current values; HttpCheck calls this before each request.
        /// </summary>
        public virtual void Refresh()
        {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public WebProxyInfoBase()
            : base()
        {
            Clear();
        }

        /// <summary>
        /// 採用された情報を保存
        /// </summary>
        public virtual void Save()
        {
        }

        /// <summary>
        /// 現在の情報でIWebProxyを取得
        /// </summary>
        public IWebProxy GetWebProxy()
        {
            // Null when the proxy is off; assigned as a request's proxy, null means the request
            // goes direct.
            if (!m_UseProxyServer)
            {
                return null;
            }

            IWebProxy oIWebProxy;
            if (m_UseProxyServerSettings)
            {
                oIWebProxy = new WebProxy(m_ProxyServerFQDN, m_ProxyServerPort);
            }
            else
            {
                // Otherwise the system-configured proxy is used, and the credentials below are set
                // on that object.
                oIWebProxy = WebRequest.GetSystemWebProxy();
            }

            // Default credentials win when both flags are set; with neither flag, no credentials
            // are assigned.
            if (m_UseProxyDefaultCredential)
            {
                oIWebProxy.Credentials = CredentialCache.DefaultCredentials;
            }
            else if (m_UseProxyClearTextCredential)
            {
                // Without a domain the two-argument NetworkCredential is used; with one, the
                // account is given in that domain.
                if (m_ProxyServerUserDomain.Length == 0)
                {
                    oIWebProxy.Credentials = new NetworkCredential(m_ProxyServerUserCD, m_ProxyServerUserPassword);
                }
                else
                {
                    oIWebProxy.Credentials = new NetworkCredential(m_ProxyServerUserCD, m_ProxyServerUserPassword, m_ProxyServerUserDomain);
                }
            }

            return oIWebProxy;
        }
    }
}
