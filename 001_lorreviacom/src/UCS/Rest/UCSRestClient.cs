using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using lorrevia.com.Bridge.Common;
using lorrevia.com.Bridge.Json;

namespace lorrevia.com.UCS.Rest
{
    /// <summary>
    /// Calls the relay (DTS API) server. Every request carries the owner code, access ID and access
    /// password in the headers X-UCS-OwnerCD, X-UCS-AccessID and X-UCS-AccessPassword, and a body
    /// travels as JSON in UTF-8.
    /// A 401 answer throws UCSUnauthorizedException; a 400 answer throws UCSBadRequestException
    /// when BadRequest2Throw is set and comes back as the result otherwise; every other answer
    /// comes back as the result. A request that gets no answer (connection, time-out) throws the
    /// WebException.
    /// </summary>
    public class UCSRestClient : DisposeBase
    {
        private const string c_Header_OwnerCD = "X-UCS-OwnerCD";
        private const string c_Header_AccessID = "X-UCS-AccessID";
        private const string c_Header_AccessPassword = "X-UCS-AccessPassword";
        private const string c_ContentType = "application/json; charset=utf-8";

        private string m_BaseURL;
        private int m_TimeoutMilliseconds;
        private string m_PrimaryOwnerCD;
        private string m_AccessID;
        private string m_AccessPassword;

        /// <summary>
        /// True: a 400 answer throws UCSBadRequestException. False (the default): it comes back as
        /// the result.
        /// </summary>
        public bool BadRequest2Throw
        {
            get;
            set;
        }

        /// <param name="inFQDN">the server's host name; with a scheme (http://, https://) it is the
        /// whole base URL and inPort is not used</param>
        /// <param name="inPort">the port of http://inFQDN:inPort</param>
        public UCSRestClient(string inFQDN, int inPort, int inTimeoutMilliseconds, string inPrimaryOwnerCD, string inAccessID, string inAccessPassword)
        {
            if (inFQDN.StartsWith("http://", StringComparison.OrdinalIgnoreCase)
             || inFQDN.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                this.m_BaseURL = inFQDN.TrimEnd('/');
            }
            else
            {
                this.m_BaseURL = "http://" + inFQDN + ":" + inPort.ToString();
            }
            this.m_TimeoutMilliseconds = inTimeoutMilliseconds;
            this.m_PrimaryOwnerCD = inPrimaryOwnerCD;
            this.m_AccessID = inAccessID;
            this.m_AccessPassword = inAccessPassword;
            this.BadRequest2Throw = false;
        }

        public UCSResultInfo Get(string inPath)
        {
            return this.doCall("GET", inPath, null, null);
        }

        /// <param name="inQuery">the query string's names and values; they are URL-encoded here</param>
        public UCSResultInfo Get(string inPath, Dictionary<string, string> inQuery)
        {
            return this.doCall("GET", inPath, inQuery, null);
        }

        public UCSResultInfo Post(string inPath, JsonBase inJson)
        {
            return this.doCall("POST", inPath, null, inJson);
        }

        public UCSResultInfo Put(string inPath, JsonBase inJson)
        {
            return this.doCall("PUT", inPath, null, inJson);
        }

        private UCSResultInfo doCall(string inMethod, string inPath, Dictionary<string, string> inQuery, JsonBase inJson)
        {
            HttpWebRequest tRequest = (HttpWebRequest)WebRequest.Create(this.doGetURL(inPath, inQuery));
            tRequest.Method = inMethod;
            tRequest.Timeout = this.m_TimeoutMilliseconds;
            tRequest.ReadWriteTimeout = this.m_TimeoutMilliseconds;
            tRequest.Accept = "application/json";
            tRequest.Headers[c_Header_OwnerCD] = this.m_PrimaryOwnerCD ?? string.Empty;
            tRequest.Headers[c_Header_AccessID] = this.m_AccessID ?? string.Empty;
            tRequest.Headers[c_Header_AccessPassword] = this.m_AccessPassword ?? string.Empty;

            if (inJson != null)
            {
                byte[] tBody = new UTF8Encoding(false).GetBytes(inJson.GetJsonString());
                tRequest.ContentType = c_ContentType;
                tRequest.ContentLength = tBody.Length;
                using (Stream tStream = tRequest.GetRequestStream())
                {
                    tStream.Write(tBody, 0, tBody.Length);
                }
            }

            UCSResultInfo tUCSResultInfo = this.doGetResult(tRequest);

            if (tUCSResultInfo.HttpStatus == HttpStatusCode.Unauthorized)
            {
                throw new UCSUnauthorizedException(tUCSResultInfo);
            }
            if ((tUCSResultInfo.HttpStatus == HttpStatusCode.BadRequest) && this.BadRequest2Throw)
            {
                throw tUCSResultInfo.UCSBadRequestException;
            }
            return tUCSResultInfo;
        }

        /// <summary>
        /// The answer of the request, whatever its status. HttpWebRequest throws for a status of
        /// 400 or more; the answer is taken from the exception then.
        /// </summary>
        private UCSResultInfo doGetResult(HttpWebRequest inRequest)
        {
            HttpWebResponse tResponse;
            try
            {
                tResponse = (HttpWebResponse)inRequest.GetResponse();
            }
            catch (WebException ex)
            {
                tResponse = ex.Response as HttpWebResponse;
                if (tResponse == null)
                {
                    throw;
                }
            }

            using (tResponse)
            {
                using (StreamReader tReader = new StreamReader(tResponse.GetResponseStream(), Encoding.UTF8))
                {
                    return new UCSResultInfo(tResponse.StatusCode, tReader.ReadToEnd());
                }
            }
        }

        private string doGetURL(string inPath, Dictionary<string, string> inQuery)
        {
            StringBuilder tSB = new StringBuilder(this.m_BaseURL);
            tSB.Append(inPath);
            if (inQuery != null)
            {
                string tSeparator = "?";
                foreach (KeyValuePair<string, string> tPair in inQuery)
                {
                    tSB.Append(tSeparator);
                    tSB.Append(Uri.EscapeDataString(tPair.Key));
                    tSB.Append("=");
                    tSB.Append(Uri.EscapeDataString(tPair.Value ?? string.Empty));
                    tSeparator = "&";
                }
            }
            return tSB.ToString();
        }
    }
}
