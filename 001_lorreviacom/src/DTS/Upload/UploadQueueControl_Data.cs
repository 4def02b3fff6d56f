/*
 * Feeds the data phase. Each LoadQueue call takes the next record from the first key file and the
 * next piece of the data file. On restart, a piece already uploaded is counted as progress and
 * dropped. Any other piece is enqueued with its key record and bytes for an UploadQueueWorker to
 * send. This control owns both readers and disposes them at EndQueue or on release.
 */
using lorrevia.com.Bridge.Common;
using lorrevia.com.DTS.Common;
using System;
using System.Linq;
using System.Text;

namespace lorrevia.com.DTS.Upload
{
    /// <summary>
    /// doExec creates it after the key-file phase ends without abort or cancel.
    /// </summary>
    public class UploadQueueControl_Data : UploadQueueControlBase
    {
        #region Properties

        /// <summary>
        /// データリーダー
        /// </summary>
        public KeyFileReader KeyFileReader { get; private set; }

        /// <summary>
        /// データファイルのリーダー
        /// </summary>
        public BinaryReader_Simple DataReader { get; private set; }

        //---------------------------------------------------
        public override string MethodName
        {
            get
            {
                return "Upload DataFile";
            }
        }

        #endregion Properties

        //----------------------------------------------------------

        /// <summary>
        /// コンストラクター
        /// </summary>
        public UploadQueueControl_Data(
                    UploadControl inUploadControl,KeyFileReader inKeyFileReader,BinaryReader_Simple inDataReader)
            : base(inUploadControl, inUploadControl.StorageAccessInfo,inKeyFileReader.KeyHead)
        {
            // Registers doRelease so both readers are freed even if EndQueue is never reached.
            AddRelease(doRelease);
            KeyFileReader = inKeyFileReader;
            DataReader = inDataReader;
        }

        /// <summary>
        /// Disposeの主な部分
        /// </summary>
        private void doRelease()
        {
            // Each reader is set to null after Dispose, so EndQueue followed by disposal frees it
            // only once.
            if (KeyFileReader != null)
            {
                KeyFileReader.Dispose();
                KeyFileReader = null;
            }

            if (DataReader != null)
            {
                DataReader.Dispose();
                DataReader = null;
            }
        }

        //------------------------------------------------------------

        public override void LoadQueue(int inPieceNumber)
        {
            #region 入門処理

            //第1キーファイル読込み
            if (!KeyFileReader.Read())
            {
                // Each call reads the next record in sequence, so inPieceNumber is used only in
                // messages and logs.
                throw new UserException("KeyFile Read Error:" + KeyFileReader.FilePath +"/PieceNumber:"+ inPieceNumber.ToString());
            }
            //skip判定
            bool aSkip = GetSkip(KeyFileReader.KeyRec);

            //データファイルは、skip判定に関わらず、必ず読まなければならない
            if (!DataReader.Read(KeyHead.PieceLength, aSkip))
            {
                // The skip flag is passed to Read, and the read still moves the file position.
                // That keeps the following bytes in step with the following key record.
                throw new UserException("DataFile Read Error:" + DataReader.FilePath + "/PieceNumber:" + inPieceNumber.ToString());
            }
            #endregion 入門処理 

            // すでに処理済みならスキップ
            if (aSkip)
            {
                // プログレスを増やす
				// 実際のログに合わせて、10倍にする
				UploadControl.AddProgressCurrentLength(KeyFileReader.KeyRec.PieceLength * 10);

                // ログ記録
                var aMessage = new StringBuilder();
                // A skipped piece adds its full weight at once, ten times its length. A sent piece
                // adds one times its length here and nine more in AfterS3. For example, an 8 MB
                // piece counts 8 + 72 = 80 MB, which fits the ten-times ProgressMaximumLength.
                aMessage.Append("PieceNumber : " + inPieceNumber.ToString("#,##0") + Environment.NewLine);
                aMessage.Append("Progress    : " + UploadControl.EditedProgress);
                // Message 8000 logs each skipped piece with its number and the progress so far.
                WriteInformationMessage(MethodName, 8000, aMessage.ToString());

                // スキップ
                return;
            }

            //Queueに入れるインスタンスを作る
            UploadQueueInstance aQueueInstance = new UploadQueueInstance(KeyFileReader.KeyRec,DataReader.Binary);

            //QueueにAdd
            base.Enqueue(aQueueInstance);

            //進歩状況の設定
            UploadControl.AddProgressCurrentLength(DataReader.Binary.Length);
        }

        /// <summary>
        /// Ending the queue releases both readers.
        /// </summary>
        public override void EndQueue()
        {
            doRelease();
        }

        //--------------------------------------------------------------

        public override ClientQueueWorkerBase CreateQueueWorker()
        {
            // Workers share the UploadControl, which gives them storage access and the continue
            // file.
            return new UploadQueueWorker(MethodName, UploadControl);
        }

        //-------------------------------------------------------------

        public override ClientHeartBeatBase CreateHeartBeat()
        {
            // The heartbeat also gets this control, so the base can use it while this phase runs.
            return new UploadHeartBeat(UploadControl,this);
        }
    }
}
