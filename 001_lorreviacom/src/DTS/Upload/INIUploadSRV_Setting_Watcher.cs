/*
 * Keeps one upload watcher's settings in memory and persists them to a per-watcher INI file named
 * from the watcher ID. Construction opens the file and loads every key into a field, each with its
 * own default. Each setter raises a change flag only when the value really differs, and Updated
 * reports whether any flag is up. Save writes back only the flagged keys and then clears all
 * flags, while Refresh reloads everything from disk. The class also builds the upload subfolder,
 * gives lazy access to the status file for the same ID, bundles transfer tuning values into a
 * SpecifiedInfo, deletes both INI files on Remove and orders watchers for comparison.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.Serialization.Json;
using System.Net.Http;
using System.Net.Http.Headers;
using System.IO;
using lorrevia.com.Bridge.Common;
using lorrevia.com.DTS.Json;

namespace lorrevia.com.DTS.Upload
{
	/// <summary>
	/// アップロード監視窓設定 INI の情報
	/// </summary>
	public class INIUploadSRV_Setting_Watcher
	{
		/// <summary>
		/// Properties read from and Save writes to this same INIFile, but values changed through it
		/// directly do not reach the cached fields or the change flags.
		/// </summary>
		public INIFile INIFile { get { return m_INIFile; } }
		private INIFile m_INIFile;
		#region 構築

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public INIUploadSRV_Setting_Watcher()
			: this(lorrevia.com.Bridge.Common.GUID.GetGUID())
		{
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="inWatcherID">監視窓ID</param>
		public INIUploadSRV_Setting_Watcher(string inWatcherID)
		{
			// The parameterless constructor passes a fresh GUID here, so each new watcher gets its
			// own file name.
			WatcherID = inWatcherID;
			// The file name is c_FileName with the ID filled in, e.g. ID "w1" gives
			// DTSUploadSRV_Setting_w1.ini in the DTS INI folder; the status object for the same ID
			// uses a different name pattern in the same folder.
			m_INIFile = new INIFile(Common.DTSEnvironments.Instance.INIFolderInfo.FullName, string.Format(c_FileName, WatcherID), false, false);
			doLoad();
		}
		/// <summary>
		/// ファイル設定読み込み
		/// </summary>
		private void doLoad()
		{
			// Each key is read with the value passed as its default, e.g. FileMask gets "*.*",
			// WriteWatchSeconds gets 90 and FileCleanType gets Backup.
			m_FolderPath = m_INIFile[c_FolderPath].GetStringSingleValue(string.Empty);
			m_FileMask = m_INIFile[c_FileMask].GetStringSingleValue("*.*");
			m_FileCleanType = (FileCleanTypeCode)m_INIFile[c_FileCleanType].GetIntSingleValue((int)FileCleanTypeCode.Backup);
			m_WriteWatchSeconds = m_INIFile[c_WriteWatchSeconds].GetIntSingleValue(90);
			m_OwnerCD = m_INIFile[c_OwnerCD].GetStringSingleValue(string.Empty);
			m_DatasetID = m_INIFile[c_DatasetID].GetStringSingleValue(string.Empty);
			m_DatasetCD = m_INIFile[c_DatasetCD].GetStringSingleValue(string.Empty);
			m_DatasetName = m_INIFile[c_DatasetName].GetStringSingleValue(string.Empty);
			m_DatasetType = (DatasetTypeCode)m_INIFile[c_DatasetType].GetIntSingleValue((int)DatasetTypeCode.Private);
			// StorageType and the four tuning sizes are read as nullable ints with no default
			// argument, so they can stay null and are passed on that way through SpecifiedInfo.
			m_StorageType_Int = m_INIFile[c_StorageType].GetIntSingleValue_Nullable();
			m_Enable = m_INIFile[c_Enable].GetBoolSingleValue(true);
			m_NetworkBandwidthMbps = m_INIFile[c_NetworkBandwidthMbps].GetIntSingleValue_Nullable();
			m_PieceSizeMB = m_INIFile[c_PieceSizeMB].GetIntSingleValue_Nullable();
			m_WorkerThreadCount = m_INIFile[c_WorkerThreadCount].GetIntSingleValue_Nullable();
			m_CacheMemorySizeMB = m_INIFile[c_CacheMemorySizeMB].GetIntSingleValue_Nullable();
			m_TransferAcceleration = m_INIFile[c_TransferAcceleration].GetBoolSingleValue(false);
			// The timeout default is the service-wide INIUploadSRV value as read at load time, so
			// a watcher file without this key follows that setting.
			m_HttpTimeoutSeconds = m_INIFile[c_HttpTimeoutSeconds].GetIntSingleValue(INIUploadSRV.INIInstance.HttpTimeoutSeconds);

			// Every load resets the flags, so after construction or Refresh Updated is false and
			// nothing just read counts as a change for Save.
			doClearUpdate();
		}
		/// <summary>
		/// 更新を忘れる
		/// </summary>
		private void doClearUpdate()
		{
			m_UpdatedFolderPath = false;
			m_UpdatedFileMask = false;
			m_UpdatedFileCleanType = false;
			m_UpdatedWriteWatchSeconds = false;
			m_UpdatedOwnerCD = false;
			m_UpdatedDatasetID = false;
			m_UpdatedDatasetCD = false;
			m_UpdatedDatasetName = false;
			m_UpdatedDatasetType = false;
			m_UpdatedStorageType = false;
			m_UpdatedEnable = false;
			m_UpdatedNetworkBandwidthMbps = false;
			m_UpdatedPieceSizeMB = false;
			m_UpdatedWorkerThreadCount = false;
			m_UpdatedCacheMemorySizeMB = false;
			m_UpdatedTransferAcceleration = false;
			m_UpdatedHttpTimeoutSeconds = false;

		}
		/// <summary>
		/// 更新があるか
		/// </summary>
		public bool Updated
		{
			get
			{
				// Flags are not compared with the file: setting A to B and then back to A leaves
				// the flag up, because the second assignment also differs from the current value.
				if(m_UpdatedFolderPath == true) { return true; }
				if(m_UpdatedFileMask == true) { return true; }
				if(m_UpdatedFileCleanType == true) { return true; }
				if(m_UpdatedWriteWatchSeconds == true) { return true; }
				if(m_UpdatedOwnerCD == true) { return true; }
				if(m_UpdatedDatasetID == true) { return true; }
				if(m_UpdatedDatasetCD == true) { return true; }
				if(m_UpdatedDatasetName == true) { return true; }
				if(m_UpdatedDatasetType == true) { return true; }
				if(m_UpdatedStorageType == true) { return true; }
				if(m_UpdatedEnable == true) { return true; }
				if(m_UpdatedNetworkBandwidthMbps == true) { return true; }
				if(m_UpdatedPieceSizeMB == true) { return true; }
				if(m_UpdatedWorkerThreadCount == true) { return true; }
				if(m_UpdatedCacheMemorySizeMB == true) { return true; }
				if(m_UpdatedTransferAcceleration == true) { return true; }
				if(m_UpdatedHttpTimeoutSeconds == true) { return true; }
				return false;
			}
		}
		/// <summary>
		/// 更新
		/// </summary>
		/// <returns>更新があればtrue</returns>
		public bool Refresh()
		{
			// If the INIFile reports no refresh, the fields are left alone and false is returned;
			// otherwise doLoad overwrites every field and clears all flags, which drops any
			// property changes not yet saved.
			if(m_INIFile.Refresh() == false) { return false; }
			doLoad();

			return true;
		}
		/// <summary>
		/// 上書き保存
		/// </summary>
		public void Save()
		{
			// Only flagged keys are written, so a value that merely came from a default at load
			// (such as FileMask "*.*") is not written unless it was assigned a different value.
			if(m_UpdatedFolderPath == true) { m_INIFile[c_FolderPath].SetStringSingleValue(m_FolderPath); }
			if(m_UpdatedFileMask == true) { m_INIFile[c_FileMask].SetStringSingleValue(m_FileMask); }
			if(m_UpdatedFileCleanType == true) { m_INIFile[c_FileCleanType].SetIntSingleValue((int)m_FileCleanType); }
			if(m_UpdatedWriteWatchSeconds == true) { m_INIFile[c_WriteWatchSeconds].SetIntSingleValue(m_WriteWatchSeconds); }
			if(m_UpdatedOwnerCD == true) { m_INIFile[c_OwnerCD].SetStringSingleValue(m_OwnerCD); }
			if(m_UpdatedDatasetID == true) { m_INIFile[c_DatasetID].SetStringSingleValue(m_DatasetID); }
			if(m_UpdatedDatasetCD == true) { m_INIFile[c_DatasetCD].SetStringSingleValue(m_DatasetCD); }
			if(m_UpdatedDatasetName == true) { m_INIFile[c_DatasetName].SetStringSingleValue(m_DatasetName); }
			if(m_UpdatedDatasetType == true) { m_INIFile[c_DatasetType].SetIntSingleValue((int)m_DatasetType); }
			if(m_UpdatedStorageType == true) { m_INIFile[c_StorageType].SetIntSingleValue_Nullable(m_StorageType_Int); }
			if(m_UpdatedEnable == true) { m_INIFile[c_Enable].SetBoolSingleValue(m_Enable); }
			if(m_UpdatedNetworkBandwidthMbps == true) { m_INIFile[c_NetworkBandwidthMbps].SetIntSingleValue_Nullable(m_NetworkBandwidthMbps); }
			if(m_UpdatedPieceSizeMB == true) { m_INIFile[c_PieceSizeMB].SetIntSingleValue_Nullable(m_PieceSizeMB); }
			if(m_UpdatedWorkerThreadCount == true) { m_INIFile[c_WorkerThreadCount].SetIntSingleValue_Nullable(m_WorkerThreadCount); }
			if(m_UpdatedCacheMemorySizeMB == true) { m_INIFile[c_CacheMemorySizeMB].SetIntSingleValue_Nullable(m_CacheMemorySizeMB); }
			if(m_UpdatedTransferAcceleration == true) { m_INIFile[c_TransferAcceleration].SetBoolSingleValue(m_TransferAcceleration); }
			if(m_UpdatedHttpTimeoutSeconds == true) { m_INIFile[c_HttpTimeoutSeconds].SetIntSingleValue(m_HttpTimeoutSeconds); }
			// The INIFile is saved even when no flag was set; flags are cleared only after this
			// call returns, so if it throws they stay up and a later Save writes the same keys
			// again.
			m_INIFile.Save("DTS");
			doClearUpdate();
		}
		/// <summary>
		/// IniFile名
		/// </summary>
		public const string c_FileName = "DTSUploadSRV_Setting_{0}.ini";

		#region 属性

		public string WatcherID { get; private set; }
		public string WatcherPath
		{
			get
			{
				// Joins folder and mask with exactly one separator, e.g. "C:\in" or "C:\in\" with
				// "*.csv" both give "C:\in\*.csv" on Windows.
				StringBuilder sb = new StringBuilder(FolderPath);
				if(FolderPath.EndsWith(Path.DirectorySeparatorChar.ToString()) == false) { sb.Append(Path.DirectorySeparatorChar); }
				sb.Append(FileMask);
				return sb.ToString();
			}
		}

		/// <summary>
		/// アップロード対象 親フォルダ
		/// </summary>
		public string FolderPath
		{
			get { return m_FolderPath; }
			set
			{
				// An equal value returns early so the flag means a real change; == on strings is
				// case-sensitive, so "C:\In" replacing "C:\in" still counts. The other
				// non-nullable setters below follow the same pattern.
				if(m_FolderPath == value) { return; }
				m_FolderPath = value;
				m_UpdatedFolderPath = true;
			}
		}
		private const string c_FolderPath = "FolderPath";
		private string m_FolderPath;
		private bool m_UpdatedFolderPath;

		private DirectoryInfo m_UploadFolderInfo;
		public DirectoryInfo UploadFolderInfo
		{
			get
			{
				// Built on first read from the configured upload folder name inside FolderPath and
				// then cached, so changing FolderPath afterwards does not change the folder
				// returned here.
				if(m_UploadFolderInfo == null)
				{
					using(new WaitMutex("lorrevia.com.DTS.Upload.INIUploadSRV_Setting_Watcher.UploadFolder"))
					{
						// The check is repeated inside the WaitMutex block so that a caller who
						// waited while another filled the field reuses that DirectoryInfo instead
						// of building a second one.
						if(m_UploadFolderInfo == null)
						{
							DirectoryInfo uploadFolderInfo = new DirectoryInfo(Path.Combine(FolderPath, INIUploadSRV.INIInstance.UploadFolderName));
							// Getting this property creates the folder on disk when it does not
							// exist; the field is set only once the folder is there.
							if(uploadFolderInfo.Exists == false) { uploadFolderInfo.Create(); }
							m_UploadFolderInfo = uploadFolderInfo;
						}
					}
				}
				return m_UploadFolderInfo;
			}
		}
		/// <summary>
		/// アップロード対象 ファイルの検索条件
		/// </summary>
		public string FileMask
		{
			get { return m_FileMask; }
			set
			{
				if(m_FileMask == value) { return; }
				m_FileMask = value;
				m_UpdatedFileMask = true;
			}
		}
		private const string c_FileMask = "FileMask";
		private string m_FileMask;
		private bool m_UpdatedFileMask;
		/// <summary>
		/// アップロード完了後の処理
		/// </summary>
		public FileCleanTypeCode FileCleanType
		{
			get { return m_FileCleanType; }
			set
			{
				if(m_FileCleanType == value) { return; }
				m_FileCleanType = value;
				m_UpdatedFileCleanType = true;
			}
		}
		private const string c_FileCleanType = "FileCleanType";
		private FileCleanTypeCode m_FileCleanType;
		private bool m_UpdatedFileCleanType;
		/// <summary>
		/// ファイルの書き込み完了待ち時間
		/// </summary>
		public int WriteWatchSeconds
		{
			get { return m_WriteWatchSeconds; }
			set
			{
				if(m_WriteWatchSeconds == value) { return; }
				m_WriteWatchSeconds = value;
				m_UpdatedWriteWatchSeconds = true;
			}
		}
		private const string c_WriteWatchSeconds = "WriteWatchSeconds";
		private int m_WriteWatchSeconds;
		private bool m_UpdatedWriteWatchSeconds;
		/// <summary>
		/// DTSアップロードの場合、データセットのオーナー/ID
		/// </summary>
		public string OwnerID { get { return Code_OwnerCD.GetID(OwnerCD); } }
		/// <summary>
		/// DTSアップロードの場合、データセットのオーナー/CD
		/// </summary>
		public string OwnerCD
		{
			get { return m_OwnerCD; }
			set
			{
				if(m_OwnerCD == value) { return; }
				m_OwnerCD = value;
				m_UpdatedOwnerCD = true;
			}
		}
		private const string c_OwnerCD = "OwnerCD";
		private string m_OwnerCD;
		private bool m_UpdatedOwnerCD;
		/// <summary>
		/// DTSアップロードの場合、データセットのID
		/// </summary>
		public string DatasetID
		{
			get { return m_DatasetID; }
			set
			{
				if(m_DatasetID == value) { return; }
				m_DatasetID = value;
				m_UpdatedDatasetID = true;
			}
		}
		private const string c_DatasetID = "DatasetID";
		private string m_DatasetID;
		private bool m_UpdatedDatasetID;
		/// <summary>
		/// DTSアップロードの場合、データセットのコード
		/// </summary>
		public string DatasetCD
		{
			get { return m_DatasetCD; }
			set
			{
				if(m_DatasetCD == value) { return; }
				m_DatasetCD = value;
				m_UpdatedDatasetCD = true;
			}
		}
		private const string c_DatasetCD = "DatasetCD";
		private string m_DatasetCD;
		private bool m_UpdatedDatasetCD;
		/// <summary>
		/// DTSアップロードの場合、データセットの名称
		/// </summary>
		public string DatasetName
		{
			get { return m_DatasetName; }
			set
			{
				if(m_DatasetName == value) { return; }
				m_DatasetName = value;
				m_UpdatedDatasetName = true;
			}
		}
		private const string c_DatasetName = "DatasetName";
		private string m_DatasetName;
		private bool m_UpdatedDatasetName;
		/// <summary>
		/// DTSアップロードの場合、データセットの種類
		/// </summary>
		public DatasetTypeCode DatasetType
		{
			get { return m_DatasetType; }
			set
			{
				if(m_DatasetType == value) { return; }
				m_DatasetType = value;
				m_UpdatedDatasetType = true;
			}
		}
		private const string c_DatasetType = "DatasetType";
		private DatasetTypeCode m_DatasetType;
		private bool m_UpdatedDatasetType;
		/// <summary>
		/// DTSアップロードの場合、データセットのストレージ
		/// </summary>
		public StorageTypeCode? StorageType
		{
			// The storage code is kept as int? so it can be saved with the nullable int writer;
			// reads turn it back into StorageTypeCode, or null when no code is stored.
			get { return m_StorageType_Int.HasValue ? (StorageTypeCode)m_StorageType_Int.Value : (Nullable<StorageTypeCode>)null; }
			set
			{
				// The new value is turned into int? first; the checks below skip null-to-null and
				// equal codes, so only null to a code, a code to null, or one code to another sets
				// the flag.
				int? code = value.HasValue ? (int)value.Value : (int?)null;
				if(m_StorageType_Int == null && code == null) { return; }
				if(m_StorageType_Int != null && code != null)
				{
					if(m_StorageType_Int == code) { return; }
				}
				m_StorageType_Int = code;
				m_UpdatedStorageType = true;
			}
		}
		private const string c_StorageType = "StorageType";
		private Nullable<int> m_StorageType_Int;
		private bool m_UpdatedStorageType;
		/// <summary>
		/// DTSアップロードの場合、データセットが使用可能かどうか
		/// </summary>
		public bool Enable
		{
			get { return m_Enable; }
			set
			{
				if(m_Enable == value) { return; }
				m_Enable = value;
				m_UpdatedEnable = true;
			}
		}
		private const string c_Enable = "Enable";
		private bool m_Enable;
		private bool m_UpdatedEnable;
		public int? NetworkBandwidthMbps
		{
			get { return m_NetworkBandwidthMbps; }
			set
			{
				// Null counts as a value of its own: null to 100 or 100 to null sets the flag,
				// while 100 to 100 or null to null does not. PieceSizeMB, WorkerThreadCount and
				// CacheMemorySizeMB use the same rule.
				if(m_NetworkBandwidthMbps == null && value == null) { return; }
				if(m_NetworkBandwidthMbps != null && value != null)
				{
					if(m_NetworkBandwidthMbps == value) { return; }
				}
				m_NetworkBandwidthMbps = value;
				m_UpdatedNetworkBandwidthMbps = true;
			}
		}
		private const string c_NetworkBandwidthMbps = "NetworkBandwidthMbps";
		private Nullable<int> m_NetworkBandwidthMbps;
		private bool m_UpdatedNetworkBandwidthMbps;
		public int? PieceSizeMB
		{
			get { return m_PieceSizeMB; }
			set
			{
				if(m_PieceSizeMB == null && value == null) { return; }
				if(m_PieceSizeMB != null && value != null)
				{
					if(m_PieceSizeMB == value) { return; }
				}
				m_PieceSizeMB = value;
				m_UpdatedPieceSizeMB = true;
			}
		}
		private const string c_PieceSizeMB = "PieceSizeMB";
		private Nullable<int> m_PieceSizeMB;
		private bool m_UpdatedPieceSizeMB;
		public int? WorkerThreadCount
		{
			get { return m_WorkerThreadCount; }
			set
			{
				if(m_WorkerThreadCount == null && value == null) { return; }
				if(m_WorkerThreadCount != null && value != null)
				{
					if(m_WorkerThreadCount == value) { return; }
				}
				m_WorkerThreadCount = value;
				m_UpdatedWorkerThreadCount = true;
			}
		}
		private const string c_WorkerThreadCount = "WorkerThreadCount";
		private Nullable<int> m_WorkerThreadCount;
		private bool m_UpdatedWorkerThreadCount;
		public int? CacheMemorySizeMB
		{
			get { return m_CacheMemorySizeMB; }
			set
			{
				if(m_CacheMemorySizeMB == null && value == null) { return; }
				if(m_CacheMemorySizeMB != null && value != null)
				{
					if(m_CacheMemorySizeMB == value) { return; }
				}
				m_CacheMemorySizeMB = value;
				m_UpdatedCacheMemorySizeMB = true;
			}
		}
		private const string c_CacheMemorySizeMB = "CacheMemorySizeMB";
		private Nullable<int> m_CacheMemorySizeMB;
		private bool m_UpdatedCacheMemorySizeMB;
		public bool TransferAcceleration
		{
			get { return m_TransferAcceleration; }
			set
			{
				if(m_TransferAcceleration == value) { return; }
				m_TransferAcceleration = value;
				m_UpdatedTransferAcceleration = true;
			}
		}
		private const string c_TransferAcceleration = "TransferAcceleration";
		private bool m_TransferAcceleration;
		private bool m_UpdatedTransferAcceleration;
		public int HttpTimeoutSeconds
		{
			get { return m_HttpTimeoutSeconds; }
			set
			{
				if(m_HttpTimeoutSeconds == value) { return; }
				m_HttpTimeoutSeconds = value;
				m_UpdatedHttpTimeoutSeconds = true;
			}
		}
		private const string c_HttpTimeoutSeconds = "HttpTimeoutSeconds";
		private int m_HttpTimeoutSeconds;
		private bool m_UpdatedHttpTimeoutSeconds;

		/// <summary>
		/// 関連Status
		/// </summary>
		public INIUploadSRV_Status_Watcher INIUploadSRV_Status_Watcher
		{
			get
			{
				// Created on first read for the same WatcherID and then kept; it opens the status
				// INI on its own, and its own setting property builds a new settings object rather
				// than returning this one.
				if(m_INIUploadSRV_Status_Watcher == null)
				{
					m_INIUploadSRV_Status_Watcher = new INIUploadSRV_Status_Watcher(WatcherID);
				}
				return m_INIUploadSRV_Status_Watcher;
			}
		}
		private INIUploadSRV_Status_Watcher m_INIUploadSRV_Status_Watcher;

		#endregion

		/// <summary>
		/// 指定情報
		/// </summary>
		public Common.SpecifiedInfo SpecifiedInfo
		{
			get
			{
				// A new object is built on each read from the current values, unsaved changes
				// included; the arguments follow the SpecifiedInfo constructor order, with
				// PieceSizeMB fourth, not in the order the properties are declared.
				return new Common.SpecifiedInfo(NetworkBandwidthMbps,
				                                WorkerThreadCount,
				                                CacheMemorySizeMB,
				                                PieceSizeMB,
				                                TransferAcceleration,
				                                HttpTimeoutSeconds);
			}
		}

		/// <summary>
		/// 監視エントリーを削除
		/// </summary>
		public void Remove()
		{
			// The path is rebuilt exactly as in the constructor, so the deleted file is the one
			// this object loaded; the in-memory values stay as they are.
			string filePath = Path.Combine(Common.DTSEnvironments.Instance.INIFolderInfo.FullName, string.Format(c_FileName, this.WatcherID));
			if(File.Exists(filePath) == true) { File.Delete(filePath); }
			// Reading the property first creates the status object if needed, which opens its INI
			// before that file is deleted.
			this.INIUploadSRV_Status_Watcher.Remove();
		}

		#endregion

		#region 比較用
		/// <summary>
		/// 比較
		/// </summary>
		public static int Compare(INIUploadSRV_Setting_Watcher inX, INIUploadSRV_Setting_Watcher inY)
		{
			// Watchers sort case-insensitively by WatcherPath, then OwnerCD, then DatasetCD; two
			// watchers that match on all three compare as 0 even when their IDs or other settings
			// differ.
			int value = string.Compare(inX.WatcherPath, inY.WatcherPath, true);
			if(value != 0) { return value; }

			value = string.Compare(inX.OwnerCD, inY.OwnerCD, true);
			if(value != 0) { return value; }

			value = string.Compare(inX.DatasetCD, inY.DatasetCD, true);
			if(value != 0) { return value; }

			return 0;
		}
		#endregion
	}
}
