// Stand-in for the relay (DTS API) server, written for this project's tests and try-outs; not the
// real server. This file answers the requests: exactly the endpoints the DTS Upload programs call.

using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using lorrevia.com.AWS.Common;
using lorrevia.com.Bridge.Common;
using lorrevia.com.Bridge.Json;
using lorrevia.com.DTS.Json;
using lorrevia.com.UCS.Json;

namespace DTSRelayServer
{
    /// <summary>
    /// The error codes of a 400 answer (ErrorCD of the JsonErrorResult).
    /// </summary>
    public enum RelayErrorCode
    {
        /// <summary>No dataset with that ID or code for the owner (the client tests it).</summary>
        DatasetUnknown = 7002,

        /// <summary>Restart refused: the upload is not Aborted (800) or belongs to another host.</summary>
        CannotContinue = 7100,

        /// <summary>The dataset does not allow uploads.</summary>
        UploadNotAllowed = 7101,

        /// <summary>No upload with that ID for the owner.</summary>
        UploadUnknown = 7102,

        /// <summary>The request cannot be read or a value is wrong.</summary>
        InvalidRequest = 7103,

        /// <summary>No configured owner has that OwnerID (the client tests it).</summary>
        OwnerUnknown = 9202
    }

    /// <summary>
    /// A request the server refuses: answered 400 with a JsonErrorResult.
    /// </summary>
    public class RelayErrorException : Exception
    {
        public RelayErrorCode ErrorCD { get; private set; }

        public RelayErrorException(RelayErrorCode inErrorCD, string inDescription)
            : base(inDescription)
        {
            this.ErrorCD = inErrorCD;
        }
    }

    /// <summary>
    /// A request answered with another status than 200 or 400 (401, 404) and a short text.
    /// </summary>
    public class RelayStatusException : Exception
    {
        public int HttpStatus { get; private set; }

        public RelayStatusException(int inHttpStatus, string inText)
            : base(inText)
        {
            this.HttpStatus = inHttpStatus;
        }
    }

    public class RelayHandler
    {
        private const string c_UCSAPI = "api/2014-11-23";
        private const string c_DTSAPI = "dtsapi/2017-12-27";

        private RelayData m_RelayData;

        public RelayHandler(RelayData inRelayData)
        {
            m_RelayData = inRelayData;
        }

        /// <summary>
        /// Answers one request and writes one line about it.
        /// </summary>
        public void Handle(HttpListenerContext inContext)
        {
            HttpListenerRequest tRequest = inContext.Request;
            int tStatus;
            string tBody;
            try
            {
                tStatus = 200;
                tBody = this.doDispatch(tRequest);
            }
            catch (RelayErrorException ex)
            {
                JsonErrorResult tError = new JsonErrorResult();
                tError.ErrorCD = (int)ex.ErrorCD;
                tError.Description = ex.Message;
                tStatus = 400;
                tBody = tError.GetJsonString();
            }
            catch (RelayStatusException ex)
            {
                tStatus = ex.HttpStatus;
                tBody = ex.Message;
            }
            catch (Exception ex)
            {
                tStatus = 500;
                tBody = ex.ToString();
            }
            Console.WriteLine("{0} {1} {2} {3}", RelayData.GetNowText(), tRequest.HttpMethod, tRequest.Url.PathAndQuery, tStatus);

            byte[] tBytes = new UTF8Encoding(false).GetBytes(tBody);
            HttpListenerResponse tResponse = inContext.Response;
            tResponse.StatusCode = tStatus;
            tResponse.ContentType = (tStatus == 200 || tStatus == 400) ? "application/json; charset=utf-8" : "text/plain; charset=utf-8";
            tResponse.ContentLength64 = tBytes.Length;
            try
            {
                tResponse.OutputStream.Write(tBytes, 0, tBytes.Length);
                tResponse.Close();
            }
            catch (Exception ex) when ((ex is HttpListenerException) || (ex is IOException))
            {
                // The client went away.
            }
        }

