/*
 * Shows each MAT device data provider of the plug-in's current domain as a tree node with a
 * connection child, and runs the online, data and firmware toolbar actions against whichever
 * provider is selected. OnCreateControl reads the plug-in's domain and subscribes to domain
 * changes. Setting CurrentDomain moves the event subscriptions and calls UpdateTreeView, which
 * rebuilds the tree and selects the first node. Selecting a node walks up to the nearest
 * provider-tagged node and sets CurrentDataProvider, which bolds that node, moves the status
 * subscription and refreshes the buttons through OnlineDataProvider_StatusChanged. Drag and drop
 * is passed on to the tree node classes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;

using MAT.Data;

using Common.Framework;

namespace MAT.GuiLayer
{
	public class InfoDockControl : Common.Controls.DockableUserControl
	{
		/// <summary>
		/// Both constructors assign this one identifier, so every instance carries the same Guid.
		/// </summary>
		public static readonly Guid GUID = new Guid( "14296F00-751B-4f5c-A36D-646380D2B308" );

		public InfoDockControl()
		{
			this.InitializeComponent();

			this.Guid = GUID;
		}

		public InfoDockControl( MainWindowPlugin plugIn )
		{
      this.InitializeComponent();

      this.Guid = GUID;

      // ImageSize is set before AddStrip because AddStrip cuts the strip into images of that size;
      // a 160×16 strip would give ten 16×16 images, indexed from 0 after the Clear.
      this.imlProjectTree.Images.Clear();
      this.imlProjectTree.ImageSize = new System.Drawing.Size(16, 16);
      this.imlProjectTree.Images.AddStrip(App.Properties.Resources.ProjectTreeImageList);
    }

		/// <summary>
		/// Reads the static MATProject.MATPlugin on every access; OnCreateControl and Dispose both
		/// go through this property.
		/// </summary>
		public MainWindowPlugin PlugIn
		{
			get
			{
				return MATProject.MATPlugin;
			}
		}

    public MAT.Document.IDataProviderDomain CurrentDomain
    {
      get
      {
        return this.mCurrentDomain;
      }

      set
      {
        // Returning on the same value keeps a handler from being attached twice to one domain.
        if (this.mCurrentDomain == value)
          return;

        if (this.mCurrentDomain != null)
        {
          // Both handlers are detached from the old domain before the field changes, so a replaced
          // domain can no longer trigger rebuilds; the cast to Common.ISmartList is what exposes
          // ItemPropertyChanged.
          mCurrentDomain.DataProvidersChanged -= CurrentDomain_DataProvidersChanged;
          ((Common.ISmartList)this.mCurrentDomain.DataProviders).ItemPropertyChanged -= this.DataProvider_ItemPropertyChanged;
        }

        this.mCurrentDomain = value;

        if (this.mCurrentDomain != null)
        {
          ((Common.ISmartList)this.mCurrentDomain.DataProviders).ItemPropertyChanged += this.DataProvider_ItemPropertyChanged;
          mCurrentDomain.DataProvidersChanged += CurrentDomain_DataProvidersChanged;
        }

        // Runs on every real change, including to null, which empties the tree and clears
        // CurrentDataProvider.
        UpdateTreeView();
      }
    }

    protected override void OnCreateControl()
    {
      base.OnCreateControl();

      // disable action buttons in case we have to wait for mCurrentDomain.DataProviders
      this.btnToggleOnline.Enabled = false;
      // Buttons stay disabled until a selected provider reports a status with the Available bit.
      this.btnData.Enabled = false;
      this.btnProgram.Enabled = false;

      // initialize
      this.CurrentDomain = PlugIn.CurrentDomain;
      // Subscribed after the first read so the initial domain is applied directly; Dispose removes
      // this handler.
      PlugIn.DataProviderDomainChanged += MainWindowPlugin_DataProviderDomainChanged;
    }

    /// <summary>
    /// Rebuilds the tree from CurrentDomain. The null check matters because Dispose nulls
    /// tvwOverview and then sets CurrentDomain to null, which calls here. Providers whose
    /// IDataProvider is not a MATDataProvider get no node.
    /// </summary>
    private void UpdateTreeView()
    {
      if (this.tvwOverview == null)
        return;

      // BeginUpdate/EndUpdate keep the tree from repainting between the clear and the re-add.
      this.tvwOverview.BeginUpdate();

      // clean nodes recursively
      TreeNodeBaseClass.ClearNodes(this.tvwOverview.Nodes);

      if (this.CurrentDomain != null)
      {
        foreach (MAT.Document.DataProvider dp in this.CurrentDomain.DataProviders)
        {
          MATDataProvider matDevice = dp.IDataProvider as MATDataProvider;
          if (matDevice != null)
          {
            MAT.Document.DeviceInstance instance = matDevice.DeviceInstance;

            TreeNodeDeviceInstance node = TreeNodeDeviceInstance.CreateObject(instance, this.tvwOverview, true);
            // AfterSelect walks up to this Tag to find the provider, and it also becomes the
            // selection container's content.
            node.Tag = dp.IDataProvider;
            this.tvwOverview.Nodes.Add(node);

            node.Nodes.Add(TreeNodeConnection.CreateObject(matDevice));
          }
        }
      }

      this.tvwOverview.ExpandAll();

      // Setting SelectedNode raises AfterSelect, which sets CurrentDataProvider; with no nodes the
      // provider is cleared directly instead.
      if (this.tvwOverview.Nodes.Count > 0)
        this.tvwOverview.SelectedNode = this.tvwOverview.Nodes[0];
      else
        this.CurrentDataProvider = null;

      this.tvwOverview.EndUpdate();
    }

    private void MainWindowPlugin_DataProviderDomainChanged(object sender, System.EventArgs e)
    {
      // The new domain is taken from the raising plug-in, and the CurrentDomain setter handles
      // resubscription and the rebuild.
      this.CurrentDomain = (sender as MainWindowPlugin).CurrentDomain;
    }

    /// <summary>
    /// BeginInvoke queues the rebuild on the UI thread so it runs after the current notification
    /// returns; before the handle exists the rebuild runs at once.
    /// </summary>
    private void CurrentDomain_DataProvidersChanged(object sender, Common.SmartListEventArgs e)
    {
      // the domain tells before it creates an added data provider, which opens the device's provider
      if (IsHandleCreated)
        BeginInvoke((MethodInvoker)UpdateTreeView);
      else
        UpdateTreeView();
    }

    /// <summary>
    /// Only a change of the "DataProvider" property rebuilds the tree; other property names are
    /// ignored. The rebuild runs on the thread that raised the event.
    /// </summary>
    private void DataProvider_ItemPropertyChanged(object sender, Common.ItemPropertyChangedEventArgs e)
    {
      switch (e.PropertyName)
      {
        case "DataProvider":
          UpdateTreeView();
          break;

      }
    }


		/// <summary>
		/// Yields null when no provider is selected.
		/// </summary>
		private MAT.Data.IHistoryLogSource HistoryLogSource
		{
			get
			{
				if (this.CurrentDataProvider != null)
					return this.CurrentDataProvider.HistoryLogSource;
				else
					return null;
			}
		}

		/// <summary>
		/// The currently selected data provider
    /// This is what might be the action target if the action might not be bound to a selection
		/// </summary>
    private MAT.Data.IDataProvider CurrentDataProvider
    {
      get
      {
        return this.mCurrentDataProvider;
      }

      set
      {
        // Returning on the same value avoids detaching and reattaching the status handler for
        // nothing.
        if (this.mCurrentDataProvider == value)
          return;

        // unregister
        IOnlineDataProvider onlineDevice = this.mCurrentDataProvider as IOnlineDataProvider;
        // The status handler is removed from the old provider first so its later updates no longer
        // drive the buttons.
        if (onlineDevice != null)
        {
          onlineDevice.StatusUpdate -= OnlineDataProvider_StatusChanged;
        }

        // remember
        this.mCurrentDataProvider = value;

        // update styles
        if( this.tvwOverview != null )
        {
          // Only top-level nodes are checked. The node whose Item.DataProvider matches gets a bold
          // font and the others go back to null, which inherits the tree font. Switching from A to
          // B: A has a font and no longer matches, so it is reset; B has none and matches, so it
          // is bolded.
          foreach (TreeNode node in this.tvwOverview.Nodes)
          {
            TreeNodeDeviceInstance deviceNode = node as TreeNodeDeviceInstance;
            if (deviceNode != null)
            {
              if ((deviceNode.NodeFont != null) && (deviceNode.Item.DataProvider != this.mCurrentDataProvider))
              {
                deviceNode.NodeFont = null;
                deviceNode.Text = deviceNode.Text;    // trigger repaint
              }
              else if ((deviceNode.NodeFont == null) && (deviceNode.Item.DataProvider == this.mCurrentDataProvider))
              {
                deviceNode.NodeFont = new System.Drawing.Font(this.tvwOverview.Font, System.Drawing.FontStyle.Bold);
                deviceNode.Text = deviceNode.Text;    // trigger repaint
              }
            }
          }
        }

        // register
        onlineDevice = this.mCurrentDataProvider as IOnlineDataProvider;
        if (onlineDevice != null)
        {
          onlineDevice.StatusUpdate += OnlineDataProvider_StatusChanged;

          // Calling the handler directly makes the buttons match the current status without
          // waiting for the provider's next StatusUpdate.
          OnlineDataProvider_StatusChanged(onlineDevice, new StatusChangedEventArgs(onlineDevice.ConnectionStatus));
        }
        else
        {
          this.btnToggleOnline.Image = App.Properties.Resources.Offline;

          // A null or non-online provider is shown as Offline, with a null sender.
          OnlineDataProvider_StatusChanged(null, new StatusChangedEventArgs(eConnectionStatus.Offline));
        }
      }
    }

    private void OnlineDataProvider_StatusChanged(object sender, MAT.Data.StatusChangedEventArgs e)
    {
      // All three buttons follow the single Available bit, whatever the rest of the status is.
      bool flAvailable = (e.Status & eConnectionStatus.Available) != 0;
      this.btnToggleOnline.Enabled = flAvailable;
      this.btnData.Enabled = flAvailable;
      this.btnProgram.Enabled = flAvailable;

      // FlashingEnabled is masked out so it never changes the image.
      // Connected|Measure|FlashingEnabled becomes Connected|Measure and shows Online; Connected
      // alone shows Connected; a combination carrying any other bit falls to the default and shows
      // Offline.
      switch (e.Status & ~eConnectionStatus.FlashingEnabled)
      {
        case eConnectionStatus.Offline:
        case eConnectionStatus.Measure:
          this.btnToggleOnline.Image = App.Properties.Resources.Offline;
          break;

        case eConnectionStatus.Connected:
          this.btnToggleOnline.Image = App.Properties.Resources.Connected;
          break;

        case eConnectionStatus.Connected | eConnectionStatus.Measure:
          this.btnToggleOnline.Image = App.Properties.Resources.Online;
          break;

        default:
          this.btnToggleOnline.Image = App.Properties.Resources.Offline;
          break;
      }
      
      // repaint the tool strip so the new button image shows
      this.toolStrip1.Refresh(); 
      
    }

    /// <summary>
    /// Flips Online on the selected provider; does nothing when it is not an IOnlineDataProvider.
    /// </summary>
    private void btnToggleOnline_Click(object sender, EventArgs e)
    {
      IOnlineDataProvider onlineDevice = this.CurrentDataProvider as IOnlineDataProvider;
      if (onlineDevice != null)
      {
        onlineDevice.Online = !onlineDevice.Online;
      }
    }

    /// <summary>
    /// The "synchronized" history entry is written only after WriteCharacteristicsToDevice returns,
    /// so if that call throws, the log keeps only the start entry.
    /// </summary>
    private void btnDownload_Click(object sender, EventArgs e)
    {
      IOnlineDataProvider onlineDevice = this.CurrentDataProvider as IOnlineDataProvider;
      if (onlineDevice != null)
      {
        MAT.Document.MessageHistoryEntry.Create(onlineDevice.HistoryLogSource, App.Properties.Resources.strDownloadData);
        onlineDevice.WriteCharacteristicsToDevice();
        MAT.Document.MessageHistoryEntry.Create(onlineDevice.HistoryLogSource, App.Properties.Resources.strDataStateSynchronized);
      }
    }

    /// <summary>
    /// Same pattern as btnDownload_Click, but reads characteristics from the device.
    /// </summary>
    private void btnUpload_Click(object sender, EventArgs e)
    {
      IOnlineDataProvider onlineDevice = this.CurrentDataProvider as IOnlineDataProvider;
      if (onlineDevice != null)
      {
        MAT.Document.MessageHistoryEntry.Create(onlineDevice.HistoryLogSource, App.Properties.Resources.strUploadData);
        onlineDevice.ReadCharacteristicsFromDevice();
        MAT.Document.MessageHistoryEntry.Create(onlineDevice.HistoryLogSource, App.Properties.Resources.strDataStateSynchronized);
      }
    }

    /// <summary>
    /// A history entry is logged before the page move, and the done entry only after it returns.
    /// </summary>
    private void mnuWorkToReferencePage_Click(object sender, EventArgs e)
    {
      IOnlineDataProvider onlineDevice = this.CurrentDataProvider as IOnlineDataProvider;
      if (onlineDevice != null)
      {
        MAT.Document.MessageHistoryEntry.Create(onlineDevice.HistoryLogSource, App.Properties.Resources.strWorkpageToRefpage);
        onlineDevice.MoveWorkToReferencePage();
        MAT.Document.MessageHistoryEntry.Create(onlineDevice.HistoryLogSource, App.Properties.Resources.strCopyDone);
      }
    }

    private void mnuReferenceToWorkPage_Click(object sender, EventArgs e)
    {
      IOnlineDataProvider onlineDevice = this.CurrentDataProvider as IOnlineDataProvider;
      if (onlineDevice != null)
      {
        MAT.Document.MessageHistoryEntry.Create(onlineDevice.HistoryLogSource, App.Properties.Resources.strRefpageToWorkpage);
        onlineDevice.MoveReferenceToWorkPage();
        MAT.Document.MessageHistoryEntry.Create(onlineDevice.HistoryLogSource, App.Properties.Resources.strCopyDone);
      }
    }

    /// <summary>
    /// DownloadFirmware reports failure through its return value, which shows a warning box; unlike
    /// the data actions, this one writes no history entries.
    /// </summary>
    private void mnuProgramFirmware_Click(object sender, EventArgs e)
    {
      IOnlineDataProvider onlineDevice = this.CurrentDataProvider as IOnlineDataProvider;
      if (onlineDevice != null)
      {
        if (!onlineDevice.DownloadFirmware())
        {
          MessageBox.Show(App.Properties.Resources.msgProgramFailed, 
                          App.Properties.Resources.msgProgramCaption,
                          MessageBoxButtons.OK,
                          MessageBoxIcon.Warning);
        }
      }
    }

    /// <summary>
    /// Hands this control's selection container to the main view before base.OnEnter raises Enter.
    /// </summary>
    protected override void OnEnter(EventArgs e)
    {
      MATPlugin.PlugIn.MainView.SelectionContainer = this.mSelectionContainer;
 	    base.OnEnter(e);
    }

    /// <summary>
    /// The container is cleared first so it holds only the new node's Tag. The walk up the parents
    /// stops at the first node tagged with an IDataProvider; if there is none, CurrentDataProvider
    /// keeps its value. SelectionChanged gets the node's DataObject, or null when no node is
    /// selected.
    /// </summary>
    private void tvwOverview_AfterSelect(object sender, TreeViewEventArgs e)
    {
      TreeNodeBaseClass node = this.tvwOverview.SelectedNode as TreeNodeBaseClass;

      // update the context data
      this.mSelectionContainer.Clear();
      if ((node != null) && (node.Tag != null))
      {
        this.mSelectionContainer.Add(node.Tag);
      }

      // find the project node which belongs to the node
      for (TreeNodeBaseClass n = node; n != null; n = n.Parent as TreeNodeBaseClass)
      {
        MAT.Data.IDataProvider dataProvider = n.Tag as MAT.Data.IDataProvider;
        if (dataProvider != null)
        {
          this.CurrentDataProvider = dataProvider;
          break;
        }
      }

      // raise SelectionChanged-Event
      if (SelectionChanged != null)
        SelectionChanged(this, new MAT.Document.ProjectNodeSelectionEventArgs(node != null ? node.DataObject : null));
    }

    private void tvwOverview_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
    {
      if (e.Button == MouseButtons.Right)
      {
        // Selecting the node first runs AfterSelect, so a context menu action aims at the clicked
        // node's provider.
        this.tvwOverview.SelectedNode = e.Node;

        ContextMenuStrip popup = e.Node.ContextMenuStrip;
        if (popup != null)
        {
          // The popup's Tag records which node it was opened for.
          popup.Tag = e.Node;
          popup.Show(this, e.Location);
        }
      }
    }

    private void tvwOverview_ItemDrag(object sender, ItemDragEventArgs e)
    {
      // The node decides through DoDrag whether its ClipboardData is added and may change the
      // effect; a node with a DataObject also adds that object under its own type and allows Link.
      TreeNodeBaseClass node = e.Item as TreeNodeBaseClass;

      if (node != null)
      {
        // setup the effects we want to do
        DragDropEffects effect = DragDropEffects.All;
        System.Windows.Forms.DataObject data = new System.Windows.Forms.DataObject();

        Common.Framework.ClipboardData clipData = new Common.Framework.ClipboardData();
        if (node.DoDrag(clipData, ref effect))
          data.SetData(clipData.GetType(), clipData);

        // allow to serach (eg Drag&drop an OPA into Google to search for the related formula
        if (node.DataObject != null)
        {
          effect |= DragDropEffects.Link;
          data.SetData(node.DataObject.GetType(), node.DataObject);
        }

        // start to drag...
        DoDragDrop(data, effect);
      }
    }


    private void tvwOverview_DragOver(object sender, DragEventArgs e)
    {
      // get the node
      TreeNodeBaseClass treeNode = this.tvwOverview.GetNodeAt(this.tvwOverview.PointToClient(new System.Drawing.Point(e.X, e.Y))) as TreeNodeBaseClass;
      if (treeNode != null)
      {
        // clipData is null when the drag carries no ClipboardData, and the node receives it as
        // null.
        Common.Framework.ClipboardData clipData = e.Data.GetData(typeof(Common.Framework.ClipboardData)) as Common.Framework.ClipboardData;
        treeNode.OnDragOver(e, clipData);
      }
      else
      {
        // Over empty space no drop is allowed.
        e.Effect = DragDropEffects.None;
      }
    }

    private void tvwOverview_DragDrop(object sender, DragEventArgs e)
    {
        // get the node
        TreeNodeBaseClass treeNode = this.tvwOverview.GetNodeAt(this.tvwOverview.PointToClient(new System.Drawing.Point(e.X, e.Y))) as TreeNodeBaseClass;
        // A drop that lands outside any node is ignored.
        if (treeNode != null)
        {
            Common.Framework.ClipboardData clipData = e.Data.GetData(typeof(Common.Framework.ClipboardData)) as Common.Framework.ClipboardData;
            treeNode.DoDrop(e.Data, clipData);
        }
    }

    protected override void Dispose(bool disposing)
    {
      // Unsubscribing from the plug-in first stops a later domain change from reaching the
      // disposed control.
      if (PlugIn != null)
        PlugIn.DataProviderDomainChanged -= MainWindowPlugin_DataProviderDomainChanged;

      tvwOverview.Dispose();
      // The tree is nulled before the two properties are cleared: their setters still detach the
      // event handlers, while the tree work is skipped by their null checks.
      this.tvwOverview = null;

      this.CurrentDataProvider = null;
      this.CurrentDomain = null;

      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Component Designer generated code

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
	    System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MAT.GuiLayer.InfoDockControl));
	    this.tvwOverview = new System.Windows.Forms.TreeView();
	    this.imlProjectTree = new System.Windows.Forms.ImageList(this.components);
	    this.toolStrip1 = new System.Windows.Forms.ToolStrip();
	    this.btnToggleOnline = new System.Windows.Forms.ToolStripButton();
	    this.btnData = new System.Windows.Forms.ToolStripDropDownButton();
	    this.btnDownload = new System.Windows.Forms.ToolStripMenuItem();
	    this.btnUpload = new System.Windows.Forms.ToolStripMenuItem();
	    this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
	    this.mnuWorkToReferencePage = new System.Windows.Forms.ToolStripMenuItem();
	    this.mnuReferenceToWorkPage = new System.Windows.Forms.ToolStripMenuItem();
	    this.btnProgram = new System.Windows.Forms.ToolStripDropDownButton();
	    this.mnuProgramFirmware = new System.Windows.Forms.ToolStripMenuItem();
	    this.toolStrip1.SuspendLayout();
	    this.SuspendLayout();
	    // 
	    // tvwOverview
	    // 
	    this.tvwOverview.AllowDrop = true;
	    resources.ApplyResources(this.tvwOverview, "tvwOverview");
	    this.tvwOverview.ImageList = this.imlProjectTree;
	    this.tvwOverview.Name = "tvwOverview";
	    this.tvwOverview.DragDrop += new System.Windows.Forms.DragEventHandler(this.tvwOverview_DragDrop);
	    this.tvwOverview.DragOver += new System.Windows.Forms.DragEventHandler(this.tvwOverview_DragOver);
	    this.tvwOverview.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvwOverview_AfterSelect);
	    this.tvwOverview.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.tvwOverview_NodeMouseClick);
	    this.tvwOverview.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.tvwOverview_ItemDrag);
	    // 
	    // imlProjectTree
	    // 
	    this.imlProjectTree.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
	    resources.ApplyResources(this.imlProjectTree, "imlProjectTree");
	    this.imlProjectTree.TransparentColor = global::System.Drawing.Color.Transparent;
	    // 
	    // toolStrip1
	    // 
	    this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnToggleOnline,
            this.btnData,
            this.btnProgram});
	    resources.ApplyResources(this.toolStrip1, "toolStrip1");
	    this.toolStrip1.Name = "toolStrip1";
	    // 
	    // btnToggleOnline
	    // 
	    resources.ApplyResources(this.btnToggleOnline, "btnToggleOnline");
	    this.btnToggleOnline.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
	    this.btnToggleOnline.Image = global::App.Properties.Resources.Offline;
	    this.btnToggleOnline.Name = "btnToggleOnline";
	    this.btnToggleOnline.Click += new System.EventHandler(this.btnToggleOnline_Click);
	    // 
	    // btnData
	    // 
	    this.btnData.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
	    this.btnData.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnDownload,
            this.btnUpload,
            this.toolStripSeparator1,
            this.mnuWorkToReferencePage,
            this.mnuReferenceToWorkPage});
	    resources.ApplyResources(this.btnData, "btnData");
	    this.btnData.Name = "btnData";
	    // 
	    // btnDownload
	    // 
	    this.btnDownload.Name = "btnDownload";
	    resources.ApplyResources(this.btnDownload, "btnDownload");
	    this.btnDownload.Click += new System.EventHandler(this.btnDownload_Click);
	    // 
	    // btnUpload
	    // 
	    this.btnUpload.Name = "btnUpload";
	    resources.ApplyResources(this.btnUpload, "btnUpload");
	    this.btnUpload.Click += new System.EventHandler(this.btnUpload_Click);
	    // 
	    // toolStripSeparator1
	    // 
	    this.toolStripSeparator1.Name = "toolStripSeparator1";
	    resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
	    // 
	    // mnuWorkToReferencePage
	    // 
	    this.mnuWorkToReferencePage.Name = "mnuWorkToReferencePage";
	    resources.ApplyResources(this.mnuWorkToReferencePage, "mnuWorkToReferencePage");
	    this.mnuWorkToReferencePage.Click += new System.EventHandler(this.mnuWorkToReferencePage_Click);
	    // 
	    // mnuReferenceToWorkPage
	    // 
	    this.mnuReferenceToWorkPage.Name = "mnuReferenceToWorkPage";
	    resources.ApplyResources(this.mnuReferenceToWorkPage, "mnuReferenceToWorkPage");
	    this.mnuReferenceToWorkPage.Click += new System.EventHandler(this.mnuReferenceToWorkPage_Click);
	    // 
	    // btnProgram
	    // 
	    this.btnProgram.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
	    this.btnProgram.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuProgramFirmware});
	    resources.ApplyResources(this.btnProgram, "btnProgram");
	    this.btnProgram.Name = "btnProgram";
	    // 
	    // mnuProgramFirmware
	    // 
	    this.mnuProgramFirmware.Name = "mnuProgramFirmware";
	    resources.ApplyResources(this.mnuProgramFirmware, "mnuProgramFirmware");
	    this.mnuProgramFirmware.Click += new System.EventHandler(this.mnuProgramFirmware_Click);
	    // 
	    // InfoDockControl
	    // 
	    resources.ApplyResources(this, "$this");
	    this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
	    this.BackColor = global::System.Drawing.SystemColors.ActiveBorder;
	    this.Controls.Add(this.tvwOverview);
	    this.Controls.Add(this.toolStrip1);
	    this.Name = "InfoDockControl";
	    this.toolStrip1.ResumeLayout(false);
	    this.toolStrip1.PerformLayout();
	    this.ResumeLayout(false);
	    this.PerformLayout();

    }

    #endregion

    // accesses objects
    public event EventHandler<MAT.Document.ProjectNodeSelectionEventArgs> SelectionChanged;

    // context of this view
    private Common.SmartList<object> mSelectionContainer = new Common.SmartList<object>();
    /// <summary>
    /// Change this only through CurrentDomain so the event subscriptions stay balanced.
    /// </summary>
    private MAT.Document.IDataProviderDomain mCurrentDomain;
    /// <summary>
    /// Change this only through CurrentDataProvider so the StatusUpdate subscription and the node
    /// fonts stay consistent.
    /// </summary>
    private MAT.Data.IDataProvider mCurrentDataProvider;
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.TreeView tvwOverview;
    private System.Windows.Forms.ImageList imlProjectTree;
    private System.Windows.Forms.ToolStrip toolStrip1;
    private System.Windows.Forms.ToolStripButton btnToggleOnline;
    private System.Windows.Forms.ToolStripDropDownButton btnData;
    private System.Windows.Forms.ToolStripMenuItem btnDownload;
    private System.Windows.Forms.ToolStripMenuItem btnUpload;
    private System.Windows.Forms.ToolStripDropDownButton btnProgram;
    private System.Windows.Forms.ToolStripMenuItem mnuProgramFirmware;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
    private System.Windows.Forms.ToolStripMenuItem mnuWorkToReferencePage;
    private System.Windows.Forms.ToolStripMenuItem mnuReferenceToWorkPage;

	}
}
