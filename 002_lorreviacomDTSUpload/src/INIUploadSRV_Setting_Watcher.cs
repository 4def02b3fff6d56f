/*
 * Declares what lies behind one watcher's settings. Each INI key has a key-name constant, a
 * backing field, an update flag and a property whose setter raises the flag only when the new
 * value differs from the old one. Save and Updated read those flags, while the load and clear
 * routines fill the fields and reset the flags. Derived values are built from the stored ones: the
 * watch path from folder and mask, the owner ID from the owner code, and an upload folder inside
 * the watched folder that is created on first use. The paired status watcher is reached through an
 * instance built on demand with the same WatcherID.
 */
using lorrevia.com.Bridge.Common;
using lorrevia.com.DTS.Common;
using lorrevia.com.DTS.Json;

using System;
using System.Linq;
using System.Reflection;
using System.Text;
using System.IO;

namespace lorrevia.com.DTS.Upload
{
    /// <summary>
    /// INIファイル情報
    /// </summary>
    public partial class INIUploadSRV_Setting_Watcher
    {
        /// <summary>
        /// ファイル名
        /// </summary>
        public const string c_FileName = "DTSUploadSRV_Setting_{0}.ini";

        #region 情報

        /// <summary>
        /// INIFile
        /// </summary>
        private INIFile m_INIFile;

        #endregion

        /// <summary>
        /// INIFile
        /// </summary>
        public INIFile INIFile => m_INIFile;

        /// <summary>
        /// 更新されたか？
        /// </summary>
        public bool Updated
        {
            // True when at least one setter has changed a value since the last load or save, and
            // the checks stop at the first raised flag. A new setting needs its flag added here,
            // in the clear routine and in Save, or its edits will not be reported or written.
            get
            {
                if ( m_UpdatedFolderPath == true )
                {
                    return ( true );
                }
                if ( m_UpdatedFileMask == true )
                {
                    return ( true );
                }
                if ( m_UpdatedFileCleanType == true )
                {
                    return ( true );
                }
                if ( m_UpdatedWriteWatchSeconds == true )
                {
                    return ( true );
                }
                if ( m_UpdatedOwnerCD == true )
                {
                    return ( true );
                }
                if ( m_UpdatedDatasetID == true )
                {
                    return ( true );
                }
                if ( m_UpdatedDatasetCD == true )
                {
                    return ( true );
                }
                if ( m_UpdatedDatasetName == true )
                {
                    return ( true );
                }
                if ( m_UpdatedDatasetType == true )
                {
                    return ( true );
                }
                if ( m_UpdatedStorageType == true )
                {
                    return ( true );
                }
                if ( m_UpdatedEnable == true )
                {
                    return ( true );
                }
                if ( m_UpdatedNetworkBandwidthMbps == true )
                {
                    return ( true );
                }
                if ( m_UpdatedPieceSizeMB == true )
                {
                    return ( true );
                }
                if ( m_UpdatedWorkerThreadCount == true )
                {
                    return ( true );
                }
                if ( m_UpdatedCacheMemorySizeMB == true )
                {
                    return ( true );
                }
                if ( m_UpdatedTransferAcceleration == true )
                {
                    return ( true );
                }
                if ( m_UpdatedHttpTimeoutSeconds == true )
                {
                    return ( true );
                }

                return ( false );
            }
        }

        /// <summary>
        /// 監視ファイルを特定するためのWatcherID
        /// </summary>
        public string WatcherID { get; private set; }

        /// <summary>
        /// 監視パスを取得します。
        /// </summary>
        public string WatcherPath
        {
            get
            {
                // Builds the folder, then a separator, then the mask, adding the separator only
                // when the folder lacks a trailing one. On Windows, "D:\in" with "*.csv" and
                // "D:\in\" with "*.csv" both give "D:\in\*.csv". With the empty default folder,
                // the result is the separator followed by the mask, such as "\*.*".
                StringBuilder tSB = new StringBuilder( FolderPath );
                if ( !FolderPath.EndsWith( Path.DirectorySeparatorChar.ToString() ) )
                {
                    tSB.Append( Path.DirectorySeparatorChar );
                }
                tSB.Append( FileMask );
                return ( tSB.ToString() );
            }
        }

