/*
 * Keeps the on-disk record that lets an interrupted upload resume. UploadControl builds an
 * instance with the creating constructor right after the server starts an upload, and calls Save
 * whenever the upload stops early. A later restart rebuilds the instance from the file with the
 * loading constructor. The file holds a version line, one encoded line carrying the key file path,
 * clean type, upload file path and SpecifiedInfo, and then one line per completed piece ID. Once
 * the transfer finishes, Delete removes the key file, backs up or deletes the uploaded file
 * according to FileCleanType, and removes the continue file itself.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using lorrevia.com.Bridge.Common;
using lorrevia.com.DTS.Common;
namespace lorrevia.com.DTS.Upload
{
    public class UploadContinueFile
    {
        public const string c_ContinueFileExtension = ".uploadcontinue";
        /// <summary>
        /// Written as the first line of every saved file and compared exactly on load, so a file
        /// with any other first line is rejected with a version error.
        /// </summary>
        private const string c_CurrentFileVersion = "010000";

        /// <summary>
        /// Continue File Path
        /// </summary>
        public string UploadContinueFilePath { get; private set; }
        /// <summary>
        /// KeyFile Path
        /// </summary>
        public string KeyFilePath { get; private set; }
        /// <summary>
        /// 処理後のファイルの扱い
        /// </summary>
        public FileCleanTypeCode FileCleanType { get; private set; } = 0;
        /// <summary>
        /// Upload File Path
        /// </summary>
        public string UploadFilePath { get; private set; }
        /// <summary>
        /// Specified Info
        /// </summary>
        public SpecifiedInfo SpecifiedInfo { get; private set; }
        /// <summary>
        /// Complete PieceID
        /// </summary>
        public List<string> CompletePieceIDList { get; private set; }
        /// <summary>
        /// Sorted copy of CompletePieceIDList that Contains searches; only doLoad fills it, so it
        /// is set only on instances loaded from a file, which are the ones GetSkip consults in
        /// restart mode.
        /// </summary>
        string[] m_CompletePieces;

        public bool Contains(string inPieceID)
        {
            return SearchMethod.BinarySearch_String(m_CompletePieces, inPieceID);
        }

        #region Create

        /// <summary>
        /// Nothing is written to disk here; the caller must call Save. The path comes from OwnerID
        /// and UploadID, so UploadID must already hold the server-assigned value for a later
        /// restart to find the same file.
        /// </summary>
        public UploadContinueFile(UploadControl inUploadControl, string inKeyFilePath, FileCleanTypeCode inFileCleanType,
            string inUploadFilePath, SpecifiedInfo inSpecifiedInfo)
        {
            this.UploadContinueFilePath = GetContinueFilePath(inUploadControl);
            CompletePieceIDList = new List<string>();

            this.KeyFilePath = inKeyFilePath;
            this.FileCleanType = inFileCleanType;
            this.UploadFilePath = inUploadFilePath;
            SpecifiedInfo = inSpecifiedInfo;
        }

        /// <summary>
        /// Continue File Path
        /// </summary>
        /// <param name="inUploadControl"></param>
        /// <returns></returns>
        public static string GetContinueFilePath(UploadControl inUploadControl)
        {
            // For example, OwnerID "A1" and UploadID "U9" give
            // "<TempFolder>\A1_U9.uploadcontinue", the same name that UploadControl looks up on
            // restart.
            return Path.Combine(INIUpload.INIInstance.TempFolderInfo.FullName,
                inUploadControl.OwnerID + "_" + inUploadControl.UploadID + c_ContinueFileExtension);
        }
        #endregion Create

        #region Load

        public UploadContinueFile(string inFilePath)
        {
            this.UploadContinueFilePath = inFilePath;
            this.doLoad();
        }

        private void doLoad()
        {
            this.CompletePieceIDList = new List<string>();
            using (TextReader wReader = new TextReader(this.UploadContinueFilePath,
                FileShare.Read | FileShare.Write | FileShare.Delete, Encoding.UTF8))
            {
                // The first line must exist and equal c_CurrentFileVersion, otherwise loading
                // stops with a UserException before any field is set.
                if (!wReader.Read()) throw new UserException("Continue File 1st Read Error : " + this.UploadContinueFilePath);
                if (wReader.Line != c_CurrentFileVersion) throw new UserException("Continue File Version Error : " + this.UploadContinueFilePath);

                if (!wReader.Read()) throw new UserException("Continue File 2nd Read Error : " + this.UploadContinueFilePath);
                // Assigning the second line runs the Record2ndString setter, which restores
                // KeyFilePath, FileCleanType, UploadFilePath and SpecifiedInfo in one step.
                this.Record2ndString = wReader.Line;

                // Every line after the second is taken as one completed piece ID; a file with only
                // two lines yields an empty list.
                while (wReader.Read())
                {
                    this.CompletePieceIDList.Add(wReader.Line);
                }
                // The list is sorted with string.Compare before being copied into the array that
                // Contains searches.
                this.CompletePieceIDList.Sort(string.Compare);
                this.m_CompletePieces = this.CompletePieceIDList.ToArray();
            }
        }

        private string Record2ndString
        {
            get
            {
                BSTRX wBstr = new BSTRX(4);
                wBstr[0] = this.KeyFilePath;
                wBstr[1] = ((int)this.FileCleanType).ToString();
                wBstr[2] = this.UploadFilePath;
                //BSTR[x+3] SpecifiedInfo.EncodeString 長くなる可能性があるため一番後ろに保存
                wBstr[3] = this.SpecifiedInfo.EncodeString;
                // The four slots are packed in a fixed order that the setter reads back by the
                // same indexes, so adding or moving a field means changing both accessors
                // together.
                return wBstr.Base64Extension;
            }
            set
            {
                BSTRX wBstr = new BSTRX(value, BSTRX.StringStyle.Base64Extension);
                this.KeyFilePath = wBstr[0];
                // The clean type is stored as its integer value; a non-numeric slot makes
                // int.Parse throw and the whole load fails.
                this.FileCleanType = (FileCleanTypeCode)int.Parse(wBstr[1]);
                this.UploadFilePath = wBstr[2];
                //BSTR[x+3] SpecifiedInfo.EncodeString 長くなる可能性があるため一番後ろに保存
                this.SpecifiedInfo = new SpecifiedInfo(wBstr[3]);
            }
        }
        #endregion Load

        /// <summary>
        /// Save Continue File
        /// </summary>
        public void Save()
        {
            // FileMode.Create replaces the previous contents on every save, and the records are
            // written in the order doLoad expects: version, encoded fields, then completed IDs.
            using (TextWriter wWriter = new TextWriter(this.UploadContinueFilePath, FileShare.None, FileMode.Create, Encoding.UTF8))
            {
                wWriter.Write(c_CurrentFileVersion);
                wWriter.Write(this.Record2ndString);
                foreach (string wComplete in this.CompletePieceIDList)
                {
                    wWriter.Write(wComplete);
                }
            }
        }

        /// <summary>
        /// Continue File / KeyFile Delete
        /// </summary>
        public void Delete()
        {
            // The key file goes first, whatever the clean type; any type other than Backup or
            // Delete leaves the uploaded file and its folder in place.
            if (File.Exists(this.KeyFilePath)) File.Delete(this.KeyFilePath);

            if (this.FileCleanType == FileCleanTypeCode.Backup)
            {
                FileInfo wUploadFile = new FileInfo(UploadFilePath);
                string wSourceFolderPath = wUploadFile.Directory.FullName;
                if (wUploadFile.Exists)
                {
                    string wSourceFolderName = wUploadFile.Directory.Name;
                    // The backup folder sits two levels above the file: for Root\Upload\Src\a.dat
                    // it is Root\<BackupFolderName>\Src, and the file moves to
                    // Root\<BackupFolderName>\Src\a.dat.
                    DirectoryInfo wBackupFolder = new DirectoryInfo(Path.Combine(wUploadFile.Directory.Parent.Parent.FullName, INIUploadSRV.INIInstance.BackupFolderName, wSourceFolderName));
                    if (!wBackupFolder.Exists) wBackupFolder.Create();
                    string wNewUploadFilePath = Path.Combine(wBackupFolder.FullName, wUploadFile.Name);
                    wUploadFile.MoveTo(wNewUploadFilePath);
                }
                // The source folder is removed recursively even when the upload file no longer
                // exists.
                doDeleteFolder(wSourceFolderPath);
            }
            else if (this.FileCleanType == FileCleanTypeCode.Delete)
            {
                FileInfo wUploadFile = new FileInfo(UploadFilePath);
                if (wUploadFile.Exists) wUploadFile.Delete();
                doDeleteFolder(wUploadFile.Directory.FullName);
            }

            // The continue file is removed last, so if any earlier step throws it stays on disk.
            if (File.Exists(this.UploadContinueFilePath)) File.Delete(this.UploadContinueFilePath);
        }

        private void doDeleteFolder(string inFolderPath)
        {
            // An IOException is retried after 500 ms; the attempt with wRetry 6 rethrows, so there
            // are at most seven attempts and about three seconds of waiting. Any other exception
            // is rethrown at once.
            for (int wRetry = 0; ; wRetry++)
            {
                try
                {
                    if (Directory.Exists(inFolderPath)) Directory.Delete(inFolderPath, true);
                    break;
                }
                catch (IOException)
                {
                    if (wRetry > 5) throw;
                    System.Threading.Thread.Sleep(500);
                }
                catch
                {
                    throw;
                }
            }
        }
    }
}
