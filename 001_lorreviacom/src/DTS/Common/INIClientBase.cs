/*
 * Loads a fixed set of transfer, retry, cleanup and folder settings from an INI file into typed
 * fields, tracks which of them change, and writes only those back. The constructor opens the file
 * named by the derived class in the shared INI folder and calls Load at once. Load fills every
 * field, resolves the temp folder and clears all change flags. Setters flag real changes, and Save
 * writes the flagged keys and clears the flags. CleanContinueFille deletes stale files from the
 * resolved temp folder.
 */
using lorrevia.com.Bridge.Common;
using Microsoft.VisualBasic.Devices;
using System;
using System.IO;

namespace lorrevia.com.DTS.Common
{
    /// <summary>
    /// Derived classes supply the INI file name, the temp folder name and the continue-file
    /// extension, and decide how a stale continue file is removed.
    /// </summary>
    public abstract class INIClientBase
    {
        /// <summary>
        /// Opened once in the constructor and used by Load and Save; derived classes can read and
        /// write their own keys through it.
        /// </summary>
        protected INIFile INIFile;

        /// <summary>
        /// Each setting below has the same three parts: the INI key name, the current value, and a
        /// flag marking it as changed since the last Load or Save.
        /// </summary>
        private const string c_MaximumRunCount = "MaximumRunCount";
        private int m_MaximumRunCount;
        private bool m_UpdatedMaximumRunCount;

        private const string c_Default_NetworkBandwidthMbps = "Default_NetworkBandwidthMbps";
        private int m_Default_NetworkBandwidthMbps;
        private bool m_UpdatedDefault_NetworkBandwidthMbps;

        private const string c_Default_WorkerThreadCount = "Default_WorkerThreadCount";
        private int m_Default_WorkerThreadCount;
        private bool m_UpdatedDefault_WorkerThreadCount;

        private const string c_Default_DataCacheLengthMB = "Default_DataCacheLengthMB";
        private int m_Default_DataCacheLengthMB;
        private bool m_UpdatedDefault_DataCacheLengthMB;

        private const string c_WorkerThreadStartIntervalMilliseconds = "WorkerThreadStartIntervalMilliseconds";
        private int m_WorkerThreadStartIntervalMilliseconds;
        private bool m_UpdatedWorkerThreadStartIntervalMilliseconds;

        private const string c_CheckOwnerIntervalSeconds = "CheckOwnerIntervalSeconds";
        private int m_CheckOwnerIntervalSeconds;
        private bool m_UpdatedCheckOwnerIntervalSeconds;

        private const string c_EnqueueIntervalMilliseconds = "EnqueueIntervalMilliseconds";
        private int m_EnqueueIntervalMilliseconds;
        private bool m_UpdatedEnqueueIntervalMilliseconds;

        private const string c_QueueIntervalMilliseconds = "QueueIntervalMilliseconds";
        private int m_QueueIntervalMilliseconds;
        private bool m_UpdatedQueueIntervalMilliseconds;

        private const string c_HeartBeatIntervalSeconds = "HeartBeatIntervalSeconds";
        private int m_HeartBeatIntervalSeconds;
        private bool m_UpdatedHeartBeatIntervalSeconds;

        private const string c_DefaultHttpTimeoutSeconds = "DefaultHttpTimeoutSeconds";
        private int m_DefaultHttpTimeoutSeconds;
        private bool m_UpdatedDefaultHttpTimeoutSeconds;

        private const string c_MaximumRetry = "MaximumRetry";
        private int m_MaximumRetry;
        private bool m_UpdatedMaximumRetry;

        private const string c_RetryIntervalMilliseconds = "RetryIntervalMilliseconds";
        private int m_RetryIntervalMilliseconds;
        private bool m_UpdatedRetryIntervalMilliseconds;

        private const string c_TempFolderPath = "TempFolderPath";
        private string m_TempFolderPath;
        private bool m_UpdatedTempFolderPath;
        /// <summary>
        /// Resolved only in Load from m_TempFolderPath. Assigning TempFolderPath later changes the
        /// saved path but not this folder, which the cleanup methods keep using until Load runs
        /// again.
        /// </summary>
        private DirectoryInfo m_TempFolderInfo;