        /// <summary>
        /// 監視するフォルダのパス
        /// </summary>
        private const string c_FolderPath = "FolderPath";

        /// <summary>
        /// 監視するフォルダのパス
        /// </summary>
        private string m_FolderPath;

        /// <summary>
        /// 監視するフォルダのパス
        /// </summary>
        private bool m_UpdatedFolderPath;

        /// <summary>
        /// 監視するフォルダのパス
        /// </summary>
        public string FolderPath
        {
            get => m_FolderPath;
            set
            {
                // String == is an ordinal, case-sensitive comparison. Changing only the letter
                // case of the path still counts as an update, while assigning identical text does
                // not. The other string settings behave the same way.
                if ( m_FolderPath == value )
                {
                    return;
                }

                m_FolderPath = value;
                m_UpdatedFolderPath = true;
            }
        }

        /// <summary>
        /// 監視ファイル
        /// </summary>
        private const string c_FileMask = "FileMask";

        /// <summary>
        /// 監視ファイル
        /// </summary>
        private string m_FileMask;

        /// <summary>
        /// 監視するフォルダ内にアップロード用フォルダを作成して、
        /// そのフォルダ内での変更を監視します。
        /// </summary>
        private DirectoryInfo m_UploadFolderInfo;

        /// <summary>
        /// 監視ファイル
        /// </summary>
        private bool m_UpdatedFileMask;

        /// <summary>
        /// 監視するフォルダ内にアップロード用フォルダを作成して、
        /// そのフォルダ内での変更を監視します。
        /// </summary>
        public DirectoryInfo UploadFolderInfo
        {
            get
            {
                // Double-checked: the outer test skips the mutex once the folder is cached, and
                // the inner test stops a caller that waited on the mutex from building the folder
                // a second time.
                if ( m_UploadFolderInfo == null )
                {
                    // The mutex name comes from the declaring type, not from WatcherID, so every
                    // watcher instance uses the same name, and their first accesses run one at a
                    // time.
                    using ( new WaitMutex( $"{MethodBase.GetCurrentMethod().DeclaringType}.UploadFolder" ) )
                    {
                        if ( m_UploadFolderInfo == null )
                        {
                            // The subfolder name comes from the service-wide INIUploadSRV
                            // settings. With FolderPath "D:\in" and a name of "Upload", this is
                            // "D:\in\Upload".
                            DirectoryInfo tUploadFolderInfo = new DirectoryInfo( Path.Combine( FolderPath, INIUploadSRV.INIInstance.UploadFolderName ) );
                            // The folder is created on first access if missing, so reading this
                            // property can touch the file system; it is published only once it
                            // exists.
                            if ( !tUploadFolderInfo.Exists )
                            {
                                tUploadFolderInfo.Create();
                            }
                            // Once cached, this DirectoryInfo is kept even if FolderPath changes
                            // later, so the upload folder stays under the folder that was set at
                            // first access.
                            m_UploadFolderInfo = tUploadFolderInfo;
                        }
                    }
                }
                return ( m_UploadFolderInfo );
            }
        }

        /// <summary>
        /// 監視ファイル
        /// </summary>
        public string FileMask
        {
            get => m_FileMask;
            set
            {
                if ( m_FileMask == value )
                {
                    return;
                }

                m_FileMask = value;
                m_UpdatedFileMask = true;
            }
        }


        /// <summary>
        /// ファイルのクリーン方法
        /// </summary>
        private const string c_FileCleanType = "FileCleanType";

        /// <summary>
        /// ファイルのクリーン方法
        /// </summary>
        private FileCleanTypeCode m_FileCleanType;

        /// <summary>
        /// ファイルのクリーン方法
        /// </summary>
        private bool m_UpdatedFileCleanType;

        /// <summary>
        /// ファイルのクリーン方法
        /// </summary>
        public FileCleanTypeCode FileCleanType
        {
            get => m_FileCleanType;
            set
            {
                if ( m_FileCleanType == value )
                {
                    return;
                }

                m_FileCleanType = value;
                m_UpdatedFileCleanType = true;
            }
        }