        /// <summary>
        /// The JSON answer of a request that succeeds; a refused one throws.
        /// </summary>
        private string doDispatch(HttpListenerRequest inRequest)
        {
            RelaySettings tSettings = m_RelayData.ReadSettings();
            doCheckCredential(tSettings, inRequest.Headers);

            string tMethod = inRequest.HttpMethod;
            List<string> tSegments = new List<string>();
            foreach (string tSegment in inRequest.Url.AbsolutePath.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                tSegments.Add(Uri.UnescapeDataString(tSegment));
            }
            string tPath = string.Join("/", tSegments.ToArray());
            NameValueCollection tQuery = inRequest.QueryString;

            // 1. GET /api/2014-11-23/Owners?Skip=&Count=
            if ((tMethod == "GET") && (tPath == c_UCSAPI + "/Owners"))
            {
                return doGetOwners(tSettings, tQuery);
            }

            // /dtsapi/2017-12-27/Owners/{OwnerID}/...
            if ((tSegments.Count >= 5) && tPath.StartsWith(c_DTSAPI + "/Owners/", StringComparison.Ordinal))
            {
                string tOwnerCD = tSettings.GetOwnerCD(tSegments[3]);
                if (tOwnerCD == null)
                {
                    throw new RelayErrorException(RelayErrorCode.OwnerUnknown, "OwnerID unknown: " + tSegments[3]);
                }
                string[] tRest = tSegments.GetRange(4, tSegments.Count - 4).ToArray();
                string tRoute = tMethod + " " + tRest[0] + (tRest.Length > 2 ? "/{ID}/" + tRest[2] : (tRest.Length > 1 ? "/{ID}" : string.Empty));
                switch ((tRest.Length <= 3) ? tRoute : string.Empty)
                {
                    case "GET Datasets/{ID}":
                        // 3., 4. by ID or by cd@<DatasetCD>
                        return doFindDataset(tOwnerCD, tRest[1]).ToJsonDataset().GetJsonString();
                    case "GET Datasets/{ID}/Permit":
                        // 5.
                        return doGetPermit(tOwnerCD, tRest[1]);
                    case "GET Uploads":
                        // 2.
                        return doGetUploads(tOwnerCD, tQuery);
                    case "POST Uploads":
                        // 6.
                        return doStart(tSettings, tOwnerCD, doReadBody(inRequest));
                    case "POST Uploads/{ID}":
                        // 7.
                        return doRestart(tSettings, tOwnerCD, tRest[1], doReadBody(inRequest));
                    case "PUT Uploads/{ID}/HeartBeat":
                        // 8.
                        return doHeartBeat(tOwnerCD, tRest[1], doReadBody(inRequest));
                    case "PUT Uploads/{ID}/Agent":
                        // 9.
                        return doAgent(tOwnerCD, tRest[1], doReadBody(inRequest));
                }
            }
            throw new RelayStatusException(404, "No such endpoint: " + tMethod + " /" + tPath);
        }

        /// <summary>
        /// The owner code must be a configured owner, the access ID and password those of relay.ini.
        /// </summary>
        private static void doCheckCredential(RelaySettings inSettings, NameValueCollection inHeaders)
        {
            string tOwnerCD = (inHeaders["X-UCS-OwnerCD"] ?? string.Empty).Trim().ToUpperInvariant();
            if ((Array.IndexOf(inSettings.OwnerCDs, tOwnerCD) < 0)
             || (inSettings.AccessID.Length == 0)
             || (inHeaders["X-UCS-AccessID"] != inSettings.AccessID)
             || (inHeaders["X-UCS-AccessPassword"] != inSettings.AccessPassword))
            {
                throw new RelayStatusException(401, "Unauthorized");
            }
        }

        private static string doReadBody(HttpListenerRequest inRequest)
        {
            using (StreamReader tReader = new StreamReader(inRequest.InputStream, Encoding.UTF8))
            {
                return tReader.ReadToEnd();
            }
        }

        /// <summary>
        /// Reads a request body; a body that cannot be read or fails a check is an invalid request.
        /// </summary>
        private static T doParse<T>(Func<string, T> inGetObject, string inBody)
        {
            try
            {
                return inGetObject(inBody);
            }
            catch (Exception ex)
            {
                // SerializationException, a check's UserException, or (under Mono) a
                // TargetInvocationException around a bad value.
                throw new RelayErrorException(RelayErrorCode.InvalidRequest, typeof(T).Name + ": " + ex.Message);
            }
        }