        private const string c_Remove_DTSFileIntervalMinutes = "Remove_DTSFileIntervalMinutes";
        private int m_Remove_DTSFileIntervalMinutes;
        private bool m_UpdatedRemove_DTSFileIntervalMinutes;

        private const string c_Remove_ContinueFileHours = "Remove_ContinueFileHours";
        private int m_Remove_ContinueFileHours;
        private bool m_UpdatedRemove_ContinueFileHours;

        private const string c_Remove_KeyFileHours = "Remove_KeyFileHours";
        private int m_Remove_KeyFileHours;
        private bool m_UpdatedRemove_KeyFileHours;

        private const string c_Remove_LogFileIntervalHours = "Remove_LogFileIntervalHours";
        private int m_Remove_LogFileIntervalHours;
        private bool m_UpdatedRemove_LogFileIntervalHours;

        private const string c_Remove_LogFileKeepLimitDays = "Remove_LogFileKeepLimitDays";
        private int m_Remove_LogFileKeepLimitDays;
        private bool m_UpdatedRemove_LogFileKeepLimitDays;

        private const string c_AcceptCancelComments = "AcceptCancelComments";
        private string m_AcceptCancelComments;
        private bool m_UpdatedAcceptCancelComments;

        private const string c_PerformanceAverageCount = "PerformanceAverageCount";
        private int m_PerformanceAverageCount;
        private bool m_UpdatedPerformanceAverageCount;

