/*
 * A small modeless window shown while a recorder stops and writes out what it still holds. It
 * shows the "stopping recording" text and a running marquee bar, has no buttons, and is centred
 * on its Owner (on the screen without one). RecordingManager shows it when a recorder starts
 * stopping and closes it when the recorder has stopped. The controls are built in code.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using App.Properties;

namespace MAT.Recording
{
  public class RecordingStoppedDialog : Form
  {
    private System.Windows.Forms.Label mMessageLabel;
    private ProgressBar mProgressBar;

    public RecordingStoppedDialog()
    {
      mMessageLabel = new System.Windows.Forms.Label();
      mMessageLabel.AutoSize = false;
      mMessageLabel.TextAlign = ContentAlignment.MiddleLeft;
      mMessageLabel.SetBounds(12, 12, 296, 20);
      // The resource text is "…: {0}" with the recording's URL; the window shows it without one
      mMessageLabel.Text = string.Format(Resources.strRecordingStopping, string.Empty).Trim().TrimEnd(':').Trim() + " ...";

      mProgressBar = new ProgressBar();
      mProgressBar.Style = ProgressBarStyle.Marquee;
      mProgressBar.MarqueeAnimationSpeed = 30;
      mProgressBar.SetBounds(12, 40, 296, 20);

      this.SuspendLayout();
      this.Controls.Add(mMessageLabel);
      this.Controls.Add(mProgressBar);
      this.ClientSize = new Size(320, 72);
      this.FormBorderStyle = FormBorderStyle.FixedDialog;
      this.ControlBox = false;
      this.MinimizeBox = false;
      this.MaximizeBox = false;
      this.ShowInTaskbar = false;
      this.StartPosition = FormStartPosition.Manual;
      this.Text = mMessageLabel.Text;
      this.ResumeLayout(false);
    }

    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);
      Form owner = this.Owner;
      if (owner != null)
      {
        this.Location = new Point(owner.Left + (owner.Width - this.Width) / 2,
                                  owner.Top + (owner.Height - this.Height) / 2);
      }
      else
      {
        this.CenterToScreen();
      }
    }
  }
}
