using System;
using System.Drawing;
using System.Windows.Forms;

using lorrevia.com.AWS.Common;
using lorrevia.com.Bridge.Common;

namespace lorrevia.com.Bridge.Code
{
    /// <summary>
    /// A read-only list of the storage regions uploads can go to (AWSEnvironments.ini's
    /// Endpoints, or the built-in list when it names none), with a Close button.
    /// </summary>
    public class FormStorageAccessInfo : FormBase
    {
        private ListView listView1;
        private ColumnHeader columnDisplayName;
        private ColumnHeader columnSystemName;
        private ColumnHeader columnS3Standard;
        private ColumnHeader columnS3Endpoint;
        private Button buttonClose;

        public FormStorageAccessInfo()
        {
            InitializeComponent();
        }

        /// <summary>
        /// One row per region: display name, system name, S3 Standard, S3 endpoint.
        /// </summary>
        private void FormStorageAccessInfo_Load(object sender, EventArgs e)
        {
            this.SetCursorWait();
            try
            {
                foreach (AWSEndpoint rAWSEndpoint in AWSEndpoint.AWSEndpoints)
                {
                    ListViewItem item = new ListViewItem(rAWSEndpoint.DisplayName);
                    item.SubItems.Add(rAWSEndpoint.SystemName);
                    item.SubItems.Add(rAWSEndpoint.S3Standard.ToString());
                    item.SubItems.Add(rAWSEndpoint.S3Endpoint);
                    this.listView1.Items.Add(item);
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

        private void InitializeComponent()
        {
            this.listView1 = new ListView();
            this.columnDisplayName = new ColumnHeader();
            this.columnSystemName = new ColumnHeader();
            this.columnS3Standard = new ColumnHeader();
            this.columnS3Endpoint = new ColumnHeader();
            this.buttonClose = new Button();
            this.SuspendLayout();
            // 
            // listView1
            // 
            this.listView1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.listView1.Columns.AddRange(new ColumnHeader[] {
                this.columnDisplayName,
                this.columnSystemName,
                this.columnS3Standard,
                this.columnS3Endpoint});
            this.listView1.FullRowSelect = true;
            this.listView1.HideSelection = false;
            this.listView1.Location = new Point(12, 12);
            this.listView1.MultiSelect = false;
            this.listView1.Name = "listView1";
            this.listView1.Size = new Size(560, 300);
            this.listView1.TabIndex = 0;
            this.listView1.View = View.Details;
            // 
            // columns
            // 
            this.columnDisplayName.Text = "Region";
            this.columnDisplayName.Width = 150;
            this.columnSystemName.Text = "System Name";
            this.columnSystemName.Width = 100;
            this.columnS3Standard.Text = "S3 Standard";
            this.columnS3Standard.Width = 80;
            this.columnS3Endpoint.Text = "S3 Endpoint";
            this.columnS3Endpoint.Width = 210;
            // 
            // buttonClose
            // 
            this.buttonClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonClose.DialogResult = DialogResult.Cancel;
            this.buttonClose.Location = new Point(497, 322);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new Size(75, 25);
            this.buttonClose.TabIndex = 1;
            this.buttonClose.Text = "Close";
            this.buttonClose.UseVisualStyleBackColor = true;
            // 
            // FormStorageAccessInfo
            // 
            this.AcceptButton = this.buttonClose;
            this.CancelButton = this.buttonClose;
            this.ClientSize = new Size(584, 359);
            this.Controls.Add(this.buttonClose);
            this.Controls.Add(this.listView1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new Size(400, 200);
            this.Name = "FormStorageAccessInfo";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Storage Info";
            this.Load += new EventHandler(this.FormStorageAccessInfo_Load);
            this.ResumeLayout(false);
        }
    }
}