        /// <summary>
        /// Writeを監視する秒数
        /// </summary>
        private const string c_WriteWatchSeconds = "WriteWatchSeconds";

        /// <summary>
        /// Writeを監視する秒数
        /// </summary>
        private int m_WriteWatchSeconds;

        /// <summary>
        /// Writeを監視する秒数
        /// </summary>
        private bool m_UpdatedWriteWatchSeconds;

        /// <summary>
        /// Writeを監視する秒数
        /// </summary>
        public int WriteWatchSeconds
        {
            get => m_WriteWatchSeconds;
            set
            {
                // No range is enforced, so zero or negative seconds are stored and saved as given.
                if ( m_WriteWatchSeconds == value )
                {
                    return;
                }

                m_WriteWatchSeconds = value;
                m_UpdatedWriteWatchSeconds = true;
            }
        }

        /// <summary>
        /// オーナーID
        /// </summary>
        public string OwnerID => Code_OwnerCD.GetID( OwnerCD );

        /// <summary>
        /// オーナーCD
        /// </summary>
        private const string c_OwnerCD = "OwnerCD";

        /// <summary>
        /// オーナーCD
        /// </summary>
        private string m_OwnerCD;

        /// <summary>
        /// オーナーCD
        /// </summary>
        private bool m_UpdatedOwnerCD;

        /// <summary>
        /// オーナーCD
        /// </summary>
        public string OwnerCD
        {
            get => m_OwnerCD;
            set
            {
                if ( m_OwnerCD == value )
                {
                    return;
                }

                // OwnerID is derived from this code on every read, so changing the code changes
                // OwnerID without any flag or key of its own.
                m_OwnerCD = value;
                m_UpdatedOwnerCD = true;
            }
        }

        /// <summary>
        /// データセットID
        /// </summary>
        private const string c_DatasetID = "DatasetID";

        /// <summary>
        /// データセットID
        /// </summary>
        private string m_DatasetID;

        /// <summary>
        /// データセットID
        /// </summary>
        private bool m_UpdatedDatasetID;

        /// <summary>
        /// データセットID
        /// </summary>
        public string DatasetID
        {
            get => m_DatasetID;
            set
            {
                if ( m_DatasetID == value )
                {
                    return;
                }

                m_DatasetID = value;
                m_UpdatedDatasetID = true;
            }
        }

        /// <summary>
        /// データセットcd
        /// </summary>
        private const string c_DatasetCD = "DatasetCD";

        /// <summary>
        /// データセットcd
        /// </summary>
        private string m_DatasetCD;

        /// <summary>
        /// データセットcd
        /// </summary>
        private bool m_UpdatedDatasetCD;

        /// <summary>
        /// データセットcd
        /// </summary>
        public string DatasetCD
        {
            get => m_DatasetCD;
            set
            {
                if ( m_DatasetCD == value )
                {
                    return;
                }

                m_DatasetCD = value;
                m_UpdatedDatasetCD = true;
            }
        }

        /// <summary>
        /// データセット名
        /// </summary>
        private const string c_DatasetName = "DatasetName";

        /// <summary>
        /// データセット名
        /// </summary>
        private string m_DatasetName;

        /// <summary>
        /// データセット名
        /// </summary>
        private bool m_UpdatedDatasetName;

        /// <summary>
        /// データセット名
        /// </summary>
        public string DatasetName
        {
            get => m_DatasetName;
            set
            {
                if ( m_DatasetName == value )
                {
                    return;
                }

                m_DatasetName = value;
                m_UpdatedDatasetName = true;
            }
        }

        /// <summary>
        /// データセットの種類
        /// </summary>
        private const string c_DatasetType = "DatasetType";

        /// <summary>
        /// データセットの種類
        /// </summary>
        private DatasetTypeCode m_DatasetType;

        /// <summary>
        /// データセットの種類
        /// </summary>
        private bool m_UpdatedDatasetType;

