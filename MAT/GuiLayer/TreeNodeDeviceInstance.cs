/*
 * Shows a DeviceInstance with fixed children for its device class, firmware and full data setup,
 * plus a category node that holds one reference per partial setup and is attached only while it
 * has entries. CreateObject picks the display subclass for DisplayDeviceInstance items, sets the
 * active-device flag before Initialize, and bolds items that have a DataProvider. Property changes
 * retarget the fixed children, and PartialSetups list events add or remove partial references.
 * Dropped firmware, full setups and partial setups become commands on the item; any other drop
 * falls back to the base paste loop.
 */
using System;
using System.Collections.Generic;
using MAT.Document;
using Common;
using System.ComponentModel;
using System.Windows.Forms;
using Common.Framework;
using System.Drawing;

using App.Properties;
using static MAT.MATPlugin;

namespace MAT.GuiLayer
{
    public class TreeNodeDeviceInstance : TreeNodeGeneric<DeviceInstance>
    {
        public static TreeNodeDeviceInstance CreateObject(DeviceInstance item, TreeView treeView, bool activeDevice)
        {
            TreeNodeDeviceInstance result = null;

            // A DisplayDeviceInstance gets the subclass node, which adds a display child; every
            // other item gets a plain TreeNodeDeviceInstance.
            if (item is DisplayDeviceInstance)
            {
                result = new TreeNodeDisplayDeviceInstance();
            }

            if (result == null)
            {
                result = new TreeNodeDeviceInstance();
            }

            // This is set before Initialize because Initialize calls OnInitialize, which reads the
            // flag to decide whether to subscribe to BeforePaste.
            result.IsActiveDeviceNode = activeDevice;
            result.ImageIndex = 2;
            result.SelectedImageIndex = 2;

            if (item.DataProvider != null)
            {
                result.NodeFont = new Font(treeView.Font, FontStyle.Bold);
            }
            return (TreeNodeDeviceInstance)Initialize(result, item);
        }

        public static TreeNodeDeviceInstance CreateObject(DeviceInstance item, TreeView treeView)
        {
            return CreateObject(item, treeView, false);
        }

        private TreeNode mCategoryPartSetups = new TreeNode(Resources.strTreeNodePartialSetups);
        /// <summary>
        /// The fixed children are created once per node with no item; RefreshNode and
        /// PropertyChangedHandler later point them at the item's current objects.
        /// </summary>
        private TreeNodeDeviceClassReference mDeviceClassNode = (TreeNodeDeviceClassReference)TreeNodeDeviceClassReference.CreateObject(null);
        private TreeNodeFirmwareReference mFirmwareNode = (TreeNodeFirmwareReference)TreeNodeFirmwareReference.CreateObject(null);
        private TreeNodeFullDataSetupReference mFullDataSetupNode = (TreeNodeFullDataSetupReference)TreeNodeFullDataSetupReference.CreateObject(null);
        /// <summary>
        /// The value must stay the same between OnInitialize and Dispose, because both use it to
        /// decide whether the BeforePaste handler is added or removed.
        /// </summary>
        private bool IsActiveDeviceNode = false;
        
        public override bool UserCanRename
        {
            get
            {
                return !IsActiveDeviceNode;
            }
        }


        #region Overrides

        public override void OnInitialize()
        {
            base.OnInitialize();

            mDeviceClassNode.ImageIndex = 1;
            mDeviceClassNode.SelectedImageIndex = 1;
            mFirmwareNode.ImageIndex = 3;
            mFirmwareNode.SelectedImageIndex = 3;
            mFullDataSetupNode.ImageIndex = 4;
            mFullDataSetupNode.SelectedImageIndex = 4;
            mCategoryPartSetups.ImageIndex = 6;
            mCategoryPartSetups.SelectedImageIndex = 6;
            // Only a node that is not the active device intercepts pastes on the item; the loop
            // points any partial references already in the category at the item's current full
            // setup.
            if (!IsActiveDeviceNode)
            {
                mItem.BeforePaste += new EventHandler<PasteEventArgs>(mItem_BeforePaste);
                foreach (TreeNodePartialDataSetupReference partNode in mCategoryPartSetups.Nodes)
                {
                    partNode.DeviceSetup = mItem.DataSetup;
                }
            }
        }

