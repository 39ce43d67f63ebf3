/*
 * Hosts the editor's main form. It owns the single open document, swaps it in and out through the
 * Document property, and keeps the menus, toolbar, title and property grid in step with it. A list
 * set through SelectionContainer fills the property grid, and the grid's selection decides which
 * of cut, copy, paste, delete, import and export are enabled; DoCommandOn runs those commands
 * inside command frames so each can be undone. At startup OnCreateControl loads the recent-file
 * list and tries those files in order, falling back to a new document; closing asks to save, then
 * stores the layout, recent files and settings. Docking layouts are kept by name in the settings
 * and applied through the SandDock manager, and plug-ins reach the form through the IMainView
 * members.
 */
namespace App
{
    using System;
    using System.Collections;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.IO;
    using System.Text;
    using System.Windows.Forms;
    using System.Collections.Generic;
    using System.Globalization;

    using Common;
    using Common.COM;
    using Common.Framework;
    using Common.Framework.CommandStack;
    using Common.Framework.Document;
    using Common.Framework.ImportExport;
    using Common.Framework.Localisation;

    using MAT.Controller;
    using MAT.Document;


    public class MainWindow : Form, IMainView
    {
        /// <summary>
        /// Upper bound on recent-file entries, enforced both when the list is loaded from settings
        /// and when a file is added to it.
        /// </summary>
        private const int MRU_MAX_DOCUMENTS = 4;

        /// <summary>
        /// The one document the form works on; only the Document setter changes it, so
        /// subscription, teardown and menu state stay paired with it.
        /// </summary>
        private MAT.Document.Document mDocument;
        /// <summary>
        /// Tab that was active before the latest activation change, passed as the previous tab in
        /// the activation events.
        /// </summary>
        private TD.SandDock.DockControl mActiveTabDocument;
        /// <summary>
        /// Name of the docking layout chosen through SelectLayout; while it is empty the main
        /// window's built-in resource layout is used and SaveLayout stores nothing.
        /// </summary>
        private string mCurrentLayoutName;
        /// <summary>
        /// List whose contents are mirrored into the property grid; when it is an ISmartList its
        /// ListChanged event keeps the grid up to date.
        /// </summary>
        private System.Collections.IList mSelectionContainer;
        /// <summary>
        /// Set in the constructor, so it points at the most recently built main window.
        /// </summary>
        public static MainWindow Instance;
        /// <summary>
        /// Objects the grid showed last time, kept so their PropertyChanged handlers can be removed
        /// when the selection changes.
        /// </summary>
        private object[] mSelectedObjects;

        private System.ComponentModel.IContainer components = null;
        private TD.SandDock.SandDockManager cSandDock;
        private System.Windows.Forms.MenuStrip mnuMainMenu;
        private System.Windows.Forms.ToolStripMenuItem mnuFile;
        private System.Windows.Forms.ToolStripMenuItem mnuQuit;
        private System.Windows.Forms.ToolStripMenuItem mnuNew;
        private System.Windows.Forms.ToolStripMenuItem mnuWindows;
        private System.Windows.Forms.ToolStripMenuItem mnuExtras;
        private System.Windows.Forms.ToolStripMenuItem mnuHelp;
        private System.Windows.Forms.ToolStripMenuItem mnuView;
        private System.Windows.Forms.ToolStripMenuItem mnuToolWindows;
        private System.Windows.Forms.ToolStripMenuItem mnuShowProperties;
        private System.Windows.Forms.ToolStripMenuItem mnuDefaultView;
        private System.Windows.Forms.ToolStrip tlsToolStrip;
        private System.Windows.Forms.ToolStripButton NewToolStripButton;
        private System.Windows.Forms.ToolStripSplitButton OpenToolStripButton;
        private System.Windows.Forms.ToolStripButton SaveToolStripButton;
        private System.Windows.Forms.ToolStripButton PrintToolStripButton;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator;
        private System.Windows.Forms.ToolStripButton CutToolStripButton;
        private System.Windows.Forms.ToolStripButton CopyToolStripButton;
        private System.Windows.Forms.ToolStripButton PasteToolStripButton;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator7;
        private System.Windows.Forms.ToolStripButton UndoToolStripButton;
        private System.Windows.Forms.ToolStripButton RedoToolStripButton;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator12;
        private System.Windows.Forms.ToolStripButton HelpToolStripButton;
        private System.Windows.Forms.Panel pnlMainView;
        private System.Windows.Forms.ToolStripMenuItem mnuEdit;
        private System.Windows.Forms.ToolStripMenuItem mnuUndo;
        private System.Windows.Forms.ToolStripMenuItem mnuRedo;
        private System.Windows.Forms.ToolStripMenuItem mnuCut;
        private System.Windows.Forms.ToolStripMenuItem mnuCopy;
        private System.Windows.Forms.ToolStripMenuItem mnuPaste;
        private System.Windows.Forms.ToolStripMenuItem mnuSelectAll;
        private System.Windows.Forms.ToolStripMenuItem mnuOpen;
        private System.Windows.Forms.ToolStripMenuItem mnuDelete;
        private System.Windows.Forms.ToolStripMenuItem mnuLanguage;
        private System.Windows.Forms.ToolStripMenuItem mnuLangGerman;
        private System.Windows.Forms.ToolStripMenuItem mnuLangEnglish;
        private System.Windows.Forms.ToolStripMenuItem mnuSave;
        private System.Windows.Forms.ToolStripMenuItem mnuSaveAs;
        private System.Windows.Forms.SaveFileDialog sfdDocument;
        private System.Windows.Forms.OpenFileDialog ofdDocument;
        private TD.SandDock.DockableWindow ctlProperties;
        private System.Windows.Forms.PropertyGrid cPropertyGrid;
        private System.Windows.Forms.ToolStripMenuItem mnuNewDocument;
        private System.Windows.Forms.ToolStripMenuItem mnuMRUDocuments;
        private System.Windows.Forms.ToolStrip PropertyGridToolStrip;
        private System.Windows.Forms.ToolStripButton showNormalProperties;
        private System.Windows.Forms.ToolStripButton showAllProperties;
        private System.Windows.Forms.ToolStripButton showDebugProperties;
        private System.Windows.Forms.ToolStripButton showReadOnlyProperties;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem mnuImport;
        private System.Windows.Forms.ToolStripMenuItem mnuExport;
        private System.Windows.Forms.ToolStripMenuItem mnuHelpInfo;
        private System.Windows.Forms.ToolStripMenuItem EditFavorites;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripMenuItem mnuSearch;

        /// <summary>
        /// Shared settings object that holds the layouts, the recent and favourite lists, the
        /// per-type dialog folders and the property filter; it is written to disk only in
        /// OnFormClosing.
        /// </summary>
        internal static App.Properties.Settings Settings
            = App.Properties.Settings.Default;

        /// <summary>
        /// Instance is assigned before InitializeComponent, and the properties window then has its
        /// designer Guid replaced with the framework's property-grid Guid, so layouts and other
        /// code can find it by that value.
        /// </summary>
        public MainWindow()
        {
            Instance = this;
            InitializeComponent();
            ctlProperties.Guid = FrameworkManager.PropertyGridGuid;
        }

        public TD.SandDock.TabPage CurrentPage
        {
            get { return null; }
        }

        /// <summary>
        /// Exposes the same document under the framework's base document type for code that only
        /// knows IMainView.
        /// </summary>
        Common.Framework.Document.Document IMainView.Document
        {
            [DebuggerStepperBoundary]
            get { return this.Document; }
        }

        public MAT.Document.Document Document
        {
            [DebuggerStepperBoundary]
            get
            {
                return mDocument;
            }
            // Swapping documents happens in a fixed order: old selection cleared before the old
            // document is destroyed, events moved, MainView set before Create, listeners told,
            // then title, recent list and save buttons refreshed. The command stack is cleared
            // last, so nothing from the previous document or from loading can be undone.
            [DebuggerStepperBoundary]
            set
            {
                if (mDocument == value)
                {
                    return;
                }

                // Turned off for the whole swap and back on only at the very end of the setter.
                ControlUnitDetector.Enabled = false;
                if (mDocument != null)
                {
                    // Clearing the selection first keeps the grid from holding objects of a
                    // document that is about to be destroyed and disposed.
                    SelectionContainer = null;
                    mDocument.PropertyChanged -= this.mDocument_PropertyChanged;
                    mDocument.Destroy();
                    mDocument.Dispose();
                }

                mDocument = value;

                if (mDocument != null)
                {
                    mDocument.PropertyChanged += this.mDocument_PropertyChanged;
                    mDocument.MainView = this;
                    mDocument.Create();
                }

                if (DocumentChanged != null)
                {
                    DocumentChanged(this, EventArgs.Empty);
                }

                if (mDocument != null)
                {
                    // Runs only after DocumentChanged, so listeners have had a chance to create
                    // the document's tabs before one is activated.
                    EnsureActiveWorkbook();

                    // Only when no data provider domain is set yet: the first workbook in the
                    // desktop section that implements IDataProviderDomain becomes the domain, and
                    // later documents leave an existing domain in place.
                    if (MAT.MATProject.MATPlugin.CurrentDomain == null)
                    {
                        DesktopSection ds = this.mDocument.GetSection(typeof(DesktopSection)) as DesktopSection;
                        foreach (MAT.IWorkbook wb in ds.Workbooks)
                        {
                            if (wb is IDataProviderDomain)
                            {
                                MAT.MATProject.MATPlugin.SetDataProviderDomain(wb as IDataProviderDomain);
                                break;
                            }
                        }
                    }

                    this.Text = String.Format("{0} - {1}", this.mDocument.Name, Properties.Resources.strAppTitle);
                    // A document that has never been saved has no full name, so it is not added to
                    // the recent list.
                    if (!String.IsNullOrEmpty(this.mDocument.FullName))
                    {
                        AddDocumentToMru(this.mDocument.FullName);
                    }
                }
                else
                {
                    this.Text = String.Format("{0}", Properties.Resources.strAppTitle);
                }

                this.mnuSaveAs.Enabled = (this.mDocument != null);
                // Save needs a file name, so it stays disabled for a new, unsaved document; Save
                // As is enabled whenever a document is open.
                this.mnuSave.Enabled = (this.mDocument != null) && (this.mDocument.FullName != null);
                this.SaveToolStripButton.Enabled = (this.mDocument != null) && (this.mDocument.FullName != null);
                FrameworkManager.CommandStack.Clear();
                ControlUnitDetector.Enabled = true;
            }
        }

        public event EventHandler DocumentChanged;

        public event EventHandler<DockControlActivatedEventArgs> TabbedDocumentActivated;

        public event EventHandler<DockControlActivatedEventArgs> TabbedDocumentActivating;

        public event EventHandler CultureChanged;

        /// <summary>
        /// Menus merged in by plug-ins, kept so the culture switch can unmerge them and merge them
        /// back afterwards.
        /// </summary>
        private List<MenuStrip> mMergedMenus = new List<MenuStrip>();

        /// <summary>
        /// What moves back the items of each merged menu (see MoveMenuItems).
        /// </summary>
        private Dictionary<MenuStrip, Action> mMovedMenus = new Dictionary<MenuStrip, Action>();

