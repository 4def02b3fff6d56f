using lorrevia.com.Bridge.Common;
using lorrevia.com.DTS.Common;
using lorrevia.com.DTS.Resource;
using lorrevia.com.DTS.Upload;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace lorrevia.com.Tests
{
    /// <summary>
    /// DTSUploadSetting's forms driven in process under Xvfb, against the relay stand-in.
    /// </summary>
    [Collection("DTS")]
    public class FormTests : IDisposable
    {
        private readonly StandInFixture m_Fixture;
        private readonly string m_INIFolder;
        private readonly DTSResource m_Resource = new DTSResource("DTSUploadSetting");
        private FormDriver m_Driver;

        public FormTests(StandInFixture inFixture)
        {
            m_Fixture = inFixture;
            m_INIFolder = DTSEnvironments.Instance.INIFolderInfo.FullName;
            foreach (string path in Directory.GetFiles(m_INIFolder, "DTSUploadSRV*.ini"))
            {
                File.Delete(path);
            }
            // The program reads its settings once; each test starts it afresh on its own files.
            typeof(INIUploadSRV).GetField("s_INIUploadSRV", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        public void Dispose()
        {
            m_Driver?.Dispose();
            NTService service = NTService.GetNTService(BRGEnvironments_Service.DTSUploadSRV);
            if (service != null && service.Status != NTService.NTServiceStatus.Stopped)
            {
                service.Stop_NoWait();
                service.Wait();
            }
        }

        private string WriteWatcher(string inWatcherID, string inMask, bool inEnable)
        {
            string folder = Path.Combine(m_Fixture.RootFolderPath, "forms", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.WriteAllLines(Path.Combine(m_INIFolder, string.Format(INIUploadSRV_Setting_Watcher.c_FileName, inWatcherID)), new[]
            {
                "FolderPath=" + folder, "FileMask=" + inMask, "OwnerCD=" + StandInFixture.c_OwnerCD, "DatasetID=" + m_Fixture.DatasetID,
                "DatasetCD=" + StandInFixture.c_DatasetCD, "Enable=" + inEnable,
            });
            File.AppendAllText(Path.Combine(m_INIFolder, INIUploadSRV.c_FileName), "WatcherIDs=" + inWatcherID + Environment.NewLine);
            return folder;
        }

        private void Open()
        {
            m_Driver = new FormDriver(() => new DTSUploadSetting.FormMain("DTS", m_Resource));
        }

        private ListView List
        {
            get { return FormDriver.Find<ListView>(m_Driver.Form, "listView1"); }
        }

        private string Message(int inMessageCD, params string[] inValues)
        {
            return m_Resource.GetMessage(inMessageCD, inValues);
        }

        private static void Set(Form inDialog, string inName, string inText)
        {
            FormDriver.Find<Control>(inDialog, inName).Text = inText;
        }

        private static void ClickOK(Form inDialog)
        {
            FormDriver.Find<Button>(inDialog, "buttonOK").PerformClick();
        }

        private static Action<Form> FillWatcher(string inFolder, string inMask, string inDatasetCD)
        {
            return dialog =>
            {
                Set(dialog, "textBoxFolderPath", inFolder);
                Set(dialog, "textBoxFileMask", inMask);
                Set(dialog, "textBoxWriteWatch", "30");
                Set(dialog, "textBoxOwnerCD", StandInFixture.c_OwnerCD);
                Set(dialog, "textBoxDatasetCD", inDatasetCD);
                Set(dialog, "comboBoxBandwidth", "64");
                ClickOK(dialog);
            };
        }

        [Fact]
        public void List_ShowsEveryWatcher()
        {
            string on = WriteWatcher("A", "*.csv", true);
            string off = WriteWatcher("B", "*.txt", false);
            Open();

            var rows = List.Items.Cast<ListViewItem>().Select(i => string.Join("|", i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text))).ToArray();
            Assert.Contains(on + "|*.csv|" + StandInFixture.c_OwnerCD + "|" + StandInFixture.c_DatasetCD + "|True", rows);
            Assert.Contains(off + "|*.txt|" + StandInFixture.c_OwnerCD + "|" + StandInFixture.c_DatasetCD + "|False", rows);
        }

        [Fact]
        public void AddObject_ChecksEveryFieldThenAdds()
        {
            m_Fixture.WriteDataset("DSDTS", 300, true);
            string folder = Path.Combine(m_Fixture.RootFolderPath, "forms", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Open();

            Action<Form> answer = FormDriver.Answer(DialogResult.OK);
            Action<Form> tryAll = dialog =>
            {
                FillWatcher("", "*.csv", StandInFixture.c_DatasetCD)(dialog);
                Set(dialog, "textBoxFolderPath", "relative/in"); ClickOK(dialog);
                Set(dialog, "textBoxFolderPath", folder + "-missing"); ClickOK(dialog);
                Set(dialog, "textBoxFolderPath", folder); Set(dialog, "textBoxWriteWatch", "-1"); ClickOK(dialog);
                Set(dialog, "textBoxWriteWatch", "30"); Set(dialog, "textBoxOwnerCD", "NOSUCH"); ClickOK(dialog);
                Set(dialog, "textBoxOwnerCD", StandInFixture.c_OwnerCD); Set(dialog, "textBoxDatasetCD", "NOSUCH"); ClickOK(dialog);
                Set(dialog, "textBoxDatasetCD", StandInFixture.c_DatasetCD_NotAllowed); ClickOK(dialog);
                Set(dialog, "textBoxDatasetCD", "DSDTS"); FormDriver.Find<CheckBox>(dialog, "checkBoxTransferAcceleration").Checked = true; ClickOK(dialog);
                Set(dialog, "textBoxDatasetCD", StandInFixture.c_DatasetCD); Set(dialog, "comboBoxBandwidth", "4"); ClickOK(dialog);
                Set(dialog, "comboBoxBandwidth", "20"); ClickOK(dialog);
                Set(dialog, "comboBoxBandwidth", "64"); ClickOK(dialog);
            };
            m_Driver.Do(form => FormDriver.Menu(form, "Edit(&E)", "Add Object...").PerformClick(),
                tryAll, answer, answer, answer, answer, answer, answer, answer, answer, answer, answer);

            Assert.Equal(new[]
            {
                Message(2000, "Folder Path"), Message(2010, "Folder Path"), Message(2080, "Folder Path"), Message(2010, "Write Watch Seconds"),
                Message(2020), Message(2030), Message(2100), Message(2090, "Network Bandwidth Average Level"),
                Message(2060, "Network Bandwidth Average Level", "1024"), Message(2070, "Network Bandwidth Average Level"),
            }, m_Driver.Messages);
            ListViewItem row = Assert.Single(List.Items.Cast<ListViewItem>());
            Assert.Equal(folder, row.Text);

            m_Driver.Messages.Clear();
            m_Driver.Do(form => FormDriver.Menu(form, "Edit(&E)", "Add Object...").PerformClick(),
                dialog => { FillWatcher(folder, "*.CSV", StandInFixture.c_DatasetCD)(dialog); FormDriver.Find<Button>(dialog, "buttonCancel").PerformClick(); },
                answer);
            Assert.Equal(new[] { Message(2200) }, m_Driver.Messages);
            Assert.Single(List.Items.Cast<ListViewItem>());
        }

        [Fact]
        public void UpdateAndRemoveObject()
        {
            WriteWatcher("U", "*.csv", true);
            Open();

            m_Driver.Do(form =>
            {
                List.Items[0].Selected = true;
                typeof(Control).GetMethod("OnDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(List, new object[] { EventArgs.Empty });
            }, dialog =>
            {
                Assert.Equal(StandInFixture.c_OwnerCD, FormDriver.Find<TextBox>(dialog, "textBoxOwnerCD").Text);
                Set(dialog, "textBoxFileMask", "*.dat");
                ClickOK(dialog);
            });
            Assert.Equal("*.dat", List.Items[0].SubItems[1].Text);

            m_Driver.Do(form => FormDriver.Menu(form, "Edit(&E)", "Remove Object").PerformClick(), FormDriver.Answer(DialogResult.Cancel));
            Assert.Single(List.Items.Cast<ListViewItem>());
            m_Driver.Do(form => FormDriver.Menu(form, "Edit(&E)", "Remove Object").PerformClick(), FormDriver.Answer(DialogResult.OK));
            Assert.Empty(List.Items);
            Assert.Equal(new[] { Message(4000), Message(4000) }, m_Driver.Messages);
        }

        [Fact]
        public void Save_WritesTheSettingsTheServiceReads()
        {
            WriteWatcher("OLD", "*.csv", true);
            File.WriteAllText(Path.Combine(m_INIFolder, string.Format(INIUploadSRV_Status_Watcher.c_FileName, "OLD")), "");
            string folder = Path.Combine(m_Fixture.RootFolderPath, "forms", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Open();

            m_Driver.Do(form => FormDriver.Menu(form, "Edit(&E)", "Add Object...").PerformClick(), FillWatcher(folder, "*.log", StandInFixture.c_DatasetCD));
            m_Driver.Do(form =>
            {
                List.Items.Cast<ListViewItem>().Single(i => i.SubItems[1].Text == "*.csv").Selected = true;
                FormDriver.Menu(form, "Edit(&E)", "Remove Object").PerformClick();
            }, FormDriver.Answer(DialogResult.OK));
            m_Driver.Do(form => FormDriver.Menu(form, "File(&F)", "Save(&S)").PerformClick(), FormDriver.Answer(DialogResult.OK));

            Assert.Equal(Message(1010), m_Driver.Messages.Last());
            Assert.False(File.Exists(Path.Combine(m_INIFolder, string.Format(INIUploadSRV_Setting_Watcher.c_FileName, "OLD"))));
            Assert.False(File.Exists(Path.Combine(m_INIFolder, string.Format(INIUploadSRV_Status_Watcher.c_FileName, "OLD"))));
            var saved = (INIUploadSRV)Activator.CreateInstance(typeof(INIUploadSRV), true);
            INIUploadSRV_Setting_Watcher watcher = Assert.Single(saved.INIUploadSRV_Setting_Watchers);
            Assert.Equal(folder, watcher.FolderPath);
            Assert.Equal("*.log", watcher.FileMask);
            Assert.Equal(m_Fixture.DatasetID, watcher.DatasetID);
            Assert.Equal(64, watcher.NetworkBandwidthMbps);
            Assert.Equal(30, watcher.WriteWatchSeconds);
        }

        [Fact]
        public void Close_AsksFirstWhenUnsaved()
        {
            WriteWatcher("C", "*.csv", true);
            Open();
            m_Driver.Do(form => FormDriver.Menu(form, "Edit(&E)", "Remove Object").PerformClick());
            m_Driver.Do(form =>
            {
                List.Items[0].Selected = true;
                FormDriver.Menu(form, "Edit(&E)", "Remove Object").PerformClick();
            }, FormDriver.Answer(DialogResult.OK));

            m_Driver.Do(form => form.Close(), FormDriver.Answer(DialogResult.Cancel));
            Assert.Equal(Message(1100), m_Driver.Messages.Last());
            Assert.True(m_Driver.Form.Visible);
        }

        [Fact]
        public void ServiceMenu_StartsAndStopsTheService()
        {
            File.WriteAllText(Path.Combine(m_INIFolder, INIUploadSRV.c_FileName), "ServiceStartWaitSeconds_Boot=600\n");
            Open();
            var status = (ToolStripStatusLabel)m_Driver.Form.Controls.OfType<StatusStrip>().Single().Items["toolServiceStatus"];
            Assert.Equal("Upload Service Stopped", status.Text);

            string log = Path.Combine(m_Fixture.RootFolderPath, "Log", "DTS", "DTSUploadSRV", "UTC" + DateTime.UtcNow.ToString("yyyyMMdd") + ".brglog");
            long logStart = File.Exists(log) ? new FileInfo(log).Length : 0;
            m_Driver.Do(form => FormDriver.Menu(form, "Service(&S)", "Start").PerformClick(), FormDriver.Answer(DialogResult.OK));
            Assert.Equal(Message(1200), m_Driver.Messages.Last());
            // The label changes before the menu items, on the form's thread.
            ToolStripMenuItem start = FormDriver.Menu(m_Driver.Form, "Service(&S)", "Start");
            Assert.True(SpinWait.SpinUntil(() => status.Text == "Upload Service Running" && !start.Enabled, 60000), status.Text);
            // Started with QuickStart: its start wait is the quick one (0 s, not the boot wait of
            // 600 s), so its first monitor pass (the DTS file clean-up, 490) comes at once.
            Assert.True(SpinWait.SpinUntil(() => StandInFixture.ReadFrom(log, logStart).Contains("\t490\t"), 20000));

            m_Driver.Do(form => FormDriver.Menu(form, "Service(&S)", "Stop").PerformClick(), FormDriver.Answer(DialogResult.Yes));
            Assert.Equal(Message(1310), m_Driver.Messages.Last());
            Assert.True(SpinWait.SpinUntil(() => status.Text == "Upload Service Stopped", 60000), status.Text);
            m_Driver.Dispose();

            string program = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DTSUploadSRV.exe");
            File.Move(program, program + ".off");
            try
            {
                Open();
                status = (ToolStripStatusLabel)m_Driver.Form.Controls.OfType<StatusStrip>().Single().Items["toolServiceStatus"];
                Assert.False(status.Available);
                Assert.False(FormDriver.Menu(m_Driver.Form, "Service(&S)", "Start").Enabled);
            }
            finally
            {
                File.Move(program + ".off", program);
            }
        }

        [Fact]
        public void StorageInfo_ListsTheRegions()
        {
            Open();
            string[] regions = null;
            m_Driver.Do(form => FormDriver.Menu(form, "File(&F)", "Storage Info...").PerformClick(), dialog =>
            {
                regions = FormDriver.Find<ListView>(dialog, "listView1").Items.Cast<ListViewItem>().Select(i => string.Join("|", i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text))).ToArray();
                FormDriver.Find<Button>(dialog, "buttonClose").PerformClick();
            });
            Assert.Contains(regions, r => r.Contains("us-east-1") && r.Contains(m_Fixture.S3URL));
        }
    }
}
