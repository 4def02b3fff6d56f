/*
 * Dialog for editing one folder-watch upload setting, where control reaches the fields only
 * through the event handlers wired in InitializeComponent. The Shown handler copies the watcher
 * object's values into the controls. The OK handler runs doCheckData, which checks the local
 * folder and input fields, queries the REST service for the dataset and upload permission, and
 * then checks the performance settings. Only after all checks pass are the control values written
 * back into the watcher object that the caller passed in, and the dialog closes with
 * DialogResult.OK. Cancel closes with DialogResult.Cancel.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO;

using lorrevia.com.Bridge.Common;
using lorrevia.com.DTS.Common;
using lorrevia.com.DTS.Json;
using lorrevia.com.DTS.Upload;
using lorrevia.com.UCS.Rest;

namespace DTSUploadSetting
{
    public partial class FormObject1 : lorrevia.com.Bridge.Common.FormBase
    {
        /// <summary>
        /// 本画面の親画面のインスタンスを保持する
        /// </summary>
        public FormMain FormMain { get; private set; }
        /// <summary>
        /// 本画面が対象とするINIUploadSRV_Setting_Watcher情報
        /// </summary>
        public INIUploadSRV_Setting_Watcher INIUploadSRV_Setting_Watcher { get; private set; }
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="inFormMain">親画面のオブジェクト</param>
        /// <param name="inINIUploadSRV_Setting_Watcher">INIUploadSRV_Setting_Watcher情報</param>
        public FormObject1(FormMain inFormMain, INIUploadSRV_Setting_Watcher inINIUploadSRV_Setting_Watcher)
        {
            // Must run before the parent and watcher references are used, because every handler
            // below works on the controls it creates.
            this.InitializeComponent();

            this.FormMain = inFormMain;

            // The caller's watcher object itself is kept, not a copy, so the assignments in
            // buttonOK_Click change that object directly.
            this.INIUploadSRV_Setting_Watcher = inINIUploadSRV_Setting_Watcher;

        }

        /// <summary>
        /// 本画面がロードされた際に実行
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FormObject1_Load(object sender, EventArgs e)
        {
            this.SetCursorWait();

            try
            {
            }
            finally
            {
                this.SetCursorNormal();
            }
        }

        /// <summary>
        /// 本画面が表示された際に実行
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FormObject1_Shown(object sender, EventArgs e)
        {
            // The handler fills the controls from the watcher here rather than in the Load
            // handler, so an exception is reported through ExceptionMessage and the cursor is
            // restored in finally.
            this.SetCursorWait();

            try
            {
                //フォルダパス
                if (!string.IsNullOrEmpty(this.INIUploadSRV_Setting_Watcher.FolderPath))
                {
                    this.textBoxFolderPath.Text = this.INIUploadSRV_Setting_Watcher.FolderPath;
                    // A watcher that already has a folder path gets it locked: the text box
                    // becomes read-only and the browse button is disabled, so only an empty path
                    // can be chosen or typed.
                    this.textBoxFolderPath.ReadOnly = true;
                    this.textBoxFolderPath.TabStop = false;
                    this.buttonFolderPath.Enabled = false;
                    this.buttonFolderPath.TabStop = false;
                }
                //ファイルマスク
                this.textBoxFileMask.Text = this.INIUploadSRV_Setting_Watcher.FileMask;
                //書出し完了を判定する秒数
                this.textBoxWriteWatch.Text = this.INIUploadSRV_Setting_Watcher.WriteWatchSeconds.ToString();
                //ファイルクリーンアップ方法
                if (this.INIUploadSRV_Setting_Watcher.FileCleanType == FileCleanTypeCode.Backup) 
                {
                    // Combo index 0 is "Backup" and index 1 is "Remove"; any FileCleanType other
                    // than Backup shows as index 1, matching how buttonOK_Click maps index 1 back
                    // to Delete.
                    this.comboBoxFileCleanType.SelectedIndex = 0; 
                }
                else
                {
                    this.comboBoxFileCleanType.SelectedIndex = 1;
                }
                //フォルダブラウザーダイアログ
                if (!string.IsNullOrEmpty(this.textBoxFolderPath.Text))
                {
                    // Seeds the folder dialog so that it opens at the current path when a path is
                    // set.
                    this.folderBrowserDialog1.SelectedPath = this.textBoxFolderPath.Text;
                }
                //オーナーCD
                this.textBoxOwnerCD.Text = this.INIUploadSRV_Setting_Watcher.OwnerCD;
                //データセットCD
                this.textBoxDatasetCD.Text = this.INIUploadSRV_Setting_Watcher.DatasetCD;
                //データセット名
                this.textBoxDatasetName.Text = this.INIUploadSRV_Setting_Watcher.DatasetName;
                //データセット種別名
                if (string.IsNullOrEmpty(this.INIUploadSRV_Setting_Watcher.DatasetCD)) {
                    // With no DatasetCD the type box is left blank even if DatasetType holds a
                    // value.
                    this.textBoxDatasetType.Text = string.Empty;
                }
                else if (this.INIUploadSRV_Setting_Watcher.DatasetType == DatasetTypeCode.DraviriaDTS)
                {
                    this.textBoxDatasetType.Text = INIUploadSRV_Setting_Watcher.DatasetType.ToString();
                }
                else
                {
                    // Other dataset types show the enum name followed by a bracketed storage
                    // label.
                    StringBuilder sb = new StringBuilder(INIUploadSRV_Setting_Watcher.DatasetType.ToString());
                    sb.Append("[");
                    sb.Append("Amazon S3");
                    sb.Append("]");
                    this.textBoxDatasetType.Text = sb.ToString();
                }
                //ネットワーク平均帯域幅 [Mbps]
                if (!this.INIUploadSRV_Setting_Watcher.NetworkBandwidthMbps.HasValue) {
                    // A watcher with no bandwidth of its own shows the default from
                    // INIUpload.INIInstance, so pressing OK stores that default as an explicit
                    // value.
                    this.comboBoxBandwidth.Text = INIUpload.INIInstance.Default_NetworkBandwidthMbps.ToString();
                }
                else {
                    this.comboBoxBandwidth.Text = INIUploadSRV_Setting_Watcher.NetworkBandwidthMbps.ToString();
                }
                //Transfer Acceleration
                if (this.INIUploadSRV_Setting_Watcher.DatasetType == DatasetTypeCode.DraviriaDTS)
                {
                    // This dataset type cannot use acceleration (doCheckPerformance rejects it),
                    // so the box is always shown unchecked for it, whatever the stored flag says.
                    this.checkBoxTransferAcceleration.Checked = false;
                }
                else
                {
                    this.checkBoxTransferAcceleration.Checked = this.INIUploadSRV_Setting_Watcher.TransferAcceleration;
                }
                //処理対象にする
                this.checkBoxEnable.Checked = this.INIUploadSRV_Setting_Watcher.Enable;
                //OKボタンにフォーカス
                this.buttonOK.Focus();
            }
            catch (Exception ex)
            {
                this.ExceptionMessage(ex);
            }
            finally
            {
                this.SetCursorNormal();
            }
        }

        /// <summary>
        /// 対象ファイルフォルダパス選択ボタンクリック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonFolderPath_Click(object sender, EventArgs e)
        {
            // Lets the user pick the watch folder; it is only reachable when the Shown handler
            // left the browse button enabled.
            this.SetCursorWait();

            try
            {
                this.folderBrowserDialog1.Description = "Select Watch Folder";
                this.folderBrowserDialog1.ShowNewFolderButton = true;

                // Cancelling the folder dialog keeps the previous text; the early return still
                // runs the finally block, which restores the cursor.
                if (this.folderBrowserDialog1.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }

                this.textBoxFolderPath.Text = this.folderBrowserDialog1.SelectedPath;
            }
            catch (Exception ex)
            {
                this.ExceptionMessage(ex);
            }
            finally
            {
                this.SetCursorNormal();
            }
        }

        /// <summary>
        /// OKボタンクリック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonOK_Click(object sender, EventArgs e)
        {
            this.SetCursorWait();

            try
            {
                JsonDataset outJsonDataset;
                // A false result means a check has already shown its message and focused the
                // offending control, so the handler just returns and leaves the dialog open.
                if (!this.doCheckData(out outJsonDataset))
                {
                    return;
                }

                this.INIUploadSRV_Setting_Watcher.FolderPath = this.textBoxFolderPath.Text;
                this.INIUploadSRV_Setting_Watcher.FileMask = this.textBoxFileMask.Text;
                // int.Parse does not throw here, because doCheckWatchFilePath has already trimmed
                // this text and confirmed it parses as a non-negative integer.
                this.INIUploadSRV_Setting_Watcher.WriteWatchSeconds = int.Parse(this.textBoxWriteWatch.Text);
                if (this.comboBoxFileCleanType.SelectedIndex == 0)
                {
                    this.INIUploadSRV_Setting_Watcher.FileCleanType = FileCleanTypeCode.Backup;
                }
                else
                {
                    this.INIUploadSRV_Setting_Watcher.FileCleanType = FileCleanTypeCode.Delete;
                }
                this.INIUploadSRV_Setting_Watcher.OwnerCD = this.textBoxOwnerCD.Text;
                // DatasetID, DatasetName, DatasetType and StorageType come from the server's
                // dataset record rather than from the read-only text boxes, so they match the
                // dataset that was found.
                this.INIUploadSRV_Setting_Watcher.DatasetID = outJsonDataset.DatasetID;
                this.INIUploadSRV_Setting_Watcher.DatasetCD = this.textBoxDatasetCD.Text;
                this.INIUploadSRV_Setting_Watcher.DatasetName = outJsonDataset.DatasetName;
                this.INIUploadSRV_Setting_Watcher.DatasetType = outJsonDataset.DatasetType;
                this.INIUploadSRV_Setting_Watcher.StorageType = outJsonDataset.StorageType;
                // int.Parse is covered by doCheckPerformance, which has already trimmed the text
                // and range-checked it.
                this.INIUploadSRV_Setting_Watcher.NetworkBandwidthMbps = int.Parse(this.comboBoxBandwidth.Text);
                this.INIUploadSRV_Setting_Watcher.TransferAcceleration = this.checkBoxTransferAcceleration.Checked;
                this.INIUploadSRV_Setting_Watcher.Enable = this.checkBoxEnable.Checked;

                // FormMain.FindViewList is given the already-updated watcher; on a match, message
                // 2200 is shown, focus moves to the dataset code, and the dialog stays open.
                if (this.FormMain.FindViewList(this.INIUploadSRV_Setting_Watcher))
                {
                    this.ErrorMessage(2200);
                    this.textBoxDatasetCD.Focus();
                    return;
                }

                // Setting DialogResult before Close lets the caller tell an accepted edit apart
                // from a cancel.
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
            catch (Exception ex)
            {
                this.ExceptionMessage(ex);
            }
            finally
            {
                this.SetCursorNormal();
            }
        }

        /// <summary>
        /// Runs the checks cheapest first: local folder and field checks need no network, then the
        /// dataset lookup and permission query share one REST client, and the performance check
        /// runs last because it needs the dataset's type. Returns true only when every stage
        /// passes, with outJsonDataset holding the server's dataset.
        /// </summary>
        private bool doCheckData(out JsonDataset outJsonDataset)
        {
            outJsonDataset = null;

            //watchディレクトリのチェック
            if (!this.doCheckWatchFilePath())
            {
                return false;
            }

            //REST Clientの取得
            try
            {
                // The client comes from the parent's INIRelayENV and is disposed by using when the
                // two server checks finish or throw.
                using (UCSRestClient ucsRestClient = this.FormMain.INIRelayENV.GetUCSRestClient())
                {
                    //入力データセットの存在チェック
                    outJsonDataset = this.doCheckDataset(ucsRestClient);
                    if (outJsonDataset == null)
                    {
                        return false;
                    }

                    //アップロード権限のチェック
                    if (!this.doCheckPermit(ucsRestClient, outJsonDataset))
                    {
                        // outJsonDataset may already be set when this returns false; the caller
                        // ignores it on a false result.
                        return false;
                    }
                }
            }
            catch (UCSUnauthorizedException)
            {
                // This catch comes first, so an unauthorized failure is handled here with message
                // 9810 even if its type also derives from BRGRestException.
                this.ErrorMessage(9810);
                return false;
            }
            catch (lorrevia.com.Bridge.Rest.BRGRestException ex)
            {
                // Other REST failures, including a UCSBadRequestException rethrown by the helpers
                // below if it is a BRGRestException, show message 9800 with the exception text.
                this.ErrorMessage(9800, ex.Message);
                return false;
            }
            catch
            {
                // Any other exception goes up to buttonOK_Click, whose catch reports it through
                // ExceptionMessage.
                throw;
            }

            //Performanceのチェック
            if (!this.doCheckPerformance(outJsonDataset))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Each field is trimmed and the trimmed value is written back into its control before it
        /// is tested, so later parsing and the values saved in buttonOK_Click use the trimmed text.
        /// The first failure shows a message naming the field label, focuses that field and returns
        /// false.
        /// </summary>
        private bool doCheckWatchFilePath()
        {
            //フォルダパスのチェック（パスの記述方法)
            this.textBoxFolderPath.Text = this.textBoxFolderPath.Text.Trim();
            if (string.IsNullOrEmpty(this.textBoxFolderPath.Text))
            {
                this.ErrorMessage(2000, this.labelFolderPath.Text);
                this.textBoxFolderPath.Focus();
                return false;
            }

            //フォルダパスの存在チェック
            DirectoryInfo outDirectoryInfo;
            // The path's form is checked first, and only a path whose form passes is checked for
            // existence below, using the DirectoryInfo that CheckFolderPath supplies.
            if (FileControl.CheckFolderPath(this.textBoxFolderPath.Text, out outDirectoryInfo) != CheckPathResultCode.OK)
            {
                this.ErrorMessage(2010, this.labelFolderPath.Text);
                this.textBoxFolderPath.Focus();
                return false;
            }

            //ディレクトリの存在チェック
            if (!outDirectoryInfo.Exists)
            {
                this.ErrorMessage(2080, this.labelFolderPath.Text);
                this.textBoxFolderPath.Focus();
                return false;
            }

            //ファイルマスク
            this.textBoxFileMask.Text = this.textBoxFileMask.Text.Trim();
            if (string.IsNullOrEmpty(this.textBoxFileMask.Text))
            {
                this.ErrorMessage(2000, this.labelFileMask.Text);
                this.textBoxFileMask.Focus();
                return false;
            }

            //チェックを行うウェイト秒
            this.textBoxWriteWatch.Text = this.textBoxWriteWatch.Text.Trim();
            if (string.IsNullOrEmpty(this.textBoxWriteWatch.Text))
            {
                this.ErrorMessage(2000, this.labelWriteWatch.Text);
                this.textBoxWriteWatch.Focus();
                return false;
            }

            int seconds;
            // Non-numeric input such as "abc" fails here, while "-1" parses but is rejected by the
            // next check; "0" is accepted.
            if (!int.TryParse(this.textBoxWriteWatch.Text, out seconds))
            {
                this.ErrorMessage(2010, this.labelWriteWatch.Text);
                this.textBoxWriteWatch.Focus();
                return false;
            }

            if (seconds < 0)
            {
                this.ErrorMessage(2010, this.labelWriteWatch.Text);
                this.textBoxWriteWatch.Focus();
                return false;
            }

            return true;
        }

        /// <summary>
        /// データセットの存在チェック
        /// </summary>
        /// <returns>対象データセット、エラー時はnull</returns>
        private JsonDataset doCheckDataset(UCSRestClient inUCSRestClient)
        {
            //OwnerCDのチェック（未入力）
            this.textBoxOwnerCD.Text = this.textBoxOwnerCD.Text.Trim();
            // The owner code is trimmed, tested for emptiness, then validated and normalized by
            // Code_OwnerCD.Check_All. The normalized form replaces the text box contents, so
            // doCheckPermit can derive the same owner ID from the box later.
            if (string.IsNullOrEmpty(this.textBoxOwnerCD.Text))
            {
                this.ErrorMessage(2000, this.labelOwnerCD.Text);
                this.textBoxOwnerCD.Focus();
                return null;
            }

            //OwnerCDのチェック（フォーマット）
            string textBoxOwnerCD_CD;
            if (Code_OwnerCD.Check_All(this.textBoxOwnerCD.Text, out textBoxOwnerCD_CD) != Code_OwnerCD.CheckResultCode.OK)
            {
                this.ErrorMessage(2010, this.labelOwnerCD.Text);
                this.textBoxOwnerCD.Focus();
                return null;
            }

            // The owner ID used in the REST path is derived from the normalized code, not from the
            // raw input.
            string vOwnerID = Code_OwnerCD.GetID(textBoxOwnerCD_CD);
            this.textBoxOwnerCD.Text = textBoxOwnerCD_CD;

            //DatasetCDのチェック（未入力）
            this.textBoxDatasetCD.Text = this.textBoxDatasetCD.Text.Trim();
            if (string.IsNullOrEmpty(this.textBoxDatasetCD.Text))
            {
                this.ErrorMessage(2000, this.labelDatasetCD.Text);
                this.textBoxDatasetCD.Focus();
                return null;
            }

            //DatasetCDのチェック（フォーマット）
            string textBoxDatasetCD_CD;
            // The dataset code follows the same pattern: trim, test for empty, validate, then
            // write the normalized code back into the box before the lookup.
            if (Code_DatasetCD.Check(this.textBoxDatasetCD.Text, out textBoxDatasetCD_CD) != Code_DatasetCD.CheckResultCode.OK)
            {
                this.ErrorMessage(2010, this.labelDatasetCD.Text);
                this.textBoxDatasetCD.Focus();
                return null;
            }

            this.textBoxDatasetCD.Text = textBoxDatasetCD_CD;

            //データセット情報の取得
            return doGetJsonDataset(inUCSRestClient, vOwnerID, this.textBoxDatasetCD.Text);
        }


        /// <summary>
        /// データセット情報の取得
        /// </summary>
        /// <param name="inUCSRestClient"></param>
        /// <param name="inOwnerID"></param>
        /// <param name="inDatasetCD"></param>
        /// <returns>対象データセット</returns>
        private JsonDataset doGetJsonDataset(UCSRestClient inUCSRestClient, string inOwnerID, string inDatasetCD)
        {
            // Looks up the dataset by owner ID and dataset code (the cd@ form of the path). A 200
            // response is deserialized into the returned dataset.
            UCSResultInfo ucsResultInfo = inUCSRestClient.Get(string.Format("/dtsapi/2017-12-27/Owners/{0}/Datasets/cd@{1}", inOwnerID, inDatasetCD));

            //データ取得成功
            if (ucsResultInfo.HttpStatus == System.Net.HttpStatusCode.OK)
            {
                return JsonDataset.GetObject(ucsResultInfo.Content);
            }

            //OwnerIDが不正
            if (ucsResultInfo.BadRequest_ErrorCD == (int)JsonErrorResult.ApiErrorCodeValue.OwnerUnknown)
            {
                // A known "unknown owner" or "unknown dataset" API error becomes a user message,
                // focus on the related field and a null result; any other failure throws
                // UCSBadRequestException to doCheckData.
                this.ErrorMessage(2020);
                this.textBoxOwnerCD.Focus();
                return null;
            }
            //DatasetCDが不正
            if (ucsResultInfo.BadRequest_ErrorCD == (int)JsonErrorResult.ApiErrorCodeValue.DatasetUnknown)
            {
                this.ErrorMessage(2030);
                this.textBoxDatasetCD.Focus();
                return null;
            }

            //そのほかのエラーはサーバエラー
            throw ucsResultInfo.UCSBadRequestException;

        }

        /// <summary>
        /// アップロード権限のチェック
        /// </summary>
        /// <param name="inUCSRestClient"></param>
        /// <param name="inJsonDataset"></param>
        /// <returns></returns>
        private bool doCheckPermit(UCSRestClient inUCSRestClient, JsonDataset inJsonDataset)
        {
            // Reads the upload permission for the dataset by its server ID. The owner ID is
            // derived again from the text box, which relies on doCheckDataset having already
            // normalized it.
            UCSResultInfo ucsResultInfo = inUCSRestClient.Get(string.Format("/dtsapi/2017-12-27/Owners/{0}/Datasets/{1}/Permit",
                                                                                 Code_OwnerCD.GetID(this.textBoxOwnerCD.Text),
                                                                                 inJsonDataset.DatasetID));

            //データ取得失敗
            if (ucsResultInfo.HttpStatus != System.Net.HttpStatusCode.OK)
            {
                //OwnerIDが不正
                if (ucsResultInfo.BadRequest_ErrorCD == (int)JsonErrorResult.ApiErrorCodeValue.OwnerUnknown)
                {
                    this.ErrorMessage(2020);
                    this.textBoxOwnerCD.Focus();
                    return false;
                }
                //DatasetCDが不正
                if (ucsResultInfo.BadRequest_ErrorCD == (int)JsonErrorResult.ApiErrorCodeValue.DatasetUnknown)
                {
                    this.ErrorMessage(2030);
                    this.textBoxDatasetCD.Focus();
                    return false;
                }

                //そのほかのエラーはサーバエラー
                throw ucsResultInfo.UCSBadRequestException;
                
            }

            // Parsed only after a 200 response; a permission record with AllowUpload false shows
            // message 2100 and keeps the dialog open.
            var jsonDatasetPermitResult = JsonDataset_Permit_Result.GetObject(ucsResultInfo.Content);

            if (!jsonDatasetPermitResult.AllowUpload)
            {
                this.ErrorMessage(2100);
                this.textBoxDatasetCD.Focus();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Performanceのチェック
        /// </summary>
        /// <returns></returns>
        private bool doCheckPerformance(JsonDataset inJsonDataset)
        {
            // The upper bandwidth limit comes from INIDTSEnvironments rather than from the combo
            // box list, so a value typed into the editable combo is also bounded.
            INIDTSEnvironments iniDTSEnvironments = INIDTSEnvironments.INIInstance;

            //属性情報のネットワーク帯域幅の値 
            this.comboBoxBandwidth.Text = this.comboBoxBandwidth.Text.Trim();
            if (string.IsNullOrEmpty(this.comboBoxBandwidth.Text))
            {
                this.ErrorMessage(2000, this.labelBandwidth.Text);
                this.comboBoxBandwidth.Focus();
                return false;
            }

            int networkBandwidthMbps;
            // After parsing, the value must be at least 8, no more than
            // MaximumNetworkBandwidthMbps, and a multiple of 8; both range failures use message
            // 2060.
            if (!int.TryParse(this.comboBoxBandwidth.Text, out networkBandwidthMbps))
            {
                this.ErrorMessage(2010, this.labelBandwidth.Text);
                this.comboBoxBandwidth.Focus();
                return false;
            }

            //8以上IniのMaximumNetworkBandwidthMbps以下の値でかつ8の倍数であること
            if (networkBandwidthMbps < 8)
            {
                this.ErrorMessage(2060, this.labelBandwidth.Text, iniDTSEnvironments.MaximumNetworkBandwidthMbps.ToString());
                this.comboBoxBandwidth.Focus();
                return false;
            }
            if (networkBandwidthMbps > iniDTSEnvironments.MaximumNetworkBandwidthMbps)
            {
                this.ErrorMessage(2060, this.labelBandwidth.Text, iniDTSEnvironments.MaximumNetworkBandwidthMbps.ToString());
                this.comboBoxBandwidth.Focus();
                return false;
            }

            // Integer division tests for a multiple of 8: 64 gives quotient 8, and 8*8 = 64
            // passes; 20 gives quotient 2, and 2*8 = 16 ≠ 20, so message 2070 is shown.
            int quotient = networkBandwidthMbps / 8;
            if ((networkBandwidthMbps != (quotient * 8)))
            {
                this.ErrorMessage(2070, this.labelBandwidth.Text);
                this.comboBoxBandwidth.Focus();
                return false;
            }

            //データセット種別が DTS Upload用ならばTransfer Accelerationは選択できない
            if (this.checkBoxTransferAcceleration.Checked && (inJsonDataset.DatasetType == DatasetTypeCode.DraviriaDTS))
            {
                // The type test uses the dataset returned by the server, so it applies even when
                // the stored watcher had a different type.
                this.ErrorMessage(2090, this.labelBandwidth.Text);
                this.checkBoxTransferAcceleration.Focus();
                return false;
            }

            return true;
        }

        /// <summary>
        /// キャンセルボタンクリック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            this.SetCursorWait();

            try
            {
                // The form's CancelButton is this button, so pressing Esc takes this same path and
                // closes the dialog without writing anything to the watcher.
                this.DialogResult = DialogResult.Cancel;
                this.Close();
            }
            catch (Exception ex)
            {
                this.ExceptionMessage(ex);
            }
            finally
            {
                this.SetCursorNormal();
            }
        }
    }
}
