/*
 * Drives one file upload from start, or from a restart, to completion. A new upload opens the data
 * file at the requested position, writes a key file describing its pieces, and asks the server to
 * start; a restart asks the server to resume and reloads the saved continue file and key file.
 * Both paths then set server-side encoding on both key heads, size the progress counter and call
 * doExec, which first uploads the key file and then the data through two queue controls. If either
 * queue aborts or is cancelled, or an exception escapes while Running is set, the continue file is
 * saved and the server is told; on success the server is told the upload is complete and the
 * continue file is deleted.
 */
using System;
using System.IO;
using System.Text;
using lorrevia.com.Bridge.Common;
using lorrevia.com.DTS.Common;
using lorrevia.com.DTS.Json;
using lorrevia.com.UCS.Relay.Common;
using lorrevia.com.UCS.Rest;

namespace lorrevia.com.DTS.Upload
{
    public class UploadControl : ClientControlBase
    {
        /// <summary>
        /// 最大同時実行数チェック用
        /// </summary>
        private const string c_WaitSemaphoreString = "lorrevia.com.DTS.Upload.UploadControl";
        /// <summary>
        /// Created in the constructor from the MaximumRunCount setting and disposed in doRelease.
        /// </summary>
        private WaitSemaphore m_WaitSemaphore;

        /// <summary>
        /// Transfer Information
        /// </summary>
        public TransportInfo TransportInfo { get; private set; }
        /// <summary>
        /// UCSAPI Control
        /// </summary>
        public UCSAPIControl UCSAPIControl { get; private set; }
        /// <summary>
        /// Upload Agent Type
        /// </summary>
        public UploadAgentTypeCode UploadAgentType { get; private set; }
        /// <summary>
        /// Owner ID
        /// </summary>
        public string OwnerID { get; private set; }
        /// <summary>
        /// DatasetID
        /// </summary>
        public string DatasetID { get; private set; }
        /// <summary>
        /// UploadID
        /// </summary>
        public string UploadID { get; private set; }
        /// <summary>
        /// UploadFilePath
        /// </summary>
        public string UploadFilePath { get; private set; }
        /// <summary>
        /// UploadFileLength
        /// </summary>
        public long UploadFileLength { get; private set; }
        /// <summary>
        /// UploadPosition
        /// </summary>
        public long UploadPosition { get; private set; }
        /// <summary>
        /// UploadLength
        /// </summary>
        public long UploadLength { get; private set; }
        /// <summary>
        /// Data File Reader
        /// </summary>
        public BinaryReader_Simple DataReader { get; private set; }
        /// <summary>
        /// KeyFile File Reader
        /// </summary>
        public KeyFileReader KeyFileReader { get; private set; }
        /// <summary>
        /// KeyFile 2種類目
        /// </summary>
        public KeyFile KeyFile2nd { get; private set; }
        /// <summary>
        /// KeyFile Path
        /// </summary>
        public string KeyFilePath { get; private set; }
        /// <summary>
        /// Upload Continue File
        /// </summary>
        public UploadContinueFile UploadContinueFile { get; private set; }
        /// <summary>
        /// ContinueFile Save
        /// </summary>
        public void SaveContinueFile()
        {
            if (this.UploadContinueFile == null) return;
            this.UploadContinueFile.Save();
        }
        /// <summary>
        /// StorageAccessInfo
        /// </summary>
        public StorageAccessInfo StorageAccessInfo { get; private set; }

        public override string MethodName
        {
            get
            {
                return "UploadControl";
            }
        }
        #region New

        public UploadControl(INIRelayENV inINIRelayENV, UploadAgentTypeCode inUploadAgentType, string inOwnerID)
        {
            // doRelease is registered first so that the reader, the API control and the semaphore
            // are disposed when this control is released.
            this.AddRelease(doRelease);

            this.UCSAPIControl = new UCSAPIControl(inINIRelayENV);
            this.UploadAgentType = inUploadAgentType;
            this.OwnerID = inOwnerID;

            // A MaximumRunCount below 1 is rejected before the semaphore is created, so a control
            // always has a count of at least 1.
            if (INIUpload.INIInstance.MaximumRunCount < 1) throw new UserException("Upload_MaximumRunCount Error in " + INIUpload.INIInstance.FileName);
            this.m_WaitSemaphore = new WaitSemaphore(c_WaitSemaphoreString, INIUpload.INIInstance.MaximumRunCount);

        }

