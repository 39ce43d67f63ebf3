/*
 * Shows two data setups side by side in a grid, pairs their items by name, lets the user edit
 * values and pick an action for each row, and applies those actions later. Assigning
 * SourceDataSetup or DestDataSetup clones the setup into a working copy and resolves both against
 * the project's devices and firmware. It then rebuilds mFullData with one CompareItem per distinct
 * item name and reapplies the filters. Search text, a type toggle and four result buttons all feed
 * UpdateFilter, which only sets each item's Visible flag. Clicks on the action column cycle the
 * allowed actions of the selected items, and ApplyChanges walks all items inside one command
 * frame, raising CompareItemApplied for each.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using App.Properties;
using Common;
using Common.Framework;
using Common.Framework.CommandStack;
using Common.Framework.Document;
using MAT.Document;
using MAT.GuiLayer.PropertyView;

namespace MAT.GuiLayer
{
    /// <summary>
    /// Keeps two pairs of setups: the assigned origin setups and working copies cloned from them.
    /// CreateCompareItem gives each CompareItem the item of the same name from all four setups.
    /// </summary>
    public class MATDataSetupCompareControl : UserControl
    {
       #region Fields

        /// <summary>
        /// Every CompareItem of the current comparison, hidden or not. Filters only flip
        /// CompareItem.Visible, so only BuildDataList rebuilds this list, and ApplyChanges walks
        /// all of it, including rows the filters hide.
        /// </summary>
        private readonly SmartList<CompareItem> mFullData = new SmartList<CompareItem>();

        private ToolTip mToolTipContainer = new ToolTip();

        /// <summary>
        /// Show flags indexed by casting an eCompareResult to int and filled from the four toolbar
        /// buttons in tsbShowButton_Click. Every result value used as an index must stay below
        /// seven.
        /// </summary>
        private bool[] mViewFilterList = new bool[7];
        /// <summary>
        /// When true, the result flags are ignored and every row that passes the text and type
        /// filters stays visible. It is true whenever no result flag is set.
        /// </summary>
        private bool mViewFilterAll;

        /// <summary>
        /// Reset to true at each rebuild. CreateCompareItem changes it when an item is incompatible
        /// on either side, and it stays true then only if both sides are read-only.
        /// </summary>
        private bool mA2LCompatible = true;
        /// <summary>
        /// Set by a value edit or an accepted action change. Only the end of ApplyChanges clears
        /// it, and ApplyChanges does nothing while it is false.
        /// </summary>
        private bool mItemWasChanged;

        private eDataSetupViewMode mViewMode = eDataSetupViewMode.Compare;

        /// <summary>
        /// The setup as assigned. UpdateParents may swap it for the same-named setup found in the
        /// project.
        /// </summary>
        private DataSetup mSourceDataSetup;
        /// <summary>
        /// Cloned from the assigned source before parents are resolved. Its items become each
        /// CompareItem's WorkingSourceItem, which decides whether a source cell may be edited.
        /// </summary>
        private DataSetup mWorkingSourceSetup;
        /// <summary>
        /// Cloned from the assigned destination before parents are resolved. Its items become each
        /// CompareItem's WorkingDestItem, and a destination cell without one cannot be edited.
        /// </summary>
        private DataSetup mWorkingDestSetup;        
        /// <summary>
        /// The destination as assigned. UpdateParents may swap it for the project's setup of the
        /// same name.
        /// </summary>
        private DataSetup mDestDataSetup;

        /// <summary>
        /// Search text matched case-insensitively against both names. An empty filter matches every
        /// row, because any string contains the empty string.
        /// </summary>
        private string mFilter = string.Empty;
        /// <summary>
        /// Item types whose rows may be shown: a row passes when its source or its destination type
        /// is listed. Each rebuild fills it with every type present, and tsbFilterDouble then
        /// toggles DataSetupItemDouble in and out.
        /// </summary>
        private List<System.Type> mFilterTypeList = new List<System.Type>();

        /// <summary>
        /// Taken from the source firmware's device class when a source is assigned, otherwise from
        /// the destination if still unset. UpdateParents and the setup dialogs look things up in
        /// it.
        /// </summary>
        private Project mProject;

        /// <summary>
        /// Mirrors the CompareItems behind the currently selected cells. dgwMain_SelectionChanged
        /// keeps it in sync, and an action click uses it to change many rows at once.
        /// </summary>
        private List<CompareItem> mSelectedItems = new List<CompareItem>();
        /// <summary>
        /// True while a Sort call is queued, so a burst of added rows produces a single sort.
        /// </summary>
        private bool mSortPosted;
        #endregion

        #region Designer Fields
        private System.ComponentModel.IContainer components;
        private DataGridView dgwMain;
        private Panel panDatagrid;
        private Panel panInfo;
        private ToolStripLabel tslSearch;
        private ToolStripTextBox tseSearch;
        private ToolStrip toolStrip1;
        private InfoViewControl ivcSourceInfo;
        private InfoViewControl ivcDestInfo;
        private ToolStripSeparator tssSearch;
        private ToolStripButton tsbFilterDouble;
        private ToolStripSeparator tssFilter;
        private Button btnChangeSource;
        private Button btnChangeDest;
        private ImageList imlButtons;
        private ToolStripLabel tslViewOptions;
        private ToolStripSeparator tssViewOption;
        private ToolStripButton tsbShowA2LMismatch;
        private ToolStripButton tsbShowDiffValues;
        private ToolStripButton tsbShowMissingLabels;
        private ToolStripButton tsbShowEqualValues;
        private DataGridViewTextBoxColumn colSourceName;
        private DataGridViewTextBoxColumn colSourceValue;
        private DataGridViewImageColumn colAction;
        private DataGridViewTextBoxColumn colDestName;
        private DataGridViewTextBoxColumn colDestValue;
        #endregion

        #region Events
        /// <summary>
        /// Raised after a click on the action column has updated the actions, passing the grid's
        /// own cell arguments.
        /// </summary>
        public event EventHandler<DataGridViewCellEventArgs> ActionCellClicked;
        /// <summary>
        /// Raised once per CompareItem during ApplyChanges, after its values were applied, with its
        /// source item, destination item and current action.
        /// </summary>
        public event EventHandler<CompareItemApplyEventArgs> CompareItemApplied;
        /// <summary>
        /// Raised only when an edit leaves the source text different from before, after the new
        /// text has been written to the item.
        /// </summary>
        public event EventHandler<CompareItemValueChangedEventArgs> CompareItemSourceValueChanged;
        /// <summary>
        /// Raised only when an edit leaves the destination text different from before, after the
        /// new text has been written to the item.
        /// </summary>
        public event EventHandler<CompareItemValueChangedEventArgs> CompareItemDestValueChanged;
        #endregion

        #region Construction
        /// <summary>
        /// The designer setup must run first, because the tooltip, image list and view mode below
        /// all touch its controls.
        /// </summary>
        public MATDataSetupCompareControl()
        {
            InitializeComponent();
            // Mono sizes a text box of a tool bar to no width
            tseSearch.TextBox.MinimumSize = new Size(150, 0);

            // Delays are in milliseconds: a tip stays five seconds and appears after half a
            // second.
            mToolTipContainer.AutoPopDelay = 5000;
            mToolTipContainer.InitialDelay = 500;
            mToolTipContainer.ReshowDelay = 500;
            mToolTipContainer.SetToolTip(btnChangeSource, Resources.strToolTip_ChangeSourceButton);
            mToolTipContainer.SetToolTip(btnChangeDest, Resources.strToolTip_ChangeDestButton);
            mToolTipContainer.ShowAlways = true;


            // Both change buttons draw their image from this list at index 0.
            imlButtons.Images.Add(Resources.SwapDataSetup);
            btnChangeSource.ImageList = imlButtons;
            btnChangeSource.ImageIndex = 0;
            
            btnChangeDest.ImageList = imlButtons;
            btnChangeDest.ImageIndex = 0;

            
            // Going through the property runs OnViewModeChanged, so columns, info views and
            // buttons match the starting mode.
            ViewMode = eDataSetupViewMode.Compare;
            
            // Starts with the result filter off, so every row is shown until a show button is
            // checked.
            mViewFilterAll = true;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Direct access to the underlying DataGrid
        /// </summary>
        public DataGridView DataGrid
        {
            get
            {
                // Callers may read or change rows directly. The handlers below read each row's Tag
                // as its CompareItem.
                return dgwMain;
            }
        }

        /// <summary>
        /// Returns if something in the source or destination are was changed
        /// </summary>
        public bool ItemWasChanged
        {
            get
            {
                return mItemWasChanged;
            }
        }

        /// <summary>
        /// Returns if the CompareItem is compatible to the Firmware
        /// </summary>
        public bool A2LCompatible
        {
            get
            {
                // Recomputed only while BuildDataList runs, so it reflects the last rebuild and
                // not later edits.
                return mA2LCompatible;
            }
        }

        /// <summary>
        /// Set up the view of the control
        /// </summary>
        [Category("Appearance")]
        public eDataSetupViewMode ViewMode
        {
            get
            {
                return mViewMode;
            }
            set
            {
                // The value is stored before OnViewModeChanged reads it back. Changing it neither
                // rebuilds the list nor recomputes the value columns' read-only state; those
                // follow the next setup assignment.
                mViewMode = value;
                OnViewModeChanged();
            }
        }

        /// <summary>
        /// Source is the Master Data Setup from the GUI, otherwise the DataSetup changed in this control will be discard
        /// </summary>
        public DataSetup SourceDataSetup
        {
            get
            {
                return mSourceDataSetup;
            }
            set
            {
                // Assigning the same instance does nothing, so re-assigning it cannot force a
                // rebuild.
                if (mSourceDataSetup != value)
                {
                    mSourceDataSetup = value;
                    // The source firmware's project replaces any earlier one. Without firmware or
                    // a device class, the previous project stays.
                    if (mSourceDataSetup.Firmware != null && mSourceDataSetup.Firmware.DeviceClass != null)
                    {
                        mProject = mSourceDataSetup.Firmware.DeviceClass.Project;
                    }
                    // Starts cloning and parent resolution, and also the list rebuild when the
                    // destination state allows it.
                    OnSourceSetupChanged();
                }
            }
        }

        public DataSetup WorkingSourceSetup
        {
            get
            {
                return mWorkingSourceSetup;
            }
            set
            {
                // Plain storage with no rebuild. OnSourceSetupChanged overwrites it with a fresh
                // clone on every new source.
                mWorkingSourceSetup = value;
            }
        }

        public DataSetup WorkingDestSetup
        {
            get
            {
                return mWorkingDestSetup;
            }
            set
            {
                // Plain storage with no rebuild. OnDestSetupChanged overwrites it with a fresh
                // clone on every new destination.
                mWorkingDestSetup = value;
            }
        }

        /// <summary>
        /// Destination DataSetup to change
        /// </summary>
        public DataSetup DestDataSetup
        {
            get
            {
                return mDestDataSetup;
            }
            set
            {
                if (mDestDataSetup != value)
                {
                    mDestDataSetup = value;
                    // Fills the project only when the source has not already set it, so the source
                    // firmware's project takes precedence.
                    if (mProject == null && mDestDataSetup.Firmware != null && mDestDataSetup.Firmware.DeviceClass != null)
                    {
                        mProject = mDestDataSetup.Firmware.DeviceClass.Project;
                    }
                    OnDestSetupChanged();
                }
            }
        }
        
        public bool SourceIsReadOnly
        {
            get
            {
                // Reads the column flag. OnSourceSetupChanged recomputes that flag for each new
                // source, so a value set here lasts only until the next source assignment.
                return colSourceValue.ReadOnly;
            }
            set
            {
                // ReadOnly is sometime overwritten to avoid A2L compatibility problems
                colSourceValue.ReadOnly = value;
            }
        }

        public bool DestIsReadOnly
        {
            get
            {
                // Reads the column flag. OnDestSetupChanged recomputes that flag for each new
                // destination, so a value set here lasts only until the next destination
                // assignment.
                return colDestValue.ReadOnly;
            }
            set
            {
                // ReadOnly is sometime overwritten to avoid A2L compatibility problems
                colDestValue.ReadOnly = value;
            }
        }

        public string Filter
        {
            get
            {
                return mFilter;
            }
            set
            {
                // Only a real change reapplies visibility; the list itself is not rebuilt.
                if (mFilter != value)
                {
                    mFilter = value;
                    OnFilterChanged();
                }

            }
        }

        /// <summary>
        /// Property to access the projectlist for destination updates
        /// </summary>
        public Project Project
        {
            get
            {
                return mProject;
            }
            set
            {
                // Setting it has no other effect: the list is not rebuilt and the setups are not
                // resolved again.
                if (mProject != value)
                {
                    mProject = value;
                }
            }
        }
        #endregion
        #region Interface
        /// <summary>
        /// Apply all changes to the DataSetup or the HistoryBuffer after Compare
        /// </summary>
        public void ApplyChanges()
        {
            // Nothing to do until an edit or an action change has set the flag.
            if (!ItemWasChanged)
            {
                return;
            }

            // All changes below are grouped in one command frame carrying the undo text.
            using (CommandFrame frame = FrameworkManager.CommandStack.CreateFrame(new UndoCommand(Resources.strUndoDataSetupChanged)))
            {
                // Captured by the handler, so only the first history entry logged during this
                // apply adds the transfer message.
                bool MessageAdded = false;
                HistoryEntry.OnLoggingHandler handler = new HistoryEntry.OnLoggingHandler(delegate(HistoryEntry entry, System.ComponentModel.CancelEventArgs e)
                {
                    if (!MessageAdded)
                    {
                        MessageAdded = true;
                        MessageHistoryEntry.Create(entry.HistoryLogSource, Resources.strTransferDataChanges);
                    }
                });

                // Subscribed only around the loop, so entries logged at other times never add the
                // message.
                HistoryEntry.OnLogging += handler;

                // Every item is processed, including those the filters hide.
                foreach (CompareItem item in mFullData)
                {
                    // The item's values are applied first, then the event carries its current
                    // action. The final Compare refreshes the result against the applied values.
                    item.ApplyValueChanges();
                    OnItemApply(item, item.SourceItem, item.DestItem, item.Action);
                    item.Compare();
                }

                HistoryEntry.OnLogging -= handler;
            }
            mItemWasChanged = false;
        }

        /// <summary>
        /// Internal apply function for sets of data like histories
        /// </summary>
        private void ApplyValueChanges()
        {
            foreach (CompareItem item in mFullData)
            {
                if (!(item is CompareItemTableItem))
                {
                    item.ApplyValueChanges();
                }
            }
        }
        #endregion

        #region Implementation
        /// <summary>
        /// Maps the ViewMode flags onto the layout. Each side's name column, value column and info
        /// view share one visibility flag, while the change buttons and the action column have
        /// flags of their own.
        /// </summary>
        private void OnViewModeChanged()
        {
            dgwMain.SuspendLayout();
            bool visible = (ViewMode & eDataSetupViewMode.SourceVisible) != 0;
            colSourceName.Visible = visible;
            colSourceValue.Visible = visible;
            ivcSourceInfo.Visible = visible;
            btnChangeSource.Visible = ((ViewMode & eDataSetupViewMode.SourceChange) != 0);


            colAction.Visible = ((ViewMode & eDataSetupViewMode.NoAction) == 0);

            visible = (ViewMode & eDataSetupViewMode.DestVisible) != 0;
            colDestName.Visible = visible;
            colDestValue.Visible = visible;
            ivcDestInfo.Visible = visible;
            btnChangeDest.Visible = ((ViewMode & eDataSetupViewMode.DestChange) != 0);


            // The whole grid is read-only only when both sides are. With just one side read-only,
            // the per-column flags set on setup assignment apply instead.
            dgwMain.ReadOnly = ((ViewMode & eDataSetupViewMode.SourceReadOnly) != 0 && (ViewMode & eDataSetupViewMode.DestReadOnly) != 0);
            // Hiding the result buttons leaves their checked state and the show flags as they are,
            // so a result filter already set keeps acting.
            visible = ((ViewMode & eDataSetupViewMode.SourceVisible) != 0 && (ViewMode & eDataSetupViewMode.DestVisible) != 0);

            tsbShowEqualValues.Visible = visible;
            tsbShowDiffValues.Visible = visible;
            tsbShowMissingLabels.Visible = visible;
            tsbShowA2LMismatch.Visible = visible;

            dgwMain.ResumeLayout();
        }

        /// <summary>
        /// Build the InfoView control to display additional information about the DataSetup
        /// </summary>
        private void UpdateInfoView(InfoViewControl infoView, DataSetup dataSetup, bool isPrevious)
        {
            // Rebuilt from scratch on each call. The first row is the setup name, wrapped in the
            // previous-setup text when isPrevious is set.
            infoView.Items.Clear();
            ListViewItem item;
            
            if (isPrevious)
            {
                item = infoView.AddInfoItem(string.Format(Resources.strDataSetupPrevious, dataSetup.Name), "");
            }
            else
            {
                item = infoView.AddInfoItem(dataSetup.Name, "");
            }

            // Only the title row gets the large bold font.
            item.Font = new Font("Arial", 16, FontStyle.Bold);

            // Without a parent, three rows of unknown values are shown instead of device, firmware
            // and setup kind.
            if (dataSetup.Parent != null)
            {
                // A device parent shows the device name. Otherwise the firmware's device class
                // name is shown, or unknown when there is no device class.
                if (dataSetup.Parent is DeviceInstance)
                {
                    infoView.AddInfoItem(Resources.strDefault_DeviceCaption , (dataSetup.Parent as DeviceInstance).Name);
                }
                else if(dataSetup.Firmware.DeviceClass != null)
                {
                    infoView.AddInfoItem(Resources.strDefault_ControlUnitModelCaption, dataSetup.Firmware.DeviceClass.Name);
                }
                else
                {
                    infoView.AddInfoItem(Resources.strDefault_ControlUnitModelCaption, Resources.strDefault_UnknownValue);
                }


                infoView.AddInfoItem(Resources.strDefault_FirmwareCaption, dataSetup.FirmwareName);
  
                // A setup counts as complete when it holds as many items as the firmware's default
                // setup. For example, 120 items against a 120-item default is complete, and 40 is
                // partial. Only counts are compared, not names.
                if (dataSetup.Firmware.DefaultDataSetup != null && dataSetup.Items.Count == dataSetup.Firmware.DefaultDataSetup.Items.Count)
                {
                    infoView.AddInfoItem(Resources.strDefault_CompleteSetupCaption, dataSetup.Name);
                }
                else
                {
                    infoView.AddInfoItem(Resources.strDefault_PartialSetupCaption, dataSetup.Name);
                }
                    
            }
            else
            {
                infoView.AddInfoItem(Resources.strDefault_ControlUnitModelCaption, Resources.strDefault_UnknownValue);
                infoView.AddInfoItem(Resources.strDefault_FirmwareCaption, Resources.strDefault_UnknownValue);
                infoView.AddInfoItem(Resources.strDefault_UnknownSetupCaption, Resources.strDefault_UnknownValue);
            }
        }

        /// <summary>
        /// Transfer the selected destination setup to this control to compare with the source
        /// </summary>
        private void OnDestSetupChanged()
        {
            // ReadOnly is sometime overwritten to avoid A2L compatibility problems
            colDestValue.ReadOnly = ((ViewMode & eDataSetupViewMode.DestReadOnly) != 0) ||
                                    ((mDestDataSetup is FullDataSetup) && (mDestDataSetup as FullDataSetup).IsDefault);

            // The working copy is cloned from the assigned setup before UpdateParents may replace
            // mDestDataSetup with the project's setup of the same name, so the two can come from
            // different instances.
            WorkingDestSetup = mDestDataSetup.Clone(true) as DataSetup;
            // On success the working copy already has its parent, and Create runs on it here.
            if (UpdateParents(ref mDestDataSetup, ref mWorkingDestSetup))
            {
                WorkingDestSetup.Create();
            }
            else
            {
                // When nothing resolved and no source is set yet, the method stops here: no list
                // is built and the destination info view keeps its old content.
                if (mSourceDataSetup == null)
                {
                    return;
                }
                // Fallback: both destination setups take the source's parent and are then created
                // against it.
                mDestDataSetup.Parent = mSourceDataSetup.Parent;
                mWorkingDestSetup.Parent = mSourceDataSetup.Parent;

                mDestDataSetup.Create();
                mWorkingDestSetup.Create();
            }

            // Rebuilding here also covers the case OnSourceSetupChanged defers while a visible
            // destination is still missing.
            BuildDataList();

            // Update the information view
            if (mDestDataSetup != null)
            {
                UpdateInfoView(ivcDestInfo, mDestDataSetup, false);
            }
        }

        /// <summary>
        /// Resolve the parent of the setups
        /// </summary>
        /// <param name="originSetup"></param>
        /// <param name="workingSetup"></param>
        /// <returns></returns>
        public bool UpdateParents(ref DataSetup originSetup, ref DataSetup workingSetup)
        {
            // Resolves the parent in three ways and returns true once the working copy has one. An
            // existing parent is copied; a full setup bound to a device instance is looked up by
            // device name; any other setup goes by device class, firmware and its own name. Both
            // arguments are ref because a setup found in the project replaces originSetup. Without
            // a project or either setup, it returns false at once.
            if (Project == null || originSetup == null || workingSetup == null)
            {
                return false;
            }
            // Copying the parent is enough. The working copy is created right away, and the caller
            // creates it again.
            if (originSetup.Parent != null)
            {
                workingSetup.Parent = originSetup.Parent;
                workingSetup.Create();
                return true;

            }
            else if(  (originSetup is MAT.Document.FullDataSetup)
                   && !string.IsNullOrEmpty(originSetup.DeviceInstanceName))
            {
                    // A device found by name replaces the origin with that device's own setup. If
                    // no device has the name, false is returned and nothing changes.
                    MAT.Document.DeviceInstance device = Project.DeviceInstances.Find("Name", originSetup.DeviceInstanceName);
                    if (device != null)
                    {
                        originSetup = device.DataSetup;
                        workingSetup.Parent = device;
                        return true;
                    }
            }
            else
            {
                // Lookups go by name through device class, then firmware. A miss at either level
                // leaves both setups untouched and returns false.
                MAT.Document.DeviceClass deviceClass = Project.DeviceClasses.Find("Name", originSetup.DeviceClassName);

                if (deviceClass != null)
                {
                    MAT.Document.Firmware firmware = deviceClass.FirmwareList.Find("Name", originSetup.FirmwareName);

                    if (firmware != null)
                    {
                        // A full setup is searched among the firmware's full setups, and a partial
                        // one among its partial setups.
                        if (originSetup is MAT.Document.FullDataSetup)
                        {
                            MAT.Document.DataSetup foundOriginSetup = firmware.FullSetups.Find("Name", originSetup.Name);
                            if (foundOriginSetup != null)
                            {
                                // The found project instance replaces the origin, and the working
                                // copy takes its parent.
                                originSetup = foundOriginSetup;
                                workingSetup.Parent = originSetup.Parent;
                                return true;
                            }
                            else
                            {
                                // When no match is found, both setups are attached to the firmware
                                // but false is still returned. The caller then applies its own
                                // fallback parent if the other setup is set.
                                originSetup.Parent = firmware;
                                workingSetup.Parent = firmware;
                            }
                        }
                        if (originSetup is MAT.Document.PartialDataSetup)
                        {
                            MAT.Document.DataSetup foundOriginSetup = firmware.PartialSetups.Find("Name", originSetup.Name);
                            if (foundOriginSetup != null)
                            {
                                originSetup = foundOriginSetup;
                                workingSetup.Parent = originSetup.Parent;
                                return true;
                            }
                            else
                            {
                                originSetup.Parent = firmware;
                                workingSetup.Parent = firmware;
                            }
                        }
                    }
                }
            }

            return false;
        }


        /// <summary>
        /// Change the source DataSetup and updates the information view
        /// </summary>
        private void OnSourceSetupChanged()
        {
            // ReadOnly is sometime overwritten to avoid A2L compatibility problems
            colSourceValue.ReadOnly = ((ViewMode & eDataSetupViewMode.SourceReadOnly) != 0) || 
                                      ((SourceDataSetup is MAT.Document.FullDataSetup) && (SourceDataSetup as MAT.Document.FullDataSetup).IsDefault);

            // Same order as for the destination: clone first, then resolve, so the working copy
            // comes from the assigned instance even when the origin is swapped for the project's.
            WorkingSourceSetup = mSourceDataSetup.Clone(true) as DataSetup;
            if (UpdateParents(ref mSourceDataSetup, ref mWorkingSourceSetup))
            {
                WorkingSourceSetup.Create();
            }
            else
            {
                // Nothing resolved and no destination yet: the method stops without building the
                // list or updating the info view. A later destination assignment builds the list
                // but leaves the source info view as it was.
                if (mDestDataSetup == null)
                {
                    return;
                }
                // Fallback: both source setups take the destination's parent and are then created
                // against it.
                mSourceDataSetup.Parent = mDestDataSetup.Parent;
                mWorkingSourceSetup.Parent = mDestDataSetup.Parent;

                mSourceDataSetup.Create();
                mWorkingSourceSetup.Create();
            }

            // this will be set by DestSetup
            if((ViewMode & eDataSetupViewMode.DestVisible) == 0 || DestDataSetup != null)
            {
                // The list is built now when the destination column is hidden or a destination
                // exists; otherwise OnDestSetupChanged builds it later. For example, with
                // DestVisible set and no destination yet, the build waits.
                BuildDataList();
            }

            // Update the information view
            if (mSourceDataSetup != null)
            {
                // The SourcePrevious flag decides whether the title row is marked as the previous
                // setup.
                UpdateInfoView(ivcSourceInfo, mSourceDataSetup, (ViewMode & eDataSetupViewMode.SourcePrevious) != 0);
            }

        }

        /// <summary>
        /// Get all unique strings for commen DataSetupItems
        /// </summary>
        /// <returns></returns>
        private List<string> GetChannelNameList()
        {
            // Union of item names from both setups: source names first in their order, then
            // destination names not already present. For example, source A, B and destination B, C
            // give A, B, C. Contains is linear, so cost grows with the square of the item count.
            List<string> channelNameList = new List<string>();

            if (SourceDataSetup != null)
            {
                foreach (IDataSetupItem item in SourceDataSetup.Items)
                {
                    if (!channelNameList.Contains(item.Name))
                    {
                        channelNameList.Add(item.Name);
                    }
                }
            }

            if (DestDataSetup != null)
            {
                foreach (IDataSetupItem item in DestDataSetup.Items)
                {
                    if (!channelNameList.Contains(item.Name))
                    {
                        channelNameList.Add(item.Name);

                    }
                }
            }

            return channelNameList;
        }

        /// <summary>
        /// Build a new CompareItem out of 2 Items in the Source and Dest DataSetup with the same name 
        /// </summary>
        /// <param name="channelName"></param>
        /// <returns></returns>
        private CompareItem CreateCompareItem(string channelName)
        {
            IDataSetupItem srcItem;
            IDataSetupItem workingSrcItem;
            IDataSetupItem dstItem;
            IDataSetupItem workingDstItem;
            CompareItem result = null;

            // Each name is looked up in all four setups. A side that lacks the name yields null
            // and leaves that side of the item unset.
            srcItem = mSourceDataSetup.Find(channelName);
            workingSrcItem = WorkingSourceSetup.Find(channelName);

            dstItem = null;
            workingDstItem = null;
            // Without a destination, both destination items stay null.
            if (DestDataSetup != null)
            {
                dstItem = DestDataSetup.Find(channelName);
                workingDstItem = WorkingDestSetup.Find(channelName);
            }

            // build the pairs
            if( (srcItem is DataSetupItemArray && (dstItem == null || dstItem is DataSetupItemArray)) || 
                (dstItem is DataSetupItemArray && (srcItem == null || srcItem is DataSetupItemArray)))
            {
                // A table item is made when at least one side is an array and the other is an
                // array or absent. Mixed pairs, such as an array source against a scalar
                // destination, fall through to a scalar item.
                result = new CompareItemTable(this);
            }
            else
            {
                result = new CompareItemScalar(this);
            }
            if (result == null)
            {
                return null;
            }


            if (srcItem != null)
            {
             
                result.SourceItem = srcItem;
                result.WorkingSourceItem = workingSrcItem;
                // The source is first flagged when its own item has no A2LCharacteristic.
                result.SourceIsA2LIncompatible = (srcItem.A2LCharacteristic == null);

                // With a destination, the source is also flagged when the destination firmware has
                // a default setup that either lacks the name or has no A2LCharacteristic for it.
                // Without a default setup, only the item's own check counts.
                if (mDestDataSetup != null && !string.IsNullOrEmpty(result.SourceName))
                {
                    FullDataSetup destDefault = mDestDataSetup.Firmware.DefaultDataSetup;
                    IDataSetupItem existingItem = (destDefault != null) ? destDefault.Find(srcItem.Name) : null;
                    if (destDefault != null && (existingItem == null || existingItem.A2LCharacteristic == null))
                    {
                        result.SourceIsA2LIncompatible = true;
                    }
                }
            }

            if (dstItem != null)
            {
                
                result.DestItem = dstItem;
                result.WorkingDestItem = workingDstItem;
                result.DestIsA2LIncompatible = (dstItem.A2LCharacteristic == null);
                
                // Mirror check: the destination item is measured against the source firmware's
                // default setup.
                FullDataSetup sourceDefault = mSourceDataSetup.Firmware.DefaultDataSetup;
                IDataSetupItem existingItem = (sourceDefault != null) ? sourceDefault.Find(dstItem.Name) : null;
                if (sourceDefault != null && (existingItem == null || existingItem.A2LCharacteristic == null))
                {
                    result.DestIsA2LIncompatible = true;
                }
            }
            
            // Compare runs after both sides and both flags are set, so its result takes them into
            // account.
            result.Compare();

            if(result.SourceIsA2LIncompatible || result.DestIsA2LIncompatible)
            {
                // Any incompatible item leaves the control compatible only when both sides are
                // read-only. Every incompatible item computes the same value from ViewMode.
                mA2LCompatible = (ViewMode & eDataSetupViewMode.DestReadOnly) != 0 && (ViewMode & eDataSetupViewMode.SourceReadOnly) != 0;
            }

            return result;
        }

        /// <summary>
        /// To maintain the list, drop all entries with same name and create a new list
        /// </summary>
        private void BuildDataList()
        {
            // Names are sorted with the default string comparer before items are made, so
            // mFullData is in name order.
            List<string> channelNameList = GetChannelNameList();
            channelNameList.Sort();
            // Old items get their action reset to None before they are dropped.
            foreach (CompareItem item in mFullData)
            {
                item.Action = eCompareAction.None;
            }
            // Both the list and the grid rows are cleared, so no row outlives its CompareItem, and
            // the compatibility flag starts over.
            mFullData.Clear();
            DataGrid.Rows.Clear();
            mA2LCompatible = true;

            foreach (string name in channelNameList)
            {
                CompareItem item = CreateCompareItem(name);
                if (item != null)
                {
                    mFullData.Add(item);
                }
            }

            // The type filter is built first, because UpdateFilter checks item types against the
            // list it produces.
            UpdateTypeFilter();
            UpdateFilter();
        }

        /// <summary>
        /// Build the filter to visualize the result
        /// </summary>
        private void UpdateFilter()
        {
            if (mFullData == null)
            {
                return;
            }

            // Three checks run in order, each only if the previous one passed: name text, item
            // type, compare result. For example, the filter "temp" keeps a row named "EngineTemp"
            // on either side. If only the equal-values button is checked, that row is still hidden
            // when its result is DifferentValues.
            foreach (CompareItem item in mFullData)
            {
                bool visible = true ;
                if ((item.SourceName.ToLower().Contains(Filter.ToLower()) == false) &&
                    (item.DestName.ToLower().Contains(Filter.ToLower()) == false))
                {
                    visible = false;
                }
                if ((visible) && 
                    (mFilterTypeList.Contains(item.DestType) == false) &&
                    (mFilterTypeList.Contains(item.SourceType) == false))
                {
                    visible = false;
                }
                // in a first step, set only compare state fags
                if ( (visible) && mViewFilterAll == false)
                {

                    // The result is used as an index into the seven show flags.
                    visible = mViewFilterList[(int)item.CompareResult];
                }
                item.Visible = visible;
            }
        }

        /// <summary>
        /// Gather all CompareItem types to create their filters
        /// </summary>
        private void UpdateTypeFilter()
        {
            // Rebuilt from all items, skipping null types, so after a rebuild every present type
            // passes and any earlier doubles toggle is undone.
            mFilterTypeList.Clear();

            foreach (CompareItem item in mFullData)
            {
                if (item.SourceType != null && !mFilterTypeList.Contains(item.SourceType))
                {
                    mFilterTypeList.Add(item.SourceType);
                }
                if (item.DestType != null && !mFilterTypeList.Contains(item.DestType))
                {
                    mFilterTypeList.Add(item.DestType);
                }
            }
            
            // The doubles toggle appears only when at least one item has a DataSetupItemDouble on
            // either side.
            tsbFilterDouble.Visible = mFilterTypeList.Contains(typeof(DataSetupItemDouble));
        }

        /// <summary>
        /// Shift the CompareItem action
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private eCompareAction GetNextAction(CompareItem item)
        {
            // The current action and the allowed flags are turned into names. "G" formatting of a
            // flag set gives a comma list, which is split after removing spaces.
            string actionString = Enum.Format(typeof(eCompareAction), item.Action, "G");
            string[] actionListAllowed = Enum.Format(typeof(eCompareAction), item.AllowedAction, "G").Replace(" ", "").Split(',');

            // Returns the allowed name that follows the current one, wrapping around: with three
            // allowed names and the current one at index 2, (2 + 1) % 3 picks index 0. A current
            // action not among the allowed names yields NotDefined.
            for (int index = 0; index < actionListAllowed.Length; index++)
            {
                if (actionListAllowed[index] == actionString)
                {
                    return (eCompareAction)Enum.Parse(typeof(eCompareAction), actionListAllowed[(index + 1) % actionListAllowed.Length]);
                }
            }
            return eCompareAction.NotDefined;
        }

        /// <summary>
        /// Event to inform that changes will be applied
        /// </summary>
        /// <param name="cmpItem"></param>
        /// <param name="srcItem"></param>
        /// <param name="dstItem"></param>
        /// <param name="action"></param>
        private void OnItemApply(CompareItem cmpItem, IDataSetupItem srcItem, IDataSetupItem dstItem, eCompareAction action)
        {

            if (CompareItemApplied != null)
            {
                CompareItemApplied(this, new CompareItemApplyEventArgs(cmpItem, srcItem, dstItem, action));
            }
        }

        /// <summary>
        /// Filter changed handling
        /// </summary>
        private void OnFilterChanged()
        {
            UpdateFilter();
        }
        #endregion

        #region Helper
        /// <summary>
        /// Update the 2nd workingSource (for later comparations) with the new value
        /// </summary>
        /// <param name="compareItem"></param>
        /// <param name="newSourceItem"></param>
        private void UpdateWorkingSourceItem(CompareItem compareItem, IDataSetupItem newSourceItem)
        {
            // remove the old item first
            if (compareItem.WorkingSourceItem != null)
            {
               if( mWorkingSourceSetup.Items.Contains(compareItem.WorkingSourceItem))
               {
                   mWorkingSourceSetup.Items.Remove(compareItem.WorkingSourceItem);
               }
            }

             // update the new one
            if (newSourceItem != null && !(compareItem is CompareItemTableItem))
            {
                (newSourceItem as DataSetupItem).Parent = SourceDataSetup;
                mWorkingSourceSetup.Items.Add(newSourceItem);
            }
            compareItem.WorkingSourceItem = newSourceItem;
        }

        /// <summary>
        /// Update the 2nd workingDest (for later comparations) with the new value
        /// </summary>
        /// <param name="compareItem"></param>
        /// <param name="newDestItem"></param>
        private void UpdateWorkingDestItem(CompareItem compareItem, IDataSetupItem newDestItem)
        {
            // remove the old item first
            if (compareItem.WorkingDestItem != null)
            {
                if (mWorkingDestSetup.Items.Contains(compareItem.WorkingDestItem))
                {
                    mWorkingDestSetup.Items.Remove(compareItem.WorkingDestItem);
                }
            }

            // update the new one
            if (newDestItem != null && !(compareItem is CompareItemTableItem))
            {
               (newDestItem as DataSetupItem).Parent = DestDataSetup;
               mWorkingDestSetup.Items.Add(newDestItem);
            }
            compareItem.WorkingDestItem = newDestItem;
        }

        /// <summary>
        /// Changing the row in CompareMode
        /// </summary>
        /// <param name="compareItem"></param>
        /// <param name="action"></param>
        private void UpdateRow(CompareItem compareItem, eCompareAction action)
        {
            // An action sharing no bit with the item's allowed flags is ignored and leaves the
            // change flag alone, so during a multi-row click such an item keeps its own action.
            if ((compareItem.AllowedAction & action) == 0)
            {
                return;
            }
            compareItem.Action = action;
            mItemWasChanged = true;
        }

        /// <summary>
        /// ToggleArrayItemExpansion
        /// </summary>
        /// <param name="rowIndex"></param>
        private void ToggleArrayItem(int rowIndex)
        {
            CompareItemTable item = dgwMain.Rows[rowIndex].Tag as CompareItemTable;
            if (item != null)
            {
                item.Expanded = !item.Expanded;
            }
        }
        #endregion

        private void tsbFilterDouble_Click(object sender, EventArgs e)
        {
            // Toggles doubles in the type list, then reapplies visibility. Rows whose source and
            // destination types are both missing from the list are hidden.
            if (mFilterTypeList.Contains(typeof(DataSetupItemDouble)))
            {
                mFilterTypeList.Remove(typeof(DataSetupItemDouble));
            }
            else
            {
                mFilterTypeList.Add(typeof(DataSetupItemDouble));
            }
            UpdateFilter();
        }

        public void EnableFilter(eCompareResult[] compareResults)
        {
            // All slots are cleared, then each listed result checks its button.
            // tsbShowButton_Click finally rebuilds the slots from all four buttons, so a button
            // still checked from before also keeps its results visible.
            for (int index = 0; index < mViewFilterList.Length; index++)
            {
                mViewFilterList[index] = false;
            }
            for (int index = 0; index < compareResults.Length; index++)
            {
                EnableFilterInternal(compareResults[index], true);
            }
            tsbShowButton_Click(null, null);
        }

        public void EnableFilter(eCompareResult result, bool showResults)
        {

            // Sets or clears one button, then recomputes all slots and visibility.
            EnableFilterInternal(result, showResults);
            tsbShowButton_Click(null, null);
        }

        private void EnableFilterInternal(eCompareResult result, bool showResults)
        {
            
            // Several results share one button: both missing results, and the unequal-type, A2L
            // and unknown results. Enabling one therefore enables its whole group once the slots
            // are recomputed. Results outside these cases are ignored.
            switch (result)
            {
                case  eCompareResult.Equal:
                {
                    tsbShowEqualValues.Checked = showResults;
                    return;
                }
                case eCompareResult.DifferentValues:
                {
                    tsbShowDiffValues.Checked = showResults;
                    return;
                }
                case eCompareResult.MissingLeft:
                case eCompareResult.MissingRight:
                {
                    tsbShowMissingLabels.Checked = showResults;
                    return;
                }
                case eCompareResult.UnEqualTypes:
                case eCompareResult.A2LIncompatible:
                case eCompareResult.Unknown:
                {
                    tsbShowA2LMismatch.Checked = showResults;
                    return;
                }
            }
        }

        private void tsbShowButton_Click(object sender, EventArgs e)
        {
            // Slots are copied from the four buttons, grouped the same way as in
            // EnableFilterInternal.
            mViewFilterList[(int)eCompareResult.Equal] = tsbShowEqualValues.Checked;
            mViewFilterList[(int)eCompareResult.DifferentValues] = tsbShowDiffValues.Checked;

            mViewFilterList[(int)eCompareResult.MissingLeft] = tsbShowMissingLabels.Checked;
            mViewFilterList[(int)eCompareResult.MissingRight] = tsbShowMissingLabels.Checked;

            mViewFilterList[(int)eCompareResult.UnEqualTypes] = tsbShowA2LMismatch.Checked;
            mViewFilterList[(int)eCompareResult.A2LIncompatible] = tsbShowA2LMismatch.Checked;
            mViewFilterList[(int)eCompareResult.Unknown] = tsbShowA2LMismatch.Checked;
            
            // With no button checked, the result filter turns off and every result is shown rather
            // than none.
            mViewFilterAll = true;
            foreach (bool item in mViewFilterList)
            {
                if (item)
                {
                    mViewFilterAll = false;
                    break;
                }
            }


            UpdateFilter();
        }

        private void btnChangeSource_Click(object sender, EventArgs e)
        {
            // Offers default, complete, partial and device setups plus partial references from the
            // project. On OK the choice goes through SourceDataSetup, which rebuilds only if it
            // differs from the current source.
            SelectTargetDialog selectableTargetDlg = new SelectTargetDialog();
            
            selectableTargetDlg.SenderSource = SourceDataSetup;
            selectableTargetDlg.SelectableTargets = eSelectableTargets.DefaultSetup |
                                                    eSelectableTargets.CompleteSetup |
                                                    eSelectableTargets.PartialSetup |
                                                    eSelectableTargets.DeviceSetup |
                                                    eSelectableTargets.PartialSetupReference;

            selectableTargetDlg.Project = Project;
            if (selectableTargetDlg.ShowDialog() == DialogResult.OK)
            {
                SourceDataSetup = selectableTargetDlg.SelectedDataSetup;
                
            }
        }

        private void btnChangeDest_Click(object sender, EventArgs e)
        {
            // Offers the same kinds of setup for the destination. On OK the choice goes through
            // DestDataSetup, which rebuilds only on a real change.
            SelectTargetDialog selectableTargetDlg = new SelectTargetDialog();
            
            selectableTargetDlg.SenderSource = DestDataSetup;
            selectableTargetDlg.SelectableTargets = eSelectableTargets.DefaultSetup |
                                                    eSelectableTargets.CompleteSetup |
                                                    eSelectableTargets.PartialSetup|
                                                    eSelectableTargets.DeviceSetup|
                                                    eSelectableTargets.PartialSetupReference ;

            selectableTargetDlg.Project = Project;
            if (selectableTargetDlg.ShowDialog() == DialogResult.OK)
            {
                DestDataSetup = selectableTargetDlg.SelectedDataSetup; 
            }
        }

        #region Event handling
        private void dgwMain_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {

            // Every check below cancels the edit; an edit goes ahead only when none applies.
            CompareItem compareItem = dgwMain.Rows[e.RowIndex].Tag as CompareItem;
            // While MATProject.Megaline is false, no cell can be edited.
            if (!MATProject.Megaline)
            {
                e.Cancel = true;
                return;
            }
            // Array values can be edited only on CompareItemTableItem rows.
            if (e.ColumnIndex == colSourceValue.Index && compareItem.WorkingSourceItem is DataSetupItemArray ||
                e.ColumnIndex == colDestValue.Index && compareItem.WorkingDestItem is DataSetupItemArray)
            {
                if (!(compareItem is CompareItemTableItem))
                {
                    e.Cancel = true;
                    return;
                }
            }


            // A source cell without a working item, or with a read-only source, is refused unless
            // the row is a CompareItemTableItem.
            if (e.ColumnIndex == colSourceValue.Index && (compareItem.WorkingSourceItem == null ||
                compareItem.SourceIsReadOnly))
            {
                if (!(compareItem is CompareItemTableItem))
                {
                    e.Cancel = true;
                    return;
                }
            }

            // Destination cells need a working item on every row type.
            if (e.ColumnIndex == colDestValue.Index && compareItem.WorkingDestItem == null)
            {
                e.Cancel = true;
                return;
            }

            // With the source hidden, a read-only destination refuses edits in every column of its
            // row.
            if ((ViewMode & eDataSetupViewMode.SourceVisible) == 0 &&
                 compareItem.DestItem != null && compareItem.DestIsReadOnly == true )
            {
                e.Cancel = true;
                return;
            }
        }

        private void dgwMain_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            // The new text is compared with the item's current text, so an edit that leaves the
            // value unchanged raises no event and sets no flag.
            CompareItem compareItem = dgwMain.Rows[e.RowIndex].Tag as CompareItem;
            string newValue = dgwMain.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString();
            if (e.ColumnIndex == colSourceValue.Index && compareItem.SourceText != newValue)
            {
                mItemWasChanged = true;
                // The text is written to the item before the event, so handlers see the new value.
                compareItem.SourceText = newValue;
                if (CompareItemSourceValueChanged != null)
                {
                    CompareItemSourceValueChanged(this, new CompareItemValueChangedEventArgs(compareItem));
                }
                
            }

            if (e.ColumnIndex == colDestValue.Index && compareItem.DestText != newValue)
            {
                mItemWasChanged = true;
                compareItem.DestText = newValue;
                if (CompareItemDestValueChanged != null)
                {
                    CompareItemDestValueChanged(this, new CompareItemValueChangedEventArgs(compareItem));
                }
            }
        }

        private void dgwMain_CellClick(object sender, DataGridViewCellEventArgs e)
        {

            // Header clicks carry negative indexes and are ignored.
            if (e.ColumnIndex < 0 || e.RowIndex < 0)
            {
                return;
            }

            CompareItem compareItem = dgwMain.Rows[e.RowIndex].Tag as CompareItem;

            if (dgwMain.Columns[e.ColumnIndex] == colAction)
            {
                // The next action comes from the clicked item alone. It is then offered to every
                // selected item when the clicked one is among them, and UpdateRow skips items that
                // do not allow it.
                eCompareAction action = GetNextAction(compareItem);

                // Mono tells of the click before the selection moves to the clicked cell
                foreach (CompareItem item in mSelectedItems.Contains(compareItem) ? mSelectedItems : new List<CompareItem> { compareItem })
                {
                    UpdateRow(item, action);
                }

                if (ActionCellClicked != null)
                {
                    ActionCellClicked(this, e);
                }

            }
        }

        private void tseSearch_TextChanged(object sender, EventArgs e)
        {
            // Each text change reapplies the filter through the property.
            Filter = tseSearch.Text;
        }

        private void dgwMain_SelectionChanged(object sender, EventArgs e)
        {
            // Nothing to do when exactly one cell is selected and its row's item is already the
            // only selected item.
            if (dgwMain.SelectedCells.Count == 1 && mSelectedItems.Count == 1 &&
                mSelectedItems.Contains(dgwMain.Rows[dgwMain.SelectedCells[0].RowIndex].Tag as CompareItem))
            {
                return;
            }
            // Every previously selected item starts as a candidate for deselection. Each item
            // still under a selected cell is dropped from the candidates and added if new. Several
            // cells in one row map to one item, and the Selected check stops it being added twice.
            List<CompareItem> unselectedItems = new List<CompareItem>(mSelectedItems);
            foreach (DataGridViewCell cell in dgwMain.SelectedCells)
            {
                DataGridViewRow row = dgwMain.Rows[cell.RowIndex];
                CompareItem item = row.Tag as CompareItem;

                unselectedItems.Remove(item);

                if (!item.Selected)
                {
                    mSelectedItems.Add(item);
                    item.Selected = true;
                }
            }

            // Items left over have lost all their cells and are deselected.
            foreach (CompareItem item in unselectedItems)
            {
                item.Selected = false;
                mSelectedItems.Remove(item);
            }
            unselectedItems.Clear();
        }

        private void dgwMain_KeyDown(object sender, KeyEventArgs e)
        {

            if (e.Control)
            {
                switch (e.KeyCode)
                {
                    case Keys.A:
                    {
                        foreach (DataGridViewRow item in dgwMain.Rows)
                        {
                            item.Selected = true;
                            e.Handled = true;
                        }
                        break;
                    }
                    case Keys.I:
                    {
                        foreach (DataGridViewRow item in dgwMain.Rows)
                        {
                            item.Selected = !item.Selected;
                            e.Handled = true;
                        }
                        break;
                    }
                }
            }
        }

        private void dgwMain_CellMouseEnter(object sender, DataGridViewCellEventArgs e)
        {
            if (e.ColumnIndex < 0 || e.RowIndex < 0)
            {
                return;
            }

            CompareItem compareItem = dgwMain.Rows[e.RowIndex].Tag as CompareItem;
            // Starts empty, so cells without range data get their tooltip cleared.
            string ToolTipString = string.Empty;

            if (compareItem.SourceItem != null)
            {
                if (e.ColumnIndex == colSourceName.Index ||
                    e.ColumnIndex == colSourceValue.Index)
                {
                    // Only double items with an A2LCharacteristic get a tip, listing name, value
                    // and the lower to upper limit, for example "Range: 0-100".
                    if (compareItem.SourceItem is DataSetupItemDouble && (compareItem.SourceItem as DataSetupItemDouble).A2LCharacteristic != null)
                    {
                        ToolTipString = string.Format("Name: {0}\nValue: {1}\nRange: {2}-{3}", compareItem.SourceName,
                                                                  compareItem.SourceText,
                                                                  (compareItem.SourceItem as DataSetupItemDouble).A2LCharacteristic.LowerLimit,
                                                                  (compareItem.SourceItem as DataSetupItemDouble).A2LCharacteristic.UpperLimit);
                    }

                }

            }

            // The two sides' column sets do not overlap, so at most one of the two blocks sets the
            // text.
            if (compareItem.DestItem != null)
            {
                if (e.ColumnIndex == colDestName.Index ||
                    e.ColumnIndex == colDestValue.Index)
                {
                    if (compareItem.DestItem is DataSetupItemDouble && (compareItem.DestItem as DataSetupItemDouble).A2LCharacteristic != null)
                    {
                        ToolTipString = string.Format("Name: {0}\nValue: {1}\nRange: {2}-{3}", compareItem.DestName,
                                                                  compareItem.DestText,
                                                                  (compareItem.DestItem as DataSetupItemDouble).A2LCharacteristic.LowerLimit,
                                                                  (compareItem.DestItem as DataSetupItemDouble).A2LCharacteristic.UpperLimit);
                    }
                    

                }

            }
            dgwMain.Rows[e.RowIndex].Cells[e.ColumnIndex].ToolTipText = ToolTipString;
        }

        private void dgwMain_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // Only table items expand, and the header's row index -1 is excluded. Double-clicks on
            // the action column leave expansion alone.
            CompareItemTable item = (e.RowIndex >= 0) ? dgwMain.Rows[e.RowIndex].Tag as CompareItemTable : null;

            if (item != null && e.ColumnIndex != colAction.Index)
            {
                item.Expanded = !item.Expanded;
            }
        }

        private void dgwMain_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
        {
            // Keeps each info view over its two columns: the left edge sits at the name column's
            // displayed left, and the width is the sum of the name and value widths, for example
            // 200 + 150 = 350.
            SuspendLayout();
            if (ivcSourceInfo.Visible)
            {
                ivcSourceInfo.Left = dgwMain.GetColumnDisplayRectangle(colSourceName.Index, false).Left;
                ivcSourceInfo.Width = colSourceName.Width + colSourceValue.Width;
            }
            if (ivcDestInfo.Visible)
            {
                ivcDestInfo.Left = dgwMain.GetColumnDisplayRectangle(colDestName.Index, false).Left;
                ivcDestInfo.Width = colDestName.Width + colDestValue.Width;
            }

            // Each change button sits in the top right corner of its info view, so the buttons
            // must be placed after the views.
            if (btnChangeSource.Visible)
            {
                btnChangeSource.Left = ivcSourceInfo.Right - btnChangeSource.Width;
                btnChangeSource.Top = ivcSourceInfo.Top;
            }
            if (btnChangeDest.Visible)
            {
                btnChangeDest.Left = ivcDestInfo.Right - btnChangeDest.Width;
                btnChangeDest.Top = ivcDestInfo.Top;
            }
            ResumeLayout();
        }

        private void dgwMain_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
        {
            // Rows added in one call, or in many calls within the same message, queue a single
            // sort that runs after the current message. This needs a synchronization context on
            // the calling thread.
            if (!mSortPosted)
            {
                mSortPosted = true;
                System.Threading.SynchronizationContext.Current.Post(Sort, null);
            }
        }

        private void Sort(object state)
        {
            // The flag is cleared first, so rows added later queue a new sort.
            mSortPosted = false;
            // Rows are ordered by CompareItem.Path, not by the column contents.
            dgwMain.Sort(new CompareItemComparer());
        }

        #endregion

        #region Internal Helper

        /// <summary>
        /// Compares rows by the Path of their CompareItem tags using culture-aware string.Compare,
        /// where a null path sorts before any other.
        /// </summary>
        internal class CompareItemComparer : System.Collections.IComparer
        {
            int System.Collections.IComparer.Compare(Object x, Object y)
            {
                //Casts the parameters to DataGridViewRows.
                return string.Compare(((x as DataGridViewRow).Tag as CompareItem).Path, ((y as DataGridViewRow).Tag as CompareItem).Path);
            }
        }


        #endregion
        /// <summary>
        /// Perform user defined component dispose as necessary.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // The tooltip is not in the components container, so it is released here on every
            // dispose call.
            mToolTipContainer.Dispose();

            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Designer layout. Grid columns run source name, source value, action, destination name,
        /// destination value, and all the grid events handled above are wired here. The four result
        /// buttons share one click handler. Name columns are read-only, while value columns get
        /// their read-only state when setups are assigned.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MATDataSetupCompareControl));
            dgwMain = new DataGridView();
            panDatagrid = new Panel();
            panInfo = new Panel();
            btnChangeDest = new Button();
            imlButtons = new ImageList(components);
            btnChangeSource = new Button();
            ivcDestInfo = new InfoViewControl();
            ivcSourceInfo = new InfoViewControl();
            tslSearch = new ToolStripLabel();
            tseSearch = new ToolStripTextBox();
            toolStrip1 = new ToolStrip();
            tssSearch = new ToolStripSeparator();
            tslViewOptions = new ToolStripLabel();
            tsbShowEqualValues = new ToolStripButton();
            tsbShowDiffValues = new ToolStripButton();
            tsbShowMissingLabels = new ToolStripButton();
            tsbShowA2LMismatch = new ToolStripButton();
            tssViewOption = new ToolStripSeparator();
            tsbFilterDouble = new ToolStripButton();
            tssFilter = new ToolStripSeparator();
            colSourceName = new DataGridViewTextBoxColumn();
            colSourceValue = new DataGridViewTextBoxColumn();
            colAction = new DataGridViewImageColumn();
            colDestName = new DataGridViewTextBoxColumn();
            colDestValue = new DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(dgwMain)).BeginInit();
            panDatagrid.SuspendLayout();
            panInfo.SuspendLayout();
            toolStrip1.SuspendLayout();
            SuspendLayout();
            // 
            // dgwMain
            // 
            dgwMain.AllowUserToAddRows = false;
            dgwMain.AllowUserToDeleteRows = false;
            dgwMain.AllowUserToResizeRows = false;
            resources.ApplyResources(dgwMain, "dgwMain");
            dgwMain.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            dgwMain.Columns.AddRange(new DataGridViewColumn[] {
                colSourceName,
                colSourceValue,
                colAction,
                colDestName,
                colDestValue});
            dgwMain.GridColor = Color.LightBlue;
            dgwMain.Name = "dgwMain";
            dgwMain.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            dgwMain.SelectionMode = DataGridViewSelectionMode.CellSelect;
            dgwMain.CellBeginEdit += new DataGridViewCellCancelEventHandler(dgwMain_CellBeginEdit);
            dgwMain.CellDoubleClick += new DataGridViewCellEventHandler(dgwMain_CellDoubleClick);
            dgwMain.RowsAdded += new DataGridViewRowsAddedEventHandler(dgwMain_RowsAdded);
            dgwMain.CellMouseEnter += new DataGridViewCellEventHandler(dgwMain_CellMouseEnter);
            dgwMain.CellEndEdit += new DataGridViewCellEventHandler(dgwMain_CellEndEdit);
            dgwMain.CellClick += new DataGridViewCellEventHandler(dgwMain_CellClick);
            dgwMain.KeyDown += new KeyEventHandler(dgwMain_KeyDown);
            dgwMain.ColumnWidthChanged += new DataGridViewColumnEventHandler(dgwMain_ColumnWidthChanged);
            dgwMain.SelectionChanged += new EventHandler(dgwMain_SelectionChanged);
            // 
            // panDatagrid
            // 
            panDatagrid.Controls.Add(dgwMain);
            resources.ApplyResources(panDatagrid, "panDatagrid");
            panDatagrid.Name = "panDatagrid";
            // 
            // panInfo
            // 
            panInfo.Controls.Add(btnChangeDest);
            panInfo.Controls.Add(btnChangeSource);
            panInfo.Controls.Add(ivcDestInfo);
            panInfo.Controls.Add(ivcSourceInfo);
            resources.ApplyResources(panInfo, "panInfo");
            panInfo.Name = "panInfo";
            // 
            // btnChangeDest
            // 
            btnChangeDest.BackColor = SystemColors.Control;
            resources.ApplyResources(btnChangeDest, "btnChangeDest");
            btnChangeDest.FlatAppearance.BorderColor = Color.DarkGray;
            btnChangeDest.FlatAppearance.MouseDownBackColor = SystemColors.ControlDarkDark;
            btnChangeDest.FlatAppearance.MouseOverBackColor = SystemColors.ControlDark;
            btnChangeDest.ForeColor = Color.Black;
            btnChangeDest.ImageList = imlButtons;
            btnChangeDest.Name = "btnChangeDest";
            btnChangeDest.UseVisualStyleBackColor = false;
            btnChangeDest.Click += new EventHandler(btnChangeDest_Click);
            // 
            // imlButtons
            // 
            imlButtons.ImageStream = ((ImageListStreamer)(resources.GetObject("imlButtons.ImageStream")));
            imlButtons.TransparentColor = Color.White;
            imlButtons.Images.SetKeyName(0, "SwapDataSetup.bmp");
            // 
            // btnChangeSource
            // 
            btnChangeSource.BackColor = SystemColors.Control;
            resources.ApplyResources(btnChangeSource, "btnChangeSource");
            btnChangeSource.FlatAppearance.BorderColor = Color.DarkGray;
            btnChangeSource.FlatAppearance.MouseDownBackColor = SystemColors.ControlDarkDark;
            btnChangeSource.FlatAppearance.MouseOverBackColor = SystemColors.ControlDark;
            btnChangeSource.ForeColor = Color.Black;
            btnChangeSource.ImageList = imlButtons;
            btnChangeSource.Name = "btnChangeSource";
            btnChangeSource.UseVisualStyleBackColor = true;
            btnChangeSource.Click += new EventHandler(btnChangeSource_Click);
            // 
            // ivcDestInfo
            // 
            ivcDestInfo.BackColor = SystemColors.Control;
            ivcDestInfo.BorderStyle = BorderStyle.None;
            resources.ApplyResources(ivcDestInfo, "ivcDestInfo");
            ivcDestInfo.GradientColor_1 = SystemColors.Control;
            ivcDestInfo.GradientColor_2 = SystemColors.Control;
            ivcDestInfo.GradientFirstPoint = eGradPointLocations.TopLeft;
            ivcDestInfo.GradientLineColor_1 = SystemColors.ControlDarkDark;
            ivcDestInfo.GradientLineColor_2 = SystemColors.Control;
            ivcDestInfo.GradientSecondPoint = eGradPointLocations.BottomRight;
            ivcDestInfo.GridLines = true;
            ivcDestInfo.InfoHeaderFont = new Font("Arial", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            ivcDestInfo.InfoHeaderForeColor = SystemColors.ControlDarkDark;
            ivcDestInfo.InfoTextFont = new Font("Arial", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            ivcDestInfo.InfoTextForeColor = Color.DarkBlue;
            ivcDestInfo.Items.AddRange(new ListViewItem[] {
                ((ListViewItem)(resources.GetObject("ivcDestInfo.Items"))),
                ((ListViewItem)(resources.GetObject("ivcDestInfo.Items1"))),
                ((ListViewItem)(resources.GetObject("ivcDestInfo.Items2"))),
                ((ListViewItem)(resources.GetObject("ivcDestInfo.Items3")))});
            ivcDestInfo.Name = "ivcDestInfo";
            ivcDestInfo.OwnerDraw = true;
            ivcDestInfo.RowHeight = 30;
            ivcDestInfo.RowHeightAutoSize = true;
            ivcDestInfo.RowHeightAutoSizeSpace = 0F;
            ivcDestInfo.Scrollable = false;
            ivcDestInfo.UseCompatibleStateImageBehavior = false;
            // 
            // ivcSourceInfo
            // 
            ivcSourceInfo.BackColor = SystemColors.Control;
            ivcSourceInfo.BorderStyle = BorderStyle.None;
            resources.ApplyResources(ivcSourceInfo, "ivcSourceInfo");
            ivcSourceInfo.GradientColor_1 = SystemColors.Control;
            ivcSourceInfo.GradientColor_2 = SystemColors.Control;
            ivcSourceInfo.GradientFirstPoint = eGradPointLocations.TopLeft;
            ivcSourceInfo.GradientLineColor_1 = SystemColors.ControlDarkDark;
            ivcSourceInfo.GradientLineColor_2 = SystemColors.Control;
            ivcSourceInfo.GradientSecondPoint = eGradPointLocations.BottomRight;
            ivcSourceInfo.GridLines = true;
            ivcSourceInfo.InfoHeaderFont = new Font("Arial", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            ivcSourceInfo.InfoHeaderForeColor = SystemColors.ControlDarkDark;
            ivcSourceInfo.InfoTextFont = new Font("Arial", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            ivcSourceInfo.InfoTextForeColor = Color.DarkBlue;
            ivcSourceInfo.Items.AddRange(new ListViewItem[] {
                ((ListViewItem)(resources.GetObject("ivcSourceInfo.Items"))),
                ((ListViewItem)(resources.GetObject("ivcSourceInfo.Items1"))),
                ((ListViewItem)(resources.GetObject("ivcSourceInfo.Items2"))),
                ((ListViewItem)(resources.GetObject("ivcSourceInfo.Items3")))});
            ivcSourceInfo.Name = "ivcSourceInfo";
            ivcSourceInfo.OwnerDraw = true;
            ivcSourceInfo.RowHeight = 30;
            ivcSourceInfo.RowHeightAutoSize = true;
            ivcSourceInfo.RowHeightAutoSizeSpace = 0F;
            ivcSourceInfo.Scrollable = false;
            ivcSourceInfo.UseCompatibleStateImageBehavior = false;
            // 
            // tslSearch
            // 
            resources.ApplyResources(tslSearch, "tslSearch");
            tslSearch.ForeColor = SystemColors.Desktop;
            tslSearch.Name = "tslSearch";
            // 
            // tseSearch
            // 
            tseSearch.AutoCompleteMode = AutoCompleteMode.Suggest;
            tseSearch.Name = "tseSearch";
            resources.ApplyResources(tseSearch, "tseSearch");
            tseSearch.TextChanged += new EventHandler(tseSearch_TextChanged);
            // 
            // toolStrip1
            // 
            toolStrip1.Items.AddRange(new ToolStripItem[] {
                tslSearch,
                tseSearch,
                tssSearch,
                tslViewOptions,
                tsbShowEqualValues,
                tsbShowDiffValues,
                tsbShowMissingLabels,
                tsbShowA2LMismatch,
                tssViewOption,
                tsbFilterDouble,
                tssFilter});
            resources.ApplyResources(toolStrip1, "toolStrip1");
            toolStrip1.Name = "toolStrip1";
            // 
            // tssSearch
            // 
            tssSearch.Margin = new Padding(10, 0, 10, 0);
            tssSearch.Name = "tssSearch";
            resources.ApplyResources(tssSearch, "tssSearch");
            // 
            // tslViewOptions
            // 
            resources.ApplyResources(tslViewOptions, "tslViewOptions");
            tslViewOptions.ForeColor = SystemColors.Desktop;
            tslViewOptions.Name = "tslViewOptions";
            // 
            // tsbShowEqualValues
            // 
            tsbShowEqualValues.BackColor = SystemColors.Control;
            tsbShowEqualValues.CheckOnClick = true;
            tsbShowEqualValues.DisplayStyle = ToolStripItemDisplayStyle.Text;
            resources.ApplyResources(tsbShowEqualValues, "tsbShowEqualValues");
            tsbShowEqualValues.Margin = new Padding(1);
            tsbShowEqualValues.Name = "tsbShowEqualValues";
            tsbShowEqualValues.Click += new EventHandler(tsbShowButton_Click);
            // 
            // tsbShowDiffValues
            // 
            tsbShowDiffValues.BackColor = SystemColors.Control;
            tsbShowDiffValues.CheckOnClick = true;
            tsbShowDiffValues.DisplayStyle = ToolStripItemDisplayStyle.Text;
            resources.ApplyResources(tsbShowDiffValues, "tsbShowDiffValues");
            tsbShowDiffValues.Margin = new Padding(1);
            tsbShowDiffValues.Name = "tsbShowDiffValues";
            tsbShowDiffValues.Click += new EventHandler(tsbShowButton_Click);
            // 
            // tsbShowMissingLabels
            // 
            tsbShowMissingLabels.BackColor = SystemColors.Control;
            tsbShowMissingLabels.CheckOnClick = true;
            tsbShowMissingLabels.DisplayStyle = ToolStripItemDisplayStyle.Text;
            resources.ApplyResources(tsbShowMissingLabels, "tsbShowMissingLabels");
            tsbShowMissingLabels.Margin = new Padding(1);
            tsbShowMissingLabels.Name = "tsbShowMissingLabels";
            tsbShowMissingLabels.Click += new EventHandler(tsbShowButton_Click);
            // 
            // tsbShowA2LMismatch
            // 
            tsbShowA2LMismatch.BackColor = SystemColors.Control;
            tsbShowA2LMismatch.CheckOnClick = true;
            tsbShowA2LMismatch.DisplayStyle = ToolStripItemDisplayStyle.Text;
            resources.ApplyResources(tsbShowA2LMismatch, "tsbShowA2LMismatch");
            tsbShowA2LMismatch.Margin = new Padding(1);
            tsbShowA2LMismatch.Name = "tsbShowA2LMismatch";
            tsbShowA2LMismatch.Click += new EventHandler(tsbShowButton_Click);
            // 
            // tssViewOption
            // 
            tssViewOption.Margin = new Padding(10, 0, 10, 0);
            tssViewOption.Name = "tssViewOption";
            resources.ApplyResources(tssViewOption, "tssViewOption");
            // 
            // tsbFilterDouble
            // 
            tsbFilterDouble.BackColor = SystemColors.Control;
            tsbFilterDouble.CheckOnClick = true;
            tsbFilterDouble.DisplayStyle = ToolStripItemDisplayStyle.Text;
            resources.ApplyResources(tsbFilterDouble, "tsbFilterDouble");
            tsbFilterDouble.Margin = new Padding(1);
            tsbFilterDouble.Name = "tsbFilterDouble";
            tsbFilterDouble.Click += new EventHandler(tsbFilterDouble_Click);
            // 
            // tssFilter
            // 
            tssFilter.Margin = new Padding(10, 0, 10, 0);
            tssFilter.Name = "tssFilter";
            resources.ApplyResources(tssFilter, "tssFilter");
            // 
            // colSourceName
            // 
            colSourceName.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(colSourceName, "colSourceName");
            colSourceName.Name = "colSourceName";
            colSourceName.ReadOnly = true;
            colSourceName.Resizable = DataGridViewTriState.False;
            colSourceName.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // colSourceValue
            // 
            colSourceValue.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(colSourceValue, "colSourceValue");
            colSourceValue.Name = "colSourceValue";
            colSourceValue.Resizable = DataGridViewTriState.False;
            colSourceValue.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // colAction
            // 
            resources.ApplyResources(colAction, "colAction");
            colAction.Image = ((Image)(resources.GetObject("colAction.Image")));
            colAction.Name = "colAction";
            colAction.Resizable = DataGridViewTriState.False;
            // 
            // colDestName
            // 
            colDestName.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(colDestName, "colDestName");
            colDestName.Name = "colDestName";
            colDestName.ReadOnly = true;
            colDestName.Resizable = DataGridViewTriState.False;
            colDestName.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // colDestValue
            // 
            colDestValue.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(colDestValue, "colDestValue");
            colDestValue.Name = "colDestValue";
            colDestValue.Resizable = DataGridViewTriState.False;
            colDestValue.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // MATDataSetupCompareControl
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = SystemColors.Control;
            Controls.Add(panDatagrid);
            Controls.Add(toolStrip1);
            Controls.Add(panInfo);
            Name = "MATDataSetupCompareControl";
            ((System.ComponentModel.ISupportInitialize)(dgwMain)).EndInit();
            panDatagrid.ResumeLayout(false);
            panInfo.ResumeLayout(false);
            toolStrip1.ResumeLayout(false);
            toolStrip1.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion
    }
}