        #region プロパティ
        public abstract string FileName { get; }
        public abstract string TempFolderName { get; }
        public abstract string ContinueFileExtension { get; }
        /// <summary>
        /// Every setter follows this pattern: assigning the current value is ignored, while any
        /// other value is stored and flagged so that Save writes it.
        /// </summary>
        public int MaximumRunCount
        {
            get
            {
                return this.m_MaximumRunCount;
            }
            set
            {
                if (this.m_MaximumRunCount == value)
                {
                    return;
                }
                this.m_MaximumRunCount = value;
                this.m_UpdatedMaximumRunCount = true;
            }
        }
        /// <summary>
        /// A value assigned here is stored as given; only Load passes this setting through
        /// SpecifiedInfo.Amend_NetworkBandwidthMbps.
        /// </summary>
        public int Default_NetworkBandwidthMbps
        {
            get
            {
                return this.m_Default_NetworkBandwidthMbps;
            }
            set
            {
                if (this.m_Default_NetworkBandwidthMbps == value)
                {
                    return;
                }
                this.m_Default_NetworkBandwidthMbps = value;
                this.m_UpdatedDefault_NetworkBandwidthMbps = true;
            }
        }
        public int Default_WorkerThreadCount
        {
            get
            {
                return this.m_Default_WorkerThreadCount;
            }
            set
            {
                if (this.m_Default_WorkerThreadCount == value)
                {
                    return;
                }
                this.m_Default_WorkerThreadCount = value;
                this.m_UpdatedDefault_WorkerThreadCount = true;
            }
        }
        /// <summary>
        /// Like the bandwidth, this value is amended only in Load and not in the setter.
        /// </summary>
        public int Default_DataCacheLengthMB
        {
            get
            {
                return this.m_Default_DataCacheLengthMB;
            }
            set
            {
                if (this.m_Default_DataCacheLengthMB == value)
                {
                    return;
                }
                this.m_Default_DataCacheLengthMB = value;
                this.m_UpdatedDefault_DataCacheLengthMB = true;
            }
        }
        public int WorkerThreadStartIntervalMilliseconds
        {
            get
            {
                return this.m_WorkerThreadStartIntervalMilliseconds;
            }
            set
            {
                if (this.m_WorkerThreadStartIntervalMilliseconds == value)
                {
                    return;
                }
                this.m_WorkerThreadStartIntervalMilliseconds = value;
                this.m_UpdatedWorkerThreadStartIntervalMilliseconds = true;
            }
        }
        public int CheckOwnerIntervalSeconds
        {
            get
            {
                return this.m_CheckOwnerIntervalSeconds;
            }
            set
            {
                if (this.m_CheckOwnerIntervalSeconds == value)
                {
                    return;
                }
                this.m_CheckOwnerIntervalSeconds = value;
                this.m_UpdatedCheckOwnerIntervalSeconds = true;
            }
        }
        public int EnqueueIntervalMilliseconds
        {
            get
            {
                return this.m_EnqueueIntervalMilliseconds;
            }
            set
            {
                if (this.m_EnqueueIntervalMilliseconds == value)
                {
                    return;
                }
                this.m_EnqueueIntervalMilliseconds = value;
                this.m_UpdatedEnqueueIntervalMilliseconds = true;
            }
        }
        public int QueueIntervalMilliseconds
        {
            get
            {
                return this.m_QueueIntervalMilliseconds;
            }
            set
            {
                if (this.m_QueueIntervalMilliseconds == value)
                {
                    return;
                }
                this.m_QueueIntervalMilliseconds = value;
                this.m_UpdatedQueueIntervalMilliseconds = true;
            }
        }
        public int HeartBeatIntervalSeconds
        {
            get
            {
                return this.m_HeartBeatIntervalSeconds;
            }
            set
            {
                if (this.m_HeartBeatIntervalSeconds == value)
                {
                    return;
                }
                this.m_HeartBeatIntervalSeconds = value;
                this.m_UpdatedHeartBeatIntervalSeconds = true;
            }
        }
        public int DefaultHttpTimeoutSeconds
        {
            get
            {
                return this.m_DefaultHttpTimeoutSeconds;
            }
            set
            {
                if (this.m_DefaultHttpTimeoutSeconds == value)
                {
                    return;
                }
                this.m_DefaultHttpTimeoutSeconds = value;
                this.m_UpdatedDefaultHttpTimeoutSeconds = true;
            }
        }
        public int MaximumRetry
        {
            get
            {
                return this.m_MaximumRetry;
            }
            set
            {
                if (this.m_MaximumRetry == value)
                {
                    return;
                }
                this.m_MaximumRetry = value;
                this.m_UpdatedMaximumRetry = true;
            }
        }
        public int RetryIntervalMilliseconds
        {
            get
            {
                return this.m_RetryIntervalMilliseconds;
            }
            set
            {
                if (this.m_RetryIntervalMilliseconds == value)
                {
                    return;
                }
                this.m_RetryIntervalMilliseconds = value;
                this.m_UpdatedRetryIntervalMilliseconds = true;
            }
        }
        public string TempFolderPath
        {
            get
            {
                return this.m_TempFolderPath;
            }
            set
            {
                // Strings are compared by value, so assigning an equal path held in another string
                // object does not flag a change.
                if (this.m_TempFolderPath == value)
                {
                    return;
                }
                this.m_TempFolderPath = value;
                this.m_UpdatedTempFolderPath = true;
            }
        }
        public DirectoryInfo TempFolderInfo
        {
            get
            {
                return this.m_TempFolderInfo;
            }
        }
        public int Remove_DTSFileIntervalMinutes
        {
            get
            {
                return this.m_Remove_DTSFileIntervalMinutes;
            }
            set
            {
                if (this.m_Remove_DTSFileIntervalMinutes == value)
                {
                    return;
                }
                this.m_Remove_DTSFileIntervalMinutes = value;
                this.m_UpdatedRemove_DTSFileIntervalMinutes = true;
            }
        }
        public int Remove_ContinueFileHours
        {
            get
            {
                return this.m_Remove_ContinueFileHours;
            }
            set
            {
                if (this.m_Remove_ContinueFileHours == value)
                {
                    return;
                }
                this.m_Remove_ContinueFileHours = value;
                this.m_UpdatedRemove_ContinueFileHours = true;
            }
        }
        public int Remove_KeyFileHours
        {
            get
            {
                return this.m_Remove_KeyFileHours;
            }
            set
            {
                if (this.m_Remove_KeyFileHours == value)
                {
                    return;
                }
                this.m_Remove_KeyFileHours = value;
                this.m_UpdatedRemove_KeyFileHours = true;
            }
        }
        public int Remove_LogFileIntervalHours
        {
            get
            {
                return this.m_Remove_LogFileIntervalHours;
            }
            set
            {
                if (this.m_Remove_LogFileIntervalHours == value)
                {
                    return;
                }
                this.m_Remove_LogFileIntervalHours = value;
                this.m_UpdatedRemove_LogFileIntervalHours = true;
            }
        }
        public int Remove_LogFileKeepLimitDays
        {
            get
            {
                return this.m_Remove_LogFileKeepLimitDays;
            }
            set
            {
                if (this.m_Remove_LogFileKeepLimitDays == value)
                {
                    return;
                }
                this.m_Remove_LogFileKeepLimitDays = value;
                this.m_UpdatedRemove_LogFileKeepLimitDays = true;
            }
        }
        public string AcceptCancelComments
        {
            get
            {
                return this.m_AcceptCancelComments;
            }
            set
            {
                if (this.m_AcceptCancelComments == value)
                {
                    return;
                }
                this.m_AcceptCancelComments = value;
                this.m_UpdatedAcceptCancelComments = true;
            }
        }
        public int PerformanceAverageCount
        {
            get
            {
                return this.m_PerformanceAverageCount;
            }
            set
            {
                if (this.m_PerformanceAverageCount == value)
                {
                    return;
                }
                this.m_PerformanceAverageCount = value;
                this.m_UpdatedPerformanceAverageCount = true;
            }
        }
        #endregion