        private void doRelease()
        {
            if (this.DataReader != null)
            {
                this.DataReader.Dispose();
                this.DataReader = null;
            }
            if (this.UCSAPIControl!= null)
            {
                this.UCSAPIControl.Dispose();
                this.UCSAPIControl = null;
            }
            if (this.m_WaitSemaphore != null)
            {
                this.m_WaitSemaphore.Dispose();
                this.m_WaitSemaphore = null;
            }
        }
        #endregion New

        #region ExecMessage

        /// <summary>
        /// Exec Start
        /// </summary>
        public void Exec_Start(SpecifiedInfo inSpecifiedInfo, string inDatasetID, string inUploadID, FileCleanTypeCode inFileCleanType,
            string inUploadFilePath, long inUploadPosition)
        {
            // A fresh upload builds its TransportInfo from the caller's SpecifiedInfo; a restart
            // instead rebuilds it from the SpecifiedInfo saved in the continue file.
            this.TransportInfo = new TransportInfo_Upload(INIUpload.INIInstance, inSpecifiedInfo);
            this.UploadFilePath = inUploadFilePath;
            this.UploadPosition = inUploadPosition;
            this.DatasetID = inDatasetID;
            this.UploadID = inUploadID;

            //File/KeyFile作成
            this.DataReader = new BinaryReader_Simple(this.UploadFilePath, this.UploadPosition);
            this.UploadFileLength = this.DataReader.FileLength;
            // UploadLength counts only the bytes from the reader's opening position to the end of
            // the file; for example a 10,000-byte file opened at position 4,000 gives 6,000.
            this.UploadLength = this.UploadFileLength - this.DataReader.Position;
            // The key file lives in the temp folder under the owner ID and a new GUID, so each
            // start writes a separate key file whose path is later stored in the continue file.
            this.KeyFilePath = Path.Combine(INIUpload.INIInstance.TempFolderInfo.FullName, this.OwnerID + "_" + GUID.GetGUID()) + ".keyfile";

            KeyFile.SaveKeyFile(this.KeyFilePath, KeyFileTypeCode.DataFile, this.UploadLength, this.TransportInfo.PieceLength);
            this.KeyFileReader = new KeyFileReader(this.KeyFilePath);
            // KeyFile2nd describes the key file itself, split by the same piece length, and is
            // sent to the server with the start request.
            this.KeyFile2nd = new KeyFile(KeyFileTypeCode.KeyFile, this.KeyFileReader.FileLength, this.TransportInfo.PieceLength);

            JsonUpload_Start_Result wResult = JsonUpload_Start_Result.GetObject(
                UCSAPIControl.CallAPI_RetryControl(this.doAPI_Start).Content);

            // The server's UploadID replaces the one passed in, so the continue file created next,
            // and every later API path, uses the server's value.
            this.UploadID = wResult.UploadID;

            // Errors thrown before this point, including a failed start call, are not caught here
            // and reach the caller; only the stages after the server has accepted the upload lead
            // to an abort report.
            try
            {
                // Create Continue File
                this.UploadContinueFile = new UploadContinueFile(this,
                    KeyFilePath, inFileCleanType, inUploadFilePath, inSpecifiedInfo);
                // Saved before any transfer, so a failure from here on still leaves a file from
                // which Exec_Restart can resume.
                this.SaveContinueFile();

                // ServerSide Encoding
                this.StorageAccessInfo = new StorageAccessInfo(wResult);
                this.KeyFile2nd.KeyHead.ServerSideEncode = this.StorageAccessInfo.ServerSideEncoding;
                this.KeyFileReader.KeyHead.ServerSideEncode = this.StorageAccessInfo.ServerSideEncoding;

                this.ProgressMaximumLength = this.UploadLength + this.KeyFileReader.FileLength;
                // Progress is counted in tenths of a byte: 1,000 data bytes plus a 200-byte key
                // file give a maximum of 12,000.
                this.ProgressMaximumLength *= 10;

                // With RestartMode false, GetSkip never skips a piece, so every key and data piece
                // is sent.
                this.RestartMode = false;
                this.doExec("Exec_Start");
            }
            catch (UserException ex)
            {
                // doExec sets Running to false just before deleting the continue file, so an error
                // at that stage is only logged as "After Upload Error" and no abort is reported
                // for an upload the server already counts as complete.
                if (this.Running)
                {
                    this.SetAbort(ex.Message);
                    this.WriteErrorMessage("Exec_Start", 9997, "Upload Error", ex.Message);
                    this.SaveContinueFile();
                    this.UCSAPIControl.CallAPI_RetryControl(this.API_Abort);
                }
                else
                {
                    this.WriteErrorMessage("Exec_Start", 9997, "After Upload Error", ex.Message);
                }
            }
            catch (Exception ex)
            {
                if (this.Running)
                {
                    this.SetAbort(ex.Message);
                    this.WriteErrorExceptionMessage("Exec_Start", string.Empty, ex);
                    this.SaveContinueFile();
                    this.UCSAPIControl.CallAPI_RetryControl(this.API_Abort);
                }
                else
                {
                    this.WriteErrorExceptionMessage("Exec_Start", "After Upload Error", ex);
                }
            }
        }