        /// <summary>
        /// Skip (default 0) and Count (default 10) of a list request.
        /// </summary>
        private static List<T> doGetPage<T>(List<T> inAll, NameValueCollection inQuery, out bool outHasNext)
        {
            int tSkip = doGetQueryInt(inQuery, "Skip", 0);
            int tCount = doGetQueryInt(inQuery, "Count", 10);
            if ((tSkip < 0) || (tCount < 1))
            {
                throw new RelayErrorException(RelayErrorCode.InvalidRequest, "Skip or Count out of range");
            }
            outHasNext = (long)tSkip + tCount < inAll.Count;
            if (tSkip >= inAll.Count)
            {
                return new List<T>();
            }
            return inAll.GetRange(tSkip, Math.Min(tCount, inAll.Count - tSkip));
        }

        private static int doGetQueryInt(NameValueCollection inQuery, string inName, int inDefault)
        {
            string tValue = inQuery[inName];
            if (string.IsNullOrEmpty(tValue))
            {
                return inDefault;
            }
            int tResult;
            if (int.TryParse(tValue, out tResult) == false)
            {
                throw new RelayErrorException(RelayErrorCode.InvalidRequest, inName + " is no number: " + tValue);
            }
            return tResult;
        }

        /// <summary>
        /// The owner's dataset with this ID, or with this code when written cd@&lt;DatasetCD&gt;.
        /// </summary>
        private StoredDataset doFindDataset(string inOwnerCD, string inDatasetIDOrCD)
        {
            bool tByCD = inDatasetIDOrCD.StartsWith("cd@", StringComparison.Ordinal);
            string tKey = tByCD ? inDatasetIDOrCD.Substring(3) : inDatasetIDOrCD;
            foreach (StoredDataset tDataset in m_RelayData.ReadDatasets())
            {
                if (string.Equals(tDataset.OwnerCD.Trim(), inOwnerCD, StringComparison.OrdinalIgnoreCase)
                 && string.Equals(tByCD ? tDataset.DatasetCD : tDataset.DatasetID, tKey, StringComparison.OrdinalIgnoreCase))
                {
                    return tDataset;
                }
            }
            throw new RelayErrorException(RelayErrorCode.DatasetUnknown, "Dataset unknown: " + inDatasetIDOrCD);
        }

        /// <summary>
        /// The owner's upload with this ID.
        /// </summary>
        private StoredUpload doFindUpload(string inOwnerCD, string inUploadID)
        {
            string tUploadID = doParse<string>(s => JsonCommon.CheckGUID("UploadID", s), inUploadID);
            StoredUpload tUpload = m_RelayData.ReadUpload(tUploadID);
            if ((tUpload == null) || (tUpload.OwnerCD != inOwnerCD))
            {
                throw new RelayErrorException(RelayErrorCode.UploadUnknown, "Upload unknown: " + inUploadID);
            }
            return tUpload;
        }

        private static void doCheckHostID(StoredUpload inUpload, string inHostID)
        {
            if (string.Equals(inUpload.HostID, inHostID, StringComparison.OrdinalIgnoreCase) == false)
            {
                throw new RelayErrorException(RelayErrorCode.InvalidRequest, "Upload " + inUpload.UploadID + " belongs to another host");
            }
        }

        /// <summary>
        /// The storage of relay.ini, as every start and restart answer hands it out.
        /// </summary>
        private static void doSetAccessInfo(JsonAccessInfo inJsonAccessInfo, RelaySettings inSettings)
        {
            inJsonAccessInfo.StorageAccessType = StorageAccessTypeCode.AmazonS3;
            inJsonAccessInfo.StorageCredential = AWSCredential.GetCredentialString(inSettings.StorageAccessKey, inSettings.StorageSecretKey);
            inJsonAccessInfo.S3ServerSideEncoding = inSettings.S3ServerSideEncoding;
            inJsonAccessInfo.S3RegionSystemName = inSettings.Region;
            inJsonAccessInfo.S3BucketName = inSettings.Bucket;
        }

        //---Endpoints---

