/*
 * Server-level proxy settings backed by BRGWebProxy.ini through INIWebProxy. Each load, Refresh
 * and ExistsINIFile check builds a new INIWebProxy, which reads the file, and the constructor and
 * Refresh copy its nine values over the ones the base constructor set. Save writes the current
 * values back through INIWebProxy.Save, which also empties the SOAP client pools.
 */
namespace lorrevia.com.Bridge.Common
{
    /// <summary>
    /// サーバ単位WebProxy情報設定ユーティリティ
    /// </summary>
    public class WebProxyInfoLevelServer : WebProxyInfoBase
    {
        /// <summary>
        /// 設定ファイルの存在
        /// </summary>
        public bool ExistsINIFile
        {
            get
            {
                // Reads the file on every access; the result is not cached.
                INIWebProxy oINIWebProxy = new INIWebProxy();
                return oINIWebProxy.ExistsINIFile;
            }
        }

        /// <summary>
        /// コンストラクタ（サーバ設定格納領域から情報を取得）
        /// </summary>
        public WebProxyInfoLevelServer()
            : base()
        {
            doLoad();
        }

        private void doLoad()
        {
            INIWebProxy oINIWebProxy = new INIWebProxy();
            this.UseProxyServer = oINIWebProxy.UseProxyServer;
            this.UseProxyServerSettings = oINIWebProxy.UseProxyServerSettings;
            this.ProxyServerFQDN = oINIWebProxy.ProxyServerFQDN;
            this.ProxyServerPort = oINIWebProxy.ProxyServerPort;
            this.UseProxyDefaultCredential = oINIWebProxy.UseProxyDefaultCredential;
            this.UseProxyClearTextCredential = oINIWebProxy.UseProxyClearTextCredential;
            this.ProxyServerUserCD = oINIWebProxy.ProxyServerUserCD;
            this.ProxyServerUserPassword = oINIWebProxy.ProxyServerUserPassword;
            this.ProxyServerUserDomain = oINIWebProxy.ProxyServerUserDomain;
        }

        /// <summary>
        /// Rereads the file, so HttpCheck sees edits made since this object was created.
        /// </summary>
        public override void Refresh()
        {
            doLoad();
        }

        /// <summary>
        /// サーバ設定格納領域に情報を取得
        /// </summary>
        public override void Save()
        {
            // The new INIWebProxy first loads the file and then has all nine values overwritten,
            // so the saved settings come only from this object.
            INIWebProxy oINIWebProxy = new INIWebProxy();
            oINIWebProxy.UseProxyServer = this.UseProxyServer;
            oINIWebProxy.UseProxyServerSettings = this.UseProxyServerSettings;
            oINIWebProxy.ProxyServerFQDN = this.ProxyServerFQDN;
            oINIWebProxy.ProxyServerPort = this.ProxyServerPort;
            oINIWebProxy.UseProxyDefaultCredential = this.UseProxyDefaultCredential;
            oINIWebProxy.UseProxyClearTextCredential = this.UseProxyClearTextCredential;
            oINIWebProxy.ProxyServerUserCD = this.ProxyServerUserCD;
            oINIWebProxy.ProxyServerUserPassword = this.ProxyServerUserPassword;
            oINIWebProxy.ProxyServerUserDomain = this.ProxyServerUserDomain;
            oINIWebProxy.Save();
        }
    }
}
