/*
 * Holds the upload settings read from an INI file and shares them through one lazily created
 * instance. The instance is created inside a WaitMutex. Load reads the default piece length in MB,
 * falling back to 8 and passing it through SpecifiedInfo.Amend_PieceLengthMB. The setter marks the
 * value as changed only when it really differs, so Save writes the key only after a real change.
 * ClearUpdate resets that mark.
 */
using lorrevia.com.Bridge.Common;
using lorrevia.com.DTS.Common;
using lorrevia.com.UCS.Relay.Common;

namespace lorrevia.com.DTS.Upload
{
	/// <summary>
	/// UploadControl.Exec_Start takes this value and hands it to the new UploadContinueFile without
	/// reading it.
	/// </summary>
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

	/// <summary>
	/// アップロードのINIファイル
	/// </summary>
	public class INIUpload : INIClientBase
	{
		#region Properties

		/// <summary>
		/// Uploadのインスタンス
		/// </summary>
		private static INIUpload s_INIUpload = null;

		/// <summary>
		/// WaitMutexの文字列
		/// </summary>
		private const string c_WaitMutexString = "lorrevia.com.DTS.Upload.INIUpload";

		//-----------------------------------------

		public static INIUpload INIInstance
		{
			get
			{
				// The first null check lets later calls skip the mutex. The second check, made
				// while the mutex is held, stops two callers that both saw null from each building
				// an instance.
				if (s_INIUpload == null)
				{
					using (new WaitMutex(c_WaitMutexString))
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

		/// <summary>
		/// ファイル情報
		/// </summary>
		public override string FileName
		{
			get { return "DTSUpload.ini"; }
		}

		public override string TempFolderName
		{
			get { return "DTSUpload"; }
		}

		/// <summary>
		/// 継続ファイルの拡張子
		/// </summary>
		public override string ContinueFileExtension
		{
			get { return ".uploadcontinue"; }
		}

		//-----------------------------------------

		/// <summary>
		/// デフォルトの分割サイズ(MB)
		/// </summary>
		private const string c_Default_PieceLengthMB = "Default_PieceLengthMB";

		/// <summary>
		/// デフォルトの分割サイズ(MB)
		/// </summary>
		private int m_Default_PieceLengthMB;
		public int Default_PieceLengthMB
		{
			get { return m_Default_PieceLengthMB; }
			set
			{
				// Assigning the current value returns here, so the update flag stays false and
				// Save leaves the INI key untouched.
				if (m_Default_PieceLengthMB == value)
				{
					return;
				}
				m_Default_PieceLengthMB = value;
				m_UpdatedDefault_PieceLengthMB = true;
			}
		}

        /// <summary>
        /// デフォルトの分割サイズ(バイト)
        /// </summary>
        public int Default_PieceLength
        {
            // Converts MB to bytes. For example, the default 8 gives 8*1024*1024 = 8,388,608.
            get { return Default_PieceLengthMB*1024*1024; }
        }
        private bool m_UpdatedDefault_PieceLengthMB;

		#endregion Properties

		//-----------------------------------------
		/// <summary>
		/// コンストラクター
		/// </summary>
		private INIUpload() : base()
		{

		}

		//----------------------------------------------------------

		/// <summary>
		/// 条件ファイルの読込み
		/// </summary>
		protected override void Load()
		{
			//設定値を読込む
			m_Default_PieceLengthMB = SpecifiedInfo.Amend_PieceLengthMB(INIFile[c_Default_PieceLengthMB].GetIntSingleValue(8)).Value;

			//下位の処理
			base.Load();
		}

		//----------------------------------------------------------

		/// <summary>
		/// ファイル上書きフラグクリア
		/// </summary>
		protected override void ClearUpdate()
		{
			//設定値更新フラグの初期化
			m_UpdatedDefault_PieceLengthMB = false;

			//下の処理
			base.ClearUpdate();
		}

		//----------------------------------------------------------

		/// <summary>
		/// 条件ファイルの保存
		/// </summary>
		public override void Save()
		{
			//設定値の更新判定
			if (m_UpdatedDefault_PieceLengthMB)
			{
				// The flag is set only by the setter and cleared by ClearUpdate, so an unchanged
				// value is never rewritten.
				INIFile[c_Default_PieceLengthMB].SetIntSingleValue(m_Default_PieceLengthMB);
			}

			//下位の処理
			base.Save();
		}

		//--------------------------------------------------------------

		/// <summary>
		/// 古い継続ファイルの削除
		/// </summary>
		protected override void RemoveContinueFile(string inFilePath)
		{
			// Builds an UploadContinueFile from the path only to delete it.
			new UploadContinueFile(inFilePath).Delete();
		}
		//--------------------------------------------------------------
	}
}