        private string doGetOwners(RelaySettings inSettings, NameValueCollection inQuery)
        {
            List<JsonOwner> tAll = new List<JsonOwner>();
            foreach (string tOwnerCD in inSettings.OwnerCDs)
            {
                JsonOwner tOwner = new JsonOwner();
                tOwner.OwnerCD = tOwnerCD;
                tOwner.OwnerID = Code_OwnerCD.GetID(tOwnerCD);
                tAll.Add(tOwner);
            }
            bool tHasNext;
            JsonOwners tResult = new JsonOwners();
            tResult.Owners = doGetPage(tAll, inQuery, out tHasNext).ToArray();
            tResult.hasNext = tHasNext;
            return tResult.GetJsonString();
        }

        private string doGetPermit(string inOwnerCD, string inDatasetID)
        {
            JsonDataset_Permit_Result tResult = new JsonDataset_Permit_Result();
            tResult.AllowUpload = doFindDataset(inOwnerCD, inDatasetID).AllowUpload;
            return tResult.GetJsonString();
        }

        /// <summary>
        /// The owner's uploads, oldest start first, of the host and status asked for (each filter
        /// only when given). SortOrder is accepted and this one order is used.
        /// </summary>
        private string doGetUploads(string inOwnerCD, NameValueCollection inQuery)
        {
            string tHostID = inQuery["HostID"];
            int tStatus = doGetQueryInt(inQuery, "Status", 0);
            List<JsonUpload> tAll = new List<JsonUpload>();
            foreach (StoredUpload tUpload in m_RelayData.ReadUploads())
            {
                if ((tUpload.OwnerCD == inOwnerCD)
                 && (string.IsNullOrEmpty(tHostID) || string.Equals(tUpload.HostID, tHostID, StringComparison.OrdinalIgnoreCase))
                 && ((tStatus == 0) || ((int)tUpload.UploadStatus == tStatus)))
                {
                    tAll.Add(tUpload.ToJsonUpload());
                }
            }
            bool tHasNext;
            JsonUploads tResult = new JsonUploads();
            tResult.Uploads = doGetPage(tAll, inQuery, out tHasNext).ToArray();
            tResult.hasNext = tHasNext;
            return tResult.GetJsonString();
        }

        /// <summary>
        /// Starts an upload: a new UploadID, or the one sent (the service starts a known upload
        /// again after its own restart). The dataset must allow uploads.
        /// </summary>
        private string doStart(RelaySettings inSettings, string inOwnerCD, string inBody)
        {
            JsonUpload_Start tStart = doParse(JsonUpload_Start.GetObject, inBody);
            StoredDataset tDataset = doFindDataset(inOwnerCD, tStart.DatasetID);
            if (tDataset.AllowUpload == false)
            {
                throw new RelayErrorException(RelayErrorCode.UploadNotAllowed, "Dataset does not allow uploads: " + tDataset.DatasetCD);
            }

            string tUploadID = string.IsNullOrEmpty(tStart.UploadID) ? GUID.GetGUID() : tStart.UploadID;
            StoredUpload tUpload = m_RelayData.ReadUpload(tUploadID);
            if ((tUpload != null) && (tUpload.OwnerCD != inOwnerCD))
            {
                throw new RelayErrorException(RelayErrorCode.InvalidRequest, "UploadID belongs to another owner: " + tUploadID);
            }
            if (tUpload == null)
            {
                tUpload = new StoredUpload();
                tUpload.Actions = new List<StoredAction>();
            }
            tUpload.OwnerCD = inOwnerCD;
            tUpload.UploadID = tUploadID;
            tUpload.DatasetID = tDataset.DatasetID;
            tUpload.FolderPath = tStart.FolderPath;
            tUpload.FileName = tStart.FileName;
            tUpload.FileLength = tStart.FileLength;
            tUpload.UploadPosition = tStart.UploadPosition;
            tUpload.UploadLength = tStart.UploadLength;
            tUpload.PieceLength = tStart.PieceLength;
            tUpload.FileCreateTime = tStart.FileCreateTime;
            tUpload.FileUpdateTime = tStart.FileUpdateTime;
            tUpload.HostID = tStart.HostID;
            tUpload.HostName = tStart.HostName;
            tUpload.FileID = tStart.FileID;
            tUpload.UploadAgentType = tStart.UploadAgentType;
            tUpload.KeyFileString = tStart.KeyFileString;
            tUpload.UploadStatus = UploadStatusCode.Uploading;
            tUpload.Progress = 0;
            tUpload.StartTime = RelayData.GetNowText();
            m_RelayData.SaveUpload(tUpload);

            JsonUpload_Start_Result tResult = new JsonUpload_Start_Result();
            tResult.UploadID = tUploadID;
            doSetAccessInfo(tResult, inSettings);
            return tResult.GetJsonString();
        }

