/*
 * Acts as the calibration tool's main-window plugin. SetMainView hooks it into a host view, merges
 * its menu, builds the dock windows and picks a docking layout; every later change then arrives
 * through events. Each new document is given a Project and a desktop with a workbook, and delete
 * requests pass through confirmation prompts. Selection flows down a chain of setters: the data
 * provider domain yields the current data provider, then its MAT device instance, that instance's
 * firmware and its firmware information, which rebuilds the firmware toolbox items and default
 * worksheets. Providers opened by MATManager are hooked so that going online reads the device data
 * and offers a merge.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.IO;
using System.Resources;

using TD.SandDock;

using Common;
using Common.Controls;
using Common.Framework;
using Common.Framework.Document;
using Common.Framework.ImportExport;
using Common.Framework.Licensing;
using Common.Framework.Localisation;
using Common.A2L;

using MAT.GuiLayer;
using MAT.Document;
using MAT.Data;
using ICSharpCode.SharpZipLib.Zip;

namespace MAT
{
    public class MainWindowPlugin : UserControl, Common.Framework.Localisation.ILocalizable, IMATPlugIn, IMainViewPlugIn
    {
        /// <summary>
        /// Raised once for each Project section found when the document changes, and whenever the
        /// Project property is replaced.
        /// </summary>
        public event EventHandler<EventArgs> ProjectChanged;
        /// <summary>
        /// Raised by every SetDataProviderDomain call, including calls that pass the domain already
        /// held or null.
        /// </summary>
        public event EventHandler DataProviderDomainChanged;
        public event EventHandler CurrentDataProviderChanged;
        /// <summary>
        /// Carries the name of whichever Current* property or Project changed; OnPropertyChanged is
        /// the only place that raises it.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private IMainView mMainView;
        /// <summary>
        /// Domain whose provider list is watched; SetDataProviderDomain is the only place that
        /// swaps it, so its event subscriptions always follow the value held here.
        /// </summary>
        private IDataProviderDomain mCurrentDomain;
        /// <summary>
        /// Head of the selection chain; its setter cascades into mCurrentDeviceInstance,
        /// mCurrentFirmware and mCurrentFirmwareInformation.
        /// </summary>
        private DataProvider mCurrentDataProvider;
        /// <summary>
        /// Container type the toolbox was last filled for; EnumToolboxItems skips the rebuild when
        /// asked for the same type again.
        /// </summary>
        private Type mToolboxClassType;
        private ToolboxDockControl mToolBox;
        private DataElementList mDataElementList;
        private ProjectDockControl mProjectDockControl;
        private InfoDockControl mInfoDockControl;
        private MeasurementDockControl mMeasurementDockControl;
        private LogDockControl mSystemMessageDockControl;
        private HistoryDockControl mHistoryDockControl;
        /// <summary>
        /// Either "MAT" or "MATSimple", chosen in SetMainView from MATProject.Megaline; it stays
        /// null until SetMainView has run with a non-null view.
        /// </summary>
        private string mMATLayoutName;
        /// <summary>
        /// Document whose delete events are currently subscribed; it is kept separately from
        /// mMainView.Document so the old document can be unhooked after the view has switched.
        /// </summary>
        private Common.Framework.Document.Document mDocument;
        private IDataElements mCurrentDataElements;
        private DeviceInstance mCurrentDeviceInstance;
        private Firmware mCurrentFirmware;
        private FirmwareInformation mCurrentFirmwareInformation;
        /// <summary>
        /// Static, so numbering is shared by every instance and only ever counts up; both default
        /// workbook creation and the New Workbook menu take the next number.
        /// </summary>
        private static int WorkbookId;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.MenuStrip PluginMenu;
        private System.Windows.Forms.ToolStripMenuItem mnuFile;
        private System.Windows.Forms.ToolStripMenuItem mnuNew;
        private System.Windows.Forms.ToolStripMenuItem mnuNewWorkbook;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem mnuView;
        private System.Windows.Forms.ToolStripMenuItem mnuToolWindows;
        private System.Windows.Forms.ToolStripMenuItem mnuShowToolElements;
        private System.Windows.Forms.ToolStripMenuItem mnuShowToolbox;
        private System.Windows.Forms.ToolStripMenuItem mnuShowWorkbookExplorer;
        private System.Windows.Forms.ToolStripMenuItem mnuShowInformationWindow;
        private System.Windows.Forms.ToolStripMenuItem mnuShowMessageWindow;
        private System.Windows.Forms.ToolStripMenuItem mnuMeasurementWindow;
        private System.Windows.Forms.ToolStripMenuItem mnuExtras;
        private System.Windows.Forms.ToolStripMenuItem mnuLicensing;
        private System.Windows.Forms.ToolStripMenuItem mnuHistoryWindow;

        /// <summary>
        /// Maps each workbook, held weakly so closed workbooks can be collected, to the firmware
        /// information whose default worksheets were last loaded into it. LoadDefaultWorksheets
        /// prunes dead entries and keeps at most one entry per workbook.
        /// </summary>
        Dictionary<WeakReference, FirmwareInformation> mWorkbookFirmareDict = new Dictionary<WeakReference, FirmwareInformation>();

        public MainWindowPlugin()
        {
            // Publishes this instance through MATProject before the designer code runs, so
            // anything reached from InitializeComponent can already find the plugin.
            MATProject.MATPlugin = this;

            InitializeComponent();
        }

        /// <summary>
        /// Hooks every provider MATManager opens: all providers get Disposed, and online providers
        /// also get StatusChanged and Progress. IOnlineDataProvider_Disposed removes exactly these
        /// subscriptions again.
        /// </summary>
        private void MATManager_DataProviderOpened(object sender, EventArgs e)
        {
            IDataProvider dataProvider = sender as IDataProvider;
            IOnlineDataProvider onlineDataProvider = sender as IOnlineDataProvider;

            if (dataProvider != null)
                dataProvider.Disposed += IOnlineDataProvider_Disposed;

            if (onlineDataProvider != null)
            {
                onlineDataProvider.StatusChanged += IOnlineDataProvider_StatusChanged;
                onlineDataProvider.Progress += IOnlineDataProvider_Progress;
            }
        }

        /// <summary>
        /// Mirror of MATManager_DataProviderOpened; detaching here stops a disposed provider from
        /// keeping this plugin in its invocation lists and from raising status or progress handlers
        /// afterwards.
        /// </summary>
        private void IOnlineDataProvider_Disposed(object sender, EventArgs e)
        {
            IDataProvider dataProvider = sender as IDataProvider;
            IOnlineDataProvider onlineDataProvider = sender as IOnlineDataProvider;

            if (onlineDataProvider != null)
            {
                onlineDataProvider.StatusChanged -= IOnlineDataProvider_StatusChanged;
                onlineDataProvider.Progress -= IOnlineDataProvider_Progress;
            }

            if (dataProvider != null)
                dataProvider.Disposed -= IOnlineDataProvider_Disposed;
        }

        /// <summary>
        /// Only the transition to Online is handled. The framework is first asked whether to show
        /// the "DataSetupOnConnect" dialog; a listener may preset the result to Yes, No or Cancel
        /// and switch the dialog off.
        /// </summary>
        private void IOnlineDataProvider_StatusChanged(object sender, StatusChangedEventArgs e)
        {
            if (e.Status == eConnectionStatus.Online)
            {
                DialogOpeningEventArgs dialogEvent = new DialogOpeningEventArgs("DataSetupOnConnect", DialogResult.Yes);
                FrameworkManager.OnDialogShowing(null, dialogEvent);

                IOnlineDataProvider dataProvider = sender as IOnlineDataProvider;
                // Snapshot of the setup before the device read, used both as the left side of the
                // merge dialog and as the source for restoring on No or Cancel.
                FullDataSetup originalDataSetup = dataProvider.DataSetup.Clone() as FullDataSetup;

                // Tracks whether any history entry was logged during this connect; the status
                // messages in the switch below are written only when it is true, so a silent read
                // leaves the history untouched.
                bool MessageAdded = false;
                // Writes one header entry before the first history entry of this connect. The flag
                // is set before Create so that, should that entry itself raise OnLogging, no
                // second header is added.
                HistoryEntry.OnLoggingHandler onLoggingHandler = delegate(HistoryEntry entry, System.ComponentModel.CancelEventArgs cancelEvent)
                {
                    if (!MessageAdded)
                    {
                        MessageAdded = true;
                        MAT.Document.MessageHistoryEntry.Create(dataProvider.HistoryLogSource, App.Properties.Resources.strLoadDataFromECU);
                    }
                };
                HistoryEntry.OnLogging += onLoggingHandler;

                // When the read fails, the merge and switch are skipped entirely and only the
                // cleanup at the end runs, leaving the connection status as the provider set it.
                if (dataProvider.ReadCharacteristicsFromDevice())
                {
                    // The snapshot is parented to the firmware of the freshly read setup and
                    // created so the compare dialog can show it; Destroy below undoes this before
                    // Dispose.
                    originalDataSetup.Parent = (dataProvider.DataSetup as FullDataSetup).Firmware;
                    originalDataSetup.Create();

                    if (dialogEvent.ShowDialog)
                    {
                        DataSetupCompareDialog compareDialog = new DataSetupCompareDialog();
                        compareDialog.ViewMode = eDataSetupViewMode.Merge;
                        compareDialog.SourceDataSetup = originalDataSetup;
                        compareDialog.DestDataSetup = dataProvider.DataSetup as FullDataSetup;
                        // OK in the merge dialog maps to Yes (keep the device data); any other
                        // close maps to Cancel. No can only come from a listener's preset result.
                        dialogEvent.DialogResult = compareDialog.ShowDialog() == DialogResult.OK ? DialogResult.Yes : DialogResult.Cancel;
                    }

                    switch (dialogEvent.DialogResult)
                    {
                        // Cancel aborts the connection: the provider is switched Offline first and
                        // then the pre-read data is copied back, bracketed by abort messages.
                        case DialogResult.Cancel:
                            {
                                if (MessageAdded)
                                    MAT.Document.MessageHistoryEntry.Create(dataProvider.HistoryLogSource, App.Properties.Resources.strAbortOnline);

                                dataProvider.ConnectionStatus = eConnectionStatus.Offline;

                                // restore data setup
                                dataProvider.DataSetup.CopyDataFrom(originalDataSetup);

                                if (MessageAdded)
                                    MAT.Document.MessageHistoryEntry.Create(dataProvider.HistoryLogSource, App.Properties.Resources.strAbortedOnline);
                            }
                            break;

                        // No stays online but discards what was read by restoring the snapshot;
                        // Yes and any other result keep the device data as read.
                        case DialogResult.No:
                            // restore data setup
                            dataProvider.DataSetup.CopyDataFrom(originalDataSetup);
                            if (MessageAdded)
                                MAT.Document.MessageHistoryEntry.Create(dataProvider.HistoryLogSource, App.Properties.Resources.strDataStateSynchronized);
                            break;

                        case DialogResult.Yes:
                        default:
                            if (MessageAdded)
                                MAT.Document.MessageHistoryEntry.Create(dataProvider.HistoryLogSource, App.Properties.Resources.strDataStateSynchronized);
                            break;
                    }

                    originalDataSetup.Destroy();
                }

                // The logging hook is removed and the snapshot disposed on every Online path,
                // whether or not the device read succeeded.
                MAT.Document.HistoryEntry.OnLogging -= onLoggingHandler;
                originalDataSetup.Dispose();
            }
        }

        /// <summary>
        /// Runs for each Progress event and blocks in a dialog owned by the main form while
        /// e.Thread works. The sender goes into Tag so ProgressDlg_UpdateProgress can query the
        /// provider; the handler is detached and the dialog disposed once it closes.
        /// </summary>
        private void IOnlineDataProvider_Progress(object sender, ProgressEventArgs e)
        {
            ProgressDialog dlg = new ProgressDialog();
            dlg.Owner = MainView.Form;
            dlg.Thread = e.Thread;
            dlg.Tag = sender;
            dlg.UpdateProgress += ProgressDlg_UpdateProgress;
            dlg.ShowDialogAuto();
            dlg.UpdateProgress -= ProgressDlg_UpdateProgress;
            dlg.Dispose();
        }

        /// <summary>
        /// Called repeatedly by the dialog: it closes the dialog as soon as the worker thread has
        /// ended, otherwise maps the provider's CurrentOperation to a message and copies
        /// CurrentProgress. Operations with no case here keep the previous message text.
        /// </summary>
        private void ProgressDlg_UpdateProgress(object sender, EventArgs e)
        {
            ProgressDialog dlg = sender as ProgressDialog;
            if (!dlg.Thread.IsAlive) { dlg.Close(); return; }
            IOnlineDataProvider iOnlineDataProvider = dlg.Tag as IOnlineDataProvider;
            switch (iOnlineDataProvider.CurrentOperation)
            {
                case eOperation.DataSetupUpload:
                    dlg.MessageText = App.Properties.Resources.msgProgressDataSetupUpload;
                    break;

                case eOperation.DataSetupDownload:
                    dlg.MessageText = App.Properties.Resources.msgProgressDataSetupDownload;
                    break;

                case eOperation.FirmwareUpload:
                    dlg.MessageText = App.Properties.Resources.msgProgressFirmwareUpload;
                    break;

                case eOperation.FirmwareProgram:
                    dlg.MessageText = App.Properties.Resources.msgProgressFirmwareProgram;
                    break;

                case eOperation.FirmwareClearMemory:
                    dlg.MessageText = App.Properties.Resources.msgProgressFirmwareClearMemory;
                    break;

                case eOperation.WaitingForBootloaderMode:
                    dlg.MessageText = App.Properties.Resources.msgProgressWaitingForBootloaderMode;
                    break;

                case eOperation.WaitingForNormalOperationMode:
                    dlg.MessageText = App.Properties.Resources.msgProgressWaitingForNormalOperationMode;
                    break;

            }
            dlg.Progress = iOnlineDataProvider.CurrentProgress;
        }

        /// <summary>
        /// Must be called once with the host view. A null view only clears the field and wires
        /// nothing. Steps run in order: register the plugin and view events, merge the menu, create
        /// the dock windows, set the layout defaults, initialize the detector and only then listen
        /// for opened providers.
        /// </summary>
        internal void SetMainView(IMainView mainView)
        {
            mMainView = mainView;

            if (mMainView != null)
            {
                mMainView.PlugIns.Add(this);
                mMainView.DocumentChanged += mMainView_DocumentChanged;
                mMainView.TabbedDocumentActivating += mMainView_TabbedDocumentActivating;
                mMainView.TabbedDocumentActivated += mMainView_TabbedDocumentActivated;
                mMainView.FormClosing += new FormClosingEventHandler(mMainView_FormClosing);

                using (new Common.DiagnosticLog("MainWindowPlugin.SetMainView mMainView.MergeMenu"))
                {
                    // Merges PluginMenu into the host menu; the MatchOnly items from
                    // InitializeComponent fold into the host's same-named menus.
                    mMainView.MergeMenu(true, this.PluginMenu);
                }

                using (new Common.DiagnosticLog("MainWindowPlugin.CreateDockableWindows"))
                {
                    // Create dockable windows - call this before mMainView.SetLayoutDefaults so that MainView.SandDockManager.LookupPanel knows about them
                    CreateDockableWindows();
                }

                DiagnosticLog lg;
                using (lg = new Common.DiagnosticLog("MainWindowPlugin.SetMainView mMainView.SetLayoutDefaults"))
                {
                    // The full layout registers eight panels (property grid, toolbox and data
                    // element list included); the simple layout registers only the project, info,
                    // log, measurement and history panels, each with its own layout name and
                    // default resource.
                    if (MATProject.Megaline)
                    {
                        // Setup default layout for this view
                        System.Guid[] controlTypes = new System.Guid[]
                        {
                            Common.Framework.FrameworkManager.PropertyGridGuid,
                            ToolboxDockControl.GUID,
                            DataElementList.GUID,
                            ProjectDockControl.GUID,
                            InfoDockControl.GUID,
                            LogDockControl.GUID,
                            MeasurementDockControl.GUID,
                            HistoryDockControl.GUID
                        };
                        mMATLayoutName = "MAT";
                        mMainView.SetLayoutDefaults(mMATLayoutName, App.Properties.Resources.DefaultDockingLayout, controlTypes);
                    }
                    else
                    {
                        // Setup default layout for this view
                        System.Guid[] controlTypes = new System.Guid[]
                        {
                            ProjectDockControl.GUID,
                            InfoDockControl.GUID,
                            LogDockControl.GUID,
                            MeasurementDockControl.GUID,
                            HistoryDockControl.GUID
                        };
                        mMATLayoutName = "MATSimple";
                        mMainView.SetLayoutDefaults(mMATLayoutName, App.Properties.Resources.DefaultDockingLayoutSimple, controlTypes);
                    }
                }

                // Initialize ControlUnitDetector
                using (new Common.DiagnosticLog("MAT.Controller.ControlUnitDetector"))
                {
                    MAT.Controller.ControlUnitDetector.Initialize();
                }

                // Subscribed last, so provider events can only arrive once the dock windows and
                // layout exist.
                MATManager.DataProviderOpened += new EventHandler(MATManager_DataProviderOpened);
            }
        }

        public string MATLayoutName
        {
            get
            {
                return mMATLayoutName;
            }
        }

        /// <summary>
        /// Null when no document is open or the document has no DesktopSection;
        /// mMainView_DocumentChanged uses this to decide whether to create a default desktop.
        /// </summary>
        public DesktopSection DocumentSection
        {
            get
            {
                if (mMainView.Document == null)
                    return null;
                return mMainView.Document.GetSection(typeof(DesktopSection)) as DesktopSection;
            }
        }

        /// <summary>
        /// Setting null or the current Project does nothing. Otherwise the old Project section is
        /// removed before the new one is added, so a document never holds two Projects through this
        /// setter; a document must be open.
        /// </summary>
        public Project Project
        {
            get
            {
                if (mMainView.Document == null)
                    return null;
                return mMainView.Document.GetSection(typeof(Project)) as Project;
            }
            set
            {
                if (Project != value && value!=null)
                {
                    if (Project != null)
                        mMainView.Document.Sections.Remove(Project);
                    mMainView.Document.Sections.Add(value);
                    OnProjectChanged();
                    OnPropertyChanged("Project");
                }
            }
        }

        public ProjectDockControl ProjectDockControl
        {
            get
            {
                return mProjectDockControl;
            }
        }

        protected virtual void OnProjectChanged()
        {
            if (ProjectChanged != null)
                ProjectChanged(this, new EventArgs());
        }

        public IDataProviderDomain CurrentDomain
        {
            get
            {
                return mCurrentDomain;
            }
        }

        public IMainView MainView
        {
            get
            {
                return mMainView;
            }
        }

        private void Project_AddRemoveDeviceClass(object project)
        {
            DeviceClassCreateDialog.Show(project as Project);
        }

        /// <summary>
        /// The device class dialog is posted rather than shown, so it opens only after the current
        /// message has been handled and the document setup around this call has finished.
        /// bNoMessage true skips it.
        /// </summary>
        private void CreateNewProject(bool bNoMessage)
        {
            Project project = new Project();
            project.Name = App.Properties.Resources.strDefault_ProjectCaption;
            Project = project;
            if (!bNoMessage)
                SynchronizationContext.Current.Post(Project_AddRemoveDeviceClass, Project);
        }

        /// <summary>
        /// Persists application and project settings whenever the main form begins closing, before
        /// any cancellation by other handlers is known.
        /// </summary>
        void mMainView_FormClosing(object sender, FormClosingEventArgs e)
        {
            App.Properties.Settings.Current.Save();
            MATProject.SaveSettings();
        }

        /// <summary>
        /// needNewProjectMessage is true only for the first document this plugin sees. For example,
        /// a first document in embedded mode passes true to CreateNewProject, so the device class
        /// dialog is suppressed; every other case shows it.
        /// </summary>
        void mMainView_DocumentChanged(object sender, EventArgs e)
        {
            // determine if a project is going to be created
            bool needNewProjectMessage =  (mDocument == null);

            // unsubscribe document events to the previous one
            if (mDocument != null)
            {
                mDocument.CanDeleteEvent -= Document_CanDelete;
                mDocument.BeforeDelete -= Document_BeforeDelete;
            }

            // Clearing the domain first drops the subscriptions held for the old document's
            // workbook and resets the whole selection chain before the new document is adopted.
            SetDataProviderDomain(null);

            mDocument = mMainView.Document;

            // subscribe ducument events for the document
            if (mDocument != null)
            {
                mDocument.CanDeleteEvent += Document_CanDelete;
                mDocument.BeforeDelete += Document_BeforeDelete;
            }

            /*
             * Make sure we always have a default Project and Workbook.
             */
            if (mMainView.Document != null && DocumentSection == null)
            {
                // A document without a desktop gets a Project, a desktop and one workbook whose
                // name is strNewWorkbook formatted with the next WorkbookId; its only worksheet is
                // numbered Count + 1, which is 1 because the workbook is still empty.
                WorkbookId++;
                CreateNewProject((needNewProjectMessage && App.Program.IsEmbedded));

                DesktopSection desktopSection = new DesktopSection();

                Workbook workbook = new Workbook();
                workbook.Text = String.Format("{0} {1}", App.Properties.Resources.strNewWorkbook, WorkbookId);
                Worksheet worksheet = new Worksheet();
                worksheet.Text = String.Format("{0} {1}", App.Properties.Resources.strEmptyWorksheet, workbook.Worksheets.Count + 1);
                workbook.Worksheets.Add(worksheet);

                desktopSection.Workbooks.Add(workbook);
                mMainView.Document.Sections.Add(desktopSection);
            }

            if (mMainView.Document != null)
            {
                // The project explorer is refilled from scratch from the document sections,
                // raising ProjectChanged once per Project section found.
                mProjectDockControl.Projects.Clear();
                foreach (IDocumentSection section in mMainView.Document.Sections)
                {
                    if (section is Project)
                    {
                        mProjectDockControl.Projects.Add(section as Project);
                        OnProjectChanged();
                    }
                }
            }
        }

        /// <summary>
        /// Confirms deletes of device classes, device instances, firmware, partial and full data
        /// setups with an OK/Cancel box whose default is Cancel; anything but OK cancels. Quiet
        /// deletes pass unprompted, and any other object type is never cancelled here.
        /// </summary>
        private void Document_CanDelete(object sender, Common.CancelEventArgs e)
        {
            if(e.AffectedObject is DeviceClass)
            {
                if (e.Quiet)
                    return;
                DeviceClass deviceClass = e.AffectedObject as DeviceClass;
                // When any device instance of the project still uses this class, a stronger
                // message is shown; the scan stops at the first match.
                bool bExist = false;
                foreach (DeviceInstance deviceInstance in deviceClass.Project.DeviceInstances)
                    if (deviceInstance.DeviceClass == deviceClass)
                    {
                        bExist = true;
                        break;
                    }

                if (DialogResult.OK != MessageBox.Show(String.Format(bExist ? App.Properties.Resources.msgDeviceClassDeleteFirmwareUsed : App.Properties.Resources.msgDeviceClassDelete, deviceClass.Name), App.Properties.Resources.msgDeviceClassDeleteCaption, MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2))
                    e.Cancel = true;
            }
            else
            if (e.AffectedObject is DeviceInstance)
            {
                if (e.Quiet)
                    return;
                DeviceInstance device = e.AffectedObject as DeviceInstance;
                if (DialogResult.OK != MessageBox.Show(String.Format(App.Properties.Resources.msgDeviceInstanceDelete, device.Name), App.Properties.Resources.msgDeviceInstanceDeleteCaption, MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2))
                    e.Cancel = true;
            }
            else
            if (e.AffectedObject is Firmware)
            {
                if (e.Quiet)
                    return;
                Firmware firmware = (e.AffectedObject as Firmware);
                bool bExist = false;
                // Firmware referenced by any device instance gets the referenced-firmware message
                // instead of the plain one.
                foreach (DeviceInstance instance in firmware.Project.DeviceInstances)
                    if (instance.Firmware == firmware)
                    {
                        bExist = true;
                        break;
                    }
                if (DialogResult.OK != MessageBox.Show(String.Format(bExist ? App.Properties.Resources.msgDeleteFirmwareReferenced : App.Properties.Resources.msgDeleteFirmware, firmware.Name), App.Properties.Resources.msgDeleteFirmwareCaption, MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2))
                    e.Cancel = true;
            }
            else
            if (e.AffectedObject is PartialDataSetup)
            {
                if (e.Quiet)
                    return;
                bool bExist = false;
                PartialDataSetup ds = e.AffectedObject as PartialDataSetup;
                // A partial setup counts as in use when any device instance of its firmware's
                // project lists it in PartialSetups.
                foreach (DeviceInstance instance in ds.Firmware.Project.DeviceInstances)
                    if (instance.PartialSetups.Contains(ds))
                    {
                        bExist = true;
                        break;
                    }

                if (DialogResult.OK != MessageBox.Show(String.Format(bExist ? App.Properties.Resources.msgDeletePartialSetupReferenceExist : App.Properties.Resources.msgDeletePartialSetup, ds.Name), App.Properties.Resources.msgDeletePartialSetupCaption, MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2))
                    e.Cancel = true;
            }
            else
            if (e.AffectedObject is FullDataSetup)
            {
                if (e.Quiet)
                    return;
                FullDataSetup fullDataSetup = e.AffectedObject as FullDataSetup;
                if (DialogResult.OK != MessageBox.Show(String.Format(App.Properties.Resources.msgDeleteDataSetup, fullDataSetup.Name), App.Properties.Resources.msgDeleteDataSetupCaption, MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2))
                    e.Cancel = true;
            }
        }

        /// <summary>
        /// Before a device instance is deleted, every data provider found for it has its Url
        /// cleared. The loop ends only once FindDataProvider returns null.
        /// </summary>
        private void Document_BeforeDelete(object sender, Common.CancelEventArgs e)
        {
            if (e.AffectedObject is DeviceInstance)
            {
                DeviceInstance device = e.AffectedObject as DeviceInstance;
                while (true)
                {
                    DataProvider dataProvider = DataProvider.FindDataProvider(device.DataProvider);
                    if (dataProvider == null)
                        return;
                    dataProvider.Url = "";
                }
            }
        }

        /// <summary>
        /// Returns the dock control itself when it is a document view, else its single child when
        /// it has exactly one child that is a view, else null.
        /// </summary>
        private IDocumentView GetDocumentView(DockControl tabbedDocument)
        {
            IDocumentView documentView = tabbedDocument as IDocumentView;
            if (documentView == null && tabbedDocument != null && tabbedDocument.Controls.Count == 1)
                documentView = tabbedDocument.Controls[0] as IDocumentView;
            return documentView;
        }

        /// <summary>
        /// The tab being left is deactivated here, before TabbedDocumentActivated activates the new
        /// one, so at most one view is active at a time.
        /// </summary>
        private void mMainView_TabbedDocumentActivating(object sender, Common.Framework.DockControlActivatedEventArgs e)
        {
            IDocumentView documentView = GetDocumentView(e.InactivatedDockControl);
            if (documentView != null)
                documentView.Activate(false);
        }

        void mMainView_TabbedDocumentActivated(object sender, Common.Framework.DockControlActivatedEventArgs e)
        {
            IDocumentView documentView = GetDocumentView(e.ActivatedDockControl);
            if (documentView != null)
                documentView.Activate(true);
        }

        /// <summary>
        /// Swaps the watched domain and then synchronizes at once by calling
        /// mCurrentDomain_DataProvidersChanged, so the current provider and data elements match the
        /// new domain before the change events are raised.
        /// </summary>
        public void SetDataProviderDomain(IDataProviderDomain domain)
        {
            if (mCurrentDomain != null)
            {
                mCurrentDomain.DataProvidersChanged -= mCurrentDomain_DataProvidersChanged;
                mCurrentDomain.DataProviders.ItemPropertyChanged -= DataProvider_ItemPropertyChanged;
            }

            mCurrentDomain = domain;

            if (mCurrentDomain != null)
            {
                mCurrentDomain.DataProviders.ItemPropertyChanged += DataProvider_ItemPropertyChanged;
                mCurrentDomain.DataProvidersChanged += mCurrentDomain_DataProvidersChanged;
                mCurrentDomain_DataProvidersChanged(null, null);
            }

            if (DataProviderDomainChanged != null)
                DataProviderDomainChanged(this, System.EventArgs.Empty);
            OnPropertyChanged("CurrentDomain");
        }

        /// <summary>
        /// Only a change of the "DataProvider" property on the current provider itself triggers a
        /// resync; changes on other list items are ignored.
        /// </summary>
        private void DataProvider_ItemPropertyChanged(object sender, ItemPropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "DataProvider":
                    if (e.Instance == CurrentDataProvider)
                    {
                        mCurrentDomain_DataProvidersChanged(null, null);
                    }
                    break;
            }
        }

        /// <summary>
        /// Sender and arguments are unused, which is why it is also called directly with nulls. A
        /// missing domain, a missing current provider or a provider without IDataProvider all end
        /// with CurrentDataElements null.
        /// </summary>
        void mCurrentDomain_DataProvidersChanged(object sender, SmartListEventArgs e)
        {
            if (mCurrentDomain != null && mCurrentDomain.CurrentDataProvider != null)
                CurrentDataProvider = mCurrentDomain.CurrentDataProvider;
            else
                CurrentDataProvider = null;

            if (CurrentDataProvider != null && CurrentDataProvider.IDataProvider != null)
            {
                CurrentDataElements = CurrentDataProvider.IDataProvider.DataElements;
            }
            else
                CurrentDataElements = null;
        }

        /// <summary>
        /// Change notification fires only when the value actually differs.
        /// </summary>
        public IDataElements CurrentDataElements
        {
            get
            {
                return mCurrentDataElements;
            }
            set
            {
                if (mCurrentDataElements != value)
                {
                    mCurrentDataElements = value;
                    OnPropertyChanged("CurrentDataElements");
                }
            }
        }

        public DataProvider CurrentDataProvider
        {
            get
            {
                return mCurrentDataProvider;
            }
            // mCurrentDataProvider is assigned before SetDataProviderDomain, which calls back into
            // this setter through mCurrentDomain_DataProvidersChanged; when the domain's current
            // provider is this same one, the nested assignment sees an equal value and returns. A
            // null value leaves the current domain unchanged.
            set
            {
                if (mCurrentDataProvider != value)
                {
                    if (mCurrentDataProvider != null)
                        mCurrentDataProvider.DataProviderChanged -= CurrentDataProvider_Changed;

                    mCurrentDataProvider = value;

                    if (mCurrentDataProvider != null)
                    {
                        SetDataProviderDomain(mCurrentDataProvider.DataProviderDomain);
                        mCurrentDataProvider.DataProviderChanged += CurrentDataProvider_Changed;
                    }
                    // Called directly so the device instance, firmware and change events follow
                    // the new provider even when it is null or never raises DataProviderChanged.
                    CurrentDataProvider_Changed(null, null);
                }
            }
        }

        public DeviceInstance CurrentDeviceInstance
        {
            get
            {
                return mCurrentDeviceInstance;
            }
            // The instance's PropertyChanged is watched so that a later firmware swap on the same
            // instance still reaches CurrentFirmware; the property event is raised after the
            // firmware cascade, so listeners see consistent state.
            set
            {
                if (mCurrentDeviceInstance != value)
                {
                    if (mCurrentDeviceInstance != null)
                        mCurrentDeviceInstance.PropertyChanged -= CurrentDeviceInstance_PropertyChanged;

                    mCurrentDeviceInstance = value;

                    if (mCurrentDeviceInstance != null)
                    {
                        mCurrentDeviceInstance.PropertyChanged += CurrentDeviceInstance_PropertyChanged;
                        CurrentFirmware = mCurrentDeviceInstance.Firmware;
                    }
                    else
                        CurrentFirmware = null;

                    OnPropertyChanged("CurrentDeviceInstance");
                }
            }
        }

        public Firmware CurrentFirmware
        {
            get
            {
                return mCurrentFirmware;
            }
            set
            {
                if (mCurrentFirmware != value)
                {
                    mCurrentFirmware = value;
                    CurrentFirmwareInformation = mCurrentFirmware != null ? mCurrentFirmware.FirmwareInformation : null;
                    OnPropertyChanged("CurrentFirmware");
                }
            }
        }

        public FirmwareInformation CurrentFirmwareInformation
        {
            get
            {
                return mCurrentFirmwareInformation;
            }
            // Each real change rebuilds the firmware toolbox items and then the workbook's default
            // worksheets; the same value set again does neither.
            set
            {
                if (mCurrentFirmwareInformation != value)
                {
                    mCurrentFirmwareInformation = value;
                    EnumToolItemTemplates(mCurrentFirmwareInformation);
                    LoadDefaultWorksheets(mCurrentFirmwareInformation);
                    OnPropertyChanged("CurrentFirmwareInformation");
                }
            }
        }

        /// <summary>
        /// Only a MATDataProvider carries a device instance; any other provider type, or none,
        /// clears CurrentDeviceInstance and everything below it.
        /// </summary>
        void CurrentDataProvider_Changed(object sender, EventArgs e)
        {
            MATDataProvider matDataProvider = CurrentDataProvider == null ? null : CurrentDataProvider.IDataProvider as MATDataProvider;
            CurrentDeviceInstance = matDataProvider == null ? null : matDataProvider.DeviceInstance;

            if (CurrentDataProviderChanged != null)
                CurrentDataProviderChanged(this, System.EventArgs.Empty);
            OnPropertyChanged("CurrentDataProvider");
        }

        void CurrentDeviceInstance_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Firmware":
                    CurrentFirmware = mCurrentDeviceInstance.Firmware;
                    break;
            }
        }

              /// <summary>
              /// Replaces the firmware-provided toolbox items: every category that holds
              /// container-free or stream items has its ToolList emptied, then one
              /// ToolListItemStream is added per .matvis file for each such attribute. For example,
              /// 2 .matvis files and 3 matching attributes give 6 items.
              /// </summary>
              private void EnumToolItemTemplates(FirmwareInformation firmwareInformation)
        {
            Divelements.Navisight.NavigationCategory navigationCategory = null;

            // Remove all firmware specific toolbox items
            foreach (TypeHelper.Pair<ToolListItemAttribute> pair in TypeHelper.ForEachType<ToolListItemAttribute>(true))
            {
                if (pair.Attribute.ContainerType == null || pair.Attribute.ClassType == typeof(ToolListItemStream))
                {
                    // A category is a NavigationCategory looked up by its alias as control name;
                    // its first child is the ToolList holding the items, which is emptied as a
                    // whole.
                    navigationCategory = mToolBox.NavigationBar.Controls[pair.Attribute.CategoryAlias] as Divelements.Navisight.NavigationCategory;
                    if (navigationCategory != null)
                        navigationCategory.Controls[0].Controls.Clear();
                }
            }

            if (firmwareInformation != null)
            {
                // The pattern matches any firmware file path ending in ".matvis", at any folder
                // depth.
                string[] sourceFilePaths = firmwareInformation.GetFiles("\\.matvis$");
                foreach (string sourceFilePath in sourceFilePaths)
                {
                    foreach (TypeHelper.Pair<ToolListItemAttribute> pair in TypeHelper.ForEachType<ToolListItemAttribute>(true))
                    {
                        if (pair.Attribute.ContainerType == null || pair.Attribute.ClassType == typeof(ToolListItemStream))
                        {   
                            navigationCategory = mToolBox.NavigationBar.Controls[pair.Attribute.CategoryAlias] as Divelements.Navisight.NavigationCategory;
                            if (navigationCategory == null)
                            {
                                // Missing categories are created on demand, named by the alias so
                                // later lookups find them, and given localized text.
                                navigationCategory = new Divelements.Navisight.NavigationCategory(new ToolList());
                                navigationCategory.Name = pair.Attribute.CategoryAlias;
                                navigationCategory.Text = LocalizedStore.GetString(pair.Attribute.CategoryAlias);
                                mToolBox.NavigationBar.Controls.Add(navigationCategory);
                            }

                            IToolListItem toolListItem = new ToolListItemStream(firmwareInformation, sourceFilePath);
                            toolListItem.Attribute = pair.Attribute;
                            navigationCategory.Controls[0].Controls.Add(toolListItem as Control);
                        }
                    }
                }
            }

            if (navigationCategory != null && navigationCategory.Controls[0].Controls.Count == 0)
            {
                mToolBox.NavigationBar.Controls.Remove(navigationCategory);
                navigationCategory.Dispose();
            }
        }

        /// <summary>
        /// Loads the firmware's default worksheets into the workbook that is the current domain, at
        /// most once per workbook and firmware FullName. When connected, the previously present
        /// default sheets, and, if new ones were imported, the empty ones, are then removed.
        /// </summary>
        private void LoadDefaultWorksheets(FirmwareInformation firmwareInformation)
        {
            Workbook workbook = this.CurrentDomain as Workbook;
            // Without a workbook as the domain, as while a document is switched, there is none to load into
            if (workbook == null)
            {
                return;
            }

            List<KeyValuePair<WeakReference, FirmwareInformation>> cleanupList = new List<KeyValuePair<WeakReference, FirmwareInformation>>();
            bool documentAlreadyLoaded = false;
            // Dead weak references are only collected here and removed after the loop, since the
            // dictionary cannot change while it is being enumerated.
            foreach (KeyValuePair<WeakReference, FirmwareInformation> pair in mWorkbookFirmareDict)
            {
                WeakReference wr = pair.Key;
                Workbook w = wr.Target as Workbook;
                FirmwareInformation fw = pair.Value;
                if (!wr.IsAlive)
                    cleanupList.Add(pair);
                else
                    if (w == workbook && firmwareInformation != null && fw.FullName == firmwareInformation.FullName)
                    {
                        documentAlreadyLoaded = true;
                        break;
                    }
            }
            foreach (KeyValuePair<WeakReference, FirmwareInformation> pair in cleanupList)
                mWorkbookFirmareDict.Remove(pair.Key);
            // The same workbook already holds sheets for a firmware with this FullName, so
            // importing again would duplicate them.
            if (documentAlreadyLoaded)
                return;

            if (firmwareInformation != null)
            {
                KeyValuePair<WeakReference, FirmwareInformation> pair = new KeyValuePair<WeakReference,FirmwareInformation>();
                // Any older entry for this workbook is replaced, keeping one firmware per
                // workbook; with a null firmware the dictionary is left unchanged.
                foreach (KeyValuePair<WeakReference, FirmwareInformation> p in mWorkbookFirmareDict)
                {
                    WeakReference wr = p.Key;
                    Workbook w = wr.Target as Workbook;
                    if (w == workbook)
                        pair = p;
                }
                if (pair.Key != null)
                    mWorkbookFirmareDict.Remove(pair.Key);
                mWorkbookFirmareDict.Add(new WeakReference(workbook), firmwareInformation);
            }

            // Snapshot of the sheets present before importing; the removal pass below walks only
            // this list, so freshly imported sheets are never removed by it.
            IWorksheet[] worksheets = workbook.Worksheets.ToArray();
            bool bCustomWorksheetAdded = false;

            if (firmwareInformation != null)
            {
                // Matches only .matws files directly inside the "Worksheets" folder; files in its
                // subfolders are skipped by [^/]+.
                string[] sourceFilePaths = firmwareInformation.GetFiles("^Worksheets/[^/]+\\.matws$");
                foreach (string sourceFilePath in sourceFilePaths)
                {
                    Stream stream = firmwareInformation.OpenStream(sourceFilePath);
                    IWorksheet wSheet = Common.Framework.ImportExport.Importer.FromStream(this, stream) as IWorksheet;
                    if (wSheet != null)
                    {
                        (wSheet as Worksheet).IsDefault = true;
                        IWorksheet existingSheet = workbook.Worksheets.Find("Text", wSheet.Text);
                        if (existingSheet != null)
                            workbook.Worksheets.InsertAfter(existingSheet, wSheet);
                        else
                            workbook.Worksheets.Add(wSheet);
                        bCustomWorksheetAdded = true;
                    }
                    stream.Close();
                }
            }

            // Check if connected
            if (CurrentDomain.CurrentDataProvider != null && CurrentDomain.CurrentDataProvider.IDataProvider != null)
            {
                bool removedSheetWasSelected = false;
                foreach (IWorksheet sheet in worksheets)
                    if (sheet.IsDefault || (bCustomWorksheetAdded && sheet is Worksheet && (sheet as Worksheet).Gauges.Count == 0))
                    {
                        if (workbook.Worksheets.Count == 1)
                        {
                            Worksheet ws = new Worksheet();
                            ws.Text = App.Properties.Resources.strWorksheet;
                            workbook.Worksheets.Add(ws);
                        }
                        if (sheet.Selected)
                            removedSheetWasSelected = true;
                        workbook.Worksheets.Remove(sheet);
                    }

                // If a removed sheet was selected, the first remaining sheet takes the selection.
                if (removedSheetWasSelected)
                    workbook.Worksheets[0].Select();
            }
        }

        /// <summary>
        /// Rebuilds the whole toolbox for a container type: every category is disposed and removed,
        /// then each attribute with no container or with this container adds an item. Stream items
        /// are skipped; they come only from firmware via EnumToolItemTemplates.
        /// </summary>
        public void EnumToolboxItems(Type ToolboxClassType)
        {
            if (mToolboxClassType == ToolboxClassType)
                return;
            mToolboxClassType = ToolboxClassType;

            foreach (Control control in mToolBox.NavigationBar.Controls)
                control.Dispose();
            mToolBox.NavigationBar.Controls.Clear();

            Divelements.Navisight.NavigationCategory navigationCategory;
            IToolListItem toolListItem;
            foreach (TypeHelper.Pair<ToolListItemAttribute> pair in TypeHelper.ForEachType<ToolListItemAttribute>(true))
            {
                if (pair.Attribute.ClassType == typeof(ToolListItemStream))
                    continue;

                if (pair.Attribute.ContainerType == null || pair.Attribute.ContainerType == ToolboxClassType)
                {
                    navigationCategory = mToolBox.NavigationBar.Controls[pair.Attribute.CategoryAlias] as Divelements.Navisight.NavigationCategory;
                    if (navigationCategory == null)
                    {
                        navigationCategory = new Divelements.Navisight.NavigationCategory(new ToolList());
                        navigationCategory.Name = pair.Attribute.CategoryAlias;
                        navigationCategory.Text = LocalizedStore.GetString(pair.Attribute.CategoryAlias);
                        mToolBox.NavigationBar.Controls.Add(navigationCategory);
                    }

                    // The attribute builds the item from the attributed type, and the attribute is
                    // kept on the item for localization later.
                    toolListItem = (IToolListItem)pair.Attribute.CreateToolListItem(pair.Type);
                    toolListItem.Attribute = pair.Attribute;
                    navigationCategory.Controls[0].Controls.Add(toolListItem as Control);
                }
            }
            // The firmware's templates went with the categories
            EnumToolItemTemplates(mCurrentFirmwareInformation);
        }

        /// <summary>
        /// Adds a workbook named strNewWorkbook, a space and the next WorkbookId, with one empty
        /// worksheet, to the desktop and selects it; it needs an open document with a
        /// DesktopSection.
        /// </summary>
        void mnuNewWorkbook_Click(object sender, EventArgs e)
        {
            WorkbookId++;

            Workbook workbook = new Workbook(String.Format("{0} {1}", App.Properties.Resources.strNewWorkbook, WorkbookId));
            Worksheet worksheet = new Worksheet();
            worksheet.Text = String.Format("{0} {1}", App.Properties.Resources.strEmptyWorksheet, workbook.Worksheets.Count + 1);
            workbook.Worksheets.Add(worksheet);

            DocumentSection.Workbooks.Add(workbook);
            workbook.Select();
        }

        /// <summary>
        /// Each dock window is bound to the host's SandDockManager, and each View &gt; Tool Windows
        /// item gets that window's DockableWindow in its Tag. This has to run before
        /// SetLayoutDefaults.
        /// </summary>
        private void CreateDockableWindows()
        {
            mToolBox = new ToolboxDockControl();
            mToolBox.Manager = mMainView.SandDockManager;
            mnuShowToolbox.Tag = mToolBox.DockableWindow;

            mDataElementList = new DataElementList(this);
            mDataElementList.Manager = mMainView.SandDockManager;
            mnuShowToolElements.Tag = mDataElementList.DockableWindow;

            mProjectDockControl = new ProjectDockControl();
            mProjectDockControl.Manager = mMainView.SandDockManager;
            mnuShowWorkbookExplorer.Tag = mProjectDockControl.DockableWindow;

            mInfoDockControl = new InfoDockControl(this);
            mInfoDockControl.Manager = mMainView.SandDockManager;
            mnuShowInformationWindow.Tag = mInfoDockControl.DockableWindow;

            mSystemMessageDockControl = new LogDockControl();
            mSystemMessageDockControl.Manager = mMainView.SandDockManager;
            mnuShowMessageWindow.Tag = mSystemMessageDockControl.DockableWindow;

            mMeasurementDockControl = new MeasurementDockControl();
            mMeasurementDockControl.Manager = mMainView.SandDockManager;
            mnuMeasurementWindow.Tag = mMeasurementDockControl.DockableWindow;

            mHistoryDockControl = new HistoryDockControl(this);
            mHistoryDockControl.Manager = mMainView.SandDockManager;
            mnuHistoryWindow.Tag = mHistoryDockControl.DockableWindow;
        }

        /// <summary>
        /// Owner is null when the main view is not a Form; the dialog is shown modally either way.
        /// </summary>
        void mnuLicensing_Click(object sender, EventArgs e)
        {
            LicenseManagerDialog dlg = new LicenseManagerDialog();
            dlg.Owner = MainView as Form;
            dlg.ShowDialog();
        }

        /// <summary>
        /// Re-localizes after a culture switch: category text comes from the category Name, which
        /// holds the alias, and each item localizes itself through the ToolListItemAttribute
        /// kept on it.
        /// </summary>
        void ILocalizable.CultureChanged()
        {
            foreach (Divelements.Navisight.NavigationCategory navigationCategory in mToolBox.NavigationBar.Controls)
            {
                navigationCategory.Text = LocalizedStore.GetString(navigationCategory.Name);
                foreach (Control control in navigationCategory.Controls[0].Controls)
                {
                    ToolListItemAttribute tlia = (control as IToolListItem).Attribute;
                    if (tlia != null)
                        tlia.Localize(control);
                }
            }
        }
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Disposes the designer components; the dock controls and the event subscriptions made in
        /// SetMainView are not released here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-built menu: File &gt; New &gt; New Workbook, View &gt; Tool Windows with one
        /// item per dock window, and Extras &gt; Licensing. MatchOnly on the parent items makes
        /// them merge their children into the host's menus of the same text instead of adding
        /// duplicates.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainWindowPlugin));
            this.PluginMenu = new System.Windows.Forms.MenuStrip();
            this.mnuFile = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuNew = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuNewWorkbook = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuView = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuToolWindows = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuShowToolElements = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuShowToolbox = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuShowWorkbookExplorer = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuShowInformationWindow = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuShowMessageWindow = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuMeasurementWindow = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuHistoryWindow = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuExtras = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuLicensing = new System.Windows.Forms.ToolStripMenuItem();
            this.PluginMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // PluginMenu
            // 
            this.PluginMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuFile,
            this.mnuView,
            this.mnuExtras});
            resources.ApplyResources(this.PluginMenu, "PluginMenu");
            this.PluginMenu.Name = "PluginMenu";
            // 
            // mnuFile
            // 
            this.mnuFile.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuNew});
            this.mnuFile.MergeAction = System.Windows.Forms.MergeAction.MatchOnly;
            this.mnuFile.Name = "mnuFile";
            resources.ApplyResources(this.mnuFile, "mnuFile");
            // 
            // mnuNew
            // 
            this.mnuNew.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripSeparator1,
            this.mnuNewWorkbook});
            this.mnuNew.MergeAction = System.Windows.Forms.MergeAction.MatchOnly;
            this.mnuNew.Name = "mnuNew";
            resources.ApplyResources(this.mnuNew, "mnuNew");
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // mnuNewWorkbook
            // 
            this.mnuNewWorkbook.Name = "mnuNewWorkbook";
            resources.ApplyResources(this.mnuNewWorkbook, "mnuNewWorkbook");
            this.mnuNewWorkbook.Click += new System.EventHandler(this.mnuNewWorkbook_Click);
            // 
            // mnuView
            // 
            this.mnuView.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuToolWindows});
            this.mnuView.MergeAction = System.Windows.Forms.MergeAction.MatchOnly;
            this.mnuView.Name = "mnuView";
            resources.ApplyResources(this.mnuView, "mnuView");
            // 
            // mnuToolWindows
            // 
            this.mnuToolWindows.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuShowToolElements,
            this.mnuShowToolbox,
            this.mnuShowWorkbookExplorer,
            this.mnuShowInformationWindow,
            this.mnuShowMessageWindow,
            this.mnuMeasurementWindow,
            this.mnuHistoryWindow});
            this.mnuToolWindows.MergeAction = System.Windows.Forms.MergeAction.MatchOnly;
            this.mnuToolWindows.Name = "mnuToolWindows";
            resources.ApplyResources(this.mnuToolWindows, "mnuToolWindows");
            // 
            // mnuShowToolElements
            // 
            this.mnuShowToolElements.Name = "mnuShowToolElements";
            resources.ApplyResources(this.mnuShowToolElements, "mnuShowToolElements");
            // 
            // mnuShowToolbox
            // 
            this.mnuShowToolbox.Name = "mnuShowToolbox";
            resources.ApplyResources(this.mnuShowToolbox, "mnuShowToolbox");
            // 
            // mnuShowWorkbookExplorer
            // 
            this.mnuShowWorkbookExplorer.Name = "mnuShowWorkbookExplorer";
            resources.ApplyResources(this.mnuShowWorkbookExplorer, "mnuShowWorkbookExplorer");
            // 
            // mnuShowInformationWindow
            // 
            this.mnuShowInformationWindow.Name = "mnuShowInformationWindow";
            resources.ApplyResources(this.mnuShowInformationWindow, "mnuShowInformationWindow");
            // 
            // mnuShowMessageWindow
            // 
            this.mnuShowMessageWindow.Name = "mnuShowMessageWindow";
            resources.ApplyResources(this.mnuShowMessageWindow, "mnuShowMessageWindow");
            // 
            // mnuMeasurementWindow
            // 
            this.mnuMeasurementWindow.Name = "mnuMeasurementWindow";
            resources.ApplyResources(this.mnuMeasurementWindow, "mnuMeasurementWindow");
            // 
            // mnuHistoryWindow
            // 
            this.mnuHistoryWindow.Name = "mnuHistoryWindow";
            resources.ApplyResources(this.mnuHistoryWindow, "mnuHistoryWindow");
            // 
            // mnuExtras
            // 
            this.mnuExtras.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuLicensing});
            this.mnuExtras.MergeAction = System.Windows.Forms.MergeAction.MatchOnly;
            this.mnuExtras.Name = "mnuExtras";
            resources.ApplyResources(this.mnuExtras, "mnuExtras");
            // 
            // mnuLicensing
            // 
            this.mnuLicensing.Name = "mnuLicensing";
            resources.ApplyResources(this.mnuLicensing, "mnuLicensing");
            this.mnuLicensing.Click += new System.EventHandler(this.mnuLicensing_Click);
            // 
            // MainWindowPlugin
            // 
            this.Controls.Add(this.PluginMenu);
            this.Name = "MainWindowPlugin";
            resources.ApplyResources(this, "$this");
            this.PluginMenu.ResumeLayout(false);
            this.PluginMenu.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
