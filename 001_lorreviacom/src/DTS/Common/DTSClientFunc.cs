/*
 * Deletes expired log files under the Bridge log folder, limited to one system folder and the
 * module folders beneath it whose names match a pattern. A single FolderCleaner is set up once and
 * run on each matching module folder. The caller's cancel check is polled between folders and also
 * handed to the cleaner.
 */
using System;
using System.IO;
using lorrevia.com.Bridge.Common;

namespace lorrevia.com.DTS.Common
{
    /// <summary>
    /// DTSクライアント共通関数
    /// </summary>
    public class DTSClientFunc
    {
        /// <summary>
        /// 保持期間を超えたログは削除
        /// </summary>
        public static void RemoveBridgeFile(FolderCleanerCancelCheckDelegate inCancelCheck, int inFileKeepLimitDays, string inSystemFolderName, string inModuleFolderMask)
        {
            //ログフォルダ
            DirectoryInfo objDirectoryInfo_Log = new DirectoryInfo(BRGEnvironments.GetLogFolderPath());
            // With no log folder there is nothing to clean.
            if (!objDirectoryInfo_Log.Exists)
            {
                return;
            }

            //指定フォルダ内のログファイルを対象
            FolderCleaner objFolderCleaner = new FolderCleaner();
            objFolderCleaner.SetFileControlCancelCheck(inCancelCheck);
            // Only files named UTC plus exactly eight digits and .brglog, ignoring case, are
            // candidates.
            objFolderCleaner.RegularExpression = "^UTC[0-9]{8,8}\\.brglog$";
            objFolderCleaner.RegularExpressionIgnoreCase = true;
            objFolderCleaner.WatchSubFolder = false;
            objFolderCleaner.RemoveSubFolder = false;
            // The keep limit is given as a negative span, so 30 days becomes minus 30 days.
            objFolderCleaner.BorderSpan = new TimeSpan(inFileKeepLimitDays * -1, 0, 0, 0);

            //システムフォルダ + モジュールフォルダのログ
            foreach (DirectoryInfo objDirectoryInfo_SystemLog in objDirectoryInfo_Log.GetDirectories())
            {
                if (inCancelCheck())
                {
                    return;
                }
                // The system folder name is compared ignoring case.
                if (string.Compare(objDirectoryInfo_SystemLog.Name, inSystemFolderName, true) == 0)
                {
                    foreach (DirectoryInfo objDirectoryInfo_ModuleLog in objDirectoryInfo_SystemLog.GetDirectories())
                    {
                        if (inCancelCheck())
                        {
                            return;
                        }
                        if (CheckMethod.RegularExpression(objDirectoryInfo_ModuleLog.Name, inModuleFolderMask, true))
                        {
                            objFolderCleaner.Cleanup(objDirectoryInfo_ModuleLog.FullName);
                        }
                    }
                }
            }
        }
    }
}
