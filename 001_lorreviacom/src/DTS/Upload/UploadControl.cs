/*
 * Runs one upload job against the server's upload API. Exec_Start creates a new upload: it writes
 * a key file for the data, posts Start and saves a continue file. Exec_Restart resumes one from a
 * JSON record: it posts Restart, reloads the continue file and the saved key file, and checks that
 * the local file is unchanged. Both set the shared properties and then call doExec. doExec uploads
 * the pieces of the key file through one queue control, then the data pieces through another, and
 * finally calls Complete. The queue controls, workers and heartbeat all read this object's
 * properties. A worker adds each finished piece to the continue file, which a restart uses to skip
 * pieces already sent.
 */
using lorrevia.com.AWS.Common;
using lorrevia.com.Bridge.Common;
using lorrevia.com.Bridge.Json;
using lorrevia.com.DTS.Common;
using lorrevia.com.DTS.Json;
using lorrevia.com.UCS.Relay.Common;
using lorrevia.com.UCS.Rest;
using System;
using System.IO;

namespace lorrevia.com.DTS.Upload
{
    /// <summary>
    /// Create it with the constructor, then call Exec_Start or Exec_Restart. Disposing it runs
    /// doRelease.
    /// </summary>
    public class UploadControl : ClientControlBase
    {
        #region Properties

        /// <summary>
        /// 伝送情報
        /// </summary>
        public TransportInfo TransportInfo { get; private set; }

        /// <summary>
        /// UCSAPIのインスタンス
        /// </summary>
        public UCSAPIControl UCSAPIControl { get; private set; }

        /// <summary>
        /// アップロードエージェント種別
        /// 条件ファイルで指定された値で固定
        /// </summary>
        public UploadAgentTypeCode UploadAgentType { get; private set; }

        /// <summary>
        /// データセット提供者ID
        /// ユーザー指定値
        /// </summary>
        public string OwnerID { get; private set; }

        /// <summary>
        /// データセットID
        /// ユーザー指定値
        /// 再開モードの場合はNULL
        /// </summary>
        public string DatasetID { get; private set; }

        /// <summary>
        /// UploadID
        /// API・Startの実行の結果を設定
        /// 再開モードの場合は、UploadResult.jsonファイルから取得
        /// </summary>
        public string UploadID { get; private set; }

        /// <summary>
        /// アップロードファイルパス
        /// ユーザー指定値
        /// 再開モードの場合は、UploadResult.jsonファイルから取得
        /// </summary>
        public string UploadFilePath { get; private set; }

        /// <summary>
        /// アップロードファイルサイズ＝アップロードファイル全体の長さ
        /// </summary>
        public long UploadFileLength { get; private set; }

        /// <summary>
        /// アップロード開始の位置
        /// ユーザー指定値
        /// 再開モードの場合はNULL
        /// </summary>
        public long UploadPosition { get; private set; }

        /// <summary>
        /// アップロード部分の長さ
        /// [UploadLength] = [UploadFileLength] - [UploadPosition]
        /// </summary>
        public long UploadLength { get; private set; }

        /// <summary>
        /// 再開モード実行中か否か
        /// Exec_Startはfalse、Exec_Restartはtrue
        /// </summary>
        public bool RestartMode { get; private set; }

        /// <summary>
        /// アップロード用のデータファイル読込み
        /// </summary>
        public BinaryReader_Simple DataReader { get; private set; }

        /// <summary>
        /// 第1キーファイル管理クラスのインスタンス
        /// キー情報は読込んだ順にQueueControlに送られる
        /// </summary>
        public KeyFileReader KeyFileReader { get; private set; }

        /// <summary>
        /// 第2キーファイル管理クラスのインスタンス
        /// キー情報は通常の1番目から順。アクセス順ではない
        /// </summary>
        public KeyFile KeyFile2nd { get; private set; }

        /// <summary>
        /// 第1キーファイルのファイルパス
        /// </summary>
        public string KeyFilePath { get; private set; }

        /// <summary>
        /// 継続ファイル
        /// </summary>
        public UploadContinueFile UploadContinueFile { get; private set; }

        /// <summary>
        /// 継続ファイルの保存
        /// </summary>
        public void SaveContinueFile()
        {
            // UploadContinueFile stays null until Exec_Start or Exec_Restart creates it, so saves
            // made on earlier error paths do nothing.
            if (UploadContinueFile == null)
            {
                return;
            }
            UploadContinueFile.Save();
        }