        UCSResultInfo doAPI_Start(UCSRestClient inUCSRestClient)
        {
            JsonUpload_Start wJson = new JsonUpload_Start();
            wJson.DatasetID = DatasetID;
            wJson.UploadID = UploadID;
            wJson.UploadAgentType = UploadAgentType;
            wJson.HostID = DTSEnvironments.Instance.HostID;
            wJson.HostName = BRGEnvironments.ComputerName;
            // The file ID comes from the dataset ID, the file path and its creation time, so the
            // same file at the same path resolves to the same ID.
            wJson.FileID = DTSEnvironments.Instance.GetFileID(DatasetID, this.DataReader.FilePath, this.DataReader.FileCreateTime);
            wJson.FolderPath = Path.GetDirectoryName(this.DataReader.FilePath);
            wJson.FileName = Path.GetFileName(this.DataReader.FilePath);
            wJson.FileLength = this.UploadFileLength;
            wJson.UploadPosition = this.UploadPosition;
            wJson.UploadLength = this.UploadLength;
            wJson.FileCreateTime_UTCDateTime = this.DataReader.FileCreateTime;
            wJson.FileUpdateTime_UTCDateTime = this.DataReader.FileLastWriteTime;
            wJson.PieceLength = this.TransportInfo.PieceLength;
            // The description of the key file goes to the server at start; on restart the server
            // returns it, and Exec_Restart rebuilds KeyFile2nd from that string.
            wJson.KeyFile = this.KeyFile2nd;

            return inUCSRestClient.Post(string.Format("/dtsapi/2017-12-27/Owners/{0}/Uploads/", this.OwnerID),
                wJson);
        }
        /// <summary>
        /// Exec Restart
        /// </summary>
        /// <param name="inJsonUpload"></param>
        public void Exec_Restart(JsonUpload inJsonUpload)
        {
            this.DatasetID = inJsonUpload.DatasetID;
            this.UploadID = inJsonUpload.UploadID;
            // Every upload field on a restart comes from the server's record rather than from
            // local state.
            this.UploadFilePath = Path.Combine(inJsonUpload.FolderPath, inJsonUpload.FileName);
            this.UploadFileLength = inJsonUpload.FileLength;
            this.UploadPosition = inJsonUpload.UploadPosition;
            this.UploadLength = inJsonUpload.UploadLength;

            UCSResultInfo wResultInfo;
            try
            {
                wResultInfo = this.UCSAPIControl.CallAPI_RetryControl(this.doAPI_Restart);
            }
            catch (UCSAPIControlBadRequest ex)
            {
                //個別ユーザーエラー
                this.SetAbort(ex.Message);

                //ContinueファイルあったらSave
                this.SaveContinueFile();

                this.UCSAPIControl.CallAPI_RetryControl(this.API_Abort);
                return;
            }
            catch
            {
                throw;
            }
            JsonUpload_Restart_Result wResult = JsonUpload_Restart_Result.GetObject(wResultInfo.Content);

            try
            {
                this.UploadContinueFile = this.doGetRestartContinueFile();
                // The loaded file is written straight back, which rewrites it in the current
                // format with its completed IDs.
                this.SaveContinueFile();

                //TransportInformationの再上書き
                this.TransportInfo = new TransportInfo_Upload(INIUpload.INIInstance, this.UploadContinueFile.SpecifiedInfo, inJsonUpload.PieceLength);

                //KeyFile作成Read
                this.KeyFile2nd = new KeyFile(wResult.KeyFileString);
                this.KeyFilePath = this.UploadContinueFile.KeyFilePath;
                // The key file reader opens the path kept in the continue file, which
                // doGetRestartContinueFile has already confirmed exists.
                this.KeyFileReader = new KeyFileReader(this.KeyFilePath);

                //File
                this.DataReader = new BinaryReader_Simple(this.UploadFilePath, this.UploadPosition);
                // Resuming is refused if the data file's length, creation time or last write time
                // differs from what the server recorded at start.
                this.doCheckUploadFile(inJsonUpload);

                // ServerSide Encoding
                this.StorageAccessInfo = new StorageAccessInfo(wResult);
                this.KeyFile2nd.KeyHead.ServerSideEncode = this.StorageAccessInfo.ServerSideEncoding;
                this.KeyFileReader.KeyHead.ServerSideEncode = this.StorageAccessInfo.ServerSideEncoding;

                this.ProgressMaximumLength = this.UploadLength + this.KeyFileReader.FileLength;
                this.ProgressMaximumLength *= 10;
                // RestartMode true lets GetSkip skip the pieces listed in the continue file.
                this.RestartMode = true;
                this.doExec("Exec_Restart");
            }
            catch (UserException ex)
            {
                if (this.Running)
                {
                    this.SetAbort(ex.Message);
                    this.WriteErrorMessage("Exec_Restart", 9997, "Upload Error", ex.Message);
                    this.SaveContinueFile();
                    this.UCSAPIControl.CallAPI_RetryControl(this.API_Abort);
                }
                else
                {
                    this.WriteErrorMessage("Exec_Restart", 9997, "After Upload Error", ex.Message);
                }
            }
            catch (Exception ex)
            {
                if (this.Running)
                {
                    this.SetAbort(ex.Message);
                    this.WriteErrorExceptionMessage("Exec_Restart", string.Empty, ex);
                    this.SaveContinueFile();
                    this.UCSAPIControl.CallAPI_RetryControl(this.API_Abort);
                }
                else
                {
                    this.WriteErrorExceptionMessage("Exec_Restart", "After Upload Error", ex);
                }
            }
        }

