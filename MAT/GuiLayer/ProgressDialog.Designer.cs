namespace MAT.GuiLayer
{
    partial class ProgressDialog
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProgressDialog));
            this.mProgressBar = new System.Windows.Forms.ProgressBar();
            this.mCancelButton = new System.Windows.Forms.Button();
            this.mText = new System.Windows.Forms.Label();
            this.UpdateTimer = new System.Windows.Forms.Timer(this.components);
            this.mButtonPanel = new System.Windows.Forms.Panel();
            this.mButtonPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // mProgressBar
            // 
            this.mProgressBar.AccessibleDescription = null;
            this.mProgressBar.AccessibleName = null;
            resources.ApplyResources(this.mProgressBar, "mProgressBar");
            this.mProgressBar.BackgroundImage = null;
            this.mProgressBar.Font = null;
            this.mProgressBar.Name = "mProgressBar";
            // 
            // mCancelButton
            // 
            this.mCancelButton.AccessibleDescription = null;
            this.mCancelButton.AccessibleName = null;
            resources.ApplyResources(this.mCancelButton, "mCancelButton");
            this.mCancelButton.BackgroundImage = null;
            this.mCancelButton.Font = null;
            this.mCancelButton.Name = "mCancelButton";
            this.mCancelButton.UseVisualStyleBackColor = true;
            this.mCancelButton.Click += new System.EventHandler(this.CancelButton_Click);
            // 
            // mText
            // 
            this.mText.AccessibleDescription = null;
            this.mText.AccessibleName = null;
            resources.ApplyResources(this.mText, "mText");
            this.mText.Font = null;
            this.mText.Name = "mText";
            // 
            // UpdateTimer
            // 
            this.UpdateTimer.Tick += new System.EventHandler(this.UpdateTimer_Tick);
            // 
            // mButtonPanel
            // 
            this.mButtonPanel.AccessibleDescription = null;
            this.mButtonPanel.AccessibleName = null;
            resources.ApplyResources(this.mButtonPanel, "mButtonPanel");
            this.mButtonPanel.BackgroundImage = null;
            this.mButtonPanel.Controls.Add(this.mCancelButton);
            this.mButtonPanel.Font = null;
            this.mButtonPanel.Name = "mButtonPanel";
            // 
            // ProgressDialog
            // 
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = null;
            this.ControlBox = false;
            this.Controls.Add(this.mButtonPanel);
            this.Controls.Add(this.mText);
            this.Controls.Add(this.mProgressBar);
            this.Font = null;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = null;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ProgressDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.mButtonPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        public System.Windows.Forms.Timer UpdateTimer;
        private System.Windows.Forms.ProgressBar mProgressBar;
        private System.Windows.Forms.Button mCancelButton;
        private System.Windows.Forms.Label mText;
        private System.Windows.Forms.Panel mButtonPanel;
    }
}
