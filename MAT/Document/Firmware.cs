/*
 * Represents one firmware under a device class: it loads the firmware's A2L description, and it
 * owns the full data setups, partial data setups and user-defined labels built on that
 * description. Loading starts on creation with a name, on an accepted rename, or when A2LFile or
 * DefaultDataSetup is read before a file is present. ReadA2LFile registers a language resource
 * manager, starts an asynchronous A2LLoader and polls until loading ends or the module element
 * exists. ReadA2LFileCallback then installs the file, attaches label elements and imports the
 * default setups from the firmware package. A2LFileLoaded counts the callback thread as loaded so
 * the callback can use A2LFile without re-entering the load.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;
using Common;
using Common.A2L;
using Common.Framework.Document;
using Common.Framework.ImportExport;
using Common.Framework.Localisation;

namespace MAT.Document
{
	[LocalizedObject("App.MAT.Project.Properties.DocumentItems", typeof(Firmware))]
	[ComDefaultInterface(typeof(MAT.COM.IFirmware))]
	[ComVisible(true)]
	[Guid("7551ADAB-11FB-4814-9180-C7B94A9581CB")]
	[ClassInterface(ClassInterfaceType.None)]
	public class Firmware : DocumentBase, MAT.COM.IFirmware
	{
		#region Data

		private string mDeviceClassName;
		private MemoryPage[] mFirmwareCodePages;
		private A2LFile mA2LFile;
		private FirmwareLanguageResourceManager mResourceManager;
		private A2LLoader mA2LLoader;
		private FirmwareInformation mFirmwareInfo;
		/// <summary>
		/// Holds the thread running ReadA2LFileCallback while the callback runs, and is null
		/// otherwise; A2LFileLoaded compares against it.
		/// </summary>
		private Thread mReadA2LFileThread;
		private SmartList<FullDataSetup> mDataSetups = new SmartList<FullDataSetup>();
		private SmartList<PartialDataSetup> mPartialSetups = new SmartList<PartialDataSetup>();
		private SmartList<UserDefinedLabel> mUserDefinedLabels = new SmartList<UserDefinedLabel>();

		#endregion Data

		#region Construction

		public Firmware()
		{
			// Full setups use the default register mode, while partial setups and labels use
			// NoParent; Dispose must unregister each list with the same mode.
			RegisterList(mDataSetups);
			RegisterList(mPartialSetups, eSmartListRegisterMode.NoParent);
			RegisterList(mUserDefinedLabels, eSmartListRegisterMode.NoParent);
		}

		protected override void OnDestroy()
		{
			if (mResourceManager != null)
			{
				// The manager is removed from LocalizedStore by its alias before it is disposed,
				// so localisation lookups stop reaching a disposed object.
				LocalizedStore.RemoveResourceManager(mResourceManager.Alias);
				mResourceManager.Dispose();
				mResourceManager = null;
			}
			base.OnDestroy();
		}

		protected override void Dispose(bool bDisposing)
		{
			if (!Disposed)
			{
				UnregisterList(mDataSetups);
				UnregisterList(mPartialSetups, eSmartListRegisterMode.NoParent);
				UnregisterList(mUserDefinedLabels, eSmartListRegisterMode.NoParent);
				// Assigning through the property disposes the current FirmwareInformation.
				FirmwareInformation = null;
			}
			base.Dispose(bDisposing);
		}

		#endregion Construction

		#region Methods

		/// <summary>
		/// The concrete type comes from the DeviceInstanceClassName in the mega module IF_DATA, and
		/// falls back to "DeviceInstance"; it needs a public parameterless constructor, otherwise
		/// the result is null. Reading A2LFile here can start or wait for the A2L load. dataSetup
		/// must not be null because it is cloned, so the instance edits its own copy; the new
		/// instance is added to the project's DeviceInstances.
		/// </summary>
		public DeviceInstance CreateDeviceInstance(string name, FullDataSetup dataSetup)
		{
			A2LMegaModuleIfData ifData = A2LFile.Project.Module.Find<A2LMegaModuleIfData>();
			Type instanceType = TypeHelper.GetType(ifData != null ? ifData.DeviceInstanceClassName : "DeviceInstance");
			ConstructorInfo constructor = instanceType.GetConstructor(new Type[0]);
			if (constructor == null)
			{
				return null;
			}

			DeviceInstance instance = constructor.Invoke(null) as DeviceInstance;
			if (instance != null)
			{
				instance.Name = name;
				instance.Firmware = this;
				instance.DeviceClass = DeviceClass;
				instance.DataSetup = dataSetup.Clone() as FullDataSetup;
				instance.DeviceClass.Project.DeviceInstances.Add(instance);
			}
			return instance;
		}

		/// <summary>
		/// Returns true if any Connection entry in the mega module IF_DATA accepts the connection,
		/// or if the module has ASAP1B_CCP IF_DATA and the connection is a CAN bus connection.
		/// </summary>
		public bool IsConnectionSupported(MAT.Comm.IConnection connection)
		{
			// null while the A2L file still loads (e.g. a unit found as the document opens)
			A2LFile a2lFile = A2LFile;
			if (a2lFile == null || a2lFile.Project == null)
			{
				return false;
			}

			A2LMegaModuleIfData ifData = A2LFile.Project.Module.Find<A2LMegaModuleIfData>();
			if (ifData != null)
			{
				foreach (A2LMegaModuleIfData.Connection supportedConnection in ifData.FindAll<A2LMegaModuleIfData.Connection>())
				{
					if (supportedConnection.IsConnectionSupported(connection))
					{
						return true;
					}
				}
			}

			A2LModuleIfDataAsap1BCCP ccpIfData = A2LFile.Project.Module.Find<A2LModuleIfDataAsap1BCCP>();
			if (ccpIfData != null && connection is MAT.Comm.ICANBusConnection)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Clearing mA2LFile makes A2LFileLoaded false so ReadA2LFile loads again; a new
		/// FirmwareInformation and resource manager are created. While a previous load is still
		/// running it only waits for that load.
		/// </summary>
		public void Reload()
		{
			mA2LFile = null;
			ReadA2LFile();
		}

		/// <summary>
		/// Returns the first code page whose IsValidAddress accepts the whole range
		/// address..address+size, or null.
		/// </summary>
		public MemoryPage GetFirmwareCodePage(int address, int size)
		{
			if (FirmwareCodePages != null)
			{
				foreach (MemoryPage page in FirmwareCodePages)
				{
					if (page.IsValidAddress(address, size))
					{
						return page;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Runs only when the parent is a device class. It deletes each device instance in the
		/// project that was built from this firmware, iterating a ToArray copy because Delete
		/// changes the list, and then leaves the device class's firmware list.
		/// </summary>
		protected override void OnDelete()
		{
			if (DeviceClass != null)
			{
				foreach (DeviceInstance instance in Project.DeviceInstances.ToArray())
				{
					if (instance.Firmware == this)
					{
						instance.Delete();
					}
				}
				DeviceClass.FirmwareList.Remove(this);
			}
			base.OnDelete();
		}

		public override bool CanPaste(Type pasteType)
		{
			return pasteType == typeof(FullDataSetup) || pasteType == typeof(PartialDataSetup);
		}

		/// <summary>
		/// The pasted setup is renamed in place until its name is unique. Example: pasting "Setup"
		/// beside an existing "Setup" gives "Setup (1)"; if that also exists, the next pass cuts
		/// the name from the character before '(' back to "Setup" and tries "Setup (2)".
		/// </summary>
		public override bool Paste(object pasteChild)
		{
			if (pasteChild is FullDataSetup)
			{
				FullDataSetup fullDataSetup = pasteChild as FullDataSetup;
				int index = 1;
				while (FullSetups.Find(f => f.Name == fullDataSetup.Name) != null)
				{
					if (fullDataSetup.Name.Contains("(") && fullDataSetup.Name.Contains(")") && fullDataSetup.Name.IndexOf('(') > 0)
					{
						fullDataSetup.Name = fullDataSetup.Name.Remove(fullDataSetup.Name.IndexOf('(') - 1);
					}
					fullDataSetup.Name = string.Format("{0} ({1})", fullDataSetup.Name, index.ToString());
					index++;
				}
				FullSetups.Add(fullDataSetup);
				return true;
			}

			if (pasteChild is PartialDataSetup)
			{
				PartialDataSetup partialSetup = pasteChild as PartialDataSetup;
				int index = 1;
				while (PartialSetups.Find(p => p.Name == partialSetup.Name) != null)
				{
					if (partialSetup.Name.Contains("(") && partialSetup.Name.Contains(")") && partialSetup.Name.IndexOf('(') > 0)
					{
						partialSetup.Name = partialSetup.Name.Remove(partialSetup.Name.IndexOf('(') - 1);
					}
					partialSetup.Name = string.Format("{0} ({1})", partialSetup.Name, index.ToString());
					index++;
				}
				PartialSetups.Add(pasteChild as PartialDataSetup);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns at once if the item is not created yet or the file is already loaded. If a
		/// loader is running, it waits on it and pumps messages with Application.DoEvents until the
		/// callback clears mA2LLoader.
		/// </summary>
		private void ReadA2LFile()
		{
			if (!Created)
			{
				return;
			}
			if (A2LFileLoaded)
			{
				return;
			}
			if (mA2LLoader != null)
			{
				mA2LLoader.WaitLoad();
				while (!A2LFileLoaded)
				{
					Application.DoEvents();
				}
				return;
			}

			try
			{
				FirmwareInformation = MAT.FirmwareInformation.CreateInstance(this);
				mResourceManager = new FirmwareLanguageResourceManager(FirmwareInformation);
				// An existing manager with the same alias is removed before the new one is added.
				LocalizedStore.RemoveResourceManager(mResourceManager.Alias);
				LocalizedStore.AddResourceManager(mResourceManager.Alias, mResourceManager);

				Stream stream = FirmwareInformation.OpenA2LStream();
				mA2LLoader = new A2LLoader();
				// A local copy is used because the callback sets mA2LLoader to null while this
				// method may still be polling.
				A2LLoader loader = mA2LLoader;
				if (loader.LoadAsync(stream, new A2LLoader.LoadCompletedCallback(ReadA2LFileCallback)))
				{
					// Polls WaitLoad(100) until it returns non-null or the partly parsed project
					// already contains an A2LModule. The method can therefore return while parsing
					// continues in the background.
					while (loader.WaitLoad(100) == null)
					{
						A2LProject project = loader.A2LFile.Project;
						if (project != null && project.Find<A2LModule>() != null)
						{
							break;
						}
					}
				}
				else
				{
					mA2LLoader = null;
					FirmwareInformation = null;
				}
			}
			catch
			{
				// Any failure while opening or starting the load is swallowed and handled like a
				// refused LoadAsync.
				mA2LLoader = null;
				FirmwareInformation = null;
			}
			finally
			{
				// If no load is running and no file was installed, an empty A2LFile is set.
				// A2LFileLoaded then becomes true and later reads do not retry the load.
				if (mA2LLoader == null && mA2LFile == null)
				{
					mA2LFile = new A2LFile();
					OnPropertyChanged("A2LFile", A2LFile);
				}
			}
		}

		/// <summary>
		/// A null result is replaced by an empty A2LFile. Labels are attached to the module again
		/// because this is a fresh element tree.
		/// </summary>
		private void ReadA2LFileCallback(A2LFile a2lFile)
		{
			mReadA2LFileThread = Thread.CurrentThread;
			mA2LFile = a2lFile;
			if (mA2LFile == null)
			{
				mA2LFile = new A2LFile();
			}

			A2LModule module = mA2LFile.Project == null ? null : mA2LFile.Project.Module;
			foreach (UserDefinedLabel label in mUserDefinedLabels)
			{
				label.InitializeA2LElement();
				if (label.A2LElement != null && module != null)
				{
					module.Children.Add(label.A2LElement);
				}
			}

			bool defaultSetupFound = false;
			if (FirmwareInformation != null)
			{
				// Every package file ending in the data setup file extension is imported as a
				// default setup named after the file. If none imports, an empty "Default Setup" is
				// created; both happen only when FirmwareInformation exists.
				foreach (string fileName in FirmwareInformation.GetFiles(string.Format("\\{0}$", FullDataSetup.FileExtension)))
				{
					Stream stream = FirmwareInformation.OpenStream(fileName);
					FullDataSetup dataSetup = Importer.FromStream(this, stream) as FullDataSetup;
					if (dataSetup != null)
					{
						// With the command stack disabled, these additions are not recorded on the
						// document's command stack.
						Document.CommandStack.Enabled = false;
						mDataSetups.Add(dataSetup);
						dataSetup.Name = Path.GetFileNameWithoutExtension(fileName);
						dataSetup.mIsDefault = true;
						Document.CommandStack.Enabled = true;
						defaultSetupFound = true;
					}
					stream.Close();
				}

				if (!defaultSetupFound)
				{
					Document.CommandStack.Enabled = false;
					FullDataSetup defaultSetup = new FullDataSetup();
					defaultSetup.Name = "Default Setup";
					defaultSetup.mIsDefault = true;
					mDataSetups.Add(defaultSetup);
					Document.CommandStack.Enabled = true;
				}
			}

			// Clearing the loader makes A2LFileLoaded true on every thread, which ends the
			// DoEvents wait in ReadA2LFile.
			mA2LLoader = null;
			mReadA2LFileThread = null;
			OnPropertyChanged("A2LFile", mA2LFile);
		}

		protected override void OnCreate()
		{
			if (Name != null)
			{
				ReadA2LFile();
			}
			base.OnCreate();
		}

		/// <summary>
		/// Keeps the module's children in step with the label list once a file exists. Before that,
		/// ReadA2LFileCallback attaches the label elements.
		/// </summary>
		protected override bool OnAddItem(ISmartList list, SmartListEventArgs e)
		{
			if (list == mUserDefinedLabels && mA2LFile != null)
			{
				A2LModule module = A2LFile.Project == null ? null : A2LFile.Project.Module;
				UserDefinedLabel label = e.Item as UserDefinedLabel;
				switch (e.Action)
				{
					case SmartListAction.Add:
						label.InitializeA2LElement();
						if (label.A2LElement != null && module != null)
						{
							module.Children.Add(label.A2LElement);
						}
						break;
					case SmartListAction.Remove:
						if (module != null)
						{
							module.Children.Remove(label.A2LElement);
						}
						break;
				}
			}
			return base.OnAddItem(list, e);
		}

		#endregion Methods

		#region Properties

		[XmlIgnore]
		public FirmwareInformation FirmwareInformation
		{
			[DebuggerNonUserCode]
			get
			{
				return mFirmwareInfo;
			}
			// Disposes the previous value before replacing it, so assigning null disposes the
			// current instance.
			private set
			{
				if (mFirmwareInfo != null)
				{
					mFirmwareInfo.Dispose();
				}
				mFirmwareInfo = value;
			}
		}

		[System.ComponentModel.ReadOnly(true)]
		[RuntimeProperty]
		public override string Name
		{
			get
			{
				return mName;
			}
			// Only the first assignment, or a value ending in " (previous)", is accepted; any
			// other rename is ignored. Each accepted value triggers ReadA2LFile.
			set
			{
				if (mName == null || value.EndsWith(" (previous)"))
				{
					base.Name = value;
					ReadA2LFile();
				}
			}
		}

		[ImportFromFile(typeof(FullDataSetup))]
		[XmlArray]
		public SmartList<FullDataSetup> FullSetups
		{
			get
			{
				return mDataSetups;
			}
		}

		[XmlArray]
		[ImportFromFile(typeof(PartialDataSetup))]
		public SmartList<PartialDataSetup> PartialSetups
		{
			get
			{
				return mPartialSetups;
			}
		}

		[XmlArray]
		public SmartList<UserDefinedLabel> UserDefinedLabels
		{
			get
			{
				return mUserDefinedLabels;
			}
		}

		[XmlIgnore]
		public FullDataSetup DefaultDataSetup
		{
			// Forces the A2L load first, because the default setups are created by the load
			// callback. Returns the first setup marked IsDefault, or null.
			get
			{
				if (!A2LFileLoaded)
				{
					ReadA2LFile();
				}
				return mDataSetups.Find(dataSetup => dataSetup.IsDefault);
			}
		}

		[XmlIgnore]
		public DeviceClass DeviceClass
		{
			get
			{
				return Parent as DeviceClass;
			}
		}

		[XmlAttribute("DeviceClass")]
		public string DeviceClassName
		{
			// When attached to a device class, the cached name is refreshed from it; when
			// detached, the value read from the XML attribute is returned.
			get
			{
				if (DeviceClass != null)
				{
					mDeviceClassName = DeviceClass.Name;
				}
				return mDeviceClassName;
			}
			set
			{
				mDeviceClassName = value;
			}
		}

		public MemoryPage[] FirmwareCodePages
		{
			get
			{
				// Loaded once, preferring an .H86 file over a .hex file. A missing file or any
				// failure caches an empty array, so there is no retry. The value stays null while
				// FirmwareInformation is null.
				if (mFirmwareCodePages == null && FirmwareInformation != null)
				{
					Stream stream = null;
					try
					{
						string fileName = FirmwareInformation.GetFileByExtension(".H86");
						if (string.IsNullOrEmpty(fileName))
						{
							fileName = FirmwareInformation.GetFileByExtension(".hex");
						}
						if (!string.IsNullOrEmpty(fileName))
						{
							using (new DiagnosticLog(string.Format("Loading H86-File '{0}'", fileName)))
							{
								stream = FirmwareInformation.OpenStream(fileName);
								mFirmwareCodePages = H86File.Load(stream, A2LFile.Project.Module);
							}
						}
					}
					catch
					{
						mFirmwareCodePages = null;
					}
					finally
					{
						if (mFirmwareCodePages == null)
						{
							mFirmwareCodePages = new MemoryPage[0];
						}
						if (stream != null)
						{
							stream.Dispose();
						}
					}
				}
				return mFirmwareCodePages;
			}
		}

		[XmlIgnore]
		public Project Project
		{
			get
			{
				return GetParent(typeof(Project)) as Project;
			}
		}

		[XmlIgnore]
		public bool A2LFileLoaded
		{
			get
			{
				// Example: during ReadA2LFileCallback mA2LLoader is still set, so other threads
				// see false, while the callback thread sees true and can read A2LFile.
				return mA2LFile != null && (mA2LLoader == null || mReadA2LFileThread == Thread.CurrentThread);
			}
		}

		[XmlIgnore]
		public A2LFile A2LFile
		{
			get
			{
				if (!A2LFileLoaded)
				{
					ReadA2LFile();
				}
				return mA2LFile;
			}
		}

		[XmlIgnore]
		public FirmwareLanguageResourceManager ResourceManager
		{
			get
			{
				return mResourceManager;
			}
		}

		[XmlIgnore]
		internal virtual string[] InternalDataSetupLabels
		{
			// Names of characteristics that AddDataSetupItem leaves out of full setups; null here
			// means none are excluded.
			get
			{
				return null;
			}
		}

		public override bool CanCopy
		{
			get
			{
				return false;
			}
		}

		#endregion Properties

		#region COM

		[DebuggerNonUserCode]
		MAT.COM.IDeviceClass MAT.COM.IFirmware.DeviceClass
		{
			get
			{
				return DeviceClass;
			}
		}

		[DebuggerNonUserCode]
		MAT.COM.IFullDataSetup MAT.COM.IFirmware.DefaultDataSetup
		{
			get
			{
				return DefaultDataSetup;
			}
		}

		[DebuggerNonUserCode]
		object MAT.COM.IFirmware.FullSetups
		{
			get
			{
				return FullSetups.ToArray();
			}
		}

		[DebuggerNonUserCode]
		object MAT.COM.IFirmware.PartialSetups
		{
			get
			{
				return PartialSetups.ToArray();
			}
		}

		#endregion COM
	}
}
