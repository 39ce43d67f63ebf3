/*
 * Keeps a tree view in a dockable panel in step with the project's recording setup folders and
 * recording setups, and lets the user add, remove, rename, move, start and stop measurements from
 * it. Assigning Project hooks the root folder's events and rebuilds the whole tree. After that,
 * folder, item and property change events add, remove, rename and re-sort single nodes, found
 * through two dictionaries that map model objects to their nodes. RecordingManager's start and
 * stop events add or remove recorder child nodes under the setup being recorded. RefreshControls
 * recomputes the toolbar button states from the current data provider, the selected node's tag and
 * any running recorder, and is called after most changes; context menu commands go to the main
 * view's selection commands.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;


using Common.Framework;
using Common.Framework.Document;
using Common.Framework.Localisation;
using Common.Controls;
using Common;

using MAT.Recording;

using MAT.Document;
using MAT.Data;

using CancelEventArgs = Common.CancelEventArgs;


namespace MAT.GuiLayer
{
    #region MeasurementDockControl class
    /// <summary>
    /// MeasurementDockControl
    /// </summary>  
    public partial class MeasurementDockControl : DockableUserControl, ILocalizable
    {
        #region class NodeSorter

        /// <summary>
        /// Orders sibling nodes when the tree sorts. Nodes whose tags have the same type compare by
        /// Text (setups, folders) or by URL (recorders). For mixed types a folder sorts before
        /// anything and a setup after anything. Example: folder "B" against setup "A" gives -1, so
        /// the folder comes first even though its name sorts later.
        /// </summary>
        private class NodeSorter : IComparer
        {
            #region IComparer Members

            public int Compare(System.Object x, System.Object y)
            {
                TreeNode node1 = x as TreeNode;
                TreeNode node2 = y as TreeNode;

                // Same concrete tag type: compare names; a shared type that is none of the three
                // falls through and ends at 0 below.
                if (node1.Tag.GetType() == node2.Tag.GetType())
                {
                    if (node1.Tag is RecordingSetup)
                        return string.Compare((node1.Tag as RecordingSetup).Text, (node2.Tag as RecordingSetup).Text);
                    else if (node1.Tag is RecordingSetupFolder)
                        return string.Compare((node1.Tag as RecordingSetupFolder).Text, (node2.Tag as RecordingSetupFolder).Text);
                    else if (node1.Tag is IRecorder)
                        return string.Compare((node1.Tag as IRecorder).URL, (node2.Tag as IRecorder).URL);
                }

                //handle folders before items
                if (node1.Tag is RecordingSetupFolder)
                    return -1;
                else if (node1.Tag is RecordingSetup)
                    return 1;

                // Reached when node1 holds a recorder (or an unmatched type) and node2 has a
                // different type; 0 leaves the two unordered relative to each other.
                return 0;
            }

            #endregion
        }

        #endregion

        /// <summary>
        /// Assigned to this control's Guid property in the constructor.
        /// </summary>
        public static readonly Guid GUID = new Guid("5A311B14-7835-459d-9E04-7612DB19E9E1");


        #region fields

        /// <summary>
        /// Backing field of CurrentRecordingSetup; null whenever the selected node is a folder or
        /// recorder, because AfterSelect assigns Tag as RecordingSetup.
        /// </summary>
        private MAT.Document.RecordingSetup mCurrentRecordingSetup = null;
        /// <summary>
        /// Reused list handed to the main view as its selection container; UpdatePropertyGrid
        /// clears it before adding, so it holds at most one object, the selected node's tag.
        /// </summary>
        private Common.SmartList<object> mSelectionContainer = new SmartList<object>();

        /// <summary>
        /// Lets event handlers that receive a setup find its node without walking the tree; entries
        /// are added when nodes are created, removed with them, and cleared on a full rebuild.
        /// Dictionary.Add throws if the same setup is added twice.
        /// </summary>
        private Dictionary<IRecordingSetup, TreeNode> mRecordingSetupTreeNodes = new Dictionary<IRecordingSetup, TreeNode>();
        /// <summary>
        /// Same role for folders; the project's root folder never has an entry, since only its
        /// descendants get nodes.
        /// </summary>
        private Dictionary<RecordingSetupFolder, TreeNode> mRecordingSetupFoldersTreeNodes = new Dictionary<RecordingSetupFolder, TreeNode>();

        /// <summary>
        /// Remembered so its StatusChanged handler can be detached when the plugin switches
        /// providers.
        /// </summary>
        private IOnlineDataProvider mRegisteredOnlineDataProvider = null;

        private Project mProject;

        /// <summary>
        /// Node-specific context menu merged into cmnContextMenu during Opening; kept so Closed can
        /// undo exactly that merge.
        /// </summary>
        private ContextMenuStrip mMergedMenu = null;

        #endregion

        #region constructor

        /// <summary>
        /// Hooks plugin and recording manager events, builds the designer controls, then sets
        /// button states. RefreshControls must run after InitializeComponent because it writes
        /// Enabled on the toolbar buttons created there. The tree stays empty until Project is
        /// assigned.
        /// </summary>
        public MeasurementDockControl()
        {
            MATPlugin.PlugIn.ProjectChanged += new EventHandler<EventArgs>(PlugIn_ProjectChanged);
            MATPlugin.PlugIn.CurrentDataProviderChanged += new EventHandler(PlugIn_CurrentDataProviderChanged);

            RecordingManager.RecorderStarted += new EventHandler(Recorder_Started);
            RecordingManager.RecorderStopped += new EventHandler(Recorder_Stopped);
            

            InitializeComponent();

            this.Guid = GUID;

            RefreshControls();

            // Setting TreeViewNodeSorter makes the tree sort with NodeSorter; later sorts come
            // from SortTreeView after renames.
            tvwMeasurements.TreeViewNodeSorter = new NodeSorter();
        }


        #endregion

        #region public properties

        /// <summary>
        /// Null when there is no plugin or no current provider; RefreshControls and
        /// StartMeasurement cast the result to IRecordingProvider and treat a failed cast as
        /// "cannot record".
        /// </summary>
        public IDataProvider CurrentDataProvider
        {
            get
            {
                if (MATPlugin.PlugIn != null && MATPlugin.PlugIn.CurrentDataProvider != null)
                    return MATPlugin.PlugIn.CurrentDataProvider.IDataProvider;
                else
                    return null;
            }
        }

        public Project Project
        {
            get { return mProject; }
            // Moves the five folder handlers from the old root folder to the new one, then
            // rebuilds the tree and button states.
            set
            {
                // Avoids a second rebuild and a double subscription to the same root folder when
                // the same project is assigned again.
                if (mProject == value) return;

                // Project still returns the old value here, so this detaches from the previous
                // root folder.
                if (Project != null)
                    UnregisterSetupFolderEvents(Project.RecordingSetupFolder);
               
                mProject = value;
                
                // Only the root folder is hooked here; its subfolders are hooked by
                // BuildRecordingSetupTree during the rebuild below.
                if (Project != null)
                    RegisterSetupFolderEvents(Project.RecordingSetupFolder);

                // The rebuild first unhooks every folder and setup tracked in the dictionaries; a
                // null project leaves an empty tree.
                UpdateMeasurementTreeView();

                RefreshControls();                
            }
        }

        RecordingSetup CurrentRecordingSetup
        {
            get
            {
                return mCurrentRecordingSetup;
            }
            // Assigning the same setup again does nothing, so callers that need the grid and
            // buttons updated regardless call UpdatePropertyGrid and RefreshControls themselves.
            set
            {
                if (mCurrentRecordingSetup != value)
                {
                    mCurrentRecordingSetup = value;
                    OnCurrentMeasurementSetupChanged();
                    UpdatePropertyGrid();
                }
            }
        }

        #endregion

        #region public methods

        /// <summary>
        /// Only the toolbar depends on the current setup here, so a change just recomputes the
        /// button states.
        /// </summary>
        private void OnCurrentMeasurementSetupChanged()
        {
            RefreshControls();
        }

        #endregion

        #region event methods

        /// <summary>
        /// Chooses where the new setup goes: into the selected folder, into the selected setup's
        /// parent folder, or, with nothing or a recorder node selected, into a new folder created
        /// under the project root. This method never touches the tree; nodes are added by the
        /// folder and item list-change handlers. ShowMeasurementWorksheet then opens the worksheet
        /// of CurrentRecordingSetup, which follows the tree selection.
        /// </summary>
        private void tsbAddMeasurement_Click(object sender, EventArgs e)
        {            
            RecordingSetupFolder folder = null;
            RecordingSetup setup = null;
            if (tvwMeasurements.SelectedNode != null)
            {
                folder = tvwMeasurements.SelectedNode.Tag as RecordingSetupFolder;
                setup = tvwMeasurements.SelectedNode.Tag as RecordingSetup;
            }

            RecordingSetup newMeasurement = new RecordingSetup();
            newMeasurement.Text = App.Properties.Resources.strNewMeasurementWorkbook;
            if (folder != null)            
                folder.Items.Add(newMeasurement);
            else if (setup != null)
                (setup.Parent as RecordingSetupFolder).Items.Add(newMeasurement);
            else
            {
               // Fallback for no usable selection: the new folder is added to the root first, then
               // receives the setup.
               folder = new RecordingSetupFolder(App.Properties.Resources.strNewRecordingSetupFolder);
                Project.RecordingSetupFolder.Folders.Add(folder);
                folder.Items.Add(newMeasurement);
            }


            ShowMeasurementWorksheet();

        }

        /// <summary>
        /// Deletion goes through the tag's own Delete; the BeforeDelete handlers in this class ask
        /// for confirmation and the list-change handlers remove the node and pick the next
        /// selection.
        /// </summary>
        private void tsbRemoveMeasurement_Click(object sender, EventArgs e)
        {
            if (tvwMeasurements.SelectedNode == null) return;
            
                
            if (tvwMeasurements.SelectedNode.Tag is IClipboardCommands)                              
            (tvwMeasurements.SelectedNode.Tag as IClipboardCommands).Delete();            
        }

        /// <summary>
        /// Selecting a folder or recorder node sets CurrentRecordingSetup to null. The grid and
        /// buttons are updated here as well because the setter skips them when the setup has not
        /// changed.
        /// </summary>
        private void tvwMeasurements_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (e.Node != null)
                CurrentRecordingSetup = e.Node.Tag as RecordingSetup;

            UpdatePropertyGrid();
      
            RefreshControls();
        }

        /// <summary>
        /// Records the current setup to a file target.
        /// </summary>
        private void tsmSaveToFile_Click(object sender, EventArgs e)
        {
            StartMeasurement(MAT.Data.eConnectionTarget.File);
        }

        /// <summary>
        /// Records the current setup to the WDS connection target.
        /// </summary>
        private void tsmSaveToConnection_Click(object sender, EventArgs e)
        {
            StartMeasurement(MAT.Data.eConnectionTarget.WDS);
        }

        /// <summary>
        /// A recorder node stops only that recorder; a setup node stops every recorder among its
        /// direct child nodes, which AddRecorderNode created.
        /// </summary>
        private void tsbStopMeasurement_Click(object sender, EventArgs e)
        {
            if (tvwMeasurements.SelectedNode.Tag is IRecorder)            
                (tvwMeasurements.SelectedNode.Tag as IRecorder).Stop();
            else if (tvwMeasurements.SelectedNode.Tag is RecordingSetup)
            {
                foreach (TreeNode node in tvwMeasurements.SelectedNode.Nodes)
                    if (node.Tag is IRecorder)
                        (node.Tag as IRecorder).Stop();
            }            
        }

        /// <summary>
        /// Opening the worksheet is left to the setup; this control listens to its DoSelect event
        /// in RecordingSetup_DoSelect, which finds or builds the workbook.
        /// </summary>
        private void ShowMeasurementWorksheet()
        {
            if (CurrentRecordingSetup == null) return;

            CurrentRecordingSetup.Select();            
        }

        private void tvwMeasurements_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            ShowMeasurementWorksheet();
        }

        private void PlugIn_ProjectChanged(object sender, EventArgs e)
        {
            // The Project setter ignores an unchanged project, so repeated notifications do not
            // rebuild the tree.
            this.Project = MATPlugin.PlugIn.Project;
        }

        /// <summary>
        /// Detaches the status handler from the previous online provider before attaching to the
        /// new one, so at most one provider refreshes this control. Removing with a new delegate
        /// works because delegates compare by target and method.
        /// </summary>
        private void PlugIn_CurrentDataProviderChanged(object sender, EventArgs e)
        {
            if (mRegisteredOnlineDataProvider != null)
            {
                mRegisteredOnlineDataProvider.StatusChanged -= new EventHandler<MAT.Data.StatusChangedEventArgs>(CurrentDataProvider_StatusChanged);
            }

            // Providers that are not online leave the field null, and no status handler is
            // attached.
            mRegisteredOnlineDataProvider = this.CurrentDataProvider as IOnlineDataProvider;

            if (mRegisteredOnlineDataProvider != null)
            {
                mRegisteredOnlineDataProvider.StatusChanged += new EventHandler<MAT.Data.StatusChangedEventArgs>(CurrentDataProvider_StatusChanged);
            }

            RefreshControls();
        }

        /// <summary>
        /// Sender is the recorder; AddRecorderNode ignores a null sender. The node is always added,
        /// but buttons are refreshed only when the recorder belongs to the current provider, since
        /// only that provider drives their state.
        /// </summary>
        private void Recorder_Started(object sender, EventArgs e)
        {
            IRecorder recorder = sender as IRecorder;

            AddRecorderNode(recorder);


            if (recorder.DataProvider == CurrentDataProvider) 
            RefreshControls();            
        }

        /// <summary>
        /// Mirror of Recorder_Started: the recorder node is removed, then buttons refresh if the
        /// recorder used the current provider.
        /// </summary>
        private void Recorder_Stopped(object sender, EventArgs e)
        {
            IRecorder recorder = sender as IRecorder;

            RemoveRecorderNode(recorder);

            if (recorder.DataProvider == CurrentDataProvider) 
            RefreshControls();
        }

        private void CurrentDataProvider_StatusChanged(object sender, MAT.Data.StatusChangedEventArgs e)
        {
            RefreshControls();
        }

        /// <summary>
        /// Renames the folder's node at once, then posts the sort to the current synchronization
        /// context so it runs later from the message loop. This keeps the sort out of the current
        /// call chain, which is AfterLabelEdit when the rename came from the tree.
        /// </summary>
        private void RecordingSetupFolder_FolderPropertyChanged(object sender, ItemPropertyChangedEventArgs e)
        {
            RecordingSetupFolder setupFolder = e.Instance as RecordingSetupFolder;

            if (e.PropertyName == "Text")
            {
                GetRecordingSetupFolderNode(setupFolder).Text = setupFolder.Text;

                System.Threading.SynchronizationContext.Current.Post((o) =>
                    {
                        SortTreeView();
                    }, null);

            }
        }

        /// <summary>
        /// Chooses what to select after a node is removed: next sibling, else previous sibling,
        /// else parent. Null only for a lone top-level node. It has to be called before the node is
        /// removed, while its siblings and parent are still linked.
        /// </summary>
        private TreeNode GetNextAvailableNode(TreeNode node)
        {
            if (node.NextNode != null)
                return node.NextNode;
            //otherwise try previous node
            else if (node.PrevNode != null)
                return node.PrevNode;
            //otherwise try the parent
            else if (node.Parent != null)
                return node.Parent;

            return null;
        }

        /// <summary>
        /// Adds or removes one folder node when a folder's subfolder list changes. On Add the new
        /// folder is hooked, its node is placed under its parent's node and selected. On Remove the
        /// folder is unhooked, its node removed and the next available node selected.
        /// </summary>
        private void RecordingSetupFolder_FolderListChanged(object sender, SmartListEventArgs e)
        {
            RecordingSetupFolder childFolder = e.Item as RecordingSetupFolder;

            TreeNode childNode = null;
            
            switch (e.Action)
            {
                case SmartListAction.Add:
                    //handle events                
                    RegisterSetupFolderEvents(childFolder);
                    //new node
                    childNode = CreateRecordSetupFolderNode(childFolder);

                    //add node to tree
                    TreeNode parentNode = GetRecordingSetupFolderNode(childFolder.Parent as RecordingSetupFolder);
                    // The project's root folder has no node, so its direct subfolders are placed
                    // at the top level of the tree.
                    if (parentNode == null)
                        tvwMeasurements.Nodes.Add(childNode);
                    else
                        parentNode.Nodes.Add(childNode);
                    // Registering the node makes the folder's later events able to find it; a
                    // duplicate folder makes Add throw.
                    mRecordingSetupFoldersTreeNodes.Add(childFolder, childNode);
                    
                    //select the chidl folder
                    tvwMeasurements.SelectedNode = childNode;
                    // EnsureVisible expands collapsed ancestors and scrolls the new node into
                    // view; Expand then opens the folder itself.
                    childNode.EnsureVisible();

                    childNode.Expand();
                    break;

                case SmartListAction.Remove:                    
                    UnregisterSetupFolderEvents(childFolder);
                    
                    childNode = GetRecordingSetupFolderNode(childFolder);

                    // Computed before Remove, since a detached node no longer has siblings or a
                    // parent.
                    TreeNode nodeToSelect = GetNextAvailableNode(childNode);

                    childNode.Remove();

                    //try to select next available node, otherwise deselect
                    if (nodeToSelect == null)
                    {
                        // No new node is selected here, so the property grid and buttons are
                        // updated directly.
                        UpdatePropertyGrid();
                        RefreshControls();
                    }
                    else
                        tvwMeasurements.SelectedNode = nodeToSelect;

                    mRecordingSetupFoldersTreeNodes.Remove(childFolder);
                    break;
            }

        }

        /// <summary>
        /// Sort() reorders every level using NodeSorter; the selected node is captured first and
        /// reassigned afterwards so the same object stays selected.
        /// </summary>
        private void SortTreeView()
        {
            //work around restoring treeView sorting issue
            TreeNode selectedTreeNode = tvwMeasurements.SelectedNode;
                tvwMeasurements.Sort();
                tvwMeasurements.SelectedNode = selectedTreeNode;
        }

        /// <summary>
        /// Same as the folder rename handler, for setups: the node text follows the setup's Text,
        /// and the re-sort is posted to run later.
        /// </summary>
        private void RecordingSetupFolder_ItemPropertyChanged(object sender, ItemPropertyChangedEventArgs e)
        {
            RecordingSetup recordSetup = e.Instance as RecordingSetup;

            if (e.PropertyName == "Text")
            {

                GetRecordingSetupNode(recordSetup).Text = recordSetup.Text;

                System.Threading.SynchronizationContext.Current.Post((o) =>
                {
                    SortTreeView();
                }, null);
            }

        }

        /// <summary>
        /// Adds or removes one setup node when a folder's item list changes, and subscribes or
        /// unsubscribes the three setup handlers. These subscriptions must match those in
        /// BuildRecordingSetupTree and UpdateMeasurementTreeView, or handlers would be left
        /// attached or attached twice.
        /// </summary>
        private void RecordingSetupFolder_ItemListChanged(object sender, SmartListEventArgs e)
        {
            RecordingSetup recordSetup = e.Item as RecordingSetup;

            TreeNode childNode = null;

            switch (e.Action)
            {
                case SmartListAction.Add:
                    //new node
                    childNode = CreateRecordSetupNode(recordSetup);
                    //handle events
                    recordSetup.RecordingEntries.ListChanged += new ListChangedEventHandler(RecordingEntries_ListChanged);
                    // Asks for confirmation before the setup is deleted.
                    recordSetup.BeforeDelete += new EventHandler<CancelEventArgs>(recordingSetup_BeforeDelete);
                    // Opens the setup's workbook when the setup is selected.
                    recordSetup.DoSelect += new EventHandler(RecordingSetup_DoSelect);

                    //now add node to the right place
                    TreeNode parentNode = GetRecordingSetupFolderNode(recordSetup.Parent as RecordingSetupFolder);
                    // A setup directly in the project root has no parent node and goes at the top
                    // level.
                    if (parentNode == null)                    
                    tvwMeasurements.Nodes.Add(childNode);
                    else
                        parentNode.Nodes.Add(childNode);

                    mRecordingSetupTreeNodes.Add(recordSetup, childNode);

                    //select the new item
                    tvwMeasurements.SelectedNode = childNode;
                    childNode.EnsureVisible();
                    break;

                case SmartListAction.Remove:
                    //handle events
                    recordSetup.RecordingEntries.ListChanged -= new ListChangedEventHandler(RecordingEntries_ListChanged);
                    recordSetup.BeforeDelete -= new EventHandler<CancelEventArgs>(recordingSetup_BeforeDelete);
                    recordSetup.DoSelect -= new EventHandler(RecordingSetup_DoSelect);

                    //close any measurement worksheet
                    MeasurementWorkbook measurementWorkbook = GetMeasurementWorkbook(recordSetup);
                    // Closes the workbook showing this setup, so no worksheet remains open for a
                    // removed setup.
                    if (measurementWorkbook != null)
                        measurementWorkbook.Delete();

                    childNode = GetRecordingSetupNode(recordSetup);

                    TreeNode nodeToSelect = GetNextAvailableNode(childNode);

                    childNode.Remove();
                    
                    //try to select next available node, otherwise deselect
                    if (nodeToSelect == null)
                    {
                        UpdatePropertyGrid();
                        RefreshControls();
                    }
                    else
                        tvwMeasurements.SelectedNode = nodeToSelect;

                    
                    // The dictionary entry goes last, after the node is gone and the selection has
                    // moved.
                    mRecordingSetupTreeNodes.Remove(recordSetup);

                    break;

            }
                     
        }
        
        /// <summary>
        /// Makes the sender the current setup, then reuses the desktop workbook whose first
        /// worksheet shows it. If there is none, a new workbook named after the setup gets a
        /// MeasurementWorksheet and is added to the desktop section. The workbook is then selected.
        /// The new worksheet is built from mCurrentRecordingSetup, which equals the sender after
        /// the assignment above.
        /// </summary>
        private void RecordingSetup_DoSelect(object sender, EventArgs e)
        {
            RecordingSetup measurementSetup = sender as RecordingSetup;

            if (mCurrentRecordingSetup != measurementSetup)
                CurrentRecordingSetup = measurementSetup;

            MeasurementWorkbook measurementWorkbook = GetMeasurementWorkbook(measurementSetup);
            MeasurementWorksheet measurementView = null;

            if (measurementWorkbook == null)
            {
                measurementWorkbook = new MeasurementWorkbook();
                measurementWorkbook.Text = measurementSetup.Text;
            }

            // A workbook from GetMeasurementWorkbook always has a matching MeasurementWorksheet
            // first, so only a new workbook reaches the creation branch below.
            if (measurementWorkbook.Worksheets.Count > 0)
                measurementView = measurementWorkbook.Worksheets[0] as MeasurementWorksheet;

            if (measurementView == null)
            {
                measurementView = new MeasurementWorksheet(this.mCurrentRecordingSetup);
                measurementWorkbook.Worksheets.Add(measurementView);

                GetDesktopSection().Workbooks.Add(measurementWorkbook);
            }            

            measurementWorkbook.Select();
            
        }

        /// <summary>
        /// Cancels the deletion unless the user confirms with OK; affected objects that are not
        /// RecordingSetup leave Cancel unchanged.
        /// </summary>
        private void recordingSetup_BeforeDelete(object sender, CancelEventArgs e)
        {
            string question = string.Empty;

            MAT.Document.RecordingSetup recordingSetup = e.AffectedObject as MAT.Document.RecordingSetup;
            if (recordingSetup != null)
            {
                question = string.Format("Do you want to delete {0}?", recordingSetup.Text);

                DialogResult result = MessageBox.Show(question, "MAT", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);

                if (DialogResult.OK == result)
                    e.Cancel = false;
                else
                    e.Cancel = true;
            }
        }

        /// <summary>
        /// Adding or removing recording entries can change whether Start is enabled, which needs at
        /// least one entry.
        /// </summary>
        private void RecordingEntries_ListChanged(object sender, ListChangedEventArgs e)
        {
            RefreshControls();
        }

        #endregion

        #region private methods

        #region recorder tree nodes

        /// <summary>
        /// Marks the recorded setup's node with a tomato background and adds a child node showing
        /// the recorder's URL, tagged with the recorder so Stop can find it. If the setup has no
        /// node in this tree, nothing is shown.
        /// </summary>
        private void AddRecorderNode(IRecorder recorder)
        {
            if (recorder == null) return;

            TreeNode recordingSetupNode = GetRecordingSetupNode(recorder.RecordingSetup);
            if (recordingSetupNode != null)
            {

                recordingSetupNode.BackColor = Color.Tomato;

                //Create a mnuStop node under the originating node
                TreeNode childNode = new TreeNode();
                childNode.Text =  recorder.URL;
                childNode.Tag = recorder;
                recordingSetupNode.Nodes.Add(childNode);
                recordingSetupNode.Expand();
            }
        }

        /// <summary>
        /// Removes the first child node tagged with this recorder. The background is reset only
        /// when no child nodes remain, so with two recorders on one setup the colour stays until
        /// both have stopped.
        /// </summary>
        private void RemoveRecorderNode(IRecorder recorder)
        {
            if (recorder == null) return;

            TreeNode recordingSetupNode = GetRecordingSetupNode(recorder.RecordingSetup);
            if (recordingSetupNode != null)
            {
                TreeNode nodeToRemove = null;

                foreach (TreeNode node in recordingSetupNode.Nodes)
                    if (node.Tag as IRecorder == recorder)
                    {
                        nodeToRemove = node;
                        break;
                    }

                if (nodeToRemove != null)
                {
                    recordingSetupNode.Nodes.Remove(nodeToRemove);
                    if (recordingSetupNode.Nodes.Count == 0)
                        recordingSetupNode.BackColor = Color.Transparent;
                }

            }
        }

        #endregion

        #region node lookups

        /// <summary>
        /// TryGetValue leaves value null when the setup has no node.
        /// </summary>
        private TreeNode GetRecordingSetupNode(MAT.Document.IRecordingSetup setup)
        {
            TreeNode value = null;

            mRecordingSetupTreeNodes.TryGetValue(setup, out value);

            return value;
        }


        /// <summary>
        /// Returns null for the project's root folder, which callers use to place children at the
        /// top level.
        /// </summary>
        private TreeNode GetRecordingSetupFolderNode(RecordingSetupFolder setupFolder)
        {
            TreeNode value = null;

            mRecordingSetupFoldersTreeNodes.TryGetValue(setupFolder, out value);

            return value;
        }

        
        #endregion        

        /// <summary>
        /// refresh controls
        /// in WPF this refresh is done automatically by the system
        /// </summary>
        private void RefreshControls()
        {
            
            // All button states depend on the current provider being an IRecordingProvider;
            // without one the add, start, stop and remove buttons end up disabled.
            IRecordingProvider recordingProvider = this.CurrentDataProvider as IRecordingProvider;            

            tsbAddMeasurement.Enabled = recordingProvider != null;
            
            /* current recording setup / measurement
             * tvw selected node / info
             * measurement workbook selected node / info
             */
            bool startMeasurement = false;
            // All three flags stay false for no selection or an unknown tag type.
            bool stopMeasurement = false;
            bool removeMeasurement = false;

            if (recordingProvider != null && tvwMeasurements.SelectedNode != null)
            {
                if (tvwMeasurements.SelectedNode.Tag is RecordingSetup)
                {
                    // Start needs a provider able to record, no recorder already running on it, a
                    // current setup, and at least one recording entry. Example: an idle provider
                    // with a selected setup holding 0 entries leaves Start disabled.
                    startMeasurement = recordingProvider.CanRecord && recordingProvider.Recorder == null && CurrentRecordingSetup != null && CurrentRecordingSetup.RecordingEntries.Count > 0;
                    // Stop is offered only when the provider's running recorder is recording
                    // exactly the current setup.
                    stopMeasurement = recordingProvider.Recorder != null && recordingProvider.Recorder.RecordingSetup == CurrentRecordingSetup;

                    // A setup that is being recorded cannot be removed.
                    removeMeasurement = !stopMeasurement;

                }
                else
                    if (tvwMeasurements.SelectedNode.Tag is IRecorder)
                    {
                        // Recorder nodes can be stopped while running and are never removable from
                        // here.
                        stopMeasurement = (tvwMeasurements.SelectedNode.Tag as IRecorder).IsRunning;
                    }
                    else
                        //MeasurementSetupFolder
                        if (tvwMeasurements.SelectedNode.Tag is RecordingSetupFolder)
                        {
                            // A folder is removable unless the provider's running recorder uses
                            // one of its items; only the folder's direct Items are checked, not
                            // setups in its subfolders.
                            removeMeasurement = true;
                            if (recordingProvider.Recorder != null)
                            {
                                RecordingSetupFolder folder = tvwMeasurements.SelectedNode.Tag as RecordingSetupFolder;
                                foreach (RecordingSetup setup in folder.Items)
                                {
                                    if (recordingProvider.Recorder.RecordingSetup == setup)
                                    {
                                        removeMeasurement = false;
                                        break;
                                    }
                                }
                            }
                        }
            }

            tsdStartMeasurement.Enabled = startMeasurement;
            tsbStopMeasurement.Enabled = stopMeasurement;
            tsbRemoveMeasurement.Enabled = removeMeasurement;
        }

        /// <summary>
        /// Updates the PropertyGrid.
        /// </summary>
        private void UpdatePropertyGrid()
        {
            // Only setup and folder tags go to the main view's property grid; a recorder node or
            // no selection clears it with null.
            if (tvwMeasurements.SelectedNode != null && (tvwMeasurements.SelectedNode.Tag is RecordingSetup || tvwMeasurements.SelectedNode.Tag is RecordingSetupFolder))
            {
                mSelectionContainer.Clear();
                mSelectionContainer.Add(tvwMeasurements.SelectedNode.Tag);
                MATPlugin.PlugIn.MainView.SelectionContainer = mSelectionContainer;
            }
            else
                MATPlugin.PlugIn.MainView.SelectionContainer = null;
        }

        /// <summary>
        /// Matches the exact type DesktopSection, so derived section types are not returned; null
        /// when the document has none.
        /// </summary>
        private DesktopSection GetDesktopSection()
        {
            foreach (IDocumentSection section in MATPlugin.PlugIn.MainView.Document.Sections)
            {
                if (section.GetType() == typeof(DesktopSection))
                    return section as DesktopSection;
            }

            return null;
        }

        /// <summary>
        /// Scans the desktop workbooks, skipping those without worksheets, and matches on the first
        /// worksheet's setup. The loop does not stop at a match, so if several workbooks show the
        /// same setup the last one is returned; null when none does.
        /// </summary>
        private MeasurementWorkbook GetMeasurementWorkbook(IRecordingSetup measurementSetup)
        {
            MeasurementWorkbook measurementWorkbook = null;
            MeasurementWorksheet measurementView = null;

            foreach (IWorkbook workbook in GetDesktopSection().Workbooks)
            {
                if (workbook.Worksheets == null || workbook.Worksheets.Count == 0) continue;

                measurementView = workbook.Worksheets[0] as MeasurementWorksheet;

                if (measurementView != null && measurementView.MeasurementSetup == measurementSetup)
                    measurementWorkbook = workbook as MeasurementWorkbook;
            }

            return measurementWorkbook;
        }

        /// <summary>
        /// Hooks all five folder events; UnregisterSetupFolderEvents removes the same five, and the
        /// two lists must stay in step.
        /// </summary>
        private void RegisterSetupFolderEvents(RecordingSetupFolder setupFolder)
        {
            setupFolder.BeforeDelete += new EventHandler<CancelEventArgs>(setupFolder_BeforeDelete);
            setupFolder.FolderListChanged +=new EventHandler<SmartListEventArgs>(RecordingSetupFolder_FolderListChanged);
            setupFolder.FolderPropertyChanged += new EventHandler<ItemPropertyChangedEventArgs>(RecordingSetupFolder_FolderPropertyChanged);
            setupFolder.ItemListChanged+=new EventHandler<SmartListEventArgs>(RecordingSetupFolder_ItemListChanged);
            setupFolder.ItemPropertyChanged += new EventHandler<ItemPropertyChangedEventArgs>(RecordingSetupFolder_ItemPropertyChanged);
        }

        /// <summary>
        /// Confirms folder deletion, with a stronger warning when the folder still has items or
        /// subfolders. Example: a folder holding one setup gets the "contains still elements"
        /// question. Cancel is set unless OK is chosen.
        /// </summary>
        private void setupFolder_BeforeDelete(object sender, CancelEventArgs e)
        {
            string question = string.Empty;

            RecordingSetupFolder folder = e.AffectedObject as RecordingSetupFolder;
            if (folder != null)
            {

                question = folder.Items.Count > 0 || folder.Folders.Count > 0 ? string.Format("{0} contains still elements! Do you realy want to delete this folder?", folder.Text) : string.Format("Do you want to delete {0}?", folder.Text);

                DialogResult result = MessageBox.Show(question, "MAT", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);

                if (DialogResult.OK == result)
                    e.Cancel = false;
                else
                    e.Cancel = true;
            }
        }

        private void UnregisterSetupFolderEvents(RecordingSetupFolder setupFolder)
        {
            setupFolder.BeforeDelete -= new EventHandler<CancelEventArgs>(setupFolder_BeforeDelete);
            setupFolder.ItemListChanged -= new EventHandler<SmartListEventArgs>(RecordingSetupFolder_ItemListChanged);
            setupFolder.ItemPropertyChanged -= new EventHandler<ItemPropertyChangedEventArgs>(RecordingSetupFolder_ItemPropertyChanged);
            setupFolder.FolderListChanged -= new EventHandler<SmartListEventArgs>(RecordingSetupFolder_FolderListChanged);
            setupFolder.FolderPropertyChanged -= new EventHandler<ItemPropertyChangedEventArgs>(RecordingSetupFolder_FolderPropertyChanged);
        }

        /// <summary>
        /// ImageIndex 1 is the folder.png entry in imlTreeView, used both selected and unselected.
        /// </summary>
        private TreeNode CreateRecordSetupFolderNode(RecordingSetupFolder setupFolder)
        {
            return new TreeNode()
            {
                Tag = setupFolder,
                Text = setupFolder.Text,
                ImageIndex = 1,
                SelectedImageIndex = 1
            };            
        }
        
        /// <summary>
        /// ImageIndex 0 is the chart_curve.png entry in imlTreeView.
        /// </summary>
        private TreeNode CreateRecordSetupNode(IRecordingSetup recordSetup)
        {
            return new TreeNode()
            {
                Tag = recordSetup,
                Text = recordSetup.Text,
                ImageIndex = 0,
                SelectedImageIndex = 0
            };
        }

        /// <summary>
        /// Depth-first build: each subfolder is hooked and its subtree built before its node is
        /// added, then the folder's setups are added with their three handlers. The folder passed
        /// in gets no node; the Project setter hooks the root itself.
        /// </summary>
        private void BuildRecordingSetupTree(TreeNodeCollection treeNodes, RecordingSetupFolder setupFolderRoot)
        {
            TreeNode node = null;
            foreach (RecordingSetupFolder childFolder in setupFolderRoot.Folders)
            {
                node = CreateRecordSetupFolderNode(childFolder);
                //handle events
                RegisterSetupFolderEvents(childFolder);
                //recursive call
                BuildRecordingSetupTree(node.Nodes, childFolder);
                // Registered after the recursive call, so the subtree is complete by then.
                mRecordingSetupFoldersTreeNodes.Add(childFolder, node);
                treeNodes.Add(node);
            }

            foreach (RecordingSetup recordSetup in setupFolderRoot.Items)
            {
                node = CreateRecordSetupNode(recordSetup);
                recordSetup.RecordingEntries.ListChanged += new ListChangedEventHandler(RecordingEntries_ListChanged);
                recordSetup.BeforeDelete += new EventHandler<CancelEventArgs>(recordingSetup_BeforeDelete);
                recordSetup.DoSelect += new EventHandler(RecordingSetup_DoSelect);

                mRecordingSetupTreeNodes.Add(recordSetup, node);

                treeNodes.Add(node);
            }
        }

        /// <summary>
        /// Unhooks every folder and setup found in the dictionaries, clears them and the tree, then
        /// rebuilds from the current project. The root folder is not in the dictionaries; the
        /// Project setter handles its events.
        /// </summary>
        private void UpdateMeasurementTreeView()
        {
            // Mono keeps the selected node of the cleared tree
            tvwMeasurements.SelectedNode = null;
            foreach (RecordingSetupFolder folder in mRecordingSetupFoldersTreeNodes.Keys)
                UnregisterSetupFolderEvents(folder);

            foreach (IRecordingSetup key in mRecordingSetupTreeNodes.Keys)
            {
                RecordingSetup recordSetup = key as RecordingSetup;
                // The handlers were attached on RecordingSetup objects, so any other
                // IRecordingSetup key is skipped.
                if (recordSetup == null) continue;
                recordSetup.RecordingEntries.ListChanged -= new ListChangedEventHandler(RecordingEntries_ListChanged);
                recordSetup.BeforeDelete -= new EventHandler<CancelEventArgs>(recordingSetup_BeforeDelete);
                recordSetup.DoSelect -= new EventHandler(RecordingSetup_DoSelect);
            }

            mRecordingSetupFoldersTreeNodes.Clear();
            mRecordingSetupTreeNodes.Clear();

            tvwMeasurements.Nodes.Clear();

            if (Project != null)
                BuildRecordingSetupTree(tvwMeasurements.Nodes, Project.RecordingSetupFolder);
        }

        /// <summary>
        /// Builds the URL for the chosen target from the current setup and asks RecordingManager to
        /// start a recorder; the tree node appears when RecorderStarted fires. Does nothing without
        /// a current setup or a recording-capable provider.
        /// </summary>
        private void StartMeasurement(eConnectionTarget connectionTarget)
        {
            
            IRecordingProvider recordingProvider = this.CurrentDataProvider as IRecordingProvider;

            if (CurrentRecordingSetup == null || recordingProvider == null) return;

            string url = CurrentRecordingSetup.BuildUrl(connectionTarget);
            
            RecordingManager.StartRecorder(this.CurrentDataProvider, CurrentRecordingSetup, url);
        }

        #region tvwMeasurements drag n drop

        /// <summary>
        /// Starts a move drag for setup nodes only. When the setup can be copied and deleted, the
        /// data object carries a ClipboardData copy plus the setup itself keyed by its own type;
        /// otherwise an empty data object is dragged.
        /// </summary>
        private void tvwMeasurements_ItemDrag(object sender, ItemDragEventArgs e)
        {
            TreeNode sourceNode = e.Item as TreeNode;

            // Folder and recorder nodes cannot be dragged.
            if (!(sourceNode.Tag is MAT.Document.RecordingSetup))
                return;

            IClipboardCommands clipboardCommands = sourceNode.Tag as IClipboardCommands;

            if (sourceNode != null)
            {
                DragDropEffects dragDropEffects = DragDropEffects.Move;

                DataObject data = new DataObject();

                ClipboardData clipboardData = new ClipboardData();

                if (clipboardCommands.CanCopy && clipboardCommands.CanDelete(true))
                {
                    (sourceNode.Tag as DocumentItem).Copy(clipboardData);
                    data.SetData(clipboardData.GetType(), clipboardData);
                    //in preparation for supporting drag and drop within the treeview itself, I'll also attach a data object containing
                    //the actual bookmark.
                    data.SetData(sourceNode.Tag.GetType(), sourceNode.Tag);
                }

                DoDragDrop(data, dragDropEffects);

            }                      
        }

        /// <summary>
        /// Finds the target folder (a folder node, a setup node's parent folder, or the project
        /// root for empty space or other nodes). Pastes every clipboard entry the folder accepts,
        /// then removes the dragged setup from its old folder, so a move is a paste into the target
        /// followed by removal at the source.
        /// </summary>
        private void tvwMeasurements_DragDrop(object sender, DragEventArgs e)
        {
            // Drag coordinates are in screen space, so they are converted to tree client
            // coordinates before hit-testing.
            TreeNode node = tvwMeasurements.GetNodeAt(tvwMeasurements.PointToClient(new System.Drawing.Point(e.X, e.Y)));
            RecordingSetupFolder setupFolder = null;
            if ((node != null) && ((node.Tag is RecordingSetupFolder) || (node.Tag is RecordingSetup)))
            {
                setupFolder = node.Tag as RecordingSetupFolder;
                if (setupFolder == null)
                    setupFolder = (node.Tag as RecordingSetup).Parent as RecordingSetupFolder;
            }
            else
                setupFolder = Project.RecordingSetupFolder;

            if ((setupFolder != null) && e.Data.GetDataPresent(typeof(ClipboardData)))
            {
                ClipboardData clipboardData = e.Data.GetData(typeof(ClipboardData)) as ClipboardData;                
                for (int i = 0; i < clipboardData.Count; i++)
                {                    
                    Type t = clipboardData.GetType(i);
                    if (setupFolder.CanPaste(t))
                        clipboardData.Paste(setupFolder, i);
                }

                // Present only when ItemDrag attached the setup; its old folder's list-change
                // handler then closes its workbook and removes its node.
                RecordingSetup movedSetup = e.Data.GetData(typeof(RecordingSetup)) as RecordingSetup;
                if (movedSetup != null)
                {
                    if (movedSetup.Parent is RecordingSetupFolder)
                        (movedSetup.Parent as RecordingSetupFolder).Items.Remove(movedSetup);
                }
            }
        }

        /// <summary>
        /// Resolves the target folder the same way as DragDrop and allows Move whenever one is
        /// found; the dragged data is not inspected here.
        /// </summary>
        private void tvwMeasurements_DragOver(object sender, DragEventArgs e)
        {
            RecordingSetupFolder setupFolder = null;

            RecordingSetup setup = e.Data.GetData(typeof(RecordingSetup)) as RecordingSetup;
            
            TreeNode node = tvwMeasurements.GetNodeAt(tvwMeasurements.PointToClient(new System.Drawing.Point(e.X, e.Y)));

            if (node != null && (node.Tag is RecordingSetupFolder || node.Tag is RecordingSetup))
            {
                setupFolder = node.Tag as RecordingSetupFolder;
                if (setupFolder == null)
                    setupFolder = (node.Tag as RecordingSetup).Parent as RecordingSetupFolder;
            }
            else
                 setupFolder = Project.RecordingSetupFolder;

            if (setupFolder == null)            
                e.Effect = DragDropEffects.None;
            else
                e.Effect = DragDropEffects.Move;
        }

        #endregion        

        #region tvwMeasurements Deletion/Renaming

        /// <summary>
        /// Delete follows the remove button's state, so a setup being recorded cannot be deleted by
        /// key. F2 starts a rename for folders and for setups that are not read-only.
        /// </summary>
        private void tvwMeasurements_KeyDown(object sender, KeyEventArgs e)
        {
            if (tvwMeasurements.SelectedNode == null) return;

            switch (e.KeyCode)
            {
                case Keys.Delete:
                    if (tsbRemoveMeasurement.Enabled)
                        (tvwMeasurements.SelectedNode.Tag as DocumentItem).Delete();
                    break;

                case Keys.F2:
                    if (tvwMeasurements.SelectedNode.Tag is RecordingSetupFolder || (tvwMeasurements.SelectedNode.Tag is RecordingSetup && !(tvwMeasurements.SelectedNode.Tag as RecordingSetup).ReadOnly))
                        tvwMeasurements.SelectedNode.BeginEdit();
                    break;
            }
        }

        /// <summary>
        /// A null label means the edit ended without a change. The new name is written to the
        /// model, whose Text change handlers update the node text and re-sort. CancelEdit then
        /// stops the tree from applying the label itself, so node text always comes from the model.
        /// </summary>
        private void tvwMeasurements_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            if (e.Label != null)
            {
                if (e.Node.Tag is RecordingSetup)
                    (e.Node.Tag as MAT.Document.RecordingSetup).Text = e.Label;
                else if (e.Node.Tag is RecordingSetupFolder)
                    (e.Node.Tag as RecordingSetupFolder).Text = e.Label;
            }
            e.CancelEdit = true;
        }

        /// <summary>
        /// Only folders and setups may be renamed; recorder nodes refuse label editing.
        /// </summary>
        private void tvwMeasurements_BeforeLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            if (!(e.Node.Tag is RecordingSetupFolder) && !(e.Node.Tag is RecordingSetup))
                e.CancelEdit = true;
        }

        #endregion

        /// <summary>
        /// Always creates the folder at the project root regardless of the selection;
        /// FolderListChanged adds, selects and expands its node.
        /// </summary>
        private void tsbCreateFolder_Click(object sender, EventArgs e)
        {
            RecordingSetupFolder folder = new RecordingSetupFolder(App.Properties.Resources.strNewRecordingSetupFolder);
            Project.RecordingSetupFolder.Folders.Add(folder);
        }

        //provide the ability to right-click on tvwMeasurements for a context menu.
        private void tvwMeasurements_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // Right-click selects the clicked node and runs the selection handler directly, so the
            // current setup, grid and buttons match the node before the menu opens. The node is
            // kept in the menu's Tag and selected again after Show.
            if (e.Button == System.Windows.Forms.MouseButtons.Right)
	        {
                tvwMeasurements.SelectedNode = e.Node;
                tvwMeasurements_AfterSelect(sender, new TreeViewEventArgs(e.Node));
                cmnContextMenu.Tag = e.Node;
                cmnContextMenu.Show(this, e.Location);
                tvwMeasurements.SelectedNode = e.Node;
	        }
        }

        /// <summary>
        /// Works on the selected node, or the first top-level node when none is selected, and
        /// merges that node's own context menu if it has one. Item states are copied from the main
        /// menu's File and Edit items looked up by name.
        /// </summary>
        private void cmnContextMenu_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            //Find the node to which the opening context menu belongs
            TreeNode node = tvwMeasurements.SelectedNode;
            if (node == null && tvwMeasurements.Nodes.Count > 0)
            {
                node = tvwMeasurements.Nodes[0];
                tvwMeasurements.SelectedNode = node;
            }

            //If the node has a context menu, merge it with cmnContextMenu
            mMergedMenu = node.ContextMenuStrip;
            if (mMergedMenu != null)
            {
                //Make the merged menu visible and available
                mMergedMenu.Tag = cmnContextMenu.Tag;
                ToolStripManager.Merge(mMergedMenu, cmnContextMenu);
            }

            //find appropriate ToolStripMenuItems in the MainMenu of our application
            //ask the main menu about the state of these items
            ToolStripMenuItem mnuFile = (ToolStripMenuItem) MATPlugin.PlugIn.MainView.Form.MainMenuStrip.Items["mnuFile"];
            ToolStripMenuItem mnuEdit = (ToolStripMenuItem) MATPlugin.PlugIn.MainView.Form.MainMenuStrip.Items["mnuEdit"];

            bool canExport = mnuFile.DropDownItems["mnuExport"].Enabled;
            bool canImport = mnuFile.DropDownItems["mnuImport"].Enabled;
            mnuCopy.Visible = mnuEdit.DropDownItems["mnuCopy"].Enabled;
            mnuPaste.Enabled = mnuEdit.DropDownItems["mnuPaste"].Enabled;
            mnuDelete.Visible = mnuEdit.DropDownItems["mnuDelete"].Enabled;
            mnuExport.Visible = canExport;
            mnuImport.Visible = canImport;
            
            //assume that the separator before Rename is always visible and handle the clipboard separator depending on
            //import/export availability
            mnuClipboardSeparator.Visible = canImport || canExport || !(cmnContextMenu.Items[2] == mnuClipboardSeparator);            
        }

        /// <summary>
        /// Undoes the merge made in Opening so the node's menu items do not pile up on the next
        /// opening.
        /// </summary>
        private void cmnContextMenu_Closed(object sender, ToolStripDropDownClosedEventArgs e)
        {
            //on the closed event, we can remove the merged menu, if there was an associated context menu
            if (mMergedMenu != null)
            {
                ToolStripManager.RevertMerge(cmnContextMenu, mMergedMenu);
                mMergedMenu = null;
            }
        }

        //the context menu choices we have lay-in place route to the main application munu
        //events associated with treeview menu items here
        #region context menu functions
        private void mnuCopy_Click(object sender, EventArgs e)
        {
            // The menu items do no work themselves; each passes its command name to the main view.
            MATPlugin.PlugIn.MainView.DoCommandOnSelection("Copy");
        }

        private void mnuDelete_Click(object sender, EventArgs e)
        {
            MATPlugin.PlugIn.MainView.DoCommandOnSelection("Delete");
        }

        private void mnuPaste_Click(object sender, EventArgs e)
        {
            MATPlugin.PlugIn.MainView.DoCommandOnSelection("Paste");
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
        /// Starts editing only when the tree allows label edits; BeforeLabelEdit still refuses
        /// recorder nodes.
        /// </summary>
        private void mnuRename_Click(object sender, EventArgs e)
        {
            TreeNode node = tvwMeasurements.SelectedNode;

            if (node != null && node.TreeView.LabelEdit)
                node.BeginEdit();
        }

        #endregion        

        #endregion

        #region ILocalizable Members

        /// <summary>
        /// Reapplies localized resources to the context menu only, after a culture change.
        /// </summary>
        void ILocalizable.CultureChanged()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(MeasurementDockControl));

            // these are all contextmenus, so no localization in the toolbar is needed
            Culture.ApplyCulture(this.cmnContextMenu, resources);
         }

         #endregion
    }

    #endregion
   
}
