/*
 * Hosts one workbook inside a SandDock tabbed document. Each worksheet control added as a child
 * becomes a tab on a tab strip, and only the selected sheet is shown, in the area above the strip.
 * Workbook property changes arrive through reflection: a matching writable property on this
 * control is set, then "Created" reveals and opens the document and "Text" retitles it. Selecting
 * a tab swaps the visible sheet and posts a deferred step that focuses it and refreshes toolbox
 * items. After layout, tab order is copied back into the workbook's worksheet list. Closing the
 * document deletes the workbook unless the workbook is already being destroyed.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Reflection;
using System.Runtime.Remoting;
using System.Threading;
using System.Windows.Forms;
using Common;
using Common.Framework;
using Common.Framework.Document;
using TD.SandDock;
using Messir.Windows.Forms;

namespace MAT.GuiLayer
{
    [Visualizer(typeof(Workbook))]
    public class WorkbookControl : UserControl, IDocumentView, IVisualizer
    {
        /// <summary>
        /// Leaves mWorkbook and mTabbedDocument unset and only configures the tab strip: tabs can
        /// be reordered, but nothing can be dropped onto it.
        /// </summary>
        public WorkbookControl()
        {
            InitializeComponent();
            tabStrip.AllowDrop = false;
            tabStrip.AllowItemReorder = true;
        }

        /// <summary>
        /// Starts hidden and becomes visible only when the workbook reports Created. The tabbed
        /// document wraps this control, using the workbook text as its title.
        /// </summary>
        public WorkbookControl(Workbook workbook)
        {
            Visible = false;
            mWorkbook = workbook;
            mWorkbook.PropertyChanged += new PropertyChangedEventHandler(mWorkbook_PropertyChanged);

            mTabbedDocument = new TabbedDocument(mWorkbook.Document.MainView.SandDockManager, this, mWorkbook.Text);
            mTabbedDocument.Closed += new System.EventHandler(mTabbedDocument_Closed);

            InitializeComponent();
        }

        void mWorkbook_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs eventArgs)
        {
            // Expects the workbook to raise ItemPropertyChangedEventArgs, which carries the new
            // value along with the property name.
            ItemPropertyChangedEventArgs args = eventArgs as ItemPropertyChangedEventArgs;
            // Copies the workbook property onto a same-named property of this control, public or
            // not, when that property has a setter. For example, a "Text" change sets
            // Control.Text, which the "Text" case below then copies to the document title.
            PropertyInfo prop = this.GetType().GetProperty(args.PropertyName,
                BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
            if (prop != null)
            {
                if (prop.CanWrite)
                {
                    prop.SetValue(this, args.Value, null);
                }
            }
            switch (args.PropertyName)
            {
                case "Created":
                    // Only the change to created shows the control and opens the tabbed document.
                    if (mWorkbook.Created)
                    {
                        Visible = true;
                        TabbedDocument.Open(WindowOpenMethod.OnScreenSelect);
                    }
                    break;

                case "Text":
                    TabbedDocument.Text = Text;
                    break;
            }
        }

        void mTabbedDocument_Closed(object sender, System.EventArgs e)
        {
            // When the close comes from the workbook's own destruction, deleting is skipped. A
            // user closing the tab deletes the workbook.
            if (!mWorkbook.Destroying)
            {
                mWorkbook.Delete();
            }
        }

        public TabbedDocument TabbedDocument
        {
            get
            {
                return mTabbedDocument;
            }
        }

        public Workbook WorkbookItem
        {
            get
            {
                return mWorkbook;
            }
        }

        /// <summary>
        /// Setter reached only through the reflection in mWorkbook_PropertyChanged. Hiding always
        /// applies, but showing applies only once the workbook is Created and no longer Creating.
        /// For example, true while Creating leaves Visible unchanged.
        /// </summary>
        public bool DocumentItemCreated
        {
            set
            {
                if (!value || (mWorkbook.Created && !mWorkbook.Creating))
                {
                    Visible = value;
                }
            }
        }

        /// <summary>
        /// Only children implementing IWorksheetControl become tabs, so the tab strip and menu
        /// strip added by InitializeComponent pass through untouched.
        /// </summary>
        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            IWorksheetControl page = e.Control as IWorksheetControl;
            if (page != null)
            {
                AddPage(page);
            }
        }

        protected override void OnControlRemoved(ControlEventArgs e)
        {
            IWorksheetControl page = e.Control as IWorksheetControl;
            if (page != null)
            {
                RemovePage(e.Control);
            }
            base.OnControlRemoved(e);
        }

        /// <summary>
        /// Only the selected sheet is resized. Other sheets get their bounds again when they are
        /// selected.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            if (mSelectedSheet != null)
            {
                mSelectedSheet.Bounds = new Rectangle(0, 0, ClientRectangle.Width, tabStrip.Top);
            }
        }

        /// <summary>
        /// Focus on a sheet control selects its worksheet in the model, which keeps model selection
        /// in step with UI focus.
        /// </summary>
        private void Page_GotFocus(object sender, System.EventArgs e)
        {
            IWorksheetControl page = sender as IWorksheetControl;
            if (page != null)
            {
                page.Worksheet.Select();
            }
        }

        private void Page_TextChanged(object sender, System.EventArgs eventArgs)
        {
            Control page = (Control)sender;
            TabStripButton tabPage = GetTabStripButton(page);
            if (tabPage != null)
            {
                tabPage.Text = (sender as Control).Text;
            }
        }

        private void Page_BackColorChanged(object sender, System.EventArgs e)
        {
            Control page = sender as Control;
            TabStripButton tabPage = GetTabStripButton(page);
            if (tabPage != null)
            {
                tabPage.BackColor = (sender as Control).BackColor;
            }
        }

        /// <summary>
        /// Linear search comparing references against the Tag that AddPage stores. Returns null
        /// when the control has no tab, including for null input.
        /// </summary>
        private TabStripButton GetTabStripButton(Control Page)
        {
            foreach (TabStripButton button in tabStrip.Items)
            {
                if (button.Tag == (object)Page)
                {
                    return button;
                }
            }
            return null;
        }

        /// <summary>
        /// The tab is inserted at the worksheet's position in mWorkbook.Worksheets, so the
        /// worksheet must already be in that list. If a tab was selected, selection handling is
        /// suppressed during insertion and that tab is selected again afterwards. With no
        /// selection, the handler runs normally.
        /// </summary>
        protected void AddPage(IWorksheetControl page)
        {
            int index = mWorkbook.Worksheets.IndexOf(page.Worksheet);
            TabStripButton selectedTab = tabStrip.SelectedTab;

            mSuspendSelectionChangedEvent = (selectedTab != null);

            Control c = page as Control;
            c.Bounds = new Rectangle(0, 0, ClientRectangle.Width, tabStrip.Top);
            // Stays hidden until its tab is selected.
            c.Visible = false;
            c.Parent = this;
            c.Parent.Controls.SetChildIndex(c, tabStrip.Items.Count);

            TabStripButton EditTabPage = new TabStripButton(c.Text);
            EditTabPage.Tag = page;
            EditTabPage.BackColor = c.BackColor;
            tabStrip.Items.Insert(index, EditTabPage);

            c.TextChanged += new System.EventHandler(Page_TextChanged);
            c.GotFocus += new System.EventHandler(Page_GotFocus);
            c.BackColorChanged += new System.EventHandler(Page_BackColorChanged);

            if (mSuspendSelectionChangedEvent)
            {
                tabStrip.SelectedTab = selectedTab;
                mSuspendSelectionChangedEvent = false;
            }
        }

        /// <summary>
        /// After removal, the tab now at the removed position is selected, or the last tab if the
        /// removed one was last. For example, removing index 2 of 3 tabs selects index 1, and
        /// removing the only tab clears the selection. Unsubscribing with new delegates works
        /// because delegate equality compares target and method.
        /// </summary>
        protected void RemovePage(Control Page)
        {
            TabStripButton EditTabPage = GetTabStripButton(Page);
            if (EditTabPage != null)
            {
                int index = tabStrip.Items.IndexOf(EditTabPage);
                Page.TextChanged -= new System.EventHandler(Page_TextChanged);
                Page.GotFocus -= new System.EventHandler(Page_GotFocus);
                Page.BackColorChanged -= new System.EventHandler(Page_BackColorChanged);
                Page.Parent = null;
                tabStrip.Items.Remove(EditTabPage);
                if (index >= tabStrip.Items.Count)
                {
                    index = tabStrip.Items.Count - 1;
                }
                if (index >= 0)
                {
                    tabStrip.SelectedTab = (TabStripButton)tabStrip.Items[index];
                }
                else
                {
                    tabStrip.SelectedTab = null;
                }
            }
        }

        private void tabStrip_SelectedTabChanged(object sender, Messir.Windows.Forms.SelectedTabChangedEventArgs e)
        {
            // Set by AddPage while it restores the previous selection.
            if (mSuspendSelectionChangedEvent)
            {
                return;
            }

            // mState is a flag set; selection changes while the workbook is loading leave the
            // shown sheet untouched.
            if ((mWorkbook.mState & DocumentItemState.Loading) != 0)
            {
                return;
            }

            Control oldSelectedSheet = mSelectedSheet;
            // Removing the last tab leaves no tab selected
            mSelectedSheet = e.SelectedTab == null ? null : (Control)e.SelectedTab.Tag;

            if (mSelectedSheet != null)
            {
                // Docking is cleared so that the explicit bounds take effect.
                mSelectedSheet.Dock = DockStyle.None;
                mSelectedSheet.Bounds = new Rectangle(0, 0, ClientRectangle.Width, tabStrip.Top);
                mSelectedSheet.Visible = true;
                mSelectedSheet.Enabled = true;
                // Only one deferred update is queued at a time. Several changes before the message
                // loop runs collapse into one callback, which acts on the latest mSelectedSheet.
                if (!mOnSelectedSheetChangedPosted)
                {
                    mOnSelectedSheetChangedPosted = true;
                    SynchronizationContext.Current.Post(OnSelectedSheetChanged, null);
                }
            }

            // The previous sheet is hidden only when a different sheet is shown, so reselecting
            // the same tab keeps it visible.
            if ((oldSelectedSheet != null) && (oldSelectedSheet != mSelectedSheet))
            {
                oldSelectedSheet.Enabled = false;
                oldSelectedSheet.Visible = false;
            }
        }

        private void OnSelectedSheetChanged(object state)
        {
            // The flag is cleared first so that the next selection change can post again. Toolbox
            // enumeration waits until the control has been created.
            mOnSelectedSheetChangedPosted = false;
            if (mSelectedSheet.Visible)
            {
                mSelectedSheet.Select();
            }

            if (Created)
            {
                mWorkbook.PlugIn.EnumToolboxItems(mSelectedSheet.GetType());
            }
        }

        private void tabStrip_Click(object sender, System.EventArgs e)
        {
            // Returns focus to the shown sheet, which through Page_GotFocus also selects its
            // worksheet.
            if (mSelectedSheet != null)
            {
                mSelectedSheet.Select();
            }
        }

        private void tabStrip_LayoutCompleted(object sender, System.EventArgs e)
        {
            // Runs only when tab and worksheet counts match, since they differ while pages are
            // being added or removed. Each tab's worksheet is compared with the worksheet at the
            // same index, and Move is called with both indices when they differ.
            if (tabStrip.Items.Count != WorkbookItem.Worksheets.Count)
            {
                return;
            }

            for (int i = 0; i < tabStrip.Items.Count; i++)
            {
                ToolStripItem button = tabStrip.Items[i];
                IWorksheet sheet = (button.Tag as IWorksheetControl).Worksheet;

                if (WorkbookItem.Worksheets[i] != sheet)
                {
                    int buttonIndex = WorkbookItem.Worksheets.IndexOf(sheet);
                    WorkbookItem.Worksheets.Move(i, buttonIndex);
                }
            }
        }

        #region IDocumentView Members

        void IDocumentView.Activate(bool activate)
        {
            // Activation enables the sheet, merges the menu when MATProject.Velverix is set, and
            // then sets toolbox items, the data provider domain and the layout. Deactivation
            // unmerges the menu and then disables the sheet.
            if (activate)
            {
                if (mSelectedSheet != null)
                {
                    mSelectedSheet.Enabled = true;
                }
                if (MATProject.Velverix)
                {
                    mWorkbook.Document.MainView.MergeMenu(true, menuStrip);
                }
                if (mSelectedSheet != null)
                {
                    mWorkbook.PlugIn.EnumToolboxItems(mSelectedSheet.GetType());
                }
                mWorkbook.PlugIn.SetDataProviderDomain(mWorkbook);
                mWorkbook.Document.MainView.SelectLayout(mWorkbook.PlugIn.MATLayoutName);
            }
            else
            {
                if (MATProject.Velverix)
                {
                    mWorkbook.Document.MainView.MergeMenu(false, menuStrip);
                }
                if (mSelectedSheet != null)
                {
                    mSelectedSheet.Enabled = false;
                }
            }
        }

        /// <summary>
        /// The getter reads the model. The setter maps the worksheet to its control through
        /// VisualizerStore and selects that tab, which runs tabStrip_SelectedTabChanged; assigning
        /// the same tab again is skipped.
        /// </summary>
        public IWorksheet SelectedWorksheet
        {
            get
            {
                return WorkbookItem.SelectedWorksheet;
            }
            set
            {
                TabStripButton button = GetTabStripButton(VisualizerStore.Get(value) as Control);
                if (tabStrip.SelectedTab != button)
                {
                    tabStrip.SelectedTab = button;
                }
            }
        }

        #endregion

        private void mnuFileNewWorksheet_Click(object sender, EventArgs e)
        {
            Worksheet worksheet = new Worksheet();
            // The suffix is the worksheet count plus one; with 3 sheets, the new one gets 4. Names
            // can repeat after deletions.
            worksheet.Text = string.Format("{0} {1}", App.Properties.Resources.strEmptyWorksheet, mWorkbook.Worksheets.Count + 1);
            mWorkbook.Worksheets.Add(worksheet);
            worksheet.Select();
        }

        #region IVisualizer Members

        void IVisualizer.Create()
        {
        }

        void IVisualizer.Destroy()
        {
            // Closing raises Closed, which mTabbedDocument_Closed handles before the document and
            // this control are disposed.
            TabbedDocument.Close();
            TabbedDocument.Dispose();
            Dispose();
        }

        #endregion

        #region Dispose

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Form Designer generated code

        /// <summary>
        /// mnuFile and mnuNew use MatchOnly, so they merge into the main menu's existing items and
        /// add New Worksheet beneath them. The separator is inserted at merge index 5.
        /// </summary>
        private void InitializeComponent()
        {
        	System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WorkbookControl));
        	this.menuStrip = new System.Windows.Forms.MenuStrip();
        	this.mnuFile = new System.Windows.Forms.ToolStripMenuItem();
        	this.mnuNew = new System.Windows.Forms.ToolStripMenuItem();
        	this.mnuFileNewWorksheet = new System.Windows.Forms.ToolStripMenuItem();
        	this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
        	this.tabStrip = new Messir.Windows.Forms.TabStrip();
        	this.menuStrip.SuspendLayout();
        	this.SuspendLayout();
        	// 
        	// menuStrip
        	// 
        	this.menuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
									this.mnuFile});
        	resources.ApplyResources(this.menuStrip, "menuStrip");
        	this.menuStrip.Name = "menuStrip";
        	// 
        	// mnuFile
        	// 
        	this.mnuFile.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
									this.mnuNew,
									this.toolStripSeparator1});
        	this.mnuFile.MergeAction = System.Windows.Forms.MergeAction.MatchOnly;
        	this.mnuFile.Name = "mnuFile";
        	resources.ApplyResources(this.mnuFile, "mnuFile");
        	// 
        	// mnuNew
        	// 
        	this.mnuNew.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
									this.mnuFileNewWorksheet});
        	this.mnuNew.MergeAction = System.Windows.Forms.MergeAction.MatchOnly;
        	this.mnuNew.Name = "mnuNew";
        	resources.ApplyResources(this.mnuNew, "mnuNew");
        	// 
        	// mnuFileNewWorksheet
        	// 
        	this.mnuFileNewWorksheet.Name = "mnuFileNewWorksheet";
        	resources.ApplyResources(this.mnuFileNewWorksheet, "mnuFileNewWorksheet");
        	this.mnuFileNewWorksheet.Click += new System.EventHandler(this.mnuFileNewWorksheet_Click);
        	// 
        	// toolStripSeparator1
        	// 
        	this.toolStripSeparator1.MergeAction = System.Windows.Forms.MergeAction.Insert;
        	this.toolStripSeparator1.MergeIndex = 5;
        	this.toolStripSeparator1.Name = "toolStripSeparator1";
        	resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
        	// 
        	// tabStrip
        	// 
        	this.tabStrip.AllowItemReorder = true;
        	resources.ApplyResources(this.tabStrip, "tabStrip");
        	this.tabStrip.FlipButtons = true;
        	this.tabStrip.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.Flow;
        	this.tabStrip.Name = "tabStrip";
        	this.tabStrip.RenderStyle = System.Windows.Forms.ToolStripRenderMode.Professional;
        	this.tabStrip.SelectedTab = null;
        	this.tabStrip.ShowItemToolTips = false;
        	this.tabStrip.UseVisualStyles = false;
        	this.tabStrip.SelectedTabChanged += new System.EventHandler<Messir.Windows.Forms.SelectedTabChangedEventArgs>(this.tabStrip_SelectedTabChanged);
        	this.tabStrip.LayoutCompleted += new System.EventHandler(this.tabStrip_LayoutCompleted);
        	this.tabStrip.Click += new System.EventHandler(this.tabStrip_Click);
        	// 
        	// WorkbookControl
        	// 
        	this.Controls.Add(this.tabStrip);
        	this.Controls.Add(this.menuStrip);
        	this.Name = "WorkbookControl";
        	resources.ApplyResources(this, "$this");
        	this.menuStrip.ResumeLayout(false);
        	this.menuStrip.PerformLayout();
        	this.ResumeLayout(false);
        	this.PerformLayout();
        }
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem mnuFileNewWorksheet;
        private System.Windows.Forms.ToolStripMenuItem mnuNew;
        private System.Windows.Forms.ToolStripMenuItem mnuFile;
        private System.Windows.Forms.MenuStrip menuStrip;
        private Messir.Windows.Forms.TabStrip tabStrip;
        private System.ComponentModel.IContainer components;

        #endregion

        #region Private Attributes

        private Workbook mWorkbook;
        /// <summary>
        /// The sheet control currently shown. It is the only page kept visible, enabled and
        /// resized.
        /// </summary>
        private Control mSelectedSheet;
        private TabbedDocument mTabbedDocument;
        /// <summary>
        /// True while AddPage inserts a tab, so that tabStrip_SelectedTabChanged ignores the
        /// change.
        /// </summary>
        private bool mSuspendSelectionChangedEvent;
        /// <summary>
        /// True while an OnSelectedSheetChanged callback is posted but has not yet run.
        /// </summary>
        private bool mOnSelectedSheetChangedPosted;

        #endregion
    }
}