        /// <summary>
        /// データセットの種類
        /// </summary>
        public DatasetTypeCode DatasetType
        {
            get => m_DatasetType;
            set
            {
                if ( m_DatasetType == value )
                {
                    return;
                }

                m_DatasetType = value;
                m_UpdatedDatasetType = true;
            }
        }


        /// <summary>
        /// 保管の種類
        /// </summary>
        private const string c_StorageType = "StorageType";

        /// <summary>
        /// 保管の種類
        /// </summary>
        private int? m_StorageType_Int;

        /// <summary>
        /// 保管の種類
        /// </summary>
        private bool m_UpdatedStorageType;

        /// <summary>
        /// 保管の種類
        /// </summary>
        public StorageTypeCode? StorageType
        {
            get
            {
                // The stored int? is what gets loaded and saved. A field without a value reads as
                // null, and any other number is cast to the enum without a range check.
                if ( !m_StorageType_Int.HasValue )
                {
                    return ( null );
                }
                return ( (StorageTypeCode)m_StorageType_Int.Value );
            }
            set
            {
                // The enum is converted to int? before comparing, so the test matches what is
                // stored. Setting null when the field is already null, or setting the same code
                // twice, leaves the flag down.
                int? tVal = ( value != null ) ? (int?)(int)value.Value : null;
                if ( m_StorageType_Int != tVal )
                {
                    m_StorageType_Int = tVal;
                    m_UpdatedStorageType = true;
                }
            }
        }


        /// <summary>
        /// 監視するか
        /// </summary>
        private const string c_Enable = "Enable";

        /// <summary>
        /// 監視するか
        /// </summary>
        private bool m_Enable;

        /// <summary>
        /// 監視するか
        /// </summary>
        private bool m_UpdatedEnable;

        /// <summary>
        /// 監視するか
        /// </summary>
        public bool Enable
        {
            get => m_Enable;
            set
            {
                if ( m_Enable == value )
                {
                    return;
                }

                m_Enable = value;
                m_UpdatedEnable = true;
            }
        }

        /// <summary>
        /// 指定したパフォーマンスのネットワーク帯域
        /// </summary>
        private const string c_NetworkBandwidthMbps = "NetworkBandwidthMbps";

        /// <summary>
        /// 指定したパフォーマンスのネットワーク帯域
        /// </summary>
        private int? m_NetworkBandwidthMbps;

        /// <summary>
        /// 指定したパフォーマンスのネットワーク帯域 を更新したか？
        /// </summary>
        private bool m_UpdatedNetworkBandwidthMbps;

        /// <summary>
        /// 指定したパフォーマンスのネットワーク帯域
        /// </summary>
        public int? NetworkBandwidthMbps
        {
            get => m_NetworkBandwidthMbps;
            set
            {
                // Nullable == is true when both sides are null, so null to null is no change. Null
                // to 5, or 5 to null, raises the flag, and Save then writes the new state through
                // the nullable setter.
                if ( m_NetworkBandwidthMbps == value )
                {
                    return;
                }

                m_NetworkBandwidthMbps = value;
                m_UpdatedNetworkBandwidthMbps = true;
            }
        }


        /// <summary>
        /// 分割ファイルサイズ
        /// </summary>
        private const string c_PieceSizeMB = "PieceSizeMB";

        /// <summary>
        /// 分割ファイルサイズ
        /// </summary>
        private int? m_PieceSizeMB;

        /// <summary>
        /// 分割ファイルサイズ を更新したか？
        /// </summary>
        private bool m_UpdatedPieceSizeMB;

        /// <summary>
        /// 分割ファイルサイズ
        /// </summary>
        public int? PieceSizeMB
        {
            get => m_PieceSizeMB;
            set
            {
                if ( m_PieceSizeMB == value )
                {
                    return;
                }

                m_PieceSizeMB = value;
                m_UpdatedPieceSizeMB = true;
            }
        }

        /// <summary>
        /// アップロード処理 スレッド数
        /// </summary>
        private const string c_WorkerThreadCount = "WorkerThreadCount";

        /// <summary>
        /// アップロード処理 スレッド数
        /// </summary>
        private int? m_WorkerThreadCount;

