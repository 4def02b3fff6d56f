/*
 * Feeds the pieces of one key file into the upload queue. The constructor opens a reader on the
 * key file path and registers doRelease, which closes that reader. Each LoadQueue call reads one
 * piece-length block through DataReader with no offset, so the block read matches the requested
 * KeyRec only when calls come in piece order. Progress is counted as ten units per byte: a skipped
 * piece credits all ten at once. An enqueued piece credits one unit here, and
 * UploadQueueWorker.AfterS3 adds the other nine after the upload.
 */
using System;
using System.Text;

using lorrevia.com.Bridge.Common;
using lorrevia.com.DTS.Common;

namespace lorrevia.com.DTS.Upload
{
    public class UploadQueueControl_KeyFile : UploadQueueControlBase
    {
        public KeyFile KeyFile2nd { get; private set; }
        public BinaryReader_Simple DataReader { get; private set; }

        public override string MethodName { get { return "Upload KeyFile"; } }

        public UploadQueueControl_KeyFile(UploadControl inUploadControl, KeyFile inKeyFile2nd, string inKeyFilePath)
            : base(inUploadControl, inUploadControl.StorageAccessInfo, inKeyFile2nd.KeyHead)
        {
            // Tying doRelease to the base release path closes the reader even if EndQueue is never
            // reached. The null check makes a second call harmless.
            AddRelease(this.doRelease);
            this.KeyFile2nd = inKeyFile2nd;
            this.DataReader = new BinaryReader_Simple(inKeyFilePath);
        }
        private void doRelease()
        {
            if (this.DataReader != null)
            {
                this.DataReader.Dispose();
                this.DataReader = null;
            }
        }

        public override void LoadQueue(int inPieceNumber)
        {
            KeyRec keyRec = this.KeyFile2nd.KeyRecs[inPieceNumber];
            bool skip = this.GetSkip(keyRec);
            // The read still happens for skipped pieces, keeping the reader positioned on the next
            // piece.
            if (!this.DataReader.Read(this.KeyHead.PieceLength, skip))
            {
                throw new UserException("KeyFile Read Error:" + this.DataReader.FilePath + "/PieceNumber:" + inPieceNumber);
            }
            if (skip)
            {
                // For example, a skipped 8 MB piece adds 80 MB of progress, the same total an
                // uploaded piece reaches through 1x here and 9x after S3.
                this.UploadControl.AddProgressCurrentLength(keyRec.PieceLength * 10);
                StringBuilder stringBuilder = new StringBuilder();
                stringBuilder.Append("PieceNumber : " + inPieceNumber.ToString("#,##0") + Environment.NewLine);
                stringBuilder.Append("Progress    : " + this.UploadControl.EditedProgress);
                base.WriteInformationMessage(this.MethodName, 8000, stringBuilder.ToString());
                return;
            }
            UploadQueueInstance queueInstance = new UploadQueueInstance(keyRec, this.DataReader.Binary);
            this.Enqueue(queueInstance);
            // The single unit credited on read. The rest is added in UploadQueueWorker.AfterS3.
            this.UploadControl.AddProgressCurrentLength(this.DataReader.Binary.Length);

        }
        public override void EndQueue()
        {
            this.doRelease();
        }
        /// <summary>
        /// The worker and the heartbeat are both bound to the same UploadControl, so they share its
        /// progress and continue-file state.
        /// </summary>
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
