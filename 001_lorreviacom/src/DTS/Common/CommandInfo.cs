/*
 * Describes an optional external command: its path, working folder, arguments, whether to read
 * standard error, the encodings of its output streams and which exit codes count as success.
 * Values are fixed at construction, either from arguments or from a packed string parsed through
 * EncodeString, and the EncodeString getter packs them again, storing encodings as code page
 * numbers. GetWorkingDirectoryPath picks a folder that exists, and AcceptReturnCDs turns the
 * comma-separated code list into integers on first use.
 */
using System;
using System.IO;
using System.Text;
using lorrevia.com.Bridge.Common;

namespace lorrevia.com.DTS.Common
{
    /// <summary>
    /// コマンド設定情報
    /// </summary>
    public class CommandInfo
    {
        /// <summary>
        /// コマンド使用有無
        /// </summary>
        public bool UseCommand { get; private set; }
        /// <summary>
        /// 実行パス
        /// </summary>
        public string CommandPath { get; private set; }
        /// <summary>
        /// 作業フォルダパス
        /// </summary>
        public string WorkingDirectoryPath { get; private set; }
        /// <summary>
        /// 作業フォルダ【強制終了用】
        /// </summary>
        public string GetWorkingDirectoryPath()
        {
            // Fallback order: the working folder if it exists, then the folder of the command file
            // if that file exists, otherwise the common application data folder.
            if (WorkingDirectoryPath.Length != 0)
            {
                DirectoryInfo objDirectoryInfo = new DirectoryInfo(WorkingDirectoryPath);
                if (objDirectoryInfo.Exists)
                {
                    return objDirectoryInfo.FullName;
                }
            }
            if (CommandPath.Length != 0)
            {
                FileInfo objFileInfo_CommandPath = new FileInfo(CommandPath);
                if (objFileInfo_CommandPath.Exists)
                {
                    return objFileInfo_CommandPath.Directory.FullName;
                }
            }
            return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        }
        /// <summary>
        /// コマンド引数
        /// </summary>
        public string Arguments { get; private set; }
        /// <summary>
        /// コマンドから出力される標準エラーへの書き込みに対する読み取りを行うか？
        /// </summary>
        public bool CheckStandardErrorOutput { get; private set; }
        /// <summary>
        /// コマンドから出力される標準出力へのエンコード方式
        /// </summary>
        public Encoding RedirectEncoding_StandardOutput { get; private set; }
        /// <summary>
        /// コマンドから出力される標準エラーへのエンコード方式
        /// </summary>
        public Encoding RedirectEncoding_StandardError { get; private set; }
        /// <summary>
        /// コマンド処理結果スコア
        /// </summary>
        public int[] AcceptReturnCDs
        {
            get
            {
                // Parsed once and cached; AcceptReturnCDString is set only during construction, so
                // the cache matches it. For example, "0,1" gives {0, 1}; a non-numeric item makes
                // int.Parse throw, and since nothing is cached every access throws again.
                if (m_AcceptReturnCDs == null)
                {
                    CSV oCSV = new CSV(AcceptReturnCDString, CSV.StringStyle.Plain);
                    int[] intAcceptReturnCDs = new int[oCSV.Items.Length];
                    for (int i = 0; i < oCSV.Items.Length; i++)
                    {
                        intAcceptReturnCDs[i] = int.Parse(oCSV[i]);
                    }
                    m_AcceptReturnCDs = intAcceptReturnCDs;
                }
                return m_AcceptReturnCDs;
            }
        }
        /// <summary>
        /// コマンド処理結果スコア
        /// </summary>
        public string AcceptReturnCDString { get; private set; }

        private int[] m_AcceptReturnCDs;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CommandInfo()
        {
            this.UseCommand = false;
            this.CommandPath = string.Empty;
            this.WorkingDirectoryPath = string.Empty;
            this.Arguments = string.Empty;
            this.CheckStandardErrorOutput = false;
            this.RedirectEncoding_StandardOutput = Encoding.Default;
            this.RedirectEncoding_StandardError = Encoding.Default;
            this.AcceptReturnCDString = string.Empty;
        }

        /// <summary>
        /// Same defaults as the parameterless constructor; used when the command is disabled.
        /// </summary>
        private void doClear()
        {
            this.UseCommand = false;
            this.CommandPath = string.Empty;
            this.WorkingDirectoryPath = string.Empty;
            this.Arguments = string.Empty;
            this.CheckStandardErrorOutput = false;
            this.RedirectEncoding_StandardOutput = Encoding.Default;
            this.RedirectEncoding_StandardError = Encoding.Default;
            this.AcceptReturnCDString = string.Empty;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CommandInfo(
            bool inUseCommand,
            string inCommandPath,
            string inWorkingDirectoryPath,
            string inArguments,
            bool inCheckStandardErrorOutput,
            Encoding inRedirectEncoding_StandardOutput,
            Encoding inRedirectEncoding_StandardError,
            string inAcceptReturnCDString)
        {
            // When the command is off every other argument is ignored, so every disabled
            // CommandInfo packs to the same default string.
            if (!inUseCommand)
            {
                this.doClear();
                return;
            }
            this.UseCommand = true;
            this.CommandPath = inCommandPath;
            this.WorkingDirectoryPath = inWorkingDirectoryPath;
            this.Arguments = inArguments;
            this.CheckStandardErrorOutput = inCheckStandardErrorOutput;
            this.RedirectEncoding_StandardOutput = inRedirectEncoding_StandardOutput;
            this.RedirectEncoding_StandardError = inRedirectEncoding_StandardError;
            this.AcceptReturnCDString = inAcceptReturnCDString;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CommandInfo(string inEncodeString)
        {
            // Parses a string made by the EncodeString getter; the setter is private, so this
            // constructor is the only way to use it.
            this.EncodeString = inEncodeString;
        }

        /// <summary>
        /// エンコード文字変換
        /// </summary>
        public string EncodeString
        {
            get
            {
                BSTRX oBSTRX = new BSTRX(8);
                oBSTRX[0] = UseCommand.ToString();
                oBSTRX[1] = this.CommandPath;
                oBSTRX[2] = this.WorkingDirectoryPath;
                oBSTRX[3] = this.Arguments;
                oBSTRX[4] = this.CheckStandardErrorOutput.ToString();
                // Encodings are stored as code page numbers, for example UTF-8 as 65001, and
                // rebuilt with Encoding.GetEncoding when parsed.
                oBSTRX[5] = this.RedirectEncoding_StandardOutput.CodePage.ToString();
                oBSTRX[6] = this.RedirectEncoding_StandardError.CodePage.ToString();
                oBSTRX[7] = this.AcceptReturnCDString;
                return oBSTRX.Plain;
            }
            private set
            {
                // Items are read by position 0 to 7 to match the getter; bool.Parse and int.Parse
                // throw on text they cannot read, and GetEncoding throws for an unknown code page.
                BSTRX oBSTRX = new BSTRX(value, BSTRX.StringStyle.Plain);
                this.UseCommand = bool.Parse(oBSTRX[0]);
                this.CommandPath = oBSTRX[1];
                this.WorkingDirectoryPath = oBSTRX[2];
                this.Arguments = oBSTRX[3];
                this.CheckStandardErrorOutput = bool.Parse(oBSTRX[4]);
                this.RedirectEncoding_StandardOutput = Encoding.GetEncoding(int.Parse(oBSTRX[5]));
                this.RedirectEncoding_StandardError = Encoding.GetEncoding(int.Parse(oBSTRX[6]));
                this.AcceptReturnCDString = oBSTRX[7];
            }
        }
    }
}
