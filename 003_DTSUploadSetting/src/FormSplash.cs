using System.Drawing;
using System.Windows.Forms;

using lorrevia.com.Bridge.Common;

namespace lorrevia.com.Bridge.Resources
{
    /// <summary>
    /// The program's title, shown while the main form starts.
    /// </summary>
    public class FormSplash : Form
    {
        private Label labelTitle;

        public FormSplash()
        {
            InitializeComponent();
            this.labelTitle.Text = INIResource.ReplaceResourceString(this.labelTitle.Text);
        }

        /// <summary>
        /// Paints the form now. FormMain shows the splash before Application.Run; Mono paints a
        /// window only from its message queue, so the queue is run here once.
        /// </summary>
        public override void Refresh()
        {
            base.Refresh();
            Application.DoEvents();
        }

        private void InitializeComponent()
        {
            this.labelTitle = new Label();
            this.SuspendLayout();
            // 
            // labelTitle
            // 
            this.labelTitle.Dock = DockStyle.Fill;
            this.labelTitle.Font = new Font(SystemFonts.DefaultFont.FontFamily, 12F, FontStyle.Bold);
            this.labelTitle.Name = "labelTitle";
            this.labelTitle.Text = "App Bridge Transporter Upload Setting";
            this.labelTitle.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // FormSplash
            // 
            this.BackColor = SystemColors.Window;
            this.ClientSize = new Size(400, 120);
            this.Controls.Add(this.labelTitle);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.ControlBox = false;
            this.Name = "FormSplash";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.ResumeLayout(false);
        }
    }
}
