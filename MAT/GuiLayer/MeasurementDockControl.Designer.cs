namespace MAT.GuiLayer
{
    partial class MeasurementDockControl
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

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MeasurementDockControl));
            this.tvwMeasurements = new System.Windows.Forms.TreeView();
            this.imlTreeView = new System.Windows.Forms.ImageList(this.components);
            this.tsmMeasurement = new System.Windows.Forms.ToolStrip();
            this.tsbAddMeasurement = new System.Windows.Forms.ToolStripButton();
            this.tsbRemoveMeasurement = new System.Windows.Forms.ToolStripButton();
            this.tsdStartMeasurement = new System.Windows.Forms.ToolStripDropDownButton();
            this.tsmSaveToFile = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmSaveToConnection = new System.Windows.Forms.ToolStripMenuItem();
            this.tsbStopMeasurement = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.tsbCreateFolder = new System.Windows.Forms.ToolStripButton();
            this.cmnContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mnuExport = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuImport = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuClipboardSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.mnuCopy = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuPaste = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuDelete = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmRenameSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.tsmRename = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmMeasurement.SuspendLayout();
            this.cmnContextMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // tvwMeasurements
            // 
            resources.ApplyResources(this.tvwMeasurements, "tvwMeasurements");
            this.tvwMeasurements.AllowDrop = true;
            this.tvwMeasurements.HideSelection = false;
            this.tvwMeasurements.ImageList = this.imlTreeView;
            this.tvwMeasurements.LabelEdit = true;
            this.tvwMeasurements.Name = "tvwMeasurements";
            this.tvwMeasurements.BeforeLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.tvwMeasurements_BeforeLabelEdit);
            this.tvwMeasurements.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.tvwMeasurements_AfterLabelEdit);
            this.tvwMeasurements.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.tvwMeasurements_ItemDrag);
            this.tvwMeasurements.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvwMeasurements_AfterSelect);
            this.tvwMeasurements.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.tvwMeasurements_NodeMouseClick);
            this.tvwMeasurements.NodeMouseDoubleClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.tvwMeasurements_NodeMouseDoubleClick);
            this.tvwMeasurements.DragDrop += new System.Windows.Forms.DragEventHandler(this.tvwMeasurements_DragDrop);
            this.tvwMeasurements.DragOver += new System.Windows.Forms.DragEventHandler(this.tvwMeasurements_DragOver);
            this.tvwMeasurements.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tvwMeasurements_KeyDown);
            // 
            // imlTreeView
            // 
            this.imlTreeView.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imlTreeView.ImageStream")));
            this.imlTreeView.TransparentColor = System.Drawing.Color.Transparent;
            this.imlTreeView.Images.SetKeyName(0, "chart_curve.png");
            this.imlTreeView.Images.SetKeyName(1, "folder.png");
            // 
            // tsmMeasurement
            // 
            resources.ApplyResources(this.tsmMeasurement, "tsmMeasurement");
            this.tsmMeasurement.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbAddMeasurement,
            this.tsbRemoveMeasurement,
            this.tsdStartMeasurement,
            this.tsbStopMeasurement,
            this.toolStripSeparator1,
            this.tsbCreateFolder});
            this.tsmMeasurement.Name = "tsmMeasurement";
            // 
            // tsbAddMeasurement
            // 
            resources.ApplyResources(this.tsbAddMeasurement, "tsbAddMeasurement");
            this.tsbAddMeasurement.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbAddMeasurement.Name = "tsbAddMeasurement";
            this.tsbAddMeasurement.Click += new System.EventHandler(this.tsbAddMeasurement_Click);
            // 
            // tsbRemoveMeasurement
            // 
            resources.ApplyResources(this.tsbRemoveMeasurement, "tsbRemoveMeasurement");
            this.tsbRemoveMeasurement.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbRemoveMeasurement.Name = "tsbRemoveMeasurement";
            this.tsbRemoveMeasurement.Click += new System.EventHandler(this.tsbRemoveMeasurement_Click);
            // 
            // tsdStartMeasurement
            // 
            resources.ApplyResources(this.tsdStartMeasurement, "tsdStartMeasurement");
            this.tsdStartMeasurement.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsdStartMeasurement.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmSaveToFile,
            this.tsmSaveToConnection});
            this.tsdStartMeasurement.Name = "tsdStartMeasurement";
            // 
            // tsmSaveToFile
            // 
            resources.ApplyResources(this.tsmSaveToFile, "tsmSaveToFile");
            this.tsmSaveToFile.Name = "tsmSaveToFile";
            this.tsmSaveToFile.Click += new System.EventHandler(this.tsmSaveToFile_Click);
            // 
            // tsmSaveToConnection
            // 
            resources.ApplyResources(this.tsmSaveToConnection, "tsmSaveToConnection");
            this.tsmSaveToConnection.Name = "tsmSaveToConnection";
            this.tsmSaveToConnection.Click += new System.EventHandler(this.tsmSaveToConnection_Click);
            // 
            // tsbStopMeasurement
            // 
            resources.ApplyResources(this.tsbStopMeasurement, "tsbStopMeasurement");
            this.tsbStopMeasurement.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbStopMeasurement.Name = "tsbStopMeasurement";
            this.tsbStopMeasurement.Click += new System.EventHandler(this.tsbStopMeasurement_Click);
            // 
            // toolStripSeparator1
            // 
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            // 
            // tsbCreateFolder
            // 
            resources.ApplyResources(this.tsbCreateFolder, "tsbCreateFolder");
            this.tsbCreateFolder.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbCreateFolder.Name = "tsbCreateFolder";
            this.tsbCreateFolder.Click += new System.EventHandler(this.tsbCreateFolder_Click);
            // 
            // cmnContextMenu
            // 
            resources.ApplyResources(this.cmnContextMenu, "cmnContextMenu");
            this.cmnContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuExport,
            this.mnuImport,
            this.mnuClipboardSeparator,
            this.mnuCopy,
            this.mnuPaste,
            this.mnuDelete,
            this.tsmRenameSeparator,
            this.tsmRename});
            this.cmnContextMenu.Name = "cmnClipboard";
            this.cmnContextMenu.Closed += new System.Windows.Forms.ToolStripDropDownClosedEventHandler(this.cmnContextMenu_Closed);
            this.cmnContextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.cmnContextMenu_Opening);
            // 
            // mnuExport
            // 
            resources.ApplyResources(this.mnuExport, "mnuExport");
            this.mnuExport.Name = "mnuExport";
            this.mnuExport.Click += new System.EventHandler(this.mnuExport_Click);
            // 
            // mnuImport
            // 
            resources.ApplyResources(this.mnuImport, "mnuImport");
            this.mnuImport.Name = "mnuImport";
            this.mnuImport.Click += new System.EventHandler(this.mnuImport_Click);
            // 
            // mnuClipboardSeparator
            // 
            resources.ApplyResources(this.mnuClipboardSeparator, "mnuClipboardSeparator");
            this.mnuClipboardSeparator.Name = "mnuClipboardSeparator";
            // 
            // mnuCopy
            // 
            resources.ApplyResources(this.mnuCopy, "mnuCopy");
            this.mnuCopy.Name = "mnuCopy";
            this.mnuCopy.Click += new System.EventHandler(this.mnuCopy_Click);
            // 
            // mnuPaste
            // 
            resources.ApplyResources(this.mnuPaste, "mnuPaste");
            this.mnuPaste.Name = "mnuPaste";
            this.mnuPaste.Click += new System.EventHandler(this.mnuPaste_Click);
            // 
            // mnuDelete
            // 
            resources.ApplyResources(this.mnuDelete, "mnuDelete");
            this.mnuDelete.Name = "mnuDelete";
            this.mnuDelete.Click += new System.EventHandler(this.mnuDelete_Click);
            // 
            // tsmRenameSeparator
            // 
            resources.ApplyResources(this.tsmRenameSeparator, "tsmRenameSeparator");
            this.tsmRenameSeparator.Name = "tsmRenameSeparator";
            // 
            // tsmRename
            // 
            resources.ApplyResources(this.tsmRename, "tsmRename");
            this.tsmRename.Name = "tsmRename";
            this.tsmRename.Click += new System.EventHandler(this.mnuRename_Click);
            // 
            // MeasurementDockControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tvwMeasurements);
            this.Controls.Add(this.tsmMeasurement);
            this.Name = "MeasurementDockControl";
            this.tsmMeasurement.ResumeLayout(false);
            this.tsmMeasurement.PerformLayout();
            this.cmnContextMenu.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TreeView tvwMeasurements;
        private System.Windows.Forms.ToolStrip tsmMeasurement;
        private System.Windows.Forms.ToolStripButton tsbAddMeasurement;
        private System.Windows.Forms.ToolStripButton tsbRemoveMeasurement;
        private System.Windows.Forms.ToolStripButton tsbStopMeasurement;
        private System.Windows.Forms.ToolStripDropDownButton tsdStartMeasurement;
        private System.Windows.Forms.ToolStripMenuItem tsmSaveToFile;
        private System.Windows.Forms.ToolStripMenuItem tsmSaveToConnection;
        private System.Windows.Forms.ImageList imlTreeView;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton tsbCreateFolder;
        private System.Windows.Forms.ContextMenuStrip cmnContextMenu;
        private System.Windows.Forms.ToolStripMenuItem mnuExport;
        private System.Windows.Forms.ToolStripMenuItem mnuImport;
        private System.Windows.Forms.ToolStripSeparator mnuClipboardSeparator;
        private System.Windows.Forms.ToolStripMenuItem mnuCopy;
        private System.Windows.Forms.ToolStripMenuItem mnuPaste;
        private System.Windows.Forms.ToolStripMenuItem mnuDelete;
        private System.Windows.Forms.ToolStripSeparator tsmRenameSeparator;
        private System.Windows.Forms.ToolStripMenuItem tsmRename;
    }
}
