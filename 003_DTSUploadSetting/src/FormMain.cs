/*
 * Lists the upload folder watchers held by INIUploadSRV and lets the user add, edit, remove and
 * save them, and start or stop the upload Windows service. Watcher edits go to the list view rows
 * and to INIUploadSRV in memory, and only menuSave_Click writes them out. The service is looked up
 * again on every refresh and shown in the status bar, with timer1 repeating that refresh once a
 * second. Start and stop first call doWaitRefresh, which turns the timer off and waits while
 * m_RefreshingService is set. Their finally blocks turn it back on, so a failed start or stop
 * still resumes polling.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Threading;
using lorrevia.com.Bridge.Common;
using lorrevia.com.DTS.Upload;
using lorrevia.com.DTS.Common;
using lorrevia.com.Bridge.Resources;
using lorrevia.com.UCS.Relay.Common;
using lorrevia.com.UCS.Rest;
using lorrevia.com.Bridge.Rest;
using lorrevia.com.Bridge.Code;
using lorrevia.com.DTS.Json;
using System.Net;

namespace DTSUploadSetting
{
    public partial class FormMain : FormBase
    {
        /// <summary>
        /// Replaced on every doRefreshService() call and may be null; start, stop and the status
        /// display all treat null as "nothing to control".
        /// </summary>
        NTService m_DTSUploadSRV;
        /// <summary>
        /// True only while timer1_Tick is inside its refresh; doWaitRefresh polls it so start and
        /// stop don't overlap a timed refresh.
        /// </summary>
        bool m_RefreshingService;

        /// <summary>
        /// Assigned in FormMain_Load, so the menu handlers that read Updated or add and remove
        /// watchers depend on Load having run.
        /// </summary>
        public INIUploadSRV INIUploadSRV { get; private set; }

        /// <summary>
        /// Assigned in FormMain_Load; supplies the REST client that menuUpdate_Click uses to check
        /// the dataset.
        /// </summary>
        public INIRelayENV INIRelayENV { get; private set; }


        private void doRefreshService()
        {
            // The service is fetched again here rather than kept from the constructor, so each
            // refresh reflects the service as it is now, including its absence.
            this.m_DTSUploadSRV = NTService.GetNTService(BRGEnvironments_Service.DTSUploadSRV);
            doRefreshService(this.m_DTSUploadSRV);
        }

        /// <summary>
        /// Syncs the status label, its image and both sets of Start/Stop menu items with the
        /// service state. With no service, every service control is disabled and hidden and the
        /// label goes back to "???".
        /// </summary>
        private void doRefreshService(NTService inService)
        {
            if (inService == null)
            {
                this.toolServiceStatus.Enabled = false;
                this.toolServiceStatus.Visible = false;
                this.menuServiceStart.Enabled = false;
                this.menuServiceStop.Enabled = false;
                this.menuContextServiceStart.Enabled = false;
                this.menuContextServiceStart.Visible = false;
                this.menuContextServiceStop.Enabled = false;
                this.menuContextServiceStop.Visible = false;
                // Back to the designer's "???", so the status of a service installed again always
                // goes through.
                this.toolServiceStatus.Text = "???";
                // Returning before the status text is composed keeps the null branch from touching
                // inService.
                return;
            }

            inService.WaitSeconds = Int32.MaxValue;
            string status = "Upload Service " + inService.Status.ToString();
            // Skips all image and menu work while the status string is unchanged, so most
            // one-second ticks stop here. For example, two ticks that both read "Upload Service
            // Running" update the controls only on the first. This relies on the controls still
            // matching that text, which is why the null branch puts back "???".
            if (this.toolServiceStatus.Text == status)
            {
                return;
            }
            this.toolServiceStatus.Enabled = true;
            this.toolServiceStatus.Visible = true;
            this.toolServiceStatus.Text = status;

            // Running enables only Stop, Stopped enables only Start, and every other status
            // disables both, showing Pending2 for Pending and PendingB2 otherwise.
            if (inService.Status == NTService.NTServiceStatus.Running)
            {
                this.menuServiceStart.Enabled = false;
                this.menuServiceStop.Enabled = true;
                this.toolServiceStatus.Image = Properties.Resources.Running2;
            }
            else
            {
                this.menuServiceStop.Enabled = false;
                if (inService.Status == NTService.NTServiceStatus.Stopped)
                {
                    this.menuServiceStart.Enabled = true;
                    this.toolServiceStatus.Image = Properties.Resources.stop2;
                }
                else
                {
                    this.menuServiceStart.Enabled = false;
                    if (inService.Status == NTService.NTServiceStatus.Pending)
                    {
                        this.toolServiceStatus.Image = Properties.Resources.Pending2;
                    }
                    else
                    {
                        this.toolServiceStatus.Image = Properties.Resources.PendingB2;
                    }
                }
            }
            // The status-bar context menu copies the main menu and hides what is disabled, so it
            // shows only the action that applies.
            this.menuContextServiceStart.Enabled = this.menuServiceStart.Enabled;
            this.menuContextServiceStart.Visible = this.menuServiceStart.Enabled;
            this.menuContextServiceStop.Enabled = this.menuServiceStop.Enabled;
            this.menuContextServiceStop.Visible = this.menuServiceStop.Enabled;
        }

        private void menuService_Start_Click(object sender, EventArgs e)
        {
            this.SetCursorWait();
            try
            {
                // With unsaved edits, message 1110 offers OK or Cancel; Cancel leaves the service
                // untouched. The true/false result of doStartService is not used here.
                if (this.INIUploadSRV.Updated == true &&
                    this.ResultMessage(MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation, 1110) == DialogResult.Cancel)
                {
                    return;
                }

                doStartService();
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
        /// serviceを起動する。
        /// </summary>
        /// <returns>
        /// true : 起動して、起動済み
        /// false : 起動されていない
        /// </returns>
        private bool doStartService()
        {
            // Runs before the try so timer1 is off for the whole start; the finally turns it back
            // on even after an early return or an exception.
            doWaitRefresh();
            try
            {

                doRefreshService();
                if (this.m_DTSUploadSRV == null)
                {
                    return false;
                }

                // Wait() runs on the freshly fetched instance before its status is read, and an
                // already running service returns true without asking the user.
                this.m_DTSUploadSRV.Wait();
                if (this.m_DTSUploadSRV.Status == NTService.NTServiceStatus.Running)
                {
                    return true;
                }

                // Message 1200 asks for confirmation; Cancel returns false and the service is not
                // started.
                if (this.ResultMessage(MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk, 1200) == DialogResult.Cancel)
                {
                    return false;
                }
                // After Start the status is read again, and true comes back only if it already
                // reads Running at that moment.
                this.m_DTSUploadSRV.Start(BRGEnvironments_Service.Argument_QuickStart);

                doRefreshService();
                if (this.m_DTSUploadSRV.Status == NTService.NTServiceStatus.Running)
                {
                    return true;
                }

                return false;
            }
            finally
            {
                this.timer1.Enabled = true;
            }
        }

        private void menuService_Stop_Click(object sender, EventArgs e)
        {
            this.SetCursorWait();
            try
            {
                doStopService();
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
        private void doStopService()
        {
            // Same pattern as doStartService: timer off during the stop, back on in the finally.
            doWaitRefresh();
            try
            {
                doRefreshService();
                if (this.m_DTSUploadSRV == null)
                {
                    return;
                }

                this.m_DTSUploadSRV.Wait();
                if (this.m_DTSUploadSRV.Status == NTService.NTServiceStatus.Stopped)
                {
                    return;
                }

                // Message 1310 asks Yes or No; No leaves the service running.
                if (this.ResultMessage(MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, 1310) == DialogResult.No)
                {
                    return;
                }
                // This stop call does not wait for the service, so the refresh right after may
                // still show a transitional status, which later ticks bring up to date.
                this.m_DTSUploadSRV.Stop_NoWait();

                doRefreshService();
            }
            finally
            {
                this.timer1.Enabled = true;
            }
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            this.SetCursorWait();
            try
            {
                // Raised around the refresh and cleared in the inner finally, so the flag drops
                // even when the refresh throws.
                this.m_RefreshingService = true;
                try
                {
                    doRefreshService();
                }
                catch (Exception ex)
                {
                    // The error is reported here and the tick ends normally, so the timer keeps
                    // running.
                    this.ExceptionMessage(ex);
                }
                finally
                {
                    this.m_RefreshingService = false;
                }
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
        /// Turns off timer1 so no further tick starts, then repaints and rechecks the flag every
        /// 500 ms; it returns at once when no refresh is in progress. Callers must turn timer1 back
        /// on themselves.
        /// </summary>
        private void doWaitRefresh()
        {
            this.timer1.Enabled = false;
            while (true)
            {
                this.Refresh();

                if (this.m_RefreshingService == false)
                {
                    break;
                }
                Thread.Sleep(500);
            }
        }

        /// <summary>
        /// Builds the controls only: the service is not looked up and timer1 stays off.
        /// </summary>
        public FormMain()
        {
            InitializeComponent();
            // The designer title is passed through INIResource.ReplaceResourceString before it is
            // shown.
            this.Text = INIResource.ReplaceResourceString(this.Text);
        }

        public FormMain(string inSystemCD, ResourceBase inResource)
            : base(inSystemCD, inResource)
        {
            InitializeComponent();
            this.Text = INIResource.ReplaceResourceString(this.Text);

            // The splash covers the first service lookup and stays up at least 500 ms. The timer
            // starts here, but its ticks only arrive once the form's message loop is running.
            using (FormSplash rsplash = new FormSplash())
            {
                rsplash.Show();
                rsplash.Refresh();

                doRefreshService();

                Thread.Sleep(500);
                rsplash.Close();
                this.timer1.Enabled = true;
            }

        }


        private void FormMain_Load(object sender, EventArgs e)
        {
            this.SetCursorWait();
            try
            {
                // Rows are added in the order of INIUploadSRV_Setting_Watchers, one per watcher.
                this.INIUploadSRV = INIUploadSRV.INIInstance;
                this.INIRelayENV = INIRelayENV.GetInstance();

                foreach (INIUploadSRV_Setting_Watcher rINIUploadSRV_Setting_Watcher in this.INIUploadSRV.INIUploadSRV_Setting_Watchers)
                {
                    doAddRow(rINIUploadSRV_Setting_Watcher);
                }

                // Nothing is selected yet, so this hides Update and Remove in the Edit menu.
                doChangeMenu();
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
        /// The try block is empty; the handler only switches the cursor to wait and back.
        /// </summary>
        private void FormMain_Shown(object sender, EventArgs e)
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
        /// Column order matches the designer headers: FolderPath, FileMask, Owner CD, Dataset CD,
        /// Enable. Tag keeps the watcher object itself, so update, remove and FindViewList work on
        /// the same instance that INIUploadSRV holds.
        /// </summary>
        private void doAddRow(INIUploadSRV_Setting_Watcher inINIUploadSRV_Setting_Watcher)
        {
            ListViewItem item = new ListViewItem(inINIUploadSRV_Setting_Watcher.FolderPath);
            item.SubItems.Add(inINIUploadSRV_Setting_Watcher.FileMask);
            item.SubItems.Add(inINIUploadSRV_Setting_Watcher.OwnerCD);
            item.SubItems.Add(inINIUploadSRV_Setting_Watcher.DatasetCD);
            item.SubItems.Add(inINIUploadSRV_Setting_Watcher.Enable.ToString());
            item.Tag = inINIUploadSRV_Setting_Watcher;
            this.listView1.Items.Add(item);
        }

        private void listView1_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.SetCursorWait();
            try
            {
                doChangeMenu();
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
        /// Zero selected rows hide Update and Remove, one row shows both, and more than one shows
        /// only Remove. listView1 has MultiSelect off, so the last branch is not reached through
        /// the list.
        /// </summary>
        private void doChangeMenu()
        {
            if (this.listView1.SelectedItems.Count == 0)
            {
                this.menuUpdate.Enabled = false;
                this.menuRemove.Enabled = false;
            }
            else if (this.listView1.SelectedItems.Count == 1)
            {
                this.menuUpdate.Enabled = true;
                this.menuRemove.Enabled = true;
            }
            else
            {
                this.menuUpdate.Enabled = false;
                this.menuRemove.Enabled = true;
            }
            this.menuUpdate.Visible = this.menuUpdate.Enabled;
            this.menuRemove.Visible = this.menuRemove.Enabled;
        }

        private void menuExit_Click(object sender, EventArgs e)
        {
            this.SetCursorWait();
            try
            {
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

        private void menuAdd_Click(object sender, EventArgs e)
        {
            this.SetCursorWait();
            try
            {
                // The dialog fills a new watcher, and only OK puts it in the list and in
                // INIUploadSRV; the file changes only on Save.
                FormObject1 rForm = new FormObject1(this, new INIUploadSRV_Setting_Watcher());
                if (rForm.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }

                doAddRow(rForm.INIUploadSRV_Setting_Watcher);
                this.INIUploadSRV.AddINIUploadSRV_Setting_Watcher(rForm.INIUploadSRV_Setting_Watcher);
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
        /// Also wired to listView1.DoubleClick and to the context menu. The dataset is checked
        /// against the REST API before the dialog opens. An unauthorized reply shows 9810, another
        /// BRGRestException shows 9800 with its message, and any other exception goes to the outer
        /// catch.
        /// </summary>
        private void menuUpdate_Click(object sender, EventArgs e)
        {
            this.SetCursorWait();
            try
            {
                if (this.listView1.SelectedItems.Count == 0)
                {
                    return;
                }

                ListViewItem item = this.listView1.SelectedItems[0];

                // doCheckDataset writes DatasetCD and DatasetName into this object before the
                // dialog, so those values stay even if the dialog is cancelled.
                INIUploadSRV_Setting_Watcher tINIUploadSRV_Setting_Watcher = (INIUploadSRV_Setting_Watcher)item.Tag;

                try
                {
                    using (UCSRestClient rUCSRestClient = INIRelayENV.GetUCSRestClient())
                    {
                        if (doCheckDataset(rUCSRestClient, tINIUploadSRV_Setting_Watcher) == false)
                        {
                            return;
                        }
                    }
                }
                catch (UCSUnauthorizedException)
                {
                    this.ErrorMessage(9810);
                    return;

                }
                catch (BRGRestException ex)
                {
                    this.ErrorMessage(9800, ex.Message);
                    return;
                }
                catch
                {
                    // Everything else is rethrown to the outer catch, which shows it through
                    // ExceptionMessage.
                    throw;
                }

                // The dialog edits the tagged object in place, so after OK only the row texts need
                // refreshing.
                FormObject1 rForm = new FormObject1(this, tINIUploadSRV_Setting_Watcher);
                if (rForm.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }

                // SubItems[0] is the item's own text, the FolderPath column.
                item.SubItems[0].Text = tINIUploadSRV_Setting_Watcher.FolderPath;
                item.SubItems[1].Text = tINIUploadSRV_Setting_Watcher.FileMask;
                item.SubItems[2].Text = tINIUploadSRV_Setting_Watcher.OwnerCD;
                item.SubItems[3].Text = tINIUploadSRV_Setting_Watcher.DatasetCD;
                item.SubItems[4].Text = tINIUploadSRV_Setting_Watcher.Enable.ToString();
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
        /// Gets the owner's dataset by OwnerID and DatasetID, not by the CD codes. A non-OK reply
        /// with OwnerUnknown shows 2020 and one with DatasetUnknown shows 2030, both returning
        /// false. Any other error throws the result's exception.
        /// </summary>
        private bool doCheckDataset(UCSRestClient inUCSRestClient, INIUploadSRV_Setting_Watcher inINIUploadSRV_Setting_Watcher)
        {
            UCSResultInfo rUCSResultInfo = inUCSRestClient.Get(string.Format("/dtsapi/2017-12-27/Owners/{0}/Datasets/{1}",
                inINIUploadSRV_Setting_Watcher.OwnerID, inINIUploadSRV_Setting_Watcher.DatasetID));

            if (rUCSResultInfo.HttpStatus != HttpStatusCode.OK)
            {
                if (rUCSResultInfo.BadRequest_ErrorCD == (int)JsonErrorResult.ApiErrorCodeValue.OwnerUnknown)
                {
                    this.ErrorMessage(2020);
                    return false;
                }
                if (rUCSResultInfo.BadRequest_ErrorCD == (int)JsonErrorResult.ApiErrorCodeValue.DatasetUnknown)
                {
                    this.ErrorMessage(2030);
                    return false;
                }

                throw rUCSResultInfo.UCSBadRequestException;

            }

            // On success the dataset's CD and name from the JSON reply overwrite the watcher's
            // values, and true lets the edit go on.
            JsonDataset rJsonDataset = JsonDataset.GetObject(rUCSResultInfo.Content);
            inINIUploadSRV_Setting_Watcher.DatasetCD = rJsonDataset.DatasetCD;
            inINIUploadSRV_Setting_Watcher.DatasetName = rJsonDataset.DatasetName;
            return true;
        }

        private void menuRemove_Click(object sender, EventArgs e)
        {
            this.SetCursorWait();
            try
            {
                if (this.listView1.SelectedItems.Count == 0)
                {
                    return;
                }

                // One confirmation, message 4000, covers the whole selection.
                if (this.ResultMessage(MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation, 4000) == DialogResult.Cancel)
                {
                    return;
                }

                foreach (ListViewItem item in this.listView1.SelectedItems)
                {
                    INIUploadSRV_Setting_Watcher tINIUploadSRV_Setting_Watcher = (INIUploadSRV_Setting_Watcher)item.Tag;
                    this.listView1.Items.Remove(item);
                    // The row and the INIUploadSRV entry are removed together so list and settings
                    // stay in step.
                    this.INIUploadSRV.RemoveINIUploadSRV_Setting_Watcher(tINIUploadSRV_Setting_Watcher);
                }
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
        /// Applies the same rules as doChangeMenu to the context menu each time it opens, since
        /// SelectedIndexChanged updates only the main menu.
        /// </summary>
        private void contextMenuStrip1_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            this.SetCursorWait();
            try
            {
                if (this.listView1.SelectedItems.Count == 0)
                {
                    this.menuContextUpdate.Enabled = false;
                    this.menuContextRemove.Enabled = false;
                }
                else if (this.listView1.SelectedItems.Count == 1)
                {
                    this.menuContextUpdate.Enabled = true;
                    this.menuContextRemove.Enabled = true;
                }
                else
                {
                    this.menuContextUpdate.Enabled = false;
                    this.menuContextRemove.Enabled = true;
                }
                this.menuContextUpdate.Visible = this.menuContextUpdate.Enabled;
                this.menuContextRemove.Visible = this.menuContextRemove.Enabled;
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
        /// FolderPath、FileMask、OwnerID、DatasetID重複のチェック
        /// </summary>
        public bool FindViewList(INIUploadSRV_Setting_Watcher inINIUploadSRV_Setting_Watcher)
        {
            // Returns true when another row has an equal folder by FileControl.CompareFolderPath,
            // the same FileMask ignoring case, and the same OwnerID and DatasetID. The object
            // passed in is skipped by reference, so an existing entry being edited doesn't match
            // itself. For example, "*.CSV" against a stored "*.csv" with the same folder, owner
            // and dataset returns true.
            foreach (ListViewItem item in this.listView1.Items)
            {
                INIUploadSRV_Setting_Watcher tINIUploadSRV_Setting_Watcher = (INIUploadSRV_Setting_Watcher)(item.Tag);
                if (object.ReferenceEquals(inINIUploadSRV_Setting_Watcher, tINIUploadSRV_Setting_Watcher) == true)
                {
                    continue;
                }

                if (FileControl.CompareFolderPath(tINIUploadSRV_Setting_Watcher.FolderPath, inINIUploadSRV_Setting_Watcher.FolderPath) == true &&
                    string.Compare(tINIUploadSRV_Setting_Watcher.FileMask, inINIUploadSRV_Setting_Watcher.FileMask, true) == 0 &&
                    tINIUploadSRV_Setting_Watcher.OwnerID == inINIUploadSRV_Setting_Watcher.OwnerID &&
                    tINIUploadSRV_Setting_Watcher.DatasetID == inINIUploadSRV_Setting_Watcher.DatasetID)
                {
                    return true;
                }

            }
            return false;
        }
        private void FormMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            this.SetCursorWait();
            try
            {
                // Only unsaved edits prompt; Cancel on message 1100 sets e.Cancel and the form
                // stays open. Exit reaches this through Close().
                if (this.INIUploadSRV.Updated == true &&
                    this.ResultMessage(MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation, 1100) == DialogResult.Cancel)
                {
                    e.Cancel = true;
                }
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

        private void menuSave_Click(object sender, EventArgs e)
        {
            this.SetCursorWait();
            try
            {
                // Save runs first and the service is refreshed afterwards, so the message picks
                // its text from the current service state.
                this.INIUploadSRV.Save();

                doRefreshService();
                // Start is enabled only when the service reads Stopped, giving message 1010.
                // Running, any other status, or no service gives 1000.
                if (this.menuServiceStart.Enabled == true)
                {
                    this.InformationMessage(1010);
                }
                else
                {
                    this.InformationMessage(1000);
                }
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

        private void menuStorageInfo_Click(object sender, EventArgs e)
        {
            this.SetCursorWait();
            try
            {
                // Opened modally; its result is not used.
                FormStorageAccessInfo rForm = new FormStorageAccessInfo();
                rForm.ShowDialog(this);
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
