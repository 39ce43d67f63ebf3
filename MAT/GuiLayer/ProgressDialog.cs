/*
 * Shows a modal progress window for work running on a separate thread. The caller sets Thread,
 * handles UpdateProgress to write Progress and MessageText, and calls ShowDialogAuto. While the
 * window is shown, a timer raises UpdateProgress on each tick. The Cancel button exists only when
 * CanCancel is true, and it raises Cancel.
 */
using System;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Threading;

namespace MAT.GuiLayer
{
    public partial class ProgressDialog : Form
    {
        Thread mThread;

        public event EventHandler UpdateProgress;
        public event EventHandler Cancel;

        public Thread Thread
        {
            get { return mThread; }
            set { mThread = value; }
        }

        public int Progress
        {
            get { return mProgressBar.Value; }
            set { mProgressBar.Value = value; }
        }

        [DefaultValue(false)]
        [Browsable(true)]
        public bool CanCancel
        {
            get { return mCancelButton.Enabled; }
            // Sets the client height to end at the button panel's bottom edge when cancelling is
            // allowed. Otherwise the height ends at the panel's top edge, so the hidden panel
            // takes no room.
            set
            {
                mCancelButton.Enabled = value;
                mButtonPanel.Visible = value;
                if (value)
                {
                    this.SetClientSizeCore(this.ClientRectangle.Width, mButtonPanel.Bottom);
                }
                else
                {
                    this.SetClientSizeCore(this.ClientRectangle.Width, mButtonPanel.Top);
                }

            }
        }

        [Localizable(true)]
        [Browsable(true)]
        public string MessageText
        {
            get
            {
                return mText.Text;
            }
            set
            {
                mText.Text = value;
            }
        }

        public ProgressDialog()
        {
            InitializeComponent();
            // Starts without the Cancel button, so the form opens cut down to the area above the
            // button panel.
            this.CanCancel = false;
        }

        /// <summary>
        /// Thread must be set and started. If the work ends within 200 ms, nothing is shown.
        /// Otherwise one UpdateProgress call refreshes Progress. The dialog then opens unless
        /// the work has ended meanwhile (a handler may have closed, that is disposed, the dialog
        /// not yet shown), or progress is already 30 or more and the thread finishes within
        /// another 1200 ms.
        /// </summary>
        public void ShowDialogAuto()
        {
            if (this.mThread.Join(200))
            {
                return;
            }

            if (this.UpdateProgress != null)
            {
                this.UpdateProgress(this, EventArgs.Empty);
            }

            if (this.mThread.IsAlive && (this.mProgressBar.Value < 30 || !this.mThread.Join(1200)))
            {
                this.ShowDialog();
            }


        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            UpdateTimer.Start();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            UpdateTimer.Stop();
            base.OnFormClosed(e);
        }

        private void UpdateTimer_Tick(object sender, EventArgs e)
        {
            if (this.UpdateProgress != null)
            {
                this.UpdateProgress(this, e);
            }
        }

        private void CancelButton_Click(object sender, EventArgs e)
        {
            if (this.Cancel != null)
            {
                this.Cancel(this, EventArgs.Empty);
            }
        }
    }
}
