/*
 * Probes a URL with one HttpWebRequest, for hosts that cannot be checked by ping, and counts only
 * a 200 reply as success. The shorter constructors chain down to the six-argument one, adding a
 * 60-second timeout and server-level proxy settings from WebProxyInfoLevelServer. Check refreshes
 * the proxy object, reads the redirect settings from the INIHTTPCheck single instance, sends the
 * request and records the elapsed time and a text result. ResultMessage and RoundTripTime describe
 * the last Check call, so read them after it returns.
 */
using System;
using System.Net;

namespace lorrevia.com.Bridge.Common
{
    /// <summary>
    /// HTTP応答の確認（Pingでは確認できない場合に利用）
    /// </summary>
    public class HttpCheck
    {
        private WebProxyInfoBase m_WebProxyInfoBase;
        private Uri m_Uri;
        private string m_URL;
        private string m_HostName;
        private string m_URL4Display;
        /// <summary>
        /// Copied to HttpWebRequest.Timeout on each Check, so a new value set through the property
        /// applies from the next call.
        /// </summary>
        private int m_TimeoutMilliseconds;
        /// <summary>
        /// Milliseconds from just before GetResponse until the response came back; -1 unless the
        /// last Check got a 200.
        /// </summary>
        private double m_RoundTripTime;

        /// <summary>
        /// URL
        /// </summary>
        public string URL { get { return m_URL; } }
        public string HostName { get { return m_HostName; } }
        public string UserAgent { get; private set; }
        public string URL4Display { get { return m_URL4Display; } }
        public int TimeoutMilliseconds
        {
            get { return m_TimeoutMilliseconds; }
            set { m_TimeoutMilliseconds = value; }
        }
        public string ResultMessage { get { return m_ResultMessage; } }
        public double RoundTripTime { get { return m_RoundTripTime; } }

        /// <summary>
        /// The default timeout is 60 * 1000 = 60,000 ms, that is 60 seconds.
        /// </summary>
        public HttpCheck(string inURL)
            : this(inURL, 60 * 1000, new WebProxyInfoLevelServer())
        {
        }

        public HttpCheck(string inURL, int inTimeoutMilliseconds)
            : this(inURL, inTimeoutMilliseconds, new WebProxyInfoLevelServer())
        {
        }

        /// <summary>
        /// The URL is passed twice, as the request target and as the text shown in messages, with
        /// no Host override.
        /// </summary>
        public HttpCheck(string inURL, int inTimeoutMilliseconds, WebProxyInfoBase inWebProxyInfoBase)
            : this(inURL, null, inURL, inTimeoutMilliseconds, inWebProxyInfoBase)
        {
        }

        /// <summary>
        /// UserAgent is left null, so Check sets no User-Agent on the request.
        /// </summary>
        public HttpCheck(string inURL, string inHostName, string inURL4Display, int inTimeoutMilliseconds, WebProxyInfoBase inWebProxyInfoBase)
            : this(inURL, inHostName, null, inURL4Display, inTimeoutMilliseconds, inWebProxyInfoBase)
        {
        }

        /// <summary>
        /// Empty until the first Check; every failure path except the empty-URL return overwrites
        /// it.
        /// </summary>
        string m_ResultMessage = string.Empty;

        public HttpCheck(string inURL, string inHostName, string inUserAgent, string inURL4Display, int inTimeoutMilliseconds, WebProxyInfoBase inWebProxyInfoBase)
        {
            m_URL = inURL;
            m_HostName = inHostName;
            UserAgent = inUserAgent;
            m_URL4Display = inURL4Display;
            // Parsed once here, so a malformed URL throws from the constructor rather than from
            // Check.
            m_Uri = new Uri(m_URL);
            m_TimeoutMilliseconds = inTimeoutMilliseconds;
            m_WebProxyInfoBase = inWebProxyInfoBase;
        }