        /// <summary>
        /// アップロード処理 スレッド数 を更新したか？
        /// </summary>
        private bool m_UpdatedWorkerThreadCount;

        /// <summary>
        /// アップロード処理 スレッド数
        /// </summary>
        public int? WorkerThreadCount
        {
            get => m_WorkerThreadCount;
            set
            {
                if ( m_WorkerThreadCount == value )
                {
                    return;
                }

                m_WorkerThreadCount = value;
                m_UpdatedWorkerThreadCount = true;
            }
        }

        /// <summary>
        /// アップロード処理 ファイルキャッシュバッファサイズ(MB)
        /// </summary>
        private const string c_CacheMemorySizeMB = "CacheMemorySizeMB";

        /// <summary>
        /// アップロード処理 ファイルキャッシュバッファサイズ(MB)
        /// </summary>
        private int? m_CacheMemorySizeMB;

        /// <summary>
        /// アップロード処理 ファイルキャッシュバッファサイズ(MB) を更新したか？
        /// </summary>
        private bool m_UpdatedCacheMemorySizeMB;

        /// <summary>
        /// アップロード処理 ファイルキャッシュバッファサイズ(MB)
        /// </summary>
        public int? CacheMemorySizeMB
        {
            get => m_CacheMemorySizeMB;
            set
            {
                if ( m_CacheMemorySizeMB == value )
                {
                    return;
                }

                m_CacheMemorySizeMB = value;
                m_UpdatedCacheMemorySizeMB = true;
            }
        }

        /// <summary>
        /// 転送の加速を指定するか
        /// </summary>
        private const string c_TransferAcceleration = "TransferAcceleration";

        /// <summary>
        /// 転送の加速を指定するか
        /// </summary>
        private bool m_TransferAcceleration;

        /// <summary>
        /// 転送の加速を指定するか
        /// </summary>
        private bool m_UpdatedTransferAcceleration;

        /// <summary>
        /// 転送の加速を指定するか
        /// </summary>
        public bool TransferAcceleration
        {
            get => m_TransferAcceleration;
            set
            {
                if ( m_TransferAcceleration == value )
                {
                    return;
                }

                m_TransferAcceleration = value;
                m_UpdatedTransferAcceleration = true;
            }
        }

        /// <summary>
        /// HTTPタイムアウト値（秒）
        /// </summary>
        private const string c_HttpTimeoutSeconds = "HttpTimeoutSeconds";

        /// <summary>
        /// HTTPタイムアウト値（秒）
        /// </summary>
        private int m_HttpTimeoutSeconds;

        /// <summary>
        /// HTTPタイムアウト値（秒） を更新したか？
        /// </summary>
        private bool m_UpdatedHttpTimeoutSeconds;

        /// <summary>
        /// HTTPタイムアウト値（秒）
        /// </summary>
        public int HttpTimeoutSeconds
        {
            get => m_HttpTimeoutSeconds;
            set
            {
                // The loaded value may be the service-wide default. Assigning that same number
                // raises no flag, so it is not written into this watcher's file.
                if ( m_HttpTimeoutSeconds == value )
                {
                    return;
                }

                m_HttpTimeoutSeconds = value;
                m_UpdatedHttpTimeoutSeconds = true;
            }
        }

        /// <summary>
        /// Upload監視状態INIファイル情報
        /// </summary>
        private INIUploadSRV_Status_Watcher m_INIUploadSRV_Status_Watcher;

        /// <summary>
        /// Upload監視状態INIファイル情報
        /// </summary>
        public INIUploadSRV_Status_Watcher INIUploadSRV_Status_Watcher
        {
            get
            {
                // Built on first read with this WatcherID, so it opens the status file named from
                // that ID, and reused afterwards. Constructing it reads that file.
                if ( m_INIUploadSRV_Status_Watcher == null )
                {
                    m_INIUploadSRV_Status_Watcher = new INIUploadSRV_Status_Watcher( WatcherID );
                }
                return ( m_INIUploadSRV_Status_Watcher );
            }
        }
    }
}
