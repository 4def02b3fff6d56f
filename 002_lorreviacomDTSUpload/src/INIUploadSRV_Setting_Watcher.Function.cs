/*
 * Loads one watcher's settings from its own INI file into fields, tracks which settings a caller
 * changes, and writes back only those settings on Save. Construction reads the file at once.
 * Refresh reloads it only when the INIFile reports a change, and each load clears all change
 * flags. SpecifiedInfo bundles the transfer-tuning values for upload code. Remove deletes this
 * settings file together with the paired status file, and Compare gives a sort order over watchers
 * by path, owner and dataset.
 */
using lorrevia.com.Bridge.Common;
using lorrevia.com.DTS.Json;

using System;
using System.Collections.Generic;
using System.IO;
using lorrevia.com.DTS.Common;

namespace lorrevia.com.DTS.Upload
{
    public partial class INIUploadSRV_Setting_Watcher
    {
        #region 構築
        /// <summary>
        /// 無引数のコンストラクタです。
        /// </summary>
        public INIUploadSRV_Setting_Watcher() : this( GUID.GetGUID() )
        {
        }
        /// <summary>
        /// 監視するユニーク文字列を指定して、
        /// コンストラクタです。
        /// </summary>
        /// <param name="inWatcherID">監視するユニーク文字列</param>
        public INIUploadSRV_Setting_Watcher( string inWatcherID )
        {
            // WatcherID must be set first because the file name is formatted from it: an ID of
            // "w1" gives "DTSUploadSRV_Setting_w1.ini" in the shared INI folder.
            WatcherID = inWatcherID;

            m_INIFile = new INIFile( DTSEnvironments.Instance.INIFolderInfo.FullName
                                    , string.Format( c_FileName, WatcherID ), false, false );

            // Loading here means every property holds either its file value or its default as soon
            // as the object exists, with no changes pending.
            doLoad();
        }

        /// <summary>
        /// INIファイルからデータを読み込みます。
        /// </summary>
        private void doLoad()
        {
            // Missing keys take defaults: an empty folder, the mask "*.*", Backup for the clean type,
            // Private for the dataset type, 90 seconds of write watch, and monitoring enabled.
            m_FolderPath = m_INIFile[c_FolderPath].GetStringSingleValue( String.Empty );
            m_FileMask = m_INIFile[c_FileMask].GetStringSingleValue( "*.*" );
            // The stored int is cast straight to the enum without a range check, and Save casts it
            // back, so any number in the file round-trips unchanged.
            m_FileCleanType = (FileCleanTypeCode)m_INIFile[c_FileCleanType].GetIntSingleValue( (int)FileCleanTypeCode.Backup );
            m_WriteWatchSeconds = m_INIFile[c_WriteWatchSeconds].GetIntSingleValue( 90 );

            m_OwnerCD = m_INIFile[c_OwnerCD].GetStringSingleValue( String.Empty );
            m_DatasetID = m_INIFile[c_DatasetID].GetStringSingleValue( String.Empty );
            m_DatasetCD = m_INIFile[c_DatasetCD].GetStringSingleValue( String.Empty );
            m_DatasetName = m_INIFile[c_DatasetName].GetStringSingleValue( String.Empty );
            m_DatasetType = (DatasetTypeCode)m_INIFile[c_DatasetType].GetIntSingleValue( (int)DatasetTypeCode.Private );
            // Storage type and the four tuning values below are read through the nullable getter
            // with no default passed here. Their fields are int?, and StorageType converts the
            // stored number to its enum only when it has a value.
            m_StorageType_Int = m_INIFile[c_StorageType].GetIntSingleValue_Nullable();

            m_Enable = m_INIFile[c_Enable].GetBoolSingleValue( true );

            m_NetworkBandwidthMbps = m_INIFile[c_NetworkBandwidthMbps].GetIntSingleValue_Nullable();
            m_PieceSizeMB = m_INIFile[c_PieceSizeMB].GetIntSingleValue_Nullable();
            m_WorkerThreadCount = m_INIFile[c_WorkerThreadCount].GetIntSingleValue_Nullable();
            m_CacheMemorySizeMB = m_INIFile[c_CacheMemorySizeMB].GetIntSingleValue_Nullable();
            m_TransferAcceleration = m_INIFile[c_TransferAcceleration].GetBoolSingleValue( false );
            // When the file has no timeout, the service-wide HttpTimeoutSeconds from
            // INIUploadSRV.INIInstance is used, so this watcher follows that global value until it
            // is given its own.
            m_HttpTimeoutSeconds = m_INIFile[c_HttpTimeoutSeconds].GetIntSingleValue( INIUploadSRV.INIInstance.HttpTimeoutSeconds );

            // Values just read count as unchanged. Without this step, a later Save would rewrite
            // keys nobody edited, and Refresh would keep flags left over from before the reload.
            doClearUpdate();
        }

