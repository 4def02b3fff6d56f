/*
 * Keeps the server informed while a queue phase runs. Each beat PUTs the upload's current progress
 * to its HeartBeat URL. It maps the returned status to a result for the base heartbeat: Uploading
 * means keep running, and anything else means cancel. The same class serves both queue phases.
 */
using lorrevia.com.DTS.Common;
using lorrevia.com.DTS.Json;
using lorrevia.com.UCS.Rest;
using System;

namespace lorrevia.com.DTS.Upload
{
    public class UploadHeartBeat : ClientHeartBeatBase
    {
        #region Properties

        /// <summary>
        /// MainControlのインスタンス
        /// </summary>
        public UploadControl UploadControl { get; private set; }

        /// <summary>
        /// QueueControlのインスタンス
        /// </summary>
        public UploadQueueControlBase UploadQueueControl { get; private set; }

        #endregion Properties

        //------------------------------------------------------

        public UploadHeartBeat(UploadControl inUploadControl,UploadQueueControlBase inUploadQueueControl)
            : base(inUploadControl,inUploadQueueControl)
        {
            // Keeps the typed references, which the base constructor also receives.
            UploadControl = inUploadControl;
            UploadQueueControl = inUploadQueueControl;
        }

        //------------------------------------------------------

        public override HeartBeatResult CallAPI_HeartBeat()
        {
            JsonUpload_HeartBeat_Result aResult
                = JsonUpload_HeartBeat_Result.GetObject(UploadControl.UCSAPIControl.CallAPI_RetryControl(doHeartBeat).Content);

            // Any status other than Uploading, including unknown ones, is reported as Cancel.
            if (aResult.UploadStatus == UploadStatusCode.Uploading)
            {
                return HeartBeatResult.Running;
            }
            return HeartBeatResult.Cancel;
        }

        private UCSResultInfo doHeartBeat(UCSRestClient inUCSRestClient)
        {
            JsonUpload_HeartBeat aJson = new JsonUpload_HeartBeat();
            aJson.HostID = DTSEnvironments.Instance.HostID;
            // Sends the shared progress of the UploadControl, not of a single queue phase.
            aJson.Progress = UploadControl.Progress;

            // The URL is built from the owner and the UploadID set by Start or Restart.
            return inUCSRestClient.Put(
            string.Format("/dtsapi/2017-12-27/Owners/{0}/Uploads/{1}/HeartBeat"
                                ,UploadControl.OwnerID
                                ,UploadControl.UploadID
                                )
                    , aJson);
        }
    }
}