        public bool Check()
        {
            // Reset first so that a failed call never leaves the time of an earlier success.
            m_RoundTripTime = -1;

            // Returns false with ResultMessage left unchanged when the URL is empty.
            if (m_URL.Length == 0)
            {
                return false;
            }
            HttpWebRequest oWebRequest;
            INIHTTPCheck oINIHTTPCheck;
            UTCDateTime dtStartTimeUTC;

            try
            {
                oWebRequest = (HttpWebRequest)WebRequest.Create(m_Uri);
                // Refresh comes before GetWebProxy so that proxy changes made since construction
                // apply; for server-level info it rereads the INI file, while the base class does
                // nothing.
                m_WebProxyInfoBase.Refresh();
                // GetWebProxy returns null when the proxy is off, and a null Proxy makes the
                // request go direct.
                oWebRequest.Proxy = m_WebProxyInfoBase.GetWebProxy();
                oWebRequest.Timeout = m_TimeoutMilliseconds;
                // A non-null host name replaces the Host header, so a server can be probed by
                // address while naming a virtual host.
                if (m_HostName != null)
                {
                    oWebRequest.Host = m_HostName;
                }
                if (UserAgent != null)
                {
                    oWebRequest.UserAgent = UserAgent;
                }
                oINIHTTPCheck = INIHTTPCheck.GetInstance();
                // Redirect handling comes from BRGHTTPCheck.ini and defaults to on, with at most
                // 50 redirects.
                oWebRequest.AllowAutoRedirect = oINIHTTPCheck.WebRequestAutoRedirect;
                oWebRequest.MaximumAutomaticRedirections = oINIHTTPCheck.WebRequestMaximumRedirectCount;
                // Timing starts after all setup, so only the network exchange is measured.
                dtStartTimeUTC = UTCDateTime.NowDateTime;
                using (HttpWebResponse objHttpWebResponse = (HttpWebResponse)oWebRequest.GetResponse())
                {
                    // A status that raised no exception but is not 200, for example 204, still
                    // counts as failure, and RoundTripTime stays -1.
                    if (objHttpWebResponse.StatusCode != HttpStatusCode.OK)
                    {
                        m_ResultMessage = string.Format("Http Protocol Error{0}URL:{1}{0}Status={2}({3}){0}{4}",
                            Environment.NewLine,
                            m_URL4Display,
                            objHttpWebResponse.StatusCode.ToString(),
                            ((int)objHttpWebResponse.StatusCode).ToString(),
                            objHttpWebResponse.StatusDescription);
                        return false;
                    }
                    m_RoundTripTime = (UTCDateTime.NowDateTime.DateTime - dtStartTimeUTC.DateTime).TotalMilliseconds;
                    m_ResultMessage = string.Format("Http Reply from {0}: Status={1}({2})",
                        m_URL4Display,
                        objHttpWebResponse.StatusCode.ToString(),
                        ((int)objHttpWebResponse.StatusCode).ToString());
                    return true;
                }
            }
            catch (WebException ex)
            {
                // Error statuses arrive as a WebException with ProtocolError, and its Response
                // carries the status, giving the same message format as the non-200 path above.
                if (ex.Status == WebExceptionStatus.ProtocolError)
                {
                    using (HttpWebResponse objHttpWebResponse = (HttpWebResponse)ex.Response)
                    {
                        m_ResultMessage = string.Format("Http Protocol Error{0}URL:{1}{0}Status={2}({3}){0}{4}",
                            Environment.NewLine,
                            m_URL4Display,
                            objHttpWebResponse.StatusCode.ToString(),
                            ((int)objHttpWebResponse.StatusCode).ToString(),
                            objHttpWebResponse.StatusDescription);
                    }
                }
                else
                {
                    // Timeouts, name resolution and connection failures end up here with only the
                    // exception text.
                    m_ResultMessage = string.Format("Http Error{0}URL:{1}{0}{2}",
                        Environment.NewLine,
                        m_URL4Display,
                        ex.Message);
                }
                return false;
            }
            catch (Exception ex)
            {
                // Any other exception, including one from the proxy refresh or the INI read, also
                // gives false instead of propagating.
                m_ResultMessage = string.Format("Exception occurred{0}URL:{1}{0}{2}",
                    Environment.NewLine,
                    m_URL4Display,
                    ex.Message);
                return false;
            }
        }
    }
}
