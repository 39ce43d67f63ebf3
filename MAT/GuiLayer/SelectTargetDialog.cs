/*
 * Lets the user pick one item from the project tree, limited to the kinds allowed by a caller-set
 * bit mask. When a project is assigned, UpdateTreeViewRecursive walks the tree held by the tree
 * control. It removes the node kinds hidden by the List flags, tags each remaining node with a
 * bool from SetNodeSelectionFlag, and shows allowed nodes bold and the rest dark grey. Selecting a
 * node enables OK only if its tag is true. Double-clicking an allowed node confirms it, and
 * SelectedNode and SelectedDataSetup hand the choice back. Filters and the mask must be set before
 * Project, because that assignment is what builds the view.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

using MAT.Document;

namespace MAT.GuiLayer
{
  public class SelectTargetDialog : System.Windows.Forms.Form
    {
      /// <summary>
      /// Preset masks that callers can assign to SelectableTargets, one for each copy or compare
      /// operation.
      /// </summary>
      public const eSelectableTargets TargetsCopyCompleteSetup = eSelectableTargets.Firmware | eSelectableTargets.CompleteSetup | eSelectableTargets.Device | eSelectableTargets.DeviceSetup;
      public const eSelectableTargets TargetsSelectSetup = eSelectableTargets.DefaultSetup | eSelectableTargets.CompleteSetup | eSelectableTargets.PartialSetup | eSelectableTargets.DeviceSetup | eSelectableTargets.PartialSetupReference;
      public const eSelectableTargets TargetsCopyPartialSetup = eSelectableTargets.CompleteSetup | eSelectableTargets.PartialSetup | eSelectableTargets.DeviceSetup | eSelectableTargets.PartialSetupReference;
      public const eSelectableTargets TargetsComparePartialSetup = eSelectableTargets.Firmware | eSelectableTargets.DefaultSetup | eSelectableTargets.CompleteSetup | eSelectableTargets.PartialSetup | eSelectableTargets.DeviceSetup | eSelectableTargets.PartialSetupReference;

    /// <summary>
    /// The Project assignment in the initializer already runs the filtering pass, after SenderSource
    /// is set. At that moment SelectableTargets still holds its default, so a later mask takes
    /// effect only when ViewItem changes.
    /// </summary>
    public static SelectTargetDialog Create(Project project, DocumentBase sender)
    {
      return new SelectTargetDialog() { SenderSource = sender, Project = project };
    }

    private eSelectableTargets mSelectableTargets;
    private DocumentBase mViewItem;
        private DocumentBase mSenderSource;
    private TreeNodeBaseClass mSelectedNode;

    /// <summary>
    /// All List flags start true, so no node kind is removed unless the caller clears a flag before
    /// the tree is built.
    /// </summary>
    private bool mListDeviceClasses = true;
    private bool mListDeviceInstances = true;
    private bool mListCompleteSetups = true;
    private bool mListPartialSetups = true;

    public SelectTargetDialog()
    {
      this.InitializeComponent();

      // Runs after InitializeComponent, so it overrides the designer value of true and keeps
      // context menus off in this dialog.
      this.tvwOverview.ContextMenuesActive = false;
    }

    protected override void OnClosed(EventArgs e)
    {
      // Detaches the project from the tree control when the dialog closes.
      this.tvwOverview.Project = null;
      base.OnClosed(e);
    }

    public eSelectableTargets SelectableTargets
    {
      get { return this.mSelectableTargets; }
      set
      {
        if (this.mSelectableTargets != value)
        {
          this.mSelectableTargets = value;
        }
      }
    }

    /// <summary>
    /// Every assignment reruns OnProjectChanged, even when the same project is assigned again.
    /// </summary>
    public Project Project
    {
      get { return this.tvwOverview.Project; }
      set
      {
        this.tvwOverview.Project = value;
        this.OnProjectChanged();
      }
    }

    /// <summary>
    /// A changed value reruns the pass over the nodes still in the tree, so nodes removed by an
    /// earlier pass do not come back.
    /// </summary>
    public DocumentBase ViewItem
    {
      get { return this.mViewItem; }
      set
      {
        if (this.mViewItem != value)
        {
          this.mViewItem = value;
          this.OnViewItemChanged();
        }
      }
    }

    public DocumentBase SenderSource
    {
        get { return this.mSenderSource; }
        set
        {
            if (this.mSenderSource != value)
            {
                this.mSenderSource = value;
            }
        }
    }

    public DataSetup SelectedDataSetup
    {
      get
      {
        if (this.SelectedNode == null)
        {
          return null;
        }
        // Null when the selected node's data object is not a DataSetup, for example a firmware or
        // device node.
        return this.SelectedNode.DataObject as DataSetup;
      }
    }
    public TreeNodeBaseClass SelectedNode
    {
      get { return this.mSelectedNode; }
    }

    public bool ListDeviceClasses
    {
      get { return this.mListDeviceClasses; }
      set
      {
        if (this.mListDeviceClasses != value)
        {
          this.mListDeviceClasses = value;
        }
      }
    }

    public bool ListDeviceInstances
    {
      get { return this.mListDeviceInstances; }
      set
      {
        if (this.mListDeviceInstances != value)
        {
          this.mListDeviceInstances = value;
        }
      }
    }

    public bool ListCompleteSetups
    {
      get { return this.mListCompleteSetups; }
      set
      {
        if (this.mListCompleteSetups != value)
        {
          this.mListCompleteSetups = value;
        }
      }
    }

    public bool ListPartialSetups
    {
      get { return this.mListPartialSetups; }
      set
      {
        if (this.mListPartialSetups != value)
        {
          this.mListPartialSetups = value;
        }
      }
    }

    protected virtual void SetNodeSelectionFlag(TreeNode node)
    {
      bool nodeIsOK = false;

      // All accepts every node at once and skips the check against SenderSource further down.
      if (SelectableTargets == eSelectableTargets.All)
      {
        node.Tag = true;
        return;
      }

      if (node is TreeNodeDeviceClass && (SelectableTargets & eSelectableTargets.Model) == eSelectableTargets.Model)
      {
        nodeIsOK = true;
      }
      if (node is TreeNodeFirmware && (SelectableTargets & eSelectableTargets.Firmware) == eSelectableTargets.Firmware)
      {
        nodeIsOK = true;
      }
      if (node is TreeNodeFullDataSetupFolder && (SelectableTargets & eSelectableTargets.CompleteSetupFolders) == eSelectableTargets.CompleteSetupFolders)
      {
        nodeIsOK = true;
      }
      // A complete setup counts under CompleteSetup or DefaultSetup, depending on its IsDefault
      // flag.
      if (node is TreeNodeFullDataSetup)
      {
        FullDataSetup fds = (node as TreeNodeFullDataSetup).Item;
        if (!fds.IsDefault && (SelectableTargets & eSelectableTargets.CompleteSetup) == eSelectableTargets.CompleteSetup)
        {
          nodeIsOK = true;
        }
        else
        if (fds.IsDefault && (SelectableTargets & eSelectableTargets.DefaultSetup) == eSelectableTargets.DefaultSetup)
        {
          nodeIsOK = true;
        }
      }
      if (node is TreeNodePartialDataSetupFolder && (SelectableTargets & eSelectableTargets.PartialSetupFolders) == eSelectableTargets.PartialSetupFolders)
      {
        nodeIsOK = true;
      }
      if (node is TreeNodePartialDataSetup && (SelectableTargets & eSelectableTargets.PartialSetup) == eSelectableTargets.PartialSetup)
      {
        nodeIsOK = true;
      }
      if (node is TreeNodeDeviceInstance && (SelectableTargets & eSelectableTargets.Device) == eSelectableTargets.Device)
      {
        nodeIsOK = true;
      }
      if (node is TreeNodeDeviceClassReference && (SelectableTargets & eSelectableTargets.ModelReference) == eSelectableTargets.ModelReference)
      {
        nodeIsOK = true;
      }
      if (node is TreeNodeFirmwareReference && (SelectableTargets & eSelectableTargets.FirmwareReference) == eSelectableTargets.FirmwareReference)
      {
        nodeIsOK = true;
      }
      if (node is TreeNodeFullDataSetupReference && (SelectableTargets & eSelectableTargets.DeviceSetup) == eSelectableTargets.DeviceSetup)
      {
        nodeIsOK = true;
      }
      if (!(node is TreeNodeBaseClass) && (SelectableTargets & eSelectableTargets.PartialSetupReferenceFolders) == eSelectableTargets.PartialSetupReferenceFolders)
      {
        nodeIsOK = true;
      }
      if (node is TreeNodePartialDataSetupReference && (SelectableTargets & eSelectableTargets.PartialSetupReference) == eSelectableTargets.PartialSetupReference)
      {
        nodeIsOK = true;
      }
      // The sender's own item is rejected unless the mask also contains SenderSource. For example,
      // TargetsCopyPartialSetup lacks that bit, so the source setup shows grey.
      TreeNodeBaseClass tnbc = node as TreeNodeBaseClass;
      if (tnbc != null)
      {
          if (tnbc.DataObject == this.SenderSource && (SelectableTargets & eSelectableTargets.SenderSource) != eSelectableTargets.SenderSource)
          {
              nodeIsOK = false;
          }
      }

      // The bool stored in Tag is what the styling pass and tvwProject_AfterSelect read later.
      node.Tag = nodeIsOK;
    }

    private void UpdateTreeViewRecursive(TreeNodeCollection nodes)
    {
      bool remove;

      // Copies the nodes first, because calling Remove on a collection while enumerating it with
      // foreach would fail.
      ArrayList all = new ArrayList();
      foreach (TreeNode node in nodes)
        all.Add(node);
      
      for (int i = all.Count-1; i >= 0; i--)
      {
        TreeNode node = (TreeNode)all[i];
        // Children are handled before their parent is tested, so the whole subtree is styled even
        // if the parent is then removed.
        UpdateTreeViewRecursive(node.Nodes);

        remove = false;
        if (!this.ListPartialSetups)
        {
          if (node is TreeNodePartialDataSetup || node is TreeNodePartialDataSetupFolder ||
              !(node is TreeNodeBaseClass))
          {
            remove = true;
            node.Remove();
          }
        }
        if (!this.ListCompleteSetups)
        {
          if (node is TreeNodeFullDataSetup || node is TreeNodeFullDataSetupFolder ||
            node is TreeNodeFullDataSetupReference)
          {
            remove = true;
            node.Remove();
          }
        }
        if (!this.ListDeviceClasses)
        {
          if (node is TreeNodeDeviceClass || node is TreeNodeDeviceClassReference)
          {
            remove = true;
            node.Remove();
          }
        }
        if (!this.ListDeviceInstances)
        {
          if (node is TreeNodeDeviceInstance)
          {
            remove = true;
            node.Remove();
          }
        }
        if (!remove)
        {
          this.SetNodeSelectionFlag(node);

          // Disposes any bold font from an earlier pass before a new one may be created. Mono
          // hands back the tree's own font for a node without one; that one is not disposed.
          if (node.NodeFont != null && node.NodeFont != node.TreeView.Font)
          {
            node.NodeFont.Dispose();
            node.NodeFont = null;
          }

          if (!Convert.ToBoolean(node.Tag))
          {
            // Disallowed nodes keep the tree's normal font and are only coloured dark grey.
            node.ForeColor = Color.FromArgb(64, 64, 64);
          }
          else
          {
            node.NodeFont = new Font(node.TreeView.Font, FontStyle.Bold);
          }
        }
      }

      this.tvwOverview.ExpandAll();
    }

    private void OnProjectChanged()
    {
      if (this.Project != null)
      {
        this.UpdateTreeViewRecursive(this.tvwOverview.Nodes);
      }
    }

    private void OnViewItemChanged()
    {
      if (this.Project != null)
      {
        this.UpdateTreeViewRecursive(this.tvwOverview.Nodes);
      }
    }

    private void btnAbort_Click(object sender, EventArgs e)
    {
      // Runs after the button has set Cancel on the form, so the dialog ends with Abort. Callers
      // should therefore test for OK rather than Cancel.
      this.DialogResult = DialogResult.Abort;
    }

    private void tvwProject_AfterSelect(object sender, TreeViewEventArgs e)
    {
      if (this.tvwOverview.Project != null)
      {
        // Convert.ToBoolean returns false for a null Tag, so nodes that were never flagged leave
        // OK disabled.
        this.btnOK.Enabled = Convert.ToBoolean(e.Node.Tag);
        // Stored even when the node is not allowed. Only the OK button's enabled state blocks
        // confirming it.
        this.mSelectedNode = this.tvwOverview.SelectedNode as TreeNodeBaseClass;
      }
    }

    private void tvwDevicesAndSetups_MouseDoubleClick(object sender, MouseEventArgs e)
    {
      if (this.btnOK.Enabled)
      {
        // Triggers the OK button's DialogResult of OK, which closes the dialog with the node that
        // is currently selected.
        this.btnOK.PerformClick();
      }
    }

    protected override void Dispose(bool disposing)
    {
      // Also releases the components container created in InitializeComponent.
      if (disposing && (this.components != null))
      {
        this.components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Builds the tree panel and the button panel. OK and Abort are registered as the form's accept
    /// and cancel buttons, so Enter and Escape act on them.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectTargetDialog));
      this.panTreeView = new System.Windows.Forms.Panel();
      this.tvwOverview = new MAT.GuiLayer.ProjectTreeControl();
      this.panDialogButtons = new System.Windows.Forms.Panel();
      this.btnOK = new System.Windows.Forms.Button();
      this.btnAbort = new System.Windows.Forms.Button();
      this.panTreeView.SuspendLayout();
      this.panDialogButtons.SuspendLayout();
      this.SuspendLayout();
      // 
      // panTreeView
      // 
      this.panTreeView.Controls.Add(this.tvwOverview);
      resources.ApplyResources(this.panTreeView, "panTreeView");
      this.panTreeView.Name = "panTreeView";
      // 
      // tvwOverview
      // 
      this.tvwOverview.AllowDrop = true;
      resources.ApplyResources(this.tvwOverview, "tvwOverview");
      this.tvwOverview.ContextMenuesActive = true;
      this.tvwOverview.LabelEdit = true;
      this.tvwOverview.Name = "tvwOverview";
      this.tvwOverview.Project = null;
      this.tvwOverview.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.tvwDevicesAndSetups_MouseDoubleClick);
      this.tvwOverview.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvwProject_AfterSelect);
     // 
      // panDialogButtons
      // 
      this.panDialogButtons.Controls.Add(this.btnOK);
      this.panDialogButtons.Controls.Add(this.btnAbort);
      resources.ApplyResources(this.panDialogButtons, "panDialogButtons");
      this.panDialogButtons.Name = "panDialogButtons";
      // 
      // btnOK
      // 
      resources.ApplyResources(this.btnOK, "btnOK");
      this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.btnOK.Name = "btnOK";
      this.btnOK.UseVisualStyleBackColor = true;
      // 
      // btnAbort
      // 
      resources.ApplyResources(this.btnAbort, "btnAbort");
      this.btnAbort.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.btnAbort.Name = "btnAbort";
      this.btnAbort.UseVisualStyleBackColor = true;
      this.btnAbort.Click += new System.EventHandler(this.btnAbort_Click);
      // 
      // SelectTargetDialog
      // 
      this.AcceptButton = this.btnOK;
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.btnAbort;
      this.Controls.Add(this.panTreeView);
      this.Controls.Add(this.panDialogButtons);
      this.Name = "SelectTargetDialog";
      this.panTreeView.ResumeLayout(false);
      this.panDialogButtons.ResumeLayout(false);
      this.ResumeLayout(false);

    }

    private Panel panTreeView;
    private Button btnOK;
    private Button btnAbort;
    private Panel panDialogButtons;
    private ProjectTreeControl tvwOverview;
    /// <summary>
    /// Container for components created in InitializeComponent; Dispose releases it together with
    /// the form.
    /// </summary>
    private System.ComponentModel.IContainer components;
  }
}
