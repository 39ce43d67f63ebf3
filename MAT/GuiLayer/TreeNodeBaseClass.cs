using System;
using System.Collections.Generic;

using System.Windows.Forms;
using System.Reflection;
using System.ComponentModel;
using System.Threading;
using MAT.Document;
using Common.Framework;
using Common;

using App.Properties;
using static MAT.MATPlugin;
using System.Collections;

using System.Linq;

namespace MAT.GuiLayer
{
    public abstract class TreeNodeBaseClass : TreeNode, IDisposable, IComparer
    {
        public abstract object DataObject { get; }

        private bool mContextMenuesActive = true;
        public bool ContextMenuesActive
        {
            // context menues of objects inside binary project data
            // are not active if the whole project is not saved (binary data)
            get
            {
                if (this.TreeView is ProjectTreeControl)
                {
                    mContextMenuesActive = (TreeView as ProjectTreeControl).ContextMenuesActive;
                }
                return mContextMenuesActive;
            }
            set
            {
                if (mContextMenuesActive != value)
                {
                    mContextMenuesActive = value;
                }
            }
        }

        private Dictionary<TreeView, bool> SortPostedForTreeView = new Dictionary<TreeView, bool>();
        #region member functions

        public void Sort(IComparer sorter)
        {
            if (TreeView != null && !TreeView.IsDisposed)
            {
                TreeView.BeginUpdate();
                TreeView.TreeViewNodeSorter = sorter;
                TreeView.Sort();
                TreeView.TreeViewNodeSorter = null;
                ProjectTreeControl.RecalculateRows(TreeView);
                TreeView.EndUpdate();
            }
        }

        #endregion
        #region IComparer Members

        public int Compare(object obj1, object obj2)
        {
            if (obj1 == null && obj2 == null)
            {
                return 0;   // both objects are equal
            }
            if (obj1.GetType().Equals(obj2.GetType()))
            {
                return ((TreeNode)obj1).Text.CompareTo(((TreeNode)obj2).Text);

            }

            if (obj1 is TreeNodeDeviceClass && obj2 is TreeNodeDeviceInstance)
            {
                return -1;
            }
            if (obj1 is TreeNodeDeviceInstance && obj2 is TreeNodeDeviceClass)
            {
                return 1;
            }

            if (obj1 is TreeNodeDeviceClass && obj2 is TreeNodeFirmware)
            {
                return -1;
            }

            if (obj1 is TreeNodeFullDataSetupFolder && obj2 is TreeNodePartialDataSetupFolder)
            {
                return -1;
            }
            if (obj1 is TreeNodePartialDataSetupFolder && obj2 is TreeNodeFullDataSetupFolder)
            {
                return 1;
            }

            if (obj1 is TreeNodeDeviceClassReference)
            {
                return -1;
            }

            if (obj1 is TreeNodeFirmwareReference && obj2 is TreeNodeFullDataSetupReference)
            {
                return -1;
            }

            if (obj1 is TreeNodeFullDataSetupReference && obj2 is TreeNodeFirmwareReference)
            {
                return 1;
            }
            if (!(obj1 is TreeNodeBaseClass))
            {
                return 1;
            }
            if (!(obj2 is TreeNodeBaseClass))
            {
                return -1;
            }

            return 0;
        }

        #endregion

        public virtual void OnInitialize()
        {
        }
        public virtual bool UserCanRename
        {
            get
            {
                return false;
            }
        }

        public virtual void BeforeLabelEdit(NodeLabelEditEventArgs e)
        {
            e.CancelEdit = !UserCanRename;
        }

        public virtual void AfterLabelEdit(NodeLabelEditEventArgs e)
        {
            DocumentBase document;

            document = DataObject as DocumentBase;

            if (document != null)
            {
                if (e.CancelEdit)
                {
                    // Essentially, the label stuff got zorched (why?), so the
                    // textbox is still visible and editable. Changing the Name
                    // will reset the node's label.

                    document.Name = document.Name;

                    return;
                }

                if (e.Label == null)
                {
                    // e.Label is null if there was no label editing done (for example,
                    // just ctrl+clicking the node and not typing a '.'), or a label edit
                    // was canceled by the edit itself, such as the user typing the same
                    // name the object already had.

                    e.CancelEdit = true;
                    return;
                }

                if (e.Label == "")
                {
                    MessageBox.Show(Resources.msgEmtpyNamesForbidden, "Warning");
                    document.Name = document.Name;
                    e.CancelEdit = true;
                    e.Node.BeginEdit();
                    return;
                }
                else
                {
                    // Name the device based on its new label.

                    document.Name = e.Label;

                    if (document.Name != e.Label)
                    {
                        // If @strMsgDuplicatedName occurred, the @Name would have been set to something
                        // different than what they chose, so start the edit
                        // again. Need to let this event go, though, before we start
                        // editing again; the node keeps the name the item has.

                        e.CancelEdit = true;
                        e.Node.BeginEdit();
                    }
                    else
                    {
                        SynchronizationContext.Current.Post((state) =>
                        {
                            (state as TreeView).SelectedNode = e.Node;
                        }, TreeView);
                    }
                }
            }
        }

