/*
 * Holds the upload service settings from DTSUploadSRV.ini as a single shared instance, created
 * under a WaitMutex. The constructor loads every key into backing fields, using defaults for
 * missing keys. Each public setter raises a per-setting flag only when the value actually changes,
 * and Updated combines these flags with each watcher's own Updated. Save writes only flagged keys,
 * saves each watcher, saves the INI file, runs Remove on watchers dropped since the last load,
 * then clears the flags. Refresh reloads everything when the main file or any watcher's file
 * reports a change through INIFile.Refresh. Watcher objects are built lazily from the sorted
 * WatcherIDs.
 */
using lorrevia.com.Bridge.Common;
using System;
using System.Collections.Generic;
using lorrevia.com.DTS.Common;

namespace lorrevia.com.DTS.Upload
{
    /// <summary>
    /// 送信サーバー共通データアクセスクラス
    /// </summary>
    public class INIUploadSRV
    {
        /// <summary>
        /// Name given to WaitMutex so that only one caller at a time runs the null check and the
        /// construction.
        /// </summary>
        private const string c_WaitMutexString = "lorrevia.com.DTS.Upload.INIUploadSRV";
        private static INIUploadSRV s_INIUploadSRV;
        /// <summary>
        /// Double-checked creation. The outer check skips the mutex once the instance exists, and
        /// the inner check stops two callers that both saw null from each building an instance.
        /// Construction reads the INI file at once.
        /// </summary>
        public static INIUploadSRV INIInstance
        {
            get
            {
                if (s_INIUploadSRV == null)
                {
                    using (new WaitMutex(c_WaitMutexString))
                    {
                        if (s_INIUploadSRV == null)
                        {
                            s_INIUploadSRV = new INIUploadSRV();
                        }
                    }

                }
                return s_INIUploadSRV;
            }
        }

        /// <summary>
        /// ファイル名
        /// </summary>
        public const string c_FileName = "DTSUploadSRV.ini";
        /// <summary>
        /// INIファイル
        /// </summary>
        private INIFile m_INIFile;

        /// <summary>
        /// True when any setting saved to the INI file or any watcher has changed since the last
        /// load or save.
        /// </summary>
        public bool Updated
        {
            // Reading this builds the watcher objects if they are not built yet, because it goes
            // through INIUploadSRV_Setting_Watchers.
            get
            {
                if (m_UpdatedServiceStartWaitSeconds_Boot) return true;
                if (m_UpdatedServiceStartWaitSeconds_Quick) return true;
                if (m_UpdatedWorkerThreadCount) return true;
                if (m_UpdatedWorkerThreadIntervalMilliSeconds) return true;
                if (m_UpdatedCheckEnqueueIntervalMilliSeconds) return true;
                if (m_UpdatedUploadFileWriteCheckIntervalSeconds) return true;
                if (m_UpdatedHttpTimeoutSeconds) return true;
                if (m_UpdatedUploadFolderName) return true;
                if (m_UpdatedBackupFolderName) return true;
                if (m_UpdatedWatcherIDs) return true;
                foreach (var e in this.INIUploadSRV_Setting_Watchers)
                {
                    if (e.Updated) return true;
                }
                return false;
            }
        }

        /// <summary>
        /// c_ServiceStartWaitSeconds_Boot
        /// </summary>
        private const string c_ServiceStartWaitSeconds_Boot = nameof(ServiceStartWaitSeconds_Boot);
        private int m_ServiceStartWaitSeconds_Boot;
        private bool m_UpdatedServiceStartWaitSeconds_Boot;
        /// <summary>
        /// サービス始動待機秒(PC起動時)
        /// </summary>
        public int ServiceStartWaitSeconds_Boot
        {
            get { return m_ServiceStartWaitSeconds_Boot; }
            set
            {
                // Assigning the current value returns early, so it leaves the flag down and Save
                // does not rewrite the key. The other setters follow the same pattern.
                if (m_ServiceStartWaitSeconds_Boot == value) return;
                m_ServiceStartWaitSeconds_Boot = value;
                m_UpdatedServiceStartWaitSeconds_Boot = true;
            }
        }

