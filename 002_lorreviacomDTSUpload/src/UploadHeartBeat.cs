/*
 * Reports upload progress to the server at each heartbeat and turns the server's answer into a
 * decision for the queue. The request carries the host ID and the control's current progress; an
 * upload status of Delete_DaysGoneBy returns Abort, and every other status returns Continue.
 */
using System;
using lorrevia.com.DTS.Common;
using lorrevia.com.DTS.Json;
using lorrevia.com.UCS.Rest;

namespace lorrevia.com.DTS.Upload
{
    public class UploadHeartBeat : ClientHeartBeatBase
    {
        public UploadControl UploadControl { get; private set; }
        public UploadQueueControlBase UploadQueueControl { get; private set; }

        public UploadHeartBeat(UploadControl inUploadControl,
             UploadQueueControlBase inUploadQueueControl)
            : base(inUploadControl, inUploadQueueControl)
        {
            this.UploadControl = inUploadControl;
            this.UploadQueueControl = inUploadQueueControl;
        }

        public override HeartBeatResult CallAPI_HeartBeat()
        {
            JsonUpload_HeartBeat_Result wResult = JsonUpload_HeartBeat_Result.GetObject(
                UploadControl.UCSAPIControl.CallAPI_RetryControl(this.doHeartBeat).Content);

            // Delete_DaysGoneBy is the only status that stops the upload; any other value lets it
            // go on.
            if (wResult.UploadStatus == UploadStatusCode.Delete_DaysGoneBy)
                return HeartBeatResult.Abort;

            return HeartBeatResult.Continue;
        }

        private UCSResultInfo doHeartBeat(UCSRestClient inUCSRestClient)
        {
            JsonUpload_HeartBeat wJson = new JsonUpload_HeartBeat();
            wJson.HostID = DTSEnvironments.Instance.HostID;
            wJson.Progress = this.UploadControl.Progress;
            // The same owner and UploadID as the other upload calls, so the server's UploadID must
            // already be set before heartbeats run.
            return inUCSRestClient.Put(string.Format("/dtsapi/2017-12-27/Owners/{0}/Uploads/{1}/HeartBeat", UploadControl.OwnerID, UploadControl.UploadID), wJson);
        }
    }
}
