/*
 * Stands in for the missing splash form of the start (shown through Splasher.Show): a borderless
 * window in the middle of the screen with the program title, its version and a status line.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Common.Framework;

namespace App
{
    /// <summary>
    /// Splasher passes status texts to this form through ISplashForm.SetStatusInfo.
    /// </summary>
    public class SplashForm : Form, ISplashForm
    {
        private Label lblTitle;
        private Label lblVersion;
        private Label lblStatus;

        public SplashForm()
        {
            InitializeComponent();
            lblTitle.Text = Properties.Resources.strAppTitle;
            lblVersion.Text = string.Format("Version {0}", Application.ProductVersion);
        }

        #region ISplashForm Members

        public void SetStatusInfo(string NewStatusInfo)
        {
            lblStatus.Text = NewStatusInfo;
            // Refresh repaints the label at once, so the text shows without waiting for the
            // message loop to handle a paint message.
            lblStatus.Refresh();
        }

        #endregion

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // With FormBorderStyle set to None the form has no frame, so a thin ControlDark line
            // is drawn around the client area.
            ControlPaint.DrawBorder(e.Graphics, ClientRectangle, SystemColors.ControlDark, ButtonBorderStyle.Solid);
        }

        private void InitializeComponent()
        {
            this.lblTitle = new Label();
            this.lblVersion = new Label();
            this.lblStatus = new Label();
            this.SuspendLayout();
            // 
            // lblTitle
            // 
            this.lblTitle.Font = new Font("Arial", 20F, FontStyle.Bold);
            this.lblTitle.Location = new Point(20, 40);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new Size(400, 40);
            this.lblTitle.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // lblVersion
            // 
            this.lblVersion.Location = new Point(20, 90);
            this.lblVersion.Name = "lblVersion";
            this.lblVersion.Size = new Size(400, 20);
            this.lblVersion.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // lblStatus
            // 
            this.lblStatus.Location = new Point(20, 170);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new Size(400, 20);
            this.lblStatus.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // SplashForm
            // 
            this.BackColor = SystemColors.Window;
            this.ClientSize = new Size(440, 210);
            this.Controls.Add(this.lblTitle);
            this.Controls.Add(this.lblVersion);
            this.Controls.Add(this.lblStatus);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "SplashForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.TopMost = true;
            this.ResumeLayout(false);
        }
    }
}
