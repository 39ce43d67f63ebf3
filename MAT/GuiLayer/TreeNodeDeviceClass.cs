/*
 * Shows a DeviceClass in the project tree with one child node per firmware in its FirmwareList,
 * and keeps those children in step with list events. RefreshNode, run from the base Item setter,
 * builds all the children, while the ItemAdded and ItemRemoved handlers add or dispose single
 * nodes, but only while the class's Parent is a Project. Dragging over this node leaves the effect
 * unchanged, and its context menu comes from the project dock control while menus are active.
 */
using System;
using MAT.Document;
using System.Windows.Forms;
using Common;

using App.Properties;
using Common.Framework;

namespace MAT.GuiLayer
{
    public class TreeNodeDeviceClass : TreeNodeGeneric<DeviceClass>
    {
        #region static functions
        public static TreeNodeGeneric<DeviceClass> CreateObject(DeviceClass item)
        {
            TreeNodeDeviceClass node = new TreeNodeDeviceClass();

            node.ImageIndex = 1;
            node.SelectedImageIndex = 1;

            node.Expand();
            // Initialize sets Item, which registers events and runs RefreshNode to fill the
            // firmware children, and then calls OnInitialize.
            return Initialize(node, item);
        }

        #endregion
        private void FirmwareList_ItemChanged(object sender, SmartListEventArgs e)
        {

            switch (e.Action)
            {
                case SmartListAction.Add:
                    if (mItem.Parent is Project)
                    {
                        Nodes.Add(TreeNodeFirmware.CreateObject(e.Item as Firmware));
                        Expand();
                    }
                    break;
                case SmartListAction.Remove:
                    if (mItem.Parent is Project)
                    {
                        // FindDataObjectNode searches every descendant, comparing DataObject by
                        // reference with the removed firmware.
                        FindDataObjectNode(e.Item).Dispose();
                    }
                    break;
            }
        }

        public override void OnDragOver(DragEventArgs e, ClipboardData clipboardData)
        {
        }
        #region Events

        protected override void RegisterEvents()
        {
            base.RegisterEvents();

            mItem.FirmwareList.ItemAdded += new EventHandler<SmartListEventArgs>(FirmwareList_ItemChanged);
            mItem.FirmwareList.ItemRemoved += new EventHandler<SmartListEventArgs>(FirmwareList_ItemChanged);
        }

        protected override void UnregisterEvents()
        {
            mItem.FirmwareList.ItemAdded -= new EventHandler<SmartListEventArgs>(FirmwareList_ItemChanged);
            mItem.FirmwareList.ItemRemoved -= new EventHandler<SmartListEventArgs>(FirmwareList_ItemChanged);
            base.UnregisterEvents();
        }

        #endregion
        protected override void RefreshNode()
        {
            base.RefreshNode();
            // fill in child nodes
            foreach (Firmware item in mItem.FirmwareList)
            {
                // The base refresh has already disposed and cleared the old children, so each
                // refresh rebuilds the list from scratch without duplicates.
                Nodes.Add(TreeNodeFirmware.CreateObject(item));
            }
            Expand();
        }
        #region public functions

        #region Hooked properties

        public override ContextMenuStrip ContextMenuStrip
        {
            get
            {
                if (ContextMenuesActive)
                {
                    return ProjectDockControl.DeviceClassMenuStrip;
                }
                return null;
            }
            // The setter is empty, so assignments are ignored and the menu is chosen by the getter
            // on every request.
            set { }
        }

        #endregion
        #endregion
    }
}
