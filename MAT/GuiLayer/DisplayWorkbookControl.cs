/*
 * Hosts a display in a tabbed document. A panel sized to the display sits in the centre, with a
 * checked list of pages on its left, a checked list of messages on its right, and the ECU A2L
 * filename below. Changes flow in from the model through Display.PropertyChanged, the Pages and
 * Messages ListChanged events, the parent device instance's PropertyChanged and the workbook's
 * PropertyChanged, and each of these updates the controls. User edits run inside undo frames on
 * the document's CommandStack and change the SmartLists, whose ListChanged events then rebuild the
 * list rows. Checking a row attaches that item to this workbook through
 * DisplayPageBase.DisplayWorkbook. Nothing is bound until OnLoad assigns Display.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.IO;


using Common;
using Common.Framework;
using Common.Framework.Document;
using Common.Framework.CommandStack;

using TD.SandDock;
using Common.Controls;
using static Common.Controls.SelectionFrame;

using MAT.Document;

namespace MAT.GuiLayer
{
    [Visualizer (typeof (DisplayWorkbook))]
    public partial class DisplayWorkbookControl : UserControl, IDocumentView, IVisualizer, ISelectionFrameParent
    {
        #region Data members

        /// <summary>
        /// The workbook shown by this control; its PropertyChanged events are copied onto
        /// same-named properties of this control by reflection.
        /// </summary>
        private DisplayWorkbook mWorkbook;
        private TabbedDocument mTabbedDocument = null;
        /// <summary>
        /// The display currently bound; assign it only through the Display property, which moves
        /// every event subscription and refills both lists.
        /// </summary>
        private Display mDisplay;
        /// <summary>
        /// The parent of mDisplay when that parent is a DisplayDeviceInstance; it is watched so a
        /// replaced Display can be handed on to the workbook.
        /// </summary>
        private DisplayDeviceInstance mDisplayDeviceInstance;

        #endregion

        #region Constructors

        /// <summary>
        /// Only builds the child controls; mWorkbook and mTabbedDocument stay null, so members that
        /// dereference them, such as OnLoad, need the workbook constructor.
        /// </summary>
        public DisplayWorkbookControl ()
        {
            InitializeComponent ();
        }

        public DisplayWorkbookControl (DisplayWorkbook workbook)
        {
            // Starts hidden; the IVisualizer Created setter is what makes the control visible.
            this.Visible = false;
            this.mWorkbook = workbook;
            this.mWorkbook.PropertyChanged += new PropertyChangedEventHandler (mWorkbook_PropertyChanged);

            // Create/initialize mTabbedDocument here, since it'll be created before the constructor or anything, so it
            // needs to put the visualizer in the right place...
            this.mTabbedDocument = new TabbedDocument (this.mWorkbook.Document.MainView.SandDockManager, this, this.mWorkbook.Display != null ? this.mWorkbook.Display.Name : "<No Display>");

            this.mTabbedDocument.Closed += new EventHandler (TabbedDocument_Closed);

            this.InitializeComponent ();
            // Both lists hold the model objects themselves and show each one's Name.
            this.ctlPages.DisplayMember = "Name";
            this.ctlMessages.DisplayMember = "Name";
        }

        #endregion

        /// <summary>
        /// Runs the writable instance property of this control (public or not) that has the changed
        /// property's name, passing the event's Value. For example, a "Display" change runs the
        /// Display setter and rebinds everything, and "A2LFile" only sets the text box. Names with
        /// no writable match are ignored. The arguments must be an ItemPropertyChangedEventArgs,
        /// because the cast result is dereferenced without a check.
        /// </summary>
        private void mWorkbook_PropertyChanged (object sender, PropertyChangedEventArgs eventArgs)
        {
            var args = eventArgs as ItemPropertyChangedEventArgs;
            System.Reflection.PropertyInfo pi = this.GetType ().GetProperty (args.PropertyName, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
            if (pi != null && pi.CanWrite)
            {
                pi.SetValue (this, args.Value, null);
            }
        }

        /// <summary>
        /// Destroys the workbook only while it still has a parent, so closing the tab of a detached
        /// workbook does nothing.
        /// </summary>
        private void TabbedDocument_Closed(object sender, EventArgs e)
        {
            if (this.WorkbookItem != null && this.WorkbookItem.Parent != null)
            {
                // Destroy the workbook.
                this.WorkbookItem.Destroy ();
            }
        }

        /// <summary>
        /// Does not call base.Select. It makes the hosting tab the active tabbed document and, when
        /// a display is bound, publishes its DataElements as the plug-in's current data elements.
        /// </summary>
        protected override void Select (bool directed, bool forward)
        {
            // Workaround for DocumentView
            MATPlugin.PlugIn.MainView.SandDockManager.ActiveTabbedDocument = this.Parent as TabbedDocument;

            if (this.Display != null)
                MATPlugin.PlugIn.CurrentDataElements = this.Display.DataElements;
        }

        /// <summary>
        /// Maps model property names onto the controls; names not listed here are ignored.
        /// </summary>
        private void Display_PropertyChanged (object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Name":
                    this.TabbedDocument.Text = this.mWorkbook.Display.Name;
                    break;

                case "EcuA2lFilename":
                    this.edEcuA2l.Text = this.mWorkbook.Display.EcuA2lFilename;
                    break;

                case "SelectedPage":
                    // If the page is not in the list, SelectedIndex stays -1 and no row is
                    // checked. Otherwise, checking the row raises ctlPages_ItemCheck, which
                    // assigns the checked page back to SelectedPage.
                    this.ctlPages.SelectedItem = this.mDisplay.SelectedPage;
                    if (this.ctlPages.SelectedIndex != -1)
                        this.ctlPages.SetItemChecked (this.ctlPages.SelectedIndex, true);
                    break;

                case "SelectedMessage":
                    if (this.mDisplay.SelectedMessage != null)
                    {
                        this.ctlMessages.SelectedItem = this.mDisplay.SelectedMessage;
                        this.ctlMessages.SetItemChecked (this.ctlMessages.SelectedIndex, true);
                    }
                    else
                    {
                        // With no selected message, this calls CheckItem for row 0 with NewValue
                        // Unchecked and forceCheck false. It unchecks every other checked message,
                        // sets DisplayWorkbook to null on each of them and on message 0, and
                        // leaves row 0's check mark as it was.
                        this.CheckItem (this.mDisplay.Messages, this.ctlMessages, new ItemCheckEventArgs (0, CheckState.Unchecked, CheckState.Checked), false);
                    }
                    break;
            }
        }

        #region IDocumentView Members

        /// <summary>
        /// Get the TD tabbed document on which the MPView Control (user control) is placed
        /// </summary>
        public TabbedDocument TabbedDocument
        {
            get
            {
                return this.mTabbedDocument;
            }
        }

        #endregion

        #region IVisualizer Members

        /// <summary>
        /// Return the DocumentItem for which this is the visualizer
        /// </summary>
        public DisplayWorkbook WorkbookItem
        {
            get
            {
                return this.mWorkbook;
            }
        }

        /// <summary>
        /// Indicate whether the display is fully created or not
        /// </summary>
        public bool Created
        {
            // Visibility follows the creation state, because the workbook constructor starts the
            // control hidden.
            set
            {
                this.Visible = value;
            }
        }

        #endregion

        // Display
        #region Properties

        public Display Display
        {
            get { return this.mDisplay; }
            // The old binding is torn down before the new one is built. The setter unhooks the
            // device instance and the old display and clears both lists. It then hooks the new
            // display, fills the lists, checks the first page, lays out again and refreshes the
            // button states, and subscribes to the device instance last. Assigning the same
            // display again still does a full reset.
            set
            {
                if (this.mDisplayDeviceInstance != null)
                {
                    this.mDisplayDeviceInstance.PropertyChanged -= new PropertyChangedEventHandler (DisplayDeviceInstance_PropertyChanged);
                    this.mDisplayDeviceInstance = null;
                }

                if (mDisplay != null)
                {
                    this.mDisplay.DisposeVisualizer -= new EventHandler (Display_DisposeVisualizer);
                    this.mDisplay.PropertyChanged -= new PropertyChangedEventHandler (Display_PropertyChanged);

                    this.mDisplay.Pages.ListChanged -= new ListChangedEventHandler (DisplayPages_ListChanged);
                    this.ctlPages.Items.Clear ();

                    this.mDisplay.Messages.ListChanged -= new ListChangedEventHandler (DisplayMessages_ListChanged);
                    this.ctlMessages.Items.Clear ();
                }

                mDisplay = value;

                if (mDisplay != null)
                {
                    // Synch the title bar
                    this.mTabbedDocument.Text = this.Display.Name;
                    this.edEcuA2l.Text = this.Display.EcuA2lFilename;

                    this.mDisplay.DisposeVisualizer += new EventHandler (Display_DisposeVisualizer);
                    this.mDisplay.PropertyChanged += new PropertyChangedEventHandler (Display_PropertyChanged);

                    this.mDisplay.Pages.ListChanged += new ListChangedEventHandler (DisplayPages_ListChanged);
                    this.mDisplay.Messages.ListChanged += new ListChangedEventHandler (DisplayMessages_ListChanged);

                    this.mDisplayDeviceInstance = this.mDisplay.Parent as DisplayDeviceInstance;

                    // The messages list is still empty here, so checking page 0 takes the simple
                    // branch of ctlPages_ItemCheck and attaches that page alone to the workbook.
                    this.ctlPages.Items.AddRange (mDisplay.Pages.ToArray ());
                    if (this.ctlPages.Items.Count > 0)
                    {
                        this.ctlPages.SetItemChecked (0, true);
                        this.ctlPages.SelectedIndex = 0;
                    }

                    // Messages are added unchecked; a message becomes active only when it is
                    // checked or chosen through SelectedMessage.
                    this.ctlMessages.Items.AddRange (mDisplay.Messages.ToArray ());

                    // Re-centres the surface at the new display's size without waiting for a real
                    // resize.
                    OnClientSizeChanged (EventArgs.Empty);
                }

                // Called directly so the buttons match the new lists even when the selected index
                // did not change. With an empty list, SelectedIndex is -1 and Count-1 is -1, so
                // Up, Down, Remove and Export are all disabled.
                this.ctlPages_SelectedIndexChanged (this.ctlPages, EventArgs.Empty);
                this.ctlMessages_SelectedIndexChanged (this.ctlMessages, EventArgs.Empty);

                if (this.mDisplayDeviceInstance != null)
                {
                    this.mDisplayDeviceInstance.PropertyChanged += new PropertyChangedEventHandler (DisplayDeviceInstance_PropertyChanged);
                }
            }
        }

        private void DisplayDeviceInstance_PropertyChanged (object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Display":
                    // Only hands the new Display to the workbook. This control rebinds only if the
                    // workbook then reports a "Display" change through mWorkbook_PropertyChanged.
                    this.mWorkbook.Display = this.mDisplayDeviceInstance.Display;
                    break;

            }
        }

        /// <summary>
        /// Reads and writes only the text box; Display.EcuA2lFilename is not touched here.
        /// </summary>
        public string A2LFile
        {
            get
            {
                return this.edEcuA2l.Text;
            }
            set
            {
                this.edEcuA2l.Text = value;
            }
        }

        private void Display_DisposeVisualizer (object sender, EventArgs e)
        {
            // Close the visualizer
            this.TabbedDocument.Close ();

            this.Dispose();
        }

        #endregion

        #region IVisualizer Members

        /// <summary>
        /// Activating enables the control, lists toolbox items for DisplayPageBaseControl and
        /// switches the main view to the plug-in's MAT layout. Deactivating only disables the
        /// control.
        /// </summary>
        public void Activate (bool activate)
        {
            if (activate)
            {
                this.Enabled = true;

                this.mWorkbook.PlugIn.EnumToolboxItems (typeof (DisplayPageBaseControl));

                this.mWorkbook.Document.MainView.SelectLayout (this.mWorkbook.PlugIn.MATLayoutName);
            }
            else
            {
                this.Enabled = false;
            }
        }

        void IVisualizer.Create ()
        {
            this.TabbedDocument.Open (WindowOpenMethod.OnScreenActivate);
        }

        void IVisualizer.Destroy ()
        {
            // The order is close, then dispose the tab, then dispose this control.
            this.TabbedDocument.Close ();
            this.TabbedDocument.Dispose ();
            this.Dispose ();
        }
        #endregion

        // Hook up the display properties.
        protected override void OnLoad (EventArgs e)
        {
            base.OnLoad (e);
            // Binding waits until load, when the child controls exist, because the Display setter
            // fills them and lays them out.
            this.Display = this.mWorkbook.Display;
        }

        /// <summary>
        /// Centres the surface at the display's size and places the groups around it. For example,
        /// a 1000x600 control and a 480x272 display put the surface at (260,164). The pages group
        /// goes at x=60 with width 184, leaving a 16px gap. The messages group goes at x=756. The
        /// settings group goes at y=452 and spans 60..940, a width of 880. With no display, the
        /// surface keeps its current bounds.
        /// </summary>
        protected override void OnClientSizeChanged (EventArgs e)
        {
            base.OnClientSizeChanged (e);

            if (this.Display != null)
                this.mDisplaySurface.SetBounds ((this.Width - this.Display.Size.Width) / 2, (this.Height - this.Display.Size.Height) / 2, this.Display.Size.Width, this.Display.Size.Height);

            this.ctlPagesGroup.SetBounds (this.mDisplaySurface.Left - 200, this.mDisplaySurface.Top, 184, this.mDisplaySurface.Height);
            this.ctlMessagesGroup.SetBounds (this.mDisplaySurface.Right + 16, this.mDisplaySurface.Top, 184, this.mDisplaySurface.Height);
            this.ctlSettingsGroup.SetBounds (this.ctlPagesGroup.Left, this.mDisplaySurface.Bottom + 16, this.ctlMessagesGroup.Bounds.Right - this.ctlPagesGroup.Left, this.ctlSettingsGroup.Height);
        }

        #region UI

        /// <summary>
        /// Moves the selected item by moveBy, but only when both the current and the target index
        /// lie in 0..Count-1. It passes the target index first and the current index second. For
        /// example, selection 2 with moveBy -1 calls Move(1, 2). The list box row moves later, when
        /// ListChanged reports ItemMoved. The list rows must mirror the container's indexes.
        /// </summary>
        void MovePageUpDown<T> (int moveBy, SmartList<T> container, CheckedListBox listBox, string undoString)
            where T : class
        {
            if (listBox.SelectedIndex == -1 || listBox.SelectedIndex + moveBy < 0 || listBox.SelectedIndex + moveBy >= listBox.Items.Count)
                return;

            using (this.mDisplay.Document.CommandStack.CreateFrame (new UndoCommand (undoString)))
            {
                container.Move (listBox.SelectedIndex + moveBy, listBox.SelectedIndex);
            }
        }

        /// <summary>
        /// Creates a T with the default name from resources and adds it inside one undo frame.
        /// Selecting and checking it depends on ListChanged having already inserted the row; the
        /// check runs the ItemCheck handler, which attaches the new item to this workbook.
        /// </summary>
        void AddPage<T> (SmartList<T> container, CheckedListBox listBox, string undoText)
            where T : DisplayPageBase, new ()
        {
            if (this.mDisplay == null)
                return;

            using (CommandFrame parent = this.mDisplay.Document.CommandStack.CreateFrame (new UndoCommand (undoText)))
            {
                T displayPage = new T ();
                displayPage.Name = App.Properties.Resources.strDisplayPageDefaultName;
                container.Add (displayPage);
                listBox.SelectedItem = displayPage;
                listBox.SetItemChecked (listBox.SelectedIndex, true);
            }
        }

        /// <summary>
        /// Removes only the selected item, inside an undo frame. With no selection, or a selection
        /// of another type, nothing happens. The selection that follows is chosen by
        /// Pages_ListChanged.
        /// </summary>
        void RemovePage<T> (SmartList<T> container, CheckedListBox listBox, string undoText)
            where T : DisplayPageBase
        {
            if (this.mDisplay == null)
                return;

            T displayPage = listBox.SelectedItem as T;
            if (displayPage != null)
            {
                using (this.mDisplay.Document.CommandStack.CreateFrame (new UndoCommand (undoText)))
                {
                    container.Remove (displayPage);
                }
            }
        }

        /// <summary>
        /// Static, so it is shared by every instance of this control. While any CheckItem is
        /// running, the ItemCheck handlers of all instances return early, which stops the
        /// SetItemCheckState calls below from re-entering.
        /// </summary>
        static bool s_InCheckItem = false;

        /// <summary>
        /// Leaves at most one row checked besides e.Index. Every other checked row is unchecked and
        /// its item detached. The target item is then attached and its new state forced to Checked,
        /// or detached. Because ItemCheck fires before the list box applies e.NewValue, setting
        /// e.NewValue decides the row's final state. With forceCheck, clicking the checked page
        /// keeps it checked.
        /// </summary>
        void CheckItem<T> (SmartList<T> container, CheckedListBox listBox, ItemCheckEventArgs e, bool forceCheck)
            where T : DisplayPageBase
        {
            if (s_InCheckItem)
                return;

            s_InCheckItem = true;

            // Walks backwards so that unchecking a row does not shift the entries of the live
            // CheckedIndices collection still to be read.
            for (int i = listBox.CheckedIndices.Count - 1; i >= 0; i--)
            {
                int index = listBox.CheckedIndices[i];
                if (e.Index != index)
                {
                    T displayPage = listBox.CheckedItems[i] as T;
                    listBox.SetItemCheckState (index, CheckState.Unchecked);
                    displayPage.DisplayWorkbook = null;
                }
            }

            if (forceCheck || e.NewValue == CheckState.Checked)
            {
                T displayPage = container[e.Index];
                displayPage.DisplayWorkbook = this.mWorkbook;
                e.NewValue = CheckState.Checked;
            }
            else
            {
                T displayPage = container[e.Index];
                displayPage.DisplayWorkbook = null;
            }

            s_InCheckItem = false;
        }

        /// <summary>
        /// Mirrors one SmartList change into the list box, then restores a selection. For example,
        /// with rows [A,B,C], C selected and C deleted: C is gone, the old index 2 is not below
        /// Count 2, so B at index 1 is selected. With forceCheck, B is also checked. Reset only
        /// clears the rows, and other change types change no rows.
        /// </summary>
        void Pages_ListChanged<T>
        (
            SmartList<T> container,
            CheckedListBox listBox,
            ListChangedEventArgs e,
            bool forceCheck
        ) where T : DisplayPageBase
        {
            int prevSelectedIndex = listBox.SelectedIndex;
            object selectedItem = listBox.SelectedItem;
            int forceCheckedIndex = -1;
            switch (e.ListChangedType)
            {
                case ListChangedType.ItemAdded:
                    listBox.Items.Insert (e.NewIndex, container[e.NewIndex]);
                    break;
                case ListChangedType.ItemMoved:
                    // Removing and reinserting a row drops its check mark, so a checked row that
                    // moves is rechecked at its new index.
                    if (listBox.GetItemChecked (e.OldIndex))
                        forceCheckedIndex = e.NewIndex;
                    listBox.Items.RemoveAt (e.OldIndex);
                    listBox.Items.Insert (e.NewIndex, container[e.NewIndex]);
                    break;
                case ListChangedType.ItemDeleted:
                    listBox.Items.RemoveAt (e.NewIndex);
                    // -2 means check whatever row ends up selected; only lists with forceCheck act
                    // on it.
                    forceCheckedIndex = -2;
                    break;
                case ListChangedType.Reset:
                    listBox.Items.Clear ();
                    break;
            }

            int selectedIndex = -1;
            if (selectedItem != null)
                selectedIndex = listBox.Items.IndexOf (selectedItem);
            if (selectedIndex == -1)
            {
                if (prevSelectedIndex == -1)
                    prevSelectedIndex = 0;

                if (prevSelectedIndex < listBox.Items.Count)
                    selectedIndex = prevSelectedIndex;
                else if (listBox.Items.Count > 0)
                    selectedIndex = listBox.Items.Count - 1;
            }

            listBox.SelectedIndex = selectedIndex;

            if (forceCheck && forceCheckedIndex == -2)
                forceCheckedIndex = listBox.SelectedIndex;
            if (forceCheckedIndex >= 0)
                listBox.SetItemChecked (forceCheckedIndex, true);
        }

        #endregion

        #region Pages

        private void btnPageAdd_Click (object sender, EventArgs e)
        {
            if (this.mDisplay == null)
                return;
            this.AddPage (this.mDisplay.Pages, this.ctlPages, "Add display page");
        }

        private void btnPageRemove_Click (object sender, EventArgs e)
        {
            this.RemovePage (this.mDisplay.Pages, this.ctlPages, "Remove display page");
        }

        /// <summary>
        /// With 3 rows and index 2, Up is enabled and Down is not (2 &lt; 2 fails). With index -1
        /// and rows present, Down stays enabled, and MovePageUpDown then returns early.
        /// </summary>
        private void ctlPages_SelectedIndexChanged (object sender, EventArgs e)
        {
            this.btnPageUp.Enabled = this.ctlPages.SelectedIndex > 0;
            this.btnPageDown.Enabled = this.ctlPages.SelectedIndex < this.ctlPages.Items.Count - 1;
            this.btnPageRemove.Enabled = this.ctlPages.SelectedIndex != -1;
            this.btnPageExport.Enabled = this.ctlPages.SelectedIndex != -1;

            // The property selection is replaced only while focus is inside the pages pane. It
            // shows the selected pages, or the display itself when none is selected.
            if( this.ActiveControl == this.ctlPagesContainer )
            {
                if (this.ctlPages.SelectedItems.Count > 0)
                    mWorkbook.Document.MainView.SelectionContainer = this.ctlPages.SelectedItems;
                else
                    mWorkbook.Document.MainView.SelectionContainer = new Display[] { this.mDisplay };
            }
        }

        private void btnPageUp_Click (object sender, EventArgs e)
        {
            this.MovePageUpDown<DisplayPage> (-1, mDisplay.Pages, this.ctlPages, "Move page up");
        }

        private void btnPageDown_Click (object sender, EventArgs e)
        {
            this.MovePageUpDown<DisplayPage> (1, mDisplay.Pages, this.ctlPages, "Move page down");
        }

        private void ctlPages_ItemCheck (object sender, ItemCheckEventArgs e)
        {
            if( s_InCheckItem )
                return;

            // When a message is checked at index k, that message is detached, the page change is
            // applied, and then message k is attached again. Its row stays checked throughout, so
            // the active message survives a page switch.
            if (this.ctlMessages.CheckedIndices.Count == 0)
                this.CheckItem (this.mDisplay.Pages, this.ctlPages, e, true);
            else
            {
                int checkedIndex = this.ctlMessages.CheckedIndices[0];
                this.CheckItem (this.mDisplay.Messages, this.ctlMessages, new ItemCheckEventArgs (checkedIndex, CheckState.Unchecked, CheckState.Checked), false);
                this.CheckItem (this.mDisplay.Pages, this.ctlPages, e, true);
                this.CheckItem (this.mDisplay.Messages, this.ctlMessages, new ItemCheckEventArgs (checkedIndex, CheckState.Checked, CheckState.Unchecked), false);
            }

            if (e.NewValue == CheckState.Checked)
                this.mDisplay.SelectedPage = this.ctlPages.Items[e.Index] as DisplayPage;
        }

        void DisplayPages_ListChanged (object sender, ListChangedEventArgs e)
        {
            // forceCheck is true so that deleting pages always leaves the newly selected page
            // checked.
            this.Pages_ListChanged (this.mDisplay.Pages, this.ctlPages, e, true);
        }

        #endregion

        #region Messages

        private void ctlMessages_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.btnMessageUp.Enabled = this.ctlMessages.SelectedIndex > 0;
            this.btnMessageDown.Enabled = this.ctlMessages.SelectedIndex < this.ctlMessages.Items.Count - 1;
            this.btnMessageRemove.Enabled = this.ctlMessages.SelectedIndex != -1;
            this.btnMessageExport.Enabled = this.ctlMessages.SelectedIndex != -1;

            if (this.ActiveControl == this.ctlMessagesContainer)
            {
                if (this.ctlMessages.SelectedItems.Count > 0)
                    mWorkbook.Document.MainView.SelectionContainer = this.ctlMessages.SelectedItems;
                else
                    mWorkbook.Document.MainView.SelectionContainer = new Display[] { this.mDisplay };
            }
        }

        private void btnMessageAdd_Click(object sender, EventArgs e)
        {
            if (this.mDisplay == null)
                return;
            this.AddPage(this.mDisplay.Messages, this.ctlMessages, "Add message  page");
        }

        private void btnMessageRemove_Click(object sender, EventArgs e)
        {
            this.RemovePage(this.mDisplay.Messages, this.ctlMessages, "Remove message page");
        }

        private void btnMessageUp_Click(object sender, EventArgs e)
        {
            this.MovePageUpDown<DisplayMessage> (-1, mDisplay.Messages, this.ctlMessages, "Move message up");
        }

        private void btnMessageDown_Click(object sender, EventArgs e)
        {
            this.MovePageUpDown<DisplayMessage> (1, mDisplay.Messages, this.ctlMessages, "Move message down");
        }

        private void ctlMessages_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            if (s_InCheckItem)
                return;

            // forceCheck is false, so a message can be unchecked, leaving none active and
            // SelectedMessage null.
            this.CheckItem (this.mDisplay.Messages, this.ctlMessages, e, false);
            if (e.NewValue == CheckState.Checked)
                this.mDisplay.SelectedMessage = this.ctlMessages.Items[e.Index] as DisplayMessage;
            else
                this.mDisplay.SelectedMessage = null;
        }

        void DisplayMessages_ListChanged (object sender, ListChangedEventArgs e)
        {
            // Unlike pages, deleting a message never checks a replacement.
            this.Pages_ListChanged (this.mDisplay.Messages, this.ctlMessages, e, false);
        }
        #endregion

        #region Import/Export

        private void btnImportPage_Click(object sender, EventArgs e)
        {
            // Only a result that is a DisplayPage gets selected and checked. The check attaches it
            // through ctlPages_ItemCheck and depends on its row already being in the list.
            DisplayPage page = MATPlugin.PlugIn.MainView.Import (this.Display, typeof (DisplayPage)) as DisplayPage;
            if (page != null)
            {
                this.ctlPages.SelectedItem = page;
                this.ctlPages.SetItemChecked (ctlPages.SelectedIndex, true);
            }
        }

        private void btnExportPage_Click(object sender, EventArgs e)
        {
            // Exports the selected row; the Export button is enabled only when a row is selected.
            MATPlugin.PlugIn.MainView.Export (this.ctlPages.SelectedItem);
        }

        private void btnImportMessage_Click(object sender, EventArgs e)
        {
            DisplayMessage message = MATPlugin.PlugIn.MainView.Import (this.Display, typeof (DisplayMessage)) as DisplayMessage;
            if (message != null)
            {
                this.ctlMessages.SelectedItem = message;
                this.ctlMessages.SetItemChecked (ctlMessages.SelectedIndex, true);
            }
        }

        private void btnExportMessage_Click(object sender, EventArgs e)
        {
            MATPlugin.PlugIn.MainView.Export(this.ctlMessages.SelectedItem);
        }

        #endregion

        private void btnSelectEcuA2L_Click(object sender, EventArgs e)
        {
            // Only the model is written here; the text box changes when the display raises
            // "EcuA2lFilename" in Display_PropertyChanged.
            this.mDisplay.EcuA2lFilename = Display.A2LFileNameEditor.SelectA2lFile (this.mDisplay.EcuA2lFilename);
        }

    }
}