        /// <summary>
        /// ストレージアクセス情報
        /// </summary>
        public StorageAccessInfo StorageAccessInfo { get; private set; }

        //----------------------------------------------------------------

        public override string MethodName
        {
            get { return "UploadControl"; }
        }

        /// <summary>
        /// WaitMutexの文字列
        /// </summary>
        private const string c_WaitSemaphoreString = "lorrevia.com.DTS.Upload.UploadControl";

        /// <summary>
        /// WaitSemaphore
        /// </summary>
        private WaitSemaphore m_WaitSemaphore;

        #endregion Properties

        //----------------------------------------------------------------

        /// <summary>
        /// コンストラクター
        /// </summary>
        public UploadControl(INIRelayENV inINIRelayENV,UploadAgentTypeCode inUploadAgentType,string inOwnerID)
        {
            // Registers doRelease with the base so that disposing this control frees the reader,
            // the API control and the semaphore.
            AddRelease(doRelease);

            UCSAPIControl = new UCSAPIControl(inINIRelayENV);

            UploadAgentType = inUploadAgentType;
            OwnerID = inOwnerID;

            // A run count below 1 is rejected before the semaphore is built with that count.
            if(INIUpload.INIInstance.MaximumRunCount < 1)
            {
                throw new UserException("Upload_MaximumRunCount Error in " + INIUpload.INIInstance.FileName);
            }
            // The semaphore shares a fixed name, and its size comes from MaximumRunCount in the
            // INI file.
            m_WaitSemaphore = new WaitSemaphore(c_WaitSemaphoreString,INIUpload.INIInstance.MaximumRunCount);
        }

        /// <summary>
        /// リソース破棄
        /// </summary>
        private void doRelease()
        {
            // Each resource is set to null after Dispose, so a second release finds nothing left
            // to free.
            if(DataReader != null)
            {
                DataReader.Dispose();
                DataReader = null;
            }

            if(UCSAPIControl != null)
            {
                UCSAPIControl.Dispose();
                UCSAPIControl = null;
            }

            if(m_WaitSemaphore != null)
            {
                m_WaitSemaphore.Dispose();
                m_WaitSemaphore = null;
            }
        }