        UCSResultInfo doAPI_Restart(UCSRestClient inUCSRestClient)
        {
            JsonUpload_Restart wJson = new JsonUpload_Restart();
            wJson.HostID = DTSEnvironments.Instance.HostID;
            wJson.HostName = BRGEnvironments.ComputerName;
            // The restart request sends only the host identity; the upload is chosen by the owner
            // and UploadID in the path.
            return inUCSRestClient.Post(string.Format("/dtsapi/2017-12-27/Owners/{0}/Uploads/{1}", this.OwnerID, this.UploadID),
                wJson);
        }

        /// <summary>
        /// Upload File Check
        /// </summary>
        /// <param name="inJsonUpload"></param>
        private void doCheckUploadFile(JsonUpload inJsonUpload)
        {
            if (inJsonUpload.FileLength != this.DataReader.FileLength)
                throw new UserException("UploadFile Length Unmatch : " + this.UploadFilePath);
            // Times are compared through their millisecond-precision saved form, so a difference
            // only below a millisecond does not count as a change.
            if (inJsonUpload.FileCreateTime_UTCDateTime.SaveDateTimeWithMillisec != this.DataReader.FileCreateTime.SaveDateTimeWithMillisec)
                throw new UserException("UploadFile CreateTime Unmatch : " + this.UploadFilePath);
            if (inJsonUpload.FileUpdateTime_UTCDateTime.SaveDateTimeWithMillisec != this.DataReader.FileLastWriteTime.SaveDateTimeWithMillisec)
                throw new UserException("UploadFile LastWriteTime Unmatch : " + this.UploadFilePath);
        }

        /// <summary>
        /// Get Continue File
        /// </summary>
        /// <returns></returns>
        private UploadContinueFile doGetRestartContinueFile()
        {
            // The path is rebuilt from OwnerID and the server's UploadID, the same name the
            // continue file was saved under at start.
            string wContinueFilePath = UploadContinueFile.GetContinueFilePath(this);
            if (!File.Exists(wContinueFilePath))
                throw new UserException("ContinueFile Not Found : " + wContinueFilePath);

            UploadContinueFile wUploadContinueFile = new UploadContinueFile(wContinueFilePath);

            // A continue file whose key file has gone is treated as unusable, because the key
            // records drive which data pieces are read.
            if (!File.Exists(wUploadContinueFile.KeyFilePath))
                throw new UserException("KeyFile Not Found : " + wUploadContinueFile.KeyFilePath);

            return wUploadContinueFile;
        }



