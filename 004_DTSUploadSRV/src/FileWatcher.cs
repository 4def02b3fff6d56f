/*
 * Watches one configured folder and queues the files that match its mask for upload. Watch runs
 * once from the constructor and is public for later scans; it checks the folder, logs only when
 * the folder appears or disappears, and passes each matching file to AddWaitFile. AddWaitFile
 * keeps WaitFileList free of duplicate paths, and entries leave through RemoveWaitFille. Every
 * change to the list happens under a lock on the list object itself. Start, each new file and
 * release are logged with the folder path, mask and dataset code built by doGetProperty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using lorrevia.com.Bridge.Common;
using lorrevia.com.DTS.Upload;
using System.Text;

namespace DTSUploadSRV
{
    public class FileWatcher : DisposeBase
    {
        private const string c_SubModule = "FileWatch";

        // フォルダが存在しているか否か
        public bool FolderExists { get; private set; }

        /// <summary>転送ウェイトリスト</summary>
        public List<WaitFile> WaitFileList { get; private set; }
        public void AddWaitFile(FileInfo inFileInfo)
        {
            lock (WaitFileList)
            {
                // ファイルパスが登録済みであったら終了
                foreach (WaitFile wWaitFile in WaitFileList)
                {
                    if (String.Compare(wWaitFile.FileInfo.FullName, inFileInfo.FullName, true) == 0)
                    {
                        return;
                    }
                }

                // 通信時間や Upload情報作成時間もあるので、登録する
                WaitFileList.Add(new WaitFile(inFileInfo));
                this.Service1.WriteInformationMessage(c_SubModule, this.INIUploadSRV_Setting_Watcher.OwnerCD, 610, 
                                                        "FilePath:" + inFileInfo.FullName,
                                                        doGetProperty());
            }
        }
        public void RemoveWaitFille(WaitFile inWaitFile)
        {
            lock (WaitFileList)
            {
                WaitFileList.Remove(inWaitFile);
            }
        }


        public Service1 Service1 { get; private set; }
        public INIUploadSRV_Setting_Watcher INIUploadSRV_Setting_Watcher { get; private set; }

        public FileWatcher( Service1 inService1, INIUploadSRV_Setting_Watcher inINIUploadSRV_Setting_Watcher)
        {
            AddRelease(doRelease);
            this.Service1 = inService1;
            this.INIUploadSRV_Setting_Watcher = inINIUploadSRV_Setting_Watcher;
            this.WaitFileList = new List<WaitFile>();
            this.Service1.WriteInformationMessage(c_SubModule, this.INIUploadSRV_Setting_Watcher.OwnerCD, 600, doGetProperty());
            // Starting as true means a folder that is missing at startup produces the warning on
            // the first Watch call, which runs on the next line.
            this.FolderExists = true;
            Watch();
        }

        private string doGetProperty()
        {
            StringBuilder wStringBuilder = new StringBuilder();
            wStringBuilder.Append("FolderPath:" + this.INIUploadSRV_Setting_Watcher.FolderPath + Environment.NewLine);
            wStringBuilder.Append("FileMask:" + this.INIUploadSRV_Setting_Watcher.FileMask + Environment.NewLine);
            wStringBuilder.Append("DatasetCD:" + this.INIUploadSRV_Setting_Watcher.DatasetCD);
            return wStringBuilder.ToString();
        }

        private void doRelease()
        {
            this.Service1.WriteInformationMessage(c_SubModule, this.INIUploadSRV_Setting_Watcher.OwnerCD, 690, doGetProperty());
        }

        /// <summary>
        /// 監視フォルダにアップロード対象のファイルが存在するか探索して作業スレッドに登録する
        /// </summary>
        public void Watch()
        {
            // A disabled watcher still logs its start and release but never scans, so WaitFileList
            // stays empty.
            if (!this.INIUploadSRV_Setting_Watcher.Enable)
            {
                return;
            }
            DirectoryInfo wFolderPathInfo = new DirectoryInfo(this.INIUploadSRV_Setting_Watcher.FolderPath);
            if (wFolderPathInfo.Exists)
            {
                // フォルダが有る
                if (!this.FolderExists)
                {
                    // 以前は無かった -> うれしい 
                    this.Service1.WriteInformationMessage(920, wFolderPathInfo.FullName);
                    this.FolderExists = true;
                }
            }
            else
            {
                // フォルダが無い
                if (this.FolderExists)
                {
                    // 以前はあった -> かなしい
                    this.Service1.WriteWarningMessage(910, wFolderPathInfo.FullName);
                    this.FolderExists = false;
                }
                return;
            }

            // フォルダ内のファイルをチェック
            foreach (FileInfo wFileInfo in FileControl.GetFileInfosWithWildCard(wFolderPathInfo, this.INIUploadSRV_Setting_Watcher.FileMask))
            {
                AddWaitFile(wFileInfo);
            }
        }
    }
}
