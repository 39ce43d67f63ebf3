/*
 * Root tree node for a Project, shown in blue and, when a tree view is given, in bold. RefreshNode
 * builds child nodes for the project's device classes and device instances. The handlers
 * registered in RegisterEvents keep those children in step with later inserts and removals. The
 * children are sorted after every list change and after a Name change. The context menu appears
 * only while context menus are active.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using MAT.Document;

namespace MAT.GuiLayer
{
    public class TreeNodeProject : TreeNodeGeneric<Project>
    {
        public static TreeNodeGeneric<Project> CreateObject(Project item, TreeView treeView)
        {
            TreeNodeProject node = new TreeNodeProject();
            if (treeView != null)
            {
                // The bold font is derived from the tree view's font. Without a tree view the node
                // keeps its default font.
                node.NodeFont = new Font(treeView.Font, FontStyle.Bold);
            }
            node.ForeColor = Color.Blue;
            node.ImageIndex = 0;
            node.SelectedImageIndex = 0;
            return Initialize(node, item);
        }

        private void ItemChangedHandler(object sender, Common.SmartListEventArgs e)
        {
            // On Insert, a child of the matching node type is added and the node expands; items of
            // other types are ignored. On Remove, the node holding the removed item is disposed.
            // Sort runs after every action, including actions not handled here.
            switch (e.Action)
            {
                case Common.SmartListAction.Insert:
                    if (e.Item is DeviceClass)
                    {
                        this.Nodes.Add(TreeNodeDeviceClass.CreateObject(e.Item as DeviceClass));
                        this.Expand();
                    }
                    else if (e.Item is DeviceInstance)
                    {
                        this.Nodes.Add(TreeNodeDeviceInstance.CreateObject(
                            (DeviceInstance)e.Item, this.TreeView));
                        this.Expand();
                    }
                    break;
                case Common.SmartListAction.Remove:
                    // The lookup can return null, for example for a device class without firmware,
                    // which RefreshNode never added.
                    TreeNodeBaseClass node = FindDataObjectNode(e.Item);
                    if (node != null)
                    {
                        node.Dispose();
                    }
                    break;
            }
            Sort(this);
        }

        public override bool UserCanRename
        {
            get
            {
                return false;
            }
        }

        protected override void RegisterEvents()
        {
            base.RegisterEvents();
            // One handler serves all four events and tells them apart by e.Action.
            mItem.DeviceClasses.ItemAdded += new EventHandler<Common.SmartListEventArgs>(ItemChangedHandler);
            mItem.DeviceClasses.ItemRemoved += new EventHandler<Common.SmartListEventArgs>(ItemChangedHandler);
            mItem.DeviceInstances.ItemAdded += new EventHandler<Common.SmartListEventArgs>(ItemChangedHandler);
            mItem.DeviceInstances.ItemRemoved += new EventHandler<Common.SmartListEventArgs>(ItemChangedHandler);
        }

        protected override void UnregisterEvents()
        {
            // Mirrors the four subscriptions, removing this node's handlers before the base class
            // unregisters its own.
            mItem.DeviceClasses.ItemAdded -= new EventHandler<Common.SmartListEventArgs>(ItemChangedHandler);
            mItem.DeviceClasses.ItemRemoved -= new EventHandler<Common.SmartListEventArgs>(ItemChangedHandler);
            mItem.DeviceInstances.ItemAdded -= new EventHandler<Common.SmartListEventArgs>(ItemChangedHandler);
            mItem.DeviceInstances.ItemRemoved -= new EventHandler<Common.SmartListEventArgs>(ItemChangedHandler);
            base.UnregisterEvents();
        }

        protected override void RefreshNode()
        {
            base.RefreshNode();
            foreach (DeviceClass deviceClass in mItem.DeviceClasses)
            {
                // Device classes with an empty FirmwareList get no node, while every device
                // instance is added.
                if (deviceClass.FirmwareList.Count > 0)
                {
                    this.Nodes.Add(TreeNodeDeviceClass.CreateObject(deviceClass));
                }
            }

            foreach (DeviceInstance deviceInstance in mItem.DeviceInstances)
            {
                this.Nodes.Add(TreeNodeDeviceInstance.CreateObject(deviceInstance, this.TreeView));
            }
        }

        /// <summary>
        /// The empty body sets no drag effect here.
        /// </summary>
        public override void OnDragOver(System.Windows.Forms.DragEventArgs e, Common.Framework.ClipboardData clipboardData)
        {
        }

        public override ContextMenuStrip ContextMenuStrip
        {
            get
            {
                if (ContextMenuesActive == true)
                    return ProjectDockControl.ProjectMenuStrip;
                return null;
            }
            set
            {
            }
        }

        public override void BeforeLabelEdit(System.Windows.Forms.NodeLabelEditEventArgs e)
        {
            e.CancelEdit = false;
        }

        protected override void PropertyChangedHandler(object sender, PropertyChangedEventArgs e)
        {
            // Only a Name change re-sorts before the base handling runs.
            switch (e.PropertyName)
            {
                case "Name":
                    Sort(this);
                    break;
            }
            base.PropertyChangedHandler(sender, e);
        }
    }
}