        /// <summary>
        /// c_ServiceStartWaitSeconds_Quick
        /// </summary>
        private const string c_ServiceStartWaitSeconds_Quick = nameof(ServiceStartWaitSeconds_Quick);
        private int m_ServiceStartWaitSeconds_Quick;
        private bool m_UpdatedServiceStartWaitSeconds_Quick;
        /// <summary>
        /// サービス始動待機秒(手動起動時)
        /// </summary>
        public int ServiceStartWaitSeconds_Quick
        {
            get { return m_ServiceStartWaitSeconds_Quick; }
            set
            {
                if (m_ServiceStartWaitSeconds_Quick == value) return;
                m_ServiceStartWaitSeconds_Quick = value;
                m_UpdatedServiceStartWaitSeconds_Quick = true;
            }
        }

        /// <summary>
        /// c_UploadFolderName
        /// </summary>
        private const string c_UploadFolderName = nameof(UploadFolderName);
        private string m_UploadFolderName;
        private bool m_UpdatedUploadFolderName;
        /// <summary>
        /// アップロードフォルダ名
        /// </summary>
        public string UploadFolderName
        {
            get { return m_UploadFolderName; }
            set
            {
                // String == compares by value, so assigning an equal string, or null over null,
                // does not raise the flag.
                if (m_UploadFolderName == value) return;
                m_UploadFolderName = value;
                m_UpdatedUploadFolderName = true;
            }
        }

        /// <summary>
        /// c_BackupFolderName
        /// </summary>
        private const string c_BackupFolderName = nameof(BackupFolderName);
        private string m_BackupFolderName;
        private bool m_UpdatedBackupFolderName;
        /// <summary>
        /// バックアップフォルダ名
        /// </summary>
        public string BackupFolderName
        {
            get { return m_BackupFolderName; }
            set
            {
                if (m_BackupFolderName == value) return;
                m_BackupFolderName = value;
                m_UpdatedBackupFolderName = true;
            }
        }

        /// <summary>
        /// c_WorkerThreadCount
        /// </summary>
        private const string c_WorkerThreadCount = nameof(WorkerThreadCount);
        private int m_WorkerThreadCount;
        private bool m_UpdatedWorkerThreadCount;
        /// <summary>
        /// ワーカスレッド数
        /// </summary>
        public int WorkerThreadCount
        {
            get { return m_WorkerThreadCount; }
            set
            {
                if (m_WorkerThreadCount == value) return;
                m_WorkerThreadCount = value;
                m_UpdatedWorkerThreadCount = true;
            }
        }

        /// <summary>
        /// c_WorkerThreadIntervalMilliSeconds
        /// </summary>
        private const string c_WorkerThreadIntervalMilliSeconds = nameof(WorkerThreadIntervalMilliSeconds);
        private int m_WorkerThreadIntervalMilliSeconds;
        private bool m_UpdatedWorkerThreadIntervalMilliSeconds;
        /// <summary>
        /// ワーカスレッド起動間隔ミリ秒
        /// </summary>
        public int WorkerThreadIntervalMilliSeconds
        {
            get { return m_WorkerThreadIntervalMilliSeconds; }
            set
            {
                if (m_WorkerThreadIntervalMilliSeconds == value) return;
                m_WorkerThreadIntervalMilliSeconds = value;
                m_UpdatedWorkerThreadIntervalMilliSeconds = true;
            }
        }

        /// <summary>
        /// c_CheckEnqueueIntervalMilliSeconds
        /// </summary>
        private const string c_CheckEnqueueIntervalMilliSeconds = nameof(CheckEnqueueIntervalMilliSeconds);
        private int m_CheckEnqueueIntervalMilliSeconds;
        private bool m_UpdatedCheckEnqueueIntervalMilliSeconds;
        /// <summary>
        /// エンキュー有りかのチェック間隔ミリ秒(負荷配分のため)
        /// </summary>
        public int CheckEnqueueIntervalMilliSeconds
        {
            get { return m_CheckEnqueueIntervalMilliSeconds; }
            set
            {
                if (m_CheckEnqueueIntervalMilliSeconds == value) return;
                m_CheckEnqueueIntervalMilliSeconds = value;
                m_UpdatedCheckEnqueueIntervalMilliSeconds = true;
            }
        }

