/*
 * Builds the tree node for a Firmware and its data setups. CreateObject picks the DisplayFirmware
 * subclass when needed and marks the node red when its A2L file has no project. Two folder nodes,
 * for full and partial setups, are created on the first refresh. They are filled from the
 * firmware's lists and attached only when a list has entries. Later add and remove events on those
 * lists go to Handle_ItemChanged, which adds or disposes child nodes, shows or hides a folder as
 * its first child arrives or its last leaves, and then sorts. Dragging is refused for firmware
 * under a device instance, drops are ignored, and folder captions follow culture changes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using MAT.Document;
using System.Windows.Forms;
using System.Collections;
using Common;
using Common.Framework;
using Common.Framework.Localisation;

namespace MAT.GuiLayer
{
    public class TreeNodeFirmware : TreeNodeGeneric<Firmware>, IComparer, ILocalizable
    {
        /// <summary>
        /// Both folders may exist while detached from the tree, which is why Dispose releases them
        /// explicitly.
        /// </summary>
        TreeNodeFullDataSetupFolder mCategoryFullSetups;
        TreeNodePartialDataSetupFolder mCategoryPartSetups;

        /// <summary>
        /// Lets Handle_ItemChanged build the right child node type for each list without knowing
        /// that type.
        /// </summary>
        protected delegate TreeNode CreateTreeNodeDelegate(object item);

        #region static functions
        /// <summary>
        /// create new tree node and initialize with the specified datobject
        /// </summary>
        /// <param name="item">dataobject</param>
        /// <returns>initialized tree node</returns>
        public static TreeNodeGeneric<Firmware> CreateObject(Firmware item)
        {
            TreeNodeFirmware node;

            // TreeNodeDisplayFirmware adds the Displays folder. All other firmware gets the plain
            // node.
            if (item is DisplayFirmware)
            {
                node = new TreeNodeDisplayFirmware();
            }
            else
            {
                node = new TreeNodeFirmware();
            }
            
            node.ImageIndex = 3;
            node.SelectedImageIndex = 3;
            // Red marks an A2L file that is set but belongs to no project. The same rule is
            // applied again when the A2LFile property changes.
            if (item.A2LFile != null && item.A2LFile.Project == null)
            {
                node.ForeColor = Color.Red;
            }                                                                           

            return TreeNodeGeneric<Firmware>.Initialize(node, item);
        }
        #endregion 

        #region Events
        protected override void RegisterEvents()
        {
            base.RegisterEvents();

            // Both Added and Removed share one handler per list. The handler tells them apart
            // through e.Action.
            mItem.FullSetups.ItemAdded += new EventHandler<SmartListEventArgs>(FullSetups_ItemChanged);
            mItem.FullSetups.ItemRemoved += new EventHandler<SmartListEventArgs>(FullSetups_ItemChanged);

            mItem.PartialSetups.ItemAdded += new EventHandler<SmartListEventArgs>(PartialSetups_ItemChanged);
            mItem.PartialSetups.ItemRemoved += new EventHandler<SmartListEventArgs>(PartialSetups_ItemChanged);
        }

        /// <summary>
        /// release event hanlder
        /// </summary>
        protected override void UnregisterEvents()
        {

            mItem.FullSetups.ItemAdded -= new EventHandler<SmartListEventArgs>(FullSetups_ItemChanged);
            mItem.FullSetups.ItemRemoved -= new EventHandler<SmartListEventArgs>(FullSetups_ItemChanged);

            mItem.PartialSetups.ItemAdded -= new EventHandler<SmartListEventArgs>(PartialSetups_ItemChanged);
            mItem.PartialSetups.ItemRemoved -= new EventHandler<SmartListEventArgs>(PartialSetups_ItemChanged);

            base.UnregisterEvents();
        }

        /// <summary>
        /// Property changes handled 
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">event args with property name</param>
        protected override void PropertyChangedHandler(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "A2LFile": 
                    // Without a tree view there is no default colour to fall back to, so black is
                    // used instead.
                    if (TreeView != null)
                    {
                        ForeColor = (mItem.A2LFile != null && mItem.A2LFile.Project == null) ? Color.Red : TreeView.ForeColor;
                    }
                    else
                    {
                        ForeColor = Color.Black;
                    }
                    break;
                default: 
                    base.PropertyChangedHandler(sender, e);
                    break;
            }
        }

        /// <summary>
        /// Creates the nodes for displays and so on.
        /// </summary>
        protected override void RefreshNode()
        {
            // Having no children before the refresh means this is the first fill. Only then is the
            // node expanded, so later refreshes keep whatever expanded state the user left.
            bool shouldExpand = Nodes.Count == 0;

            base.RefreshNode();

            // check default setup
            if (mCategoryFullSetups == null)
            {
                mCategoryFullSetups = TreeNodeFullDataSetupFolder.CreateObject(mItem) as TreeNodeFullDataSetupFolder;
                mCategoryFullSetups.Text = App.Properties.Resources.strDefault_CompleteSetupCaption;
            }

            // For an empty list, the folder's children are not cleared and the folder is not added
            // here.
            if (mItem.FullSetups.Count > 0)
            {
                TreeNodeBaseClass.ClearNodes(mCategoryFullSetups.Nodes);

                foreach (FullDataSetup fullSetup in mItem.FullSetups)
                {

                    mCategoryFullSetups.Nodes.Add(TreeNodeFullDataSetup.CreateObject(fullSetup));
                }
                Nodes.Add(mCategoryFullSetups);
            }


            // check default setup
            if (mCategoryPartSetups == null)
            {
                mCategoryPartSetups = TreeNodePartialDataSetupFolder.CreateObject(mItem) as TreeNodePartialDataSetupFolder;
                mCategoryPartSetups.Text = App.Properties.Resources.strDefault_PartialSetupCaption;
            }

            if (mItem.PartialSetups.Count > 0)
            {
                TreeNodeBaseClass.ClearNodes(mCategoryPartSetups.Nodes);

                foreach (PartialDataSetup partialSetup in mItem.PartialSetups)
                {

                    mCategoryPartSetups.Nodes.Add(TreeNodePartialDataSetup.CreateObject(partialSetup));
                }
                Nodes.Add(mCategoryPartSetups);
            }

            // For example, a node with no children before the refresh expands once at the end. A
            // node that already had children does not.
            if (shouldExpand)
            {
                Expand();
            }
        }
        /// <summary>
        /// Keeps a folder node in step with one list change. With bShowNodeAlways false, the folder
        /// is attached to this node only when it gets its first child and detached when it has none
        /// left. Sorting follows every action.
        /// </summary>
        protected void Handle_ItemChanged(
            TreeNodeBaseClass treeNode, 
            SmartListEventArgs e,
            CreateTreeNodeDelegate createTreeNode, 
            bool bShowNodeAlways)
        {
            switch (e.Action)
            {
                case SmartListAction.Add:
                    // The new child is built by the caller's delegate, and the folder is expanded
                    // so the new item is visible.
                    treeNode.Nodes.Add(createTreeNode(e.Item));

                    treeNode.Expand();
                    if (!bShowNodeAlways)
                    {
                        // For example, a folder with 0 children receives one add, the count
                        // becomes 1, and the folder is attached to this node and this node is
                        // expanded. A second add leaves the folder where it is.
                        if (treeNode.Nodes.Count == 1)
                        {
                            Nodes.Add(treeNode);
                            Expand();
                        }
                    }
                    break;

                case SmartListAction.Remove:

                    // Finds the child whose data object is the removed item. If none is found,
                    // nothing is disposed.
                    TreeNodeBaseClass foundNode = TreeNodeBaseClass.FindDataObjectNode(treeNode, e.Item);
                    if (foundNode != null)
                    {
                        foundNode.Dispose();
                    }

                    if (!bShowNodeAlways)
                    {
                        // Checked after the found node is disposed. For example, removing the only
                        // setup takes the count from 1 to 0 and the folder is taken off this node.
                        if (treeNode.Nodes.Count == 0)
                        {
                            Nodes.Remove(treeNode);
                        }
                    }
                    break;
            }
            // Runs for both actions, and also for any other action, which otherwise changes
            // nothing.
            Sort(treeNode);
        }

        private void PartialSetups_ItemChanged(object sender, SmartListEventArgs e)
        {
            // False hides the partial setups folder whenever its list becomes empty. The full
            // setups handler below works the same way.
            Handle_ItemChanged(mCategoryPartSetups, e, (item) => { return TreeNodePartialDataSetup.CreateObject(item as PartialDataSetup);}, false);
        }

        private void FullSetups_ItemChanged(object sender, SmartListEventArgs e)
        {
            Handle_ItemChanged(mCategoryFullSetups, e, (item) => { return TreeNodeFullDataSetup.CreateObject(item as FullDataSetup);}, false);
        }
        #endregion

        #region Overrides
        /// <summary>
        /// The setup folders are disposed also while they are not shown
        /// </summary>
        public override void Dispose()
        {
            // The folders are owned by this node even while not attached to it, so they are
            // disposed here before the base.
            if (mCategoryFullSetups != null)
            {
                mCategoryFullSetups.Dispose();
            }
            if (mCategoryPartSetups != null)
            {
                mCategoryPartSetups.Dispose();
            }
            base.Dispose();
        }
        public override bool DoDrag(ClipboardData data, ref DragDropEffects allowedEffect)
        {
            // A firmware whose parent is a DeviceInstance is a referenced firmware, and dragging
            // it is refused.
            if (mItem.Parent is DeviceInstance)
            {
                allowedEffect = DragDropEffects.None;
            }
            // A firmware is not copied: it is dragged onto a device instance to become its firmware
            base.DoDrag(data, ref allowedEffect);
            // The result is true only if allowedEffect is still something other than None after
            // the base call.
            return allowedEffect != DragDropEffects.None;
        }
        /// <summary>
        /// Drops onto a firmware node are ignored. The subclass inherits this behaviour.
        /// </summary>
        public override void DoDrop(IDataObject dataObject, ClipboardData clipboardData)
        {
        }
        public override void OnDragOver(DragEventArgs e, ClipboardData clipboardData)
        {
            // Always reports that nothing can be dropped here, which matches the empty DoDrop.
            e.Effect = DragDropEffects.None;
        }
        /// <summary>
        /// returns a handle to the associated context menu or null 
        /// if context menus are switched off for the tree node
        /// </summary>
        public override ContextMenuStrip ContextMenuStrip
        {
            get
            {
                if (ContextMenuesActive)
                {
                    return TreeNodeBaseClass.ProjectDockControl.FirmwareContextMenu;
                }
                return null;
            }
            set { }
        }
        #endregion

        /// <summary>
        /// Forwards to the protected virtual, so subclasses such as TreeNodeDisplayFirmware can
        /// extend the caption update.
        /// </summary>
        void ILocalizable.CultureChanged()
        {
            CultureChanged();
        }

        /// <summary>
        /// Only folders that already exist are renamed. A folder created later takes its caption
        /// from the current resources at that time.
        /// </summary>
        protected virtual void CultureChanged()
        {
            if (mCategoryFullSetups != null)
            {
                mCategoryFullSetups.Text = App.Properties.Resources.strDefault_CompleteSetupCaption;
            }
            if (mCategoryPartSetups != null)
            {
                mCategoryPartSetups.Text = App.Properties.Resources.strDefault_PartialSetupCaption;
            }
        }


    }
}
