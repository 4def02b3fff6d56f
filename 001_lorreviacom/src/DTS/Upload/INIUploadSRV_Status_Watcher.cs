/*
 * Records which uploads one watcher currently has in hand, as a list of encoded strings under a
 * single key of a per-watcher status INI file. The constructor parses that list into memory.
 * AddInstance and RemoveInstance change the list while holding a lock on the INIFile object and
 * rewrite the whole key each time, while lookups scan a copied snapshot. Each entry is a
 * SavedInstance holding a run mode, an upload ID and a file path, converted to and from a
 * three-field CSV string.
 */
using System.Collections.Generic;
using System.IO;
using lorrevia.com.Bridge.Common;

namespace lorrevia.com.DTS.Upload
{
	/// <summary>
	/// アップロード監視窓状態のINI
	/// </summary>
	public class INIUploadSRV_Status_Watcher
	{
		public INIFile INIFile { get { return m_INIFile; } }


		#region 構築
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="inWatcherID">監視窓ID</param>
		public INIUploadSRV_Status_Watcher(string inWatcherID)
		{
			WatcherID = inWatcherID;

			m_INIFile = new INIFile(Common.DTSEnvironments.Instance.INIFolderInfo.FullName, string.Format(c_FileName, WatcherID), false, false);

			m_SavedInstanceList = new List<SavedInstance>();
			// Each stored string becomes one SavedInstance; an entry whose first field is not an
			// integer makes int.Parse throw, which stops construction.
			foreach(string saveString in m_INIFile[c_SavedInstances].Params)
			{
				m_SavedInstanceList.Add(new SavedInstance(saveString));
			}
		}
		#endregion

		/// <summary>
		/// IniFile名
		/// </summary>
		public const string c_FileName = "DTSUploadSRV_Status_{0}.ini";

		#region 属性
		/// <summary>
		/// INIFile
		/// </summary>
		private INIFile m_INIFile;

		/// <summary>
		/// 監視窓ID
		/// </summary>
		public string WatcherID { get; private set; }
		#endregion

		#region 保存情報管理
		/// <summary>
		/// 前にセットされていたパラメータ
		/// </summary>
		public SavedInstance[] SavedInstances { get { lock(m_INIFile) { return m_SavedInstanceList.ToArray(); } } }
		private const string c_SavedInstances = "SavedInstances";
		private List<SavedInstance> m_SavedInstanceList;


		/// <summary>
		/// 指定のコードを管理下に置く
		/// </summary>
		/// <param name="inRunMode">実行モード</param>
		/// <param name="inUploadID">アップロードID</param>
		/// <param name="inFilePath">ファイルパス</param>
		public void AddInstance(RunModeCode inRunMode, string inUploadID, string inFilePath)
		{
			lock(m_INIFile)
			{
				// There is no duplicate check: adding the same upload ID twice keeps two entries,
				// and lookups only ever return the first.
				m_SavedInstanceList.Add(new SavedInstance(inRunMode, inUploadID, inFilePath));
				doSave();
			}
		}
		/// <summary>
		/// 指定のコードを管理下から外す
		/// </summary>
		/// <param name="inUploadID">アップロードID</param>
		public void RemoveInstance(string inUploadID)
		{
			// The lookup runs on a snapshot before the lock is taken. For an unknown ID it returns
			// null, List.Remove then removes nothing, and the file is rewritten anyway.
			var saved = this.GetSavedInstance(inUploadID);

			lock(m_INIFile)
			{
				m_SavedInstanceList.Remove(saved);
				doSave();
			}
		}

		/// <summary>
		/// 保存されているインスタンスを取得
		/// </summary>
		/// <param name="inUploadID">アップロードID</param>
		/// <returns>見つからなければnull</returns>
		public SavedInstance GetSavedInstance(string inUploadID)
		{
			foreach(var saved in SavedInstances)
			{
				// Upload IDs match only by ordinal, case-sensitive equality.
				if(saved.UploadID == inUploadID) { return saved; }
			}

			return null;
		}

		/// <summary>
		/// 保存されているインスタンスを検索
		/// </summary>
		/// <param name="inUploadID">アップロードID</param>
		/// <returns>見つかればtrue</returns>
		public bool FindSavedInstance(string inUploadID) { return this.GetSavedInstance(inUploadID) != null; }
		#endregion
		#region レコードに変換
		/// <summary>
		/// iniに保存
		/// </summary>
		private void doSave()
		{
			// Callers hold the lock, so the list cannot change while it is copied; the key's whole
			// parameter list is replaced rather than appended to.
			string[] saveStrings = new string[m_SavedInstanceList.Count];
			for(int i = 0; i < saveStrings.Length; i++)
			{
				saveStrings[i] = m_SavedInstanceList[i].EncodeString;
			}
			m_INIFile[c_SavedInstances].Params = saveStrings;
			m_INIFile.Save("DTS");
		}
		#endregion

		#region その他プロパティ
		/// <summary>
		/// 状態設定の変化を確認する監視窓情報
		/// </summary>
		public INIUploadSRV_Setting_Watcher INIUploadSRV_Setting_Watcher
		{
			get
			{
				if(m_INIUploadSRV_Setting_Watcher == null)
				{
					m_INIUploadSRV_Setting_Watcher = new INIUploadSRV_Setting_Watcher(WatcherID);
				}
				return m_INIUploadSRV_Setting_Watcher;
			}
		}
		private INIUploadSRV_Setting_Watcher m_INIUploadSRV_Setting_Watcher;
		#endregion

		/// <summary>
		/// 監視エントリーを削除
		/// </summary>
		public void Remove()
		{
			// Only the status file is deleted; the entries already in memory stay in the list.
			string filePath = m_INIFile.INIAttribute.FilePath;
			if(File.Exists(filePath) == true) { File.Delete(filePath); }
		}
	}

	/// <summary>
	/// INIで保存されるインスタンス
	/// </summary>
	public class SavedInstance
	{
		#region 構築
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="inRunMode">実行モード</param>
		/// <param name="inUploadID">アップロードID</param>
		/// <param name="inFilePath">ファイルパス</param>
		public SavedInstance(RunModeCode inRunMode, string inUploadID, string inFilePath)
		{
			this.RunMode = inRunMode;
			this.UploadID = inUploadID;
			this.FilePath = inFilePath;
		}
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="inEncodeString">エンコードされた文字列</param>
		public SavedInstance(string inEncodeString)
		{
			this.EncodeString = inEncodeString;
		}
		#endregion

		#region プロパティ
		/// <summary>
		/// 実行モード
		/// </summary>
		public RunModeCode RunMode { get; private set; }
		/// <summary>
		/// アップロードID
		/// </summary>
		public string UploadID { get; private set; }
		/// <summary>
		/// ファイルパス
		/// </summary>
		public string FilePath { get; private set; }
		/// <summary>
		/// エンコードされた文字列
		/// </summary>
		public string EncodeString
		{
			get
			{
				// The three positions must match the setter below: run mode number, upload ID,
				// then file path, in plain CSV style on both sides.
				var csv = new CSV(3);
				csv[0] = ((int)this.RunMode).ToString();
				csv[1] = this.UploadID;
				csv[2] = this.FilePath;
				return csv.Plain;
			}
			private set
			{
				var csv = new CSV(value, CSV.StringStyle.Plain);

				this.RunMode = (RunModeCode)int.Parse(csv[0]);
				this.UploadID = csv[1];
				this.FilePath = csv[2];
			}
		}
		#endregion
	}
}
