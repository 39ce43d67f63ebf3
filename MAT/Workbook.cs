/*
 * Groups worksheets and data providers into one undoable document item and keeps a shared playback
 * state (current provider, current time, visible time range, firmware information) that its
 * worksheets read and write. Adding or removing a provider goes through the registered-list hooks,
 * which attach or detach the provider and choose a current one. Changing the current provider
 * copies its time and range into the workbook, subscribes to its change event, re-bases all
 * providers' time shifts and then raises the bubbled events in a fixed order. Firmware information
 * is taken from the current provider whenever that provider reports a change.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.IO;
using System.Timers;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Xml;
using System.Xml.Serialization;

using MAT.Data;
using MAT.Document;
using MAT.Gauges;

using Common;
using Common.Framework.CommandStack;
using Common.Controls;
using Common.Framework;
using Common.Framework.Document;
using Common.Framework.ImportExport;
using Common.Framework.Localisation;
using Common.Framework.Serialisation;


using App.Properties;


namespace MAT
{
    /// <summary>
    /// 
    /// </summary>
    [ExportToFile(typeof(Workbook), "MAT.FileType_Workbook", "*.matwb")]
    public class Workbook : DocumentItem, IDataProviderDomain, IWorkbook
    {					
		/// <summary>
		/// Stays null when the parameterless constructor is used, until Text is assigned.
		/// </summary>
		private string mText = null;

        /// <summary>
        /// The provider whose time and range the workbook mirrors; only this one is subscribed to
        /// through DataProviderChanged.
        /// </summary>
        private MAT.Document.DataProvider mCurrentDataProvider = default(MAT.Document.DataProvider);
        /// <summary>
        /// Copied from the current provider when it is selected, then changed only through
        /// CurrentTime; the provider itself is not updated here.
        /// </summary>
        private double mCurrentTime = 0;
        /// <summary>
        /// Starts as 0 to 1 until a current provider supplies its own range.
        /// </summary>
        private sRange mVisibleTimeRange = new sRange(0, 1);
        /// <summary>
        /// Recomputed from the current provider in OnIDataProviderChanged; the XML name setter can
        /// also load it from the firmware repository.
        /// </summary>
        private FirmwareInformation mCurrentFirmwareInformation;
        /// <summary>
        /// Not serialized; Worksheet.Select assigns it.
        /// </summary>
        private IWorksheet mSelectedWorksheet;

        #region ProjectDocument members

        /// <summary>
        /// 
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        protected override bool OnAddItem(ISmartList list, SmartListEventArgs e)
        {
            // The provider is created (and so opened) first, then it is told as the domain's
            bool added = base.OnAddItem(list, e);
            // Only the provider list gets extra handling; worksheets are added by the base alone.
            if (list == mDataProviders)
            {
                MAT.Document.DataProvider dataProvider = e.Item as MAT.Document.DataProvider;

                // Ties the provider to this workbook so it can reach the shared domain;
                // OnRemoveItem clears this again.
                dataProvider.DataProviderDomain = this;

                // The first provider added becomes current, and later additions leave the current
                // one unchanged.
                if (mCurrentDataProvider == null)
                {
                    CurrentDataProvider = dataProvider;
                }

                // Raised after the current provider may have changed, so handlers already see the
                // new CurrentDataProvider.
                OnDataProvidersChanged(e);
            }

            return added;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        protected override void OnRemoveItem(ISmartList list, SmartListEventArgs e)
        {
            // Worksheets skip this block and are handled only by the base.
            if (list == mDataProviders)
            {
                MAT.Document.DataProvider dataProvider = e.Item as MAT.Document.DataProvider;

                dataProvider.DataProviderDomain = null;

                // Removing a provider that is not current leaves the selection alone.
                if (mCurrentDataProvider == dataProvider)
                {
                    // Clamps the removed index to the last valid index, e.g. e.Index 3 with Count
                    // 3 gives 2; with Count 0 the index is -1 and the current provider becomes
                    // null.
                    int index = Math.Min(e.Index, mDataProviders.Count - 1);
                    CurrentDataProvider = (index >= 0) ? mDataProviders[index] : null;
                }

                OnDataProvidersChanged(e);
            }

            // The base runs after the workbook's bookkeeping, unlike OnAddItem where it runs
            // first.
            base.OnRemoveItem(list, e);
        }

        #endregion

        #region DocumentBase Implementation
        /// <summary>
        /// 
        /// </summary>
        public Workbook()
            : base()
        {
            // Give the base class a list of all managed lists of items
            RegisterList(mDataProviders);
            // Registration lets the base class route list changes into OnAddItem and OnRemoveItem.
            RegisterList(mWorksheets);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="text"></param>
        public Workbook(string text)
            : base()
        {
            // Give the base class a list of all managed lists of items
            RegisterList(mWorksheets);
            // Both lists are registered here as well, so provider and worksheet changes are
            // tracked whichever constructor is used.
            RegisterList(mDataProviders);

            mText = text;
        }

        #endregion

        /// <summary>
        /// 
        /// </summary>
        /// <param name="bDisposing"></param>
        protected override void Dispose(bool bDisposing)
        {
            // Unregister all managed lists
            UnregisterList(mDataProviders);
            // Unregistered before disposal so disposing the worksheets does not trigger the remove
            // hooks.
            UnregisterList(mWorksheets);

            // Dispose of all lists
            mWorksheets.DisposeAll();
            // We don't explicitly dispose of the datasets,
            // as they are referenced by the documents that use them

            base.Dispose(bDisposing);
        }

        /// <summary>
        /// Raises DocumentItemCreated only after the base has finished creating the item.
        /// </summary>
        protected override void OnCreate()
        {
            base.OnCreate();
            // Passes true on creation; OnDestroy passes false for the same property.
            OnPropertyChanged("DocumentItemCreated", true);
        }

        /// <summary>
        /// Raises the notification before the base tears the item down, so listeners still see a
        /// live workbook.
        /// </summary>
        protected override void OnDestroy()
        {
            OnPropertyChanged("DocumentItemCreated", false);
            base.OnDestroy();
        }				

		#region Public Properties
        [XmlIgnore]
		public MainWindowPlugin PlugIn
		{
			get
			{
				// Assumes the parent is a DesktopSection; with any other parent the as-cast yields
				// null and the property access throws.
				return (Parent as MAT.Document.DesktopSection).PlugIn;
			}
		}

        /// <summary>
        /// 
        /// </summary>
        public SmartList<MAT.Document.DataProvider> DataProviders
        {
            get
            {
                return mDataProviders;
            }
        }

        /// <summary>
        /// Marks the list as a target for worksheet imports from file.
        /// </summary>
        [ImportFromFile(typeof(IWorksheet))]
        public SmartList<IWorksheet> Worksheets
        {
            get 
            { 
                return mWorksheets; 
            }
        }

        /// <summary>
        /// Not serialized, so a reloaded workbook starts with no selected worksheet.
        /// </summary>
        [XmlIgnore]
        public IWorksheet SelectedWorksheet
        {
            get { return mSelectedWorksheet; }
            set
            {
                // Reference comparison; assigning the same sheet raises no event.
                if (value ==  mSelectedWorksheet)
                    return;

                mSelectedWorksheet = value;

                OnPropertyChanged("SelectedWorksheet", mSelectedWorksheet);
            }
        }

        [XmlAttribute]
        public string Text
        {
            get { return mText; }
            set
            {
                if (mText == value)
                    return;

                // The command frame stores the old text so the change can be undone.
                using(CreateCommandStackFrame("Text", mText, string.Format("Change sheet name to '{0}'", mText)))
                {
                    mText = value;
                    OnPropertyChanged("Text", value);
                }
            }
        }

        /// <summary>
        /// 
        /// </summary>
        [XmlElement()]
        [XmlReference()]
        public MAT.Document.DataProvider CurrentDataProvider
        {
            get { return mCurrentDataProvider; }
            set
            {
                // Re-selecting the same provider does nothing: no undo entry and no re-basing of
                // time shifts.
                if (mCurrentDataProvider == value)
                    return;

                double timeShift;

                // The undo frame stores the previous provider; its description uses the old
                // provider's name, or an empty string when there is none.
                using(CommandFrame frame = CreateCommandStackFrame("CurrentDataProvider", mCurrentDataProvider, string.Format(Resources.strCmd_DataProviderChanged, (mCurrentDataProvider != null) && (mCurrentDataProvider.IDataProvider != null) ? mCurrentDataProvider.IDataProvider.Name : "")))
                {					
                    // Unsubscribes the outgoing provider so its later changes no longer overwrite
                    // the firmware information.
                    if (mCurrentDataProvider != null)
                        mCurrentDataProvider.DataProviderChanged -= OnIDataProviderChanged;

                    mCurrentDataProvider = value;

                    if (mCurrentDataProvider != null)
                    {
                        // Fields are written directly rather than through the setters, so each
                        // event fires once at the end instead of twice.
                        mCurrentTime = mCurrentDataProvider.CurrentTime;
                        mVisibleTimeRange = mCurrentDataProvider.VisibleTimeRange;

                        mCurrentDataProvider.DataProviderChanged += OnIDataProviderChanged;
                        // Called once at once so firmware information matches the new provider
                        // without waiting for its next change.
                        OnIDataProviderChanged(null, EventArgs.Empty);			
				
                        // Re-bases every provider on the new current one, e.g. current shift 2.5
                        // and another at 1.0 become 0 and -1.5, so shifts stay relative to the
                        // current provider.
                        timeShift = -mCurrentDataProvider.TimeShift;
                        foreach (MAT.Document.DataProvider dataProvider in DataProviders)
                            dataProvider.TimeShift += timeShift;
                    }

                    // When value is null the time and range keep their old values, but all three
                    // events still fire.
                    OnCurrentDataProviderChanged();
                    OnVisibleTimeRangeChanged();
                    OnCurrentTimeChanged();
                }
            }
        }

        /// <summary>
        /// Not serialized directly; CurrentFirmwareInformationName carries it in XML.
        /// </summary>
        [XmlIgnore]
        public FirmwareInformation CurrentFirmwareInformation
        {
            get
            {
                return mCurrentFirmwareInformation;
            }

            set
            {
                // The event fires only on a real change of reference.
                if (mCurrentFirmwareInformation != value)
                {					
                    mCurrentFirmwareInformation = value;
                    OnCurrentFirmwareInformationChanged();
                }
            }
        }

        /// <summary>
        /// Serialized form of the firmware information as a relative path under the firmware
        /// repository.
        /// </summary>
        [XmlElement("RecentFirmwareInformation")]
        public string CurrentFirmwareInformationName
        {
            get
            {
                if (mCurrentFirmwareInformation == null)
                    return string.Empty;

                // Builds DeviceClass, the platform separator, then Name, e.g. device class A and
                // name B gives "A\B" on Windows.
                return string.Format("{0}{2}{1}", mCurrentFirmwareInformation.DeviceClass, mCurrentFirmwareInformation.Name, Path.DirectorySeparatorChar);
            }

            set
            {
                // Loads from file only when nothing is set yet; otherwise the incoming name is
                // ignored.
                if (mCurrentFirmwareInformation == null)
                {									
                    string filePath = Path.Combine(MATProject.FirmwareRepository, value);

                    // Adds the firmware file extension to the repository path before loading.
                    filePath += FirmwareInformation.FileExtension;

                    // The field is set directly, so CurrentFirmwareInformationChanged is not
                    // raised while loading.
                    mCurrentFirmwareInformation = FirmwareInformation.CreateInstance(filePath);
                }
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public double CurrentTime
        {
            get { return mCurrentTime; }
            set
            {
                // Equal values raise no CurrentPositionChanged.
                if (mCurrentTime == value)
                    return;

                mCurrentTime = value;
                OnCurrentTimeChanged();
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public sRange VisibleTimeRange
        {
            get { return mVisibleTimeRange; }
            set
            {
                // Equal ranges raise no VisibleRangeChanged.
                if (mVisibleTimeRange == value)
                    return;

                mVisibleTimeRange = value;
                OnVisibleTimeRangeChanged();
            }
        }
		#endregion	
		
		#region Public Events

        // For ease of gauge binding, we'll bubble these events up.
        public event EventHandler CurrentDataProviderChanged;
        /// <summary>
        /// Raised by OnCurrentFirmwareInformationChanged when the firmware reference changes.
        /// </summary>
        public event EventHandler CurrentFirmwareInformationChanged;

        /// <summary>
        /// Raised whenever CurrentTime changes, including on each change of current provider.
        /// </summary>
        public event EventHandler CurrentPositionChanged;
		/// <summary>
		/// Raised whenever VisibleTimeRange changes, including on each change of current provider.
		/// </summary>
		public event EventHandler VisibleRangeChanged;

        /// <summary>
        /// Passes the list's own event arguments through, so handlers see the added or removed
        /// provider and its index.
        /// </summary>
        public event EventHandler<SmartListEventArgs> DataProvidersChanged;

        /// <summary>
        /// 
        /// </summary>
        private void OnCurrentDataProviderChanged()
        {
            if (CurrentDataProviderChanged != null)
                CurrentDataProviderChanged(this, EventArgs.Empty);
        }
        
        /// <summary>
        /// 
        /// </summary>
        private void OnCurrentTimeChanged()
        {
            if (CurrentPositionChanged != null)
                CurrentPositionChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// 
        /// </summary>
        private void OnVisibleTimeRangeChanged()
        {
            if (VisibleRangeChanged != null)
                VisibleRangeChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="e"></param>
        private void OnDataProvidersChanged(SmartListEventArgs e)
        {
            if (DataProvidersChanged != null)
                DataProvidersChanged(this, e);
        }

        private void OnCurrentFirmwareInformationChanged()
        {
            if (CurrentFirmwareInformationChanged != null)
                CurrentFirmwareInformationChanged(this, EventArgs.Empty);
        }
        #endregion

        #region Private Variables

        private SmartList<IWorksheet> mWorksheets = new SmartList<IWorksheet>();
        private SmartList<MAT.Document.DataProvider> mDataProviders = new SmartList<MAT.Document.DataProvider>();
        #endregion

        #region Private Support

        /// <summary>
        /// Handler for the current provider's DataProviderChanged, also called directly when the
        /// provider is selected.
        /// </summary>
        void OnIDataProviderChanged(object sender, EventArgs e)
        {
            // Only a MATDataProvider exposes a device with firmware; any other provider type, or
            // none, clears the firmware information.
            if ((mCurrentDataProvider != null) && (mCurrentDataProvider.IDataProvider is MATDataProvider))
                CurrentFirmwareInformation = (mCurrentDataProvider.IDataProvider as MATDataProvider).DeviceInstance.Firmware.FirmwareInformation;
            else
                CurrentFirmwareInformation = null;
        }

        #endregion

        #region Public Support

        /// <summary>
        /// Linear search by reference identity of the interface; returns the first wrapping
        /// provider or null.
        /// </summary>
        public MAT.Document.DataProvider GetDataProvider(MAT.Data.IDataProvider dataProviderInterface)
        {
            if (mDataProviders == null)
                return null;

            for (int i = 0; i < mDataProviders.Count; i++)
            {
                if (mDataProviders[i].IDataProvider == dataProviderInterface)
                {
                    return mDataProviders[i];
                }
            }

            return null;
        }

        #endregion

        #region IDocumentItem Members

        /// <summary>
        /// Only worksheets can be pasted onto a workbook, and only while it is unlocked.
        /// </summary>
        public override bool CanPaste(Type pasteType)
        {
            return (typeof(IWorksheet).IsAssignableFrom(pasteType) && (!IsLocked));
        }

        /// <summary>
        /// Worksheets are appended to the list; anything else is left to the base.
        /// </summary>
        public override bool Paste(object pasteChild)
        {
            if (pasteChild is IWorksheet)
            {
                Worksheets.Add(pasteChild as IWorksheet);
                return true;
            }

            return base.Paste(pasteChild);
        }

        /// <summary>
        /// Called when the item is removed from file
        /// Delete dependencies too
        /// </summary>
        protected override void OnDelete()
        {
            (Parent as MAT.Document.DesktopSection).Workbooks.Remove(this);
            // Runs after the workbook is removed from its DesktopSection's list.
            base.OnDelete();
        }

        #endregion	
    }
}
