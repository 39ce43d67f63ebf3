/*
 * Exposes one calibration device as a data provider. Data elements are built from the A2L module
 * of the device's firmware, memory pages read from the unit are cached, and the connection is
 * driven through bit-flag status changes. Open binds the provider to a DeviceInstance and
 * subscribes to its property changes, its data setup's value changes and the firmware's
 * user-defined labels; Close undoes that and drops the elements, the pages and the connection.
 * Every change through the ConnectionStatus setter runs AfterStatusChanged, which checks the unit
 * against the firmware when Connected is gained and starts or stops the measurement list as the
 * Measure flag comes and goes. Bulk reads, writes and programming run on a worker thread through
 * Execute, which blocks the caller. Test borrows a connection to find which firmware in a list
 * matches the attached unit, and restores the provider afterwards.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Threading;
using System.ComponentModel;
using MAT.Comm;
using MAT.Document;
using Common;
using Common.A2L;
using App;
using Common.Framework;

namespace MAT.Data
{
    /// <summary>
    /// The provider alternates between two modes that share the same fields. Test fills mFirmware,
    /// mA2LModule and a cloned mDataSetup for one candidate firmware at a time. Open takes all of
    /// them from a DeviceInstance instead.
    /// </summary>
    public class MATDataProvider : SmartObject, IOnlineDataProvider, IRecordingProvider
    {
        /// <summary>
        /// Guards Dispose, so Close and the Disposed event run at most once however often Dispose
        /// is called.
        /// </summary>
        private bool mDisposed = false;
        /// <summary>
        /// -1 makes CurrentProgress pass the connection's own percentage through unchanged. Any
        /// other value is the share of overall progress, in percent, that the current step covers.
        /// </summary>
        private int mProgressStepSize = -1;
        /// <summary>
        /// Offset in percent added to the scaled connection progress. It is set together with
        /// mProgressStepSize by the worker-thread methods.
        /// </summary>
        private int mProgressStepBase = 0;
        /// <summary>
        /// Holds the status without the Available bit. The ConnectionStatus getter adds that bit
        /// whenever mConnection is set, and the setter strips it before storing.
        /// </summary>
        private eConnectionStatus mConnectionStatus = eConnectionStatus.Offline;
        private DeviceInstance mDeviceInstance = null;
        /// <summary>
        /// OnStatusUpdate stops this recorder on every reported status other than Online.
        /// </summary>
        private IRecorder mRecorder = null;
        private FullDataSetup mDataSetup = null;
        /// <summary>
        /// Looked up by name. An absent name yields null, which CreateCharacteristics and the
        /// handlers rely on.
        /// </summary>
        private DataElements mDataElements = null;
        private IDataChannel mTimeLabel = null;
        private Firmware mFirmware = null;
        private A2LModule mA2LModule = null;
        /// <summary>
        /// Grown one page at a time by GetMemoryPage, one page for each A2L memory layout that has
        /// been touched. Close and TestCleanup reset it to null.
        /// </summary>
        private MemoryPage[] mMemoryPages = null;
        /// <summary>
        /// Runs only while the Measure flag is set. AfterStatusChanged starts and stops it, and
        /// AddMeasurement/RemoveMeasurement restart it around changes.
        /// </summary>
        private MeasurementList mMeasurementList = new MeasurementList();
        /// <summary>
        /// True only while DownloadMemoryPages runs. It makes AfterStatusChanged skip model and
        /// release checks, and makes VerifyFirmwareRelease() report success without contacting the
        /// unit.
        /// </summary>
        private bool mUpdatingFirmware = false;
        /// <summary>
        /// Result of the last VerifyFirmwareRelease() call. AfterStatusChanged copies it to
        /// DeviceInstance.FirmwareOk.
        /// </summary>
        private bool mFirmwareOk = false;
        /// <summary>
        /// Joined text of the firmware identification characteristics from the last
        /// VerifyFirmwareRelease(List) call on a module with if-data.
        /// </summary>
        private string mFirmwareIdent = null;
        /// <summary>
        /// Serial text from GetSerialNo. It is null when the last read produced nothing.
        /// </summary>
        private string mSerialNo = null;

        /// <summary>
        /// The element collection is created once, with a reference back to this provider, and
        /// lives for the provider's whole lifetime; Close only empties it.
        /// </summary>
        public MATDataProvider()
            : base()
        {
            // Constructor
            mDataElements = new DataElements(this);
        }

        /// <summary>
        /// Runs Close before raising Disposed, so listeners see the provider already offline and
        /// without elements or connection.
        /// </summary>
        public void Dispose()
        {
            if (!mDisposed)
            {
                mDisposed = true;
                Close();
                // Notify listeners
                if (Disposed != null)
                {
                    Disposed(this, EventArgs.Empty);
                }
                GC.SuppressFinalize(this);
            }
        }

        public event EventHandler Disposed;
        public event EventHandler Opened;
        public event EventHandler Closed;

        /// <summary>
        /// Mutates the caller's lists. firmwareList loses every release that does not support the
        /// connection and every group tried without success. compatibleFirmware collects releases
        /// of the same model as the unit. matchingfirmware is the first of those whose
        /// identification characteristics also match, or null. connection must not be null, because
        /// TestCleanup dereferences it. With an empty list the result is false, matchingfirmware is
        /// null and serialNo is empty.
        /// </summary>
        public bool Test(IConnection connection, List<Firmware> firmwareList, out Firmware matchingfirmware, List<Firmware> compatibleFirmware, List<string> memoryFeedback, out string serialNo)
        {
            bool bVerified = false;
            matchingfirmware = null;
            serialNo = string.Empty;

            // The setter subscribes to the connection's Disposing event and hands it the current
            // mA2LModule, which is replaced for each candidate below.
            Connection = connection;
            // We need to do this so that we test sending information to the device.
            ConnectionStatus = eConnectionStatus.Connected;

            // We only want firmware that we know works with the connection type (as specified by the firmware implementation).
            foreach (Firmware firmware in firmwareList.ToArray())
            {
                if (!firmware.IsConnectionSupported(connection))
                {
                    firmwareList.Remove(firmware);
                }
            }
            // Read the serial number of the device if possible
            while (firmwareList.Count > 0)
            {
                // Clears the elements, pages and cloned setup left by the previous pass, so
                // characteristics are rebuilt against this candidate's A2L module.
                TestCleanup();
                mFirmware = firmwareList[0];
                mA2LModule = mFirmware.A2LFile.Project.Module;
                // Works on a clone of the release's default setup. Reads from the unit go into
                // this clone, and TestCleanup disposes it.
                mDataSetup = mFirmware.DefaultDataSetup.Clone() as FullDataSetup;
                mDataSetup.Parent = mFirmware;
                // Uploads from the unit use the candidate module's addresses from here on.
                mConnection.A2LModule = mA2LModule;

                // Fills compatibleFirmware with releases that share the candidate's EPK and
                // control-unit identity, then confirms them against the unit. It returns true only
                // when that list is non-empty after the device reads.
                bVerified = VerifyControlUnitModel(firmwareList, compatibleFirmware, memoryFeedback);
                if (bVerified && compatibleFirmware.Count > 0)
                {
                    // Find matching firmware release
                    matchingfirmware = VerifyFirmwareRelease(new List<Firmware>(compatibleFirmware));
                    // Read while the candidate's module and elements are still loaded. TestCleanup
                    // below removes them.
                    serialNo = GetSerialNo();
                    break;
                }
                else
                {
                    // Remove all incompatible firmware releases
                    foreach (Firmware fw in compatibleFirmware)
                    {
                        // Releases judged the same model as this candidate failed along with it,
                        // so they are not tried again.
                        firmwareList.Remove(fw);
                    }
                    // Remove this firmware also, since it has the exact same address information.
                    firmwareList.Remove(mFirmware);
                }
            }
            // Leaves no elements, pages or cloned setup behind. It also detaches the module from
            // the connection before the connection is released.
            TestCleanup();

            // Setting Offline before releasing the connection lets the status change run while the
            // connection is still assigned.
            ConnectionStatus = eConnectionStatus.Offline;
            Connection = null;
            // Reports the outcome of the last pass only: true exactly when the loop ended through
            // the break.
            return bVerified;
        }

        /// <summary>
        /// Pushes a changed setup value into the cached memory page by writing the matching
        /// characteristic. Names that belong to measurements, or have no element, are ignored.
        /// </summary>
        private void mDataSetup_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            MATCharacteristic ch = DataElements[e.Item.Name] as MATCharacteristic;
            if (ch != null)
            {
                ch.WriteToMemory();
            }
        }
        /// <summary>
        /// The elements are copied out and the collection is cleared before any element is
        /// disposed, so each element is already out of the collection when its Dispose runs.
        /// </summary>
        private void RemoveAllDataElements()
        {
            IDataElement[] elements = mDataElements.ToArray();
            mDataElements.Clear();
            foreach(IDataElement element in elements)
            {
                IDisposable disposable = element as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
        }
        /// <summary>
        /// Also used by Dispose and by the Name/Firmware handlers, which reopen afterwards. The
        /// status goes Offline first, while the connection is still set, because AfterStatusChanged
        /// stops a running measurement list only when mConnection is not null.
        /// </summary>
        public void Close()
        {
            ConnectionStatus = eConnectionStatus.Offline;
            RemoveAllDataElements();
            mMemoryPages = null;
            Connection = null;
            // A provider used only for Test was never opened on a device instance
            if (mDeviceInstance != null)
            {
                mDeviceInstance.DataProvider = null;
                mDeviceInstance.PropertyChanged -= mDeviceInstance_PropertyChanged;
                mDeviceInstance.DisposeVisualizer -= mDeviceInstance_DisposeVisualizer;
                mDataSetup.ValueChanged -= mDataSetup_ValueChanged;
                mFirmware.UserDefinedLabels.ItemAdded -= UserDefinedLabels_Changed;
                mFirmware.UserDefinedLabels.ItemRemoved -= UserDefinedLabels_Changed;
            }
            // Notify listeners
            if (Closed != null)
            {
                Closed(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Must be paired with Close: calling it twice in a row subscribes every handler twice.
        /// mFirmware and mA2LModule are set before ReadA2L because AddLabel reads both, through the
        /// module's children and the firmware's user labels.
        /// </summary>
        public void Open(DeviceInstance deviceInstance)
        {
            mDeviceInstance = deviceInstance;
            mDataSetup = mDeviceInstance.DataSetup;
            mFirmware = mDeviceInstance.Firmware;
            mA2LModule = deviceInstance.A2LModule;
            // Gives the device instance a reference back to this provider. Close resets it to
            // null.
            mDeviceInstance.DataProvider = this;
            // Parse the A2l file into data elements
            ReadA2L();
            // Listen for changes to the device instance
            mDeviceInstance.PropertyChanged += new PropertyChangedEventHandler(mDeviceInstance_PropertyChanged);
            mDeviceInstance.DisposeVisualizer += new EventHandler(mDeviceInstance_DisposeVisualizer);
            // Listen for changes to dataelements
            mDataSetup.ValueChanged += mDataSetup_ValueChanged;
            // Listen for changes to Userdefined Labels
            mFirmware.UserDefinedLabels.ItemAdded += UserDefinedLabels_Changed;
            mFirmware.UserDefinedLabels.ItemRemoved += UserDefinedLabels_Changed;
            // Notify listeners
            if (Opened != null)
            {
                Opened(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Keeps the element collection in step with the firmware's user-defined labels. An added
        /// label gets an element only if AddLabel supports its A2L kind.
        /// </summary>
        void UserDefinedLabels_Changed(object sender, SmartListEventArgs e)
        {
            UserDefinedLabel label = e.Item as UserDefinedLabel;
            A2LElement element = label.A2LElement;
            switch (e.Action)
            {
                case SmartListAction.Add: 
                    if (element is A2LCharacteristic)
                    {
                        AddLabel(element as A2LCharacteristic, label);
                    }
                    else if (element is A2LMeasurement)
                    {
                        AddLabel(element as A2LMeasurement, label);
                    }
                    break;
                case SmartListAction.Remove: 
                    // Looks up the element by the label's name. An element of that name that
                    // belongs to another label, or to none, is left in place.
                    IDataElement dataElement = mDataElements[label.Name];
                    // A label of a kind that made no element has none to remove
                    if (dataElement != null && dataElement.UserDefinedLabel == label)
                    {
                        mDataElements.Remove(dataElement);
                        (dataElement as MATDataElement).Dispose();
                    }
                    break;
            }
        }
        /// <summary>
        /// Requires Connection to be set, since it dereferences it. The data setup is disposed here
        /// because during Test it is a clone that only this provider uses.
        /// </summary>
        void TestCleanup()
        {
            RemoveAllDataElements();
            mMemoryPages = null;
            if (mDataSetup != null)
            {
                // Parent is cleared before Dispose, so the clone no longer points at the firmware
                // it was cloned from.
                mDataSetup.Parent = null;
                mDataSetup.Dispose();
                mDataSetup = null;
            }
            Connection.A2LModule = null;
        }
        public string Name
        {
            // Valid only after Open; before that mDeviceInstance is null.
            get { return mDeviceInstance.Name; }
        }
        public string Url
        {
            get { return string.Format("device://{0}", mDeviceInstance.Name); }
        }
        public IDataElements DataElements
        {
            get { return mDataElements; }
        }
        public sGlobalSample Samples
        {
            // Returns a new default value on every call.
            get { return new sGlobalSample(); }
        }
        public IDataChannel TimeChannel
        {
            get { return mTimeLabel; }
        }
        public IDataChannel DistChannel
        {
            get { return null; }
        }
        public IDataChannel SampleChannel
        {
            get { return null; }
        }
        /// <summary>
        /// Only the time axis has a channel; distance and samples, and any other kind, give null.
        /// </summary>
        public IDataChannel GetAxisChannel(AxisKind axisKind)
        {
            switch (axisKind)
            {
                case AxisKind.Time: return mTimeLabel;
                case AxisKind.Distance: return null;
                case AxisKind.Samples: return null;
            }
            return null;
        }
        IHistoryLogSource IDataProvider.HistoryLogSource
        {
            // The device instance serves as the history log source.
            get { return mDeviceInstance; }
        }
        public DeviceInstance DeviceInstance
        {
            get { return mDeviceInstance; }
        }
        public IFullDataSetup DataSetup
        {
            get { return mDataSetup; }
        }

        /// <summary>
        /// Returns a cached page that covers address..address+size. Failing that, it creates a page
        /// for the first A2L memory layout that covers the range and appends it to the cache.
        /// Example: with an empty cache, a request inside layout L creates mMemoryPages of length 1
        /// and returns element 0. A later request inside a different layout grows the array to
        /// length 2. The result is null when no layout covers the range.
        /// </summary>
        internal MemoryPage GetMemoryPage(int address, int size)
        {
            if (mMemoryPages != null)
            {
                foreach (MemoryPage memoryPage in mMemoryPages)
                {
                    if (memoryPage.IsValidAddress(address, size))
                    {
                        return memoryPage;
                    }
                }
            }
            // Requires mA2LModule to be set. The layouts are searched in the module's order, and
            // the first layout that fits wins.
            foreach (A2LMemoryLayout memLayout in mA2LModule.ModPar.MemoryLayouts)
            {
                if (memLayout.IsValidAddress(address, size))
                {
                    if (mMemoryPages == null)
                    {
                        mMemoryPages = new MemoryPage[1];
                    }
                    else
                    {
                        Array.Resize(ref mMemoryPages, mMemoryPages.Length + 1);
                    }
                    MemoryPage newMemoryPage = new MemoryPage(memLayout);
                    // A new page is seeded from the firmware image's code page at the same device
                    // address and size, if there is one. Otherwise it keeps its initial data until
                    // a device read replaces it.
                    MemoryPage codePage = mFirmware.GetFirmwareCodePage(newMemoryPage.DeviceAddress, newMemoryPage.DeviceSize);
                    if (codePage != null)
                    {
                        codePage.Data.CopyTo(newMemoryPage.Data, 0);
                    }
                    mMemoryPages[mMemoryPages.Length - 1] = newMemoryPage;
                    return mMemoryPages[mMemoryPages.Length - 1];
                }
            }
            return null;
        }
        /// <summary>
        /// Reads the characteristics named in a comma-separated list from the unit and joins their
        /// values with '-'. Numbers are formatted without decimals, and text has trailing NULs
        /// trimmed: a read of 12.6 and "V1\0\0" gives "13-V1". When compatibleFirmware is given, it
        /// keeps only releases whose default value matches each read. Any failure yields an empty
        /// string. An empty or null list also yields an empty string.
        /// </summary>
        string VerifyCharacteristics(string labelList, Firmware firmware, List<Firmware> compatibleFirmware)
        {
            if (labelList == null)
            {
                return string.Empty;
            }
            bool bFailed = false;
            StringBuilder sb = new StringBuilder(128);

            // Spaces are removed and empty entries dropped, so "A, B,,C" gives A, B and C.
            string[] arrLabels = labelList.Replace(" ", "").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            MATCharacteristic characteristic = null;
            // Cancels history logging for value changes of the characteristic currently being
            // verified. The captured variable is updated for each label, so only the temporary
            // read and restore of that label are hidden.
            HistoryEntry.OnLoggingHandler handler = delegate(HistoryEntry entry, System.ComponentModel.CancelEventArgs e)
            {
                ValueChangedHistoryEntry valueChangedEntry = entry as ValueChangedHistoryEntry;
                e.Cancel = (valueChangedEntry != null && valueChangedEntry.Label == characteristic.Name);
            };
            try
            {
                HistoryEntry.OnLogging += handler;
                // The reads and restores below are the program's own, not undo steps
                if (mDataSetup.Document != null) mDataSetup.Document.CommandStack.Enabled = false;
                // Create data elements for the labels to verify
                CreateCharacteristics(arrLabels); 
                foreach (string strLabel in arrLabels)
                {
                    characteristic = DataElements[strLabel] as MATCharacteristic;
                    
                    // A copy taken before the read, so the setup item can be put back after the
                    // device value has been examined.
                    IDataSetupItem original = characteristic.DataSetupItem.Clone() as IDataSetupItem;
                    
                    // Limits are switched off for the read and switched on again after the
                    // restore, or in the catch block.
                    characteristic.DataSetupItem.IgnoreLimits = true;
                    if (characteristic.ReadFromDevice() == false)
                    {
                        // We couldn't actually read the new value from the device. 
                        if (compatibleFirmware != null)
                        {
                            // A failed read means no release can be confirmed, so the list is
                            // emptied. The loop still goes on to the other labels.
                            compatibleFirmware.Clear();
                        }
                        bFailed = true;
                    }
                    else
                    {
                        double dVal;
                        
                        if (double.TryParse(characteristic.DataSetupItem.Text, out dVal))
                        {
                            // The dash goes before every value except the first.
                            sb.AppendFormat(sb.Length == 0 ? "{0:F0}" : "-{0:F0}", dVal);
                        }
                        else
                        {
                            sb.AppendFormat(sb.Length == 0 ? "{0}" : "-{0}", characteristic.DataSetupItem.Text.TrimEnd('\0'));
                        }
                        
                        if (compatibleFirmware != null)
                        {
                            // See if all the other releases are also compatible
                            foreach (Firmware fw in compatibleFirmware.ToArray())
                            {
                                // Compares the value just read with each release's default for the
                                // same label. Releases that differ are dropped.
                                IDataSetupItem fwItem = fw.DefaultDataSetup.Find(strLabel);
                                if (!characteristic.DataSetupItem.Equals(fwItem))
                                {
                                    compatibleFirmware.Remove(fw);
                                }
                            }
                        }
                    }
                    // Puts the value from before the read back into the setup item.
                    characteristic.DataSetupItem.AssignFrom(original);
                    characteristic.DataSetupItem.IgnoreLimits = false;
                    original.Dispose();
                }
            }
            catch
            {
                // A label without its element, or a read that throws, fails as a failed read does
                if (characteristic != null)
                {
                    characteristic.DataSetupItem.IgnoreLimits = false;
                }
                if (compatibleFirmware != null)
                {
                    compatibleFirmware.Clear();
                }
                bFailed = true;
            }
            finally
            {
                // Also when a label fails: otherwise the handler stays and throws on every change
                HistoryEntry.OnLogging -= handler;
                if (mDataSetup.Document != null) mDataSetup.Document.CommandStack.Enabled = true;
            }
            // A single failed label empties the whole result, even if other labels were read.
            return bFailed == false ? sb.ToString() : string.Empty;

        }
        /// <summary>
        /// First filters firmwareList by A2L data alone, then checks the unit. When the module has
        /// an EPK address, the EPK is uploaded and compared; with if-data, identification
        /// characteristics are read as well. Returns true only when compatibleFirmware is non-empty
        /// at the end. The candidate matches itself when it is in firmwareList.
        /// </summary>
        bool VerifyControlUnitModel(List<Firmware> firmwareList, List<Firmware> compatibleFirmware, List<string> memoryFeedBack)
        {
            // Null when the module has no if-data of this kind.
            A2LMegaModuleIfData moduleIfData = mA2LModule.Find<A2LMegaModuleIfData>();

            // Filter firmware releases to only include firmware that are extended from this firmware.
            foreach (Firmware fw in firmwareList)
            {
                A2LModule fwModule = fw.A2LFile.Project.Module;
                A2LMegaModuleIfData fwModuleIfData = fwModule.Find<A2LMegaModuleIfData>();

                // If the EPK address of the module is the same as the EPK address of the selected target module.
                if (fwModule.ModPar.AddrEPK == mA2LModule.ModPar.AddrEPK)
                {
                    // If there is no EPK address, then the module is an older version that didn't have an EPK.
                    // If the EPK value is the same as the target module.
                    if (fwModule.ModPar.AddrEPK == 0 || fwModule.ModPar.EPK == mA2LModule.ModPar.EPK)
                    {
                        // If there is MegaModuleIfData, and if the control unit value matches.
                        if (fwModuleIfData == moduleIfData ||
                            fwModuleIfData != null && moduleIfData != null && fwModuleIfData.IdentControlUnit == moduleIfData.IdentControlUnit)
                        {
                            // Add to the list
                            compatibleFirmware.Add(fw);
                        }
                    }
                }
            }
            // Even if Megamodule data is not present , it is good to read the Epk and validate that it is matching correctly.
            {
                // Stays true only when neither the EPK nor the control-unit characteristics were
                // read, and then the unit is reached through the connection's Test instead.
                bool bNeedCharacteristics = true;
                // ECU Identification strings and address
                if (mA2LModule.ModPar.AddrEPK != 0)
                {
                    bNeedCharacteristics = false;
                    //Get EPK
                    byte[] arrChar = null;
                    string s = mA2LModule.ModPar.EPK;
                    // Four '/'-separated parts that all parse as unsigned integers are taken as
                    // words. Each contributes its low two bytes, low byte first, giving eight
                    // bytes. For example, "258/1/0/0" gives 02 01 01 00 00 00 00 00. Any other
                    // text falls back to its ASCII bytes.
                    string[] sa = s.Split(new char[] { '/' });
                    if (sa.Length == 4)
                    {
                        try
                        {
                            // checksum format 0xXXXXYYYY/0xXXXXYYYY/0xXXXXYYYY/0xXXXXYYYY
                            arrChar = new byte[8];
                            for (int i = 0, j = 0; i < 4; i++)
                            {
                                uint data = uint.Parse(sa[i]);
                                arrChar[j++] = (byte)data;
                                arrChar[j++] = (byte)(data >> 8);
                            }
                        }
                        catch
                        {
                            arrChar = null;
                        }
                    }
                    if (arrChar == null)
                    {
                        // ASCII format
                        arrChar = Encoding.ASCII.GetBytes(s);
                    }
                    // Reads exactly as many bytes as the expected EPK. Either a failed upload or
                    // any differing byte ends the check with false.
                    byte[] BuffBytes = new byte[arrChar.Length];
                    //Read EPK: a unit that holds another EPK is another model
                    if (mConnection.Upload(mA2LModule.ModPar.AddrEPK, BuffBytes) == false || !Helpers.Equals<byte>(BuffBytes, arrChar))
                    {
                        return false;
                    }
                    // Active Calibration Software version Strings
                    if (moduleIfData != null)
                    {
                        // Passing null as the list means these reads record identification text
                        // without pruning any release.
                        string odxFw = VerifyCharacteristics(moduleIfData.IdentFirmware, mFirmware, null);
                        string odxSerial = VerifyCharacteristics(moduleIfData.IdentSerial, mFirmware, null);

                        // Each identification label list that is configured must give text. For
                        // example, if IdentFirmware is set but its read fails, nothing is
                        // recorded.
                        if ((string.IsNullOrEmpty(moduleIfData.IdentFirmware) || !string.IsNullOrEmpty(odxFw)) &&
                            (string.IsNullOrEmpty(moduleIfData.IdentSerial) || !string.IsNullOrEmpty(odxSerial)))
                        {
                            string feedBack = string.Format("Firmware: {0}, Serial: {1}", odxFw, odxSerial);
                            // Lines that differ only in case are recorded once.
                            if (memoryFeedBack.Find(delegate(string existing) { return string.Compare(existing, feedBack, true) == 0; }) == null)
                            {
                                memoryFeedBack.Add(feedBack);
                            }
                        }
                    }
                }
                // ECU Identification ARB Setup Changes
                if (moduleIfData != null)
                {
                    // Reads the control-unit characteristics and prunes compatibleFirmware by
                    // them. A non-empty result means the unit answered, so the connection test
                    // below is skipped.
                    bNeedCharacteristics = string.IsNullOrEmpty(VerifyCharacteristics(moduleIfData.IdentControlUnit, mFirmware, compatibleFirmware)) == false;
                }
                if (bNeedCharacteristics)
                {
                    // Read characteristics
                    if (mConnection.Test() == false)
                    {
                        return false;
                    }
                }
                // Empty when the filters matched nothing or a read cleared the list.
                return (compatibleFirmware.Count > 0);
            }
        }

        /// <summary>
        /// Checks the unit against the opened firmware alone. The lists are local and are
        /// discarded, and only the verdict is returned.
        /// </summary>
        bool VerifyControlUnitModel()
        {
            List<Firmware> compatibleFirmware = new List<Firmware>();
            List<Firmware> firmwareList = new List<Firmware>();
            List<string> memoryFeedback = new List<string>();
            
            firmwareList.Add(mFirmware);
            bool bRet = VerifyControlUnitModel(firmwareList, compatibleFirmware, memoryFeedback);
            
            firmwareList.Clear();
            compatibleFirmware.Clear();
            memoryFeedback.Clear();
            
            return bRet;
        }

        /// <summary>
        /// Stores its verdict in mFirmwareOk. During programming it returns true and leaves
        /// mFirmwareOk as it was.
        /// </summary>
        bool VerifyFirmwareRelease()
        {
            if (mUpdatingFirmware)
            {
                return true;
            }

            List<Firmware> firmwareList = new List<Firmware>();
            firmwareList.Add(mFirmware);
            Firmware firmware = VerifyFirmwareRelease(firmwareList);
            firmwareList.Clear();
            // Without if-data the list comes back unpruned, so mFirmware itself is returned and
            // the check passes.
            mFirmwareOk = (mFirmware == firmware) ? true : false;
            return mFirmwareOk;
        }

        /// <summary>
        /// Reads the firmware identification characteristics and prunes the list to releases whose
        /// defaults match. Returns the first survivor, or null. Without if-data nothing is read,
        /// the first entry is returned as given, and mFirmwareIdent keeps its previous value.
        /// </summary>
        Firmware VerifyFirmwareRelease(List<Firmware> compatibleFirmware)
        {
            A2LMegaModuleIfData moduleIfData = mA2LModule.Find<A2LMegaModuleIfData>();
            if (moduleIfData != null)
            {
                mFirmwareIdent = VerifyCharacteristics(moduleIfData.IdentFirmware, mFirmware, compatibleFirmware);
            }
            return compatibleFirmware.Count > 0 ? compatibleFirmware[0] : null;
        }

        /// <summary>
        /// A fresh empty list makes the read prune nothing. Without if-data, whatever mSerialNo
        /// last held is returned.
        /// </summary>
        string GetSerialNo()
        {
            A2LMegaModuleIfData moduleIfData = mA2LModule.Find<A2LMegaModuleIfData>();
            if (moduleIfData != null)
            {
                mSerialNo = VerifyCharacteristics(moduleIfData.IdentSerial, mFirmware, new List<Firmware>());
                // An empty read result is stored as null.
                if (string.IsNullOrEmpty(mSerialNo))
                {
                    mSerialNo = null;
                }
            }
            return mSerialNo;
        }

        void mDeviceInstance_DisposeVisualizer(object sender, EventArgs e)
        {
        }
        /// <summary>Property has been changed in the Document</summary>
        void mDeviceInstance_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Name and Firmware changes rebuild the provider completely. Close also releases the
            // connection, so the reopened provider stays offline until a connection is assigned
            // again.
            switch (e.PropertyName)
            {
                case "Name":
                    {
                        // The instance is kept in a local before Close, and Open is then called
                        // with it.
                        DeviceInstance newDevice = DeviceInstance;
                        Close();
                        mFirmware = newDevice.Firmware;
                        mA2LModule = newDevice.A2LModule;
                        Open(newDevice);
                    }
                    break;
                case "DataSetup":
                    {
                        // Unsubscribes from the old setup before the reference is replaced, so the
                        // old setup no longer writes into memory pages.
                        mDataSetup.ValueChanged -= mDataSetup_ValueChanged;
                        mDataSetup = mDeviceInstance.DataSetup;
                        // Read new values
                        foreach (IDataElement element in mDataElements)
                        {
                            MATCharacteristic characteristic = element as MATCharacteristic;
                            if (characteristic != null)
                            {
                                // Runs while the handler is detached, so value changes raised by
                                // the new setup during this loop do not trigger
                                // mDataSetup_ValueChanged.
                                characteristic.DataSetupChanged();
                            }
                        }
                        mDataSetup.ValueChanged += mDataSetup_ValueChanged;
                    }
                    break;
                case "Firmware":
                    {
                        DeviceInstance newDevice = DeviceInstance;
                        Close();
                        mFirmware = newDevice.Firmware;
                        mA2LModule = newDevice.A2LModule;
                        Open(newDevice);
                    }
                    break;
            }
        }
        void ReadA2L()
        {
            CreateDataElements();
        }

        void CreateDataElements()
        {
            // Iterates over a copy of the module's children. Elements that are neither
            // measurements nor characteristics are skipped.
            foreach (A2LElement element in mA2LModule.Children.ToArray())
            {
                if (element is A2LMeasurement)
                {
                    AddLabel(element as A2LMeasurement, null);
                }
                else if (element is A2LCharacteristic)
                {
                    AddLabel(element as A2LCharacteristic, null);
                }
            }
        }

        /// <summary>
        /// Adds elements only for names that have none yet and that the module knows as
        /// characteristics. Any other name gets no element.
        /// </summary>
        void CreateCharacteristics(string[] labels)
        {
            foreach (string label in labels)
            {
                if (mDataElements[label] == null)
                {
                    A2LCharacteristic characteristic = mA2LModule.FindElement(typeof(A2LCharacteristic), label) as A2LCharacteristic;
                    if (characteristic != null)
                    {
                        AddLabel(characteristic, null);
                    }
                }
            }
        }
        /// <summary>
        /// When no label is passed, the firmware's user label with the same name is used, if there
        /// is one. Measurements of unknown data type get no element. An ArraySize of 0 or 1 gives a
        /// scalar element, and 4 gives an array element.
        /// </summary>
        void AddLabel(A2LMeasurement measurement, UserDefinedLabel userLabel)
        {
            MATMeasurement element;
            // Find UserDefinedLabel
            if (userLabel == null)
            {
                userLabel = mFirmware.UserDefinedLabels.Find(delegate(UserDefinedLabel o)
                {
                    return o.Name == measurement.Name;
                });
            }
            // Create measurement: Only characteristics of base-kind VALUE are supported.
            if (measurement.DataType != eA2LDataType.Unknown)
            {
                if (measurement.ArraySize <= 1)
                {
                    element = new MATMeasurementDouble(this);
                }
                else
                {
                    element = new MATMeasurementArray(this);
                }
                element.UserDefinedLabel = userLabel;
                element.A2LMeasurement = measurement;
                mDataElements.Add(element);
            }
        }

        /// <summary>
        /// Creates an element only for the Value, Ascii and Array kinds. Their function values must
        /// also sit at position 1, be indexed by row or column, and be addressed directly. Any
        /// other kind or layout, for example a Value with indirect addressing, adds nothing.
        /// </summary>
        void AddLabel(A2LCharacteristic characteristic, UserDefinedLabel userLabel)
        {
            MATCharacteristic element;
            // Find UserDefinedLabel
            if (userLabel == null)
            {
                userLabel = mFirmware.UserDefinedLabels.Find(delegate(UserDefinedLabel o)
                {
                    return o.Name == characteristic.Name;
                });
            }
            element = null;
            // Create characteristic: Only characteristics of base-kind VALUE, ARRAY, CURVE and MAP are supported.
            // If the record layout uses a distance axis, it is deemed as protected.
            switch (characteristic.Type)
            {
                case eA2LCharacteristicKind.Value:
                    if (characteristic.RecordLayout.FncValues.Position == 1)
                    {
                        if (characteristic.RecordLayout.FncValues.IndexMode == eA2LIndexMode.RowDir || characteristic.RecordLayout.FncValues.IndexMode == eA2LIndexMode.ColumnDir)
                        {
                            if (characteristic.RecordLayout.FncValues.AddrType == eA2LAddrType.Direct)
                            {
                                element = new MATCharacteristicDouble(this);
                            }
                        }
                    }
                    break;
                case eA2LCharacteristicKind.Ascii:
                    if (characteristic.RecordLayout.FncValues.Position == 1)
                    {
                        if (characteristic.RecordLayout.FncValues.IndexMode == eA2LIndexMode.RowDir || characteristic.RecordLayout.FncValues.IndexMode == eA2LIndexMode.ColumnDir)
                        {
                            if (characteristic.RecordLayout.FncValues.AddrType == eA2LAddrType.Direct)
                            {
                                element = new MATCharacteristicAscii(this);
                            }
                        }
                    }
                    break;
                case eA2LCharacteristicKind.Array:
                    if (characteristic.RecordLayout.FncValues.Position == 1)
                    {
                        if (characteristic.RecordLayout.FncValues.IndexMode == eA2LIndexMode.RowDir || characteristic.RecordLayout.FncValues.IndexMode == eA2LIndexMode.ColumnDir)
                        {
                            if (characteristic.RecordLayout.FncValues.AddrType == eA2LAddrType.Direct)
                            {
                                element = new MATCharacteristicArray(this);
                            }
                        }
                    }
                    break;
            }
            if (element != null)
            {
                element.UserDefinedLabel = userLabel;
                element.A2LCharacteristic = characteristic;
                // The element picks up its setup item before it is added to the collection.
                element.DataSetupChanged();
                mDataElements.Add(element);
            }
        }

#region STATIC INTERFACE - ONLINE
        /// <summary>
        /// Occurs when the status of the connection was updated.
        /// This comes from the connection itself (stored in StatusChangedEventArgs),
        /// and is passed through to the listeners of this event.
        /// </summary>
        public event EventHandler<StatusChangedEventArgs> StatusUpdate;
        /// <summary>
        /// Occurs when StatusChanged
        /// <examples>7.5.2.1</examples>
        /// </summary>
        public event EventHandler<StatusChangedEventArgs> StatusChanged;
        /// <summary>
        /// Occurs when the connection has a new progress.
        /// <examples>7.5.2.1</examples>
        /// </summary>
        public event EventHandler<ProgressEventArgs> Progress;
        /// <summary>
        /// Assigned only through Connection, which keeps the Disposing subscription and the A2L
        /// module hand-over in step.
        /// </summary>
        IConnection mConnection = null;

        /// <summary>
        /// Does nothing when the same connection is set again.
        /// </summary>
        public IConnection Connection
        {
            get
            {
                return mConnection;
            }
            set
            {
                if (mConnection != value)
                {
                    // Going Offline first, while the old connection is still set, lets
                    // AfterStatusChanged stop a running measurement list.
                    eConnectionStatus nPrevStatus = ConnectionStatus;
                    ConnectionStatus = eConnectionStatus.Offline;
                    if (mConnection != null)
                    {
                        mConnection.A2LModule = null;
                        mConnection.Disposing -= Connection_Disposing;
                    }
                    mConnection = value;
                    if (mConnection != null)
                    {
                        mConnection.Disposing += Connection_Disposing;
                        // The new connection gets whatever module is current. During Test it is
                        // replaced per candidate, and TestCleanup sets it back to null.
                        mConnection.A2LModule = mA2LModule;
                    }
                    // Temporary set the connection Available, restore after the init
                    ConnectionStatus = eConnectionStatus.Connected;
                    ConnectionStatus = nPrevStatus;
                }
            }
        }

        /// <summary>
        /// When the connection is disposed, the provider drops it through the setter, which also
        /// unsubscribes this handler.
        /// </summary>
        void Connection_Disposing(object sender, EventArgs e)
        {
            Connection = null;
        }
        public bool Online
        {
            [DebuggerStepThrough]
            get { return ConnectionStatus == eConnectionStatus.Online; }
            // Only two transitions happen: Available to Online, and Online to Offline. Any other
            // status ignores the assignment.
            set
            {
                switch (ConnectionStatus)
                {
                    case eConnectionStatus.Available:
                        if (value)
                        {
                            ConnectionStatus = eConnectionStatus.Online;
                        }
                        break;
                    case eConnectionStatus.Online:
                        if (!value)
                        {
                            ConnectionStatus = eConnectionStatus.Offline;
                        }
                        break;
                }
            }
        }
        public eConnectionStatus ConnectionStatus
        {
            get
            {
                // Highest bit of eConnectionStatus indicates, wether mConnection is set
                return mConnectionStatus | (mConnection != null ? eConnectionStatus.Available : 0);
            }
            set
            {
                // Clear the unity bit
                value &= ~eConnectionStatus.Available;
                // Repeated assignments of the stored status raise no events.
                if (value == mConnectionStatus)
                {
                    return;
                }
                eConnectionStatus oldStatus = mConnectionStatus;
                mConnectionStatus = value;
                // Gets the previous stored status, so it can detect a rising Connected flag.
                AfterStatusChanged(oldStatus);
            }
        }
        /// <summary>
        /// Scales the connection's percentage into the current step. With base 50 and step 50, a
        /// connection at 40 gives 50 + 50*40/100 = 70. Integer division truncates.
        /// </summary>
        public int CurrentProgress
        {
            get
            {
                int nProgress = (mConnection != null) ? mConnection.CurrentProgress : 0;
                if (mProgressStepSize == -1)
                {
                    return nProgress;
                }
                return mProgressStepBase + ((mProgressStepSize * nProgress) / 100);
            }
        }
        /// <summary>
        /// Maps each known Comm operation to the same-named operation here. Other values are cast
        /// across numerically.
        /// </summary>
        public eOperation CurrentOperation
        {
            get
            {
                if (mConnection == null)
                {
                    return eOperation.None;
                }
                switch (mConnection.CurrentOperation)
                {
                    case Comm.eOperation.None: return eOperation.None;
                    case Comm.eOperation.FirmwareUpload: return eOperation.FirmwareUpload;
                    case Comm.eOperation.FirmwareProgram: return eOperation.FirmwareProgram;
                    case Comm.eOperation.FirmwareClearMemory: return eOperation.FirmwareClearMemory;
                    case Comm.eOperation.DataSetupDownload: return eOperation.DataSetupDownload;
                    case Comm.eOperation.DataSetupUpload: return eOperation.DataSetupUpload;
                    case Comm.eOperation.WaitingForBootloaderMode: return eOperation.WaitingForBootloaderMode;
                    case Comm.eOperation.WaitingForNormalOperationMode: return eOperation.WaitingForNormalOperationMode;
                }
                return (eOperation)mConnection.CurrentOperation;
            }
        }

        /// <summary>
        /// Stops the recorder on any reported status that is not exactly Online.
        /// </summary>
        void OnStatusUpdate(StatusChangedEventArgs eventArgs)
        {
            if (mRecorder != null && eventArgs.Status != eConnectionStatus.Online)
            {
                mRecorder.Stop();
            }
            if (StatusUpdate != null)
            {
                StatusUpdate(this, eventArgs);
            }
        }
        void OnStatusChanged(StatusChangedEventArgs eventArgs)
        {
            if (StatusChanged != null)
            {
                StatusChanged(this, eventArgs);
            }
        }
        /// <summary>
        /// Runs after every stored status change. First a Connected flag without a connection is
        /// cleared. Then listeners are told, the unit is verified when Connected has just been
        /// gained, and the measurement list is started or stopped to follow the Measure flag.
        /// Changes made here write the field directly, so they do not re-enter the setter.
        /// </summary>
        void AfterStatusChanged(eConnectionStatus prevStatus)
        {
            if ((mConnectionStatus & eConnectionStatus.Connected) > 0 && mConnection == null)
            {
                mConnectionStatus &= ~(eConnectionStatus.Connected | eConnectionStatus.Measure);
            }

            OnStatusUpdate(new StatusChangedEventArgs(ConnectionStatus));
            // Check if the test really succeeded
            if ((prevStatus & eConnectionStatus.Connected) == 0 && (mConnectionStatus & eConnectionStatus.Connected) != 0 && DeviceInstance != null)
            {
                if (!mUpdatingFirmware && !VerifyControlUnitModel())
                {
                    LogEntry.Create(LogEntry.eLogKind.Fail, 1, DeviceInstance.Name, "The control unit is a different model !");
                    mConnectionStatus &= ~(eConnectionStatus.Online | eConnectionStatus.Connected);
                }
                else if (!mUpdatingFirmware && !VerifyFirmwareRelease())
                {
                    LogEntry.Create(LogEntry.eLogKind.Fail, 1, DeviceInstance.Name, "The control unit doesn't have the same firmware release !");
                    mConnectionStatus &= ~(eConnectionStatus.Online | eConnectionStatus.Connected);
                }
                // Copied even while programming firmware, when no check ran and the previous
                // values are passed on.
                DeviceInstance.FirmwareOk = mFirmwareOk;
                DeviceInstance.FirmwareIdent = mFirmwareIdent;
                DeviceInstance.SerialNo = GetSerialNo();
            }
            // Once we reach Measure mode, we start the connection and then the MeasurementList
            if ((mConnectionStatus & eConnectionStatus.Measure) > 0 && !mMeasurementList.IsStarted && mConnection != null)
            {
                LogEntry logEntry = LogEntry.Create(LogEntry.eLogKind.Info, 50, Name, "Setting device online");
                // On success Connected is set again, and the timer refresh is attached only if the
                // list really started. On failure the whole status drops to Offline.
                if (mMeasurementList.StartSynchronous(mConnection))
                {
                    mConnectionStatus |= eConnectionStatus.Connected;
                    if (mMeasurementList.IsStarted)
                    {
                        MATManager.Timer100ms.Tick += RefreshTimer_Tick;
                    }

                    UpdateLogEntry(logEntry, true);
                }
                else
                {
                    mConnectionStatus = eConnectionStatus.Offline;

                    UpdateLogEntry(logEntry, false);
                }

            }
            // Stop the measurement list when we leave measure mode
            if ((mConnectionStatus & eConnectionStatus.Measure) == 0 && mMeasurementList.IsStarted && mConnection != null)
            {
                // Detaches the refresh and runs it once more, so listeners get the last values
                // measured.
                mMeasurementList.Stop();
                MATManager.Timer100ms.Tick -= RefreshTimer_Tick;
                RefreshTimer_Tick(null, null);
            }

            // A second StatusUpdate carries the status as adjusted above, so listeners receive
            // StatusUpdate twice per change.
            if (StatusUpdate != null)
            {
                OnStatusUpdate(new StatusChangedEventArgs(ConnectionStatus));
            }
            if (StatusChanged != null)
            {
                OnStatusChanged(new StatusChangedEventArgs(ConnectionStatus));
            }
        }
#endregion
#region Characteristic Methods

        /// <summary>
        /// Adding Connected through the setter runs verification if Connected was not already set.
        /// A failed check, or no connection, clears the flag, and the read is skipped. The stored
        /// previous status is restored either way.
        /// </summary>
        public bool ReadCharacteristicsFromDevice()
        {
            bool bOk = false;
            eConnectionStatus nPrevStatus = mConnectionStatus;
            ConnectionStatus |= eConnectionStatus.Connected; // Temporary switch to Connected
            if ((ConnectionStatus & eConnectionStatus.Connected) != 0)
            {
                LogEntry logEntry = LogEntry.Create(LogEntry.eLogKind.Info, 50, Name, "Reading calibrations setup from device");
                MATThreadState state = new MATThreadState();
                // The worker uploads every cached page and then refreshes the characteristics from
                // them. mMemoryPages must hold pages by then.
                bOk = Execute(state, delegate
                {
                    Thread_ReadCharacteristicsFromDevice(state, 0, 100);
                });
                UpdateLogEntry(logEntry, bOk);
                ConnectionStatus = nPrevStatus;
            }
            else
            {
                ConnectionStatus = nPrevStatus;
            }
            return bOk;
        }

        /// <summary>
        /// Same pattern as the read: a temporary Connected flag, then the cached pages that are not
        /// read-only are written to the unit on a worker thread.
        /// </summary>
        public bool WriteCharacteristicsToDevice()
        {
            bool bOk = false;
            eConnectionStatus nPrevStatus = mConnectionStatus;
            ConnectionStatus |= eConnectionStatus.Connected; // Temporary switch to Connected
            if ((ConnectionStatus & eConnectionStatus.Connected) != 0)
            {
                LogEntry logEntry = LogEntry.Create(LogEntry.eLogKind.Info, 50, Name, "Writing calibrations setup to device");
                MATThreadState state = new MATThreadState();
                bOk = Execute(state, delegate
                {
                    Thread_WriteCharacteristicsToDevice(state, 0, 100);
                });
                UpdateLogEntry(logEntry, bOk);
                ConnectionStatus = nPrevStatus;
            }
            else
            {
                ConnectionStatus = nPrevStatus;
            }
            return bOk;
        }
        /// <summary>
        /// Writes the cached pages for the first half of the progress, then asks the unit to copy
        /// its work page to the reference page for the second half.
        /// </summary>
        public bool MoveWorkToReferencePage()
        {
            bool bOk = false;
            eConnectionStatus nPrevStatus = mConnectionStatus;
            ConnectionStatus |= eConnectionStatus.Connected; // Temporary switch to Connected
            if ((ConnectionStatus & eConnectionStatus.Connected) != 0)
            {
                LogEntry logEntry = LogEntry.Create(LogEntry.eLogKind.Info, 50, Name, "Moving work page to reference page");
                MATThreadState state = new MATThreadState();
                bOk = Execute(state, delegate 
                    {
                        bool bSuccess = Thread_WriteCharacteristicsToDevice(state, 0, 50);
                        if (bSuccess)
                        {
                            // The connection's own progress is mapped onto 50..100.
                            mProgressStepBase = 50;
                            mProgressStepSize = 50;
                            bSuccess = mConnection.MoveWorkToReferencePage();
                        }
                        state.Ok = bSuccess;
                    });
                UpdateLogEntry(logEntry, bOk);
                ConnectionStatus = nPrevStatus;
            }
            else
            {
                ConnectionStatus = nPrevStatus;
            }
            return bOk;
        }
        /// <summary>
        /// The reverse order: the unit copies reference to work page for the first half of the
        /// progress, then the pages are read back for the second half.
        /// </summary>
        public bool MoveReferenceToWorkPage()
        {
            bool bOk = false;
            eConnectionStatus nPrevStatus = mConnectionStatus;
            ConnectionStatus |= eConnectionStatus.Connected; // Temporary switch to Connected
            if ((ConnectionStatus & eConnectionStatus.Connected) != 0)
            {
                LogEntry logEntry = LogEntry.Create(LogEntry.eLogKind.Info, 50, Name, "Moving reference page to work page");
                MATThreadState state = new MATThreadState();
                bOk = Execute(state, delegate
                {
                    mProgressStepBase = 0;
                    mProgressStepSize = 50;
                    bool bSuccess = mConnection.MoveReferenceToWorkPage();
                    if (bSuccess)
                    {
                        bSuccess = Thread_ReadCharacteristicsFromDevice(state, 50, 50);
                    }
                    state.Ok = bSuccess;
                });
                UpdateLogEntry(logEntry, bOk);
                ConnectionStatus = nPrevStatus;
            }
            else
            {
                ConnectionStatus = nPrevStatus;
            }
            return bOk;
        }

        /// <summary>
        /// A firmware without code pages is logged as a failure and the connection is not touched.
        /// </summary>
        public bool DownloadFirmware()
        {
            if (DeviceInstance.Firmware.FirmwareCodePages.Length == 0)
            {
                LogEntry.Create(LogEntry.eLogKind.Fail, 1, DeviceInstance.Name, string.Format(App.Properties.Resources.strFirmwareNoHexFile, DeviceInstance.Firmware.Name));
                return false;
            }
            return DownloadMemoryPages(DeviceInstance.Firmware.FirmwareCodePages);
        }

        /// <summary>
        /// Sets the status to exactly Connected rather than adding the flag, so Online and Measure
        /// are dropped while programming. mUpdatingFirmware keeps that pulse from verifying the
        /// unit. An empty page array returns false without programming.
        /// </summary>
        public bool DownloadMemoryPages(MemoryPage[] memPages)
        {
            bool bOk = false;
            eConnectionStatus nPrevStatus = mConnectionStatus;
            try
            {
                mUpdatingFirmware = true;
                ConnectionStatus = eConnectionStatus.Connected; // Temporary switch to Connected
                bOk = (ConnectionStatus & eConnectionStatus.Connected) != 0;
                if (bOk)
                {
                    bOk = memPages.Length > 0;
                }
                if (bOk)
                {
                    MATThreadState state = new MATThreadState();
                    bOk = Execute(state, delegate
                    {
                        state.Ok = mConnection.Program(memPages);
                    });
                }
            }
            finally
            {
                // The flag is cleared before the Offline-to-Connected pulse, so that pulse
                // verifies the reprogrammed unit. The previous status, which may restart
                // measuring, is then restored.
                mUpdatingFirmware = false;
                // Back to offline
                ConnectionStatus = eConnectionStatus.Offline;
                // Connection needs to restart anyway after programming
                ConnectionStatus = eConnectionStatus.Connected;
                ConnectionStatus = nPrevStatus;
            }
            return bOk;
        }
        internal bool WriteDataToDevice(int deviceAddress, byte[] Data)
        {
            // Writes only when the combined status is exactly Online; otherwise false is returned
            // without contacting the unit.
            if (ConnectionStatus != eConnectionStatus.Online)
            {
                return false;
            }
            return (mConnection.Download(deviceAddress, Data));
        }

        /// <summary>
        /// Appends the outcome to the description, for example "Writing calibrations setup to
        /// device: Success.".
        /// </summary>
        void UpdateLogEntry(LogEntry logEntry, bool bSucceed)
        {
            if (bSucceed)
            {
                logEntry.LogKind = LogEntry.eLogKind.Success;
                logEntry.Description = logEntry.Description + ": Success.";
            }
            else
            {
                logEntry.LogKind = LogEntry.eLogKind.Fail;
                logEntry.Description = logEntry.Description + ": Failed!";
            }
        }

#endregion
#region Recorder Methods
        public IRecorder Recorder
        {
            get { return mRecorder; }
            set { mRecorder = value; }

        }
        public bool CanRecord
        {
            // Uses the same exact-Online test as WriteDataToDevice.
            get { return this.ConnectionStatus == eConnectionStatus.Online; }
        }
#endregion
#region Private Methods

        /// <summary>
        /// Runs the delegate on a new thread and blocks until it ends. Listeners of Progress get
        /// the running thread. The result is state.Ok, which starts as true, so a delegate that
        /// never sets it reports success.
        /// </summary>
        bool Execute(MATThreadState state, ParameterizedThreadStart threadStart)
        {
            // Call the method
            Thread workingThread = new Thread(threadStart);
            workingThread.Start(state);
            // Notify listeners
            if (Progress != null)
            {
                Progress(this, new ProgressEventArgs(workingThread));
            }
            // Reset step size
            mProgressStepSize = -1;
            // Wait for a response of the worker
            workingThread.Join();
            // Return value
            return state.Ok;
        }

        /// <summary>
        /// Runs on the captured context after all pages are uploaded. Characteristics that are
        /// internally read-only and lie in data system constants or in a firmware code page write
        /// their setup value into the page. Every other characteristic takes its value from the
        /// freshly read page.
        /// </summary>
        void ReadCharacteristicsFromDeviceEnd(object state)
        {
            foreach (IDataElement element in DataElements)
            {
                MATCharacteristic characteristic = element as MATCharacteristic;
                if (characteristic != null)
                {
                    IDataSetupItem setupItem = characteristic.DataSetupItem;
                    if (setupItem.ReadOnlyInternal && setupItem.A2LCharacteristic.MemoryLayout.PrgType == eA2LPrgType.DataSystemConstants)
                    {
                        characteristic.WriteToMemory();
                    }
                    else if (setupItem.ReadOnlyInternal && mFirmware.GetFirmwareCodePage(setupItem.A2LCharacteristic.Address, 1) != null)
                    {
                        characteristic.WriteToMemory();
                    }
                    else
                    {
                        characteristic.ReadFromMemory();
                    }
                }
            }
        }

        /// <summary>
        /// Progress is spread over the pages by size. With pages of 300 and 100 bytes, base 50 and
        /// step 50, the first page gets base 50 and size 37. The second gets base 50 + 75*50/100 =
        /// 87 and size 12.
        /// </summary>
        bool Thread_ReadCharacteristicsFromDevice(object state, int progressBase, int progressStep)
        {
            int nTotalSize = 0;
            // Calculate total data size
            foreach (MemoryPage memoryPage in mMemoryPages)
            {
                nTotalSize += memoryPage.DeviceSize;
            }
            // Update values in table
            int nSize = 0;
            foreach (MemoryPage memoryPage in mMemoryPages)
            {
                mProgressStepBase = progressBase + ((((nSize * 100) / nTotalSize) * progressStep) / 100);
                mProgressStepSize = (((memoryPage.DeviceSize * 100) / nTotalSize) * progressStep) / 100;
                byte[] arrData = new byte[memoryPage.DeviceSize];
                // Each page is read into a new buffer, and the page takes it only on success. On
                // failure the loop stops, and pages read earlier keep their new data.
                if (mConnection.Upload(memoryPage.DeviceAddress, arrData))
                {
                    memoryPage.Data = arrData;
                }
                else
                {
                    (state as MATThreadState).Ok = false;
                    return false;
                }
                nSize += memoryPage.DeviceSize;
            }
            (state as MATThreadState).Ok = true;
            (state as MATThreadState).SyncContext.Send(ReadCharacteristicsFromDeviceEnd, state);
            return true;
        }

        /// <summary>
        /// Read-only pages are left out of both the total and the loop. If every page is read-only,
        /// nothing is written, no share is computed, and the method reports success.
        /// </summary>
        bool Thread_WriteCharacteristicsToDevice(object state, int progressBase, int progressStep)
        {
            int nTotalSize = 0;
            // Calculate total data size
            foreach (MemoryPage memoryPage in mMemoryPages)
            {
                if (memoryPage.ReadOnly == false)
                {
                    nTotalSize += memoryPage.DeviceSize;
                }
            }
            // Update values in table
            int nSize = 0;
            foreach (MemoryPage memoryPage in mMemoryPages)
            {
                // Check if data can be written
                if (memoryPage.ReadOnly == false)
                {
                    mProgressStepBase = progressBase + ((((nSize * 100) / nTotalSize) * progressStep) / 100);
                    mProgressStepSize = (((memoryPage.DeviceSize * 100) / nTotalSize) * progressStep) / 100;
                    // Stops at the first failed download; pages already written stay written on
                    // the unit.
                    if (mConnection.Download(memoryPage.DeviceAddress, memoryPage.Data) == false)
                    {
                        (state as MATThreadState).Ok = false;
                        return false;
                    }
                    nSize += memoryPage.DeviceSize;
                }
            }
            (state as MATThreadState).Ok = true;
            return true;
        }

#endregion
#region private class MATThreadState
        /// <summary>
        /// Shared between Execute's caller and the worker thread. The worker reports its result in
        /// Ok.
        /// </summary>
        internal class MATThreadState
        {
            internal bool Ok = true;
            /// <summary>
            /// Captured when the state is created, which is on the thread that then calls Execute.
            /// </summary>
            internal SynchronizationContext SyncContext = SynchronizationContext.Current;
        }
#endregion
#region Measurement Methods
        /// <summary>
        /// The list is stopped before the change and restarted only while the Measure flag is set.
        /// Otherwise AfterStatusChanged starts it when Measure is next set.
        /// </summary>
        internal void AddMeasurement(MATMeasurement element)
        {
            mMeasurementList.Stop();
            mMeasurementList.Add(element);
            if ((mConnectionStatus & eConnectionStatus.Measure) != 0)
            {
                // Restart measuring mode
                mMeasurementList.Start(mConnection);
            }
        }
        /// <summary>
        /// Same stop, change and restart sequence as AddMeasurement.
        /// </summary>
        internal void RemoveMeasurement(MATMeasurement element)
        {
            mMeasurementList.Stop();
            mMeasurementList.Remove(element);
            if ((mConnectionStatus & eConnectionStatus.Measure) != 0)
            {
                // Restart measuring mode
                mMeasurementList.Start(mConnection);
            }
        }

        /// <summary>
        /// Raises ValueChanged on every measurement element, whether a timer tick triggers it or
        /// AfterStatusChanged calls it directly with null arguments.
        /// </summary>
        void RefreshTimer_Tick(object sender, EventArgs e)
        {
            foreach (IDataElement element in mDataElements)
            {
                if (element is MATMeasurement)
                {
                    (element as MATMeasurement).RaiseValueChanged();
                }
                
            }
            
        }
#endregion
    }
}
