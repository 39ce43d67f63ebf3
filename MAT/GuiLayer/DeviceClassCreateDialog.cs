/*
 * Shows a checkable tree of device classes and their firmware files, built from
 * DeviceClassInformation.Enum(), and marks in green and pre-checks the entries that already exist
 * in the project reached from Root. The static Show method opens the dialog. On OK,
 * btnCreate_Click has sorted firmware nodes into AddedItems (checked but new) and RemovedItems
 * (existing but unchecked). Show then creates or deletes Firmware objects to match and reloads any
 * firmware lacking a loaded A2L project. Import copies chosen files into a per-device-class folder
 * under the firmware repository, swaps any replaced firmware for a re-imported copy, and rebuilds
 * the list and the tree.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using System.IO;

using Common;
using Common.A2L;
using Common.Framework.Document;
using Common.Framework.CommandStack;
using Common.Framework.ImportExport;

using MAT.Document;


namespace MAT.GuiLayer
{
    /// <summary>
    /// Dialog for creating new deviceclasses with a selected A2L-File
    /// </summary>
    /// <example><code>
    /// // opens the dialog with a collection of A2L-files from disc
    /// DeviceClassCreateDialog.Show(root);
    /// </code></example>

    public class DeviceClassCreateDialog : Form
    {
        /// <summary>
        /// Project or DeviceClass that decides which nodes start green and checked; it must be set
        /// through Root before the dialog loads, or the tree stays empty.
        /// </summary>
        private IDocumentItem     mRoot;
        /// <summary>
        /// Used both to paint existing items and to recognise them later: btnCreate_Click compares
        /// each node's ForeColor with this value, so the color is the only "already exists" marker
        /// the OK handler sees.
        /// </summary>
        private Color             mNodeExistColor = Color.Green;
        /// <summary>
        /// Filled only by btnCreate_Click; Show reads it after the dialog returns OK.
        /// </summary>
        private List<FirmwareInformation>   mAddedItems = new List<FirmwareInformation>();
        /// <summary>
        /// Filled only by btnCreate_Click for existing firmware the user left unchecked.
        /// </summary>
        private List<FirmwareInformation>   mRemovedItems = new List<FirmwareInformation>();
        /// <summary>
        /// Snapshot taken at construction and replaced after an import; each entry is disposed in
        /// OnDispose.
        /// </summary>
        private List<DeviceClassInformation> deviceClassInformations = DeviceClassInformation.Enum();

        private System.ComponentModel.IContainer components;
        private TreeView       tvwSelectionTree;
        private Button         btnAbort;
        private Button         btnOk;
        private Button         btnImport;
        private GroupBox       grbSelectionTree;
        private OpenFileDialog dlgSelectMatA2l;

        public DeviceClassCreateDialog()
        {
            InitializeComponent();
        }

        public List<FirmwareInformation> AddedItems
        {
            get { return mAddedItems; }
        }

        public List<FirmwareInformation> RemovedItems
        {
            get { return mRemovedItems; }
        }

        #region public static void Show(IDocumentItem rootItem)

        /// <summary>
        /// When Root is a DeviceClass, its Project is used so that classes are looked up by name.
        /// Nothing changes unless the dialog returns OK. Additions are applied before removals, and
        /// then a reload pass runs over every firmware in the project.
        /// </summary>
        public static void Show(IDocumentItem rootItem)
        {
            Project project = rootItem as Project;
            DeviceClass deviceClass = rootItem as DeviceClass;

            if (deviceClass != null && deviceClass != null)
            {
                project = deviceClass.Project;
            }

            using (DeviceClassCreateDialog dlg = new DeviceClassCreateDialog())
            {
                dlg.Root = rootItem;
                if (dlg.ShowDialog() != DialogResult.OK) return;

                foreach (FirmwareInformation a2l in dlg.AddedItems)
                {
                    AddFirmware(project, deviceClass, a2l);
                }

                foreach (FirmwareInformation a2l in dlg.RemovedItems)
                {
                    // With a known project, each removed item's class is found by name again,
                    // because an earlier iteration or AddFirmware may have changed which class is
                    // current.
                    if (project != null) deviceClass = project.DeviceClasses.Find("Name", a2l.DeviceClass);
                    if (deviceClass != null)
                    {
                        Firmware firmware = deviceClass.FirmwareList.Find("Name", a2l.Name);

                        firmware.Delete();
                        // A class whose last firmware was removed is deleted with it.
                        if (deviceClass.FirmwareList.Count == 0) deviceClass.Delete();
                    }
                }
            }

            if (project != null)
            {
                foreach (DeviceClass dc in project.DeviceClasses)
                {
                    foreach (Firmware firmware in dc.FirmwareList)
                    {
                        // Firmware whose A2L file or its parsed project is missing is reloaded,
                        // which covers firmware that was just created.
                        if (firmware.A2LFile == null || firmware.A2LFile.Project == null)
                        {
                            firmware.Reload();
                        }
                    }
                }
            }
        }

        #endregion
        
        #region private static Firmware AddFirmware(Project project, DeviceClass deviceClass, FirmwareInformation a2lInfo)

        /// <summary>
        /// When a project is given, the passed deviceClass is ignored: the class is found by name
        /// in the project or created and added. Returns null when no class can be resolved.
        /// Otherwise it returns the new Firmware, already added to the class.
        /// </summary>
        private static Firmware AddFirmware(Project project, DeviceClass deviceClass, FirmwareInformation a2lInfo)
        {
            if (project != null)
            {
                deviceClass = project.DeviceClasses.Find("Name", a2lInfo.DeviceClass);

                if (deviceClass == null)
                {
                    deviceClass = new DeviceClass();
                    deviceClass.Name = a2lInfo.DeviceClass;
                    project.DeviceClasses.Add(deviceClass);
                }
            }

            Firmware firmware = null;
            
            if (deviceClass != null)
            {
                A2LFile a2lFile = null;

                using (Stream a2lStream = a2lInfo.OpenA2LStream())
                {
                    // The using block closes the stream as soon as Load returns, so the A2L
                    // content is read in full here.
                    a2lFile = A2LLoader.Load(a2lStream);
                }

                // Load the A2L file and get Mega data if exists,
                // so get the firmware class Name if exists
                A2LMegaModuleIfData megaData = a2lFile.Project.Module.Find<A2LMegaModuleIfData>();
                if (megaData != null)
                {
                    // The firmware type named in the A2L's module data is instantiated; when no
                    // instance results, a plain Firmware is used instead.
                    firmware = TypeHelper.CreateInstance<Firmware>(megaData.FirmwareClassName);
                }

                if (firmware == null)
                {
                    firmware = new Firmware();
                }

                // The name comes from the FirmwareInformation, and Show later matches it by name
                // to find this firmware for removal.
                firmware.Name = a2lInfo.Name;
                deviceClass.FirmwareList.Add(firmware);
            }

            return firmware;
        }

        #endregion
        
        public IDocumentItem Root
        {
            get { return mRoot; }
            set { mRoot = value; }
        }

        #region private bool HasCheckedClassWithoutFirmware()

        /// <summary>
        /// Only checked top-level nodes are examined, and the first one without a checked child
        /// returns true. Example: class A is checked but neither of its firmwares is, so the result
        /// is true. Unchecked classes never cause a true result.
        /// </summary>
        private bool HasCheckedClassWithoutFirmware()
        {
            bool noSelectedNode = true;

            foreach (TreeNode node in tvwSelectionTree.Nodes)
            {
                if (node.Checked == true)
                {
                    noSelectedNode = !IsSubNodeChecked(node);
                    if (noSelectedNode) return noSelectedNode;
                }
            }

            return false;
        }

        #endregion

        #region private DeviceClass GetDeviceClass(DeviceClassInformation deviceClassInfo)

        /// <summary>
        /// Walks up the Parent chain from mRoot until a Project is found, then returns the first
        /// device class whose Name equals the info's Name. Returns null when no Project lies above
        /// the root or no name matches.
        /// </summary>
        private DeviceClass GetDeviceClass(DeviceClassInformation deviceClassInfo)
        {
            DeviceClass deviceClass = null;
            IDocumentItem iDocItem = mRoot;

            while (iDocItem != null && (!(iDocItem is Project)))
            {
                iDocItem = iDocItem.Parent;
            }

            Project pj = iDocItem as Project;

            if (pj != null)
            {
                foreach (DeviceClass deviceClass1 in pj.DeviceClasses)
                {
                    if (deviceClass1.Name == deviceClassInfo.Name)
                    {
                        deviceClass = deviceClass1;
                        break;
                    }
                }
            }

            return deviceClass;
        }

        #endregion

        #region private TreeNodeFirmware GetFirmwareTreeNode(TreeNodeDeviceClass deviceClassNode, FirmwareInformation a2lInfo)

        /// <summary>
        /// Returns the first child whose item name equals the A2L file name without extension. For
        /// example, "C:\fw\abc.mata2l" matches a firmware named "abc". Returns null when none
        /// match.
        /// </summary>
        private TreeNodeFirmware GetFirmwareTreeNode(TreeNodeDeviceClass deviceClassNode, FirmwareInformation a2lInfo)
        {
            foreach (TreeNodeFirmware firmware in deviceClassNode.Nodes)
            {
                if (firmware.Item.Name == Path.GetFileNameWithoutExtension(a2lInfo.FileName))
                {
                    return firmware;
                }
            }

            return null;
        }

        #endregion

        #region private bool AddDeviceClassNode(DeviceClassInformation deviceClassInfo)

        /// <summary>
        /// Add a node with devices class and another with firmwares for the devices class selected.
        /// The Devices Classes and Firmwares information is taken from deviceClassInfo.
        /// </summary>
        /// 
        /// <param name="deviceClassInfo">Information of devices class with firmwares.</param>
        /// 
        /// <returns>true if a node was added, otherwise false.</returns>

        private bool AddDeviceClassNode(DeviceClassInformation deviceClassInfo)
        {
            // Classes without A2L files get no node and the method returns false.
            if (deviceClassInfo.A2LFiles.Count > 0)
            {
                TreeNode nodeDevClass = new TreeNode();
                nodeDevClass.Text = deviceClassInfo.Name;
                DeviceClass deviceClass = GetDeviceClass(deviceClassInfo);

                // Only classes already in the project are painted, checked and tagged.
                // btnCreate_Click reads Tag only from firmware nodes.
                if (deviceClass != null)
                {
                    nodeDevClass.ForeColor = mNodeExistColor;
                    nodeDevClass.Checked   = true;
                    nodeDevClass.Tag       = deviceClassInfo;
                }

                foreach (FirmwareInformation a2lInfo in deviceClassInfo.A2LFiles)
                {
                    TreeNode nodeFirmware = new TreeNode();
                    // The node text is the file name without extension, and the same text is
                    // matched against Firmware.Name below to decide whether the firmware already
                    // exists.
                    nodeFirmware.Text = Path.GetFileNameWithoutExtension(a2lInfo.FileName);
                    nodeFirmware.Tag = a2lInfo;

                    if (deviceClass != null)
                    {
                        Firmware firmware = deviceClass.FirmwareList.Find("Name", nodeFirmware.Text);
                        if (firmware != null)
                        {
                            nodeFirmware.ForeColor = mNodeExistColor;
                            nodeFirmware.Checked   = true;
                        }
                    }

                    nodeDevClass.Nodes.Add(nodeFirmware);
                }

                // Each class node is appended with all its firmware children already attached.
                tvwSelectionTree.Nodes.Add(nodeDevClass);

                return true;
            }
            return false;
        }

        #endregion
        
        /// <summary>
        /// Disposes every DeviceClassInformation in the current list. It then resolves the project
        /// from Root, as Show does, and calls OpenArchive on every project firmware that has
        /// FirmwareInformation.
        /// </summary>
        private void OnDispose()
        {
            foreach (DeviceClassInformation devClassInfo in deviceClassInformations)
            {
                devClassInfo.Dispose();
            }

            Project pj   = Root as Project;
            DeviceClass dc = Root as DeviceClass;
            if (dc != null && dc != null)
            {
                pj = dc.Project;
            }
            
            if (pj == null) return;

            foreach (DeviceClass deviceClass in pj.DeviceClasses)
            {
                foreach (Firmware firmware in deviceClass.FirmwareList)
                {
                    if (firmware.FirmwareInformation != null)
                    {
                        firmware.FirmwareInformation.OpenArchive();
                    }
                }
            }
        }

        #region private void UpdateTreeView()

        /// <summary>
        /// With a Project root, one node is added per class that has files. With a DeviceClass
        /// root, only the first class of the same name is added. Any other root leaves the tree
        /// empty. BeginUpdate and EndUpdate wrap the clear and rebuild, and every node ends up
        /// expanded.
        /// </summary>
        private void UpdateTreeView()
        {
            if (mRoot == null)
            {
                return;
            }

            tvwSelectionTree.BeginUpdate();
            tvwSelectionTree.Nodes.Clear();

            if (mRoot is Project)
            {
                // populate all Device Classes
                foreach (DeviceClassInformation devClassInfo in deviceClassInformations)
                {
                    if (devClassInfo.A2LFiles.Count > 0) AddDeviceClassNode(devClassInfo);
                }
            }
            else if (mRoot is DeviceClass)
            {
                // populate just selected Device Class
                DeviceClass dc = mRoot as DeviceClass;
                foreach (DeviceClassInformation devClassInfo in deviceClassInformations)
                {
                    if (devClassInfo.Name == dc.Name && devClassInfo.A2LFiles.Count > 0)
                    {
                        AddDeviceClassNode(devClassInfo);
                        break;
                    }
                }
            }

            tvwSelectionTree.ExpandAll();
            tvwSelectionTree.EndUpdate();
        }

        #endregion

        /// <summary>
        /// Returns true on the first checked child. A null parent or a parent without children
        /// gives false.
        /// </summary>
        private bool IsSubNodeChecked(TreeNode parentNode)
        {
            if (parentNode == null)
            {
                return false;
            }

            foreach (TreeNode childNode in parentNode.Nodes)
            {
                if (childNode.Checked == true)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Saved placement is restored only when a non-empty size was stored. The tree is built
        /// before base.OnLoad raises the Load event.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            if (! App.Properties.Settings.Current.DeviceClassCreateDialog_Size.IsEmpty)
            {
                this.Location = App.Properties.Settings.Current.DeviceClassCreateDialog_Location;
                this.Size     = App.Properties.Settings.Current.DeviceClassCreateDialog_Size;
            }

            UpdateTreeView();

            base.OnLoad(e);
        }

        /// <summary>
        /// Location and size are stored on every close, including Abort.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            App.Properties.Settings.Current.DeviceClassCreateDialog_Location = this.Location;
            App.Properties.Settings.Current.DeviceClassCreateDialog_Size     = this.Size;

            base.OnClosing(e);
        }

        /// <summary>
        /// Setting Checked inside the AfterCheck handler raises AfterCheck again; this flag makes
        /// those nested calls return at once so a change does not bounce between parent and
        /// children.
        /// </summary>
        private bool noNodeUpdate;

        #region private void tvwSelectionTree_AfterCheck(object sender, TreeViewEventArgs e)

        /// <summary>
        /// A class node pushes its new state to all its firmware children. A firmware node pulls
        /// its parent along: checking any child checks the class. Example: a class has two checked
        /// firmwares. Unchecking one leaves the class checked; unchecking the second also unchecks
        /// the class.
        /// </summary>
        private void tvwSelectionTree_AfterCheck(object sender, TreeViewEventArgs e)
        {
            if (noNodeUpdate)
            {
                return;
            }

            // Level 0 is a device class node; deeper levels are its firmware nodes.
            if (e.Node.Level == 0)
            {
                if (e.Node.Checked == false)
                {
                    // Children are changed under the guard, so their own AfterCheck calls do not
                    // recheck or uncheck the parent again.
                    noNodeUpdate = true;

                    foreach (TreeNode firmwareNode in e.Node.Nodes)
                    {
                        firmwareNode.Checked = false;
                    }

                    noNodeUpdate = false;

                    return;
                }
                else if (e.Node.Checked == true)
                {

                    noNodeUpdate = true;
                    foreach (TreeNode firmwareNode in e.Node.Nodes)
                    {
                        if (!firmwareNode.Checked)
                        {
                            firmwareNode.Checked = true;
                        }
                    }

                    noNodeUpdate = false;

                    return;
                }
            }

            if (e.Node.Level > 0)
            {
                if (e.Node.Checked == true)
                {
                    noNodeUpdate = true;
                    e.Node.Parent.Checked = true;
                    noNodeUpdate = false;
                }
                else if (IsSubNodeChecked(e.Node.Parent) == false)
                {
                    noNodeUpdate = true;
                    e.Node.Parent.Checked = false;
                    noNodeUpdate = false;
                }
            }

            noNodeUpdate = false;
        }

        #endregion

        #region private void btnAbort_Click(object sender, EventArgs e)

        /// <summary>
        /// Setting DialogResult closes the modal dialog. Abort is not OK, so Show applies nothing.
        /// </summary>
        private void btnAbort_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Abort;
        }

        #endregion

        #region private void btnCreate_Click(object sender, EventArgs e)

        /// <summary>
        /// Validation runs before either list is touched, so a rejected click adds nothing. Under a
        /// checked class, a checked non-green firmware is added and an unchecked green one is
        /// removed. Under an unchecked class, every green firmware is removed. Nodes whose state
        /// matches the project are ignored.
        /// </summary>
        private void btnCreate_Click(object sender, EventArgs e)
        {
            if (HasCheckedClassWithoutFirmware())
            {
                MessageBox.Show("It can not be selected a device class without a firmware!", "Error", MessageBoxButtons.OK);
                return;
            }
            
            foreach (TreeNode node in tvwSelectionTree.Nodes)
            {
                if (node.Checked == true)
                {
                    foreach (TreeNode firmwareNode in node.Nodes)
                    {
                        if (firmwareNode.Checked == true && firmwareNode.ForeColor != mNodeExistColor)
                        {
                            mAddedItems.Add(firmwareNode.Tag as FirmwareInformation);
                        }
                        else if (firmwareNode.Checked == false && firmwareNode.ForeColor == mNodeExistColor)
                        {
                            mRemovedItems.Add(firmwareNode.Tag as FirmwareInformation);
                        }
                    }
                }
                else
                {
                    foreach (TreeNode firmwareNode in node.Nodes)
                    {
                        if (firmwareNode.ForeColor == mNodeExistColor)
                        {
                            mRemovedItems.Add(firmwareNode.Tag as FirmwareInformation);
                        }
                    }
                }
            }

            this.DialogResult = DialogResult.OK;
        }

        #endregion
        
        /// <summary>
        /// For each selected file, the A2L is loaded to learn its device class name, and the user
        /// is asked for one when the A2L has none. The file is then copied into that class's folder
        /// under the firmware repository. A file is skipped when the load fails or yields nothing.
        /// Cancelling the name prompt exits the loop, so the remaining files are not processed.
        /// </summary>
        private void btnImport_Click(object sender, EventArgs e)
        {
            // The saved firmware folder is preset as the file name so the dialog opens there.
            dlgSelectMatA2l.FileName = App.Properties.Settings.Current.ImportA2LFileDialog_FirmwareFolder;
            
            if (MATProject.MATPlugin.MainView.ShowFileDialog(dlgSelectMatA2l) != DialogResult.OK) return;

            foreach (string firmwareFileName in dlgSelectMatA2l.FileNames)
            {
                // obtain the name of the device to create (or use)
                string deviceClassFolderName = string.Empty;

                // open the .mata2l to obtain device class name
                using (FirmwareInformation firmwareInfo = FirmwareInformation.CreateInstance(firmwareFileName))
                {
                    A2LLoader loader = new A2LLoader();
                    // LoadAsync starts the load and WaitLoad blocks until the result is ready.
                    if (! loader.LoadAsync(firmwareInfo.OpenA2LStream(), null)) continue;

                    A2LFile a2lFile = loader.WaitLoad();
                
                    if (a2lFile == null)
                    {
                        MessageBox.Show(String.Format(App.Properties.Resources.msgA2LLoadErrorText, Path.GetFileNameWithoutExtension(firmwareFileName)),
                                                      App.Properties.Resources.msgA2LLoadError,
                                                      MessageBoxButtons.OK, MessageBoxIcon.Error);
                        continue;
                    }

                    // Get deviceClassName from a2l
                    var megaData = a2lFile.Project.Module.Find<A2LMegaModuleIfData>();
                    // An empty name here falls through to the user prompt below.
                    deviceClassFolderName = megaData != null ? megaData.DeviceClassName : "";

                    // If a2l does not contain deviceClassName, prompt for user input
                    if (string.IsNullOrEmpty(deviceClassFolderName))
                    {
                        using (SelectDeviceClassDialog dialog = new SelectDeviceClassDialog())
                        {
                            if (dialog.ShowDialog() != DialogResult.OK) break;

                            deviceClassFolderName = dialog.DeviceClassName;
                        }
                    }
                }

                if (!string.IsNullOrEmpty(deviceClassFolderName))
                {
                    // create the destination folder if it's not exists
                    string deviceClassFolderPath = Path.Combine(MATProject.FirmwareRepository, deviceClassFolderName);
                    // The class name is combined onto the repository path; a name that resolves
                    // outside the repository, or to the repository itself (such as "..\x" or an
                    // absolute path), skips this file.
                    if (!IsBelowFolder(MATProject.FirmwareRepository, deviceClassFolderPath))
                    {
                        continue;
                    }

                    if (!Directory.Exists(deviceClassFolderPath))
                    {
                        Directory.CreateDirectory(deviceClassFolderPath);
                    }

                    // copy the firmware file to the destination folder
                    string dstFirmwareFile = Path.Combine(deviceClassFolderPath, Path.GetFileName(firmwareFileName));

                    // Any existing information for the destination file is disposed before the
                    // copy overwrites that file. It is kept as a reference so the firmware built
                    // from it can be replaced afterwards.
                    FirmwareInformation oldFirmwareInfo = FirmwareInformation.FindInstance(dstFirmwareFile);

                    if (oldFirmwareInfo != null)
                    {
                        oldFirmwareInfo.Dispose();
                    }

                    try
                    {
                        File.Copy(firmwareFileName, dstFirmwareFile, true);
                        
                        if (oldFirmwareInfo != null)
                        {
                            // Only an overwrite of a known file triggers the swap; a brand-new
                            // file simply appears in the tree after the rebuild below.
                            AfterFirmwareReplaced(oldFirmwareInfo, FirmwareInformation.CreateInstance(dstFirmwareFile));
                        }
                    }

                    catch(Exception ex)
                    {
                        // A failed copy is reported, and the loop moves on to the next file.
                        MessageBox.Show(ex.Message, App.Properties.Resources.msgFileCopyError, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }

            // Re-enumerating picks up the copied files. The rebuild resets the check states from
            // the project, so checks the user made before importing are lost.
            deviceClassInformations = DeviceClassInformation.Enum();
            UpdateTreeView();
        }

        /// <summary>
        /// Both paths are made absolute and given exactly one trailing separator, then compared by
        /// prefix, ignoring case. The full path must also be longer, so the base itself does not
        /// count. Example: base "C:\Repo" with path "C:\Repo\ClassA" gives true. Base "C:\Repo"
        /// with path "C:\Repo2" gives false, because "C:\Repo2\" does not start with "C:\Repo\". An
        /// empty base means the current directory.
        /// </summary>
        private static bool IsBelowFolder(string baseFolder, string path)
        {
            char[] separators = { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
            string basePath = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder).TrimEnd(separators) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(path).TrimEnd(separators) + Path.DirectorySeparatorChar;
            return fullPath.Length > basePath.Length && fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }
        
        /// <summary>
        /// Finds the firmware built from the old information in the class named by the new
        /// information. It exports that firmware to memory, renames the original, imports the copy
        /// back into the class, and moves device instances to the copy. The original is then
        /// deleted. The command history is cleared and recording is switched off for the whole
        /// swap.
        /// </summary>
        private void AfterFirmwareReplaced(FirmwareInformation oldFirmwareInfo, FirmwareInformation newFirmwareInfo)
        {
            // Get the project
            var pj = Root as Project;
            var dc = Root as DeviceClass;
            if (dc != null) pj = dc.Project;

            // Update the device classes //
            dc = pj.GetDeviceClass(newFirmwareInfo.DeviceClass);
            if (dc == null)
                return;

            CommandStack cs = pj.Document.CommandStack;
            try
            {
                cs.Clear();
                // The finally block turns recording back on, even if export, import or deletion
                // throws.
                cs.Enabled = false;

                Firmware firmwareToProcess = null;
                NamedMemoryStream stream = null;
                // ToArray gives a snapshot of the list to loop over while a firmware in it is
                // renamed.
                foreach (Firmware firmware in dc.FirmwareList.ToArray())
                {
                    if (firmware.FirmwareInformation == oldFirmwareInfo)
                    {
                        firmwareToProcess = firmware;

                        // Create Backup Stream
                        stream = new NamedMemoryStream();
                        stream.Name = "Firmware.matdoc";
                        // The export happens before the rename, so the imported copy carries the
                        // original name.
                        Exporter.ToStream(firmwareToProcess, stream);

                        // After the rename, the original and its imported copy have different
                        // names while both are in the list. Example: "ECU1" becomes "ECU1
                        // (previous)".
                        firmwareToProcess.Name = String.Format("{0} (previous)", firmwareToProcess.Name);
                        break;
                    }
                }

                // No firmware was built from the old information, so there is nothing to swap.
                if (stream == null)
                    return;

                // The importer reads from a read-only copy of the written part of the exported
                // document.
                var mb  = new MemoryStream(stream.ToArray(), false);
                var fir = Importer.FromStream(dc, mb) as Firmware;

                // Add the firmware
                dc.FirmwareList.Add(fir);

                mb.Dispose();
                stream.Dispose();

                if (fir != null && firmwareToProcess != null)
                {
                    // Change to the updated firmware.
                    foreach (DeviceInstance di in pj.DeviceInstances)
                    {
                        if (di.Firmware == firmwareToProcess)
                        {
                            // Each device instance that used the old firmware is switched to the
                            // copy through DeviceInstanceCommands.
                            DeviceInstanceCommands.SetFirmware(di, fir);
                        }
                    }
                }

                if (firmwareToProcess != null)
                {
                    // Now delete the old one.
                    firmwareToProcess.Delete();
                }
            }
            finally
            {
                cs.Enabled = true;
            }
        }

        /// <summary>
        /// OnDispose runs on every call, including when disposing is false, and runs before the
        /// designer components are released.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            OnDispose();

            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region private void InitializeComponent()

        /// <summary>
        /// Layout and texts come from the form's resources. The tree shows check boxes and raises
        /// AfterCheck, OK is wired to btnCreate_Click, and the file dialog allows several files at
        /// once.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DeviceClassCreateDialog));
            this.tvwSelectionTree = new TreeView();
            this.btnAbort         = new Button();
            this.btnOk            = new Button();
            this.btnImport        = new Button();
            this.grbSelectionTree = new GroupBox();
            this.dlgSelectMatA2l  = new OpenFileDialog();
            this.grbSelectionTree.SuspendLayout();
            this.SuspendLayout();
            // 
            // tvwSelectionTree
            // 
            resources.ApplyResources(this.tvwSelectionTree, "tvwSelectionTree");
            this.tvwSelectionTree.CheckBoxes = true;
            this.tvwSelectionTree.Name = "tvwSelectionTree";
            this.tvwSelectionTree.AfterCheck += new TreeViewEventHandler(this.tvwSelectionTree_AfterCheck);
            // 
            // btnAbort
            // 
            resources.ApplyResources(this.btnAbort, "btnAbort");
            this.btnAbort.Name = "btnAbort";
            this.btnAbort.UseVisualStyleBackColor = true;
            this.btnAbort.Click += new EventHandler(this.btnAbort_Click);
            // 
            // btnOk
            // 
            resources.ApplyResources(this.btnOk, "btnOk");
            this.btnOk.Name = "btnOk";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new EventHandler(this.btnCreate_Click);
            // 
            // btnImport
            // 
            resources.ApplyResources(this.btnImport, "btnImport");
            this.btnImport.Name = "btnImport";
            this.btnImport.UseVisualStyleBackColor = true;
            this.btnImport.Click += new EventHandler(this.btnImport_Click);
            // 
            // grbSelectionTree
            // 
            resources.ApplyResources(this.grbSelectionTree, "grbSelectionTree");
            this.grbSelectionTree.Controls.Add(this.tvwSelectionTree);
            this.grbSelectionTree.Name = "grbSelectionTree";
            this.grbSelectionTree.TabStop = false;
            // 
            // dlgSelectMatA2l
            // 
            this.dlgSelectMatA2l.DefaultExt = "mata2l";
            resources.ApplyResources(this.dlgSelectMatA2l, "dlgSelectMatA2l");
            this.dlgSelectMatA2l.Multiselect = true;
            this.dlgSelectMatA2l.RestoreDirectory = true;
            // 
            // DeviceClassCreateDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.grbSelectionTree);
            this.Controls.Add(this.btnImport);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnAbort);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DeviceClassCreateDialog";
            this.ShowIcon = false;
            this.grbSelectionTree.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