        /// <summary>
        /// アップロード開始実行
        /// </summary>
        public void Exec_Start(
            SpecifiedInfo inSpecifiedInfo
            ,string inDatasetID
            ,string inUploadID
            ,FileCleanTypeCode inFileCleanType
            ,string inUploadFilePath
            ,long inUploadPosition
            )
        {
            // TransportInfo supplies the PieceLength that both key files below are cut into.
            TransportInfo = new TransportInfo_Upload(INIUpload.INIInstance,inSpecifiedInfo);
            UploadFilePath = inUploadFilePath;
            UploadPosition = inUploadPosition;
            DatasetID = inDatasetID;
            UploadID = inUploadID;

            // The reader opens at the requested position, and UploadLength counts only the bytes
            // after it. For example, a 100 MB file started at 30 MB gives an UploadLength of 70
            // MB.
            DataReader = new BinaryReader_Simple(UploadFilePath,UploadPosition);
            UploadFileLength = DataReader.FileLength;
            UploadLength = UploadFileLength - DataReader.Position;

            // The owner ID plus a new GUID gives each run its own key file in the temp folder.
            KeyFilePath = Path.Combine(INIUpload.INIInstance.TempFolderInfo.FullName,OwnerID + "_" + GUID.GetGUID() + ".keyfile");
            // Writes the first key file, which describes UploadLength in PieceLength pieces. Its
            // records later drive the data phase in order.
            KeyFile.SaveKeyFile(
                KeyFilePath
                ,KeyFileTypeCode.DataFile
                ,UploadLength
                ,TransportInfo.PieceLength
                );
            // This reader is shared with UploadQueueControl_Data, which disposes it at the end of
            // the data phase.
            KeyFileReader = new KeyFileReader(KeyFilePath);

            // The second key file describes the first key file itself, cut into pieces of the same
            // size. It is sent in the Start request, and the key-file phase uses it to upload the
            // first key file.
            KeyFile2nd = new KeyFile(
                KeyFileTypeCode.KeyFile
                ,KeyFileReader.FileLength
                ,TransportInfo.PieceLength
                );

            //API・Start　実行
            JsonUpload_Start_Result aResult
                = JsonUpload_Start_Result.GetObject(UCSAPIControl.CallAPI_RetryControl(doAPI_Start).Content);
            // The server's UploadID replaces the one passed in, and every later URL uses it.
            UploadID = aResult.UploadID;

            //想定外のエラー
            try
            {
                //継続ファイル生成
                UploadContinueFile = new UploadContinueFile(
                    this
                    ,KeyFilePath
                    ,inFileCleanType
                    ,inUploadFilePath
                    ,inSpecifiedInfo
                    );
				// The continue file is saved before any transfer, so a failure from here on leaves
				// something to restart from.
				SaveContinueFile();

                //StorageAccessInfo生成
                StorageAccessInfo = new StorageAccessInfo(aResult);

                //使うキーファイル管理クラスのインスタンスに桶元を入れる
                KeyFile2nd.KeyHead.ServerSideEncode = StorageAccessInfo.ServerSideEncoding;
                // Both key heads get the server's encoding setting before any piece is queued.
                KeyFileReader.KeyHead.ServerSideEncode = StorageAccessInfo.ServerSideEncoding;

                //ProgressMaximumLength設定
                ProgressMaximumLength = UploadLength + KeyFileReader.FileLength;
				// 実際のログに合わせて、10倍にする
				ProgressMaximumLength *= 10;

				// With RestartMode false, GetSkip never skips a piece.
				RestartMode = false;

                //伝送実施
                doExec("Exec_Start");
            }
            catch(UserException ex)
            {
                // Running is still true while the upload is in progress. Then the error aborts the
                // job: it records the message, saves the continue file and calls the Abort API. If
                // doExec has already cleared Running after Complete, the error is only logged.
                if (Running)
                {
                    SetAbort(ex.Message);
                    WriteErrorMessage("Exec_Start",9997,new string[] { "Upload Error",ex.Message,});

					// 継続ファイル保存
					SaveContinueFile();

                    //API・Abort実行
                    UCSAPIControl.CallAPI_RetryControl(API_Abort);
                }
                else
                {
                    WriteErrorMessage("Exec_Start",9997,new string[] { "After Upload Error",ex.Message,});
                }
            }
            catch(Exception ex)
            {
                if (Running)
                {
                    SetAbort(ex.Message);
                    WriteErrorExceptionMessage("Exec_Start",string.Empty,ex);

					// 継続ファイル保存
					SaveContinueFile();

                    //API・Abort実行
                    UCSAPIControl.CallAPI_RetryControl(API_Abort);
                }
                else
                {
                    WriteErrorExceptionMessage("Exec_Start","After Upload Error",ex);
                }
            }
        }

        /// <summary>
        /// API・Startの実行
        /// </summary>
        private UCSResultInfo doAPI_Start(UCSRestClient inUCSRestClient)
        {
            // The Start request carries the file's identity, size, times and range, together with
            // the second key file.
            JsonUpload_Start aJson = new JsonUpload_Start();
            aJson.DatasetID = DatasetID;
            aJson.UploadID = UploadID;
            aJson.UploadAgentType = UploadAgentType;
            aJson.HostID = DTSEnvironments.Instance.HostID;
            aJson.HostName = BRGEnvironments.ComputerName;
            aJson.FileID = DTSEnvironments.Instance.GetFileID(DatasetID,DataReader.FilePath,DataReader.FileCreateTime);
            aJson.FolderPath = Path.GetDirectoryName(DataReader.FilePath);
            aJson.FileName = Path.GetFileName(DataReader.FilePath);
            aJson.FileLength = UploadFileLength;
            aJson.UploadPosition = UploadPosition;
            aJson.UploadLength = UploadLength;
            aJson.FileCreateTime_UTCDateTime = DataReader.FileCreateTime;
            aJson.FileUpdateTime_UTCDateTime = DataReader.FileLastWriteTime;
            aJson.PieceLength = TransportInfo.PieceLength;
            aJson.KeyFile = KeyFile2nd;

            // POSTs to the owner's Uploads collection to create the upload.
            return inUCSRestClient.Post(string.Format("/dtsapi/2017-12-27/Owners/{0}/Uploads/",OwnerID),aJson);
        }

        //----------------------------------------------------------------

