namespace MAT.GuiLayer
{
    partial class HistoryDockControl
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

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HistoryDockControl));
            this.hvwMessages = new System.Windows.Forms.ListView();
            this.colOnline = new System.Windows.Forms.ColumnHeader();
            this.colTime = new System.Windows.Forms.ColumnHeader();
            this.colLabel = new System.Windows.Forms.ColumnHeader();
            this.colNewValue = new System.Windows.Forms.ColumnHeader();
            this.colOldValue = new System.Windows.Forms.ColumnHeader();
            this.imgList = new System.Windows.Forms.ImageList(this.components);
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.startStopLoggingBtn = new System.Windows.Forms.ToolStripButton();
            this.openLogBtn = new System.Windows.Forms.ToolStripButton();
            this.ChoseLocationBtn = new System.Windows.Forms.ToolStripButton();
            this.ChoseFolderDlg = new System.Windows.Forms.FolderBrowserDialog();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // hvwMessages
            // 
            resources.ApplyResources(this.hvwMessages, "hvwMessages");
            this.hvwMessages.BackColor = System.Drawing.SystemColors.Window;
            this.hvwMessages.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colOnline,
            this.colTime,
            this.colLabel,
            this.colNewValue,
            this.colOldValue});
            this.hvwMessages.ForeColor = System.Drawing.SystemColors.WindowText;
            this.hvwMessages.FullRowSelect = true;
            this.hvwMessages.GridLines = true;
            this.hvwMessages.HideSelection = false;
            this.hvwMessages.MultiSelect = false;
            this.hvwMessages.Name = "hvwMessages";
            this.hvwMessages.OwnerDraw = true;
            this.hvwMessages.SmallImageList = this.imgList;
            this.hvwMessages.UseCompatibleStateImageBehavior = false;
            this.hvwMessages.View = System.Windows.Forms.View.Details;
            this.hvwMessages.ColumnWidthChanged += new System.Windows.Forms.ColumnWidthChangedEventHandler(this.hvwMessages_ColumnWidthChanged);
            this.hvwMessages.DrawColumnHeader += new System.Windows.Forms.DrawListViewColumnHeaderEventHandler(this.hvwMessages_DrawColumnHeader);
            this.hvwMessages.DrawItem += new System.Windows.Forms.DrawListViewItemEventHandler(this.hvwMessages_DrawItem);
            this.hvwMessages.DrawSubItem += new System.Windows.Forms.DrawListViewSubItemEventHandler(this.hvwMessages_DrawSubItem);
            // 
            // colOnline
            // 
            resources.ApplyResources(this.colOnline, "colOnline");
            // 
            // colTime
            // 
            resources.ApplyResources(this.colTime, "colTime");
            // 
            // colLabel
            // 
            resources.ApplyResources(this.colLabel, "colLabel");
            // 
            // colNewValue
            // 
            resources.ApplyResources(this.colNewValue, "colNewValue");
            // 
            // colOldValue
            // 
            resources.ApplyResources(this.colOldValue, "colOldValue");
            // 
            // imgList
            // 
            this.imgList.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            resources.ApplyResources(this.imgList, "imgList");
            this.imgList.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // toolStrip1
            // 
            resources.ApplyResources(this.toolStrip1, "toolStrip1");
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.startStopLoggingBtn,
            this.openLogBtn,
            this.ChoseLocationBtn});
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            // 
            // startStopLoggingBtn
            // 
            resources.ApplyResources(this.startStopLoggingBtn, "startStopLoggingBtn");
            this.startStopLoggingBtn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.startStopLoggingBtn.Image = App.Properties.Resources.HistoryStart;
            this.startStopLoggingBtn.Name = "startStopLoggingBtn";
            this.startStopLoggingBtn.Click += new System.EventHandler(this.startStopLoggingBtn_Click);
            // 
            // openLogBtn
            // 
            resources.ApplyResources(this.openLogBtn, "openLogBtn");
            this.openLogBtn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.openLogBtn.Name = "openLogBtn";
            this.openLogBtn.Click += new System.EventHandler(this.openLogBtn_Click);
            // 
            // ChoseLocationBtn
            // 
            resources.ApplyResources(this.ChoseLocationBtn, "ChoseLocationBtn");
            this.ChoseLocationBtn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.ChoseLocationBtn.Name = "ChoseLocationBtn";
            this.ChoseLocationBtn.Click += new System.EventHandler(this.ChangeLogDirectory);
            // 
            // ChoseFolderDlg
            // 
            resources.ApplyResources(this.ChoseFolderDlg, "ChoseFolderDlg");
            // 
            // HistoryDockControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.hvwMessages);
            this.Controls.Add(this.toolStrip1);
            this.Name = "HistoryDockControl";
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.ListView hvwMessages;
        private System.Windows.Forms.ColumnHeader colLabel;
        private System.Windows.Forms.ImageList imgList;
        private System.Windows.Forms.ColumnHeader colOldValue;
        private System.Windows.Forms.ColumnHeader colNewValue;
        private System.Windows.Forms.ColumnHeader colTime;
        private System.Windows.Forms.ColumnHeader colOnline;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton ChoseLocationBtn;
        private System.Windows.Forms.FolderBrowserDialog ChoseFolderDlg;
        private System.Windows.Forms.ToolStripButton openLogBtn;
        private System.Windows.Forms.ToolStripButton startStopLoggingBtn;
    }
}