        public override void Dispose()
        {
            if (!IsActiveDeviceNode)
            {
                mItem.BeforePaste -= new EventHandler<PasteEventArgs>(mItem_BeforePaste);
            }
            if (mCategoryPartSetups != null)
            {
                // The category is a plain TreeNode, so the base Dispose, which disposes only
                // TreeNodeBaseClass children, would skip the partial references inside it;
                // ClearNodes disposes them here.
                ClearNodes(mCategoryPartSetups.Nodes);
            }
            base.Dispose();
        }
        void mItem_BeforePaste(object sender, PasteEventArgs e)
        {
            // A pasted full setup is given the item's firmware as its parent, and its contents are
            // passed to CopyFrom with the item's own setup as the target; Cancel is set once the
            // node has handled the object itself.
            if (e.PasteObject is FullDataSetup)
            {
                (e.PasteObject as FullDataSetup).Parent = Item.Firmware;
                CopyFrom(e.PasteObject as DataSetup);
                e.Cancel = true;
            }
            if (e.PasteObject is PartialDataSetup)
            {
                LinkPartialDataSetup(e.PasteObject as PartialDataSetup);
                e.Cancel = true;
            }
        }

        #region Events

        protected override void RegisterEvents()
        {
            base.RegisterEvents();

            mItem.PartialSetups.ItemAdded += new EventHandler<SmartListEventArgs>(PartialSetups_ItemChanged);
            mItem.PartialSetups.ItemRemoved += new EventHandler<SmartListEventArgs>(PartialSetups_ItemChanged);
        }

        protected override void UnregisterEvents()
        {
            mItem.PartialSetups.ItemAdded -= new EventHandler<SmartListEventArgs>(PartialSetups_ItemChanged);
            mItem.PartialSetups.ItemRemoved -= new EventHandler<SmartListEventArgs>(PartialSetups_ItemChanged);
            base.UnregisterEvents();
        }

        #endregion

        public override void BeforeLabelEdit(NodeLabelEditEventArgs e)
        {
            e.CancelEdit = !UserCanRename;
        }

        public override void AfterLabelEdit(NodeLabelEditEventArgs e)
        {
            // A name already used by another device instance in the project is refused: a warning
            // is shown and editing restarts so the user can type a different name.
            if (mItem.Project.DeviceInstances.Find("Name", e.Label) != null)
            {
                MessageBox.Show(Resources.strMsgDuplicatedName, Resources.strMsgDuplicatedNameCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                e.CancelEdit = true;
                BeginEdit();
                return;
            }
            base.AfterLabelEdit(e);
        }

        protected override void PropertyChangedHandler(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // Each fixed child follows the matching item property; setting a child's Item
                // moves its event subscription and rebuilds it.
                case "DeviceClass":
                    mDeviceClassNode.Item = mItem.DeviceClass;
                    break;
                case "Firmware":
                    mFirmwareNode.Item = mItem.Firmware;
                    break;
                case "DataSetup":
                    mFullDataSetupNode.Item = mItem.DataSetup;
                    break;
                case "DataProvider":
                    // Bold is applied only while a data provider is set and the node is in a tree,
                    // because the font is derived from the tree's font; otherwise NodeFont is
                    // reset to null so the tree's font is used.
                    if (mItem.DataProvider != null && this.TreeView != null)
                    {
                        NodeFont = new Font(TreeView.Font, FontStyle.Bold);
                        Text = Text;
                    }
                    else
                    {
                        NodeFont = null;
                    }
                    break;
            }
            // The base handler still runs, so a "Name" change updates the label and posts a
            // re-sort.
            base.PropertyChangedHandler(sender, e);
        }
        #endregion