        /// <summary>
        /// アップロード再開実行
        /// </summary>
        public void Exec_Restart(JsonUpload inJsonUpload)
        {
            //JSONデータからANT内部変数を設定
            DatasetID = inJsonUpload.DatasetID;
            // On restart, the ID, path and lengths come from the stored JSON record, not from user
            // input.
            UploadID = inJsonUpload.UploadID;
            UploadFilePath = Path.Combine(inJsonUpload.FolderPath,inJsonUpload.FileName);
            UploadFileLength = inJsonUpload.FileLength;
            UploadPosition = inJsonUpload.UploadPosition;
            UploadLength = inJsonUpload.UploadLength;

            //API・Restart　実行
            UCSResultInfo aUCSResultInfo;
            try
            {
                // CallAPI_RetryControl repeats the Restart request as it decides.
                aUCSResultInfo = UCSAPIControl.CallAPI_RetryControl(doAPI_Restart);
            }
            catch (UCSAPIControlBadRequest ex)
            {
                //API・Restartだけは、UserExceptionで想定されるエラーは
                //CannotContinueかつUCSAPIControlBadRequestとする。
                SetAbort(ex.Message);
                // In this branch UploadContinueFile has not been loaded yet, so unless it was set
                // earlier this save does nothing. Abort is still sent, with the message just set
                // by SetAbort.
                SaveContinueFile();
                UCSAPIControl.CallAPI_RetryControl(API_Abort);
                return;
            }
            catch
            {
                // Any other exception goes to the caller as it is, without the Abort handling
                // below.
                throw;
            }

            // The Restart result supplies the second key file text and the data for
            // StorageAccessInfo.
            JsonUpload_Restart_Result aResult
                = JsonUpload_Restart_Result.GetObject(aUCSResultInfo.Content);

			//想定外のエラー
			try
			{
				//継続ファイルオブジェクト読込み
				UploadContinueFile = doGetRestartContinueFile();
				// Saves the continue file just loaded from disk.
				SaveContinueFile();

				//API・Restart が正常に完了したら、
				TransportInfo = new TransportInfo_Upload(INIUpload.INIInstance,UploadContinueFile.SpecifiedInfo,inJsonUpload.PieceLength);
				// The second key file is rebuilt from the server's text, and the first is read
				// from the path stored in the continue file. Reusing them keeps every piece's
				// AccessKey the same as before, so GetSkip can match keys against the completed
				// list.
				KeyFile2nd = new KeyFile(aResult.KeyFileString);
				KeyFilePath = UploadContinueFile.KeyFilePath;
				KeyFileReader = new KeyFileReader(KeyFilePath);
				// Reopens the data file at the stored UploadPosition.
				DataReader = new BinaryReader_Simple(UploadFilePath,UploadPosition);

				//アップロードファイルの再開位置以前を確認
				doCheckUploadFile(inJsonUpload);

				//AccessInfo生成
				StorageAccessInfo = new StorageAccessInfo(aResult);
				// Gives both key heads the server's encoding setting, as Exec_Start does.
				KeyFile2nd.KeyHead.ServerSideEncode = StorageAccessInfo.ServerSideEncoding;
				KeyFileReader.KeyHead.ServerSideEncode = StorageAccessInfo.ServerSideEncoding;

				//進捗情報準備
				ProgressMaximumLength = UploadLength + KeyFileReader.FileLength;
				// 実際のログに合わせて、10倍にする
				ProgressMaximumLength *= 10;

				//再開モードで処理
				RestartMode = true;
				// RestartMode must be true before doExec, so that GetSkip checks the continue
				// file's completed list.
				doExec("Exec_Restart");
			}
			catch(UserException ex)
			{
				// Follows the same rule as Exec_Start: abort and notify the server while Running,
				// otherwise only log.
				if(Running)
				{
					SetAbort(ex.Message);
					WriteErrorMessage("Exec_Restart",9997,new string[] { "Upload Error",ex.Message,});

					// 継続ファイル保存
					SaveContinueFile();

					//API・Abort実行
					UCSAPIControl.CallAPI_RetryControl(API_Abort);
				}
				else
				{
					WriteErrorMessage("Exec_Restart",9997,new string[] { "After Upload Error",ex.Message,});
				}
			}
			catch(Exception ex)
			{
				if(Running)
				{
					SetAbort(ex.Message);
					WriteErrorExceptionMessage("Exec_Restart",string.Empty,ex);

					// 継続ファイル保存
					SaveContinueFile();

					//API・Abort実行
					UCSAPIControl.CallAPI_RetryControl(API_Abort);
				}
				else
				{
					WriteErrorExceptionMessage("Exec_Restart","After Upload Error",ex);
				}
			}
        }

