/*
 * Holds the upload service settings from DTSUploadSRV.ini as a single lazily created instance,
 * plus one INIUploadSRV_Setting_Watcher per watcher ID. Loading copies each key into a field; each
 * property setter flags its key as changed only when the value differs, and Updated reports
 * whether any flag or any watcher has changes. Save writes only flagged keys, saves every watcher,
 * saves the main file, then calls Remove on watchers dropped since the last save and clears the
 * flags. Refresh reloads everything when the main file or any watcher file reports a change,
 * discarding unsaved edits.
 */
using System.Collections.Generic;
using lorrevia.com.Bridge.Common; using lorrevia.com.DTS.Common;

namespace lorrevia.com.DTS.Upload
{
    public class INIUploadSRV
    {
        /// <summary>
        /// Name handed to WaitMutex around the first creation of the singleton.
        /// </summary>
        private const string c_WaitMutexString = "lorrevia.com.DTS.Upload.INIUploadSRV";

        private static INIUploadSRV s_INIUploadSRV;

        /// <summary>
        /// Combined with the environment's INI folder in the constructor.
        /// </summary>
        public const string c_FileName = "DTSUploadSRV.ini";

        private INIFile m_INIFile;

        /// <summary>
        /// Every setting follows one pattern: a key constant, a value field and a flag that Save
        /// and Updated read.
        /// </summary>
        private const string c_ServiceStartWaitSeconds_Boot = "ServiceStartWaitSeconds_Boot";
        private int m_ServiceStartWaitSeconds_Boot;
        private bool m_UpdatedServiceStartWaitSeconds_Boot;

        private const string c_ServiceStartWaitSeconds_Quick = "ServiceStartWaitSeconds_Quick";
        private int m_ServiceStartWaitSeconds_Quick;
        private bool m_UpdatedServiceStartWaitSeconds_Quick;

        private const string c_UploadFolderName = "UploadFolderName";
        private string m_UploadFolderName;
        private bool m_UpdatedUploadFolderName;

        private const string c_BackupFolderName = "BackupFolderName";
        private string m_BackupFolderName;
        private bool m_UpdatedBackupFolderName;

        private const string c_WorkerThreadCount = "WorkerThreadCount";
        private int m_WorkerThreadCount;
        private bool m_UpdatedWorkerThreadCount;

        private const string c_WorkerThreadIntervalMilliSeconds = "WorkerThreadIntervalMilliSeconds";
        private int m_WorkerThreadIntervalMilliSeconds;
        private bool m_UpdatedWorkerThreadIntervalMilliSeconds;

        private const string c_CheckEnqueueIntervalMilliSeconds = "CheckEnqueueIntervalMilliSeconds";
        private int m_CheckEnqueueIntervalMilliSeconds;
        private bool m_UpdatedCheckEnqueueIntervalMilliSeconds;

        private const string c_UploadFileWriteCheckIntervalSeconds = "UploadFileWriteCheckIntervalSeconds";
        private int m_UploadFileWriteCheckIntervalSeconds;
        private bool m_UpdatedUploadFileWriteCheckIntervalSeconds;

        private const string c_HttpTimeoutSeconds = "HttpTimeoutSeconds";
        private int m_HttpTimeoutSeconds;
        private bool m_UpdatedHttpTimeoutSeconds;

        private const string c_WatcherIDs = "WatcherIDs";
        private string[] m_WatcherIDs;
        private bool m_UpdatedWatcherIDs;

        /// <summary>
        /// Null means the array is rebuilt from m_WatcherIDs on the next read of
        /// INIUploadSRV_Setting_Watchers.
        /// </summary>
        private INIUploadSRV_Setting_Watcher[] m_INIUploadSRV_Setting_Watchers;

        /// <summary>
        /// Watchers queued for Remove at the next Save; emptied after that Save and reset by each
        /// load.
        /// </summary>
        private List<INIUploadSRV_Setting_Watcher> m_RemovedINIUploadSRV_Setting_WatcherList;

