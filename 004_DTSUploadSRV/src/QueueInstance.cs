/*
 * Describes one upload job for the service's queue workers, in one of two modes. The Simple
 * constructor builds it from a folder watcher's settings plus an upload ID and file path. The
 * Restart constructor builds it from a stored JsonUpload, so exactly one of
 * INIUploadSRV_Setting_Watcher and JsonUpload is set. DatasetID and GetInstanceInfo branch on
 * which one is present, and the logging wrappers forward to Service1 with the current thread ID
 * and the owner code.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using lorrevia.com.Bridge.Common;
using lorrevia.com.DTS.Common;
using lorrevia.com.DTS.Json;
using lorrevia.com.DTS.Upload;

namespace DTSUploadSRV
{
    public class QueueInstance : NTServiceQueueInstance
    {
        /// <summary>実行モード</summary>
        public enum RunModeCode
        {
            // 通常アップロード
            Simple = 100,
            // 再アップロード
            Restart = 300,
        }
        public Service1 Service1 { get; private set; }
        public RunModeCode RunMode { get; private set; }

        /// <summary>オーナーID</summary>
        public string OwnerID { get; private set; }
        /// <summary>オーナーコード</summary>
        public string OwnerCD { get; private set; }
        /// <summary>アップロードID</summary>
        public string UploadID { get; private set; }
        
        /// <summary>再アップロード情報</summary>
        public JsonUpload JsonUpload { get; private set; }
        /// <summary>アップロードウォッチャー指示情報</summary>
        public INIUploadSRV_Setting_Watcher INIUploadSRV_Setting_Watcher { get; private set; }
        /// <summary>送信対象ファイル</summary>
        public string FilePath { get; private set; }
        /// <summary>データセットID ※DataSetを指定する時のみ</summary>
        public string DatasetID
        {
            // Choosing by a null watcher relies on the constructors. In Restart mode the watcher
            // is null and JsonUpload is set, and in Simple mode it is the reverse, so neither
            // branch dereferences null.
            get
            {
                if (INIUploadSRV_Setting_Watcher == null)
                {
                    return JsonUpload.DatasetID;
                }
                return INIUploadSRV_Setting_Watcher.DatasetID;
            }
        }
        /// <summary>作成時間 必要なら使用</summary>
        public UTCDateTime CreateTime { get; private set; }

        /// <summary>
        /// 通常アップロードの場合のコンストラクタ
        /// </summary>
        /// <param name="inService1"></param>
        /// <param name="inINIUploadSRV_Setting_Watcher"></param>
        /// <param name="inUploadID"></param>
        /// <param name="inFilePath"></param>
        public QueueInstance(Service1 inService1, INIUploadSRV_Setting_Watcher inINIUploadSRV_Setting_Watcher, string inUploadID, string inFilePath)
        {
            this.Service1 = inService1;
            this.RunMode = RunModeCode.Simple;
            this.OwnerID = inINIUploadSRV_Setting_Watcher.OwnerID;
            this.OwnerCD = inINIUploadSRV_Setting_Watcher.OwnerCD;
            this.UploadID = inUploadID;
            this.INIUploadSRV_Setting_Watcher = inINIUploadSRV_Setting_Watcher;
            this.FilePath = inFilePath;
            this.JsonUpload = null;
            this.CreateTime = UTCDateTime.NowDateTime;
        }
        public QueueInstance(Service1 inService1, string inOwnerID, string inOwnerCD, JsonUpload inJsonUpload)
        {
            this.Service1 = inService1;
            this.RunMode = RunModeCode.Restart;
            this.OwnerID = inOwnerID;
            this.OwnerCD = inOwnerCD;
            this.UploadID = inJsonUpload.UploadID;
            this.INIUploadSRV_Setting_Watcher = null;
            // The file path is rebuilt from the stored folder and file name; for example, folder
            // D:\Up and name a.csv give D:\Up\a.csv.
            this.FilePath = Path.Combine(inJsonUpload.FolderPath, inJsonUpload.FileName);
            this.JsonUpload = inJsonUpload;
            this.CreateTime = UTCDateTime.NowDateTime;
        }

        /// <summary>
        /// Each wrapper passes the thread tag as the module argument and OwnerCD as the owner. This
        /// is the same argument shape FileWatcher uses with its fixed sub-module name.
        /// </summary>
        public void WriteInformationMessage(int inMessageCD, params string[] inMessageValues)
        {
            this.Service1.WriteInformationMessage(doGetThredID(), OwnerCD, inMessageCD, inMessageValues);
        }
        public void WriteWarningMessage(int inMessageCD, params string[] inMessageValues)
        {
            this.Service1.WriteWarningMessage(doGetThredID(), OwnerCD, inMessageCD, inMessageValues);
        }
        public void WriteErrorMessage(int inMessageCD, params string[] inMessageValues)
        {
            this.Service1.WriteErrorMessage(doGetThredID(), OwnerCD, inMessageCD, inMessageValues);
        }

        /// <summary>
        /// Uses the managed ID of the thread making the log call, so thread 12 gives ThreadID:12
        /// and messages from concurrent workers can be told apart.
        /// </summary>
        private string doGetThredID()
        {
            return "ThreadID:" + Thread.CurrentThread.ManagedThreadId;
        }
        /// <summary>
        /// Returns one line per known field for log messages. A Simple job lists RunMode,
        /// WatcherID, DatasetCD, DatasetType and FilePath. A Restart job lists RunMode, FilePath
        /// and UploadID, because the UploadID line is written only when JsonUpload is set.
        /// </summary>
        public string GetInstanceInfo()
        {
            StringBuilder wStringBuilder = new StringBuilder();
            wStringBuilder.Append("RunMode:" + RunMode.ToString() + Environment.NewLine);

            if (INIUploadSRV_Setting_Watcher != null)
            {
                wStringBuilder.Append("WatcherID:" + INIUploadSRV_Setting_Watcher.WatcherID + Environment.NewLine);
                wStringBuilder.Append("DatasetCD:" + INIUploadSRV_Setting_Watcher.DatasetCD + Environment.NewLine);
                wStringBuilder.Append("DatasetType:" + INIUploadSRV_Setting_Watcher.DatasetType.ToString() + Environment.NewLine);
            }
            if (FilePath != null)
            {
                wStringBuilder.Append("FilePath:" + FilePath + Environment.NewLine);
            }
            if (JsonUpload != null)
            {
                wStringBuilder.Append("UploadID:" + JsonUpload.UploadID + Environment.NewLine);
            }

            return wStringBuilder.ToString();
        }
    }
}