        /// <summary>
        /// API・Restart
        /// </summary>
        private UCSResultInfo doAPI_Restart(UCSRestClient inUCSRestClient)
        {
            // The Restart request carries only the host identity. The upload itself is named in
            // the URL.
            JsonUpload_Restart aJson = new JsonUpload_Restart();
            aJson.HostID = DTSEnvironments.Instance.HostID;
            aJson.HostName = BRGEnvironments.ComputerName;

            // POSTs to this upload's own URL under the owner.
            return inUCSRestClient.Post(string.Format("/dtsapi/2017-12-27/Owners/{0}/Uploads/{1}",OwnerID,UploadID),aJson);
        }

        /// <summary>
        /// アップロードファイルの再開位置以前のファイルをチェック
        /// </summary>
        private void doCheckUploadFile(JsonUpload inJsonUpload)
        {
            //いたずら防止程度のチェック
            if (inJsonUpload.FileLength != DataReader.FileLength)
            {
                // Compares, in order, the file length, the creation time and the last write time
                // against the stored record, with times compared to the millisecond. The first
                // mismatch throws a UserException, which Exec_Restart turns into an abort.
                throw new UserException("UploadFile Length Unmatch : " + UploadFilePath);
            }

            var aFileCreateTime_File = DataReader.FileCreateTime;
            var aFileCreateTime_Json = inJsonUpload.FileCreateTime_UTCDateTime;
            if (aFileCreateTime_Json.SaveDateTimeWithMillisec != aFileCreateTime_File.SaveDateTimeWithMillisec)
            {
                throw new UserException("UploadFile CreateTime Unmatch : " + UploadFilePath);
            }

            var aFileLastWriteTime_File = DataReader.FileLastWriteTime;
            var aFileLastWriteTime_Json = inJsonUpload.FileUpdateTime_UTCDateTime;
            if (aFileLastWriteTime_Json.SaveDateTimeWithMillisec != aFileLastWriteTime_File.SaveDateTimeWithMillisec)
            {
                throw new UserException("UploadFile LastWriteTime Unmatch : " + UploadFilePath);
            }
        }

        /// <summary>
        /// 再開用継続ファイル読込み
        /// </summary>
        private UploadContinueFile doGetRestartContinueFile()
        {
            //ファイルチェック
            string aContinueFilePath = UploadContinueFile.GetContinueFilePath(this);
            // The path comes from this control's state through
            // UploadContinueFile.GetContinueFilePath.
            if (!File.Exists(aContinueFilePath))
            {
                throw new UserException("ContinueFile Not Found : " + aContinueFilePath);
            }

            //継続ファイルの新規読込み
            UploadContinueFile aUploadContinueFile = new UploadContinueFile(aContinueFilePath);

            //キーファイルチェック(1番目)
            if (!File.Exists(aUploadContinueFile.KeyFilePath))
            {
                // The data phase reads the first key file, so it must still exist as well.
                throw new UserException("KeyFile Not Found : " + aUploadContinueFile.KeyFilePath);
            }

            //戻値作成
            return aUploadContinueFile;
        }

