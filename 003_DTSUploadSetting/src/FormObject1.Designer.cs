namespace DTSUploadSetting
{
    partial class FormObject1
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.checkBoxEnable = new System.Windows.Forms.CheckBox();
            this.groupBoxDataset = new System.Windows.Forms.GroupBox();
            this.textBoxDatasetType = new System.Windows.Forms.TextBox();
            this.labelDatasetType = new System.Windows.Forms.Label();
            this.textBoxOwnerCD = new System.Windows.Forms.TextBox();
            this.labelOwnerCD = new System.Windows.Forms.Label();
            this.textBoxDatasetCD = new System.Windows.Forms.TextBox();
            this.labelDatasetCD = new System.Windows.Forms.Label();
            this.textBoxDatasetName = new System.Windows.Forms.TextBox();
            this.labelDatasetName = new System.Windows.Forms.Label();
            this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
            this.groupBoxWatchFile = new System.Windows.Forms.GroupBox();
            this.textBoxWriteWatch = new System.Windows.Forms.TextBox();
            this.labelWriteWatch = new System.Windows.Forms.Label();
            this.textBoxFileMask = new System.Windows.Forms.TextBox();
            this.labelFileMask = new System.Windows.Forms.Label();
            this.buttonFolderPath = new System.Windows.Forms.Button();
            this.textBoxFolderPath = new System.Windows.Forms.TextBox();
            this.labelFolderPath = new System.Windows.Forms.Label();
            this.groupBoxPerformance = new System.Windows.Forms.GroupBox();
            this.checkBoxTransferAcceleration = new System.Windows.Forms.CheckBox();
            this.labelMbps = new System.Windows.Forms.Label();
            this.comboBoxBandwidth = new System.Windows.Forms.ComboBox();
            this.labelBandwidth = new System.Windows.Forms.Label();
            this.labelFileCleanType = new System.Windows.Forms.Label();
            this.comboBoxFileCleanType = new System.Windows.Forms.ComboBox();
            this.groupBoxDataset.SuspendLayout();
            this.groupBoxWatchFile.SuspendLayout();
            this.groupBoxPerformance.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOK.Location = new System.Drawing.Point(183, 503);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 4;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(264, 503);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 5;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // checkBoxEnable
            // 
            this.checkBoxEnable.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.checkBoxEnable.AutoSize = true;
            this.checkBoxEnable.Location = new System.Drawing.Point(18, 507);
            this.checkBoxEnable.Name = "checkBoxEnable";
            this.checkBoxEnable.Size = new System.Drawing.Size(58, 16);
            this.checkBoxEnable.TabIndex = 3;
            this.checkBoxEnable.Text = "Enable";
            this.checkBoxEnable.UseVisualStyleBackColor = true;
            // 
            // groupBoxDataset
            // 
            this.groupBoxDataset.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxDataset.Controls.Add(this.textBoxDatasetType);
            this.groupBoxDataset.Controls.Add(this.labelDatasetType);
            this.groupBoxDataset.Controls.Add(this.textBoxOwnerCD);
            this.groupBoxDataset.Controls.Add(this.labelOwnerCD);
            this.groupBoxDataset.Controls.Add(this.textBoxDatasetCD);
            this.groupBoxDataset.Controls.Add(this.labelDatasetCD);
            this.groupBoxDataset.Controls.Add(this.textBoxDatasetName);
            this.groupBoxDataset.Controls.Add(this.labelDatasetName);
            this.groupBoxDataset.Location = new System.Drawing.Point(12, 174);
            this.groupBoxDataset.Name = "groupBoxDataset";
            this.groupBoxDataset.Size = new System.Drawing.Size(327, 205);
            this.groupBoxDataset.TabIndex = 1;
            this.groupBoxDataset.TabStop = false;
            this.groupBoxDataset.Text = "Dataset Information";
            // 
            // textBoxDatasetType
            // 
            this.textBoxDatasetType.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxDatasetType.Location = new System.Drawing.Point(6, 171);
            this.textBoxDatasetType.Name = "textBoxDatasetType";
            this.textBoxDatasetType.ReadOnly = true;
            this.textBoxDatasetType.Size = new System.Drawing.Size(315, 19);
            this.textBoxDatasetType.TabIndex = 7;
            this.textBoxDatasetType.TabStop = false;
            // 
            // labelDatasetType
            // 
            this.labelDatasetType.AutoSize = true;
            this.labelDatasetType.Location = new System.Drawing.Point(7, 156);
            this.labelDatasetType.Name = "labelDatasetType";
            this.labelDatasetType.Size = new System.Drawing.Size(74, 12);
            this.labelDatasetType.TabIndex = 6;
            this.labelDatasetType.Text = "Dataset Type";
            // 
            // textBoxOwnerCD
            // 
            this.textBoxOwnerCD.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxOwnerCD.Location = new System.Drawing.Point(6, 36);
            this.textBoxOwnerCD.Name = "textBoxOwnerCD";
            this.textBoxOwnerCD.Size = new System.Drawing.Size(315, 19);
            this.textBoxOwnerCD.TabIndex = 1;
            // 
            // labelOwnerCD
            // 
            this.labelOwnerCD.AutoSize = true;
            this.labelOwnerCD.Location = new System.Drawing.Point(7, 21);
            this.labelOwnerCD.Name = "labelOwnerCD";
            this.labelOwnerCD.Size = new System.Drawing.Size(57, 12);
            this.labelOwnerCD.TabIndex = 0;
            this.labelOwnerCD.Text = "Owner CD";
            // 
            // textBoxDatasetCD
            // 
            this.textBoxDatasetCD.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxDatasetCD.Location = new System.Drawing.Point(6, 81);
            this.textBoxDatasetCD.Name = "textBoxDatasetCD";
            this.textBoxDatasetCD.Size = new System.Drawing.Size(315, 19);
            this.textBoxDatasetCD.TabIndex = 3;
            // 
            // labelDatasetCD
            // 
            this.labelDatasetCD.AutoSize = true;
            this.labelDatasetCD.Location = new System.Drawing.Point(7, 66);
            this.labelDatasetCD.Name = "labelDatasetCD";
            this.labelDatasetCD.Size = new System.Drawing.Size(65, 12);
            this.labelDatasetCD.TabIndex = 2;
            this.labelDatasetCD.Text = "Dataset CD";
            // 
            // textBoxDatasetName
            // 
            this.textBoxDatasetName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxDatasetName.Location = new System.Drawing.Point(6, 131);
            this.textBoxDatasetName.Name = "textBoxDatasetName";
            this.textBoxDatasetName.ReadOnly = true;
            this.textBoxDatasetName.Size = new System.Drawing.Size(315, 19);
            this.textBoxDatasetName.TabIndex = 5;
            this.textBoxDatasetName.TabStop = false;
            // 
            // labelDatasetName
            // 
            this.labelDatasetName.AutoSize = true;
            this.labelDatasetName.Location = new System.Drawing.Point(7, 116);
            this.labelDatasetName.Name = "labelDatasetName";
            this.labelDatasetName.Size = new System.Drawing.Size(78, 12);
            this.labelDatasetName.TabIndex = 4;
            this.labelDatasetName.Text = "Dataset Name";
            // 
            // groupBoxWatchFile
            // 
            this.groupBoxWatchFile.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxWatchFile.Controls.Add(this.comboBoxFileCleanType);
            this.groupBoxWatchFile.Controls.Add(this.labelFileCleanType);
            this.groupBoxWatchFile.Controls.Add(this.textBoxWriteWatch);
            this.groupBoxWatchFile.Controls.Add(this.labelWriteWatch);
            this.groupBoxWatchFile.Controls.Add(this.textBoxFileMask);
            this.groupBoxWatchFile.Controls.Add(this.labelFileMask);
            this.groupBoxWatchFile.Controls.Add(this.buttonFolderPath);
            this.groupBoxWatchFile.Controls.Add(this.textBoxFolderPath);
            this.groupBoxWatchFile.Controls.Add(this.labelFolderPath);
            this.groupBoxWatchFile.Location = new System.Drawing.Point(12, 12);
            this.groupBoxWatchFile.Name = "groupBoxWatchFile";
            this.groupBoxWatchFile.Size = new System.Drawing.Size(327, 156);
            this.groupBoxWatchFile.TabIndex = 0;
            this.groupBoxWatchFile.TabStop = false;
            this.groupBoxWatchFile.Text = "Watch File";
            // 
            // textBoxWriteWatch
            // 
            this.textBoxWriteWatch.Location = new System.Drawing.Point(6, 128);
            this.textBoxWriteWatch.Name = "textBoxWriteWatch";
            this.textBoxWriteWatch.Size = new System.Drawing.Size(139, 19);
            this.textBoxWriteWatch.TabIndex = 7;
            // 
            // labelWriteWatch
            // 
            this.labelWriteWatch.AutoSize = true;
            this.labelWriteWatch.Location = new System.Drawing.Point(7, 111);
            this.labelWriteWatch.Name = "labelWriteWatch";
            this.labelWriteWatch.Size = new System.Drawing.Size(113, 12);
            this.labelWriteWatch.TabIndex = 6;
            this.labelWriteWatch.Text = "Write Watch Seconds";
            // 
            // textBoxFileMask
            // 
            this.textBoxFileMask.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxFileMask.Location = new System.Drawing.Point(6, 81);
            this.textBoxFileMask.Name = "textBoxFileMask";
            this.textBoxFileMask.Size = new System.Drawing.Size(315, 19);
            this.textBoxFileMask.TabIndex = 5;
            // 
            // labelFileMask
            // 
            this.labelFileMask.AutoSize = true;
            this.labelFileMask.Location = new System.Drawing.Point(7, 66);
            this.labelFileMask.Name = "labelFileMask";
            this.labelFileMask.Size = new System.Drawing.Size(55, 12);
            this.labelFileMask.TabIndex = 4;
            this.labelFileMask.Text = "File Mask";
            // 
            // buttonFolderPath
            // 
            this.buttonFolderPath.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonFolderPath.Location = new System.Drawing.Point(269, 34);
            this.buttonFolderPath.Name = "buttonFolderPath";
            this.buttonFolderPath.Size = new System.Drawing.Size(52, 23);
            this.buttonFolderPath.TabIndex = 3;
            this.buttonFolderPath.Text = "Ref...";
            this.buttonFolderPath.UseVisualStyleBackColor = true;
            this.buttonFolderPath.Click += new System.EventHandler(this.buttonFolderPath_Click);
            // 
            // textBoxFolderPath
            // 
            this.textBoxFolderPath.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxFolderPath.Location = new System.Drawing.Point(6, 36);
            this.textBoxFolderPath.Name = "textBoxFolderPath";
            this.textBoxFolderPath.Size = new System.Drawing.Size(257, 19);
            this.textBoxFolderPath.TabIndex = 2;
            // 
            // labelFolderPath
            // 
            this.labelFolderPath.AutoSize = true;
            this.labelFolderPath.Location = new System.Drawing.Point(7, 21);
            this.labelFolderPath.Name = "labelFolderPath";
            this.labelFolderPath.Size = new System.Drawing.Size(64, 12);
            this.labelFolderPath.TabIndex = 1;
            this.labelFolderPath.Text = "Folder Path";
            // 
            // groupBoxPerformance
            // 
            this.groupBoxPerformance.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxPerformance.Controls.Add(this.checkBoxTransferAcceleration);
            this.groupBoxPerformance.Controls.Add(this.labelMbps);
            this.groupBoxPerformance.Controls.Add(this.comboBoxBandwidth);
            this.groupBoxPerformance.Controls.Add(this.labelBandwidth);
            this.groupBoxPerformance.Location = new System.Drawing.Point(12, 385);
            this.groupBoxPerformance.Name = "groupBoxPerformance";
            this.groupBoxPerformance.Size = new System.Drawing.Size(327, 100);
            this.groupBoxPerformance.TabIndex = 2;
            this.groupBoxPerformance.TabStop = false;
            this.groupBoxPerformance.Text = "Performance";
            // 
            // checkBoxTransferAcceleration
            // 
            this.checkBoxTransferAcceleration.AutoSize = true;
            this.checkBoxTransferAcceleration.Location = new System.Drawing.Point(10, 72);
            this.checkBoxTransferAcceleration.Name = "checkBoxTransferAcceleration";
            this.checkBoxTransferAcceleration.Size = new System.Drawing.Size(135, 16);
            this.checkBoxTransferAcceleration.TabIndex = 5;
            this.checkBoxTransferAcceleration.Text = "Transfer Acceleration";
            this.checkBoxTransferAcceleration.UseVisualStyleBackColor = true;
            // 
            // labelMbps
            // 
            this.labelMbps.AutoSize = true;
            this.labelMbps.Location = new System.Drawing.Point(121, 39);
            this.labelMbps.Name = "labelMbps";
            this.labelMbps.Size = new System.Drawing.Size(32, 12);
            this.labelMbps.TabIndex = 3;
            this.labelMbps.Text = "Mbps";
            // 
            // comboBoxBandwidth
            // 
            this.comboBoxBandwidth.FormattingEnabled = true;
            this.comboBoxBandwidth.Items.AddRange(new object[] {
            "8",
            "16",
            "32",
            "64",
            "128",
            "256",
            "512",
            "1024"});
            this.comboBoxBandwidth.Location = new System.Drawing.Point(6, 36);
            this.comboBoxBandwidth.Name = "comboBoxBandwidth";
            this.comboBoxBandwidth.Size = new System.Drawing.Size(109, 20);
            this.comboBoxBandwidth.TabIndex = 2;
            // 
            // labelBandwidth
            // 
            this.labelBandwidth.AutoSize = true;
            this.labelBandwidth.Location = new System.Drawing.Point(7, 21);
            this.labelBandwidth.Name = "labelBandwidth";
            this.labelBandwidth.Size = new System.Drawing.Size(181, 12);
            this.labelBandwidth.TabIndex = 1;
            this.labelBandwidth.Text = "Network Bandwidth Average Level";
            // 
            // labelFileCleanType
            // 
            this.labelFileCleanType.AutoSize = true;
            this.labelFileCleanType.Location = new System.Drawing.Point(172, 111);
            this.labelFileCleanType.Name = "labelFileCleanType";
            this.labelFileCleanType.Size = new System.Drawing.Size(86, 12);
            this.labelFileCleanType.TabIndex = 8;
            this.labelFileCleanType.Text = "File Clean Type";
            // 
            // comboBoxFileCleanType
            // 
            this.comboBoxFileCleanType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxFileCleanType.FormattingEnabled = true;
            this.comboBoxFileCleanType.Items.AddRange(new object[] {
            "Backup",
            "Remove"});
            this.comboBoxFileCleanType.Location = new System.Drawing.Point(171, 128);
            this.comboBoxFileCleanType.Name = "comboBoxFileCleanType";
            this.comboBoxFileCleanType.Size = new System.Drawing.Size(150, 20);
            this.comboBoxFileCleanType.TabIndex = 9;
            // 
            // FormObject1
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(351, 538);
            this.ControlBox = false;
            this.Controls.Add(this.groupBoxPerformance);
            this.Controls.Add(this.groupBoxWatchFile);
            this.Controls.Add(this.groupBoxDataset);
            this.Controls.Add(this.checkBoxEnable);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(367, 575);
            this.Name = "FormObject1";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Watch File";
            this.Load += new System.EventHandler(this.FormObject1_Load);
            this.Shown += new System.EventHandler(this.FormObject1_Shown);
            this.groupBoxDataset.ResumeLayout(false);
            this.groupBoxDataset.PerformLayout();
            this.groupBoxWatchFile.ResumeLayout(false);
            this.groupBoxWatchFile.PerformLayout();
            this.groupBoxPerformance.ResumeLayout(false);
            this.groupBoxPerformance.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.CheckBox checkBoxEnable;
        private System.Windows.Forms.GroupBox groupBoxDataset;
        private System.Windows.Forms.TextBox textBoxDatasetType;
        private System.Windows.Forms.Label labelDatasetType;
        private System.Windows.Forms.TextBox textBoxOwnerCD;
        private System.Windows.Forms.Label labelOwnerCD;
        private System.Windows.Forms.TextBox textBoxDatasetCD;
        private System.Windows.Forms.Label labelDatasetCD;
        private System.Windows.Forms.TextBox textBoxDatasetName;
        private System.Windows.Forms.Label labelDatasetName;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
        private System.Windows.Forms.GroupBox groupBoxWatchFile;
        private System.Windows.Forms.TextBox textBoxFileMask;
        private System.Windows.Forms.Label labelFileMask;
        private System.Windows.Forms.Button buttonFolderPath;
        private System.Windows.Forms.TextBox textBoxFolderPath;
        private System.Windows.Forms.Label labelFolderPath;
        private System.Windows.Forms.GroupBox groupBoxPerformance;
        private System.Windows.Forms.CheckBox checkBoxTransferAcceleration;
        private System.Windows.Forms.Label labelMbps;
        private System.Windows.Forms.ComboBox comboBoxBandwidth;
        private System.Windows.Forms.Label labelBandwidth;
        private System.Windows.Forms.TextBox textBoxWriteWatch;
        private System.Windows.Forms.Label labelWriteWatch;
        private System.Windows.Forms.ComboBox comboBoxFileCleanType;
        private System.Windows.Forms.Label labelFileCleanType;
    }
}
