/*
 * Pools SOAP client objects per endpoint URL so they can be reused instead of recreated. A static
 * dictionary, keyed by the lowercased URL and guarded by one shared WaitMutex, maps each URL to a
 * pool object, and each pool guards its own list with a WaitMutex whose name ends in a GUID.
 * Callers take a client with GetSOAPClient and give it back with SetSOAPClient. ClearSOAPClient
 * swaps in an empty dictionary, after which clients belonging to the older pools are dropped when
 * they are returned.
 */
using System;
using System.Collections.Generic;
using System.Web.Services.Protocols;

namespace lorrevia.com.Bridge.Common
{
    /// <summary>
    /// SOAPClientStack
    /// </summary>
    public class SOAPClientStack
    {
        private static Dictionary<string, SOAPClientStack> s_SOAPClientStackDictionary;

        private const string c_MutexString = "lorrevia.com.Bridge.Common.SOAPClientStack";

        //システム初期化実行外の初期化処理
        static SOAPClientStack()
        {
            s_SOAPClientStackDictionary = new Dictionary<string, SOAPClientStack>();
        }

        /// <summary>
        /// clear SOAPClientInstance
        /// </summary>
        public static void ClearSOAPClient()
        {
            using (new WaitMutex(c_MutexString))
            {
                // The dictionary is replaced rather than cleared; pools a caller already holds
                // keep working, but SetSOAPClient can no longer reach them.
                s_SOAPClientStackDictionary = new Dictionary<string, SOAPClientStack>();
            }
        }

        public static SoapHttpClientProtocol GetSOAPClient(CreateSOAPClientDelegate inCreateSOAPClientDelegate, string inURL, WebProxyInfoBase inWebProxyInfo)
        {
            // Lowercasing makes URLs that differ only in case share a pool; the pool keeps the
            // casing and proxy info of the call that created it, and proxy info passed by later
            // calls for that URL is ignored.
            string strTempURL = inURL.ToLower();
            SOAPClientStack objSOAPClientStack;
            using (new WaitMutex(c_MutexString))
            {
                // Looked up and added under the mutex so two callers racing on a new URL add only
                // one pool, and a ClearSOAPClient in between cannot lose it.
                if (!s_SOAPClientStackDictionary.ContainsKey(strTempURL))
                {
                    s_SOAPClientStackDictionary.Add(strTempURL, new SOAPClientStack(inURL, inWebProxyInfo));
                }
                objSOAPClientStack = s_SOAPClientStackDictionary[strTempURL];
            }
            // Called after the dictionary mutex is released, so creating a client does not block
            // lookups for other URLs.
            return objSOAPClientStack.GetSOAPClient_Instance(inCreateSOAPClientDelegate);
        }

        /// <summary>
        /// Returns a client to the pool for its Url; a client whose pool was cleared is dropped.
        /// </summary>
        public static void SetSOAPClient(SoapHttpClientProtocol inSOAPClient)
        {
            SOAPClientStack objSOAPClientStack;
            using (new WaitMutex(c_MutexString))
            {
                // Keyed by the client's current Url, which GetSOAPClient_Instance set to the pool
                // URL; a client whose Url was changed since then goes to another pool or is
                // dropped.
                s_SOAPClientStackDictionary.TryGetValue(inSOAPClient.Url.ToLower(), out objSOAPClientStack);
            }
            if (objSOAPClientStack != null)
            {
                objSOAPClientStack.SetSOAPClient_Instance(inSOAPClient);
            }
        }

        /// <summary>
        /// URL
        /// </summary>
        public string URL { get { return m_URL; } }

        private string m_URL;
        /// <summary>
        /// Per-pool mutex name; the GUID suffix keeps pools from contending on a single lock.
        /// </summary>
        private string m_MutexString;
        private WebProxyInfoBase m_WebProxyInfo;
        private List<SoapHttpClientProtocol> m_SOAPClientList;

        internal SOAPClientStack(string inURL, WebProxyInfoBase inWebProxyInfo)
        {
            m_URL = inURL;
            m_WebProxyInfo = inWebProxyInfo;
            m_MutexString = c_MutexString + "." + GUID.GetGUID();
            m_SOAPClientList = new List<SoapHttpClientProtocol>();
        }

        internal SoapHttpClientProtocol GetSOAPClient_Instance(CreateSOAPClientDelegate inCreateSOAPClientDelegate)
        {
            using (new WaitMutex(m_MutexString))
            {
                // An empty pool builds a new client instead of waiting, so the number of clients
                // has no limit; a new client joins the list only when it is given back.
                if (m_SOAPClientList.Count == 0)
                {
                    SoapHttpClientProtocol objSoapHttpClientProtocol = inCreateSOAPClientDelegate();
                    // Only newly created clients get the user agent, URL and proxy here; pooled
                    // ones keep whatever they had when returned.
                    objSoapHttpClientProtocol.UserAgent = INIResource.HTTP_UserAgent;
                    objSoapHttpClientProtocol.Url = m_URL;
                    objSoapHttpClientProtocol.Proxy = m_WebProxyInfo.GetWebProxy();
                    return objSoapHttpClientProtocol;
                }
                else
                {
                    // Takes the oldest returned client, since returns are appended at the end of
                    // the list.
                    SoapHttpClientProtocol objSoapHttpClientProtocol = m_SOAPClientList[0];
                    m_SOAPClientList.Remove(objSoapHttpClientProtocol);
                    return objSoapHttpClientProtocol;
                }
            }
        }

        internal void SetSOAPClient_Instance(SoapHttpClientProtocol inSOAPClient)
        {
            using (new WaitMutex(m_MutexString))
            {
                m_SOAPClientList.Add(inSOAPClient);
            }
        }

        /// <summary>
        /// CreateSOAPClientDelegate
        /// </summary>
        public delegate SoapHttpClientProtocol CreateSOAPClientDelegate();
    }
}