        #region Drag & Drop
        private void OnFirmwareChange(Firmware firmware)
        {
            DeviceInstanceCommands.SetFirmware(mItem, firmware);
        }
        private void CopyFrom(DataSetup dataSetup)
        {
            DataSetupCommands.ReplaceTo(dataSetup, mItem.DataSetup);
        }

        private void LinkPartialDataSetup(PartialDataSetup partialSetup)
        {
            bool result = false;

            // A partial setup made for another device class or firmware name first goes through a
            // conversion dialog that works on a clone, with the item's full setup as the source.
            // For example, a partial for firmware "A" dropped on an instance running "B" opens the
            // dialog.
            if (mItem.DeviceClass.Name != partialSetup.DeviceClassName ||
                mItem.Firmware.Name != partialSetup.FirmwareName)
            {
                #region dialog for dataset conversion
                // create a dialog to convert partials to the new firmware
                CreatePartialSetupDialog dlgCreatePartial = new CreatePartialSetupDialog();

                dlgCreatePartial.SourceDataSetup = mItem.DataSetup;
                dlgCreatePartial.DestDataSetup = partialSetup.Clone() as PartialDataSetup;
                // If both dialogs are confirmed, a renamed clone of the converted setup is added
                // to the firmware's partial list and becomes the object to link. Cancelling the
                // name dialog leaves result false, so nothing is linked. Cancelling the conversion
                // dialog sets result true, so the original partial is linked unconverted.
                if (dlgCreatePartial.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    using (NameChangeDialog dlgName = new NameChangeDialog()
                    {
                        NewName = partialSetup.Name
                    })
                    {
                        if (dlgName.ShowDialog() == DialogResult.OK)
                        {
                            result = true;
                            partialSetup = dlgCreatePartial.DestDataSetup.Clone() as PartialDataSetup;
                            partialSetup.Name = dlgName.NewName;
                            mItem.Firmware.PartialSetups.Add(partialSetup);
                        }
                    }
                }
                else
                {
                    result = true;
                }
                dlgCreatePartial.Dispose();
                #endregion
            }
            else
            {
                result = true;
            }
            // The Contains check keeps a partial that is already linked from being added again.
            if (result && !mItem.PartialSetups.Contains(partialSetup))
            {
                mItem.PartialSetups.Add(partialSetup);
            }
        }

        public override void DoDrop(IDataObject dataObject, ClipboardData clipboardData)
        {
            // Only the first matching type is handled, tested in the order firmware, full setup,
            // partial setup.
            if (dataObject.GetDataPresent(typeof(Firmware)))
            {
                OnFirmwareChange((Firmware)dataObject.GetData(typeof(Firmware)));
            }
            else if (dataObject.GetDataPresent(typeof(FullDataSetup)))
            {
                CopyFrom(dataObject.GetData(typeof(FullDataSetup)) as DataSetup);
            }
            else if (dataObject.GetDataPresent(typeof(PartialDataSetup)))
            {
                LinkPartialDataSetup((PartialDataSetup)dataObject.GetData(typeof(PartialDataSetup)));
            }
            else
            {
                base.DoDrop(dataObject, clipboardData);
            }
        }

        public override void OnDragOver(DragEventArgs e, ClipboardData clipboardData)
        {

            // A full setup other than the item's own allows Copy; dragging the item's own setup
            // leaves the effect unchanged.
            if (e.Data.GetDataPresent(typeof(FullDataSetup)))
            {
                FullDataSetup dataSetup = (FullDataSetup)e.Data.GetData(typeof(FullDataSetup));
                if (dataSetup != mItem.DataSetup)
                {
                    e.Effect = DragDropEffects.Copy;
                }
            }
            else if (e.Data.GetDataPresent(typeof(Firmware)))
            {
                Firmware f = (Firmware)e.Data.GetData(typeof(Firmware));

                // Firmware may be linked only if its device class name matches and its name
                // differs from the current firmware. For example, an instance on firmware "A" of
                // class "X" accepts firmware "B" of "X", but not "A", and not firmware of class
                // "Y".
                if (f != null && mItem.Firmware != null &&
                    mItem.Firmware.DeviceClass.Name == f.DeviceClassName &&
                    mItem.Firmware.Name != f.Name)
                {
                    e.Effect = DragDropEffects.Link;
                }
                else
                {
                    e.Effect = DragDropEffects.None;
                }
            }
            else if (e.Data.GetDataPresent(typeof(PartialDataSetup)))
            {
                // Every partial setup is accepted while dragging; a class or firmware mismatch is
                // handled on drop by the conversion dialog.
                e.Effect = DragDropEffects.Link;
            }
            else
            {
                base.OnDragOver(e, clipboardData);
            }
        }
        #endregion