        /// <summary>
        /// FileName and TempFolderName are read here, before any derived constructor body runs.
        /// Their overrides must therefore not depend on state that the derived constructor sets.
        /// </summary>
        protected INIClientBase()
        {
            // The INI folder comes from the shared DTSEnvironments instance, which is created on
            // its first use.
            this.INIFile = new INIFile(DTSEnvironments.Instance.INIFolderInfo.FullName, this.FileName, false, false);
            this.Load();
        }

        /// <summary>
        /// An override that skips this base method leaves these settings at zero or null and the
        /// temp folder unresolved.
        /// </summary>
        protected virtual void Load()
        {
            // The argument to each GetIntSingleValue or GetStringSingleValue call is that
            // setting's default, here one run.
            this.m_MaximumRunCount = this.INIFile[c_MaximumRunCount].GetIntSingleValue(1);
            this.m_Default_NetworkBandwidthMbps = SpecifiedInfo.Amend_NetworkBandwidthMbps(this.INIFile[c_Default_NetworkBandwidthMbps].GetIntSingleValue(128)).Value;
            // The default worker count is eight per logical processor, capped at 32: 2 processors
            // give 16, while 8 processors give 64, which is cut to 32.
            int t_DefaultWorkerThreadCount = Environment.ProcessorCount * 8;
            if (t_DefaultWorkerThreadCount > 32)
            {
                t_DefaultWorkerThreadCount = 32;
            }
            this.m_Default_WorkerThreadCount = this.INIFile[c_Default_WorkerThreadCount].GetIntSingleValue(t_DefaultWorkerThreadCount);
            // The default cache size is half of physical memory in MB before amendment; with 16384
            // MB installed, the default passed in is 8192.
            this.m_Default_DataCacheLengthMB = SpecifiedInfo.Amend_DataCacheLengthMB(this.INIFile[c_Default_DataCacheLengthMB].GetIntSingleValue(this.doGetPhysicalMemoryMB() / 2)).Value;
            this.m_WorkerThreadStartIntervalMilliseconds = this.INIFile[c_WorkerThreadStartIntervalMilliseconds].GetIntSingleValue(500);
            this.m_CheckOwnerIntervalSeconds = this.INIFile[c_CheckOwnerIntervalSeconds].GetIntSingleValue(900);
            this.m_EnqueueIntervalMilliseconds = this.INIFile[c_EnqueueIntervalMilliseconds].GetIntSingleValue(1000);
            this.m_QueueIntervalMilliseconds = this.INIFile[c_QueueIntervalMilliseconds].GetIntSingleValue(500);
            this.m_HeartBeatIntervalSeconds = this.INIFile[c_HeartBeatIntervalSeconds].GetIntSingleValue(5);
            this.m_DefaultHttpTimeoutSeconds = this.INIFile[c_DefaultHttpTimeoutSeconds].GetIntSingleValue(30);
            this.m_MaximumRetry = this.INIFile[c_MaximumRetry].GetIntSingleValue(16);
            this.m_RetryIntervalMilliseconds = this.INIFile[c_RetryIntervalMilliseconds].GetIntSingleValue(500);
            // Without a configured path, the temp folder defaults to TempFolderName under
            // BRGEnvironments.RootFolderPath.
            this.m_TempFolderPath = this.INIFile[c_TempFolderPath].GetStringSingleValue(Path.Combine(BRGEnvironments.RootFolderPath, this.TempFolderName));
            // A path that CheckFolderPath rejects stops loading with a UserException naming the
            // INI file and the path. Because Load runs in the constructor, no object is then
            // created.
            if (FileControl.CheckFolderPath(this.m_TempFolderPath, out this.m_TempFolderInfo) != CheckPathResultCode.OK)
            {
                throw new UserException(this.FileName + "/TempFolderPath Error:" + this.m_TempFolderPath);
            }
            // An accepted but absent folder is created, so the later GetFiles scans do not throw
            // for a missing directory.
            if (!this.m_TempFolderInfo.Exists) { this.m_TempFolderInfo.Create(); }
            this.m_Remove_DTSFileIntervalMinutes = this.INIFile[c_Remove_DTSFileIntervalMinutes].GetIntSingleValue(120);
            this.m_Remove_ContinueFileHours = this.INIFile[c_Remove_ContinueFileHours].GetIntSingleValue(240);
            this.m_Remove_KeyFileHours = this.INIFile[c_Remove_KeyFileHours].GetIntSingleValue(360);
            this.m_Remove_LogFileIntervalHours = this.INIFile[c_Remove_LogFileIntervalHours].GetIntSingleValue(24);
            this.m_Remove_LogFileKeepLimitDays = this.INIFile[c_Remove_LogFileKeepLimitDays].GetIntSingleValue(5);
            this.m_AcceptCancelComments = this.INIFile[c_AcceptCancelComments].GetStringSingleValue("Processing was canceled due to cancel request");
            this.m_PerformanceAverageCount = this.INIFile[c_PerformanceAverageCount].GetIntSingleValue(5);
            // Clearing the flags last means the values just loaded, including amended ones, are
            // not treated as changes, and Save will not write them back.
            this.ClearUpdate();
        }
        /// <summary>
        /// TotalPhysicalMemory is in bytes; dividing twice by 1024 gives MB, so 17179869184 bytes
        /// become 16384, which is then cast to int.
        /// </summary>
        private int doGetPhysicalMemoryMB()
        {
            Microsoft.VisualBasic.Devices.ComputerInfo t_ComputerInfo = new ComputerInfo();

            return (int)(t_ComputerInfo.TotalPhysicalMemory / 1024 / 1024);
        }

