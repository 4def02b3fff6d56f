/*
 * The common base of the key-file and data queue controls. It passes the upload's transport info,
 * INI settings, storage access and key head to the generic queue base. It decides which pieces a
 * restart may skip.
 */
using lorrevia.com.DTS.Common;
using System;
using System.Linq;

namespace lorrevia.com.DTS.Upload
{
    /// <summary>
    /// アップロードのキュー制御
    /// </summary>
    public abstract class UploadQueueControlBase : ClientQueueControlBase
    {
        #region Properties

        /// <summary>
        /// アップロードコントロール
        /// </summary>
        public UploadControl UploadControl { get; private set; }

        #endregion Properties

        //------------------------------------------------------------

        /// <summary>
        /// コンストラクター
        /// </summary>
        public UploadQueueControlBase(UploadControl inUploadControl,StorageAccessInfo inStorageAccessInfo,KeyHead inKeyHead)
            : base(inUploadControl.TransportInfo,INIUpload.INIInstance,inStorageAccessInfo,inKeyHead)
        {
            // Workers and heartbeats created by subclasses reach the shared upload state through
            // this reference.
            UploadControl = inUploadControl;
        }

        //------------------------------------------------------------

        /// <summary>
        /// 既にアップロード済みのデータ部キーレコードを再開ファイルのIDリストをもとに探す
        /// </summary>
        public bool GetSkip(KeyRec inKeyRec)
        {
            // Outside restart mode no piece is skipped.
            if (!UploadControl.RestartMode)
            {
                return false;
            }
            // A piece is skipped only if its AccessKey is already in the continue file's list,
            // where UploadQueueWorker.AfterS3 adds each finished piece.
            if (!UploadControl.UploadContinueFile.Contains(inKeyRec.AccessKey))
            {
                return false;
            }
            return true;
        }
    }
}