        public static INIUploadSRV INIInstance
        {
            get
            {
                // Double-checked: the outer test avoids the mutex once the instance exists, and
                // the inner test keeps a thread that waited on the mutex from creating a second
                // instance.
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

        public bool Updated
        {
            get
            {
                if (m_UpdatedServiceStartWaitSeconds_Boot)
                {
                    return true;
                }

                if (m_UpdatedServiceStartWaitSeconds_Quick)
                {
                    return true;
                }

                if (m_UpdatedWorkerThreadCount)
                {
                    return true;
                }

                if (m_UpdatedWorkerThreadIntervalMilliSeconds)
                {
                    return true;
                }

                if (m_UpdatedCheckEnqueueIntervalMilliSeconds)
                {
                    return true;
                }

                if (m_UpdatedUploadFileWriteCheckIntervalSeconds)
                {
                    return true;
                }

                if (m_UpdatedHttpTimeoutSeconds)
                {
                    return true;
                }

                if (m_UpdatedUploadFolderName)
                {
                    return true;
                }

                if (m_UpdatedBackupFolderName)
                {
                    return true;
                }

                if (m_UpdatedWatcherIDs)
                {
                    return true;
                }

                // Reading the property here builds the watcher array from WatcherIDs if it is
                // null, so this check can create watcher objects.
                foreach (INIUploadSRV_Setting_Watcher tINIUploadSRV_Setting_Watcher in INIUploadSRV_Setting_Watchers)
                {
                    if (tINIUploadSRV_Setting_Watcher.Updated)
                    {
                        return true;
                    }
                }

                return false;
            }
        }
        public int ServiceStartWaitSeconds_Boot
        {
            get
            {
                return m_ServiceStartWaitSeconds_Boot;
            }

            set
            {
                // Assigning the current value leaves the flag alone; a flag stays true even if the
                // value is later set back, until Save or a reload.
                if (m_ServiceStartWaitSeconds_Boot == value)
                {
                    return;
                }

                m_ServiceStartWaitSeconds_Boot = value;
                m_UpdatedServiceStartWaitSeconds_Boot = true;
            }
        }
        public int ServiceStartWaitSeconds_Quick
        {
            get
            {
                return m_ServiceStartWaitSeconds_Quick;
            }

            set
            {
                if (m_ServiceStartWaitSeconds_Quick == value)
                {
                    return;
                }

                m_ServiceStartWaitSeconds_Quick = value;
                m_UpdatedServiceStartWaitSeconds_Quick = true;
            }
        }
        public string UploadFolderName
        {
            get
            {
                return m_UploadFolderName;
            }

            set
            {
                // String comparison is by value, so an equal but separate string counts as
                // unchanged.
                if (m_UploadFolderName == value)
                {
                    return;
                }

                m_UploadFolderName = value;
                m_UpdatedUploadFolderName = true;
            }
        }
        public string BackupFolderName
        {
            get
            {
                return m_BackupFolderName;
            }

            set
            {
                if (m_BackupFolderName == value)
                {
                    return;
                }

                m_BackupFolderName = value;
                m_UpdatedBackupFolderName = true;
            }
        }
        public int WorkerThreadCount
        {
            get
            {
                return m_WorkerThreadCount;
            }

            set
            {
                if (m_WorkerThreadCount == value)
                {
                    return;
                }

                m_WorkerThreadCount = value;
                m_UpdatedWorkerThreadCount = true;
            }
        }
        public int WorkerThreadIntervalMilliSeconds
        {
            get
            {
                return m_WorkerThreadIntervalMilliSeconds;
            }

            set
            {
                if (m_WorkerThreadIntervalMilliSeconds == value)
                {
                    return;
                }

                m_WorkerThreadIntervalMilliSeconds = value;
                m_UpdatedWorkerThreadIntervalMilliSeconds = true;
            }
        }

        public int CheckEnqueueIntervalMilliSeconds
        {
            get
            {
                return m_CheckEnqueueIntervalMilliSeconds;
            }

            set
            {
                if (m_CheckEnqueueIntervalMilliSeconds == value)
                {
                    return;
                }

                m_CheckEnqueueIntervalMilliSeconds = value;
                m_UpdatedCheckEnqueueIntervalMilliSeconds = true;
            }
        }

        public int UploadFileWriteCheckIntervalSeconds
        {
            get
            {
                return m_UploadFileWriteCheckIntervalSeconds;
            }

            set
            {
                if (m_UploadFileWriteCheckIntervalSeconds == value)
                {
                    return;
                }

                m_UploadFileWriteCheckIntervalSeconds = value;
                m_UpdatedUploadFileWriteCheckIntervalSeconds = true;
            }
        }

        public int HttpTimeoutSeconds
        {
            get
            {
                return m_HttpTimeoutSeconds;
            }

            set
            {
                if (m_HttpTimeoutSeconds == value)
                {
                    return;
                }

                m_HttpTimeoutSeconds = value;
                m_UpdatedHttpTimeoutSeconds = true;
            }
        }

        public string[] WatcherIDs
        {
            get
            {
                return m_WatcherIDs;
            }

            // Private, so IDs change only through the watcher array setter; CompareStrings decides
            // whether the new array differs, and only then is the flag set.
            private set
            {
                if (CheckMethod.CompareStrings(m_WatcherIDs, value))
                {
                    return;
                }

                m_WatcherIDs = value;
                m_UpdatedWatcherIDs = true;
            }
        }

        /// <summary>
        /// Built lazily from WatcherIDs and sorted with the watchers' own comparison; the cached
        /// array is replaced through the setter and cleared when the file is loaded again.
        /// </summary>
        public INIUploadSRV_Setting_Watcher[] INIUploadSRV_Setting_Watchers
        {
            get
            {
                if (m_INIUploadSRV_Setting_Watchers == null)
                {
                    List<INIUploadSRV_Setting_Watcher> tINIUploadSRV_Setting_WatcherList = new List<INIUploadSRV_Setting_Watcher>();

                    // One watcher object is created per ID read from the INI.
                    foreach (string tWatcherID in WatcherIDs)
                    {
                        tINIUploadSRV_Setting_WatcherList.Add(new INIUploadSRV_Setting_Watcher(tWatcherID));
                    }

                    // Sorted with the watchers' Compare, so array order does not depend on the
                    // order of IDs in the file.
                    tINIUploadSRV_Setting_WatcherList.Sort(INIUploadSRV_Setting_Watcher.Compare);
                    m_INIUploadSRV_Setting_Watchers = tINIUploadSRV_Setting_WatcherList.ToArray();
                }
                return m_INIUploadSRV_Setting_Watchers;
            }

            private set
            {
                // The given array is stored as passed, without sorting; the ID list is then
                // rebuilt and sorted, e.g. watchers A, B plus added C give IDs A, B, C, which
                // differ from A, B and so flag WatcherIDs.
                m_INIUploadSRV_Setting_Watchers = value;

                List<string> tWatcherIDList = new List<string>();

                foreach (INIUploadSRV_Setting_Watcher tINIUploadSRV_Setting_Watcher in m_INIUploadSRV_Setting_Watchers)
                {
                    tWatcherIDList.Add(tINIUploadSRV_Setting_Watcher.WatcherID);
                }

                tWatcherIDList.Sort(string.Compare);
                WatcherIDs = tWatcherIDList.ToArray();
            }
        }

        public void AddINIUploadSRV_Setting_Watcher(INIUploadSRV_Setting_Watcher inINIUploadSRV_Setting_Watcher)
        {
            // Copies the current array, building it first if needed, and assigns through the
            // setter so WatcherIDs follow the change.
            List<INIUploadSRV_Setting_Watcher> tINIUploadSRV_Setting_WatcherList
                = new List<INIUploadSRV_Setting_Watcher>(INIUploadSRV_Setting_Watchers);

            tINIUploadSRV_Setting_WatcherList.Add(inINIUploadSRV_Setting_Watcher);
            INIUploadSRV_Setting_Watchers = tINIUploadSRV_Setting_WatcherList.ToArray();
        }

        public void RemoveINIUploadSRV_Setting_Watcher(INIUploadSRV_Setting_Watcher inINIUploadSRV_Setting_Watcher)
        {
            List<INIUploadSRV_Setting_Watcher> tINIUploadSRV_Setting_WatcherList
                = new List<INIUploadSRV_Setting_Watcher>(INIUploadSRV_Setting_Watchers);

            // List.Remove drops the first equal element; the watcher is queued whether or not one
            // was found, and its Remove runs only at the next Save.
            tINIUploadSRV_Setting_WatcherList.Remove(inINIUploadSRV_Setting_Watcher);
            INIUploadSRV_Setting_Watchers = tINIUploadSRV_Setting_WatcherList.ToArray();

            m_RemovedINIUploadSRV_Setting_WatcherList.Add(inINIUploadSRV_Setting_Watcher);
        }

        /// <summary>
        /// Private; instances are created only through INIInstance.
        /// </summary>
        private INIUploadSRV()
        {
            m_INIFile = new INIFile(DTSEnvironments.Instance.INIFolderInfo.FullName, c_FileName, false, false);
            doLoad();
        }

        private void doLoad()
        {
            // Fields are assigned directly rather than through the setters, and each getter call
            // receives a fixed default value.
            m_ServiceStartWaitSeconds_Boot = m_INIFile[c_ServiceStartWaitSeconds_Boot].GetIntSingleValue(60);
            m_ServiceStartWaitSeconds_Quick = m_INIFile[c_ServiceStartWaitSeconds_Quick].GetIntSingleValue(0);

            m_UploadFolderName = m_INIFile[c_UploadFolderName].GetStringSingleValue("Uploading");
            m_BackupFolderName = m_INIFile[c_BackupFolderName].GetStringSingleValue("Backup");

            // These defaults are read from the INIUpload singleton, so that instance is used
            // during this load.
            m_WorkerThreadCount = m_INIFile[c_WorkerThreadCount].GetIntSingleValue(INIUpload.INIInstance.MaximumRunCount);
            m_WorkerThreadIntervalMilliSeconds = m_INIFile[c_WorkerThreadIntervalMilliSeconds].GetIntSingleValue(1000);
            m_CheckEnqueueIntervalMilliSeconds = m_INIFile[c_CheckEnqueueIntervalMilliSeconds].GetIntSingleValue(60000);
            m_UploadFileWriteCheckIntervalSeconds = m_INIFile[c_UploadFileWriteCheckIntervalSeconds].GetIntSingleValue(15);

            m_HttpTimeoutSeconds = m_INIFile[c_HttpTimeoutSeconds].GetIntSingleValue(INIUpload.INIInstance.DefaultHttpTimeoutSeconds);

            // IDs are sorted with string.Compare, the same order the watcher setter produces, so
            // CompareStrings sees equal lists for the same IDs.
            List<string> tWatcherIDList = new List<string>(m_INIFile[c_WatcherIDs].Params);
            tWatcherIDList.Sort(string.Compare);
            m_WatcherIDs = tWatcherIDList.ToArray();
            // Dropping the cache and the removed list discards watcher additions and removals not
            // yet saved; watchers are rebuilt from the loaded IDs.
            m_INIUploadSRV_Setting_Watchers = null;
            m_RemovedINIUploadSRV_Setting_WatcherList = new List<INIUploadSRV_Setting_Watcher>();

            // Flags are cleared last so freshly loaded values count as unchanged.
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

        public bool Refresh()
        {
            // 最新のファイルの内容でプロパティを更新します
            // ファイルが更新されていない場合はfalseを返します

            if (!doRefresh())
            {
                return false;
            }

            // Reloading overwrites any property changes that were not saved.
            doLoad();
            return true;
        }
        private bool doRefresh()
        {
            // Once the main file reports a change, the watcher files are not checked, because the
            // full reload rebuilds the watchers anyway.
            if (m_INIFile.Refresh())
            {
                return true;
            }

            // Each watcher's own INI file is checked; any one change triggers the full reload.
            foreach (INIUploadSRV_Setting_Watcher tINIUploadSRV_Setting_Watcher in INIUploadSRV_Setting_Watchers)
            {
                if (tINIUploadSRV_Setting_Watcher.INIFile.Refresh())
                {
                    return true;
                }
            }

            return false;
        }
        public void Save()
        {
            if (m_UpdatedServiceStartWaitSeconds_Boot)
            {
                m_INIFile[c_ServiceStartWaitSeconds_Boot].SetIntSingleValue(m_ServiceStartWaitSeconds_Boot);
            }
            if (m_UpdatedServiceStartWaitSeconds_Quick)
            {
                m_INIFile[c_ServiceStartWaitSeconds_Quick].SetIntSingleValue(m_ServiceStartWaitSeconds_Quick);
            }
            if (m_UpdatedUploadFolderName)
            {
                m_INIFile[c_UploadFolderName].SetStringSingleValue(m_UploadFolderName);
            }
            if (m_UpdatedBackupFolderName)
            {
                m_INIFile[c_BackupFolderName].SetStringSingleValue(m_BackupFolderName);
            }
            if (m_UpdatedWorkerThreadCount)
            {
                m_INIFile[c_WorkerThreadCount].SetIntSingleValue(m_WorkerThreadCount);
            }
            if (m_UpdatedWorkerThreadIntervalMilliSeconds)
            {
                m_INIFile[c_WorkerThreadIntervalMilliSeconds].SetIntSingleValue(m_WorkerThreadIntervalMilliSeconds);
            }
            if (m_UpdatedCheckEnqueueIntervalMilliSeconds)
            {
                m_INIFile[c_CheckEnqueueIntervalMilliSeconds].SetIntSingleValue(m_CheckEnqueueIntervalMilliSeconds);
            }
            if (m_UpdatedUploadFileWriteCheckIntervalSeconds)
            {
                m_INIFile[c_UploadFileWriteCheckIntervalSeconds].SetIntSingleValue(m_UploadFileWriteCheckIntervalSeconds);
            }
            if (m_UpdatedHttpTimeoutSeconds)
            {
                m_INIFile[c_HttpTimeoutSeconds].SetIntSingleValue(m_HttpTimeoutSeconds);
            }
            if (m_UpdatedWatcherIDs)
            {
                // The sorted ID array replaces the key's parameters as a whole.
                m_INIFile[c_WatcherIDs].Params = WatcherIDs;
            }

            // Every watcher's Save is called, whether or not it reports changes.
            foreach (INIUploadSRV_Setting_Watcher tINIUploadSRV_Setting_Watcher in INIUploadSRV_Setting_Watchers)
            {
                tINIUploadSRV_Setting_Watcher.Save();
            }

            m_INIFile.Save("DTS");

            // Removal runs after the main file is saved, so the saved ID list no longer names
            // these watchers when their Remove is called.
            foreach (INIUploadSRV_Setting_Watcher tINIUploadSRV_Setting_Watcher in m_RemovedINIUploadSRV_Setting_WatcherList)
            {
                tINIUploadSRV_Setting_Watcher.Remove();
            }
            m_RemovedINIUploadSRV_Setting_WatcherList = new List<INIUploadSRV_Setting_Watcher>();

            // Flags are cleared only after all writes, so Updated stays true until the whole save
            // has finished.
            doClearUpdate();
        }
    }
}