        /// <summary>
        /// Virtual so that derived classes with their own settings can reset their own flags too;
        /// Load and Save both call it as their last step.
        /// </summary>
        protected virtual void ClearUpdate()
        {
            this.m_UpdatedMaximumRunCount = false;
            this.m_UpdatedDefault_NetworkBandwidthMbps = false;
            this.m_UpdatedDefault_WorkerThreadCount = false;
            this.m_UpdatedDefault_DataCacheLengthMB = false;
            this.m_UpdatedWorkerThreadStartIntervalMilliseconds = false;
            this.m_UpdatedCheckOwnerIntervalSeconds = false;
            this.m_UpdatedEnqueueIntervalMilliseconds = false;
            this.m_UpdatedQueueIntervalMilliseconds = false;
            this.m_UpdatedHeartBeatIntervalSeconds = false;
            this.m_UpdatedDefaultHttpTimeoutSeconds = false;
            this.m_UpdatedMaximumRetry = false;
            this.m_UpdatedRetryIntervalMilliseconds = false;
            this.m_UpdatedTempFolderPath = false;
            this.m_UpdatedRemove_DTSFileIntervalMinutes = false;
            this.m_UpdatedRemove_ContinueFileHours = false;
            this.m_UpdatedRemove_KeyFileHours = false;
            this.m_UpdatedRemove_LogFileIntervalHours = false;
            this.m_UpdatedRemove_LogFileKeepLimitDays = false;
            this.m_UpdatedAcceptCancelComments = false;
            this.m_UpdatedPerformanceAverageCount = false;
        }