        #region static functions
        public static ProjectDockControl ProjectDockControl
        {
            get
            {
                return MATPlugin.PlugIn.ProjectDockControl;
            }
        }

        protected TreeNodeBaseClass FindDataObjectNode(object obj)
        {
            return FindNode(this.Nodes, obj);
        }

        public static TreeNodeBaseClass FindDataObjectNode(TreeNode parent, object obj)
        {
            return FindNode(parent.Nodes, obj);
        }

        public static TreeNodeBaseClass FindNode(TreeNodeCollection nodes, object obj)
        {
            for (int i = 0; i < nodes.Count; i++)
            {
                TreeNodeBaseClass cNode = nodes[i] as TreeNodeBaseClass;
                if (cNode != null)
                {
                    if (cNode.DataObject == obj)
                    {
                        return cNode;
                    }
                }

                TreeNodeBaseClass retNode = FindNode(nodes[i].Nodes, obj);
                if (retNode != null)
                {
                    // node found
                    return retNode;
                }
            }
            // node not found
            return null;
        }

        public static void ClearNodes(TreeNodeCollection nodes)
        {
            // A disposed node removes itself, so the nodes are taken first
            foreach (TreeNode node in nodes.Cast<TreeNode>().ToArray())
            {
                if (node is IDisposable)
                {
                    (node as IDisposable).Dispose();
                }
            }
            nodes.Clear();
        }
        #endregion

        protected TreeNodeBaseClass()
            : base()
        {
        }

        public virtual void Dispose()
        {
            foreach (TreeNode node in Nodes.Cast<TreeNode>().ToArray())
            {
                TreeNodeBaseClass child = node as TreeNodeBaseClass;
                if (child != null)
                {
                    child.Dispose();
                }
            }
            Remove();
        }

        #region Drag & Drop functions


        /// When setting up for a drag and drop, determine if the source
        /// object can be copied and if it can be deleted.
        public virtual bool DoDrag(ClipboardData data, ref DragDropEffects allowedEffect)
        {
            DocumentBase srcObject = this.DataObject as DocumentBase;
            if (srcObject == null || !srcObject.CanCopy)
            {
                return false;
            }

            // See if the source item can be removed from the project.
            if (!srcObject.CanDelete(true))
            {
                // We'll need to remove the "Move" capability for this
                // copy, since we're not allowed to delete the object.
                allowedEffect &= ~DragDropEffects.Move;
            }
            srcObject.Copy(data);

            return true;
        }

        /// For a drag operation, determines if the drop of this drag
        /// is allowed (the validity of prepopulated data). If not,
        /// the Effect is set to none. Otherwise, it should be set to
        /// the allowed effect passed in.
        public virtual void OnDragOver(DragEventArgs e, ClipboardData clipboardData)
        {
            DocumentBase destObject = this.DataObject as DocumentBase;

            if (null == destObject || null == clipboardData)
            {
                e.Effect = DragDropEffects.None;
                return;
            }
            for (int index = 0; index < clipboardData.Count; index++)
            {
                System.Type t = clipboardData.GetType(index);
                if (!destObject.CanPaste(t))
                {
                    e.Effect = DragDropEffects.None;
                    return;
                }
            }

            e.Effect = e.AllowedEffect;
        }

        /// Handles a drop of an object onto the tree.
        public virtual void DoDrop(IDataObject dataObject,
            ClipboardData clipboardData)
        {
            DocumentBase itemObject = this.DataObject as DocumentBase;
            for (int index = 0; index < clipboardData.Count; index++)
            {
                System.Type t = clipboardData.GetType(index);

                // See if the destination item can accept the pasted
                // item.

                if (itemObject.CanPaste(t))
                    clipboardData.Paste(itemObject, index);
            }
        }
        #endregion
        #region Events

        // For some tree nodes, handling after a sort.  We keep track of which tree views are pending
        // a sort operation and don't post another sort operation if one is already pending.

        protected virtual void PropertyChangingHandler(object sender, ItemPropertyChangedEventArgs e) { }

        protected virtual void PropertyChangedHandler(object sender, PropertyChangedEventArgs e)
        {
            bool requestScheduled;
            switch (e.PropertyName)
            {
                case "Name":
                    Text = sender.GetType().GetProperty(e.PropertyName).GetValue(sender, null) as string;
                    requestScheduled = false;
                    if (TreeView != null)
                    {
                        if (!SortPostedForTreeView.TryGetValue(TreeView, out requestScheduled) || !requestScheduled)
                        {
                            SortPostedForTreeView[TreeView] = true;
                            SynchronizationContext.Current.Post((state) =>
                            {
                                SortPostedForTreeView.Remove(state as TreeView);
                                Sort(this);
                            }, TreeView);
                        }
                    }
                    break;
            }
        }

        #endregion
    }
}