        /// <summary>
        /// Exec
        /// </summary>
        private void doExec(string inParantThreadName)
        {
            // Start
            if (this.ProgressStart != null) this.ProgressStart();

            //KeyFile
            {
                string wMethodName = inParantThreadName + "/KeyFile";
                this.WriteInformationMessage(wMethodName, 6100, string.Empty);
                using (UploadQueueControl_KeyFile wQueue = new UploadQueueControl_KeyFile(this,
                    this.KeyFile2nd, this.KeyFilePath))
                {
                    wQueue.Exec(wMethodName);

                    if (wQueue.Abort)
                    {
                        // On abort the continue file is saved first, then the comment is set so
                        // that API_Abort sends it, and only then is the server called.
                        this.SaveContinueFile();
                        this.SetAbort(wQueue.AbortComments);
                        this.UCSAPIControl.CallAPI_RetryControl(this.API_Abort);
                        this.WriteWarningMessage(wMethodName, 6000, string.Empty);
                        return;
                    }

                    if (wQueue.Cancel)
                    {
                        this.SaveContinueFile();
                        this.SetCancel(wQueue.CancelComments);
                        // A cancel is acknowledged with API_AcceptCancel, and the continue file is
                        // kept so the upload can still be resumed.
                        this.UCSAPIControl.CallAPI_RetryControl(this.API_AcceptCancel);
                        this.WriteWarningMessage(wMethodName, 6010, string.Empty);
                        return;
                    }
                }
                this.WriteInformationMessage(wMethodName, 6110, string.Empty);
            }

            //Data
            {
                string wMethodName = inParantThreadName + "/Data";
                this.WriteInformationMessage(wMethodName, 6200, string.Empty);
                using (UploadQueueControl_Data wQueue = new UploadQueueControl_Data(this,
                    this.KeyFileReader, this.DataReader))
                {
                    wQueue.Exec(wMethodName);

                    if (wQueue.Abort)
                    {
                        this.SaveContinueFile();
                        this.SetAbort(wQueue.AbortComments);
                        this.UCSAPIControl.CallAPI_RetryControl(this.API_Abort);
                        this.WriteWarningMessage(wMethodName, 6020, string.Empty);
                        return;
                    }

                    if (wQueue.Cancel)
                    {
                        this.SaveContinueFile();
                        this.SetCancel(wQueue.CancelComments);
                        this.UCSAPIControl.CallAPI_RetryControl(this.API_AcceptCancel);
                        this.WriteWarningMessage(wMethodName, 6030, string.Empty);
                        return;
                    }
                }
                // Reaching this point means the data queue finished without abort or cancel.
                this.WriteInformationMessage(wMethodName, 6210, string.Empty);
            }

            //転送終了の連絡
            this.UCSAPIControl.CallAPI_RetryControl(this.API_Complete);

            //ContinueFileの削除
            this.Running = false;
            // Delete removes the key file, cleans up the uploaded file by its clean type, and
            // removes the continue file last.
            this.UploadContinueFile.Delete();
        }

        /// <summary>
        /// Uploads Complete
        /// </summary>
        /// <returns>UCSResultInfo</returns>
        public UCSResultInfo API_Complete(UCSRestClient inUCSRestClient)
        {
            JsonUpload_AgentAction wJson = new JsonUpload_AgentAction();
            wJson.Action = UploadAgentActionCode.Complete;
            wJson.HostID = DTSEnvironments.Instance.HostID;

            // Complete, Abort and AcceptCancel all use the same Agent endpoint and differ only in
            // the action code and the comment sent.
            return inUCSRestClient.Put(string.Format("/dtsapi/2017-12-27/Owners/{0}/Uploads/{1}/Agent", this.OwnerID, this.UploadID),
                wJson);
        }

        /// <summary>
        /// Uploads Abort
        /// </summary>
        /// <returns>UCSResultInfo</returns>
        public UCSResultInfo API_Abort(UCSRestClient inUCSRestClient)
        {
            JsonUpload_AgentAction wJson = new JsonUpload_AgentAction();
            wJson.Action = UploadAgentActionCode.Abort;
            wJson.HostID = DTSEnvironments.Instance.HostID;
            // Sends whatever AbortComments holds when the call is made, which is why every caller
            // runs SetAbort before this.
            wJson.Comments = this.AbortComments;

            return inUCSRestClient.Put(string.Format("/dtsapi/2017-12-27/Owners/{0}/Uploads/{1}/Agent", this.OwnerID, this.UploadID),
                wJson);
        }

        /// <summary>
        /// Uploads Cancel
        /// </summary>
        /// <returns>UCSResultInfo</returns>
        public UCSResultInfo API_AcceptCancel(UCSRestClient inUCSRestClient)
        {
            JsonUpload_AgentAction wJson = new JsonUpload_AgentAction();
            wJson.Action = UploadAgentActionCode.AcceptCancel;
            wJson.HostID = DTSEnvironments.Instance.HostID;
            // The cancel comment comes from the INI settings, not from the queue's cancel
            // comments.
            wJson.Comments = INIUpload.INIInstance.AcceptCancelComments;

            return inUCSRestClient.Put(string.Format("/dtsapi/2017-12-27/Owners/{0}/Uploads/{1}/Agent", this.OwnerID, this.UploadID),
                wJson);
        }
        #endregion ExecMessage

        /// <summary>
        /// Restart Mode
        /// </summary>
        public bool RestartMode { get; private set; }
    }
}
