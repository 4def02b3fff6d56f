/*
 * Holds process-wide DTS settings: the INI, log and temp folders resolved through BRGEnvironments
 * for the DTS system code, and a host ID hashed from the machine SID. One instance is created
 * lazily behind a named mutex. GetFileID combines that host ID with the dataset, path and creation
 * time to produce a repeatable hex file ID.
 */
using lorrevia.com.Bridge.Common;
using System;
using System.Linq;
using System.Text;
using System.IO;

namespace lorrevia.com.DTS.Common
{
    public class DTSEnvironments
    {
        public const string SystemCD = "DTS";

        /// <summary>
        /// S3のヘッダ
        /// </summary>
        public static string S3Header_Hash { get { return "x-amz-meta-abmdts1"; } }
        /// <summary>
        /// Returns the SHA-256 digest of the bytes as a Base64 string.
        /// </summary>
        public static string GetHash(byte[] inBytes)
        {
            return inBytes.GetSHA256().Byte2Base64();
        }
        private static DTSEnvironments s_DTSEnvironments;
        /// <summary>
        /// Checks for the instance, then checks again inside the named WaitMutex, so that
        /// concurrent first callers create only one DTSEnvironments.
        /// </summary>
        public static DTSEnvironments Instance
        {
            get
            {
                if (s_DTSEnvironments == null)
                {
                    using (WaitMutex t_WaitMutex = new WaitMutex("lorrevia.com.DTS.Common.DTSEnvironments"))
                    {
                        if (s_DTSEnvironments == null)
                        {
                            s_DTSEnvironments = new DTSEnvironments();
                        }
                    }
                }
                return s_DTSEnvironments;
            }
        }
        public string HostID { get; private set; }
        public DirectoryInfo LogFolderInfo { get; private set; }
        public DirectoryInfo INIFolderInfo { get; private set; }
        public DirectoryInfo TempFolderInfo { get; private set; }

        private DTSEnvironments()
        {
            BRGEnvironments t_BRGEnvironments = new BRGEnvironments(SystemCD);

            this.INIFolderInfo = new DirectoryInfo(t_BRGEnvironments.INIFileFolderPath);
            this.LogFolderInfo = new DirectoryInfo(t_BRGEnvironments.LogFolderPath);
            this.TempFolderInfo = new DirectoryInfo(t_BRGEnvironments.TempFolderPath);

            // The host ID is the hex MD5 of the UTF-8 text "Windows/" plus the computer SID, so it
            // stays the same across runs on one machine.
            this.HostID = ("Windows/" + BRGEnvironments.MyComputerSID).GetMD5_UTF8().Byte2HexString();
        }
        /// <summary>
        /// ファイルIDを生成する。
        /// </summary>
        /// <param name="inDatasetID"></param>
        public string GetFileID(string inDatasetID,string inFilePath,UTCDateTime inFileCreateTime)
        {
            StringBuilder t_StringBuilder = new StringBuilder();
            t_StringBuilder.Append(inDatasetID);
            t_StringBuilder.Append('\t');
            t_StringBuilder.Append(this.HostID);
            t_StringBuilder.Append('\t');
            // The path is lowercased so that paths differing only in letter case give the same ID;
            // the tab separators keep neighbouring fields from running together.
            t_StringBuilder.Append(inFilePath.ToLower());
            t_StringBuilder.Append('\t');
            t_StringBuilder.Append(inFileCreateTime.SaveDateTimeWithMillisec);
            // The ID is the hex MD5 of the joined text, so any change in dataset, host, path or
            // creation time, down to the millisecond, gives a new ID.
            return t_StringBuilder.ToString().GetMD5_UTF8().Byte2HexString();
        }
    }
}
