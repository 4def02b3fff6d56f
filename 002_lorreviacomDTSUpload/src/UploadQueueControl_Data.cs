/*
 * Feeds data file pieces into the upload queue. For each piece number it reads the next key record
 * and the next piece of data together, so the key records and the data are consumed in the same
 * order. Pieces listed as complete in the continue file are only counted toward progress and
 * logged; the others are queued with their key record and bytes for UploadQueueWorker instances to
 * send, while UploadHeartBeat reports progress.
 */
using System;
using System.Text;
using lorrevia.com.Bridge.Common;
using lorrevia.com.DTS.Common;

namespace lorrevia.com.DTS.Upload
{
    public class UploadQueueControl_Data : UploadQueueControlBase
    {
        /// <summary>
        /// KeyFile Reader
        /// </summary>
        public KeyFileReader KeyFileReader { get; private set; }

        /// <summary>
        /// Data File Reader
        /// </summary>
        public BinaryReader_Simple DataReader { get; private set; }

        public override string MethodName
        {
            get
            {
                return "Upload DataFile";
            }
        }
        public UploadQueueControl_Data(UploadControl inUploadControl, KeyFileReader inKeyFileReader,
            BinaryReader_Simple inDataReader)
            : base(inUploadControl, inUploadControl.StorageAccessInfo, inKeyFileReader.KeyHead)
        {
            // Release disposes the two readers, which are the same objects UploadControl opened.
            this.AddRelease(doRelease);
            this.KeyFileReader = inKeyFileReader;
            this.DataReader = inDataReader;
        }

        private void doRelease()
        {
            if (this.KeyFileReader != null)
            {
                this.KeyFileReader.Dispose();
                this.KeyFileReader = null;
            }
            if (this.DataReader != null)
            {
                this.DataReader.Dispose();
                this.DataReader = null;
            }
        }

        public override void LoadQueue(int inPieceNumber)
        {
            // A missing key record means the key file has fewer pieces than the queue asked for,
            // and loading stops with the piece number in the message.
            if (!this.KeyFileReader.Read())
                throw new UserException("KeyFile Read Error:" + this.KeyFileReader.FilePath + "/PieceNumber:" + inPieceNumber.ToString());

            bool wSkip = this.GetSkip(this.KeyFileReader.KeyRec);
            // The data reader is still called for a skipped piece, with the skip flag, so the
            // reader stays aligned with the next key record.
            if (!this.DataReader.Read(this.KeyHead.PieceLength, wSkip))
                throw new UserException("DataFile Read Error:" + this.DataReader.FilePath + "/PieceNumber:" + inPieceNumber.ToString());

            
            if (wSkip)
            {
                // A skipped piece adds its full length times ten in one step, which matches the
                // tenths scale of ProgressMaximumLength.
                this.UploadControl.AddProgressCurrentLength(this.KeyFileReader.KeyRec.PieceLength * 10);
                StringBuilder wSb = new StringBuilder();
                wSb.Append("PieceNumber : " + inPieceNumber.ToString("#,##0") + Environment.NewLine);
                wSb.Append("Progress    : " + this.UploadControl.EditedProgress);
                this.WriteInformationMessage(this.MethodName, 8000, wSb.ToString());
            }
            else
            {
                UploadQueueInstance wIns = new UploadQueueInstance(this.KeyFileReader.KeyRec, this.DataReader.Binary);
                this.Enqueue(wIns);

                // A queued piece adds only its byte count here.
                this.UploadControl.AddProgressCurrentLength(this.DataReader.Binary.Length);
            }
        }

        public override void EndQueue()
        {
            // Releasing at the end of queueing closes the key file and the data file once every
            // piece has been read.
            this.doRelease();
        }

        public override ClientQueueWorkerBase CreateQueueWorker()
        {
            return new UploadQueueWorker(this.MethodName, this.UploadControl);
        }

        public override ClientHeartBeatBase CreateHeartBeat()
        {
            return new UploadHeartBeat(this.UploadControl, this);
        }
    }
}