        /// <summary>
        /// 伝送本体の実行
        /// </summary>
        private void doExec(string inParantThreadName)
        {
			//未完了処理の再カウント
			if (ProgressStart != null)
			{
				// Calls ProgressStart only if a handler is attached.
				ProgressStart();
			}

			//進捗メッセージ表示
			string aMethodName_KeyFile = inParantThreadName + "/KeyFile";
			// 6100 and 6110 mark the start and end of the key-file phase. 6200 and 6210 mark the
			// data phase.
			WriteInformationMessage(aMethodName_KeyFile,6100);

			//キーファイルのQueueControl生成
			using (UploadQueueControl_KeyFile aQueueControl_KeyFile = new UploadQueueControl_KeyFile(this,KeyFile2nd,KeyFilePath))
			{
				//キューコントロール本体の実行
				aQueueControl_KeyFile.Exec(aMethodName_KeyFile);

				//キューコントロールのしゅうりょうを確認する
				if (aQueueControl_KeyFile.Abort)
				{
					//API・Abort実行
					SaveContinueFile();
					// On abort, the continue file is saved first so the completed pieces are kept.
					// SetAbort comes before the Abort call because API_Abort sends AbortComments.
					// Returning here skips the data phase and Complete.
					SetAbort(aQueueControl_KeyFile.AbortComments);
					UCSAPIControl.CallAPI_RetryControl(API_Abort);
					WriteWarningMessage(aMethodName_KeyFile,6000);
					return;
				}

				if (aQueueControl_KeyFile.Cancel)
				{
					//API・AcceptCancel実行
					SaveContinueFile();
					// Cancel follows the same order as abort, but it tells the server through
					// AcceptCancel.
					SetCancel(aQueueControl_KeyFile.CancelComments);
					UCSAPIControl.CallAPI_RetryControl(API_AcceptCancel);
					WriteWarningMessage(aMethodName_KeyFile,6010);
					return;
				}
			}

			//進捗メッセージ表示
			WriteInformationMessage(aMethodName_KeyFile,6110);

			//データファイルのQueueControl生成
			string aMethodName_Data = inParantThreadName + "/Data";
			WriteInformationMessage(aMethodName_Data,6200);
			// The data phase starts only after the key-file phase ends with neither abort nor
			// cancel. It uses the same KeyFileReader and DataReader that Exec_Start or
			// Exec_Restart set up.
			using (UploadQueueControl_Data aQueueControl_Data = new UploadQueueControl_Data(this,KeyFileReader,DataReader))
			{
				//キューコントロール本体の実行
				aQueueControl_Data.Exec(aMethodName_Data);

				//キューコントロールのしゅうりょうを確認する
				if (aQueueControl_Data.Abort)
				{
					//API・Abort実行
					SaveContinueFile();
					SetAbort(aQueueControl_Data.AbortComments);
					UCSAPIControl.CallAPI_RetryControl(API_Abort);
					WriteWarningMessage(aMethodName_Data,6020);
					return;
				}

				// Only when neither phase aborts or cancels does the code go on to Complete, clear
				// Running and delete the continue file. Once Running is false, later errors are
				// only logged.
				if (aQueueControl_Data.Cancel)
				{
					//API・AcceptCancel実行
					SaveContinueFile();
					SetCancel(aQueueControl_Data.CancelComments);
					UCSAPIControl.CallAPI_RetryControl(API_AcceptCancel);
					WriteWarningMessage(aMethodName_Data,6030);
					return;
				}
			}

			//終了行追加
			WriteInformationMessage(aMethodName_Data,6210);

			//API・Complete実行
			UCSAPIControl.CallAPI_RetryControl(API_Complete);

			//アップロード成功処理
			Running = false;

			//継続ファイルの削除
			UploadContinueFile.Delete();
        }

        /// <summary>
        /// API・Complete
        /// </summary>
        public UCSResultInfo API_Complete(UCSRestClient inUCSRestClient)
        {
            JsonUpload_AgentAction aJson = new JsonUpload_AgentAction();

            // Complete, Abort and AcceptCancel PUT to the same Agent URL and differ only in Action
            // and Comments.
            aJson.Action = UploadAgentActionCode.Complete;
            aJson.HostID = DTSEnvironments.Instance.HostID;

            return inUCSRestClient.Put(
                        string.Format("/dtsapi/2017-12-27/Owners/{0}/Uploads/{1}/Agent"
                                        ,OwnerID
                                        ,UploadID
                                        )
                        ,aJson);
        }

        /// <summary>
        /// API・Abort
        /// エラー失敗時の処理のため、これをまず行い、後始末的にキャンセル処理を行う
        /// </summary>
        public UCSResultInfo API_Abort(UCSRestClient inUCSRestClient)
        {
            JsonUpload_AgentAction aJson = new JsonUpload_AgentAction();

            aJson.Action = UploadAgentActionCode.Abort;
            aJson.HostID = DTSEnvironments.Instance.HostID;
            // AbortComments is whatever the last SetAbort stored, which is why every caller sets
            // it first.
            aJson.Comments = AbortComments;


            return inUCSRestClient.Put(
                        string.Format("/dtsapi/2017-12-27/Owners/{0}/Uploads/{1}/Agent"
                                        ,OwnerID
                                        ,UploadID
                                        )
                        ,aJson);
        }

        /// <summary>
        /// API・AcceptCancel
        /// 割り込みによりキャンセルを認識した時点で処理開始する
        /// </summary>
        public UCSResultInfo API_AcceptCancel(UCSRestClient inUCSRestClient)
        {
            JsonUpload_AgentAction aJson = new JsonUpload_AgentAction();

            aJson.Action = UploadAgentActionCode.AcceptCancel;
            aJson.HostID = DTSEnvironments.Instance.HostID;
            // The cancel comment comes from the INI settings, not from the queue control's
            // CancelComments.
            aJson.Comments = INIUpload.INIInstance.AcceptCancelComments;

            return inUCSRestClient.Put(
                        string.Format("/dtsapi/2017-12-27/Owners/{0}/Uploads/{1}/Agent"
                                        ,OwnerID
                                        ,UploadID
                                        )
                        ,aJson);
        }
    }
}