        /// <summary>
        /// Only flagged settings are written into the INI data, so keys never changed through a
        /// setter keep whatever text the file already holds.
        /// </summary>
        public virtual void Save()
        {
            if (this.m_UpdatedMaximumRunCount)
            {
                this.INIFile[c_MaximumRunCount].SetIntSingleValue(this.m_MaximumRunCount);
            }
            if (this.m_UpdatedDefault_NetworkBandwidthMbps)
            {
                this.INIFile[c_Default_NetworkBandwidthMbps].SetIntSingleValue(this.m_Default_NetworkBandwidthMbps);
            }
            if (this.m_UpdatedDefault_WorkerThreadCount)
            {
                this.INIFile[c_Default_WorkerThreadCount].SetIntSingleValue(this.m_Default_WorkerThreadCount);
            }
            if (this.m_UpdatedDefault_DataCacheLengthMB)
            {
                this.INIFile[c_Default_DataCacheLengthMB].SetIntSingleValue(this.m_Default_DataCacheLengthMB);
            }
            if (this.m_UpdatedWorkerThreadStartIntervalMilliseconds)
            {
                this.INIFile[c_WorkerThreadStartIntervalMilliseconds].SetIntSingleValue(this.m_WorkerThreadStartIntervalMilliseconds);
            }
            if (this.m_UpdatedCheckOwnerIntervalSeconds)
            {
                this.INIFile[c_CheckOwnerIntervalSeconds].SetIntSingleValue(this.m_CheckOwnerIntervalSeconds);
            }
            if (this.m_UpdatedEnqueueIntervalMilliseconds)
            {
                this.INIFile[c_EnqueueIntervalMilliseconds].SetIntSingleValue(this.m_EnqueueIntervalMilliseconds);
            }
            if (this.m_UpdatedQueueIntervalMilliseconds)
            {
                this.INIFile[c_QueueIntervalMilliseconds].SetIntSingleValue(this.m_QueueIntervalMilliseconds);
            }
            if (this.m_UpdatedHeartBeatIntervalSeconds)
            {
                this.INIFile[c_HeartBeatIntervalSeconds].SetIntSingleValue(this.m_HeartBeatIntervalSeconds);
            }
            if (this.m_UpdatedDefaultHttpTimeoutSeconds)
            {
                this.INIFile[c_DefaultHttpTimeoutSeconds].SetIntSingleValue(this.m_DefaultHttpTimeoutSeconds);
            }
            if (this.m_UpdatedMaximumRetry)
            {
                this.INIFile[c_MaximumRetry].SetIntSingleValue(this.m_MaximumRetry);
            }
            if (this.m_UpdatedRetryIntervalMilliseconds)
            {
                this.INIFile[c_RetryIntervalMilliseconds].SetIntSingleValue(this.m_RetryIntervalMilliseconds);
            }
            if (this.m_UpdatedTempFolderPath)
            {
                this.INIFile[c_TempFolderPath].SetStringSingleValue(this.m_TempFolderPath);
            }
            if (this.m_UpdatedRemove_DTSFileIntervalMinutes)
            {
                this.INIFile[c_Remove_DTSFileIntervalMinutes].SetIntSingleValue(this.m_Remove_DTSFileIntervalMinutes);
            }
            if (this.m_UpdatedRemove_ContinueFileHours)
            {
                this.INIFile[c_Remove_ContinueFileHours].SetIntSingleValue(this.m_Remove_ContinueFileHours);
            }
            if (this.m_UpdatedRemove_KeyFileHours)
            {
                this.INIFile[c_Remove_KeyFileHours].SetIntSingleValue(this.m_Remove_KeyFileHours);
            }
            if (this.m_UpdatedRemove_LogFileIntervalHours)
            {
                this.INIFile[c_Remove_LogFileIntervalHours].SetIntSingleValue(this.m_Remove_LogFileIntervalHours);
            }
            if (this.m_UpdatedRemove_LogFileKeepLimitDays)
            {
                this.INIFile[c_Remove_LogFileKeepLimitDays].SetIntSingleValue(this.m_Remove_LogFileKeepLimitDays);
            }
            if (this.m_UpdatedAcceptCancelComments)
            {
                this.INIFile[c_AcceptCancelComments].SetStringSingleValue(this.m_AcceptCancelComments);
            }
            if (this.m_UpdatedPerformanceAverageCount)
            {
                this.INIFile[c_PerformanceAverageCount].SetIntSingleValue(this.m_PerformanceAverageCount);
            }
            // The file is saved under the DTS system code before the flags are cleared. If saving
            // throws, the flags stay set and a later Save writes them again.
            this.INIFile.Save(DTSEnvironments.SystemCD);
            this.ClearUpdate();
        }