        /// <summary>
        /// Plug-ins registered with the view; the culture switch walks them to relocalise controls
        /// or notify ILocalizable ones.
        /// </summary>
        private SmartList<IMainViewPlugIn> mPlugIns = new SmartList<IMainViewPlugIn>();

        public RuntimePropertyKind PropertyGridFilter
        {
            get
            {
                return Settings.PropertyGridFilter;
            }
            // A zero filter is never stored, but the buttons are still refreshed from the stored
            // value. For example, unchecking the last checked button yields 0, and the buttons
            // snap back to the previous filter.
            set
            {
                if (value != 0)
                {
                    Settings.PropertyGridFilter = value;
                }

                OnPropertyGridFilterChanged();
            }
        }

        /// <summary>
        /// Builds the startup state while the form is hidden, then shows it and closes the splash
        /// screen.
        /// </summary>
        protected override void OnCreateControl()
        {
            this.Visible = false;
            // if we don't have any Docking Layouts create them
            if (Settings.DockingLayouts == null)
                Settings.DockingLayouts = new DockingLayouts();

            FrameworkManager.OnMainViewCreated(this);
            this.LoadDocumentMru();

            // Tries recent files from the top until one opens. A file that fails is removed from
            // the menu by DocumentMRU_Click, so every failed pass shortens the list and the loop
            // ends once a document is open or the list is empty.
            while (this.mDocument == null && this.mnuMRUDocuments.DropDownItems.Count > 0)
            {
                DocumentMRU_Click(this.mnuMRUDocuments.DropDownItems[0], null);
            }

            base.OnCreateControl();

            // No plug-in selected a named layout during OnMainViewCreated, so the built-in layout
            // is applied.
            if (String.IsNullOrEmpty(this.mCurrentLayoutName))
            {
                cSandDock.SetLayout(Properties.Resources.MainWindowSanddockLayout);
            }

            // Reapplies the stored filter so the grid attribute and the button check marks match
            // the settings.
            this.PropertyGridFilter = Settings.PropertyGridFilter;
            OnPropertyGridFilterChanged();

            FrameworkManager.CommandStack.Changed += this.CommandStack_Changed;

            EnsureActiveWorkbook();

            // Clearing and resetting after all startup work keeps the form from opening in a
            // modified state with undo entries.
            FrameworkManager.CommandStack.Clear();
            FrameworkManager.CommandStack.ResetModified();

            this.Visible = true;
            Splasher.Close();
            // Every recent file failed or the list was empty, so the user starts with a new,
            // unsaved document.
            if (mDocument == null)
            {
                mnuNewDocument_Click(null, null);
            }

            // Registered only once the form is fully set up; OnFormClosed unregisters it.
            ExeCOMServer.Instance.Register();
        }


        /// <summary>
        /// Closing is cancelled when the user cancels the save prompt or saving fails; only a close
        /// that goes ahead persists the layout, the recent list and the settings.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (!AskForSaveDocument())
            {
                e.Cancel = true;
                return;
            }

            SaveLayout();
            SaveDocumentMru();
            Settings.Save();
            base.OnFormClosing(e);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Setting null runs the setter's teardown, which unhooks, destroys and disposes the
            // current document.
            Document = null;
            FrameworkManager.CommandStack.Changed -= this.CommandStack_Changed;
            base.OnFormClosed(e);
            ExeCOMServer.Instance.Unregister();
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            // The clipboard may have been changed by another program while this window was
            // inactive, so paste availability is checked again.
            UpdatePasteMenuItem();
        }

        private void mnuAppExit_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// For a named layout, tool-window items whose window Guid that layout does not allow are
        /// hidden, and the others are checked when their window is open. Each item's Tag holds its
        /// DockableWindow.
        /// </summary>
        private void mnuView_DropDownOpening(object sender, EventArgs e)
        {
            if (!String.IsNullOrEmpty(mCurrentLayoutName) && Settings.DockingLayouts.Contains(mCurrentLayoutName))
            {
                DockingLayout CurrentLayout = Settings.DockingLayouts[mCurrentLayoutName];
                ToolStripMenuItem menu;
                TD.SandDock.DockableWindow dockWindow;
                foreach (ToolStripItem tsi in this.mnuToolWindows.DropDownItems)
                {
                    menu = tsi as ToolStripMenuItem;
                    if (menu == null)
                        continue;

                    dockWindow = (TD.SandDock.DockableWindow)menu.Tag;
                    if (dockWindow != null)
                    {
                        menu.Visible = CurrentLayout.IsAvailableGuid(dockWindow.Guid);
                        menu.Checked = dockWindow.IsOpen;
                    }
                }
            }
            //if any items in the list, then the Tool windows item in View must be enabled, if not disable it
            mnuToolWindows.Enabled = mnuToolWindows.HasDropDownItems;
        }

