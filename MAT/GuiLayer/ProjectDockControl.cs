/*
 * Shows the current project as a tree in a dockable panel and turns tree actions into document
 * commands. When the plug-in reports a new project, the Projects list is cleared and refilled, and
 * its add and remove notifications either hand the project to the tree or take its node out.
 * Selecting a node refreshes a one-item selection list, which is handed to the main view whenever
 * the panel gains focus, and raises SelectionChanged. On right-click the clicked node is stored in
 * the Tag of the shared menu. When that menu opens, the node's own menu is merged into it, and it
 * is un-merged again on close. Menu item handlers read the node back from their owning strip's Tag
 * and pass its data object to the command classes.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Common;
using Common.Framework;
using Common.Framework.Document;
using Common.Framework.CommandStack;
using Common.Framework.Localisation;
using Common.Controls;
using MAT.Document;

namespace MAT.GuiLayer
{
	public class ProjectDockControl : DockableUserControl, ILocalizable
	{
        /// <summary>
        /// Fixed identity of this panel; the constructor applies it after InitializeComponent, so
        /// it replaces the Guid the designer code assigns.
        /// </summary>
        public static readonly Guid GUID = new Guid("D14A353F-7F4B-489b-AB51-F773B3B0852F");

        #region Member variables
        /// <summary>
        /// Add and remove notifications from this list drive the tree; the Projects setter moves
        /// those handlers when the list is replaced.
        /// </summary>
        private SmartList<Project> mProjects = new SmartList<Project>();
        /// <summary>
        /// As filled by UpdateSelectionContainer, holds either nothing or the data object of the
        /// selected node.
        /// </summary>
        private SmartList<object> mSelectionContainer = new SmartList<object>();
        /// <summary>
        /// The node menu currently merged into cmnContextMenu. It is set in the Opening handler and
        /// reverted and reset to null in the Closed handler, so null means no merge is active.
        /// </summary>
        private ContextMenuStrip mMergedMenu;
        #endregion

        #region Public Properties

        /// <summary>
        /// Unhooks the old list before hooking the new one, so only the current list updates the
        /// tree; null is accepted and simply leaves no list hooked.
        /// </summary>
        public SmartList<Project> Projects
        {
            get { return mProjects; }
            set
            {
                if (mProjects != null)
                {
                    mProjects.ItemAdded -= new EventHandler<SmartListEventArgs>(Projects_ItemChanged);
                    mProjects.ItemRemoved -= new EventHandler<SmartListEventArgs>(Projects_ItemChanged);
                }
                mProjects = value;
                if (mProjects != null)
                {
                    mProjects.ItemAdded += new EventHandler<SmartListEventArgs>(Projects_ItemChanged);
                    mProjects.ItemRemoved += new EventHandler<SmartListEventArgs>(Projects_ItemChanged);
                }
            }
        }

        /// <summary>
        /// Replacing the list only swaps the reference; the main view receives the new one the next
        /// time the panel is entered.
        /// </summary>
        public SmartList<object> SelectionContainer
        {
            get { return mSelectionContainer; }
            set
            {
                if (mSelectionContainer != value)
                {
                    mSelectionContainer = value;
                }
            }
        }

        /// <summary>
        /// These getters expose the per-node-type menus; whichever one a node carries as its
        /// ContextMenuStrip is merged into the shared menu when that menu opens.
        /// </summary>
        public ContextMenuStrip ProjectMenuStrip
        {
            get
            {
                return this.cmnProject;
            }
        }

        public ContextMenuStrip DeviceClassMenuStrip
        {
            get
            {
                return this.cmnDeviceClass;
            }
        }

        public ContextMenuStrip DeviceInstanceMenuStrip
        {
            get
            {
                return this.cmnDeviceInstance;
            }
        }

        public ContextMenuStrip CompleteSetupContextMenu
        {
            get
            {
                return this.cmnCompleteSetup;
            }
        }

        public ContextMenuStrip PartialSetupContextMenu
        {
            get
            {
                return this.cmnPartialDataSetup;
            }
        }

        public ContextMenuStrip FirmwareContextMenu
        {
            get
            {
                return this.cmnFirmware;
            }
        }

        public ContextMenuStrip DisplaysContextMenu
        {
            get
            {
                return this.cmnDisplays;
            }
        }

        public ContextMenuStrip DisplayContextMenu
        {
            get
            {
                return this.cmnDisplay;
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// Raised after a selection lands on a TreeNodeBaseClass node, carrying that node's
        /// DataObject.
        /// </summary>
        public event EventHandler<ProjectNodeSelectionEventArgs> SelectionChanged;
        #endregion

        #region Constructor/Registration
        /// <summary>
        /// InitializeComponent must run first: it creates the tree and menus and sets a designer
        /// Guid, which the next line then replaces.
        /// </summary>
        public ProjectDockControl()
        {
            InitializeComponent();

            this.Guid = GUID;
            RegisterEvents();
        }

        /// <summary>
        /// Hooks the field directly rather than going through the Projects setter; DeregisterEvents
        /// undoes exactly these three subscriptions.
        /// </summary>
        private void RegisterEvents()
        {
            MATPlugin.PlugIn.ProjectChanged += new EventHandler<EventArgs>(PlugIn_ProjectChanged);
            mProjects.ItemAdded += new EventHandler<SmartListEventArgs>(Projects_ItemChanged);
            mProjects.ItemRemoved += new EventHandler<SmartListEventArgs>(Projects_ItemChanged);
        }
        #endregion

        #region PlugIn Event Handlers

        /// <summary>
        /// Handle the 'ProjectChanged' event of the plug-in.
        /// Replace the displayed project with the current one.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PlugIn_ProjectChanged(object sender, EventArgs e)
        {
            // Clearing first keeps the list to the single current project; the Add then reaches
            // Projects_ItemChanged, which gives that project to the tree.
            Projects.Clear();
            Projects.Add(MATPlugin.PlugIn.Project);
        }
        #endregion

        #region Projects Collection Event Handlers

        /// <summary>
        /// An added item becomes the tree's project and a removed one has its node taken out; items
        /// that are not a Project arrive there as null.
        /// </summary>
        private void Projects_ItemChanged(object sender, SmartListEventArgs e)
        {
            switch (e.Action)
            {
                case SmartListAction.Add:
                    tvwOverview.Project = e.Item as Project;
                    break;
                case SmartListAction.Remove:
                    this.RemoveNode(e.Item as Project);
                    break;
            }
        }

        /// <summary>
        /// Looks the item up across the whole tree; the node is detached from the tree before it is
        /// disposed.
        /// </summary>
        private void RemoveNode(IDocumentItem documentItem)
        {
	        // find the corresponding node, then remove it.
            TreeNode node = TreeNodeBaseClass.FindNode(tvwOverview.Nodes, documentItem);
	        if (node != null)
	        {
		        node.Remove();
	        }
	        if (node is IDisposable)
	        {
		        (node as IDisposable).Dispose();
	        }
        }

        #endregion

        #region Events
        /// <summary>
        /// The parameter e is never read, which is what lets the right-click handler call this
        /// method with null.
        /// </summary>
        private void tvwProjects_AfterSelect(object sender, TreeViewEventArgs e)
        {
            TreeNodeBaseClass node = tvwOverview.SelectedNode as TreeNodeBaseClass;

            // The selection list is refreshed before the event fires, so listeners already see the
            // new selection.
            UpdateSelectionContainer();
            if ((node != null) && (SelectionChanged != null))
            {
                SelectionChanged(this,
                    new ProjectNodeSelectionEventArgs(node.DataObject));
            }

            // Stored so later menu clicks can find the node through the menu's Tag.
            cmnContextMenu.Tag = node;
        }

        /// <summary>
        /// Starts a drag only when the node agrees through DoDrag, which fills the ClipboardData
        /// and may narrow the allowed effects. The package carries the ClipboardData under its own
        /// type plus the node's data object, with Link added to the effects.
        /// </summary>
        private void tvwProjects_ItemDrag(object sender, ItemDragEventArgs e)
        {
            TreeNodeBaseClass theNode = e.Item as TreeNodeBaseClass;
            if (theNode != null)
            {
                DragDropEffects allowed = DragDropEffects.All;
                DataObject doBase = new DataObject();
                ClipboardData clip = new ClipboardData();

                if (theNode.DoDrag(clip, ref allowed))
                {
                    doBase.SetData(clip.GetType(), clip);

                    if (theNode.DataObject != null)
                    {
                        // For a full data setup folder node, the data object is stored under the
                        // node's type rather than under the data object's type, so a drop target
                        // can tell the folder apart from the setup itself.
                        if (theNode is TreeNodeFullDataSetupFolder)
                        {
                            allowed |= DragDropEffects.Link;
                            doBase.SetData(theNode.GetType(), theNode.DataObject);
                        }
                        else
                        {
                            allowed |= DragDropEffects.Link;
                            doBase.SetData(theNode.DataObject.GetType(), theNode.DataObject);
                        }
                    }
                    this.DoDragDrop(doBase, allowed);
                }
            }
        }

        private void tvwProjects_DragOver(object sender, DragEventArgs e)
        {
            TreeView tree = sender as TreeView;
            // Drag coordinates are in screen space and must be converted to tree client
            // coordinates before hit-testing.
            TreeNodeBaseClass node = tree.GetNodeAt(tree.PointToClient(new Point(e.X, e.Y))) as TreeNodeBaseClass;
            if (node != null)
	        {
                ClipboardData theData = e.Data.GetData(typeof(ClipboardData)) as ClipboardData;
                // The node under the cursor sets e.Effect itself; empty space and nodes of other
                // types refuse the drop.
                node.OnDragOver(e, theData);
            }
            else
                e.Effect = DragDropEffects.None;
        }

        private void tvwProjects_DragDrop(object sender, DragEventArgs e)
        {
            TreeView tree = sender as TreeView;
            // Drops on empty space or on nodes that are not TreeNodeBaseClass are ignored.
            TreeNodeBaseClass node = tree.GetNodeAt(tree.PointToClient(new Point(e.X, e.Y))) as TreeNodeBaseClass;
            if (node != null)
	        {
		        node.DoDrop(e.Data,
			        e.Data.GetData(typeof(ClipboardData)) as ClipboardData);
	        }
        }

        /// <summary>
        /// Walks up from the given node, testing the node itself first, until a Tag holding a
        /// DeviceInstance is found. For example, a node whose Tag is not a DeviceInstance but whose
        /// parent's Tag is returns the parent; reaching past the root returns null.
        /// </summary>
        private TreeNode GetDeviceInstanceNode(TreeNode node)
        {
            TreeNode result = node;

            while (!(result.Tag is DeviceInstance))
            {
                result = result.Parent;

                if (result == null)
                    return null;
            }

            return result;
        }

        /// <summary>
        /// Clear then Add keeps the list at one item at most, and it is empty when nothing or a
        /// foreign node type is selected.
        /// </summary>
        private void UpdateSelectionContainer()
        {
            SelectionContainer.Clear();
            if (this.tvwOverview.SelectedNode != null && this.tvwOverview.SelectedNode is TreeNodeBaseClass)
                this.SelectionContainer.Add((this.tvwOverview.SelectedNode as TreeNodeBaseClass).DataObject);
        }
        /// <summary>
        /// Publishes the list before base.OnEnter raises Enter, so the main view's Copy, Paste,
        /// Delete and other commands act on this panel's selection.
        /// </summary>
        protected override void OnEnter(EventArgs e)
        {
            // link the project's selection container with the central MAT selection container
            MATPlugin.PlugIn.MainView.SelectionContainer = SelectionContainer;
            base.OnEnter(e);
        }
        
        /// <summary>
        /// Right-click handling; nodes not derived from TreeNodeBaseClass are left to the tree's
        /// default behaviour.
        /// </summary>
        private void tvwProjects_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            if (e.Button == MouseButtons.Right && e.Node is TreeNodeBaseClass)
            {
                // force-select node under mouse cursor
                tvwOverview.SelectedNode = e.Node;
                // Calls the selection handler directly so the selection list and event are
                // refreshed even when the node was already selected and setting SelectedNode
                // raises no AfterSelect.
                tvwProjects_AfterSelect(sender, null);
                // display a local context menu at the location of the right mouse click
                cmnContextMenu.Tag = e.Node;
                cmnContextMenu.Show(this, e.Location);

                // force-select node under mouse cursor again
                tvwOverview.SelectedNode = e.Node;
            }
        }

        private void tvwOverview_MouseDown(object sender, MouseEventArgs e)
        {
            // The tree opens the node's own menu, or this control's, before NodeMouseClick: they act on the node under the mouse too
            TreeNode node = tvwOverview.GetNodeAt(e.Location);
            if (e.Button == MouseButtons.Right && node != null)
            {
                cmnContextMenu.Tag = node;
                // The node's own menu gets the same Tag, so its item handlers resolve this node if
                // that menu opens by itself.
                if (node.ContextMenuStrip != null)
                    node.ContextMenuStrip.Tag = node;
            }
        }

        /// <summary>
        /// A menu item resolves through its Owner, the strip holding it when the event fires, and a
        /// control resolves through its own Tag. After a merge that strip is cmnContextMenu, which
        /// is why both menus carry the same node in their Tag.
        /// </summary>
        private TreeNode GetTreeNode(Object sender)
        {
            Control parentControl;
            if (sender is ToolStripItem)
                parentControl = (sender as ToolStripItem).Owner;
            else
                parentControl = sender as Control;
            return parentControl.Tag as TreeNode;
        }

        /// <summary>
        /// Returns null when no node is tagged or the node is not a TreeNodeBaseClass, so callers
        /// get null from their "as" casts.
        /// </summary>
        private Object GetDataObject(Object sender)
        {
            TreeNodeBaseClass tf = GetTreeNode(sender) as TreeNodeBaseClass;
            return tf == null ? null : tf.DataObject;
        }

        private void cmnContextMenu_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Here the menu itself is passed, so the node comes from its Tag as set by a
            // right-click or a selection.
            TreeNode node = GetTreeNode(cmnContextMenu);
            if (node == null)
            {
                if (tvwOverview.Nodes.Count == 0)
                {   // When no project is available, open the add device class dialog.
                    tsmAddDeviceClassFromRepository_Click(sender, e);
                    e.Cancel = true;
                    return;
                }
                // Falls back to the first root node; selecting it raises AfterSelect when the
                // selection changes, which stores it in cmnContextMenu.Tag for the merge below.
                node = tvwOverview.Nodes[0];
                tvwOverview.SelectedNode = node;
            }

            mMergedMenu = node.ContextMenuStrip;
            if (mMergedMenu != null)
            {
                // Must come before the call to cmnPartialDataSetup_Opening, which finds the node
                // through this Tag.
                mMergedMenu.Tag = cmnContextMenu.Tag;
                // A merged menu is never shown itself, so its own Opening handler does not run;
                // for the partial setup menu it is called here to set which items are visible.
                if (mMergedMenu == cmnPartialDataSetup)
                {
                    cmnPartialDataSetup_Opening(mMergedMenu, e);
                }
                // Node items use MergeAction.Insert with MergeIndex 0, 1, 2 and so on. For
                // example, the eight complete-setup entries land at positions 0 to 7, ahead of
                // Export, Import and the clipboard items.
                ToolStripManager.Merge(mMergedMenu, this.cmnContextMenu);
            }

            // enable/disable clipboard entries based on main menu command state
            ToolStripMenuItem mnuFile = (ToolStripMenuItem)MATPlugin.PlugIn.MainView.Form.MainMenuStrip.Items["mnuFile"];
            ToolStripMenuItem mnuEdit = (ToolStripMenuItem)MATPlugin.PlugIn.MainView.Form.MainMenuStrip.Items["mnuEdit"];

            // copy statuses
            bool bExportStatus = mnuFile.DropDownItems["mnuExport"].Enabled;
            bool bImportStatus = mnuFile.DropDownItems["mnuImport"].Enabled;
            bool bCopyStatus = mnuEdit.DropDownItems["mnuCopy"].Enabled;
            bool bPasteStatus = mnuEdit.DropDownItems["mnuPaste"].Enabled;
            bool bDeleteStatus = mnuEdit.DropDownItems["mnuDelete"].Enabled;

            // Paste always stays visible and is only greyed out, while Copy, Delete, Export and
            // Import are hidden entirely when their main-menu commands are off.
            this.mnuCopy.Visible = bCopyStatus;
            this.mnuPaste.Enabled = bPasteStatus;
            this.mnuDelete.Visible = bDeleteStatus;
            this.mnuExport.Visible = bExportStatus;
            this.mnuImport.Visible = bImportStatus;
            this.mnuClipboardSeparator.Visible = bImportStatus || bExportStatus;

            // sender is cmnContextMenu here, so the node comes from its Tag; without a
            // TreeNodeBaseClass node, Rename and its separator are hidden.
            TreeNodeBaseClass tf = GetTreeNode(sender) as TreeNodeBaseClass;
            if (tf != null)
            {
                tsmRename.Visible = tf.UserCanRename;
                tsmRenameSeparator.Visible = tf.UserCanRename;
            }
            else
            {
                tsmRename.Visible = false;
                tsmRenameSeparator.Visible = false;
            }
        }

        private void cmnContextMenu_Closed(object sender, ToolStripDropDownClosedEventArgs e)
        {
            if (mMergedMenu != null)
            {
                // Allow the next menu to accept this menu as donor
                ToolStripManager.RevertMerge(this.cmnContextMenu, mMergedMenu);
                // Mono's tree opens the node's own menu too, which would show once its items are back
                mMergedMenu.Close();
                // Reset so a later close with no merge in progress skips the revert.
                mMergedMenu = null;
            }
        }

        /// <summary>
        /// Rebuilt each time the submenu opens: it lists every firmware of the instance's device
        /// class except the current one. For example, with firmwares A, B and C and the instance on
        /// B, it shows A and C. The designer's placeholder item is cleared away here.
        /// </summary>
        private void tsmDeviceInstanceChangeFirmware_DropDownOpening(object sender, EventArgs e)
        {
            DeviceInstance di = GetDataObject(sender) as DeviceInstance;

            tsmDeviceInstanceChangeFirmware.DropDownItems.Clear();
            foreach (Firmware firmware in di.DeviceClass.FirmwareList)
            {
                if (di.Firmware != firmware)
                {
                    ToolStripMenuItem mnu = new ToolStripMenuItem();
                    mnu.Text = firmware.Name;
                    mnu.Name = "tsmDeviceInstanceSelectFirmware";
                    tsmDeviceInstanceChangeFirmware.DropDownItems.Add(mnu);
                    // This Tag is what cmnDeviceInstance_FirmwareClicked reads back as the chosen
                    // firmware.
                    mnu.Tag = firmware;
                }
            }
        }
        #endregion

        #region ILocalizable Members

        /// <summary>
        /// Reapplies localized resources to every menu, including the ones merged at run time, and
        /// then to the tree nodes.
        /// </summary>
        void ILocalizable.CultureChanged()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ProjectDockControl));

            Culture.ApplyCulture(this.cmnContextMenu, resources);
            Culture.ApplyCulture(this.cmnProject, resources);
            Culture.ApplyCulture(this.cmnDeviceClass, resources);
            Culture.ApplyCulture(this.cmnDeviceInstance, resources);
            Culture.ApplyCulture(this.cmnCompleteSetup, resources);
            Culture.ApplyCulture(this.cmnPartialDataSetup, resources);
            Culture.ApplyCulture(this.cmnFirmware, resources);
            Culture.ApplyCulture(this.cmnDisplays, resources);
            Culture.ApplyCulture(this.cmnDisplay, resources);
            CultureChanged(tvwOverview.Nodes);
        }

        /// <summary>
        /// Hands the culture switch on to the tree's nodes that implement ILocalizable.
        /// </summary>
        static void CultureChanged(TreeNodeCollection nodes)
        {
            foreach (TreeNode node in nodes)
            {
                if (node is ILocalizable)
                {
                    (node as ILocalizable).CultureChanged();
                }
                // Recurses into children whether or not the parent implements ILocalizable, so
                // nested nodes at any depth are reached.
                CultureChanged(node.Nodes);
            }
        }

        #endregion

        /// <summary>
        /// Editing a text box in the treeview will depend on the type of node
        /// selected and then only if the editing is possible.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tvwOverview_BeforeLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            //Make sure that the escape key is sent to the label editor
            base.DockableWindow.ProcessEscapeKey = false;

            // The node decides whether its label may be edited and can cancel the edit through e.
            if (e.Node is TreeNodeBaseClass)
            {
                (e.Node as TreeNodeBaseClass).BeforeLabelEdit(e);
            }
        }

        private void tvwOverview_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            //Return to the original status
            base.DockableWindow.ProcessEscapeKey = true;

            if (e.Node is TreeNodeBaseClass)
            {
                (e.Node as TreeNodeBaseClass).AfterLabelEdit(e);
                // Rebuilds the selection list only after an accepted rename; a cancelled edit
                // leaves it as it was.
                if (!e.CancelEdit)
                {
                    UpdateSelectionContainer();
                }
            }
        }

        // add F2 key-down handler to begin editing of selected node
        private void tvwOverview_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.F2:
                    // F2 starts an edit only when a node is selected, it is not already in edit
                    // mode, and the tree allows label editing.
                    if (tvwOverview.SelectedNode != null &&
                        tvwOverview.SelectedNode.IsEditing == false &&
                        tvwOverview.LabelEdit == true)
                    {
                        tvwOverview.SelectedNode.BeginEdit();
                    }
                    break;

            }

        }

        // add Copy and Paste context menu handlers
        private void mnuCopy_Click(object sender, EventArgs e)
        {
            // These commands run against the main view's selection, which is this panel's list
            // once it has been entered.
            MATPlugin.PlugIn.MainView.DoCommandOnSelection("Copy");
        }

        private void mnuPaste_Click(object sender, EventArgs e)
        {
            MATPlugin.PlugIn.MainView.DoCommandOnSelection("Paste");
        }

        private void mnuDelete_Click(object sender, EventArgs e)
        {
            // check to see if sender is a PartialSetup reference
            // delete is allowed for references, not for FDS element in project overview
            if (GetTreeNode(sender) is TreeNodePartialDataSetupReference)
            {
                // Disposing the frame at the end of the using block closes it, so the removal is
                // grouped under a single undo step.
                using (CommandFrame frame = FrameworkManager.CommandStack.CreateFrame(
                    new UndoCommand(App.Properties.Resources.strUndoDeletePartialDataSetupReference)))
                {
                TreeNodeDeviceInstance node = GetTreeNode(sender).Parent.Parent as TreeNodeDeviceInstance;
                DeviceInstance di = node.DataObject as DeviceInstance;
                di.PartialSetups.Remove(GetDataObject(sender) as PartialDataSetup);
                }
            }
            else
                MATPlugin.PlugIn.MainView.DoCommandOnSelection("Delete");
        }

        private void mnuExport_Click(object sender, EventArgs e)
        {
            MATPlugin.PlugIn.MainView.DoCommandOnSelection("Export");
        }

        private void mnuImport_Click(object sender, EventArgs e)
        {
            MATPlugin.PlugIn.MainView.DoCommandOnSelection("Import");
        }
        /// <summary>
        /// Sets the firmware picked from the list built in
        /// tsmDeviceInstanceChangeFirmware_DropDownOpening.
        /// </summary>
        private void cmnDeviceInstance_FirmwareClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            DeviceInstanceCommands.SetFirmware(GetDataObject(sender) as DeviceInstance, e.ClickedItem.Tag as Firmware);
        }

        /// <summary>
        /// Shared by the Add Device Class and Add Firmware items, and passes the clicked node's
        /// data object as the parent item.
        /// </summary>
        private void tsmAddFromRepository_Click(object sender, EventArgs e)
        {
            DeviceClassCreateDialog.Show(GetDataObject(sender) as IDocumentItem);
        }

        private void tsmCreatePartialSetup_Click(object sender, EventArgs e)
        {
            PartialDataSetupCommands.Create(GetDataObject(sender) as FullDataSetup);
        }

        private void tsmShowDataSetup_Click(object sender, EventArgs e)
        {
            DataSetupCommands.Show(GetDataObject(sender) as DataSetup);
        }

        private void tsmEditCompleteSetup_Click(object sender, EventArgs e)
        {
            DataSetupCommands.Edit(GetDataObject(sender) as FullDataSetup);
        }

        private void tsmCopyDataSetup_Click(object sender, EventArgs e)
        {
            DataSetupCommands.CopyTo(GetDataObject(sender) as DataSetup);
        }

        private void tsmCompleteSetupCreateInstance_Click(object sender, EventArgs e)
        {
            DeviceInstanceCommands.Create(GetDataObject(sender) as FullDataSetup);
        }

        private void tsmEditPartialDataSetup_Click(object sender, EventArgs e)
        {
            PartialDataSetupCommands.Edit(GetDataObject(sender) as PartialDataSetup);
        }

        /// <summary>
        /// Toggles the instance: it is activated when it has no DataProvider and deactivated
        /// otherwise.
        /// </summary>
        private void tsmDeviceInstanceActivate_Click(object sender, EventArgs e)
        {
            DeviceInstance di = GetDataObject(sender) as DeviceInstance;
            DeviceInstanceCommands.SetActive(di, di.DataProvider == null);
        }

        private void tsmFirmwareCreateDevice_Click(object sender, EventArgs e)
        {
            // A device created from firmware starts from that firmware's default full data setup.
            FullDataSetup fds = (GetDataObject(sender) as Firmware).DefaultDataSetup;
            DeviceInstanceCommands.Create(fds);
        }

        private void tsmRename_Click(object sender, EventArgs e)
        {
            TreeNode node = GetTreeNode(sender);
            // Renaming is allowed only when the owning tree permits label editing.
            if (node != null && node.TreeView.LabelEdit == true)
            {
                node.BeginEdit();
            }
        }

        /// <summary>
        /// Always targets the current plug-in project; the Opening handler also calls it directly
        /// when the tree is empty.
        /// </summary>
        private void tsmAddDeviceClassFromRepository_Click(object sender, EventArgs e)
        {
            DeviceClassCreateDialog.Show(MATPlugin.PlugIn.Project);
        }

        private void tsmApplyPartialDataSetup_Click(object sender, EventArgs e)
        {
            TreeNode node = GetTreeNode(sender);
            PartialDataSetup pds = GetDataObject(sender) as PartialDataSetup;
            // The node two levels up is taken as the device instance, and the partial setup is
            // applied to that instance's data setup.
            DeviceInstance di = (node.Parent.Parent as TreeNodeDeviceInstance).Item;
            if (di != null)
            {
                PartialDataSetupCommands.ApplyTo(pds, di.DataSetup);
            }
        }

        private void cmnPartialDataSetup_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            TreeNode node = GetTreeNode(sender);
            // Apply, Show Diff and their separator are hidden when the setup sits two levels below
            // a firmware node rather than a device instance, since there is no instance to apply
            // to.
            bool bHasDeviceInstance = node != null && !(node.Parent.Parent is TreeNodeFirmware);
            this.tsmApplyPartialDataSetup.Visible = bHasDeviceInstance;
            this.tsmShowDiffPartialDataSetup.Visible = bHasDeviceInstance;
            this.tsmPartialSetupSeparator2.Visible = bHasDeviceInstance;
        }

        private void tsmCompareDataSetup_Click(object sender, EventArgs e)
        {
            DataSetup ds = GetDataObject(sender) as DataSetup;
            DataSetupCommands.CompareWith(ds);
        }

        /// <summary>
        /// Compares the partial setup with the data setup of the device instance two levels up.
        /// </summary>
        private void tsmShowDiffPartialDataSetup_Click(object sender, EventArgs e)
        {
            TreeNode node = GetTreeNode(sender);
            PartialDataSetup pds = GetDataObject(sender) as PartialDataSetup;
            DeviceInstance di = (node.Parent.Parent as TreeNodeDeviceInstance).Item;
            DataSetupCommands.CompareWith(pds, di.DataSetup);
        }
        
        #region Display - DisplayFirmwareNode methods
        /// <summary>
        /// Adds a display with a default name to the firmware's list and opens it at once.
        /// </summary>
        private void mnuDisplaysNewDisplay_Click(object sender, EventArgs e)
        {
            DisplayFirmware displayFirmware = GetDataObject(sender) as DisplayFirmware;
            Display display = new Display();
            display.Name = "New Display";
            displayFirmware.Displays.Add(display);
            DisplayCommands.Show(display);
        }

        /// <summary>
        /// Obtain reference to DesktopSection node, within the DocumentManager ParentNode Descendant tree.
        /// The DesktopSection node will hold the full Display master list
        /// </summary>
        /// <returns>returns a reference to the DesktopSection node, else it returns NULL</returns>
        private DesktopSection GetDesktopSection()
        {
            // Returns the shared singleton instance.
            return DesktopSection.Instance;

        }
        #endregion

        private void mnuDisplayOpen_Click(object sender, EventArgs e)
        {
            Display display = GetDataObject(sender) as Display;
            DisplayCommands.Show(display);
        }

        private void tvwOverview_DoubleClick(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Double-clicking opens a view only for Display nodes; all other node types are ignored.
        /// </summary>
        private void tvwOverview_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            TreeNodeBaseClass tf = e.Node as TreeNodeBaseClass;
            if (tf == null) return;

            Object o = tf.DataObject;
            if (o is MAT.Document.Display)
            {
                DisplayCommands.Show( o as MAT.Document.Display );
            }
        }

        #region Dispose

        protected override void Dispose(bool disposing)
        {
            // Events are unhooked on every call, whatever the value of disposing, so the plug-in's
            // event no longer refers to this control.
            DeregisterEvents();

            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Unhooks whichever list mProjects holds now, which is the one the Projects setter last
        /// hooked.
        /// </summary>
        private void DeregisterEvents()
        {
            mProjects.ItemAdded -= new EventHandler<SmartListEventArgs>(Projects_ItemChanged);
            mProjects.ItemRemoved -= new EventHandler<SmartListEventArgs>(Projects_ItemChanged);
            MATPlugin.PlugIn.ProjectChanged -= new EventHandler<EventArgs>(PlugIn_ProjectChanged);
        }

        #endregion

        #region Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
        this.components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProjectDockControl));
        this.imlProjectTree = new System.Windows.Forms.ImageList(this.components);
        this.cmnProject = new System.Windows.Forms.ContextMenuStrip(this.components);
        this.tsmAddDeviceClass = new System.Windows.Forms.ToolStripMenuItem();
        this.cmnDeviceClass = new System.Windows.Forms.ContextMenuStrip(this.components);
        this.tsmAddFirmware = new System.Windows.Forms.ToolStripMenuItem();
        this.tsmAddDeviceClassFromRepository = new System.Windows.Forms.ToolStripMenuItem();
        this.cmnDeviceInstance = new System.Windows.Forms.ContextMenuStrip(this.components);
        this.tsmDeviceInstanceActivate = new System.Windows.Forms.ToolStripMenuItem();
        this.toolStripMenuItem7 = new System.Windows.Forms.ToolStripSeparator();
        this.tsmDeviceInstanceChangeFirmware = new System.Windows.Forms.ToolStripMenuItem();
        this.cmnCompleteSetup = new System.Windows.Forms.ContextMenuStrip(this.components);
        this.tsmCompleteSetupCreateInstance = new System.Windows.Forms.ToolStripMenuItem();
        this.tsmCreatePartialSetup = new System.Windows.Forms.ToolStripMenuItem();
        this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
        this.tsmShowCompleteSetup = new System.Windows.Forms.ToolStripMenuItem();
        this.tsmEditCompleteSetup = new System.Windows.Forms.ToolStripMenuItem();
        this.tsmCopyCompleteSetup = new System.Windows.Forms.ToolStripMenuItem();
        this.tsmCompareCompleteSetup = new System.Windows.Forms.ToolStripMenuItem();
        this.cmnPartialDataSetup = new System.Windows.Forms.ContextMenuStrip(this.components);
        this.tsmApplyPartialDataSetup = new System.Windows.Forms.ToolStripMenuItem();
        this.tsmShowDiffPartialDataSetup = new System.Windows.Forms.ToolStripMenuItem();
        this.tsmPartialSetupSeparator2 = new System.Windows.Forms.ToolStripSeparator();
        this.tsmShowPartialDataSetup = new System.Windows.Forms.ToolStripMenuItem();
        this.tsmEditPartialDataSetup = new System.Windows.Forms.ToolStripMenuItem();
        this.tsmPartialSetupCopy = new System.Windows.Forms.ToolStripMenuItem();
        this.tsmComparePartialDataSetup = new System.Windows.Forms.ToolStripMenuItem();
        this.tsmPartialSetupSeparator1 = new System.Windows.Forms.ToolStripSeparator();
        this.cmnFirmware = new System.Windows.Forms.ContextMenuStrip(this.components);
        this.tsmFirmwareCreateDevice = new System.Windows.Forms.ToolStripMenuItem();
        this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
        this.cmnContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
        this.mnuExport = new System.Windows.Forms.ToolStripMenuItem();
        this.mnuImport = new System.Windows.Forms.ToolStripMenuItem();
        this.mnuClipboardSeparator = new System.Windows.Forms.ToolStripSeparator();
        this.mnuCopy = new System.Windows.Forms.ToolStripMenuItem();
        this.mnuPaste = new System.Windows.Forms.ToolStripMenuItem();
        this.mnuDelete = new System.Windows.Forms.ToolStripMenuItem();
        this.tsmRenameSeparator = new System.Windows.Forms.ToolStripSeparator();
        this.tsmRename = new System.Windows.Forms.ToolStripMenuItem();
        this.cmnDisplays = new System.Windows.Forms.ContextMenuStrip(this.components);
        this.mnuDisplaysNewDisplay = new System.Windows.Forms.ToolStripMenuItem();
        this.cmnDisplay = new System.Windows.Forms.ContextMenuStrip(this.components);
        this.mnuDisplayOpen = new System.Windows.Forms.ToolStripMenuItem();
        this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
        this.mnuWriteConfigurationSeparator = new System.Windows.Forms.ToolStripSeparator();
        this.mnuWriteConfiguation = new System.Windows.Forms.ToolStripMenuItem();
        this.tvwOverview = new MAT.GuiLayer.ProjectTreeControl();
        System.Windows.Forms.ToolStripSeparator toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
        System.Windows.Forms.ToolStripMenuItem dummyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        this.cmnProject.SuspendLayout();
        this.cmnDeviceClass.SuspendLayout();
        this.cmnDeviceInstance.SuspendLayout();
        this.cmnCompleteSetup.SuspendLayout();
        this.cmnPartialDataSetup.SuspendLayout();
        this.cmnFirmware.SuspendLayout();
        this.cmnContextMenu.SuspendLayout();
        this.cmnDisplays.SuspendLayout();
        this.cmnDisplay.SuspendLayout();
        this.SuspendLayout();
        // 
        // toolStripSeparator1
        // 
        toolStripSeparator1.MergeAction = System.Windows.Forms.MergeAction.Insert;
        toolStripSeparator1.MergeIndex = 7;
        toolStripSeparator1.Name = "toolStripSeparator1";
        resources.ApplyResources(toolStripSeparator1, "toolStripSeparator1");
        // 
        // dummyToolStripMenuItem
        // 
        dummyToolStripMenuItem.Name = "dummyToolStripMenuItem";
        resources.ApplyResources(dummyToolStripMenuItem, "dummyToolStripMenuItem");
        // 
        // imlProjectTree
        // 
        this.imlProjectTree.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imlProjectTree.ImageStream")));
        this.imlProjectTree.TransparentColor = System.Drawing.Color.Transparent;
        this.imlProjectTree.Images.SetKeyName(0, "ProjectTreePartialDS.bmp");
        this.imlProjectTree.Images.SetKeyName(1, "ProjectTreeDeviceClass.bmp");
        this.imlProjectTree.Images.SetKeyName(2, "ProjectTreeDeviceInstance.bmp");
        this.imlProjectTree.Images.SetKeyName(3, "ProjectTreeFirmware.bmp");
        this.imlProjectTree.Images.SetKeyName(4, "ProjectTreeFullDS.bmp");
        this.imlProjectTree.Images.SetKeyName(5, "ProjectTreeProject.bmp");
        this.imlProjectTree.Images.SetKeyName(6, "ProjectTreeFolder.bmp");
        // 
        // cmnProject
        // 
        this.cmnProject.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.tsmAddDeviceClass});
        this.cmnProject.Name = "cmnProject";
        resources.ApplyResources(this.cmnProject, "cmnProject");
        // 
        // tsmAddDeviceClass
        // 
        this.tsmAddDeviceClass.MergeAction = System.Windows.Forms.MergeAction.Insert;
        this.tsmAddDeviceClass.MergeIndex = 0;
        this.tsmAddDeviceClass.Name = "tsmAddDeviceClass";
        resources.ApplyResources(this.tsmAddDeviceClass, "tsmAddDeviceClass");
        this.tsmAddDeviceClass.Click += new System.EventHandler(this.tsmAddFromRepository_Click);
        // 
        // cmnDeviceClass
        // 
        this.cmnDeviceClass.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.tsmAddFirmware,
                this.tsmAddDeviceClassFromRepository});
        this.cmnDeviceClass.Name = "cmnProject";
        resources.ApplyResources(this.cmnDeviceClass, "cmnDeviceClass");
        // 
        // tsmAddFirmware
        // 
        this.tsmAddFirmware.MergeAction = System.Windows.Forms.MergeAction.Insert;
        this.tsmAddFirmware.MergeIndex = 0;
        this.tsmAddFirmware.Name = "tsmAddFirmware";
        resources.ApplyResources(this.tsmAddFirmware, "tsmAddFirmware");
        this.tsmAddFirmware.Click += new System.EventHandler(this.tsmAddFromRepository_Click);
        // 
        // tsmAddDeviceClassFromRepository
        // 
        this.tsmAddDeviceClassFromRepository.MergeAction = System.Windows.Forms.MergeAction.Insert;
        this.tsmAddDeviceClassFromRepository.MergeIndex = 0;
        this.tsmAddDeviceClassFromRepository.Name = "tsmAddDeviceClassFromRepository";
        resources.ApplyResources(this.tsmAddDeviceClassFromRepository, "tsmAddDeviceClassFromRepository");
        this.tsmAddDeviceClassFromRepository.Click += new System.EventHandler(this.tsmAddDeviceClassFromRepository_Click);
        // 
        // cmnDeviceInstance
        // 
        this.cmnDeviceInstance.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.tsmDeviceInstanceActivate,
                this.toolStripMenuItem7,
                this.tsmDeviceInstanceChangeFirmware});
        this.cmnDeviceInstance.Name = "cmnDeviceInstance";
        resources.ApplyResources(this.cmnDeviceInstance, "cmnDeviceInstance");
        // 
        // tsmDeviceInstanceActivate
        // 
        this.tsmDeviceInstanceActivate.MergeAction = System.Windows.Forms.MergeAction.Insert;
        this.tsmDeviceInstanceActivate.MergeIndex = 0;
        this.tsmDeviceInstanceActivate.Name = "tsmDeviceInstanceActivate";
        resources.ApplyResources(this.tsmDeviceInstanceActivate, "tsmDeviceInstanceActivate");
        this.tsmDeviceInstanceActivate.Click += new System.EventHandler(this.tsmDeviceInstanceActivate_Click);
        // 
        // toolStripMenuItem7
        // 
        this.toolStripMenuItem7.MergeAction = System.Windows.Forms.MergeAction.Insert;
        this.toolStripMenuItem7.MergeIndex = 1;
        this.toolStripMenuItem7.Name = "toolStripMenuItem7";
        resources.ApplyResources(this.toolStripMenuItem7, "toolStripMenuItem7");
        // 
        // tsmDeviceInstanceChangeFirmware
        // 
        this.tsmDeviceInstanceChangeFirmware.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
                dummyToolStripMenuItem});
        this.tsmDeviceInstanceChangeFirmware.MergeAction = System.Windows.Forms.MergeAction.Insert;
        this.tsmDeviceInstanceChangeFirmware.MergeIndex = 2;
        this.tsmDeviceInstanceChangeFirmware.Name = "tsmDeviceInstanceChangeFirmware";
        resources.ApplyResources(this.tsmDeviceInstanceChangeFirmware, "tsmDeviceInstanceChangeFirmware");
        this.tsmDeviceInstanceChangeFirmware.DropDownOpening += new System.EventHandler(this.tsmDeviceInstanceChangeFirmware_DropDownOpening);
        this.tsmDeviceInstanceChangeFirmware.DropDownItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.cmnDeviceInstance_FirmwareClicked);
        // 
        // cmnCompleteSetup
        // 
        this.cmnCompleteSetup.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.tsmCompleteSetupCreateInstance,
                this.tsmCreatePartialSetup,
                this.toolStripSeparator2,
                this.tsmShowCompleteSetup,
                this.tsmEditCompleteSetup,
                this.tsmCopyCompleteSetup,
                this.tsmCompareCompleteSetup,
                toolStripSeparator1});
        this.cmnCompleteSetup.Name = "cmnFullDataSetup";
        resources.ApplyResources(this.cmnCompleteSetup, "cmnCompleteSetup");
        // 
        // tsmCompleteSetupCreateInstance
        // 
        this.tsmCompleteSetupCreateInstance.MergeAction = System.Windows.Forms.MergeAction.Insert;
        this.tsmCompleteSetupCreateInstance.MergeIndex = 0;
        this.tsmCompleteSetupCreateInstance.Name = "tsmCompleteSetupCreateInstance";
        resources.ApplyResources(this.tsmCompleteSetupCreateInstance, "tsmCompleteSetupCreateInstance");
        this.tsmCompleteSetupCreateInstance.Click += new System.EventHandler(this.tsmCompleteSetupCreateInstance_Click);
        // 
        // tsmCreatePartialSetup
        // 
        this.tsmCreatePartialSetup.MergeAction = System.Windows.Forms.MergeAction.Insert;
        this.tsmCreatePartialSetup.MergeIndex = 1;
        this.tsmCreatePartialSetup.Name = "tsmCreatePartialSetup";
        resources.ApplyResources(this.tsmCreatePartialSetup, "tsmCreatePartialSetup");
        this.tsmCreatePartialSetup.Click += new System.EventHandler(this.tsmCreatePartialSetup_Click);
        // 
        // toolStripSeparator2
        // 
        this.toolStripSeparator2.MergeAction = System.Windows.Forms.MergeAction.Insert;
        this.toolStripSeparator2.MergeIndex = 2;
        this.toolStripSeparator2.Name = "toolStripSeparator2";
        resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
        // 
        // tsmShowCompleteSetup
        // 
        this.tsmShowCompleteSetup.MergeAction = System.Windows.Forms.MergeAction.Insert;
        this.tsmShowCompleteSetup.MergeIndex = 3;
        this.tsmShowCompleteSetup.Name = "tsmShowCompleteSetup";
        resources.ApplyResources(this.tsmShowCompleteSetup, "tsmShowCompleteSetup");
        this.tsmShowCompleteSetup.Click += new System.EventHandler(this.tsmShowDataSetup_Click);
        // 
        // tsmEditCompleteSetup
        // 
        this.tsmEditCompleteSetup.MergeAction = System.Windows.Forms.MergeAction.Insert;
        this.tsmEditCompleteSetup.MergeIndex = 4;
        this.tsmEditCompleteSetup.Name = "tsmEditCompleteSetup";
        resources.ApplyResources(this.tsmEditCompleteSetup, "tsmEditCompleteSetup");
        this.tsmEditCompleteSetup.Click += new System.EventHandler(this.tsmEditCompleteSetup_Click);
        // 
        // tsmCopyCompleteSetup
        // 
        this.tsmCopyCompleteSetup.MergeAction = System.Windows.Forms.MergeAction.Insert;
        this.tsmCopyCompleteSetup.MergeIndex = 5;
        this.tsmCopyCompleteSetup.Name = "tsmCopyCompleteSetup";
        resources.ApplyResources(this.tsmCopyCompleteSetup, "tsmCopyCompleteSetup");
        this.tsmCopyCompleteSetup.Click += new System.EventHandler(this.tsmCopyDataSetup_Click);
        // 
        // tsmCompareCompleteSetup
        // 
        this.tsmCompareCompleteSetup.MergeAction = System.Windows.Forms.MergeAction.Insert;
        this.tsmCompareCompleteSetup.MergeIndex = 6;
        this.tsmCompareCompleteSetup.Name = "tsmCompareCompleteSetup";
        resources.ApplyResources(this.tsmCompareCompleteSetup, "tsmCompareCompleteSetup");
        this.tsmCompareCompleteSetup.Click += new System.EventHandler(this.tsmCompareDataSetup_Click);
        // 
        // cmnPartialDataSetup
        // 
        this.cmnPartialDataSetup.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.tsmApplyPartialDataSetup,
                this.tsmShowDiffPartialDataSetup,
                this.tsmPartialSetupSeparator2,
                this.tsmShowPartialDataSetup,
                this.tsmEditPartialDataSetup,
                this.tsmPartialSetupCopy,
                this.tsmComparePartialDataSetup,
                this.tsmPartialSetupSeparator1});
        this.cmnPartialDataSetup.Name = "cmnPartialDataSetup";
        resources.ApplyResources(this.cmnPartialDataSetup, "cmnPartialDataSetup");
        this.cmnPartialDataSetup.Opening += new System.ComponentModel.CancelEventHandler(this.cmnPartialDataSetup_Opening);
        // 
        // tsmApplyPartialDataSetup
        // 
        this.tsmApplyPartialDataSetup.MergeAction = System.Windows.Forms.MergeAction.Insert;
        this.tsmApplyPartialDataSetup.MergeIndex = 0;
        this.tsmApplyPartialDataSetup.Name = "tsmApplyPartialDataSetup";
        resources.ApplyResources(this.tsmApplyPartialDataSetup, "tsmApplyPartialDataSetup");
        this.tsmApplyPartialDataSetup.Click += new System.EventHandler(this.tsmApplyPartialDataSetup_Click);
        // 
        // tsmShowDiffPartialDataSetup
        // 
        this.tsmShowDiffPartialDataSetup.MergeAction = System.Windows.Forms.MergeAction.Insert;
        this.tsmShowDiffPartialDataSetup.MergeIndex = 1;
        this.tsmShowDiffPartialDataSetup.Name = "tsmShowDiffPartialDataSetup";
        resources.ApplyResources(this.tsmShowDiffPartialDataSetup, "tsmShowDiffPartialDataSetup");
        this.tsmShowDiffPartialDataSetup.Click += new System.EventHandler(this.tsmShowDiffPartialDataSetup_Click);
        // 
        // tsmPartialSetupSeparator2
        // 
        this.tsmPartialSetupSeparator2.MergeAction = System.Windows.Forms.MergeAction.Insert;
        this.tsmPartialSetupSeparator2.MergeIndex = 2;
        this.tsmPartialSetupSeparator2.Name = "tsmPartialSetupSeparator2";
        resources.ApplyResources(this.tsmPartialSetupSeparator2, "tsmPartialSetupSeparator2");
        // 
        // tsmShowPartialDataSetup
        // 
        this.tsmShowPartialDataSetup.MergeAction = System.Windows.Forms.MergeAction.Insert;
        this.tsmShowPartialDataSetup.MergeIndex = 3;
        this.tsmShowPartialDataSetup.Name = "tsmShowPartialDataSetup";
        resources.ApplyResources(this.tsmShowPartialDataSetup, "tsmShowPartialDataSetup");
        this.tsmShowPartialDataSetup.Click += new System.EventHandler(this.tsmShowDataSetup_Click);
        // 
        // tsmEditPartialDataSetup
        // 
        this.tsmEditPartialDataSetup.MergeAction = System.Windows.Forms.MergeAction.Insert;
        this.tsmEditPartialDataSetup.MergeIndex = 4;
        this.tsmEditPartialDataSetup.Name = "tsmEditPartialDataSetup";
        resources.ApplyResources(this.tsmEditPartialDataSetup, "tsmEditPartialDataSetup");
        this.tsmEditPartialDataSetup.Click += new System.EventHandler(this.tsmEditPartialDataSetup_Click);
        // 
        // tsmPartialSetupCopy
        // 
        this.tsmPartialSetupCopy.MergeAction = System.Windows.Forms.MergeAction.Insert;
        this.tsmPartialSetupCopy.MergeIndex = 5;
        this.tsmPartialSetupCopy.Name = "tsmPartialSetupCopy";
        resources.ApplyResources(this.tsmPartialSetupCopy, "tsmPartialSetupCopy");
        this.tsmPartialSetupCopy.Click += new System.EventHandler(this.tsmCopyDataSetup_Click);
        // 
        // tsmComparePartialDataSetup
        // 
        this.tsmComparePartialDataSetup.MergeAction = System.Windows.Forms.MergeAction.Insert;
        this.tsmComparePartialDataSetup.MergeIndex = 6;
        this.tsmComparePartialDataSetup.Name = "tsmComparePartialDataSetup";
        resources.ApplyResources(this.tsmComparePartialDataSetup, "tsmComparePartialDataSetup");
        this.tsmComparePartialDataSetup.Click += new System.EventHandler(this.tsmCompareDataSetup_Click);
        // 
        // tsmPartialSetupSeparator1
        // 
        this.tsmPartialSetupSeparator1.MergeAction = System.Windows.Forms.MergeAction.Insert;
        this.tsmPartialSetupSeparator1.MergeIndex = 7;
        this.tsmPartialSetupSeparator1.Name = "tsmPartialSetupSeparator1";
        resources.ApplyResources(this.tsmPartialSetupSeparator1, "tsmPartialSetupSeparator1");
        // 
        // cmnFirmware
        // 
        this.cmnFirmware.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.tsmFirmwareCreateDevice,
                this.toolStripSeparator4});
        this.cmnFirmware.Name = "cmnFirmware";
        resources.ApplyResources(this.cmnFirmware, "cmnFirmware");
        // 
        // tsmFirmwareCreateDevice
        // 
        this.tsmFirmwareCreateDevice.MergeAction = System.Windows.Forms.MergeAction.Insert;
        this.tsmFirmwareCreateDevice.MergeIndex = 0;
        this.tsmFirmwareCreateDevice.Name = "tsmFirmwareCreateDevice";
        resources.ApplyResources(this.tsmFirmwareCreateDevice, "tsmFirmwareCreateDevice");
        this.tsmFirmwareCreateDevice.Click += new System.EventHandler(this.tsmFirmwareCreateDevice_Click);
        // 
        // toolStripSeparator4
        // 
        this.toolStripSeparator4.MergeAction = System.Windows.Forms.MergeAction.Insert;
        this.toolStripSeparator4.MergeIndex = 1;
        this.toolStripSeparator4.Name = "toolStripSeparator4";
        resources.ApplyResources(this.toolStripSeparator4, "toolStripSeparator4");
        // 
        // cmnContextMenu
        // 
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
        resources.ApplyResources(this.cmnContextMenu, "cmnContextMenu");
        this.cmnContextMenu.Closed += new System.Windows.Forms.ToolStripDropDownClosedEventHandler(this.cmnContextMenu_Closed);
        this.cmnContextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.cmnContextMenu_Opening);
        // 
        // mnuExport
        // 
        this.mnuExport.Name = "mnuExport";
        resources.ApplyResources(this.mnuExport, "mnuExport");
        this.mnuExport.Click += new System.EventHandler(this.mnuExport_Click);
        // 
        // mnuImport
        // 
        this.mnuImport.Name = "mnuImport";
        resources.ApplyResources(this.mnuImport, "mnuImport");
        this.mnuImport.Click += new System.EventHandler(this.mnuImport_Click);
        // 
        // mnuClipboardSeparator
        // 
        this.mnuClipboardSeparator.Name = "mnuClipboardSeparator";
        resources.ApplyResources(this.mnuClipboardSeparator, "mnuClipboardSeparator");
        // 
        // mnuCopy
        // 
        this.mnuCopy.Name = "mnuCopy";
        resources.ApplyResources(this.mnuCopy, "mnuCopy");
        this.mnuCopy.Click += new System.EventHandler(this.mnuCopy_Click);
        // 
        // mnuPaste
        // 
        this.mnuPaste.Name = "mnuPaste";
        resources.ApplyResources(this.mnuPaste, "mnuPaste");
        this.mnuPaste.Click += new System.EventHandler(this.mnuPaste_Click);
        // 
        // mnuDelete
        // 
        this.mnuDelete.Name = "mnuDelete";
        resources.ApplyResources(this.mnuDelete, "mnuDelete");
        this.mnuDelete.Click += new System.EventHandler(this.mnuDelete_Click);
        // 
        // tsmRenameSeparator
        // 
        this.tsmRenameSeparator.Name = "tsmRenameSeparator";
        resources.ApplyResources(this.tsmRenameSeparator, "tsmRenameSeparator");
        // 
        // tsmRename
        // 
        this.tsmRename.Name = "tsmRename";
        resources.ApplyResources(this.tsmRename, "tsmRename");
        this.tsmRename.Click += new System.EventHandler(this.tsmRename_Click);
        // 
        // cmnDisplays
        // 
        this.cmnDisplays.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.mnuDisplaysNewDisplay});
        this.cmnDisplays.Name = "cmnDisplays";
        resources.ApplyResources(this.cmnDisplays, "cmnDisplays");
        // 
        // mnuDisplaysNewDisplay
        // 
        this.mnuDisplaysNewDisplay.MergeAction = System.Windows.Forms.MergeAction.Insert;
        this.mnuDisplaysNewDisplay.MergeIndex = 0;
        this.mnuDisplaysNewDisplay.Name = "mnuDisplaysNewDisplay";
        resources.ApplyResources(this.mnuDisplaysNewDisplay, "mnuDisplaysNewDisplay");
        this.mnuDisplaysNewDisplay.Click += new System.EventHandler(this.mnuDisplaysNewDisplay_Click);
        // 
        // cmnDisplay
        // 
        this.cmnDisplay.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.mnuDisplayOpen,
                this.toolStripSeparator3,
                this.mnuWriteConfigurationSeparator,
                this.mnuWriteConfiguation});
        this.cmnDisplay.Name = "cmnDisplay";
        resources.ApplyResources(this.cmnDisplay, "cmnDisplay");
        // 
        // mnuDisplayOpen
        // 
        resources.ApplyResources(this.mnuDisplayOpen, "mnuDisplayOpen");
        this.mnuDisplayOpen.MergeAction = System.Windows.Forms.MergeAction.Insert;
        this.mnuDisplayOpen.MergeIndex = 0;
        this.mnuDisplayOpen.Name = "mnuDisplayOpen";
        this.mnuDisplayOpen.Click += new System.EventHandler(this.mnuDisplayOpen_Click);
        // 
        // toolStripSeparator3
        // 
        this.toolStripSeparator3.MergeAction = System.Windows.Forms.MergeAction.Insert;
        this.toolStripSeparator3.MergeIndex = 1;
        this.toolStripSeparator3.Name = "toolStripSeparator3";
        resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
        // 
        // mnuWriteConfigurationSeparator
        // 
        this.mnuWriteConfigurationSeparator.Name = "mnuWriteConfigurationSeparator";
        resources.ApplyResources(this.mnuWriteConfigurationSeparator, "mnuWriteConfigurationSeparator");
        // 
        // mnuWriteConfiguation
        // 
        this.mnuWriteConfiguation.Name = "mnuWriteConfiguation";
        resources.ApplyResources(this.mnuWriteConfiguation, "mnuWriteConfiguation");
        // 
        // tvwOverview
        // 
        this.tvwOverview.AllowDrop = true;
        this.tvwOverview.ContextMenuesActive = true;
        resources.ApplyResources(this.tvwOverview, "tvwOverview");
        this.tvwOverview.LabelEdit = true;
        this.tvwOverview.Name = "tvwOverview";
        this.tvwOverview.Project = null;
        this.tvwOverview.BeforeLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.tvwOverview_BeforeLabelEdit);
        this.tvwOverview.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.tvwOverview_AfterLabelEdit);
        this.tvwOverview.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.tvwProjects_ItemDrag);
        this.tvwOverview.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvwProjects_AfterSelect);
        this.tvwOverview.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.tvwProjects_NodeMouseClick);
        this.tvwOverview.MouseDown += new System.Windows.Forms.MouseEventHandler(this.tvwOverview_MouseDown);
        this.tvwOverview.NodeMouseDoubleClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.tvwOverview_NodeMouseDoubleClick);
        this.tvwOverview.DragDrop += new System.Windows.Forms.DragEventHandler(this.tvwProjects_DragDrop);
        this.tvwOverview.DragOver += new System.Windows.Forms.DragEventHandler(this.tvwProjects_DragOver);
        this.tvwOverview.DoubleClick += new System.EventHandler(this.tvwOverview_DoubleClick);
        this.tvwOverview.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tvwOverview_KeyDown);
        // 
        // ProjectDockControl
        // 
        resources.ApplyResources(this, "$this");
        this.BackColor = System.Drawing.SystemColors.Control;
        this.ContextMenuStrip = this.cmnContextMenu;
        this.Controls.Add(this.tvwOverview);
        this.DockLocation = TD.SandDock.ContainerDockLocation.Top;
        this.Guid = new System.Guid("082ca124-9406-4d53-83bd-23116d61b295");
        this.Name = "ProjectDockControl";
        this.cmnProject.ResumeLayout(false);
        this.cmnDeviceClass.ResumeLayout(false);
        this.cmnDeviceInstance.ResumeLayout(false);
        this.cmnCompleteSetup.ResumeLayout(false);
        this.cmnPartialDataSetup.ResumeLayout(false);
        this.cmnFirmware.ResumeLayout(false);
        this.cmnContextMenu.ResumeLayout(false);
        this.cmnDisplays.ResumeLayout(false);
        this.cmnDisplay.ResumeLayout(false);
        this.ResumeLayout(false);

        }

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ToolStripMenuItem tsmAddDeviceClass;
        private System.Windows.Forms.ToolStripMenuItem tsmAddFirmware;
        public System.Windows.Forms.ContextMenuStrip cmnDeviceClass;
        private System.Windows.Forms.ContextMenuStrip cmnDeviceInstance;
        private System.Windows.Forms.ContextMenuStrip cmnCompleteSetup;
        private System.Windows.Forms.ToolStripMenuItem tsmCreatePartialSetup;
        private System.Windows.Forms.ToolStripMenuItem tsmShowCompleteSetup;
        private System.Windows.Forms.ContextMenuStrip cmnPartialDataSetup;
        private System.Windows.Forms.ToolStripMenuItem tsmShowPartialDataSetup;
        private System.Windows.Forms.ImageList imlProjectTree;
        private System.Windows.Forms.ToolStripMenuItem tsmEditPartialDataSetup;
        private System.Windows.Forms.ToolStripMenuItem tsmEditCompleteSetup;
        private System.Windows.Forms.ToolStripMenuItem tsmCopyCompleteSetup;
        public System.Windows.Forms.ToolStripMenuItem tsmDeviceInstanceActivate;
        private System.Windows.Forms.ContextMenuStrip cmnFirmware;
        private System.Windows.Forms.ToolStripMenuItem tsmCompleteSetupCreateInstance;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem7;
        /// <summary>
        /// The panel's own ContextMenuStrip and the target of every merge; its Tag holds the node
        /// the menus act on.
        /// </summary>
        private System.Windows.Forms.ContextMenuStrip cmnContextMenu;
        private System.Windows.Forms.ToolStripMenuItem mnuCopy;
        private System.Windows.Forms.ToolStripMenuItem mnuPaste;
        private System.Windows.Forms.ToolStripMenuItem mnuDelete;
        private System.Windows.Forms.ContextMenuStrip cmnProject;
        private System.Windows.Forms.ToolStripMenuItem tsmDeviceInstanceChangeFirmware;
        private System.Windows.Forms.ToolStripMenuItem tsmFirmwareCreateDevice;
        private System.Windows.Forms.ToolStripSeparator tsmRenameSeparator;
        private System.Windows.Forms.ToolStripMenuItem tsmRename;
        /// <summary>
        /// The project tree; the designer enables drag-and-drop and label editing on it and starts
        /// it with no project.
        /// </summary>
        private ProjectTreeControl tvwOverview;
        private System.Windows.Forms.ToolStripMenuItem tsmAddDeviceClassFromRepository;
        private System.Windows.Forms.ToolStripMenuItem tsmApplyPartialDataSetup;
        private System.Windows.Forms.ToolStripMenuItem tsmCompareCompleteSetup;
        private System.Windows.Forms.ToolStripMenuItem tsmShowDiffPartialDataSetup;
        private System.Windows.Forms.ToolStripSeparator tsmPartialSetupSeparator1;
        private System.Windows.Forms.ToolStripMenuItem tsmComparePartialDataSetup;
        private System.Windows.Forms.ToolStripMenuItem tsmPartialSetupCopy;
        private System.Windows.Forms.ToolStripMenuItem mnuExport;
        private System.Windows.Forms.ToolStripMenuItem mnuImport;
        private System.Windows.Forms.ToolStripSeparator mnuClipboardSeparator;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripSeparator tsmPartialSetupSeparator2;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ContextMenuStrip cmnDisplays;
        private System.Windows.Forms.ToolStripMenuItem mnuDisplaysNewDisplay;
        private System.Windows.Forms.ContextMenuStrip cmnDisplay;
        private System.Windows.Forms.ToolStripMenuItem mnuDisplayOpen;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripSeparator mnuWriteConfigurationSeparator;
        private System.Windows.Forms.ToolStripMenuItem mnuWriteConfiguation;

        #endregion
    }
}
