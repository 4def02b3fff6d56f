/*
 * Uploads each dequeued piece to S3 and records it as finished. CallS3_1st picks the bytes to
 * send. With server-side encryption on, it sends the raw piece along with encryption headers built
 * from KeyRec.EncodeKey. Otherwise it encodes the piece locally through KeyRec.Encode. Either way
 * the object is put at "/" + AccessKey in the configured bucket, with a hash header added. AfterS3
 * releases the piece's share of queued data and adds its AccessKey to the continue file. It then
 * saves that file and credits the remaining nine progress units. CallS3_2nd does nothing.
 */
using System.Collections.Generic;

using lorrevia.com.DTS.Common;
using lorrevia.com.AWS.Common;

namespace lorrevia.com.DTS.Upload
{
    public class UploadQueueWorker : ClientQueueWorkerBase
    {
        public UploadControl UploadControl { get; private set; }
        public UploadQueueWorker(
            string inMethodName
            , UploadControl inUploadControl
            )
            : base(
            inMethodName)
        {
            this.UploadControl = inUploadControl;
        }

        public override void CallS3_1st(ClientQueueInstanceBase inClientQueueInstance)
        {
            UploadQueueInstance uploadQueueInstance = (UploadQueueInstance)inClientQueueInstance;
            byte[] data;
            // Exactly one of the two branches encrypts: S3 with the supplied key headers, or local
            // encoding before sending.
            if (this.UploadControl.StorageAccessInfo.S3ServerSideEncoding)
            {
                data = uploadQueueInstance.Piece;
            }
            else
            {
                data = uploadQueueInstance.KeyRec.Encode(uploadQueueInstance.Piece);
            }
            Dictionary<string, string> s3Header = this.doS3GetHeader(uploadQueueInstance);
            this.S3Client.Put(
                this.UploadControl.StorageAccessInfo.S3BucketName
                , "/" + uploadQueueInstance.KeyRec.AccessKey
                , null
                , s3Header
                , data
                );
        }
        public Dictionary<string, string> doS3GetHeader(UploadQueueInstance inUploadQueueInstance)
        {
            Dictionary<string, string> retMap = new Dictionary<string, string>();
            if (this.UploadControl.StorageAccessInfo.S3ServerSideEncoding)
            {
                S3Client.SetEncryptHeaders(inUploadQueueInstance.KeyRec.EncodeKey, retMap);
            }
            // The hash is taken over the unencoded Piece, not over the bytes sent, so it describes
            // the same content in both modes.
            retMap.Add(DTSEnvironments.S3Header_Hash, DTSEnvironments.GetHash(inUploadQueueInstance.Piece));
            return retMap;
        }
        public override void CallS3_2nd(ClientQueueInstanceBase inClientQueueInstance)
        {

        }
        public override void AfterS3(ClientQueueInstanceBase inClientQueueInstance)
        {
            // Removes this piece's length from the control's running total of queued data.
            this.ClientQueueControl.SubtractCurrentQueueDataLength(inClientQueueInstance.KeyRec.PieceLength);
            // Locking the shared continue file keeps concurrent workers from interleaving the list
            // update with the save.
            lock (this.UploadControl.UploadContinueFile)
            {
                this.UploadControl.UploadContinueFile.CompletePieceIDList.Add(inClientQueueInstance.KeyRec.AccessKey);
                this.UploadControl.SaveContinueFile();
            }
            // Adds the remaining nine units on top of the one credited when the piece was read.
            this.UploadControl.AddProgressCurrentLength(inClientQueueInstance.KeyRec.PieceLength * 9);
        }
    }
}