        /// <summary>
        /// 更新履歴を消去します。
        /// </summary>
        private void doClearUpdate()
        {
            // Lowers every per-setting flag that the property setters raise, so Updated reads
            // false again once this returns.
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
        #endregion

        #region 操作

        /// <summary>
        /// INIファイルから情報を再読込みします。
        /// </summary>
        /// <returns>元のファイル内容を変更したか？</returns>
        public bool Refresh()
        {
            {
                // When the INIFile reports no change, nothing is reloaded and any in-memory edits
                // stay as they are.
                if ( !m_INIFile.Refresh() )
                {
                    return ( false );
                }
                // A reload overwrites every field from the file and clears the flags, so unsaved
                // edits made through the properties are lost at this point.
                doLoad();
                return ( true );
            }
        }

        /// <summary>
        /// INIファイルに情報を保存します。
        /// </summary>
        public void Save()
        {
            // Only settings whose flag is set are written. For example, if only Enable was
            // changed, only the Enable key is set, and defaults filled in by the load for missing
            // keys are not written into the file.
            if ( m_UpdatedFolderPath )
            {
                m_INIFile[c_FolderPath].SetStringSingleValue( m_FolderPath );
            }
            if ( m_UpdatedFileMask )
            {
                m_INIFile[c_FileMask].SetStringSingleValue( m_FileMask );
            }
            if ( m_UpdatedFileCleanType )
            {
                m_INIFile[c_FileCleanType].SetIntSingleValue( (int)m_FileCleanType );
            }
            if ( m_UpdatedWriteWatchSeconds )
            {
                m_INIFile[c_WriteWatchSeconds].SetIntSingleValue( m_WriteWatchSeconds );
            }
            if ( m_UpdatedOwnerCD )
            {
                m_INIFile[c_OwnerCD].SetStringSingleValue( OwnerCD );
            }
            if ( m_UpdatedDatasetID )
            {
                m_INIFile[c_DatasetID].SetStringSingleValue( m_DatasetID );
            }
            if ( m_UpdatedDatasetCD )
            {
                m_INIFile[c_DatasetCD].SetStringSingleValue( m_DatasetCD );
            }
            if ( m_UpdatedDatasetName )
            {
                m_INIFile[c_DatasetName].SetStringSingleValue( m_DatasetName );
            }
            if ( m_UpdatedDatasetType )
            {
                m_INIFile[c_DatasetType].SetIntSingleValue( (int)m_DatasetType );
            }
            if ( m_UpdatedStorageType )
            {
                m_INIFile[c_StorageType].SetIntSingleValue_Nullable( m_StorageType_Int );
            }
            if ( m_UpdatedEnable )
            {
                m_INIFile[c_Enable].SetBoolSingleValue( m_Enable );
            }
            if ( m_UpdatedNetworkBandwidthMbps )
            {
                m_INIFile[c_NetworkBandwidthMbps].SetIntSingleValue_Nullable( m_NetworkBandwidthMbps );
            }
            if ( m_UpdatedPieceSizeMB )
            {
                m_INIFile[c_PieceSizeMB].SetIntSingleValue_Nullable( m_PieceSizeMB );
            }
            if ( m_UpdatedWorkerThreadCount )
            {
                m_INIFile[c_WorkerThreadCount].SetIntSingleValue_Nullable( m_WorkerThreadCount );
            }
            if ( m_UpdatedCacheMemorySizeMB )
            {
                m_INIFile[c_CacheMemorySizeMB].SetIntSingleValue_Nullable( m_CacheMemorySizeMB );
            }
            if ( m_UpdatedTransferAcceleration )
            {
                m_INIFile[c_TransferAcceleration].SetBoolSingleValue( m_TransferAcceleration );
            }
            if ( m_UpdatedHttpTimeoutSeconds )
            {
                m_INIFile[c_HttpTimeoutSeconds].SetIntSingleValue( m_HttpTimeoutSeconds );
            }

            // The file is written once, after all changed keys are set. The flags are then
            // cleared, so a second Save with no edits in between sets no keys.
            m_INIFile.Save( "DTS" );

            doClearUpdate();
        }

        /// <summary>
        /// 指定情報を取得します
        /// </summary>
        public SpecifiedInfo SpecifiedInfo
        {
            get
            {
                // A new SpecifiedInfo is built on each read from the current property values,
                // unsaved edits included. The arguments are positional, so their order must match
                // the SpecifiedInfo constructor.
                SpecifiedInfo tSpecifiedInfo = new SpecifiedInfo( NetworkBandwidthMbps
                                                                , WorkerThreadCount
                                                                , CacheMemorySizeMB
                                                                , PieceSizeMB
                                                                , TransferAcceleration
                                                                , HttpTimeoutSeconds
                                                                );
                return ( tSpecifiedInfo );
            }
        }

        /// <summary>
        /// 削除します。
        /// </summary>
        public void Remove()
        {
            // The path is rebuilt the same way the constructor names the file. Only the file is
            // deleted; this object's fields stay loaded.
            string tFilePath = Path.Combine( DTSEnvironments.Instance.INIFolderInfo.FullName
                                    , string.Format( c_FileName, WatcherID ) );
            if ( File.Exists( tFilePath ) )
            {
                File.Delete( tFilePath );
            }

            // Reading this property builds the paired status watcher if it does not exist yet.
            // That reads its INI file before the file is deleted.
            INIUploadSRV_Status_Watcher.Remove();
        }
        #endregion

        /// <summary>
        /// The signature fits Comparison&lt;INIUploadSRV_Setting_Watcher&gt;, so it can be passed
        /// to List.Sort. It orders by watch path, then owner code, then dataset code, each compared
        /// ignoring case. For example, "C:\in\*.*" and "c:\IN\*.*" tie, and the owner codes decide.
        /// </summary>
        public static int Compare( INIUploadSRV_Setting_Watcher inX, INIUploadSRV_Setting_Watcher inY )
        {
            int tResult;

            tResult = string.Compare( inX.WatcherPath, inY.WatcherPath, true );
            if ( tResult != 0 )
            {
                return ( tResult );
            }
            tResult = string.Compare( inX.OwnerCD, inY.OwnerCD, true );
            if ( tResult != 0 )
            {
                return ( tResult );
            }
            tResult = string.Compare( inX.DatasetCD, inY.DatasetCD, true );
            return ( tResult );
        }
    }
}
