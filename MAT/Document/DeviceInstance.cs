/*
 * Models one device in a project: its firmware, device class, serial number, one full data setup
 * and any number of partial data setups, with a name that is checked against file-name rules. When
 * an online data provider is attached, its status events rename the full data setup and raise
 * connection notifications to COM clients through OnComPropertyChanged. The COM interface members
 * read labels and status from the provider when one is attached, and from the full data setup
 * otherwise. A full data setup must exist before a provider is attached or the status handler
 * runs, and OnCreate makes one when none is set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.IO;
using System.Threading;

using Common;
using Common.A2L;
using Common.Framework;
using Common.Framework.Document;
using Common.Framework.Localisation;

using MAT;
using MAT.Data;

namespace MAT.Document
{
	/// <remarks>
	/// The DeviceInstance contains zero or more PartialDataSetup objects, and has but one FullDataSetup.
	/// </remarks>
	[ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(MAT.COM.IDeviceInstance))]
    [ComSourceInterfaces(typeof(MAT.COM.IDeviceInstanceEvents))]
	[Guid("133CC006-1BAF-4D70-9DF4-8DF9CE1FCBA0")]
	[LocalizedObject("App.MAT.Project.Properties.DocumentItems", typeof(DeviceInstance))]
	[ComVisible(true)]
	public class DeviceInstance : DocumentBase, ICustomTypeDescriptor, MAT.Data.IHistoryLogSource, MAT.COM.IDeviceInstance
	{
		#region Properties
		/// <summary>
		/// Not persisted; the setter raises a change only when the value differs. "FirmwareOk" is
		/// not in the COM name list in OnPropertyChanged, so COM clients are not told of it.
		/// </summary>
		private bool mFirmwareOk;
        [ReadOnly(true)]
		[Category("Firmware")]
		[XmlIgnore]
		[RuntimeProperty(RuntimePropertyKind.Ignore)]
		public bool FirmwareOk
		{
			get { return mFirmwareOk; }
			set
			{
				if (mFirmwareOk != value)
				{
					mFirmwareOk = value;
					OnPropertyChanged("FirmwareOk", mFirmwareOk);
				}
			}
		}

		private string mFirmwareIdent = string.Empty;
		[Category("Firmware")]
		[XmlIgnore]
		[RuntimeProperty(RuntimePropertyKind.Ignore)]
        [ReadOnly(true)]
		public string FirmwareIdent
		{
			get { return mFirmwareIdent; }
			set
			{
				if (mFirmwareIdent != value)
				{
					mFirmwareIdent = value;
					OnPropertyChanged("FirmwareIdent", mFirmwareIdent);
				}
			}
		}
		
		[DefaultValue("")]
		[Category("Common")]
		[XmlAttribute]
		[RuntimeProperty]
		public override string Name
		{
			get
			{ 
				return base.Name;
			}
			set
			{
				//Prevent invalid characters within file name
				if ((value != null) && (value.IndexOfAny(Path.GetInvalidFileNameChars()) != -1))
				{
					StringBuilder invalidChars = new StringBuilder(50);
					foreach (char badChar in Path.GetInvalidFileNameChars())
					{
						invalidChars.Append(badChar);
					}

					string msg = string.Format(
                        App.Properties.Resources.strDeviceInstanceNameInvalidChars,
						value, invalidChars);
					// Before the object is created, invalid characters are removed one at a time
					// without a message, for example "a|b" becomes "ab". A name made only of
					// invalid characters ends up empty.
					if (!Created)
					{
						while (value.IndexOfAny(Path.GetInvalidFileNameChars()) != -1)
						{
							value = value.Remove(value.IndexOfAny(Path.GetInvalidFileNameChars()), 1);
						}
					}
					else
					{
						// Once the object is created, the user gets a warning, the old name is
						// kept, and no exception is thrown.
						MessageBox.Show(msg, App.Properties.Resources.strDeviceInstanceNameInvalid,
							MessageBoxButtons.OK, MessageBoxIcon.Warning);
						return;
					}
				}
				// Null names and names without invalid characters reach here unchanged.
				base.Name = value;
			}
		}

        protected override void Dispose(bool bDisposing)
        {
            if (bDisposing)
            {
                // The base.Disposed check keeps the data setup from being disposed a second time,
                // and base.Dispose still runs on every call.
                if (!base.Disposed)
                {
                    mDataSetup.Dispose();
                }
            }
            base.Dispose(bDisposing);
        }

		private string mSerialNo;
        [ReadOnly(true)]
		[XmlAttribute]
		[Category("Firmware")]
		[RuntimeProperty(RuntimePropertyKind.Ignore)]
		public string SerialNo
		{
			get { return mSerialNo;}
			// Stored directly, with no change notification and no command stack frame.
			set { mSerialNo = value;}
		}

		private DeviceClass mDeviceClass;
		[XmlReference]
		public DeviceClass DeviceClass
		{
			get { return mDeviceClass; }
			set 
			{ 
				// Unlike Firmware, this change is not wrapped in a command stack frame and cannot
				// be vetoed.
				if( mDeviceClass != value)
				{
					mDeviceClass = value;
                    OnPropertyChanged("DeviceClass", mDeviceClass);
				}

			}
		}

		private Firmware mFirmware;
		[XmlReference]
		public Firmware Firmware
		{
			get { return mFirmware; }
			set
			{
				if (mFirmware == value)
				{
					return;
				}

				// A handler can refuse the change, and then the old firmware stays.
				if (!OnPropertyChanging("Firmware", value))
				{
					return;
				}
                // The frame is given the old firmware, and the assignment and notification run
                // inside it.
                using (this.CreateCommandStackFrame("Firmware", mFirmware, "Firmware changed"))
                {
                    mFirmware = value;
                    if (mDataSetup != null)
                    {
                        // Setting Parent to null and then back to this makes the data setup see a
                        // parent change after the new firmware is stored, even though its parent
                        // object stays the same.
                        mDataSetup.Parent = null;
                        mDataSetup.Parent = this;
                    }
                    OnPropertyChanged("Firmware", mFirmware);
                }
			}
		}

		private FullDataSetup mDataSetup;
		public FullDataSetup DataSetup
		{
			[DebuggerStepperBoundary]
			get { return mDataSetup; }
			set 
			{ 
				if (mDataSetup != value)
				{
                    using (this.CreateCommandStackFrame("DataSetup", mDataSetup, "DataSetup changed"))
                    {
                        // The value must not be null, because its Parent is set on the next line.
                        mDataSetup = value;
                        mDataSetup.Parent = this;
                        // Applies the current connection state to the new setup, so its name reads
                        // as the CU or PC variant straight away.
                        DataProvider_StatusUpdate(null, null);
                        OnPropertyChanged("DataSetup", mDataSetup);
                    }
				}
			}
		}

		private List<ListViewItem> mItems;
		[XmlIgnore]
		public List<ListViewItem> Items
		{
			get { if (this.mItems == null) { this.mItems = new List<ListViewItem>(); }; return mItems; }
		}

		private IOnlineDataProvider mDataProvider;
		[XmlIgnore]
		public IOnlineDataProvider DataProvider
		{
			get { return mDataProvider; }
			set 
			{ 
				// The old provider is unsubscribed first, so only the current provider's events
				// reach the handler. The status is then refreshed at once, also when the new value
				// is null.
				if (mDataProvider != value)
				{
					if (mDataProvider != null)
					{
						mDataProvider.StatusUpdate -= new EventHandler<StatusChangedEventArgs>(DataProvider_StatusUpdate);
					}
					mDataProvider = value;
					if (mDataProvider != null)
					{
						mDataProvider.StatusUpdate += new EventHandler<StatusChangedEventArgs>(DataProvider_StatusUpdate);
					}
					DataProvider_StatusUpdate(null, null);
					OnPropertyChanged("DataProvider", mDataProvider);
				}
			}
		}

		/// <summary>
		/// The last status seen, kept so that the handler can detect transitions.
		/// </summary>
		private eConnectionStatus mConnectionStatus;

		/// <summary>
		/// Runs on provider events and is also called directly with null arguments. It dereferences
		/// mDataSetup, so a full data setup must already be assigned.
		/// </summary>
		void DataProvider_StatusUpdate(object sender, StatusChangedEventArgs e)
		{
			if (mDataSetup.Document != null)
			{
                // When the command stack reports InvokeRequired, this call is skipped entirely,
                // and neither the cached status nor the setup name changes.
                if (mDataSetup.Document.CommandStack.InvokeRequired)
                    return;
                // The rename below runs with the command stack disabled, and the stack is enabled
                // again at the end.
                mDataSetup.Document.CommandStack.Enabled = false;
			}
			eConnectionStatus previousStatus = mConnectionStatus;
			// When no provider is attached, the status counts as Offline.
			mConnectionStatus = mDataProvider != null ? mDataProvider.ConnectionStatus : eConnectionStatus.Offline;

			if (mConnectionStatus == eConnectionStatus.Online)
			{
				mDataSetup.Name = App.Properties.Resources.strDataSetupCU;
			}
			else
			{
				mDataSetup.Name = App.Properties.Resources.strDataSetupPC;
			}

            // Offline to Online raises both ConnectionStatus and Online. A change between two
            // non-Online states raises only ConnectionStatus.
            if (mConnectionStatus != previousStatus)
            {
                OnComPropertyChanged("ConnectionStatus");
                if (mConnectionStatus == eConnectionStatus.Online || previousStatus == eConnectionStatus.Online)
                    OnComPropertyChanged("Online");
            }
			if (mDataSetup.Document != null)
			{
				mDataSetup.Document.CommandStack.Enabled = true;
			}
		}

		
		private SmartList<PartialDataSetup> mPartialSetups = new SmartList<PartialDataSetup>();
		[XmlArray]
		[XmlReference]
		public SmartList<PartialDataSetup> PartialSetups
		{
			get { return mPartialSetups; }
		}

		[XmlIgnore]
		public Project Project
		{
			get { return Parent as Project; }
		}

		#endregion

		#region Methods

		public override bool CanCopy
		{
			get
			{
				return true;
			}
		}

		protected override void OnDelete()
		{
			// The device removes itself from its parent project's list before the base delete
			// runs. The parent is expected to be a Project.
			Project.DeviceInstances.Remove(this);
			base.OnDelete();
		}

		public override bool CanPaste(Type pasteType)
		{
			if (pasteType == typeof(PartialDataSetup))
			{
				return true;
			}

			if (pasteType == typeof(FullDataSetup))
			{
				return true;
			}

			return false;
		}

		public override bool Paste(object pasteChild)
		{
			if (pasteChild is PartialDataSetup)
			{
				// A partial setup that is already in the list is not added twice, and the call
				// still reports success.
				if (!this.PartialSetups.Contains(pasteChild as PartialDataSetup))
				{
					this.PartialSetups.Add(pasteChild as PartialDataSetup);
				}
				return true;
			}

			if (pasteChild is FullDataSetup)
			{
				// Goes through the DataSetup setter, so it gets the command frame, the
				// re-parenting and the status refresh.
				DataSetup = pasteChild as FullDataSetup;
				return true;
			}

			return false;
		}

		
		protected override void OnCreate()
		{
			base.OnCreate ();
			// A new device gets a fresh setup named with the PC variant. A setup that is already
			// assigned is created along with the device instead.
			if (mDataSetup == null)
			{
                this.DataSetup = new FullDataSetup();
				this.DataSetup.Name = App.Properties.Resources.strDataSetupPC;
			}
			else
			{
				mDataSetup.Create();
			}
		}

		protected override void OnDestroy()
		{
			// The data setup is destroyed before the base destroy.
			if (mDataSetup != null)
			{
				mDataSetup.Destroy();
			}

			base.OnDestroy ();
		}

		#endregion

		#region A2L Information

		public A2LFile A2LFile
		{
			get 
			{
				// Without firmware there is no A2L data, and A2LModule then returns null as well.
				if (this.Firmware == null)
				{
					return null;
				}

				return this.Firmware.A2LFile;
			}
		}

		public A2LModule A2LModule
		{
			get
			{
				A2LFile a2lFile = this.A2LFile;
				if ((a2lFile == null) ||
					(a2lFile.Project == null))
				{
					return null;
				}

				// Returns the module that Find<A2LModule> locates in the A2L project.
				return a2lFile.Project.Find<A2LModule>();
			}
		}

		#endregion

		#region Interfaces

        MAT.COM.IFullDataSetup MAT.COM.IDeviceInstance.DataSetup { [DebuggerStepperBoundary] get { return this.DataSetup; } }
        MAT.COM.IDeviceClass MAT.COM.IDeviceInstance.DeviceClass { [DebuggerStepperBoundary] get { return this.DeviceClass; } }
        MAT.COM.IFirmware MAT.COM.IDeviceInstance.Firmware { [DebuggerStepperBoundary] get { return this.Firmware; } }

        /// <summary>
        /// COM clients get an array built at call time, not the live list.
        /// </summary>
        object MAT.COM.IDeviceInstance.PartialSetups { [DebuggerStepperBoundary] get { return this.PartialSetups.ToArray(); } }

        object MAT.COM.IDeviceInstance.Labels
        {
            [DebuggerStepperBoundary]
            get
            {
                // With a provider attached, labels come from its data elements. Without one, they
                // come from the full data setup's items.
                if (this.DataProvider == null)
                {
                    return this.DataSetup.Items.ToArray();
                }
                else
                {
                    return this.DataProvider.DataElements.ToArray();
                }
            }
        }

        [DebuggerStepperBoundary]
        MAT.COM.ILabel MAT.COM.IDeviceInstance.GetLabel(string name)
        {
            if (this.DataProvider == null)
            {
                return this.DataSetup.Find(name) as MAT.COM.ILabel;
            }
            else
            {
                return this.DataProvider.DataElements[name] as MAT.COM.ILabel;
            }
        }

        MAT.Data.eConnectionStatus MAT.COM.IDeviceInstance.ConnectionStatus
        {
            [DebuggerStepperBoundary]
            get 
            {
                // Read from the provider on every call, not from the cached mConnectionStatus.
                if (this.DataProvider == null)
                    return eConnectionStatus.Offline;
                else
                    return this.DataProvider.ConnectionStatus;
            }
        }

        [XmlIgnore]
        bool MAT.COM.IDeviceInstance.Online
        {
            [DebuggerStepperBoundary]
            get
            {
                if (this.DataProvider == null)
                    return false;
                else
                    return this.DataProvider.Online;
            }
            [DebuggerStepperBoundary]
            set
            {
                // The work is passed to MATPlugin.CallSync. The provider is checked inside the
                // callback, so setting this with no provider attached does nothing.
                MATPlugin.CallSync(new SendOrPostCallback((object state) =>
                {
                    if (this.DataProvider != null)
                    {
                        this.DataProvider.Online = value;
                    }
                }));
            }
        }

        string MAT.COM.IDeviceInstance.RecordingToUrl
        {
            get
            {
                MAT.Data.IRecordingProvider provider = this.DataProvider as MAT.Data.IRecordingProvider;

                // Returns an empty string when the provider is not an IRecordingProvider or has no
                // recorder.
                if ((provider == null) || (provider.Recorder == null))
                    return string.Empty;
                else
                {
                    return provider.Recorder.URL;
                }
            }
        }

        #endregion

        #region Event Servicing

        /// <summary>
        /// The delegate to convey what device property changed.
        /// </summary>
        /// <param name="sender">The device whose property changed.</param>
        /// <param name="propertyName">The name of the property that changed.</param>
        private delegate void PropertyChangedEventHandler(MAT.COM.IDeviceInstance sender, string propertyName);

        /// <summary>
        /// Private, so COM clients are notified only through OnComPropertyChanged.
        /// </summary>
        private event PropertyChangedEventHandler PropertyChanged;

        protected override void OnPropertyChanged(string name, object value)
        {
            base.OnPropertyChanged(name, value);

            // Only these names are forwarded to COM. ConnectionStatus and Online are raised
            // directly by the status handler.
            switch (name)
            {
                case "Name":
                case "DataSetup":
                case "DeviceClass":
                case "Firmware":
                case "FirmwareIdent":
                case "SerialNo":
                    this.OnComPropertyChanged(name);
                    break;
                default:
                    break;
            }
        }

        internal void OnComPropertyChanged(string propertyName)
        {
            // The handler is copied to a local first, so a client that unsubscribes between the
            // null check and the call does not cause a null dereference.
            PropertyChangedEventHandler eventHandler = this.PropertyChanged;
            if (eventHandler != null)
                eventHandler(this, propertyName);
        }

        #endregion
    }
}
