namespace MAT.GuiLayer
{
    partial class DataElementList
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ListView mListView;
        private System.Windows.Forms.ColumnHeader colName;
        private System.Windows.Forms.ColumnHeader colDescription;
        private System.Windows.Forms.ToolStripTextBox mFilterText;
        private System.Windows.Forms.ToolStripLabel toolStripLabel1;
        private System.Windows.Forms.ImageList mSmallImageList;
        private System.Windows.Forms.ToolStripDropDownButton AddLabelButton;
        private System.Windows.Forms.ToolStripMenuItem mnuAddCharacteristicValue;
        private System.Windows.Forms.ToolStripButton RemoveLabelButton;
        private System.Windows.Forms.ToolStripMenuItem mnuAddMeasurementValue;
        private System.Windows.Forms.ContextMenuStrip mContextMenu;
        private System.Windows.Forms.ToolStripMenuItem mnuSearchLocations;

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DataElementList));
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
            this.mFilterText = new System.Windows.Forms.ToolStripTextBox();
            this.AddLabelButton = new System.Windows.Forms.ToolStripDropDownButton();
            this.mnuAddMeasurementValue = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuAddCharacteristicValue = new System.Windows.Forms.ToolStripMenuItem();
            this.RemoveLabelButton = new System.Windows.Forms.ToolStripButton();
            this.mListView = new System.Windows.Forms.ListView();
            this.colName = new System.Windows.Forms.ColumnHeader();
            this.colDescription = new System.Windows.Forms.ColumnHeader();
            this.mContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mnuSearchLocations = new System.Windows.Forms.ToolStripMenuItem();
            this.mSmallImageList = new System.Windows.Forms.ImageList(this.components);
            this.toolStrip1.SuspendLayout();
            this.mContextMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip1
            // 
            resources.ApplyResources(this.toolStrip1, "toolStrip1");
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripLabel1,
            this.mFilterText,
            this.AddLabelButton,
            this.RemoveLabelButton});
            this.toolStrip1.Name = "toolStrip1";
            // 
            // toolStripLabel1
            // 
            resources.ApplyResources(this.toolStripLabel1, "toolStripLabel1");
            this.toolStripLabel1.Name = "toolStripLabel1";
            // 
            // mFilterText
            // 
            resources.ApplyResources(this.mFilterText, "mFilterText");
            this.mFilterText.Name = "mFilterText";
            this.mFilterText.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
            this.mFilterText.TextChanged += new System.EventHandler(this.mFilterText_TextChanged);
            // 
            // AddLabelButton
            // 
            resources.ApplyResources(this.AddLabelButton, "AddLabelButton");
            this.AddLabelButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.AddLabelButton.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuAddMeasurementValue,
            this.mnuAddCharacteristicValue});
            this.AddLabelButton.Image = global::App.Properties.Resources.tsbAddMeasurement;
            this.AddLabelButton.Name = "AddLabelButton";
            this.AddLabelButton.ShowDropDownArrow = false;
            // 
            // mnuAddMeasurementValue
            // 
            resources.ApplyResources(this.mnuAddMeasurementValue, "mnuAddMeasurementValue");
            this.mnuAddMeasurementValue.Name = "mnuAddMeasurementValue";
            this.mnuAddMeasurementValue.Click += new System.EventHandler(this.mnuAddMeasurementValue_Click);
            // 
            // mnuAddCharacteristicValue
            // 
            resources.ApplyResources(this.mnuAddCharacteristicValue, "mnuAddCharacteristicValue");
            this.mnuAddCharacteristicValue.Name = "mnuAddCharacteristicValue";
            this.mnuAddCharacteristicValue.Click += new System.EventHandler(this.mnuAddCharaceristicValue_Click);
            // 
            // RemoveLabelButton
            // 
            resources.ApplyResources(this.RemoveLabelButton, "RemoveLabelButton");
            this.RemoveLabelButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.RemoveLabelButton.Image = global::App.Properties.Resources.tsbRemoveMeasurement;
            this.RemoveLabelButton.Name = "RemoveLabelButton";
            this.RemoveLabelButton.Click += new System.EventHandler(this.RemoveLabelButton_Click);
            // 
            // mListView
            // 
            resources.ApplyResources(this.mListView, "mListView");
            this.mListView.BackColor = System.Drawing.SystemColors.Window;
            this.mListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colName,
            this.colDescription});
            this.mListView.ContextMenuStrip = this.mContextMenu;
            this.mListView.FullRowSelect = true;
            this.mListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.mListView.HideSelection = false;
            this.mListView.Name = "mListView";
            this.mListView.OwnerDraw = true;
            this.mListView.SmallImageList = this.mSmallImageList;
            this.mListView.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.mListView.UseCompatibleStateImageBehavior = false;
            this.mListView.View = System.Windows.Forms.View.Details;
            this.mListView.ColumnWidthChanging += new System.Windows.Forms.ColumnWidthChangingEventHandler(this.mListView_ColumnWidthChanging);
            this.mListView.DrawColumnHeader += new System.Windows.Forms.DrawListViewColumnHeaderEventHandler(this.mListView_DrawColumnHeader);
            this.mListView.DrawItem += new System.Windows.Forms.DrawListViewItemEventHandler(this.mListView_DrawItem);
            this.mListView.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.mListView_ItemSelectionChanged);
            this.mListView.GiveFeedback += new System.Windows.Forms.GiveFeedbackEventHandler(this.mListView_GiveFeedback);
            this.mListView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.mListView_KeyDown);
            this.mListView.MouseDown += new System.Windows.Forms.MouseEventHandler(this.mListView_MouseDown);
            this.mListView.MouseLeave += new System.EventHandler(this.mListView_MouseLeave);
            this.mListView.MouseMove += new System.Windows.Forms.MouseEventHandler(this.mListView_MouseMove);
            this.mListView.MouseUp += new System.Windows.Forms.MouseEventHandler(this.mListView_MouseUp);
            // 
            // colName
            // 
            resources.ApplyResources(this.colName, "colName");
            // 
            // colDescription
            // 
            resources.ApplyResources(this.colDescription, "colDescription");
            // 
            // mContextMenu
            // 
            resources.ApplyResources(this.mContextMenu, "mContextMenu");
            this.mContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuSearchLocations});
            this.mContextMenu.Name = "mContextMenu";
            // 
            // mnuSearchLocations
            // 
            resources.ApplyResources(this.mnuSearchLocations, "mnuSearchLocations");
            this.mnuSearchLocations.Name = "mnuSearchLocations";
            this.mnuSearchLocations.Click += new System.EventHandler(this.mnuSearchLocations_Click);
            // 
            // mSmallImageList
            // 
            this.mSmallImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            resources.ApplyResources(this.mSmallImageList, "mSmallImageList");
            this.mSmallImageList.TransparentColor = System.Drawing.Color.White;
            // 
            // DataElementList
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.mListView);
            this.Controls.Add(this.toolStrip1);
            this.Guid = new System.Guid("082ca124-9406-4d53-83bd-23116d61b294");
            this.Name = "DataElementList";
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.mContextMenu.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