        /// <summary>
        /// Toggles the tool window stored in the clicked item's Tag; items without a DockableWindow
        /// tag are ignored.
        /// </summary>
        private void mnuToolWindows_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            ToolStripMenuItem item = (ToolStripMenuItem)e.ClickedItem;
            TD.SandDock.DockableWindow dockWindow = item.Tag as TD.SandDock.DockableWindow;
            if (dockWindow != null)
                if (dockWindow.IsOpen)
                {
                    dockWindow.Close();
                }
                else
                {
                    dockWindow.Open();
                }
        }

        /// <summary>
        /// For a named layout, its saved arrangement is replaced by its default and reapplied
        /// through SelectLayoutImpl, because SelectLayout would return early when the name has not
        /// changed.
        /// </summary>
        private void mnuViewDefault_Click(object sender, EventArgs e)
        {
            if (String.IsNullOrEmpty(mCurrentLayoutName))
            {
                cSandDock.SetLayout(Properties.Resources.MainWindowSanddockLayout);
            }
            else
            {
                DockingLayout CurrentLayout = Settings.DockingLayouts[mCurrentLayoutName];
                CurrentLayout.CurrentLayout = CurrentLayout.DefaultLayout;
                SelectLayoutImpl(mCurrentLayoutName);
            }
        }


        private void mnuLanguage_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            if(e.ClickedItem.Tag != null)
            {
                // Items carry a culture name in their Tag, for example "de" on the German entry;
                // an item without a Tag passes an empty name.
                CurrentCulture = e.ClickedItem.Tag.ToString();
            }
            else
            {
                CurrentCulture = string.Empty;
            }
        }

        /// <summary> Get the name of the current UI culture </summary>
        public string CurrentCulture
        {
            get
            {
                return System.Globalization.CultureInfo.CurrentUICulture.Name;
            }
            // Recorded as one command frame that gets this window, the property name and the
            // culture name in use before the change. The window is hidden during the switch, and
            // its layout, bounds and state are captured first and restored at the end.
            set
            {
                CommandFrame frame = this.Document.CommandStack.CreateFrame(
                    true, this, "CurrentCulture", System.Globalization.CultureInfo.CurrentUICulture.Name,
                    String.Format(Properties.Resources.strUndoCultureChanged, System.Globalization.CultureInfo.CurrentUICulture.DisplayName));
                {
                    try
                    {
                        // Begin set new culture

                        this.UseWaitCursor = true;
                        this.Visible = false;
                        this.SuspendLayout();

                        // save docking layout
                        String Layout = this.cSandDock.GetLayout();

                        // save window info
                        String Placement = this.WindowState.ToString();
                        Rectangle bounds = this.Bounds;

                        // we have to reset the window ener it will be restored wrong if the user is not in standard state
                        this.WindowState = FormWindowState.Normal;

                        // unmerge merged menu
                        foreach (MenuStrip menu in this.mMergedMenus)
                        {
                            // Unmerging first lets ApplyCulture work on the main menu's own items;
                            // the plug-in menus are merged back further down in the same order.
                            this.mMovedMenus[menu]();
                        }

                        #region Change language
                        Culture.ChangeCulture(value);
                        // Cleared right after the culture changes, so strings cached for the old
                        // language are not reused.
                        LocalizedStore.Clear();

                        Culture.ApplyCulture(this);
                        foreach (IMainViewPlugIn plugIn in mPlugIns)
                        {
                            if (plugIn is Control)
                                Culture.ApplyCulture(plugIn as Control);
                            else if (plugIn is ILocalizable)
                                (plugIn as ILocalizable).CultureChanged();
                        }

                        // Docked, open windows are skipped here; ApplyCulture is applied directly
                        // only to dockable windows that are closed or floating and to tabbed
                        // documents that are closed.
                        foreach (TD.SandDock.DockControl dockControl in cSandDock.GetDockControls())
                        {
                            if ((dockControl is TD.SandDock.DockableWindow && ((dockControl as TD.SandDock.DockableWindow).IsOpen == false
                                 || (dockControl as TD.SandDock.DockableWindow).IsFloating) ||
                                (dockControl is TD.SandDock.TabbedDocument && (dockControl as TD.SandDock.TabbedDocument).IsOpen == false)))
                                Culture.ApplyCulture(dockControl);
                        }

                        // Fire event so extension's users know to update their stuff
                        if (this.CultureChanged != null)
                            this.CultureChanged(this, EventArgs.Empty);

                        #endregion

                        // merge menu again
                        foreach (MenuStrip menu in mMergedMenus)
                        {
                            this.mMovedMenus[menu] = MoveMenuItems(menu.Items, this.MainMenuStrip.Items);
                        }

                        // restore docked windows
                        this.cSandDock.SetLayout(Layout);

                        // reset window
                        this.Bounds = bounds;
                        FormWindowState fwState;

                        // The state was saved as its enum name, for example "Maximized"; if
                        // parsing failed, fwState would hold its default, Normal.
                        Enum.TryParse<FormWindowState>(Placement, out fwState);
                        this.WindowState = fwState;

                        this.cPropertyGrid.Refresh();
                        this.ResumeLayout();
                        this.Visible = true;
                        this.Refresh();
                        this.UseWaitCursor = false;
                    }
                    finally
                    {

                        // The frame is disposed on every path, including when localisation throws.
                        if (frame != null)
                            frame.Dispose();
                    }

                    // End set new culture
                }
            }
        }

        #region clipboard helper methods

        /// <summary>
        /// menu/toolbar handler for undo
        /// </summary>
        private void Undo_Click(object sender, EventArgs e)
        {
            FrameworkManager.CommandStack.Undo(0);
            // Refreshing makes the grid show the values that undo restored on the selected
            // objects.
            this.cPropertyGrid.Refresh();
        }

        /// <summary>
        /// menu/toolbar handler for redo
        /// </summary>
        private void Redo_Click(object sender, EventArgs e)
        {
            FrameworkManager.CommandStack.Redo(0);
            this.cPropertyGrid.Refresh();
        }

        /// <summary>
        /// Walks up the Parent chain from the item and reports whether any ancestor is selected.
        /// Cut and copy use it to skip items whose ancestor is also in the selection.
        /// </summary>
        private bool IsParentSelected(IClipboardCommands clipboardCommands)
        {
            for (IClipboardCommands c = clipboardCommands.Parent; c != null; c = c.Parent)
            {
                if (c.Selected)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Shared by the Cut, Copy, Paste and Delete menu items and toolbar buttons; the command
        /// name comes from the item's Tag, so each caller must carry one.
        /// </summary>
        private void mnuCutPasteCopyDelete_Click(object sender, EventArgs e)
        {
            ToolStripItem item = sender as ToolStripItem;
            this.DoCommandOnSelection(item.Tag.ToString());
        }

        public void DoCommandOnSelection(string commandName)
        {
            this.DoCommandOn(commandName, this.cPropertyGrid.SelectedObject, this.cPropertyGrid.SelectedObjects);
        }

        /// <summary>
        /// Runs a clipboard, import or export command on the given objects. A null selection is
        /// replaced by a one-element array holding selectedObject; non-IClipboardCommands entries,
        /// nulls included, are skipped. Unknown command names do nothing.
        /// </summary>
        public void DoCommandOn(string commandName, object selectedObject, IEnumerable selection)
        {
            if (selection == null)
                selection = new object[] { selectedObject };

            switch (commandName)
            {
                #region cut and copy
                case "Cut":
                    // All copies and deletions go into one frame, so a single undo brings back
                    // every cut item.
                    using (CommandFrame frame = this.Document.CommandStack.CreateFrame(
                        new UndoCommand(Properties.Resources.strUndoEditCut, Properties.Resources.strRedoEditCut)))
                    {
                        List<IClipboardCommands> deleteList = new List<IClipboardCommands>();
                        // Everything is copied before anything is deleted, so deleting one item
                        // cannot disturb the copy of another.
                        ClipboardData CutData = ClipboardData.CurrentCopyData;

                        foreach (object item in selection)
                        {
                            IClipboardCommands cc = item as IClipboardCommands;
                            if ((cc != null) && (!this.IsParentSelected(cc)))
                            {
                                CutData.Copy(cc);
                                deleteList.Add(cc);
                            }
                        }
                        foreach (IClipboardCommands cc in deleteList)
                            cc.Delete();

                        // The menu is updated from the data just cut, before the shared copy
                        // buffer is emptied by Clear.
                        CutData.SetToClipboard();
                        this.UpdatePasteMenuItem(CutData);
                        CutData.Clear();
                    }
                    break;
                case "Copy":
                    // CurrentCopyData is a shared buffer: it is filled, placed on the clipboard
                    // and then cleared, so it holds nothing between commands.
                    ClipboardData CopyData = ClipboardData.CurrentCopyData;

                    foreach (object item in selection)
                    {
                        IClipboardCommands cc = item as IClipboardCommands;
                        if ((cc != null) && (!this.IsParentSelected(cc)))
                        {
                            CopyData.Copy(cc);
                        }
                    }

                    CopyData.SetToClipboard();
                    this.UpdatePasteMenuItem(CopyData);
                    CopyData.Clear();

                    break;
                #endregion

                #region paste
                case "Paste":
                    IClipboardCommands item2 = null;

                    ClipboardData PasteData = new ClipboardData();
                    PasteData.GetFromClipboard();

                    // Looks for the nearest target that accepts every clipboard type, starting at
                    // the selected object and moving to its parents. For example, if a child
                    // rejects one of two types but its parent accepts both, the parent receives
                    // the paste. If no ancestor qualifies, nothing is pasted and no frame is
                    // created.
                    item2 = selectedObject as IClipboardCommands;
                    while (item2 != null)
                    {
                        // Check if item2 can paste all objects of PasteData
                        bool canPaste = true;
                        for (int i = 0; i < PasteData.Count; i++)
                        {
                            if (!item2.CanPaste(PasteData.GetType(i)))
                            {
                                canPaste = false;

                                break;
                            }
                        }

                        if (canPaste)
                            break;

                        item2 = item2.Parent;
                    }

                    if (item2 != null)
                    {
                        using (CommandFrame frame = this.Document.CommandStack.CreateFrame(
                            new UndoCommand(Properties.Resources.strUndoEditPaste, Properties.Resources.strRedoEditPaste)))
                        {
                            List<Object> Objs = new List<Object>(PasteData.Count);

                            // Items whose Paste returns null are left out, so only objects that
                            // were actually created get selected afterwards.
                            for (int i = 0; i < PasteData.Count; i++)
                            {
                                Object Obj = PasteData.Paste(item2, i);

                                if (Obj != null)
                                    Objs.Add(Obj);
                            }

                            foreach (Object Obj in Objs)
                            {
                                IDocumentItem ID = Obj as IDocumentItem;

                                if (ID != null)
                                    ID.Select();
                            }
                        }
                    }
                    break;
                #endregion

                #region delete
                case "Delete":
                    using (CommandFrame frame = this.Document.CommandStack.CreateFrame(
                        new UndoCommand(Properties.Resources.strUndoEditDelete, Properties.Resources.strRedoEditDelete)))
                    {
                        // Unlike cut and copy, every deletable item in the selection is deleted
                        // here, whether or not an ancestor is selected too; the whole loop is one
                        // undo step.
                        foreach (object item in selection)
                        {
                            IClipboardCommands cc = item as IClipboardCommands;
                            if (cc != null)
                                cc.Delete();

                        }
                    }
                    break;
                #endregion

                #region export
                case "Export":
                    Export(selectedObject);
                    break;
                #endregion

                #region import
                case "Import":
                    this.Import(selectedObject, null);
                    break;
                    #endregion
            }
            return;
        }
        #endregion

        /// <summary> called when the CommandStack changed.
        /// Update the UI component, so the undo and redo buttons work correctly
        /// </summary>
        /// <param name="commandStack">The changed CommandStack</param>
        private void CommandStack_Changed(CommandStack commandStack)
        {
            // UndoCommand(0) and RedoCommand(0) return null when there is nothing to undo or redo,
            // which disables the menu item and button and blanks the tooltip.
            Common.Framework.CommandStack.IUndoCommand undoCommand = FrameworkManager.CommandStack.UndoCommand(0);
            this.mnuUndo.Enabled = undoCommand != null;
            UndoToolStripButton.Enabled = undoCommand != null;
            UndoToolStripButton.ToolTipText = undoCommand == null ? "" : undoCommand.Description;
            undoCommand = FrameworkManager.CommandStack.RedoCommand(0);
            this.mnuRedo.Enabled = undoCommand != null;
            RedoToolStripButton.Enabled = undoCommand != null;
            RedoToolStripButton.ToolTipText = undoCommand == null ? "" : undoCommand.Description;
        }

        /// <summary>
        /// Moves the PropertyChanged subscriptions from the old selection to the new one and
        /// recomputes the edit commands. Cut needs a selection made only of IClipboardCommands
        /// objects that allow both copy and delete; Copy needs copy only; Delete needs any
        /// selection that allows delete.
        /// </summary>
        private void cPropertyGrid_SelectedObjectsChanged(object sender, EventArgs e)
        {
            if (mSelectedObjects != null)
            {
                foreach (Object Obj in mSelectedObjects)
                {
                    INotifyPropertyChanged INPC = Obj as INotifyPropertyChanged;

                    if (INPC != null)
                        INPC.PropertyChanged -= this.SelectedObject_PropertyChanged;
                }
            }

            mSelectedObjects = this.cPropertyGrid.SelectedObjects;

            bool CMEnabled = cPropertyGrid.SelectedObject != null;
            // Starts true for a non-empty selection and turns false as soon as one selected object
            // is not an IClipboardCommands.
            bool ClipboardEnabled = CMEnabled;
            bool CutCopyEnabled = true;
            bool CutDeleteEnabled = true;

            foreach (Object Obj in mSelectedObjects)
            {
                INotifyPropertyChanged INPC = Obj as INotifyPropertyChanged;

                if (INPC != null)
                    INPC.PropertyChanged += this.SelectedObject_PropertyChanged;

                IClipboardCommands ClipboardCommands = Obj as IClipboardCommands;

                if (ClipboardCommands == null)
                    ClipboardEnabled = false;
                else
                {
                    CutCopyEnabled &= ClipboardCommands.CanCopy;
                    CutDeleteEnabled &= ClipboardCommands.CanDelete(true);
                }
            }

            this.mnuCut.Enabled = ClipboardEnabled && CutCopyEnabled && CutDeleteEnabled;
            this.mnuCopy.Enabled = ClipboardEnabled && CutCopyEnabled;
            this.mnuDelete.Enabled = CMEnabled && CutDeleteEnabled;
            this.CutToolStripButton.Enabled = ClipboardEnabled && CutCopyEnabled && CutDeleteEnabled;
            this.CopyToolStripButton.Enabled = ClipboardEnabled && CutCopyEnabled;
            UpdatePasteMenuItem();
        }

        private void SelectedObject_PropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            // Update the command enabling logic
            this.cPropertyGrid.Refresh();
        }

        /// <summary>
        /// ORs together the flags of every checked button, reading each button's Tag as a
        /// '|'-separated list of RuntimePropertyKind names. For example, with the "Normal" and
        /// "Debug" buttons checked the filter becomes Normal | Debug. Enum.Parse accepts the spaces
        /// in a tag such as "Normal | Full".
        /// </summary>
        private void PropertyGridButtons_Click(Object sender, EventArgs e)
        {
            // Update PropertyGridFilter Setting
            RuntimePropertyKind PropertyGridFilter = 0;

            foreach (ToolStripItem Item in this.PropertyGridToolStrip.Items)
            {
                ToolStripButton TSB = Item as ToolStripButton;

                if ((TSB != null) && (TSB.Checked))
                {
                    string Values = Item.Tag as string;

                    foreach (string Value in Values.Split('|'))
                        PropertyGridFilter |= (RuntimePropertyKind)Enum.Parse(typeof(RuntimePropertyKind), Value, true);
                }
            }

            this.PropertyGridFilter = PropertyGridFilter;
        }

        #region Document
        private void mDocument_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // FullName changes after a save under a new name, so the new path moves to the top of
            // the recent list and the title is updated.
            if (e.PropertyName == "FullName")
            {
                this.AddDocumentToMru(this.mDocument.FullName);

                this.Text = String.Format("{0} - {1}", this.mDocument.Name, Properties.Resources.strAppTitle);
            }
        }
        #endregion

        #region SandDock
        /// <summary>
        /// The layout is saved before anything else reacts. The activating event gets the previous
        /// tab in both argument slots because the field is not updated yet; the activated event
        /// gets the new tab and the previous one.
        /// </summary>
        private void cSandDock_ActiveTabbedDocumentChanged(object sender, EventArgs e)
        {
            TD.SandDock.DockControl old = this.mActiveTabDocument;

            this.SaveLayout();

            if (this.TabbedDocumentActivating != null)
                this.TabbedDocumentActivating(this, new DockControlActivatedEventArgs(mActiveTabDocument, old));

            this.mActiveTabDocument = this.cSandDock.ActiveTabbedDocument;

            if ((this.mActiveTabDocument != null) && (this.Document != null))
                this.Document.ActiveWorkbook = this.mActiveTabDocument.Text;

            if (this.TabbedDocumentActivated != null)
                this.TabbedDocumentActivated(this, new DockControlActivatedEventArgs(mActiveTabDocument, old));
        }

        #endregion

        SmartList<IMainViewPlugIn> IMainView.PlugIns
        {
            [DebuggerNonUserCode]
            get { return this.mPlugIns; }
        }

        [DebuggerNonUserCode]
        IMainViewPlugIn IMainView.GetPlugIn(Type type)
        {
            // Returns the first registered plug-in whose runtime type can be assigned to the
            // requested type, so asking for a base type or interface finds a derived plug-in.
            return this.mPlugIns.Find(delegate(IMainViewPlugIn item) { return type.IsAssignableFrom(item.GetType()); });
        }

        Form IMainView.Form
        {
            [DebuggerNonUserCode]
            get { return this; }
        }

        PropertyGrid IMainView.PropertyGrid
        {
            [DebuggerNonUserCode]
            get { return this.cPropertyGrid; }
        }

        TD.SandDock.SandDockManager IMainView.SandDockManager
        {
            [DebuggerNonUserCode]
            get { return this.cSandDock; }
        }

        event FormClosingEventHandler IMainView.FormClosing { add { this.FormClosing += value; } remove { this.FormClosing -= value; } }

        event FormClosedEventHandler IMainView.FormClosed { add { this.FormClosed += value; } remove { this.FormClosed -= value; } }

        /// <summary>
        /// Keeps mMergedMenus in step with what is merged into the main menu, because the culture
        /// switch reverts and re-merges exactly the menus in that list.
        /// </summary>
        void IMainView.MergeMenu(bool bMerge, MenuStrip Menu)
        {
            if (bMerge)
            {
                this.mMergedMenus.Add(Menu);
                // Mono merges a strip with one other only and reverts one level deep: the items are moved in
                this.mMovedMenus[Menu] = MoveMenuItems(Menu.Items, this.MainMenuStrip.Items);
            }
            else
            {
                this.mMergedMenus.Remove(Menu);
                this.mMovedMenus[Menu]();
                this.mMovedMenus.Remove(Menu);
            }
        }

        /// <summary>
        /// Moves source's items into target as ToolStripManager.Merge does: a MatchOnly item moves its
        /// drop-down items into the item of the same Text, Insert puts an item at its MergeIndex, the
        /// others are appended. Returns what moves them back, the last moved first.
        /// </summary>
        private static Action MoveMenuItems(ToolStripItemCollection source, ToolStripItemCollection target)
        {
            Action moveBack = delegate { };
            ToolStripItem[] items = new ToolStripItem[source.Count];
            source.CopyTo(items, 0);
            foreach (ToolStripItem item in items)
            {
                if (item.MergeAction == MergeAction.MatchOnly)
                {
                    ToolStripItem match = null;
                    foreach (ToolStripItem targetItem in target)
                        if (targetItem.Text == item.Text)
                            match = targetItem;
                    if (match is ToolStripMenuItem)
                        moveBack = MoveMenuItems(((ToolStripMenuItem)item).DropDownItems, ((ToolStripMenuItem)match).DropDownItems) + moveBack;
                }
                else
                {
                    int index = source.IndexOf(item);
                    target.Insert(item.MergeAction == MergeAction.Insert ? Math.Min(item.MergeIndex, target.Count) : target.Count, item);
                    moveBack = (Action)delegate { source.Insert(index, item); } + moveBack;
                }
            }
            return moveBack;
        }

        #region Property Grid
        [DebuggerNonUserCode]
        public System.Collections.IList SelectionContainer
        {
            get { return this.mSelectionContainer; }
            // Moves the ListChanged subscription from the old list to the new one, then calls the
            // handler directly so the grid reflects the new list at once, including when it is set
            // to null.
            set
            {
                ISmartList sl = this.mSelectionContainer as ISmartList;
                if (sl != null)
                {
                    sl.ListChanged -= this.SelectionContainer_ListChanged;
                }
                this.mSelectionContainer = value;
                sl = this.mSelectionContainer as ISmartList;
                if (sl != null)
                {
                    sl.ListChanged += this.SelectionContainer_ListChanged;
                }
                this.SelectionContainer_ListChanged(null, null);
            }
        }

        /// <summary>
        /// Copies the list into a new array for the grid. Import and export are enabled only when
        /// exactly one object is selected and ImportExportHelper accepts it; two or more objects,
        /// or none, disable both.
        /// </summary>
        private void SelectionContainer_ListChanged(object sender, System.ComponentModel.ListChangedEventArgs e)
        {
            if (this.mSelectionContainer != null)
            {
                object[] objects = new object[this.mSelectionContainer.Count];
                this.mSelectionContainer.CopyTo(objects, 0);
                cPropertyGrid.SelectedObjects = objects;

                if (cPropertyGrid.SelectedObjects.Length == 1)
                {
                    this.mnuExport.Enabled = ImportExportHelper.CanExport(cPropertyGrid.SelectedObjects[0]);
                    this.mnuImport.Enabled = ImportExportHelper.CanImport(cPropertyGrid.SelectedObjects[0]);
                }
                else
                {
                    this.mnuExport.Enabled = false;
                    this.mnuImport.Enabled = false;
                }
            }
            else
            {
                this.cPropertyGrid.SelectedObject = null;
                this.mnuImport.Enabled = false;
                this.mnuExport.Enabled = false;
            }
        }
        #endregion

        #region SaveLayout / LoadLayout
        /// <summary>
        /// An existing layout keeps the user's current arrangement and only gets its default and
        /// its allowed window Guids replaced; a new one starts from the default. An empty default
        /// falls back to the main window's built-in layout.
        /// </summary>
        public void SetLayoutDefaults(string layoutName, string defaultLayout, Guid[] availableGuids)
        {
            if (String.IsNullOrEmpty(defaultLayout))
                defaultLayout = Properties.Resources.MainWindowSanddockLayout;

            DockingLayout CurrentLayout;

            if (Settings.DockingLayouts.Contains(layoutName))
                CurrentLayout = Settings.DockingLayouts[layoutName];
            else
            {
                CurrentLayout = new DockingLayout();

                CurrentLayout.Name = layoutName;
                CurrentLayout.CurrentLayout = defaultLayout;

                Settings.DockingLayouts.Add(CurrentLayout);
            }

            CurrentLayout.DefaultLayout = defaultLayout;
            CurrentLayout.AvailableGuids = availableGuids;
        }

        /// <summary>
        /// Reselecting the layout that is already active does nothing, so the user's arrangement is
        /// not reset.
        /// </summary>
        public void SelectLayout(string layoutName)
        {
            if (mCurrentLayoutName == layoutName)
                return;

            this.SelectLayoutImpl(layoutName);
        }

        /// <summary>
        /// Unknown layout names are ignored and leave the current name unchanged. After the layout
        /// is applied, visible tool windows whose Guid the layout does not allow are closed; tabbed
        /// documents are never closed here.
        /// </summary>
        private void SelectLayoutImpl(string layoutName)
        {
            if (!Settings.DockingLayouts.Contains(layoutName))
                return;

            this.mCurrentLayoutName = layoutName;
            DockingLayout CurrentLayout = Settings.DockingLayouts[layoutName];

            this.cSandDock.SetLayout(CurrentLayout.CurrentLayout);

            foreach (TD.SandDock.DockControl DockControl in this.cSandDock.GetDockControls())
            {
                if (!(DockControl is TD.SandDock.TabbedDocument) && DockControl.Visible && (!CurrentLayout.IsAvailableGuid(DockControl.Guid)))
                    DockControl.Close();
            }
        }

        /// <summary>
        /// Copies the manager's current arrangement into the active named layout; nothing is kept
        /// while the built-in layout is in use.
        /// </summary>
        public void SaveLayout()
        {
            if (String.IsNullOrEmpty(this.mCurrentLayoutName))
                return;

            DockingLayout CurrentLayout = Settings.DockingLayouts[this.mCurrentLayoutName];
            CurrentLayout.CurrentLayout = this.cSandDock.GetLayout();
        }
        #endregion

        #region File Dialog extention methods
        // Extracts the file type from a FileDialog filter, e.g. Dll from "Process|*.dll|..."
        private static String ExtractFileType(string filter)
        {
            // For example, "Projects|*.abc;*.def" gives "abc", the first pattern of the first
            // filter; a filter without '|' gives an empty type, which ShowFileDialog then neither
            // looks up nor stores.
            string[] filters = filter.Split('|');
            if (filters.Length < 2)
                return String.Empty;
            filters = filters[1].Split(';');
            if (filters.Length < 1)
                return String.Empty;
            return filters[0].Replace("*.", "");
        }

        DialogResult IMainView.ShowFileDialog(FileDialog fileDialog)
        {
            return MainWindow.ShowFileDialog(fileDialog);
        }

        /// <summary>
        /// Remembers the last folder used for each file type in the settings. The start folder
        /// comes from the file name's folder if there is one, otherwise from the remembered folder.
        /// The dialog's own InitialDirectory is put back afterwards so the remembered folder is not
        /// left on it.
        /// </summary>
        public static DialogResult ShowFileDialog(FileDialog fileDialog)
        {
            string oldInitialDir = fileDialog.InitialDirectory;

            if (MainWindow.Settings.FileSearchFolders == null)
                MainWindow.Settings.FileSearchFolders = new Common.Collections.StringDictionary();

            string fileType = ExtractFileType(fileDialog.Filter);

            // if the initial directory is empty, set it from the file name's path (if any)
            if (String.IsNullOrEmpty(fileDialog.InitialDirectory) && !String.IsNullOrEmpty(fileDialog.FileName))
                fileDialog.InitialDirectory = Path.GetDirectoryName(fileDialog.FileName);

            // if we didn't have it from the file name, try the FileSearchFolders...
            if (String.IsNullOrEmpty(fileDialog.InitialDirectory) && MainWindow.Settings.FileSearchFolders.ContainsKey(fileType))
                fileDialog.InitialDirectory = MainWindow.Settings.FileSearchFolders[fileType];

            // if the initial dir is from the file's path, strip it from the name, otherwise initial dir won't work.
            if (!String.IsNullOrEmpty(fileDialog.FileName)
                && Path.GetDirectoryName(fileDialog.FileName) == fileDialog.InitialDirectory)
            {
                fileDialog.FileName = Path.GetFileName(fileDialog.FileName);
            }

            DialogResult result = fileDialog.ShowDialog();

            // After OK, FileName holds the full chosen path, and its folder becomes the remembered
            // folder for that type.
            if (result == DialogResult.OK && !String.IsNullOrEmpty(fileType))
                MainWindow.Settings.FileSearchFolders[fileType] = Path.GetDirectoryName(fileDialog.FileName);

            fileDialog.InitialDirectory = oldInitialDir;
            return result;
        }
        #endregion

        /// <summary>
        /// Does nothing if a tab is already active. Otherwise it activates the tab whose title
        /// matches the document's ActiveWorkbook, ignoring case, or the first tab if none matches.
        /// </summary>
        private void EnsureActiveWorkbook()
        {
            if (this.cSandDock.ActiveTabbedDocument == null)
            {
                if (this.cSandDock.Documents.Length > 0)
                {
                    TD.SandDock.DockControl d = this.cSandDock.Documents[0];
                    foreach (TD.SandDock.DockControl dd in this.cSandDock.Documents)
                    {
                        if (String.Compare(dd.Text, this.mDocument.ActiveWorkbook, true) == 0)
                        {
                            d = dd;
                            break;
                        }
                    }

                    d.Activate();
                }
            }
        }

        /// <summary>
        /// Reads the current clipboard into a temporary ClipboardData, updates paste availability
        /// from it, then empties it.
        /// </summary>
        private void UpdatePasteMenuItem()
        {
            ClipboardData PasteData = new ClipboardData();
            PasteData.GetFromClipboard();
            this.UpdatePasteMenuItem(PasteData);
            PasteData.Clear();
        }

        /// <summary>
        /// Uses the same parent-chain search as the paste command, so the menu item is enabled
        /// exactly when a paste would find a target; an empty clipboard always disables it.
        /// </summary>
        private void UpdatePasteMenuItem(ClipboardData Data)
        {
            bool pasteEnabled = false;
            // Check if the selected object or one of its parents can paste all objects in the clipboard
            if (Data.Count > 0)
            {
                for (IClipboardCommands item2 = cPropertyGrid.SelectedObject as IClipboardCommands; item2 != null; item2 = item2.Parent)
                {
                    bool canPaste = true;

                    for (int i = 0; i < Data.Count; i++)
                    {
                        if (!item2.CanPaste(Data.GetType(i)))
                        {
                            canPaste = false;
                            break;
                        }
                    }

                    if (canPaste)
                    {
                        pasteEnabled = true;
                        break;
                    }
                }
            }

            mnuPaste.Enabled = pasteEnabled;
            PasteToolStripButton.Enabled = pasteEnabled;
        }

        #region Filter buttons
        /// <summary>
        /// The grid shows only properties that match a RuntimePropertyAttribute built from the
        /// stored filter. A button counts as checked when all of its own flags are in the filter;
        /// with Normal | Full stored, the "Normal" and "Normal | Full" buttons are checked and
        /// "Debug" is not.
        /// </summary>
        protected void OnPropertyGridFilterChanged()
        {
            Attribute[] attributes = new Attribute[] { new RuntimePropertyAttribute(Settings.PropertyGridFilter) };

            // Mono's grid drops attributes set before it has read its own, and shows them only once refreshed
            AttributeCollection current = this.cPropertyGrid.BrowsableAttributes;
            this.cPropertyGrid.BrowsableAttributes = new AttributeCollection(attributes);
            this.cPropertyGrid.Refresh();

            //toggle show buttons
            foreach (ToolStripItem item in PropertyGridToolStrip.Items)
            {
                ToolStripButton tsb = item as ToolStripButton;

                if (tsb != null)
                {
                    RuntimePropertyKind PropertyGridFilter = 0;
                    foreach (string Value in (item.Tag as string).Split('|'))
                        PropertyGridFilter |= (RuntimePropertyKind)Enum.Parse(typeof(RuntimePropertyKind), Value, true);

                    tsb.Checked = ((this.PropertyGridFilter & PropertyGridFilter) == PropertyGridFilter);
                }
            }

        }
        #endregion

        #region File Commands
        private void mnuOpen_Click(object sender, EventArgs e)
        {
            // With Multiselect off, FileName is the single chosen file.
            ofdDocument.Multiselect = false;
            
            if (ShowFileDialog(ofdDocument) == DialogResult.OK)
            {
                OpenDocument(ofdDocument.FileName);
            }
        }

        private void mnuSave_Click(object sender, EventArgs e)
        {
            SaveDocument();
        }

        private void mnuSaveAs_Click(object sender, EventArgs e)
        {
            SaveDocumentAs();
        }

        /// <summary>
        /// Returns true when the caller may replace or drop the document: there is no document, it
        /// is unmodified, the user chose No, or the save succeeded. Cancel, a failed save or a
        /// cancelled Save As dialog return false.
        /// </summary>
        private bool AskForSaveDocument()
        {
            // Ask if we got a document already
            if (this.Document != null)
                if (this.Document.CommandStack.IsModified)
                {
                    switch (MessageBox.Show(Properties.Resources.strDlgSaveDocument, Properties.Resources.strDlgSaveDocumentCaption,
                                            MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question))
                    {
                        case DialogResult.No:
                            break;
                        case DialogResult.Yes:
                            if (!this.SaveDocument()) return false; // Save and return if there was an error
                            break;
                        case DialogResult.Cancel:
                            return false;
                    }
                }

            return true;
        }

        /// <summary>
        /// Returns false if the save prompt is cancelled, Open returns null, or Open throws, in
        /// which case the message is shown. Only a successful open replaces the document, which
        /// adds it to the recent list and resets its modified state.
        /// </summary>
        public bool OpenDocument(string filename)
        {
            // Ask if we got a document already
            if (!AskForSaveDocument())
                return false;

            try
            {
                MAT.Document.Document doc = MAT.Document.Document.Open(filename);
                if (doc != null)
                {
                    this.Document = doc;    // Document will open
                    this.Document.CommandStack.ResetModified();

                    return true; // Opening succeeded
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Properties.Resources.strAppErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            return false;
        }

        /// <summary>
        /// A document that has never been saved goes through Save As, so the user picks a path
        /// first.
        /// </summary>
        public bool SaveDocument()
        {
            // Check for a first time save
            if (String.IsNullOrEmpty(this.mDocument.FullName))
                return SaveDocumentAs();

            try
            {
                Document.SaveAs(this.mDocument.FullName);
                Document.CommandStack.ResetModified();

                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Properties.Resources.strAppErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            return false;
        }

        public bool SaveDocumentAs()
        {
            // provide the old name an the DialogBox
            this.sfdDocument.FileName = this.mDocument.FullName;

            if (MainWindow.ShowFileDialog(this.sfdDocument) != DialogResult.OK)
                return false;

            try
            {
                Document.SaveAs(this.sfdDocument.FileName);
                Document.CommandStack.ResetModified();

                // Can now save
                this.mnuSave.Enabled = (this.mDocument != null) && (this.mDocument.FullName != null);
                this.SaveToolStripButton.Enabled = (this.mDocument != null) && (this.mDocument.FullName != null);

                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Properties.Resources.strAppErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            return false;
        }

        /// <summary>
        /// Also runs from the New toolbar button and from startup when no recent file could be
        /// opened.
        /// </summary>
        private void mnuNewDocument_Click(object sender, EventArgs e)
        {
            if (this.AskForSaveDocument())
            {
                this.Document = new MAT.Document.Document();
                this.Document.CommandStack.ResetModified();
            }
        }

        /// <summary>
        /// Moves the file to the top of the recent list and renumbers it. With A, B, C, D and C
        /// added, A and B become 2 and 3, C is removed and reinserted as 1, D stays 4. With E
        /// added, A to D become 2 to 5, E is inserted as 1, and the fifth entry, D, is removed.
        /// </summary>
        private void AddDocumentToMru(String Filename)
        {
            // if we are already the first one - then do nothing
            if (this.mnuMRUDocuments.DropDownItems.Count > 0)
                if (this.mnuMRUDocuments.DropDownItems[0].Tag.ToString() == Filename)
                    return;

            int count = 2;
            foreach (ToolStripMenuItem item in this.mnuMRUDocuments.DropDownItems)
            {
                if (item.Tag.ToString() == Filename)
                {
                    this.mnuMRUDocuments.DropDownItems.Remove(item);
                    break;
                }

                item.Text = String.Format("{1}. {0}", item.Tag, count);
                count += 1;
            }

            var newItem = new ToolStripMenuItem(String.Format("1. {0}", Filename));
            newItem.Tag = Filename;
            this.mnuMRUDocuments.DropDownItems.Insert(0, newItem);
            newItem.Click += this.DocumentMRU_Click;

            while (this.mnuMRUDocuments.DropDownItems.Count > MainWindow.MRU_MAX_DOCUMENTS)
                this.mnuMRUDocuments.DropDownItems.RemoveAt(MainWindow.MRU_MAX_DOCUMENTS);

            this.mnuMRUDocuments.Enabled = (this.mnuMRUDocuments.DropDownItems.Count > 0);
        }

        /// <summary>
        /// A file that fails to open is dropped from the recent list. The splash screen is closed
        /// here too, which matters when this runs from the startup loop.
        /// </summary>
        private void DocumentMRU_Click(object sender, EventArgs e)
        {
            if (!OpenDocument((sender as ToolStripItem).Tag.ToString()))
            {
                Splasher.Close();
                this.mnuMRUDocuments.DropDownItems.Remove(sender as ToolStripItem);

                this.mnuMRUDocuments.Enabled = (this.mnuMRUDocuments.DropDownItems.Count > 0);
            }
        }

        /// <summary>
        /// Stores the menu order, newest first, into the settings; it runs just before the settings
        /// are saved on closing.
        /// </summary>
        private void SaveDocumentMru()
        {
            Settings.DocumentMru.Clear();

            foreach (ToolStripMenuItem item in this.mnuMRUDocuments.DropDownItems)
                Settings.DocumentMru.Add(item.Tag.ToString());
        }

        /// <summary>
        /// Builds the menu from the stored list and stops after MRU_MAX_DOCUMENTS entries: count
        /// reaches 5 after the fourth entry and ends the loop.
        /// </summary>
        private void LoadDocumentMru()
        {
            int count = 1;

            // if we don't have a document MRU list create it
            if (Settings.DocumentMru == null)
                Settings.DocumentMru = new StringCollection();

            foreach (string item in Settings.DocumentMru)
            {
                ToolStripMenuItem newItem = new ToolStripMenuItem();
                newItem.Tag = item;
                newItem.Text = String.Format("{1}. {0}", newItem.Tag, count);

                this.mnuMRUDocuments.DropDownItems.Add(newItem);
                newItem.Click += this.DocumentMRU_Click;
                count += 1;

                if (count > MainWindow.MRU_MAX_DOCUMENTS)
                    break;
            }

            this.mnuMRUDocuments.Enabled = (this.mnuMRUDocuments.DropDownItems.Count > 0);
        }

        #endregion

        #region IO
        private void mnuImport_Click(object sender, EventArgs e)
        {
            this.Import(this.cPropertyGrid.SelectedObject, null);
        }

        /// <summary>
        /// Offers only import formats that the object or one of its ancestors can paste, optionally
        /// limited to restrictType. The imported object is pasted into the nearest ancestor that
        /// accepts its type, unless OnBeforePaste cancels. Returns the pasted object, or null on
        /// cancel, when no target is found, or when nothing was imported.
        /// </summary>
        public object Import(Object selectedObject, Type restrictType)
        {
            object retVal = null;
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Title = Properties.Resources.strDlgImportCaption;

            //build descriptions
            Type modelType = selectedObject.GetType();
            IDocumentItem di = selectedObject as IDocumentItem;

            SmartList<ExportToFileAttribute> importAttributes = new SmartList<ExportToFileAttribute>();

            foreach (ExportToFileAttribute a in ImportExportHelper.GetExportAttributes(modelType, true))
            {
                if (restrictType != null && restrictType != a.ExportType)
                    continue;

                di = selectedObject as IDocumentItem;
                while (di != null)
                {
                    if (((di as IClipboardCommands).CanPaste(a.ExportType)))
                    {
                        importAttributes.Add(a);
                        break;
                    }
                    di = di.Parent;
                }
            }

            StringBuilder masks = new StringBuilder(500);
            {
                StringBuilder filter = new StringBuilder(100);
                foreach (ExportToFileAttribute extfa in importAttributes)
                {
                    if (filter.Length > 0)
                    {
                        filter.Append(';');
                        masks.Append('|');
                    }
                    filter.Append(extfa.FileMask);
                    masks.AppendFormat("{0}|{1}", extfa.Description, extfa.FileMask);
                }

                // With one format the filter is just "Desc|*.a". With several it starts with a
                // combined entry, for example "All|*.a;*.b|DescA|*.a|DescB|*.b".
                ofd.Filter = String.Format(importAttributes.Count > 1 ? "{0}|{1}|{2}" : "{2}", Properties.Resources.strAllSupportesFiles, filter, masks);
            }

            if (MainWindow.ShowFileDialog(ofd) == DialogResult.OK)
            {
                retVal = Importer.FromFile(selectedObject, ofd.FileName);

                if (retVal != null)
                {
                    PasteEventArgs args = null;

                    di = selectedObject as IDocumentItem;
                    while (di != null)
                    {
                        IClipboardCommands cc = di as IClipboardCommands;
                        if ((cc != null) && cc.CanPaste(retVal.GetType()))
                        {
                            args = new PasteEventArgs(new ClipboardData(), cc, retVal);

                            cc.OnBeforePaste(args);
                            if (args.Cancel)
                                break;

                            cc.Paste(retVal);

                            break;
                        }

                        di = di.Parent;
                    }

                    LogEntry le = new LogEntry();

                    // Without a target, args stays null; either that or a cancelled paste yields
                    // an error entry and a null result.
                    if ((args == null) || args.Cancel)
                    {
                        le.LogKind = LogEntry.eLogKind.Error;
                        le.Description = String.Format(Properties.Resources.strErrorImport, Path.GetFileName(ofd.FileName), selectedObject);

                        retVal = null;
                        le.Source = "Import";
                    }
                    else
                    {
                        le.LogKind = LogEntry.eLogKind.Info;
                        le.Description = String.Format(Properties.Resources.strImportSuccess, Path.GetFileName(ofd.FileName));


                        le.Source = "Import";
                        le.Visible = true;
                    }

                    le.Visible = true;
                }
            }

            return retVal;
        }

        private void mnuExport_Click(object sender, EventArgs e)
        {
            this.Export(this.cPropertyGrid.SelectedObject);
        }

        /// <summary>
        /// Does nothing when the object's type declares no export formats.
        /// </summary>
        public void Export(Object selectedObject)
        {
            //build descriptions
            Type modelType = selectedObject.GetType();
            SmartList<ExportToFileAttribute> exportAttributes = ImportExportHelper.GetExportAttributes(modelType, false);
            if (exportAttributes.Count == 0)
                return;

            string saveFilter = String.Empty;
            foreach (ExportToFileAttribute extfa in exportAttributes)
                saveFilter += String.Format("|{0}|{1}", extfa.Description, extfa.FileMask);
            // Every piece starts with '|', for example "|DescA|*.a|DescB|*.b", so the first
            // character is removed to give a valid filter.
            saveFilter = saveFilter.Remove(0, 1);

            SaveFileDialog sfd = new SaveFileDialog();
            sfd.Title = Properties.Resources.strDlgExportCaption;
            sfd.Filter = saveFilter;

            if (MainWindow.ShowFileDialog(sfd) == DialogResult.OK)
            {
                // FilterIndex starts at 1, so the chosen filter maps to the attribute at one less;
                // picking the second filter selects exportAttributes[1].
                int index = sfd.FilterIndex - 1;
                ExportToFileAttribute extfa = exportAttributes[index];

                string ext = extfa.FileExtension;
                if (!sfd.FileName.EndsWith(ext))
                {
                    sfd.FileName += ext;
                }

                // A property exporter writes the value of the named property, read by reflection,
                // instead of the selected object itself.
                if (extfa.IsPropertyExporter == false)
                {
                    Exporter.ToFile(selectedObject, sfd.FileName);
                }
                else
                {
                    Object exportObject = selectedObject.GetType().GetProperty(extfa.ExportablePropertyName).GetValue(selectedObject, null);

                    Exporter.ToFile(exportObject, sfd.FileName);
                }
            }
        }

        #endregion

        #region Menu Language Support

        /// <summary>
        /// An item is checked when its Tag equals the full UI culture name or its two-letter
        /// language; under "de-DE" the item tagged "de" is checked through the two-letter name.
        /// </summary>
        private void mnuLanguage_DropDownOpening(object sender, EventArgs e)
        {
            foreach (ToolStripMenuItem item in mnuLanguage.DropDownItems)
            {
                string tagCulture = (item.Tag as string) ?? string.Empty;
                item.Checked = tagCulture == CultureInfo.CurrentUICulture.Name || tagCulture == CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
            }
        }
        #endregion

        private void mnuHelpInfo_Click(object sender, EventArgs e)
        {
            AboutDlg aboutDialog = new AboutDlg();
            aboutDialog.ShowDialog(this);
        }

        //Opens the EditDocumentListDialog
        private void EditFavorites_Click(object sender, EventArgs e)
        {
            EditDocumentListDlg docs = new EditDocumentListDlg();
            docs.ShowDialog(this);
        }

        /// <summary>
        /// Adds the documents to the drop-down
        /// </summary>
        public void LoadDropDownDocuments()
        {
            //Remove all items except the EditFavorites button
            for (int i = OpenToolStripButton.DropDownItems.Count - 1; i >= 0; i--)
            {
                if (OpenToolStripButton.DropDownItems[i] != EditFavorites)
                {
                    OpenToolStripButton.DropDownItems.RemoveAt(i);
                }
            }

            // if we don't have any FavDocuments create them
            if (Settings.FavDocuments == null)
                Settings.FavDocuments = new StringCollection();

            int counter = 0;

            Size szText = new Size(200, 100);
            foreach (string filepath in Settings.FavDocuments)
            {
                string filename = Path.GetFileNameWithoutExtension(filepath);
                string dir = Path.GetDirectoryName(filepath);

                // With ModifyString and PathEllipsis, MeasureText shortens the folder text in
                // place to fit the given width; the shortened text ends at a '\0', which the next
                // lines cut at.
                TextRenderer.MeasureText(dir, OpenToolStripButton.Font, szText, TextFormatFlags.ModifyString | TextFormatFlags.PathEllipsis);

                int index = dir.IndexOf('\0');
                if (index != -1)
                {
                    dir = dir.Substring(0, index);
                }

                ToolStripButton tsb = new ToolStripButton();
                tsb.Text = String.Format("{0} ({1})", filename, dir);
                tsb.Tag = filepath;
                tsb.Click += this.OpenDropdownDocument;
                // Favourites go in at the top in stored order, ahead of EditFavorites; the
                // separator inserted after them sits between the two.
                OpenToolStripButton.DropDownItems.Insert(counter++, tsb);
            }

            if (Settings.FavDocuments.Count > 0)
            {
                ToolStripSeparator bar = new ToolStripSeparator();
                OpenToolStripButton.DropDownItems.Insert(counter++, bar);
            }
        }

        /// <summary>
        /// The button's Tag holds the favourite's full path, which goes straight to OpenDocument.
        /// </summary>
        private void OpenDropdownDocument(object sender, EventArgs e)
        {
            if (!(sender is ToolStripItem)) return;
            OpenDocument(((ToolStripItem)sender).Tag as String);
        }

        /// <summary>
        /// Reloads the favorite documents each time the drop-down opens
        /// </summary>
        private void OpenToolStripButton_DropDownOpening(object sender, EventArgs e)
        {
            LoadDropDownDocuments();
        }


        /// <summary>
        /// Searches the specified text.
        /// </summary>
        /// <param name="searchText">The text.</param>
        public void SearchFor(string searchText)
        {
            SearchDialog sd = new SearchDialog();
            sd.Document = this.Document;
            sd.SearchFor(searchText);
            sd.ShowDialog();
        }

        /// <summary>
        /// Handles the Click event of the mnuSearch control.
        /// Shows the SearchDialog
        /// </summary>
        private void mnuSearch_Click(object sender, EventArgs e)
        {
            SearchDialog search = new SearchDialog();
            search.Document = this.Document;
            search.ShowDialog();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the form's controls. Several Tag values drive behaviour elsewhere: the Cut, Copy,
        /// Paste and Delete tags name the commands for DoCommandOnSelection, the filter buttons'
        /// tags are parsed as RuntimePropertyKind flags, the German language item carries "de", and
        /// mnuShowProperties carries the properties window so the Tool Windows menu can toggle it.
        /// Save and Save As are marked to be inserted at merge index 2 when menus are merged.
        /// </summary>
        private void InitializeComponent()
        {
            TD.SandDock.DockContainer dockContainer1;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainWindow));
            this.ctlProperties = new TD.SandDock.DockableWindow();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.cPropertyGrid = new System.Windows.Forms.PropertyGrid();
            this.PropertyGridToolStrip = new System.Windows.Forms.ToolStrip();
            this.showNormalProperties = new System.Windows.Forms.ToolStripButton();
            this.showAllProperties = new System.Windows.Forms.ToolStripButton();
            this.showReadOnlyProperties = new System.Windows.Forms.ToolStripButton();
            this.showDebugProperties = new System.Windows.Forms.ToolStripButton();
            this.cSandDock = new TD.SandDock.SandDockManager();
            this.pnlMainView = new System.Windows.Forms.Panel();
            this.mnuMainMenu = new System.Windows.Forms.MenuStrip();
            this.mnuFile = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuNew = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuNewDocument = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuOpen = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuSave = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuSaveAs = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuImport = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuExport = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuMRUDocuments = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuQuit = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuEdit = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuUndo = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuRedo = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuCut = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuCopy = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuPaste = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuDelete = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuSelectAll = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuSearch = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuView = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuDefaultView = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuToolWindows = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuShowProperties = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuExtras = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuLanguage = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuLangGerman = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuLangEnglish = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuWindows = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuHelp = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuHelpInfo = new System.Windows.Forms.ToolStripMenuItem();
            this.tlsToolStrip = new System.Windows.Forms.ToolStrip();
            this.NewToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.OpenToolStripButton = new System.Windows.Forms.ToolStripSplitButton();
            this.EditFavorites = new System.Windows.Forms.ToolStripMenuItem();
            this.SaveToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.PrintToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.CutToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.CopyToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.PasteToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
            this.UndoToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.RedoToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator12 = new System.Windows.Forms.ToolStripSeparator();
            this.HelpToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.ofdDocument = new System.Windows.Forms.OpenFileDialog();
            this.sfdDocument = new System.Windows.Forms.SaveFileDialog();
            dockContainer1 = new TD.SandDock.DockContainer();
            System.Windows.Forms.ToolStripSeparator toolStripSeparator8 = new System.Windows.Forms.ToolStripSeparator();
            System.Windows.Forms.ToolStripSeparator toolStripSeparator9 = new System.Windows.Forms.ToolStripSeparator();
            System.Windows.Forms.ToolStripSeparator toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            System.Windows.Forms.ToolStripSeparator toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            dockContainer1.SuspendLayout();
            this.ctlProperties.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.PropertyGridToolStrip.SuspendLayout();
            this.pnlMainView.SuspendLayout();
            this.mnuMainMenu.SuspendLayout();
            this.tlsToolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // dockContainer1
            // 
            resources.ApplyResources(dockContainer1, "dockContainer1");
            dockContainer1.Controls.Add(this.ctlProperties);
            dockContainer1.LayoutSystem = new TD.SandDock.SplitLayoutSystem(161, 426, System.Windows.Forms.Orientation.Horizontal, new TD.SandDock.LayoutSystemBase[] {
                new TD.SandDock.ControlLayoutSystem(161, 426, new TD.SandDock.DockControl[] {
                    this.ctlProperties}, this.ctlProperties)});
            dockContainer1.Manager = this.cSandDock;
            dockContainer1.Name = "dockContainer1";
            // 
            // ctlProperties
            // 
            resources.ApplyResources(this.ctlProperties, "ctlProperties");
            this.ctlProperties.Controls.Add(this.tableLayoutPanel1);
            this.ctlProperties.Controls.Add(this.PropertyGridToolStrip);
            this.ctlProperties.Guid = new System.Guid("ac5adb15-5326-4248-8cd8-558463c61c8a");
            this.ctlProperties.Name = "ctlProperties";
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.cPropertyGrid, 0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // cPropertyGrid
            // 
            resources.ApplyResources(this.cPropertyGrid, "cPropertyGrid");
            this.cPropertyGrid.Name = "cPropertyGrid";
            this.cPropertyGrid.ToolbarVisible = false;
            this.cPropertyGrid.SelectedObjectsChanged += new System.EventHandler(this.cPropertyGrid_SelectedObjectsChanged);
            // 
            // PropertyGridToolStrip
            // 
            resources.ApplyResources(this.PropertyGridToolStrip, "PropertyGridToolStrip");
            this.PropertyGridToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.showNormalProperties,
                this.showAllProperties,
                this.showReadOnlyProperties,
                this.showDebugProperties});
            this.PropertyGridToolStrip.Name = "PropertyGridToolStrip";
            // 
            // showNormalProperties
            // 
            resources.ApplyResources(this.showNormalProperties, "showNormalProperties");
            this.showNormalProperties.CheckOnClick = true;
            this.showNormalProperties.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.showNormalProperties.Image = App.Properties.Resources.propview_normal;
            this.showNormalProperties.Name = "showNormalProperties";
            this.showNormalProperties.Tag = "Normal";
            this.showNormalProperties.Click += new System.EventHandler(this.PropertyGridButtons_Click);
            // 
            // showAllProperties
            // 
            resources.ApplyResources(this.showAllProperties, "showAllProperties");
            this.showAllProperties.CheckOnClick = true;
            this.showAllProperties.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.showAllProperties.Image = App.Properties.Resources.propview_all;
            this.showAllProperties.Name = "showAllProperties";
            this.showAllProperties.Tag = "Normal | Full";
            this.showAllProperties.Click += new System.EventHandler(this.PropertyGridButtons_Click);
            // 
            // showReadOnlyProperties
            // 
            resources.ApplyResources(this.showReadOnlyProperties, "showReadOnlyProperties");
            this.showReadOnlyProperties.CheckOnClick = true;
            this.showReadOnlyProperties.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.showReadOnlyProperties.Image = App.Properties.Resources.propview_ro;
            this.showReadOnlyProperties.Name = "showReadOnlyProperties";
            this.showReadOnlyProperties.Tag = "ReadOnly";
            this.showReadOnlyProperties.Click += new System.EventHandler(this.PropertyGridButtons_Click);
            // 
            // showDebugProperties
            // 
            resources.ApplyResources(this.showDebugProperties, "showDebugProperties");
            this.showDebugProperties.CheckOnClick = true;
            this.showDebugProperties.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.showDebugProperties.Image = App.Properties.Resources.propview_debug;
            this.showDebugProperties.Name = "showDebugProperties";
            this.showDebugProperties.Tag = "Debug";
            this.showDebugProperties.Click += new System.EventHandler(this.PropertyGridButtons_Click);
            // 
            // cSandDock
            // 
            this.cSandDock.DockSystemContainer = this.pnlMainView;
            this.cSandDock.OwnerForm = this;
            this.cSandDock.ActiveTabbedDocumentChanged += new System.EventHandler(this.cSandDock_ActiveTabbedDocumentChanged);
            // 
            // pnlMainView
            // 
            resources.ApplyResources(this.pnlMainView, "pnlMainView");
            this.pnlMainView.Controls.Add(dockContainer1);
            this.pnlMainView.Name = "pnlMainView";
            // 
            // toolStripSeparator8
            // 
            resources.ApplyResources(toolStripSeparator8, "toolStripSeparator8");
            toolStripSeparator8.Name = "toolStripSeparator8";
            // 
            // toolStripSeparator9
            // 
            resources.ApplyResources(toolStripSeparator9, "toolStripSeparator9");
            toolStripSeparator9.Name = "toolStripSeparator9";
            // 
            // toolStripSeparator1
            // 
            resources.ApplyResources(toolStripSeparator1, "toolStripSeparator1");
            toolStripSeparator1.Name = "toolStripSeparator1";
            // 
            // toolStripSeparator2
            // 
            resources.ApplyResources(toolStripSeparator2, "toolStripSeparator2");
            toolStripSeparator2.Name = "toolStripSeparator2";
            // 
            // mnuMainMenu
            // 
            resources.ApplyResources(this.mnuMainMenu, "mnuMainMenu");
            this.mnuMainMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.mnuFile,
                this.mnuEdit,
                this.mnuView,
                this.mnuExtras,
                this.mnuWindows,
                this.mnuHelp});
            this.mnuMainMenu.MdiWindowListItem = this.mnuWindows;
            this.mnuMainMenu.Name = "mnuMainMenu";
            // 
            // mnuFile
            // 
            resources.ApplyResources(this.mnuFile, "mnuFile");
            this.mnuFile.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.mnuNew,
                this.mnuOpen,
                this.mnuSave,
                this.mnuSaveAs,
                this.toolStripMenuItem1,
                this.mnuImport,
                this.mnuExport,
                toolStripSeparator1,
                this.mnuMRUDocuments,
                toolStripSeparator2,
                this.mnuQuit});
            this.mnuFile.Name = "mnuFile";
            // 
            // mnuNew
            // 
            resources.ApplyResources(this.mnuNew, "mnuNew");
            this.mnuNew.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.mnuNewDocument});
            this.mnuNew.Name = "mnuNew";
            // 
            // mnuNewDocument
            // 
            resources.ApplyResources(this.mnuNewDocument, "mnuNewDocument");
            this.mnuNewDocument.Name = "mnuNewDocument";
            this.mnuNewDocument.Click += new System.EventHandler(this.mnuNewDocument_Click);
            // 
            // mnuOpen
            // 
            resources.ApplyResources(this.mnuOpen, "mnuOpen");
            this.mnuOpen.Name = "mnuOpen";
            this.mnuOpen.Click += new System.EventHandler(this.mnuOpen_Click);
            // 
            // mnuSave
            // 
            resources.ApplyResources(this.mnuSave, "mnuSave");
            this.mnuSave.MergeAction = System.Windows.Forms.MergeAction.Insert;
            this.mnuSave.MergeIndex = 2;
            this.mnuSave.Name = "mnuSave";
            this.mnuSave.Click += new System.EventHandler(this.mnuSave_Click);
            // 
            // mnuSaveAs
            // 
            resources.ApplyResources(this.mnuSaveAs, "mnuSaveAs");
            this.mnuSaveAs.MergeAction = System.Windows.Forms.MergeAction.Insert;
            this.mnuSaveAs.MergeIndex = 2;
            this.mnuSaveAs.Name = "mnuSaveAs";
            this.mnuSaveAs.Click += new System.EventHandler(this.mnuSaveAs_Click);
            // 
            // toolStripMenuItem1
            // 
            resources.ApplyResources(this.toolStripMenuItem1, "toolStripMenuItem1");
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            // 
            // mnuImport
            // 
            resources.ApplyResources(this.mnuImport, "mnuImport");
            this.mnuImport.Name = "mnuImport";
            this.mnuImport.Click += new System.EventHandler(this.mnuImport_Click);
            // 
            // mnuExport
            // 
            resources.ApplyResources(this.mnuExport, "mnuExport");
            this.mnuExport.Name = "mnuExport";
            this.mnuExport.Click += new System.EventHandler(this.mnuExport_Click);
            // 
            // mnuMRUDocuments
            // 
            resources.ApplyResources(this.mnuMRUDocuments, "mnuMRUDocuments");
            this.mnuMRUDocuments.Name = "mnuMRUDocuments";
            // 
            // mnuQuit
            // 
            resources.ApplyResources(this.mnuQuit, "mnuQuit");
            this.mnuQuit.Name = "mnuQuit";
            this.mnuQuit.Click += new System.EventHandler(this.mnuAppExit_Click);
            // 
            // mnuEdit
            // 
            resources.ApplyResources(this.mnuEdit, "mnuEdit");
            this.mnuEdit.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.mnuUndo,
                this.mnuRedo,
                toolStripSeparator8,
                this.mnuCut,
                this.mnuCopy,
                this.mnuPaste,
                this.mnuDelete,
                toolStripSeparator9,
                this.mnuSelectAll,
                this.toolStripSeparator3,
                this.mnuSearch});
            this.mnuEdit.Name = "mnuEdit";
            // 
            // mnuUndo
            // 
            resources.ApplyResources(this.mnuUndo, "mnuUndo");
            this.mnuUndo.Image = App.Properties.Resources.Edit_UndoHS;
            this.mnuUndo.Name = "mnuUndo";
            this.mnuUndo.Click += new System.EventHandler(this.Undo_Click);
            // 
            // mnuRedo
            // 
            resources.ApplyResources(this.mnuRedo, "mnuRedo");
            this.mnuRedo.Image = App.Properties.Resources.Edit_RedoHS;
            this.mnuRedo.Name = "mnuRedo";
            this.mnuRedo.Click += new System.EventHandler(this.Redo_Click);
            // 
            // mnuCut
            // 
            resources.ApplyResources(this.mnuCut, "mnuCut");
            this.mnuCut.Image = App.Properties.Resources.ausschneidenToolStripMenuItem;
            this.mnuCut.Name = "mnuCut";
            this.mnuCut.Tag = "Cut";
            this.mnuCut.Click += new System.EventHandler(this.mnuCutPasteCopyDelete_Click);
            // 
            // mnuCopy
            // 
            resources.ApplyResources(this.mnuCopy, "mnuCopy");
            this.mnuCopy.Image = App.Properties.Resources.kopierenToolStripMenuItem;
            this.mnuCopy.Name = "mnuCopy";
            this.mnuCopy.Tag = "Copy";
            this.mnuCopy.Click += new System.EventHandler(this.mnuCutPasteCopyDelete_Click);
            // 
            // mnuPaste
            // 
            resources.ApplyResources(this.mnuPaste, "mnuPaste");
            this.mnuPaste.Image = App.Properties.Resources.einfügenToolStripMenuItem;
            this.mnuPaste.Name = "mnuPaste";
            this.mnuPaste.Tag = "Paste";
            this.mnuPaste.Click += new System.EventHandler(this.mnuCutPasteCopyDelete_Click);
            // 
            // mnuDelete
            // 
            resources.ApplyResources(this.mnuDelete, "mnuDelete");
            this.mnuDelete.Name = "mnuDelete";
            this.mnuDelete.Tag = "Delete";
            this.mnuDelete.Click += new System.EventHandler(this.mnuCutPasteCopyDelete_Click);
            // 
            // mnuSelectAll
            // 
            resources.ApplyResources(this.mnuSelectAll, "mnuSelectAll");
            this.mnuSelectAll.Name = "mnuSelectAll";
            // 
            // toolStripSeparator3
            // 
            resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            // 
            // mnuSearch
            // 
            resources.ApplyResources(this.mnuSearch, "mnuSearch");
            this.mnuSearch.Name = "mnuSearch";
            this.mnuSearch.Click += new System.EventHandler(this.mnuSearch_Click);
            // 
            // mnuView
            // 
            resources.ApplyResources(this.mnuView, "mnuView");
            this.mnuView.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.mnuDefaultView,
                this.mnuToolWindows});
            this.mnuView.Name = "mnuView";
            this.mnuView.DropDownOpening += new System.EventHandler(this.mnuView_DropDownOpening);
            // 
            // mnuDefaultView
            // 
            resources.ApplyResources(this.mnuDefaultView, "mnuDefaultView");
            this.mnuDefaultView.Name = "mnuDefaultView";
            this.mnuDefaultView.Click += new System.EventHandler(this.mnuViewDefault_Click);
            // 
            // mnuToolWindows
            // 
            resources.ApplyResources(this.mnuToolWindows, "mnuToolWindows");
            this.mnuToolWindows.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.mnuShowProperties});
            this.mnuToolWindows.Name = "mnuToolWindows";
            this.mnuToolWindows.DropDownItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.mnuToolWindows_DropDownItemClicked);
            // 
            // mnuShowProperties
            // 
            resources.ApplyResources(this.mnuShowProperties, "mnuShowProperties");
            this.mnuShowProperties.Name = "mnuShowProperties";
            this.mnuShowProperties.Tag = this.ctlProperties;
            // 
            // mnuExtras
            // 
            resources.ApplyResources(this.mnuExtras, "mnuExtras");
            this.mnuExtras.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.mnuLanguage});
            this.mnuExtras.Name = "mnuExtras";
            // 
            // mnuLanguage
            // 
            resources.ApplyResources(this.mnuLanguage, "mnuLanguage");
            this.mnuLanguage.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.mnuLangGerman,
                this.mnuLangEnglish});
            this.mnuLanguage.Name = "mnuLanguage";
            this.mnuLanguage.DropDownOpening += new System.EventHandler(this.mnuLanguage_DropDownOpening);
            this.mnuLanguage.DropDownItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.mnuLanguage_DropDownItemClicked);
            // 
            // mnuLangGerman
            // 
            resources.ApplyResources(this.mnuLangGerman, "mnuLangGerman");
            this.mnuLangGerman.Name = "mnuLangGerman";
            this.mnuLangGerman.Tag = "de";
            // 
            // mnuLangEnglish
            // 
            resources.ApplyResources(this.mnuLangEnglish, "mnuLangEnglish");
            this.mnuLangEnglish.Name = "mnuLangEnglish";
            // 
            // mnuWindows
            // 
            resources.ApplyResources(this.mnuWindows, "mnuWindows");
            this.mnuWindows.Name = "mnuWindows";
            // 
            // mnuHelp
            // 
            resources.ApplyResources(this.mnuHelp, "mnuHelp");
            this.mnuHelp.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.mnuHelpInfo});
            this.mnuHelp.Name = "mnuHelp";
            // 
            // mnuHelpInfo
            // 
            resources.ApplyResources(this.mnuHelpInfo, "mnuHelpInfo");
            this.mnuHelpInfo.Name = "mnuHelpInfo";
            this.mnuHelpInfo.Click += new System.EventHandler(this.mnuHelpInfo_Click);
            // 
            // tlsToolStrip
            // 
            resources.ApplyResources(this.tlsToolStrip, "tlsToolStrip");
            this.tlsToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.NewToolStripButton,
                this.OpenToolStripButton,
                this.SaveToolStripButton,
                this.PrintToolStripButton,
                this.toolStripSeparator,
                this.CutToolStripButton,
                this.CopyToolStripButton,
                this.PasteToolStripButton,
                this.toolStripSeparator7,
                this.UndoToolStripButton,
                this.RedoToolStripButton,
                this.toolStripSeparator12,
                this.HelpToolStripButton});
            this.tlsToolStrip.Name = "tlsToolStrip";
            this.tlsToolStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
            // 
            // NewToolStripButton
            // 
            resources.ApplyResources(this.NewToolStripButton, "NewToolStripButton");
            this.NewToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.NewToolStripButton.Name = "NewToolStripButton";
            this.NewToolStripButton.Click += new System.EventHandler(this.mnuNewDocument_Click);
            // 
            // OpenToolStripButton
            // 
            resources.ApplyResources(this.OpenToolStripButton, "OpenToolStripButton");
            this.OpenToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.OpenToolStripButton.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.EditFavorites});
            this.OpenToolStripButton.Name = "OpenToolStripButton";
            this.OpenToolStripButton.ButtonClick += new System.EventHandler(this.mnuOpen_Click);
            this.OpenToolStripButton.DropDownOpening += new System.EventHandler(this.OpenToolStripButton_DropDownOpening);
            // 
            // EditFavorites
            // 
            resources.ApplyResources(this.EditFavorites, "EditFavorites");
            this.EditFavorites.Name = "EditFavorites";
            this.EditFavorites.Click += new System.EventHandler(this.EditFavorites_Click);
            // 
            // SaveToolStripButton
            // 
            resources.ApplyResources(this.SaveToolStripButton, "SaveToolStripButton");
            this.SaveToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.SaveToolStripButton.Name = "SaveToolStripButton";
            this.SaveToolStripButton.Click += new System.EventHandler(this.mnuSave_Click);
            // 
            // PrintToolStripButton
            // 
            resources.ApplyResources(this.PrintToolStripButton, "PrintToolStripButton");
            this.PrintToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.PrintToolStripButton.Name = "PrintToolStripButton";
            // 
            // toolStripSeparator
            // 
            resources.ApplyResources(this.toolStripSeparator, "toolStripSeparator");
            this.toolStripSeparator.Name = "toolStripSeparator";
            // 
            // CutToolStripButton
            // 
            resources.ApplyResources(this.CutToolStripButton, "CutToolStripButton");
            this.CutToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.CutToolStripButton.Image = App.Properties.Resources.ausschneidenToolStripButton;
            this.CutToolStripButton.Name = "CutToolStripButton";
            this.CutToolStripButton.Tag = "Cut";
            this.CutToolStripButton.Click += new System.EventHandler(this.mnuCutPasteCopyDelete_Click);
            // 
            // CopyToolStripButton
            // 
            resources.ApplyResources(this.CopyToolStripButton, "CopyToolStripButton");
            this.CopyToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.CopyToolStripButton.Image = App.Properties.Resources.kopierenToolStripButton;
            this.CopyToolStripButton.Name = "CopyToolStripButton";
            this.CopyToolStripButton.Tag = "Copy";
            this.CopyToolStripButton.Click += new System.EventHandler(this.mnuCutPasteCopyDelete_Click);
            // 
            // PasteToolStripButton
            // 
            resources.ApplyResources(this.PasteToolStripButton, "PasteToolStripButton");
            this.PasteToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.PasteToolStripButton.Image = App.Properties.Resources.einfügenToolStripButton;
            this.PasteToolStripButton.Name = "PasteToolStripButton";
            this.PasteToolStripButton.Tag = "Paste";
            this.PasteToolStripButton.Click += new System.EventHandler(this.mnuCutPasteCopyDelete_Click);
            // 
            // toolStripSeparator7
            // 
            resources.ApplyResources(this.toolStripSeparator7, "toolStripSeparator7");
            this.toolStripSeparator7.Name = "toolStripSeparator7";
            // 
            // UndoToolStripButton
            // 
            resources.ApplyResources(this.UndoToolStripButton, "UndoToolStripButton");
            this.UndoToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.UndoToolStripButton.Image = App.Properties.Resources.Edit_UndoHS;
            this.UndoToolStripButton.Name = "UndoToolStripButton";
            this.UndoToolStripButton.Click += new System.EventHandler(this.Undo_Click);
            // 
            // RedoToolStripButton
            // 
            resources.ApplyResources(this.RedoToolStripButton, "RedoToolStripButton");
            this.RedoToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.RedoToolStripButton.Image = App.Properties.Resources.Edit_RedoHS;
            this.RedoToolStripButton.Name = "RedoToolStripButton";
            this.RedoToolStripButton.Click += new System.EventHandler(this.Redo_Click);
            // 
            // toolStripSeparator12
            // 
            resources.ApplyResources(this.toolStripSeparator12, "toolStripSeparator12");
            this.toolStripSeparator12.Name = "toolStripSeparator12";
            // 
            // HelpToolStripButton
            // 
            resources.ApplyResources(this.HelpToolStripButton, "HelpToolStripButton");
            this.HelpToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.HelpToolStripButton.Name = "HelpToolStripButton";
            // 
            // ofdDocument
            // 
            resources.ApplyResources(this.ofdDocument, "ofdDocument");
            this.ofdDocument.RestoreDirectory = true;
            // 
            // sfdDocument
            // 
            this.sfdDocument.DereferenceLinks = false;
            resources.ApplyResources(this.sfdDocument, "sfdDocument");
            this.sfdDocument.RestoreDirectory = true;
            // 
            // MainWindow
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.AppWorkspace;
            this.Controls.Add(this.pnlMainView);
            this.Controls.Add(this.tlsToolStrip);
            this.Controls.Add(this.mnuMainMenu);
            this.MainMenuStrip = this.mnuMainMenu;
            this.Name = "MainWindow";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            dockContainer1.ResumeLayout(false);
            this.ctlProperties.ResumeLayout(false);
            this.ctlProperties.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.PropertyGridToolStrip.ResumeLayout(false);
            this.PropertyGridToolStrip.PerformLayout();
            this.pnlMainView.ResumeLayout(false);
            this.mnuMainMenu.ResumeLayout(false);
            this.mnuMainMenu.PerformLayout();
            this.tlsToolStrip.ResumeLayout(false);
            this.tlsToolStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