        /// <summary>
        /// Goes on with an upload the same host aborted (800): it is Uploading again, and the answer
        /// gives back the second key file with the storage.
        /// </summary>
        private string doRestart(RelaySettings inSettings, string inOwnerCD, string inUploadID, string inBody)
        {
            JsonUpload_Restart tRestart = doParse(JsonUpload_Restart.GetObject, inBody);
            StoredUpload tUpload = doFindUpload(inOwnerCD, inUploadID);
            if ((tUpload.UploadStatus != UploadStatusCode.Aborted)
             || (string.Equals(tUpload.HostID, tRestart.HostID, StringComparison.OrdinalIgnoreCase) == false))
            {
                throw new RelayErrorException(RelayErrorCode.CannotContinue,
                    "CannotContinue: upload " + tUpload.UploadID + " is " + tUpload.UploadStatus.ToString() + " of host " + tUpload.HostName);
            }
            StoredDataset tDataset = doFindDataset(inOwnerCD, tUpload.DatasetID);
            if (tDataset.AllowUpload == false)
            {
                throw new RelayErrorException(RelayErrorCode.UploadNotAllowed, "Dataset does not allow uploads: " + tDataset.DatasetCD);
            }
            tUpload.UploadStatus = UploadStatusCode.Uploading;
            tUpload.HostName = tRestart.HostName;
            m_RelayData.SaveUpload(tUpload);

            JsonUpload_Restart_Result tResult = new JsonUpload_Restart_Result();
            tResult.KeyFileString = tUpload.KeyFileString;
            doSetAccessInfo(tResult, inSettings);
            return tResult.GetJsonString();
        }

        /// <summary>
        /// Keeps the progress and answers the upload's status (an operator may have set Cancel).
        /// </summary>
        private string doHeartBeat(string inOwnerCD, string inUploadID, string inBody)
        {
            JsonUpload_HeartBeat tHeartBeat = doParse(JsonUpload_HeartBeat.GetObject, inBody);
            StoredUpload tUpload = doFindUpload(inOwnerCD, inUploadID);
            doCheckHostID(tUpload, tHeartBeat.HostID);
            tUpload.Progress = tHeartBeat.Progress;
            tUpload.HeartBeatTime = RelayData.GetNowText();
            m_RelayData.SaveUpload(tUpload);

            JsonUpload_HeartBeat_Result tResult = new JsonUpload_HeartBeat_Result();
            tResult.UploadStatus = tUpload.UploadStatus;
            return tResult.GetJsonString();
        }

        /// <summary>
        /// Keeps the action with its comments. An Uploading upload becomes Complete on Complete and
        /// Aborted (800, to be restarted) on Abort; AcceptCancel and an action on an upload that is
        /// no longer Uploading leave the status as it is.
        /// </summary>
        private string doAgent(string inOwnerCD, string inUploadID, string inBody)
        {
            JsonUpload_AgentAction tAction = doParse(JsonUpload_AgentAction.GetObject, inBody);
            StoredUpload tUpload = doFindUpload(inOwnerCD, inUploadID);
            doCheckHostID(tUpload, tAction.HostID);
            if (tUpload.UploadStatus == UploadStatusCode.Uploading)
            {
                if (tAction.Action == UploadAgentActionCode.Complete)
                {
                    tUpload.UploadStatus = UploadStatusCode.Complete;
                }
                else if (tAction.Action == UploadAgentActionCode.Abort)
                {
                    tUpload.UploadStatus = UploadStatusCode.Aborted;
                }
            }
            StoredAction tStoredAction = new StoredAction();
            tStoredAction.Time = RelayData.GetNowText();
            tStoredAction.Action = tAction.Action;
            tStoredAction.HostID = tAction.HostID;
            tStoredAction.Comments = tAction.Comments;
            if (tUpload.Actions == null)
            {
                tUpload.Actions = new List<StoredAction>();
            }
            tUpload.Actions.Add(tStoredAction);
            m_RelayData.SaveUpload(tUpload);
            return "{}";
        }
    }
}
