/*
 * Holds the upload tool's INI settings as one lazily created shared instance and adds one setting
 * to what INIClientBase handles: the default piece length in megabytes. Load reads that value from
 * the INI file, passes it through SpecifiedInfo.Amend_PieceLengthMB and stores it without marking
 * it changed. The property setter raises a dirty flag only when the value really differs. Save
 * writes the value back only while that flag is set, and ClearUpdate lowers it.
 */
using lorrevia.com.Bridge.Common;
using lorrevia.com.DTS.Common;

namespace lorrevia.com.DTS.Upload
{
    public enum FileCleanTypeCode
    {
        Backup = 100,
        Delete = 200,
        NoOperation = 900
    }

    public enum RunModeCode
    {
        Simple = 100,
        Restart = 300
    }
    public class INIUpload : INIClientBase
    {
        private const string c_WaitMutexString = "lorrevia.com.DTS.Upload.INIUpload";
        /// <summary>
        /// Created on first read of INIInstance. The named WaitMutex serializes creation, and the
        /// second null check inside it keeps a caller that passed the first check from building a
        /// second instance.
        /// </summary>
        private static INIUpload s_INIUpload = null;
        public static INIUpload INIInstance
        {
            get
            {
                if (s_INIUpload == null)
                {
                    using(new WaitMutex(c_WaitMutexString))
                    {
                        if (s_INIUpload == null)
                        {
                            s_INIUpload = new INIUpload();
                        }
                    }
                }
                return s_INIUpload;
            }
        }
        public override string FileName { get { return "DTSUpload.ini"; } }
        public override string TempFolderName { get { return "DTSUpload"; } }
        public override string ContinueFileExtension { get { return ".uploadcontinue"; } }
        private const string c_Default_PieceLengthMB = "Default_PieceLengthMB";
        private int m_Default_PieceLengthMB;
        /// <summary>
        /// Set by the Default_PieceLengthMB setter, read by Save, reset by ClearUpdate.
        /// </summary>
        private bool m_UpdatedDefault_PieceLengthMB;
        public int Default_PieceLengthMB
        {
            get { return this.m_Default_PieceLengthMB; }
            set
            {
                // Assigning the current value leaves the flag untouched, so Save does not rewrite
                // an unchanged setting.
                if (this.m_Default_PieceLengthMB == value)
                {
                    return;
                }
                this.m_Default_PieceLengthMB = value;
                this.m_UpdatedDefault_PieceLengthMB = true;
            }
        }
        /// <summary>
        /// Converts megabytes to bytes, for example 8 MB gives 8 * 1024 * 1024 = 8,388,608.
        /// </summary>
        public int Default_PieceLength { get { return this.Default_PieceLengthMB * 1024 * 1024; } }
        /// <summary>
        /// Private, so INIInstance is the only way to obtain an instance.
        /// </summary>
        private INIUpload()
        {

        }
        protected override void Load()
        {
            // Assigns the field rather than the property, so values read at load time never count
            // as pending changes for Save.
            this.m_Default_PieceLengthMB = SpecifiedInfo.Amend_PieceLengthMB(this.INIFile[c_Default_PieceLengthMB].GetIntSingleValue(8)).Value;
            base.Load();
        }
        protected override void ClearUpdate()
        {
            this.m_UpdatedDefault_PieceLengthMB = false;

            base.ClearUpdate();
        }
        public override void Save()
        {
            if (this.m_UpdatedDefault_PieceLengthMB)
            {
                this.INIFile[c_Default_PieceLengthMB].SetIntSingleValue(this.m_Default_PieceLengthMB);
            }
            base.Save();
        }

        protected override void RemoveContinueFile(string inFilePath)
        {
            new UploadContinueFile(inFilePath).Delete();
        }
    }
}
