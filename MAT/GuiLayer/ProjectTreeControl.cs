/*
 * Shows a project's device classes and device instances as root nodes of a tree view and keeps
 * them in step with the project's lists. Setting Project detaches the handlers from the previous
 * project, attaches them to the new one and rebuilds all nodes. After that, each add or remove in
 * either list adds a node, or finds and removes the matching one, then re-sorts the roots with
 * this control as comparer. Sorting places class nodes before instance nodes and orders other
 * pairs by the name of their data object.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Common;
using Common.Framework;
using MAT.Document;

namespace MAT.GuiLayer
{
  /// <summary>
  /// UC to show a list of devices in a project (ProjectTreeNodeDevice)
  /// </summary>
  public class ProjectTreeControl : System.Windows.Forms.TreeView, IComparer
  {
    private System.ComponentModel.IContainer components;
    private ImageList imlProjectTree;

    public ProjectTreeControl()
    {
      //
      // Required for Windows Form Designer support
      //
      InitializeComponent();
      // ImageSize is set before AddStrip because AddStrip cuts the strip bitmap into images of
      // that width, here 16 pixels each.
      this.imlProjectTree.Images.Clear();
      this.imlProjectTree.ImageSize = new Size(16, 16);
      this.imlProjectTree.Images.AddStrip(App.Properties.Resources.ProjectTreeImageList);
      this.ImageList = imlProjectTree;

      this.AllowDrop = true;
    }

    public void Sort(System.Collections.IComparer sorter)
    {
      // The comparer is attached only for the duration of base.Sort and detached before
      // RecalculateRows clears the sorted flag; BeginUpdate and EndUpdate hold repainting until
      // the rows are laid out again.
      this.BeginUpdate();
      this.TreeViewNodeSorter = sorter;
      base.Sort();
      this.TreeViewNodeSorter = null;
      RecalculateRows(this);
      this.EndUpdate();
    }

    /// <summary>
    /// Mono keeps a sorted tree sorted by text once a sorter was set, and its sort leaves the rows
    /// drawn and hit where they were: clear the flag and insert a row at the top, which lays out
    /// all rows again.
    /// </summary>
    internal static void RecalculateRows(TreeView tree)
    {
      tree.Sorted = false;
      TreeNode row = new TreeNode();
      tree.Nodes.Insert(0, row);
      row.Remove();
    }

    /// <summary>
    /// A class node sorts before an instance node, and the reverse pair gives 1. Any other pair of
    /// TreeNodeBaseClass nodes is ordered by the Name of its data object, with null treated as
    /// empty: null against "A" compares "" with "A" and gives a negative result. A pair of any
    /// other node types counts as equal.
    /// </summary>
    public int Compare(object obj1, object obj2)
    {
      if (obj1 is TreeNodeDeviceClass &&
        obj2 is TreeNodeDeviceInstance)
      {
        return -1;
      }
      if (obj1 is TreeNodeDeviceInstance &&
        obj2 is TreeNodeDeviceClass)
      {
        return 1;
      }
      else if (obj1 is TreeNodeBaseClass &&
        obj2 is TreeNodeBaseClass)
      {
        // Compare the two nodes
        TreeNodeBaseClass node01 = obj1 as TreeNodeBaseClass;
        TreeNodeBaseClass node02 = obj2 as TreeNodeBaseClass;
        string name1 = (node01.DataObject as DocumentBase).Name;
        string name2 = (node02.DataObject as DocumentBase).Name;
        if (name1 == null)
        {
          name1 = string.Empty;
        }
        if (name2 == null)
        {
          name2 = string.Empty;
        }
        return name1.CompareTo(name2);
      }
      else
      {
        return 0;
      }
    }

    // "Outside" members implemenation
    #region OUTSIDE MEMBER

    //: Switch off or on (eg. in shd. tp. select node) the context menus
    public bool ContextMenuesActive
    {
      get { return mContextMenuesActive; }
      set
      {
        if (mContextMenuesActive != value)
        {
          mContextMenuesActive = value;
        }
      }
    }

    public MAT.Document.Project Project
    {
      get { return mProject; }
      set
      {
        // Assigning the same project again does nothing. The order matters: OnProjectChange runs
        // while mProject still holds the old project, so the handlers come off that project.
        // OnProjectChanged runs after the assignment, so the handlers go to the new project and
        // the tree is rebuilt from it. Assigning null leaves the tree empty.
        if (mProject != value)
        {
          this.OnProjectChange();
          mProject = value;
          this.OnProjectChanged();
        }
      }
    }

    #endregion OUTSIDE MEMBER

    #region PRIVATE DATA

    private bool mContextMenuesActive = true;
    private MAT.Document.Project mProject = null;
    #endregion PRIVATE DATA

    #region PRIVATE METHODS

    private void OnProjectChange()
    {
      // Unregister all events
      if (null != Project)
      {
        Project.DeviceClasses.ItemAdded -= new EventHandler<SmartListEventArgs>(DeviceClasses_ItemChanged);
        Project.DeviceClasses.ItemRemoved -= new EventHandler<SmartListEventArgs>(DeviceClasses_ItemChanged);
        Project.DeviceInstances.ItemAdded -= new EventHandler<SmartListEventArgs>(DeviceInstances_ItemChanged);
        Project.DeviceInstances.ItemRemoved -= new EventHandler<SmartListEventArgs>(DeviceInstances_ItemChanged);
      }
    }

    private void OnProjectChanged()
    {
      // Register all events
      if (null != Project)
      {
        Project.DeviceClasses.ItemAdded += new EventHandler<SmartListEventArgs>(DeviceClasses_ItemChanged);
        Project.DeviceClasses.ItemRemoved += new EventHandler<SmartListEventArgs>(DeviceClasses_ItemChanged);
        Project.DeviceInstances.ItemAdded += new EventHandler<SmartListEventArgs>(DeviceInstances_ItemChanged);
        Project.DeviceInstances.ItemRemoved += new EventHandler<SmartListEventArgs>(DeviceInstances_ItemChanged);
      }
      UpdateTreeView();
    }

    /// <summary>
    /// Depth-first search by reference equality of DataObject that returns the first match.
    /// Children are searched only under TreeNodeBaseClass nodes that did not match themselves, and
    /// null comes back when nothing matches.
    /// </summary>
    private TreeNodeBaseClass FindNode(TreeNodeCollection nodes, 
      object dataObject)
    {
      foreach (TreeNode node in nodes)
      {
        if (node is TreeNodeBaseClass)
        {
          if (((node as TreeNodeBaseClass).DataObject == dataObject))
          {
            return node as TreeNodeBaseClass;
          }
          else
          {
            TreeNodeBaseClass result = FindNode(node.Nodes, dataObject);
            if (result != null)
            {
              return result;
            }
          }
        }
      }
      return null;
    }

    private void DeviceClasses_ItemChanged(object sender, SmartListEventArgs e)
    {
      // A new class node is appended at the root, and a removed one is looked up anywhere in the
      // tree; the Sort call afterwards moves a new node into its ordered place.
      switch(e.Action)
      {
        case SmartListAction.ItemAdded:
          TreeNodeDeviceClass node = 
            TreeNodeDeviceClass.CreateObject(e.Item as DeviceClass) as TreeNodeDeviceClass;
          this.Nodes.Add(node);
          break;
        case SmartListAction.ItemRemoved:
          TreeNodeBaseClass nodeDelete = FindNode(this.Nodes, e.Item);
          nodeDelete.Remove();
          break;
      }
      this.Sort(this);
    }

    private void DeviceInstances_ItemChanged(object sender, SmartListEventArgs e)
    {
      // Same handling as for device classes, except that the instance node factory also receives
      // this control.
      switch (e.Action)
      {
        case SmartListAction.ItemAdded:
          TreeNodeDeviceInstance node =
            TreeNodeDeviceInstance.CreateObject(e.Item as DeviceInstance, this) as TreeNodeDeviceInstance;
          this.Nodes.Add(node);
          break;
        case SmartListAction.ItemRemoved:
          TreeNodeBaseClass nodeDelete = FindNode(this.Nodes, e.Item);
          nodeDelete.Remove();
          break;
      }
      this.Sort(this);
    }

    private void UpdateTreeView()
    {
      // Rebuilds from scratch: old nodes are cleared through TreeNodeBaseClass.ClearNodes, then
      // all class nodes are added before all instance nodes, each group in list order and without
      // a Sort call.
      TreeNodeBaseClass.ClearNodes(this.Nodes);
      if (null != Project)
      {
        foreach (DeviceClass deviceClass in Project.DeviceClasses)
        {
          TreeNodeDeviceClass node = TreeNodeDeviceClass.CreateObject(deviceClass) as TreeNodeDeviceClass;
          this.Nodes.Add(node);
        }

        foreach (DeviceInstance deviceInstance in Project.DeviceInstances)
        {
          TreeNodeDeviceInstance node = 
            TreeNodeDeviceInstance.CreateObject(deviceInstance, this) as TreeNodeDeviceInstance;
          this.Nodes.Add(node);
        }
      }
    }
    #endregion PRIVATE METHODES

    #region Component Designer generated code

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        // Detaches this control's handlers from the current project's lists, so those lists stop
        // calling into a disposed tree.
        this.OnProjectChange();
        if (components != null)
        {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.imlProjectTree = new System.Windows.Forms.ImageList(this.components);
      this.SuspendLayout();
      // 
      // imlProjectTree
      // 
      this.imlProjectTree.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
      this.imlProjectTree.ImageSize = new System.Drawing.Size(16, 16);
      this.imlProjectTree.TransparentColor = System.Drawing.Color.Transparent;
      // 
      // ProjectTreeControl
      // 
      this.LabelEdit = true;
      this.Size = new System.Drawing.Size(242, 321);
      this.ResumeLayout(false);
    }
    #endregion
  }
}
