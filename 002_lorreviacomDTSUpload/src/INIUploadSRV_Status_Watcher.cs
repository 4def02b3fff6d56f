/*
 * Keeps a per-watcher list of saved upload instances, each made of a run mode, an upload ID and a
 * file path, in a status INI file named from the WatcherID. The constructor decodes every entry of
 * the SavedInstances key into the list. Each add or remove then rewrites the whole key from the
 * list and saves the file, under a lock on the INIFile object that also guards the snapshot
 * readers use. SavedInstance converts one entry to and from three CSV fields.
 */
using lorrevia.com.Bridge.Common;
using lorrevia.com.DTS.Common;

using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace lorrevia.com.DTS.Upload
{
    /// <summary>
    /// INIファイル情報
    /// </summary>
    public class INIUploadSRV_Status_Watcher
    {
        /// <summary>
        /// ファイル名
        /// </summary>
        public const string c_FileName = "DTSUploadSRV_Status_{0}.ini";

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
        /// 監視ファイルを特定するためのWatcherID
        /// </summary>
        public string WatcherID { get; private set; }

        /// <summary>
        /// 保存されているInstance(Mode + UploadID)
        /// </summary>
        private const string c_SavedInstances = "SavedInstances";

        /// <summary>
        /// 保存されているInstance(Mode + UploadID)
        /// </summary>
        private List<SavedInstance> m_SavedInstanceList;

        /// <summary>
        /// Upload監視設定INIファイル情報
        /// </summary>
        private INIUploadSRV_Setting_Watcher m_INIUploadSRV_Setting_Watcher;

        /// <summary>
        /// 保存されているInstance(Mode + UploadID)
        /// </summary>
        public SavedInstance[] SavedInstances { get { lock ( m_INIFile ) { return ( m_SavedInstanceList.ToArray() ); } } }

        /// <summary>
        /// インスタンスを追加
        /// </summary>
        /// <param name="inRunMode">RunMode</param>
        /// <param name="inUploadID">UploadID</param>
        public void AddInstance( RunModeCode inRunMode, string inUploadID, string inFilePath )
        {
            // There is no duplicate check. Adding an upload ID that is already present stores a
            // second entry, and lookups then return the first one.
            lock ( m_INIFile )
            {
                m_SavedInstanceList.Add( new SavedInstance( inRunMode, inUploadID, inFilePath ) );
                doSave();
            }
        }

        /// <summary>
        /// インスタンスを削除
        /// </summary>
        /// <param name="inUploadID">UploadID</param>
        public void RemoveInstance( string inUploadID )
        {
            // The lookup runs before the lock is taken. When no entry matches, List.Remove
            // receives null and removes nothing, but the file is still rewritten.
            SavedInstance tSavedInstance = GetSavedInstance( inUploadID );
            lock ( m_INIFile )
            {
                m_SavedInstanceList.Remove( tSavedInstance );
                doSave();
            }
        }

        /// <summary>
        /// インスタンスを取得
        /// </summary>
        /// <param name="inUploadID">UploadID</param>
        /// <returns>SavedInstance</returns>
        public SavedInstance GetSavedInstance( string inUploadID )
        {
            // Scans a copied array, not the live list, in insertion order, using ordinal
            // case-sensitive equality. It returns the first match, or null when none matches.
            foreach ( SavedInstance tSavedInstance in SavedInstances )
            {
                if ( tSavedInstance.UploadID == inUploadID )
                {
                    return ( tSavedInstance );
                }
            }
            return ( null );
        }

        /// <summary>
        /// インスタンスを検索
        /// </summary>
        /// <param name="inUploadID">UploadID</param>
        /// <returns>成功：TRUE 失敗：FALSE</returns>
        public bool FindSavedInstance( string inUploadID )
        {
            if ( null == GetSavedInstance( inUploadID ) )
            {
                return ( false );
            }
            return ( true );
        }

        /// <summary>
        /// Upload監視設定INIファイル情報
        /// </summary>
        public INIUploadSRV_Setting_Watcher INIUploadSRV_Setting_Watcher
        {
            get
            {
                if ( m_INIUploadSRV_Setting_Watcher == null )
                {
                    // Returns a separate settings watcher built from the same WatcherID, not any
                    // object that created this one, so it reads the settings file afresh.
                    m_INIUploadSRV_Setting_Watcher = new INIUploadSRV_Setting_Watcher( WatcherID );
                }
                return ( m_INIUploadSRV_Setting_Watcher );
            }
        }

        #region 構築
        /// <summary>
        /// 監視するユニーク文字列を指定するコンストラクタです。
        /// </summary>
        public INIUploadSRV_Status_Watcher( string inWatcherID )
        {
            WatcherID = inWatcherID;

            m_INIFile = new INIFile( DTSEnvironments.Instance.INIFolderInfo.FullName
                                    , string.Format( c_FileName, WatcherID ), false, false );

            m_SavedInstanceList = new List<SavedInstance>();
            // 保存されているInstance(Mode + UploadID)
            foreach ( string tKeyData in m_INIFile[c_SavedInstances].Params )
            {
                // Each stored string is decoded by SavedInstance. An entry whose first field is
                // not an integer makes int.Parse throw, and construction fails.
                m_SavedInstanceList.Add( new SavedInstance( tKeyData ) );
            }
        }
        #endregion

        #region 操作
        /// <summary>
        /// m_SavedInstanceListを保存します。
        /// </summary>
        private void doSave()
        {
            // The array follows list order, so the file keeps entries in the order they were
            // added. An empty list writes an empty parameter set.
            string[] tParams = new string[m_SavedInstanceList.Count];
            for ( int i = 0 ; i < tParams.Length ; i++ )
            {
                tParams[i] = m_SavedInstanceList[i].EncodeString;
            }

            m_INIFile[c_SavedInstances].Params = tParams;

            m_INIFile.Save( "DTS" );
        }

        /// <summary>
        /// 削除します。
        /// </summary>
        public void Remove()
        {
            // The path comes from the INIFile itself. Only the file is deleted; the in-memory list
            // keeps its entries.
            string tFilePath = m_INIFile.INIAttribute.FilePath;
            if ( File.Exists( tFilePath ) )
            {
                File.Delete( tFilePath );
            }
        }
        #endregion

    }
    public class SavedInstance
    {
        public RunModeCode RunMode { get; private set; }
        public string UploadID { get; private set; }
        public string FilePath { get; private set; }
        public SavedInstance( RunModeCode inRunMode, string inUploadID, string inFilePath )
        {
            RunMode = inRunMode;
            UploadID = inUploadID;
            FilePath = inFilePath;
        }
        public SavedInstance( string inEncodeString )
        {
            EncodeString = inEncodeString;
        }
        public string EncodeString
        {
            get
            {
                // Encodes the run mode as its integer value, followed by the upload ID and the
                // file path. For run mode 1, "u7" and "D:\in\a.csv", the fields are "1", "u7" and
                // "D:\in\a.csv".
                CSV tCSV = new CSV( 3 );
                tCSV[0] = ( (int)RunMode ).ToString();
                tCSV[1] = UploadID;
                tCSV[2] = FilePath;

                return ( tCSV.Plain );
            }
            private set
            {
                // Decoding reads fields 0 to 2 in the order the getter writes them. Changing the
                // order on either side would misread entries already saved.
                CSV tCSV = new CSV( value, CSV.StringStyle.CanEmptyWithoutQuartationConma_EncodeComma );
                RunMode = (RunModeCode)int.Parse( tCSV[0] );
                UploadID = tCSV[1];
                FilePath = tCSV[2];
            }
        }
    }
}
