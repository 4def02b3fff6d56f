/*
 * Holds one file found by a watcher together with the time its FileInfo was last assigned, from
 * which the stability check measures the write wait.
 */
using System.IO;

using lorrevia.com.Bridge.Common;

namespace DTSUploadSRV
{
    public class WaitFile
    {
        private FileInfo m_FileInfo;
        public FileInfo FileInfo
        {
            get { return m_FileInfo; }
            set
            {
                // Null is ignored, which keeps the previous FileInfo and LastWatchTime unchanged.
                if (value == null)
                    return;

                m_FileInfo = value;
                LastWatchTime = UTCDateTime.NowDateTime;
            }
        }

        public UTCDateTime LastWatchTime { get; private set; }

        public WaitFile(FileInfo inFileInfo)
        {
            FileInfo = inFileInfo;
        }
    }
}
