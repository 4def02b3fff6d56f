/*
 * Looks up dataset records from the DTS REST API by owner and dataset ID and caches them for the
 * life of the instance. GetJsonDataset answers from the dictionary or calls doGetJsonDataset,
 * which sends the GET through a REST client. That client is created on first use from the
 * service's relay environment, and doRelease disposes it only if it was ever created.
 */
using System.Collections.Generic;
using System.Net;
using lorrevia.com.Bridge.Common;
using lorrevia.com.DTS.Common;
using lorrevia.com.DTS.Json;
using lorrevia.com.DTS.Upload;
using lorrevia.com.UCS.Rest;

namespace DTSUploadSRV
{
    public class DatasetChecker : DisposeBase
    {
        private Service1 m_Service1;
        private Dictionary<string, JsonDataset> m_DatasetDictionary;

        private UCSRestClient m_UCSRestClient;
        public UCSRestClient UCSRestClient
        {
            get
            {
                if (m_UCSRestClient == null)
                {
                    m_UCSRestClient = m_Service1.INIRelayENV.GetUCSRestClient();
                }
                return m_UCSRestClient;
            }
        }

        public DatasetChecker(Service1 inService1)
        {
            AddRelease(doRelease);
            m_Service1 = inService1;
            m_UCSRestClient = null;
            m_DatasetDictionary = new Dictionary<string, JsonDataset>();
        }
        private void doRelease()
        {
            if (m_UCSRestClient != null)
            {
                m_UCSRestClient.Dispose();
            }
        }

        /// <summary>
        /// The cache key is the dataset ID alone, so a later call with another owner ID but the
        /// same dataset ID returns the first entry. A null result for an unknown dataset is cached
        /// as well and is never fetched again.
        /// </summary>
        public JsonDataset GetJsonDataset(string inOwnerID, string inDatasetID)
        {
            if (m_DatasetDictionary.ContainsKey(inDatasetID))
            {
                return m_DatasetDictionary[inDatasetID];
            }

            JsonDataset wJsonDataset = doGetJsonDataset(inOwnerID, inDatasetID);
            m_DatasetDictionary.Add(inDatasetID, wJsonDataset);
            return wJsonDataset;
        }
        private JsonDataset doGetJsonDataset(string inOwnerID, string inDatasetID)
        {
            UCSResultInfo wUCSResult = this.UCSRestClient.Get(string.Format("/dtsapi/2017-12-27/Owners/{0}/Datasets/{1}", inOwnerID, inDatasetID));
            // A 400 response whose error code is DatasetUnknown yields null. Any other non-OK
            // status, including other 400 errors, throws the exception carried in the result.
            if (wUCSResult.HttpStatus != HttpStatusCode.OK)
            {
                if (wUCSResult.HttpStatus == HttpStatusCode.BadRequest)
                {
                    if (wUCSResult.BadRequest_ErrorCD == (int)JsonErrorResult.ApiErrorCodeValue.DatasetUnknown)
                    {
                        return null;
                    }
                    else
                    {
                        throw wUCSResult.BRGRestException;
                    }
                }
                else
                {
                    throw wUCSResult.BRGRestException;
                }
            }
            return JsonDataset.GetObject(wUCSResult.Content);
        }
    }
}