        /// <summary>
        /// c_UploadFileWriteCheckIntervalSeconds
        /// </summary>
        private const string c_UploadFileWriteCheckIntervalSeconds = nameof(UploadFileWriteCheckIntervalSeconds);
        private int m_UploadFileWriteCheckIntervalSeconds;
        private bool m_UpdatedUploadFileWriteCheckIntervalSeconds;
        /// <summary>
        /// 送信ファイル書込完了チェック間隔秒
        /// </summary>
        public int UploadFileWriteCheckIntervalSeconds
        {
            get { return m_UploadFileWriteCheckIntervalSeconds; }
            set
            {
                if (m_UploadFileWriteCheckIntervalSeconds == value) return;
                m_UploadFileWriteCheckIntervalSeconds = value;
                m_UpdatedUploadFileWriteCheckIntervalSeconds = true;
            }
        }

        /// <summary>
        /// c_HttpTimeoutSeconds
        /// </summary>
        private const string c_HttpTimeoutSeconds = nameof(HttpTimeoutSeconds);
        private int m_HttpTimeoutSeconds;
        private bool m_UpdatedHttpTimeoutSeconds;
        /// <summary>
        /// HTTPでのタイムアウト秒
        /// </summary>
        public int HttpTimeoutSeconds
        {
            get { return m_HttpTimeoutSeconds; }
            set
            {
                if (m_HttpTimeoutSeconds == value) return;
                m_HttpTimeoutSeconds = value;
                m_UpdatedHttpTimeoutSeconds = true;
            }
        }

        /// <summary>
        /// c_WatcherIDs
        /// </summary>
        private const string c_WatcherIDs = nameof(WatcherIDs);
        private string[] m_WatcherIDs;
        private bool m_UpdatedWatcherIDs;
        /// <summary>
        /// 対象フォルダ監視者IDリスト
        /// </summary>
        public string[] WatcherIDs
        {
            get { return m_WatcherIDs; }
            // The setter is private. WatcherIDs change only through the
            // INIUploadSRV_Setting_Watchers setter or through doLoad, which writes the field
            // directly.
            private set
            {
                // When CheckMethod.CompareStrings reports the new array equal to the current one,
                // the flag stays down.
                if (CheckMethod.CompareStrings(m_WatcherIDs, value)) return;
                m_WatcherIDs = value;
                m_UpdatedWatcherIDs = true;
            }
        }

        /// <summary>
        /// INIUploadSRVWatcher+ INIUpload
        /// </summary>
        private INIUploadSRV_Setting_Watcher[] m_INIUploadSRV_Setting_Watchers;

        /// <summary>
        /// IO監視者リスト
        /// </summary>
        public INIUploadSRV_Setting_Watcher[] INIUploadSRV_Setting_Watchers
        {
            get
            {
                // Builds one watcher per ID on first read and caches the array, sorted by
                // INIUploadSRV_Setting_Watcher.Compare. The cache lasts until doLoad clears it.
                if (m_INIUploadSRV_Setting_Watchers == null)
                {
                    List<INIUploadSRV_Setting_Watcher> wList = new List<INIUploadSRV_Setting_Watcher>();
                    foreach (var e in this.WatcherIDs)
                    {
                        wList.Add(new INIUploadSRV_Setting_Watcher(e));
                    }
                    wList.Sort((a, b) => { return INIUploadSRV_Setting_Watcher.Compare(a, b); });
                    m_INIUploadSRV_Setting_Watchers = wList.ToArray();
                }
                return m_INIUploadSRV_Setting_Watchers;
            }
            // Stores the given array in the order it was given. It then derives the IDs, sorts
            // them with string.Compare, and assigns them to WatcherIDs, which raises
            // m_UpdatedWatcherIDs only if the set differs.
            private set
            {
                m_INIUploadSRV_Setting_Watchers = value;
                List<string> wWatcherIDList = new List<string>();
                foreach (var e in m_INIUploadSRV_Setting_Watchers)
                {
                    wWatcherIDList.Add(e.WatcherID);
                }
                wWatcherIDList.Sort((a, b) => { return string.Compare(a, b); });
                this.WatcherIDs = wWatcherIDList.ToArray();
            }
        }
        /// <summary>
        /// Copies the current watchers, building them if needed, then appends one. Reassigning
        /// through the setter keeps WatcherIDs in step. Nothing reaches disk until Save.
        /// </summary>
        public void AddINIUploadSRV_Setting_Watcher(INIUploadSRV_Setting_Watcher inINIUploadSRV_Setting_Watcher)
        {
            var wList = new List<INIUploadSRV_Setting_Watcher>(this.INIUploadSRV_Setting_Watchers);
            wList.Add(inINIUploadSRV_Setting_Watcher);
            this.INIUploadSRV_Setting_Watchers = wList.ToArray();
        }
        /// <summary>
        /// List.Remove drops the first matching entry. The watcher is queued for Remove whether or
        /// not it was found. Its Remove only runs during Save, and a Refresh that reloads first
        /// discards the queue.
        /// </summary>
        public void RemoveINIUploadSRV_Setting_Watcher(INIUploadSRV_Setting_Watcher inINIUploadSRV_Setting_Watcher)
        {
            var wList = new List<INIUploadSRV_Setting_Watcher>(this.INIUploadSRV_Setting_Watchers);
            wList.Remove(inINIUploadSRV_Setting_Watcher);
            this.INIUploadSRV_Setting_Watchers = wList.ToArray();
            m_RemovedINIUploadSRV_Setting_WatcherList.Add(inINIUploadSRV_Setting_Watcher);
        }
        /// <summary>
        /// Watchers taken out since the last load or save. doLoad and Save each replace it with an
        /// empty list.
        /// </summary>
        private List<INIUploadSRV_Setting_Watcher> m_RemovedINIUploadSRV_Setting_WatcherList;

