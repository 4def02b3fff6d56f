/*
 * Runs the upload service. FileWatcher objects collect WaitFile entries from the configured
 * folders. On each monitor tick, doCheckEnqueue_Simple treats a file as finished when its size,
 * last write time and wait period show no further writing. It then moves the file into a new GUID
 * folder, records it in the watcher status and enqueues a QueueInstance for the QueueWorker
 * threads. CheckEnqueue also polls a REST API for each owner's uploads to restart, enqueuing each
 * UploadID only once. MonitorStartEvent creates FileWatcherList, which the other event handlers
 * iterate, so it must run before them. Background threads periodically remove DTS files and log
 * files.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Text;
using System.Threading;

using lorrevia.com.Bridge.Common;

using lorrevia.com.DTS.Common;
using lorrevia.com.DTS.Json;
using lorrevia.com.DTS.Resource;
using lorrevia.com.DTS.Upload;

using lorrevia.com.UCS.Json;
using lorrevia.com.UCS.Rest;
using lorrevia.com.UCS.Relay.Common;


namespace DTSUploadSRV
{
    /// <summary>
    /// The base class drives this class through the overridden event hooks below; work items reach
    /// it through Enqueue and are processed by the workers returned from GetQueueWorker.
    /// </summary>
    public class Service1 : NTServiceQueueBase
    {
        #region 変数定義

        /// <summary>
        /// Set to the construction time, so the first MonitorEvent tick starts the DTS file cleanup
        /// right away.
        /// </summary>
        private UTCDateTime m_NextDTSFileRemoveTime;
        private Thread m_DTSFileThread;
        /// <summary>
        /// Set 30 seconds after construction, so the first log cleanup follows the first DTS
        /// cleanup instead of starting on the same tick.
        /// </summary>
        private UTCDateTime m_NextLogFileRemoveTime;
        private Thread m_LogFileThread;

        /// <summary>
        /// Owner list cached between refreshes; it stays null until doGetJsonOwner first completes,
        /// and that null forces doCheckOwnerInterval to allow a fetch.
        /// </summary>
        private JsonOwner[] m_JsonOwners;
        /// <summary>
        /// Advanced from its own previous value rather than from the current time; see
        /// doCheckOwnerInterval.
        /// </summary>
        private UTCDateTime m_NextRefreshTime_JsonOwners;

        #endregion

        #region プロパティ定義

        public INIUploadSRV INIUploadSRV { get; private set; }
        public INIRelayENV INIRelayENV { get; private set; }
        public List<FileWatcher> FileWatcherList { get; private set; }

        /// <summary>
        /// Restart uploads that this class has already enqueued; doFindQueue compares UploadIDs
        /// against it to reject duplicates, and this class only ever adds to it.
        /// </summary>
        public List<QueueInstance> RestartInstanceList { get; private set; }

        #endregion

        #region 宣言部分

        public Service1()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Reads both settings singletons once and seeds the two cleanup schedules; the system code
        /// and resource go to the base constructor.
        /// </summary>
        public Service1(string inSystemCD, ResourceBase inResourceBase)
            : base(inSystemCD, inResourceBase)
        {
            InitializeComponent();

            INIUploadSRV = INIUploadSRV.INIInstance;
            INIRelayENV = INIRelayENV.GetInstance();

            UTCDateTime nowTime = UTCDateTime.NowDateTime;
            m_NextDTSFileRemoveTime = nowTime;
            m_NextLogFileRemoveTime = new UTCDateTime(nowTime.DateTime.AddSeconds(30));

            RestartInstanceList = new List<QueueInstance>();
        }
        #endregion

        #region サービス起動時初期処理

        /// <summary>
        /// Cancels service startup through e.Cancel when InitialProcess fails or any setting read
        /// throws. Otherwise it picks the quick or boot start wait from the start arguments and
        /// copies the worker thread count and the two intervals from the upload settings into the
        /// base class.
        /// </summary>
        public override void InitializeEvent(object sender, NTServiceEventArgs e)
        {
            try
            {
                if (!InitialProcess())
                {
                    e.Cancel = true;
                    return;
                }

                if (CheckStartArguments(BRGEnvironments_Service.Argument_QuickStart))
                {
                    ServiceStartWaitSeconds = INIUploadSRV.ServiceStartWaitSeconds_Quick;
                }
                else
                {
                    ServiceStartWaitSeconds = INIUploadSRV.ServiceStartWaitSeconds_Boot;
                }

                WorkerThreadCount = INIUploadSRV.WorkerThreadCount;
                WorkerThreadIntervalMilliseconds = INIUploadSRV.WorkerThreadIntervalMilliSeconds;
                CheckEnqueueIntervalMilliseconds = INIUploadSRV.CheckEnqueueIntervalMilliSeconds;
            }
            catch(Exception ex)
            {
                WriteExceptionMessage(ex);
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Fails only when the relay environment's FQDN is empty. In that case it writes message
        /// 900 and stops the service from starting.
        /// </summary>
        private bool InitialProcess()
        {
            if (INIRelayENV.FQDN.Length == 0)
            {
                //中継システムのFQDNが取得できません。当システムをセットアップ済みかどうか、ご確認ください。
                WriteErrorMessage(900);
                return false;
            }
            return true;
        }

        #endregion

        #region 監視サービス起動時初期処理

        /// <summary>
        /// Builds FileWatcherList from the enabled watcher settings and re-enqueues the uploads
        /// saved in each watcher's status, for example after a restart. One DatasetChecker serves
        /// every saved instance and is disposed at the end. Any exception cancels the monitor
        /// start.
        /// </summary>
        public override void MonitorStartEvent(object sender, NTServiceEventArgs e)
        {
            try
            {
                using (DatasetChecker datasetChecker = new DatasetChecker(this))
                {
                    FileWatcherList = new List<FileWatcher>();

                    foreach (INIUploadSRV_Setting_Watcher iniUploadSRV_Setting_Watcher in INIUploadSRV.INIUploadSRV_Setting_Watchers)
                    {
                        if (!iniUploadSRV_Setting_Watcher.Enable)
                        {
                            //ファイル監視設定が行われていましたが、設定ファイルのEnableがFalseだったため、処理を行いませんでした。
                            WriteWarningMessage(905, iniUploadSRV_Setting_Watcher.FolderPath + "/" + iniUploadSRV_Setting_Watcher.FileMask);
                            continue;
                        }

                        FileWatcherList.Add(new FileWatcher(this, iniUploadSRV_Setting_Watcher));

                        foreach (SavedInstance savedInstance in iniUploadSRV_Setting_Watcher.INIUploadSRV_Status_Watcher.SavedInstances)
                        {
                            // Built from the saved UploadID and file path, so a resumed upload
                            // keeps the ID it was given before the restart.
                            QueueInstance queueInstance = new QueueInstance(this, iniUploadSRV_Setting_Watcher, savedInstance.UploadID, savedInstance.FilePath);

                            if (!File.Exists(savedInstance.FilePath))
                            {
                                queueInstance.INIUploadSRV_Setting_Watcher.INIUploadSRV_Status_Watcher.RemoveInstance(queueInstance.UploadID);

                                // 削除されたデータセットのファイルを転送対象から除外しました。UploadID：{0}、ファイルパス：{1}
                                WriteWarningMessage(123, queueInstance.GetInstanceInfo());
                                continue;
                            }

                            // The dataset checks skip the instance but, unlike a missing file,
                            // leave its status entry in place, so it is checked again at the next
                            // start.
                            JsonDataset jsonDataset = datasetChecker.GetJsonDataset(queueInstance.OwnerID, queueInstance.DatasetID);
                            if (jsonDataset == null)
                            {
                                // アップロード保留中に環境から削除されたデータセットを転送対象から除外しました。OwnerID：{0}、DatasetID：{1}
                                WriteWarningMessage(121, queueInstance.GetInstanceInfo());
                                continue;
                            }

                            if (!jsonDataset.AllowUpload)
                            {
                                // データセットがアップロード禁止に変更されたためアップロードを中止しました。データセット名：{0}、ファイルパス：{1}
                                WriteWarningMessage(122, queueInstance.GetInstanceInfo());
                                continue;
                            }

                            Enqueue(queueInstance);
                        }
                    }

                    // Set only after every watcher and saved instance has been handled.
                    MonitorEventIntervalSeconds = INIUploadSRV.UploadFileWriteCheckIntervalSeconds;
                }
            }
            catch (Exception ex)
            {
                WriteExceptionMessage(ex);
                e.Cancel = true;
            }
        }

        #endregion

        #region Queue処理

        /// <summary>
        /// Returns a new QueueWorker bound to this service, which the base class uses to process
        /// queued items.
        /// </summary>
        public override NTServiceQueueWorker GetQueueWorker()
        {
            return new QueueWorker(this);
        }

        #endregion

        #region 監視サービス

        /// <summary>
        /// Promotes stable waiting files to the queue first, then starts the cleanup threads when
        /// their times have come. Each cleanup thread is started only when the previous one of its
        /// kind has finished. Exceptions are logged and the tick ends without cancelling the
        /// service.
        /// </summary>
        public override void MonitorEvent(object sender, NTServiceEventArgs e)
        {
            try
            {
                doCheckEnqueue_Simple();

                UTCDateTime nowTime = UTCDateTime.NowDateTime;

                // While the previous DTS cleanup thread is still alive, the schedule is not
                // advanced, so the start is retried on the next tick. Example: with a 60-minute
                // interval, a thread started at 10:00 sets the next run to 11:00.
                if (m_NextDTSFileRemoveTime.DateTime <= nowTime.DateTime && !doDTSFileThreadAlive())
                {
                    m_DTSFileThread = new Thread(doRemoveDTSFile);
                    m_DTSFileThread.Start();

                    m_NextDTSFileRemoveTime = new UTCDateTime(nowTime.DateTime.AddMinutes(INIUpload.INIInstance.Remove_DTSFileIntervalMinutes));
                }

                // Log cleanup runs only when GetNTService finds no UCSConditionSRV service. Unlike
                // the DTS cleanup, the next time below is advanced even when no thread was
                // started, whether because that service exists or because the previous thread is
                // still running.
                if (m_NextLogFileRemoveTime.DateTime <= nowTime.DateTime)
                {
                    if (NTService.GetNTService(BRGEnvironments_Service.UCSConditionSRV) == null)
                    {
                        if (!doLogFileThreadAlive())
                        {
                            m_LogFileThread = new Thread(doRemoveLogFile);
                            m_LogFileThread.Start();
                        }
                    }
                    // Example: with Remove_LogFileIntervalHours of 24, a check at 09:00 schedules
                    // the next one for 09:00 on the following day.
                    m_NextLogFileRemoveTime = new UTCDateTime(nowTime.DateTime.AddHours(INIUpload.INIInstance.Remove_LogFileIntervalHours));
                }
            }
            catch (Exception ex)
            {
                WriteExceptionMessage(ex);
            }
        }

        #region DTSFile削除

        /// <summary>
        /// DTSFile削除スレッド状態チェック
        /// </summary>
        /// <returns>true:スレッド動作中／false:スレッド停止中</returns>
        private bool doDTSFileThreadAlive()
        {
            // A null thread means no cleanup thread has been created yet, and it counts as
            // stopped.
            if (m_DTSFileThread == null)
            {
                return false;
            }

            return m_DTSFileThread.IsAlive;
        }

        /// <summary>
        /// DTS方式で取り込んだファイルを削除（スレッド処理用）
        /// </summary>
        private void doRemoveDTSFile()
        {
            // This runs on its own thread, so failures are caught here and logged as warning 499
            // instead of reaching MonitorEvent.
            try
            {
                //DTSFile削除処理開始
                WriteInformationMessage(400);

                INIUpload.INIInstance.CleanContinueFille();

                //DTSFile削除処理終了
                WriteInformationMessage(490);
            }
            catch (Exception ex)
            {
                //DTSFile削除処理で例外が発生しました：{0}
                WriteWarningMessage(499, UserException.GetExceptionMessage(ex));
            }
        }
        #endregion

        #region ログファイル削除
        /// <summary>
        /// ログファイル削除スレッド状態チェック
        /// </summary>
        /// <returns>true:スレッド動作中／false:スレッド停止中</returns>
        private bool doLogFileThreadAlive()
        {
            // A null thread means no log cleanup thread has been created yet, and it counts as
            // stopped.
            if (m_LogFileThread == null)
            {
                return false;
            }

            return m_LogFileThread.IsAlive;
        }

        /// <summary>
        /// トレースログファイルを削除（スレッド処理用）
        /// </summary>
        private void doRemoveLogFile()
        {
            try
            {
                //ログファイル削除処理開始
                WriteInformationMessage(500);

                // Passes doCancelCheck so the removal can stop early after a stop request. Files
                // are kept for Remove_LogFileKeepLimitDays days, and the name pattern ^DTSUpload.*
                // is applied.
                DTSClientFunc.RemoveBridgeFile(doCancelCheck, INIUpload.INIInstance.Remove_LogFileKeepLimitDays, "DTS", "^DTSUpload.*");

                //ログファイル削除処理終了
                WriteInformationMessage(590);
            }
            catch (Exception ex)
            {
                //ログファイル削除処理で例外が発生しました：{0}
                WriteWarningMessage(599, UserException.GetExceptionMessage(ex));
            }
        }

        /// <summary>
        /// 削除処理においてスレッドの停止要求を受けている場合は、
        /// Trueを返す
        /// </summary>
        /// <returns></returns>
        private bool doCancelCheck()
        {
            return StopRequested;
        }

        #endregion

        /// <summary>
        /// A file counts as finished only when its current size and last write time equal the
        /// recorded ones and at least WriteWatchSeconds have passed since LastWatchTime. Any change
        /// stores the fresh FileInfo, which resets LastWatchTime through WaitFile's setter and
        /// restarts the wait. Finished files with an uploadable dataset are moved, recorded in the
        /// status, removed from the wait list and enqueued. Files that are skipped for any other
        /// reason stay in the list and are checked again on the next tick.
        /// </summary>
        private void doCheckEnqueue_Simple()
        {
            using (DatasetChecker datasetChecker = new DatasetChecker(this))
            {
                foreach (FileWatcher fileWatcher in FileWatcherList)
                {
                    // Read once per watcher, so every file of that watcher is measured against the
                    // same instant.
                    UTCDateTime nowTime = UTCDateTime.NowDateTime;

                    WaitFile[] waitFiles;

                    // Copies the list under its lock, so entries can be removed during the loop
                    // without changing the collection being enumerated, and the lock is held only
                    // for the copy.
                    lock (fileWatcher.WaitFileList)
                    {
                        waitFiles = fileWatcher.WaitFileList.ToArray();
                    }

                    foreach (WaitFile waitFile in waitFiles)
                    {
                        // A new FileInfo supplies the file's current size and write time, which
                        // are compared with the values held by the stored FileInfo.
                        FileInfo nowFileInfo = new FileInfo(waitFile.FileInfo.FullName);

                        if (!nowFileInfo.Exists)
                        {
                            //ファイルが存在しないため除外しました：{0}
                            WriteWarningMessage(110, nowFileInfo.FullName);

                            fileWatcher.RemoveWaitFille(waitFile);
                            continue;
                        }

                        //Length の判断
                        if (waitFile.FileInfo.Length != nowFileInfo.Length)
                        {
                            StringBuilder sb = new StringBuilder();
                            sb.Append("FilePath : " + nowFileInfo.FullName + Environment.NewLine);
                            sb.Append("Before Length : " + FileControl.EditFileSizeExtension(waitFile.FileInfo.Length) + Environment.NewLine);
                            sb.Append("After  Length : " + FileControl.EditFileSizeExtension(nowFileInfo.Length));

                            //ファイルサイズの変更を検知した為、監視下に戻しました：{0}
                            WriteWarningMessage(111, sb.ToString());

                            // Assigning the fresh FileInfo also resets LastWatchTime, so the write
                            // wait restarts from this tick.
                            waitFile.FileInfo = nowFileInfo;
                            continue;
                        }

                        //LastWriteTime の判定
                        if (waitFile.FileInfo.LastWriteTimeUtc != nowFileInfo.LastWriteTimeUtc)
                        {
                            StringBuilder sb = new StringBuilder();
                            sb.Append("FilePath : " + nowFileInfo.FullName + Environment.NewLine);
                            sb.Append("Before LastWrite Time(UTC) : " + waitFile.FileInfo.LastWriteTimeUtc.ToString() + Environment.NewLine);
                            sb.Append("After  LastWrite Time(UTC) : " + nowFileInfo.LastWriteTimeUtc.ToString());

                            //ファイル書き込みをファイルの更新日時で検出した為、監視下に戻しました：{0}
                            WriteWarningMessage(112, sb.ToString());

                            // As with a size change, the assignment resets LastWatchTime and the
                            // file waits a full WriteWatchSeconds again.
                            waitFile.FileInfo = nowFileInfo;
                            continue;
                        }

                        // Example: a LastWatchTime of 10:00:00 and WriteWatchSeconds of 30 give
                        // 10:00:30. A tick at 10:00:20 leaves the file waiting, while one at
                        // 10:00:30 or later lets it continue.
                        UTCDateTime watchTime = new UTCDateTime(waitFile.LastWatchTime.DateTime.AddSeconds(fileWatcher.INIUploadSRV_Setting_Watcher.WriteWatchSeconds));

                        if (nowTime.DateTime < watchTime.DateTime)
                        {
                            StringBuilder sb = new StringBuilder();
                            sb.Append("FilePath : " + nowFileInfo.FullName + Environment.NewLine);
                            sb.Append("LastWatchTime(UTC) : " + waitFile.LastWatchTime.ToDisplayDateTimeWithMillisec(false) + Environment.NewLine);
                            sb.Append("WatchTime    (UTC) : " + watchTime.ToDisplayDateTimeWithMillisec(false));

                            //ファイル書き込み完了と判定するには時間が早かったため、監視下に戻しました：{0}
                            WriteWarningMessage(113, sb.ToString());
                            continue;
                        }

                        // The dataset checks do not remove the file from the wait list, so it is
                        // checked and warned about again on every later tick until the dataset
                        // exists and allows upload.
                        JsonDataset jsonDataset = datasetChecker.GetJsonDataset(fileWatcher.INIUploadSRV_Setting_Watcher.OwnerID, fileWatcher.INIUploadSRV_Setting_Watcher.DatasetID);
                        if (jsonDataset == null)
                        {
                            // データセット情報が取得できなかったため処理を中止しました：{0}
                            WriteWarningMessage(121, "DatasetCD:" + fileWatcher.INIUploadSRV_Setting_Watcher.DatasetCD + Environment.NewLine +
                                                     "FileWatch FilePath:" + nowFileInfo.FullName);
                            continue;
                        }

                        if (!jsonDataset.AllowUpload)
                        {
                            // データセットがアップロード禁止になっていたため処理を中止しました：
                            WriteWarningMessage(122, "DatasetCD:" + fileWatcher.INIUploadSRV_Setting_Watcher.DatasetCD + Environment.NewLine +
                                                     "FileWatch FilePath:" + nowFileInfo.FullName);
                            continue;
                        }

                        //転送対象にするためにファイルを移動する
                        string uploadID = GUID.GetGUID();
                        string sourcePath = Path.Combine(fileWatcher.INIUploadSRV_Setting_Watcher.UploadFolderInfo.FullName, uploadID);

                        string uploadFilePath = Path.Combine(sourcePath, waitFile.FileInfo.Name);

                        try
                        {
                            Directory.CreateDirectory(sourcePath);

                            // If creating the folder or moving the file throws, the file stays in
                            // the wait list and the whole check repeats on a later tick.
                            waitFile.FileInfo.MoveTo(uploadFilePath);
                        }
                        catch (Exception ex)
                        {
                            StringBuilder sb = new StringBuilder();
                            sb.Append("FilePath : " + waitFile.FileInfo.FullName + Environment.NewLine);
                            sb.Append("MovePath : " + uploadFilePath + Environment.NewLine);
                            sb.Append(Environment.NewLine);
                            sb.Append(UserException.GetExceptionMessage(ex));

                            //アップロード対象ファイルフォルダーの移動に失敗しました。次回監視時、自動で再開されます。：{0}
                            WriteWarningMessage(114, sb.ToString());
                            continue;
                        }

                        // The status is recorded before the file leaves the wait list and is
                        // enqueued; MonitorStartEvent reads these saved instances to re-enqueue
                        // pending uploads after a restart.
                        fileWatcher.INIUploadSRV_Setting_Watcher.INIUploadSRV_Status_Watcher.AddInstance(RunModeCode.Simple, uploadID, uploadFilePath);
                        fileWatcher.RemoveWaitFille(waitFile);

                        QueueInstance queueInstance = new QueueInstance(this, fileWatcher.INIUploadSRV_Setting_Watcher, uploadID, uploadFilePath);

                        Enqueue(queueInstance);

                        //キューに登録しました：{0}
                        queueInstance.WriteInformationMessage(100, queueInstance.GetInstanceInfo());
                    }
                }
            }
        }

        /// <summary>
        /// Calls Watch on each watcher, then asks the REST API for every owner's uploads to restart
        /// and enqueues those not yet queued. An unauthorized API failure logs the inner exception
        /// and stops the service. Any other UCSAPIControlException is dropped without a log, other
        /// exceptions are logged, and the next call tries again.
        /// </summary>
        public override void CheckEnqueue()
        {
            try
            {
                foreach (FileWatcher fileWatcher in FileWatcherList)
                {
                    fileWatcher.Watch();
                }

                using (UCSAPIControl4Enqueue ucsAPIControl = new UCSAPIControl4Enqueue(INIRelayENV))
                {
                    JsonOwner[] jsonOwners = doGetJsonOwner(ucsAPIControl);

                    foreach (JsonOwner jsonOwner in jsonOwners)
                    {
                        JsonUpload[] restartJsonUploads = doGetUploads_Restart(ucsAPIControl, jsonOwner);

                        foreach (JsonUpload jsonUpload in restartJsonUploads)
                        {
                            doAddQueue(jsonOwner.OwnerID, jsonOwner.OwnerCD, jsonUpload);
                        }
                    }
                }
            }
            catch (UCSAPIControlException ex)
            {
                if (UCSAPIControl4Enqueue.CheckUnauthorized(ex.InnerException))
                {
                    WriteExceptionMessage(ex.InnerException);
                    StopMyService();
                }
            }
            catch(Exception ex)
            {
                WriteExceptionMessage(ex);
            }
        }

        /// <summary>
        /// Returns the cached owners until doCheckOwnerInterval allows a refresh. It then pages
        /// through the Owners endpoint 10 at a time with Skip set to the page index times 10 (0,
        /// 10, 20 and so on) until hasNext is false. A non-OK status ends paging early, and the
        /// owners gathered so far still replace the cache, possibly as an empty array.
        /// </summary>
        private JsonOwner[] doGetJsonOwner(UCSAPIControl4Enqueue inUCSAPIControl4Enqueue)
        {
            if (!doCheckOwnerInterval())
            {
                return m_JsonOwners;
            }

            List<JsonOwner> jsonOwnerList = new List<JsonOwner>();

            //リクエストパラメータ設定
            Dictionary<string, string> requestParam = new Dictionary<string, string>();
            int i = 0;
            requestParam.Add("Skip", String.Empty);
            requestParam.Add("Count", (10).ToString());

            JsonOwners retJsonOwners;

            do
            {
                requestParam["Skip"] = (i * 10).ToString();
                i++;

                UCSResultInfo getResult = inUCSAPIControl4Enqueue.Get("/api/2014-11-23/Owners", requestParam);

                //結果がHttp200じゃなければループを抜ける
                if (getResult.HttpStatus != System.Net.HttpStatusCode.OK)
                {
                    break;
                }

                retJsonOwners = JsonOwners.GetObject(getResult.Content);
                //情報を格納
                jsonOwnerList.AddRange(retJsonOwners.Owners);

                //続くデータがなくなるまで繰り返す
            } while (retJsonOwners.hasNext);

            m_JsonOwners = jsonOwnerList.ToArray();

            return m_JsonOwners;
        }

        /// <summary>
        /// On the first call, with the cache still null, the next refresh is scheduled from now;
        /// later refreshes add the interval to the previous scheduled time. Example: with a
        /// 300-second interval, a first fetch at 10:00 schedules 10:05, and a check at 10:07
        /// refreshes and schedules 10:10. After a long pause the scheduled time can still lie in
        /// the past, so several calls in a row refresh until it catches up.
        /// </summary>
        private bool doCheckOwnerInterval()
        {
            UTCDateTime nowTime = UTCDateTime.NowDateTime;

            if (m_JsonOwners == null)
            {
                m_NextRefreshTime_JsonOwners = new UTCDateTime(nowTime.DateTime.AddSeconds(INIUpload.INIInstance.CheckOwnerIntervalSeconds));
                return true;
            }

            if (m_NextRefreshTime_JsonOwners.DateTime > nowTime.DateTime)
            {
                return false;
            }

            m_NextRefreshTime_JsonOwners = new UTCDateTime(m_NextRefreshTime_JsonOwners.DateTime.AddSeconds(INIUpload.INIInstance.CheckOwnerIntervalSeconds));
            return true;
        }

        /// <summary>
        /// Pages through this owner's uploads for this host with the Status and SortOrder filters
        /// shown, 10 per request, using the same Skip arithmetic as doGetJsonOwner. Uploads whose
        /// dataset is unknown or does not allow upload are logged and left out. A non-OK status
        /// ends paging and returns what was collected so far.
        /// </summary>
        private JsonUpload[] doGetUploads_Restart(UCSAPIControl4Enqueue inUCSAPIControl4Enqueue, JsonOwner inJsonOwner)
        {
            //リクエストURL
            string requestUrl = string.Format("/dtsapi/2017-12-27/Owners/{0}/Uploads", inJsonOwner.OwnerID);

            //リクエストパラメータ設定
            Dictionary<string, string> requestParam = new Dictionary<string, string>();
            requestParam.Add("HostID", DTSEnvironments.Instance.HostID);
            requestParam.Add("Status", "800");
            requestParam.Add("SortOrder", "100");

            List<JsonUpload> retUploadList = new List<JsonUpload>();
            int i = 0;
            requestParam.Add("Skip", String.Empty);
            requestParam.Add("Count", (10).ToString());

            // One DatasetChecker serves every page for this owner and is disposed before the
            // result is returned.
            using (DatasetChecker datasetChecker = new DatasetChecker(this))
            {
                JsonUploads jsonUploads;

                do
                {
                    requestParam["Skip"] = (i * 10).ToString();
                    i++;

                    UCSResultInfo getResult = inUCSAPIControl4Enqueue.Get(requestUrl, requestParam);

                    //結果がHttp200じゃなければループを抜ける
                    if (getResult.HttpStatus != System.Net.HttpStatusCode.OK)
                    {
                        break;
                    }

                    jsonUploads = JsonUploads.GetObject(getResult.Content);

                    foreach (JsonUpload jsonUpload in jsonUploads.Uploads)
                    {
                        JsonDataset jsonDataset = datasetChecker.GetJsonDataset(inJsonOwner.OwnerID, jsonUpload.DatasetID);
                        if (jsonDataset == null)
                        {
                            // データセット情報が取得できなかったため処理を中止しました：DatasetID：{0}、UploadID：{1}
                            WriteWarningMessage(121, "DatasetID:" + jsonUpload.DatasetID + Environment.NewLine +
                                                     "Restart UploadID:" + jsonUpload.UploadID);
                            continue;
                        }

                        if (!jsonDataset.AllowUpload)
                        {
                            // データセットがアップロード禁止になっていたため処理を中止しました：
                            WriteWarningMessage(122, "DatasetCD:" + jsonDataset.DatasetCD + Environment.NewLine +
                                                     "Restart UploadID:" + jsonUpload.UploadID);
                            continue;
                        }

                        retUploadList.Add(jsonUpload);
                    }

                    //続くデータがなくなるまで繰り返す
                } while (jsonUploads.hasNext);

                return retUploadList.ToArray();
            }
        }

        /// <summary>
        /// Uploads whose UploadID is already in RestartInstanceList are skipped, so a restart
        /// upload returned again by later CheckEnqueue polls is enqueued only once.
        /// </summary>
        private void doAddQueue(string inOwnerID, string inOwnerCD, JsonUpload inJsonUpload)
        {
            QueueInstance newQueueInstance = new QueueInstance(this, inOwnerID, inOwnerCD, inJsonUpload);
            if (doFindQueue(newQueueInstance))
            {
                //既にキューに登録されていたので、処理を行いません。：{0}
                newQueueInstance.WriteWarningMessage(120, newQueueInstance.GetInstanceInfo());
                return;
            }

            lock (RestartInstanceList)
            {
                // Added before Enqueue, so a later poll already finds it through doFindQueue.
                RestartInstanceList.Add(newQueueInstance);
            }

            Enqueue(newQueueInstance);

            //キューに登録しました：{0}
            newQueueInstance.WriteInformationMessage(100, newQueueInstance.GetInstanceInfo());
        }

        /// <summary>
        /// A linear search by UploadID, so its cost grows with the number of restart uploads
        /// recorded.
        /// </summary>
        private bool doFindQueue(QueueInstance inNewQueueInstance)
        {
            foreach (QueueInstance queueInstance in RestartInstanceList)
            {
                if (inNewQueueInstance.JsonUpload.UploadID == queueInstance.JsonUpload.UploadID)
                {
                    return true;
                }
            }

            return false;
        }
        #endregion

        /// <summary>
        /// Left empty, so thread check events cause no action in this service.
        /// </summary>
        public override void ThreadCheckEvent(object sender, NTServiceThreadCheckEventArgs e)
        {
        }

        /// <summary>
        /// Disposes each FileWatcher when a stop is requested; an exception ends the loop and is
        /// logged.
        /// </summary>
        public override void StopRequestEvent(object sender, NTServiceStopRequestEventArgs e)
        {
            try
            {
                foreach (FileWatcher fileWatcher in FileWatcherList)
                {
                    fileWatcher.Dispose();
                }
            }
            catch (Exception ex)
            {
                WriteExceptionMessage(ex);
            }
        }

        #region コンポーネント デザイナーで生成されたコード

        /// <summary> 
        /// 必要なデザイナー変数です。
        /// </summary>
        private IContainer components = null;

        /// <summary> 
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースを破棄する場合は true を指定し、その他の場合は false です。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region コンポーネント デザイナーで生成されたコード

        /// <summary> 
        /// デザイナー サポートに必要なメソッドです。このメソッドの内容を 
        /// コード エディターで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.ServiceName = "DTS Upload Service";
        }

        #endregion

        #endregion
    }
}