        /// <summary>
        /// Runs both cleanups in order, continue files first and then key files, each against its
        /// own age limit.
        /// </summary>
        public void CleanContinueFille()
        {
            this.doCleanupContinueFile();
            this.doCleanupKeyFile();
        }
        #region doCleanupContinueFile 継続データファイルの削除
        private void doCleanupContinueFile()
        {
            DateTime t_NowDateTime = UTCDateTime.NowDateTime.DateTime;
            // The cut-off is now minus Remove_ContinueFileHours; with the default of 240 that is
            // ten days ago.
            UTCDateTime t_BorderDateTime = new UTCDateTime(t_NowDateTime.AddHours(this.Remove_ContinueFileHours * -1));
            // Only files directly in the temp folder whose names match the derived class's
            // extension are scanned, not subfolders.
            foreach (FileInfo t_CurrentFileInfo in this.TempFolderInfo.GetFiles("*" + this.ContinueFileExtension))
            {
                if (!this.doCheckRemove(t_CurrentFileInfo, t_BorderDateTime))
                {
                    continue;
                }
                // Removal goes through the derived RemoveContinueFile, which receives the full
                // path.
                this.RemoveContinueFile(t_CurrentFileInfo.FullName);
            }
        }
        /// <summary>
        /// A file qualifies only when its UTC last-write time is strictly before the cut-off; a
        /// file written exactly at the cut-off is kept.
        /// </summary>
        private bool doCheckRemove(FileInfo inFileInfo, UTCDateTime inBorderTime)
        {
            if (inFileInfo.LastWriteTimeUtc >= inBorderTime.DateTime)
            {
                return false;
            }
            return true;
        }
        protected abstract void RemoveContinueFile(string inFilePath);
        #endregion
        #region doCleanupKeyFile
        private void doCleanupKeyFile()
        {
            DateTime t_NowDateTime = UTCDateTime.NowDateTime.DateTime;
            // Key files use Remove_KeyFileHours, 360 by default, which puts the cut-off fifteen
            // days back.
            UTCDateTime t_BorderDateTime = new UTCDateTime(t_NowDateTime.AddHours(this.Remove_KeyFileHours * -1));
            foreach (FileInfo t_CurrentFileInfo in this.TempFolderInfo.GetFiles("*.keyfile"))
            {
                if (!this.doCheckRemove(t_CurrentFileInfo, t_BorderDateTime))
                {
                    continue;
                }
                // Key files are deleted here directly, unlike continue files, which go through
                // RemoveContinueFile.
                t_CurrentFileInfo.Delete();
            }
        }
        #endregion
    }
}
