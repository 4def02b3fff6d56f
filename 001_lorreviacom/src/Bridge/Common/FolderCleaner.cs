using System;
using System.IO;
using System.Text.RegularExpressions;

namespace lorrevia.com.Bridge.Common
{
    /// <summary>
    /// Asked between files whether the clean-up is to stop.
    /// </summary>
    public delegate bool FolderCleanerCancelCheckDelegate();

    /// <summary>
    /// Deletes the files of a folder whose names match a regular expression and that were last
    /// written before now + BorderSpan (a negative span: so long ago).
    /// </summary>
    public class FolderCleaner
    {
        private FolderCleanerCancelCheckDelegate m_CancelCheck = () => false;

        public string RegularExpression { get; set; }
        public bool RegularExpressionIgnoreCase { get; set; }
        /// <summary>
        /// Subfolders are cleaned too when true.
        /// </summary>
        public bool WatchSubFolder { get; set; }
        /// <summary>
        /// With WatchSubFolder, subfolders left empty are removed when true.
        /// </summary>
        public bool RemoveSubFolder { get; set; }
        public TimeSpan BorderSpan { get; set; }

        public FolderCleaner()
        {
            this.RegularExpression = ".*";
        }

        public void SetFileControlCancelCheck(FolderCleanerCancelCheckDelegate inCancelCheck)
        {
            m_CancelCheck = inCancelCheck;
        }

        public void Cleanup(string inFolderPath)
        {
            doCleanup(
                new DirectoryInfo(inFolderPath),
                new Regex(this.RegularExpression, this.RegularExpressionIgnoreCase ? RegexOptions.IgnoreCase : RegexOptions.None),
                DateTime.UtcNow + this.BorderSpan);
        }

        /// <summary>
        /// False when the cancel check stopped it.
        /// </summary>
        private bool doCleanup(DirectoryInfo inFolder, Regex inRegex, DateTime inBorderUtc)
        {
            foreach (FileInfo fileInfo in inFolder.GetFiles())
            {
                if (m_CancelCheck())
                {
                    return false;
                }
                if (inRegex.IsMatch(fileInfo.Name) && fileInfo.LastWriteTimeUtc < inBorderUtc)
                {
                    fileInfo.Delete();
                }
            }
            if (this.WatchSubFolder)
            {
                foreach (DirectoryInfo subFolder in inFolder.GetDirectories())
                {
                    if (!doCleanup(subFolder, inRegex, inBorderUtc))
                    {
                        return false;
                    }
                    if (this.RemoveSubFolder && subFolder.GetFileSystemInfos().Length == 0)
                    {
                        subFolder.Delete();
                    }
                }
            }
            return true;
        }
    }
}