        #region protected functions

        protected override void RefreshNode()
        {
            // Only a node that has no children yet is expanded, so later refreshes leave the
            // user's collapsed state alone.
            bool expand = (Nodes.Count == 0);
            base.RefreshNode();

            mDeviceClassNode.Item = mItem.DeviceClass;
            mFirmwareNode.Item = mItem.Firmware;
            mFullDataSetupNode.Item = mItem.DataSetup;

            // The base refresh disposed the previous children, including these fixed nodes, so
            // their Item is assigned again to re-register events before they are re-added in a
            // fixed order.
            Nodes.Add(mDeviceClassNode);
            Nodes.Add(mFirmwareNode);
            Nodes.Add(mFullDataSetupNode);

            mCategoryPartSetups.Nodes.Clear();

            foreach (PartialDataSetup ds in mItem.PartialSetups)
            {
                TreeNodePartialDataSetupReference node = (TreeNodePartialDataSetupReference)TreeNodePartialDataSetupReference.CreateObject(ds);
                node.DeviceSetup = mItem.DataSetup;
                mCategoryPartSetups.Nodes.Add(node);
            }
            // TreeView is null while the category is detached, so it is attached only once and
            // only when it has entries.
            if (mCategoryPartSetups.TreeView == null && mCategoryPartSetups.Nodes.Count > 0)
            {
                Nodes.Add(mCategoryPartSetups);
            }
            if (expand)
            {
                Expand();
            }
        }
        #endregion
        #region public functions

        #region Hooked properties

        public override ContextMenuStrip ContextMenuStrip
        {
            get
            {
                // The Activate item's check mark is updated on every menu request, and it is
                // checked only when the item's data provider is the plug-in's current one.
                ProjectDockControl.tsmDeviceInstanceActivate.Checked = mItem.DataProvider != null && PlugIn.CurrentDataProvider != null && PlugIn.CurrentDataProvider.IDataProvider == mItem.DataProvider;
                if (ContextMenuesActive)
                {
                    return ProjectDockControl.DeviceInstanceMenuStrip;
                }
                return null;
            }
            set { }
        }
        #endregion

        #region Events

        private void PartialSetups_ItemChanged(object sender, SmartListEventArgs e)
        {
            PartialDataSetup partial = e.Item as PartialDataSetup;

            switch (e.Action)
            {
                case SmartListAction.Add:
                    // A new reference points at the item's full setup, and the category is
                    // attached when it receives its first entry.
                    TreeNodePartialDataSetupReference node = (TreeNodePartialDataSetupReference)TreeNodePartialDataSetupReference.CreateObject(partial);
                    node.DeviceSetup = mItem.DataSetup;
                    mCategoryPartSetups.Nodes.Add(node);
                    if (mCategoryPartSetups.TreeView == null)
                    {
                        Nodes.Add(mCategoryPartSetups);
                    }
                    break;
                case SmartListAction.Remove:
                    // Only the category's subtree is searched, and a partial that is not found is
                    // ignored; the category is detached once it becomes empty.
                    TreeNodeBaseClass del = FindDataObjectNode(mCategoryPartSetups, e.Item);
                    if (del != null)
                    {
                        del.Dispose();
                    }
                    if (mCategoryPartSetups.TreeView != null && mCategoryPartSetups.Nodes.Count == 0)
                    {
                        Nodes.Remove(mCategoryPartSetups);
                    }
                    break;
            }
        }

        #endregion
        #endregion
    }
}
