/*
 * Shared base for the key file and data upload queues. It keeps the owning UploadControl and
 * decides, through GetSkip, whether a piece was already uploaded.
 */
using System;
using lorrevia.com.DTS.Common;

namespace lorrevia.com.DTS.Upload
{
    public abstract class UploadQueueControlBase : ClientQueueControlBase
    {
        public UploadControl UploadControl { get; private set; }

        public UploadQueueControlBase(UploadControl inUploadControl, StorageAccessInfo inStorageAccessInfo, KeyHead inKeyHead)
            :base(inUploadControl.TransportInfo, INIUpload.INIInstance, inStorageAccessInfo, inKeyHead)
        {
            this.UploadControl = inUploadControl;
        }

        public bool GetSkip(KeyRec inKeyRec)
        {
            // Skipping happens only in restart mode and only for pieces whose access key is listed
            // in the loaded continue file.
            if (!this.UploadControl.RestartMode) return false;
            if (!this.UploadControl.UploadContinueFile.Contains(inKeyRec.AccessKey)) return false;

            return true;
        }
    }

}
