/*
 * Defines a small fixed dialog whose only content is a centred label saying a fingerprint is being
 * processed.
 */
using System.Windows.Forms;

namespace FingerprintSpy
{
    public partial class ProcessBox : Form
    {
        private Label labelProcess;

        public ProcessBox()
        {
            InitializeComponent();
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.labelProcess = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // labelProcess
            // 
            this.labelProcess.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelProcess.Name = "labelProcess";
            this.labelProcess.Text = "The fingerprint is being processed, please wait...";
            this.labelProcess.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // ProcessBox
            // 
            this.ClientSize = new System.Drawing.Size(320, 80);
            this.Controls.Add(this.labelProcess);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "ProcessBox";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "FingerprintSpy: processing";
            this.ResumeLayout(false);
        }

        #endregion
    }
}