        /// <summary>
        /// プライベートコンストラクタ
        /// </summary>
        private INIUploadSRV()
        {
            // The file lives in the folder from DTSEnvironments.Instance.INIFolderInfo and is
            // loaded before the constructor returns.
            m_INIFile = new INIFile(DTSEnvironments.Instance.INIFolderInfo.FullName, c_FileName, false, false);
            doLoad();
        }
        /// <summary>
        /// 変数にロード
        /// </summary>
        private void doLoad()
        {
            // Default is TimeSpan.FromMinutes(1).TotalSeconds, which is 60 seconds.
            m_ServiceStartWaitSeconds_Boot = m_INIFile[c_ServiceStartWaitSeconds_Boot].GetIntSingleValue((int)TimeSpan.FromMinutes(1).TotalSeconds);
            m_ServiceStartWaitSeconds_Quick = m_INIFile[c_ServiceStartWaitSeconds_Quick].GetIntSingleValue(0);
            m_UploadFolderName = m_INIFile[c_UploadFolderName].GetStringSingleValue("Uploading");
            m_BackupFolderName = m_INIFile[c_BackupFolderName].GetStringSingleValue("Backup");
            // Default comes from INIUpload.INIInstance.MaximumRunCount, so loading these settings
            // also touches that instance. The HTTP timeout below does the same.
            m_WorkerThreadCount = m_INIFile[c_WorkerThreadCount].GetIntSingleValue(INIUpload.INIInstance.MaximumRunCount);
            m_WorkerThreadIntervalMilliSeconds = m_INIFile[c_WorkerThreadIntervalMilliSeconds].GetIntSingleValue(1000);
            // Default is one minute in milliseconds, which is 60000.
            m_CheckEnqueueIntervalMilliSeconds = m_INIFile[c_CheckEnqueueIntervalMilliSeconds].GetIntSingleValue((int)TimeSpan.FromMinutes(1).TotalMilliseconds);
            m_UploadFileWriteCheckIntervalSeconds = m_INIFile[c_UploadFileWriteCheckIntervalSeconds].GetIntSingleValue(15);
            m_HttpTimeoutSeconds = m_INIFile[c_HttpTimeoutSeconds].GetIntSingleValue(INIUpload.INIInstance.DefaultHttpTimeoutSeconds);

            // Sorted with string.Compare, the same order the INIUploadSRV_Setting_Watchers setter
            // produces, so reloaded and reassigned ID arrays line up.
            List<string> wWatcherIDList = new List<string>(m_INIFile[c_WatcherIDs].Params);
            wWatcherIDList.Sort((a, b) => { return string.Compare(a, b); });
            m_WatcherIDs = wWatcherIDList.ToArray();
            // The watchers are built again from the reloaded IDs when next read.
            m_INIUploadSRV_Setting_Watchers = null;

            // Loading writes backing fields directly, bypassing the setters. Clearing the flags
            // here makes freshly loaded values count as unchanged.
            m_RemovedINIUploadSRV_Setting_WatcherList = new List<INIUploadSRV_Setting_Watcher>();
            doClearUpdate();
        }
        private void doClearUpdate()
        {
            m_UpdatedServiceStartWaitSeconds_Boot = false;
            m_UpdatedServiceStartWaitSeconds_Quick = false;
            m_UpdatedUploadFolderName = false;
            m_UpdatedBackupFolderName = false;
            m_UpdatedWorkerThreadCount = false;
            m_UpdatedWorkerThreadIntervalMilliSeconds = false;
            m_UpdatedCheckEnqueueIntervalMilliSeconds = false;
            m_UpdatedUploadFileWriteCheckIntervalSeconds = false;
            m_UpdatedHttpTimeoutSeconds = false;
            m_UpdatedWatcherIDs = false;
        }
        /// <summary>
        /// リフレッシュ
        /// </summary>
        /// <returns></returns>
        public bool Refresh()
        {
            // Returns false and keeps the in-memory values, including unsaved edits, when no file
            // reports a change. Otherwise it reloads, discarding unsaved edits and queued
            // removals.
            if (!doRefresh()) return false;
            doLoad();
            return true;
        }
        private bool doRefresh()
        {
            // Checking stops at the first file whose Refresh returns true. Later watchers' files
            // are not refreshed in that call, but a reload follows anyway.
            if (m_INIFile.Refresh()) return true;
            foreach (var e in this.INIUploadSRV_Setting_Watchers)
            {
                if (e.INIFile.Refresh()) return true;
            }
            return false;
        }
        /// <summary>
        /// 保存
        /// </summary>
        public void Save()
        {
            // Only flagged keys are written, so values unchanged since the last load or save are
            // not rewritten.
            if (m_UpdatedServiceStartWaitSeconds_Boot) m_INIFile[c_ServiceStartWaitSeconds_Boot].SetIntSingleValue(m_ServiceStartWaitSeconds_Boot);
            if (m_UpdatedServiceStartWaitSeconds_Quick) m_INIFile[c_ServiceStartWaitSeconds_Quick].SetIntSingleValue(m_ServiceStartWaitSeconds_Quick);
            if (m_UpdatedUploadFolderName) m_INIFile[c_UploadFolderName].SetStringSingleValue(m_UploadFolderName);
            if (m_UpdatedBackupFolderName) m_INIFile[c_BackupFolderName].SetStringSingleValue(m_BackupFolderName);
            if (m_UpdatedWorkerThreadCount) m_INIFile[c_WorkerThreadCount].SetIntSingleValue(m_WorkerThreadCount);
            if (m_UpdatedWorkerThreadIntervalMilliSeconds) m_INIFile[c_WorkerThreadIntervalMilliSeconds].SetIntSingleValue(m_WorkerThreadIntervalMilliSeconds);
            if (m_UpdatedCheckEnqueueIntervalMilliSeconds) m_INIFile[c_CheckEnqueueIntervalMilliSeconds].SetIntSingleValue(m_CheckEnqueueIntervalMilliSeconds);
            if (m_UpdatedUploadFileWriteCheckIntervalSeconds) m_INIFile[c_UploadFileWriteCheckIntervalSeconds].SetIntSingleValue(m_UploadFileWriteCheckIntervalSeconds);
            if (m_UpdatedHttpTimeoutSeconds) m_INIFile[c_HttpTimeoutSeconds].SetIntSingleValue(m_HttpTimeoutSeconds);
            // The stored list is the sorted IDs derived from the current watchers.
            if (m_UpdatedWatcherIDs) m_INIFile[c_WatcherIDs].Params = this.WatcherIDs;

            // Each watcher saves itself before the main file is written.
            foreach (var e in this.INIUploadSRV_Setting_Watchers)
            {
                e.Save();
            }

            m_INIFile.Save("DTS");

            // Removed watchers get Remove only after the main file, whose WatcherIDs no longer
            // list them, has been saved.
            foreach (var e in m_RemovedINIUploadSRV_Setting_WatcherList)
            {
                e.Remove();
            }
            m_RemovedINIUploadSRV_Setting_WatcherList = new List<INIUploadSRV_Setting_Watcher>();

            // Clears the flags last, so Updated stays true until every write above has run.
            doClearUpdate();
        }
    }
}
