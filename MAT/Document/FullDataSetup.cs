/*
 * Holds a data setup covering the characteristics of a firmware's A2L module and fills it lazily.
 * The first read of Items or Find after XML reading or a parent change runs Initialize. Initialize
 * adds items for supported characteristics, takes initial values from the firmware code pages,
 * merges the default setup into non-default setups and drops items that have lost their
 * characteristic and label. After that it follows the firmware's user-defined label list so that
 * label changes add or remove matching items. Default setups and setups owned by a device instance
 * cannot be deleted and show a read-only Name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml;
using Common;
using Common.A2L;
using Common.Framework.Document;
using Common.Framework.ImportExport;
using Common.Framework.Localisation;
using Common.Framework.Serialisation;

namespace MAT.Document
{
	[ExportToFile(typeof(FullDataSetup), "MAT.FileType_DataSetup", "*.matcex")]
	[ComDefaultInterface(typeof(MAT.COM.IFullDataSetup))]
	[LocalizedObject("App.MAT.Project.Properties.DocumentItems", typeof(FullDataSetup))]
	[ComVisible(true)]
	[Guid("5AA275CE-45C9-4A26-8419-BBE6EE521955")]
	[ClassInterface(ClassInterfaceType.None)]
	public class FullDataSetup : DataSetup, IFullDataSetup, IDataSetup, MAT.COM.IDataSetup, MAT.COM.IFullDataSetup
	{
		#region Data

		/// <summary>
		/// Arms Initialize; it is set after XML reading and after a parent change, and cleared when
		/// Initialize starts its work.
		/// </summary>
		private bool mMergeWithDefaultSetup;
		internal bool mIsDefault;
		/// <summary>
		/// The firmware whose label list events this setup subscribes to, set only through
		/// SetFirmware.
		/// </summary>
		private Firmware mFirmware;
		/// <summary>
		/// Shared by all instances: the property collection with a read-only Name, and the base
		/// collection it was built from.
		/// </summary>
		private static PropertyDescriptorCollection mPropertyCollection;
		private static PropertyDescriptorCollection mPropertyCollectionBase;

		#endregion Data

		#region Construction

		public FullDataSetup()
		{
		}

		protected override void Dispose(bool bDisposing)
		{
			// Unsubscribes from the firmware's label events so the firmware's lists stop
			// referencing this setup.
			SetFirmware(null);
			base.Dispose(bDisposing);
		}

		#endregion Construction

		#region Properties

		public static string FileExtension
		{
			get
			{
				return ExportToFileAttribute.Get(typeof(FullDataSetup)).FileExtension;
			}
		}

		public bool IsDefault
		{
			get
			{
				return mIsDefault;
			}
		}

		public override SmartList<IDataSetupItem> Items
		{
			get
			{
				Initialize();
				return mItems;
			}
		}

		public override bool CanCopy
		{
			get
			{
				return true;
			}
		}

		#endregion Properties

		#region Methods

		/// <summary>
		/// The flag is off during reading so items being deserialized are not merged; setting it
		/// afterwards makes the next access merge with the current A2L.
		/// </summary>
		protected override void OnXmlRead(XmlReader reader)
		{
			mMergeWithDefaultSetup = false;
			base.OnXmlRead(reader);
			mMergeWithDefaultSetup = true;
		}

		/// <summary>
		/// For the object as a whole (null property), this returns true when a default setup is
		/// written to a stream whose name has the document's extension. Default setups are then
		/// left out of the document, and Firmware rebuilds them from the package.
		/// </summary>
		protected virtual bool XmlDynamicIgnore(PropertyInfo propertyInfo)
		{
			if (propertyInfo == null)
			{
				string fileName = string.Empty;
				Stream stream = AppXmlWriter.CurrentStream;
				if (stream is ZipWriterStream)
				{
					fileName = (stream as ZipWriterStream).Name;
				}
				else if (stream is FileStream)
				{
					fileName = (stream as FileStream).Name;
				}
				else if (stream is NamedMemoryStream)
				{
					fileName = (stream as NamedMemoryStream).Name;
				}
				return !string.IsNullOrEmpty(fileName) && Path.GetExtension(fileName) == Document.FileExtension && IsDefault;
			}
			return false;
		}

		/// <summary>
		/// Detaches from the old firmware first, so setting the same firmware again does not
		/// subscribe twice.
		/// </summary>
		private void SetFirmware(Firmware value)
		{
			if (mFirmware != null)
			{
				mFirmware.UserDefinedLabels.ItemAdded -= UserDefinedLabels_ItemAddedRemoved;
				mFirmware.UserDefinedLabels.ItemRemoved -= UserDefinedLabels_ItemAddedRemoved;
			}
			mFirmware = value;
			if (mFirmware != null)
			{
				mFirmware.UserDefinedLabels.ItemAdded += UserDefinedLabels_ItemAddedRemoved;
				mFirmware.UserDefinedLabels.ItemRemoved += UserDefinedLabels_ItemAddedRemoved;
			}
		}

		protected override object Clone(DataSetup clone, bool bAll)
		{
			base.Clone(clone, bAll);
			// The default flag is copied only for a full clone.
			if (bAll)
			{
				(clone as FullDataSetup).mIsDefault = mIsDefault;
			}
			return clone;
		}

		public override IDataSetupItem Find(string name)
		{
			Initialize();
			return base.Find(name);
		}

		protected override void OnParentChanged(ParentChangeEventArgs e)
		{
			base.OnParentChanged(e);
			mMergeWithDefaultSetup = true;
		}

		/// <summary>
		/// Refuses deletion for setups owned by a device instance and for default setups.
		/// </summary>
		protected override void OnCanDelete(Common.CancelEventArgs e)
		{
			if (Parent is DeviceInstance)
			{
				e.Cancel = true;
				return;
			}
			if (mIsDefault)
			{
				e.Cancel = true;
				return;
			}
			base.OnCanDelete(e);
		}

		protected override void OnDelete()
		{
			if (this.Firmware != null)
			{
				this.Firmware.FullSetups.Remove(this);
			}
			Clone();
			base.OnDelete();
		}

		/// <summary>
		/// The command stack stays disabled until the finally block, even on an early return.
		/// Initialize works only once per arming, not during XML reading, and only with a firmware.
		/// Reading firmware.A2LFile can trigger the A2L load.
		/// </summary>
		private void Initialize()
		{
			if (Document != null)
			{
				Document.CommandStack.Enabled = false;
			}
			try
			{
				Firmware firmware = this.Firmware;
				if (!mMergeWithDefaultSetup || firmware == null || AppXmlReader.CurrentReader != null)
				{
					return;
				}
				mMergeWithDefaultSetup = false;

				bool itemsChanged = false;
				// Items added to an empty setup do not count as changes, so a new setup shows no
				// message box.
				bool newSetup = mItems.Count == 0;
				if (firmware.A2LFile != null && firmware.A2LFile.Project != null)
				{
					A2LModule module = firmware.A2LFile.Project.Module;
					foreach (A2LElement element in module.Children)
					{
						if (element is A2LCharacteristic)
						{
							bool itemAdded;
							AddDataSetupItem(element as A2LCharacteristic, null, out itemAdded);
							if (itemAdded && !newSetup)
							{
								itemsChanged = true;
							}
						}
					}
				}

				if (firmware.FirmwareCodePages != null && firmware.FirmwareCodePages.Length > 0)
				{
					foreach (IDataSetupItem item in mItems)
					{
						if (item.A2LCharacteristic != null)
						{
							foreach (MemoryPage page in firmware.FirmwareCodePages)
							{
								if (page.IsValidAddress(item.A2LCharacteristic.Address))
								{
									// The value is read at its offset in the page. Example:
									// address 0x8010 in a page at 0x8000 reads from offset 0x10.
									item.AssignFrom(page.Data, item.A2LCharacteristic.Address - page.DeviceAddress);
									break;
								}
							}
						}
					}
				}

				if (!IsDefault && firmware.DefaultDataSetup != null)
				{
					Merge(firmware.DefaultDataSetup);
				}

				// Items are removed only after the load has finished, so a partly loaded file does
				// not strip valid items.
				if (firmware.A2LFileLoaded && firmware.A2LFile != null && firmware.A2LFile.Project != null)
				{
					foreach (IDataSetupItem item in mItems.ToArray())
					{
						if (item.A2LCharacteristic == null && item.UserDefinedLabel == null)
						{
							LogEntry.Create(LogEntry.eLogKind.Warning, 1,
								string.Format("{0} ({1} / {2})", Name, firmware.DeviceClassName, firmware.Name),
								string.Format(App.Properties.Resources.strDataSetupItemRemoved, item.Name));
							mItems.Remove(item);
							itemsChanged = true;
						}
					}
				}

				SetFirmware(firmware);

				if (itemsChanged)
				{
					MessageBox.Show(App.Properties.Resources.msgDataSetupItemsAddedRemoved,
						string.Format("{0} / {1}", firmware.DeviceClassName, firmware.Name),
						MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				}
			}
			finally
			{
				if (Document != null)
				{
					Document.CommandStack.Enabled = true;
				}
			}
		}

		/// <summary>
		/// Find does not recurse into Initialize because the merge flag is already cleared. An
		/// existing item only gets its label link refreshed.
		/// </summary>
		private void AddDataSetupItem(A2LCharacteristic characteristic, UserDefinedLabel userLabel, out bool a2lItemAdded)
		{
			IDataSetupItem existingItem = Find(characteristic.Name);
			DataSetupItem item = existingItem as DataSetupItem;
			a2lItemAdded = false;

			if (this.Firmware.InternalDataSetupLabels != null &&
				Array.Find(this.Firmware.InternalDataSetupLabels, name => name == characteristic.Name) != null)
			{
				return;
			}

			if (userLabel == null)
			{
				userLabel = this.Firmware.UserDefinedLabels.Find(label => label.Name == characteristic.Name);
			}

			if (existingItem != null && item != null)
			{
				item.UserDefinedLabel = userLabel;
				return;
			}

			A2LFncValues fncValues = characteristic.RecordLayout.FncValues;
			// Supported layouts have FNC_VALUES at position 1, column or row direction and direct
			// addressing. Value, Ascii and ValBlk characteristics then map to double, ASCII and
			// array items; any other combination adds nothing.
			bool supportedLayout = fncValues.Position == 1 &&
				(fncValues.IndexMode == eA2LIndexMode.ColumnDir || fncValues.IndexMode == eA2LIndexMode.RowDir) &&
				fncValues.AddrType == eA2LAddrType.Direct;

			switch (characteristic.Type)
			{
				case eA2LCharacteristicKind.Value:
					if (supportedLayout)
					{
						item = new DataSetupItemDouble();
					}
					break;
				case eA2LCharacteristicKind.Ascii:
					if (supportedLayout)
					{
						item = new DataSetupItemAscii();
					}
					break;
				case eA2LCharacteristicKind.ValBlk:
					if (supportedLayout)
					{
						item = new DataSetupItemArray();
					}
					break;
			}

			if (item != null)
			{
				item.Name = characteristic.Name;
				item.UserDefinedLabel = userLabel;
				mItems.Add(item);
				// Only items not backed by a user label count as A2L additions and are logged.
				if (userLabel == null)
				{
					a2lItemAdded = true;
					LogEntry.Create(LogEntry.eLogKind.Warning, 1,
						string.Format("{0} ({1} / {2})", Name, this.Firmware.DeviceClassName, this.Firmware.Name),
						string.Format(App.Properties.Resources.strDataSetupItemAdded, item.Name));
				}
			}
		}

		/// <summary>
		/// Ignores labels whose element is not a characteristic. On Remove, the cast to object
		/// compares items with the label by reference.
		/// </summary>
		private void UserDefinedLabels_ItemAddedRemoved(object sender, SmartListEventArgs e)
		{
			UserDefinedLabel userLabel = e.Item as UserDefinedLabel;
			if (!(userLabel.A2LElement is A2LCharacteristic))
			{
				return;
			}

			switch (e.Action)
			{
				case SmartListAction.Add:
					bool itemAdded;
					AddDataSetupItem(userLabel.A2LElement as A2LCharacteristic, userLabel, out itemAdded);
					break;
				case SmartListAction.Remove:
					IDataSetupItem item = mItems.Find(o => o.UserDefinedLabel == (object)userLabel);
					if (item != null)
					{
						mItems.Remove(item);
					}
					break;
			}
		}

		/// <summary>
		/// Makes this setup match the source's item set, and does nothing across different
		/// firmwares. Example: target {A,B} and source {B,C} leave B, remove A and add a clone of
		/// C. B's value comes from the source only when the source is default and B is
		/// ReadOnlyInternal.
		/// </summary>
		public void Merge(FullDataSetup sourceDataSetup)
		{
			if (this.Firmware != sourceDataSetup.Firmware)
			{
				return;
			}

			List<IDataSetupItem> itemsToAdd = new List<IDataSetupItem>(sourceDataSetup.Items);
			foreach (IDataSetupItem item in mItems.ToArray())
			{
				IDataSetupItem sourceItem = sourceDataSetup.Find(item.Name);
				if (sourceItem == null)
				{
					mItems.Remove(item);
				}
				else if (sourceItem.GetType() == item.GetType())
				{
					if (sourceDataSetup.IsDefault && item.ReadOnlyInternal)
					{
						item.AssignFrom(sourceItem);
					}
					itemsToAdd.Remove(sourceItem);
				}
				else
				{
					mItems.Remove(item);
				}
			}

			foreach (IDataSetupItem item in itemsToAdd)
			{
				mItems.Add(item.Clone() as IDataSetupItem);
			}
		}

		/// <summary>
		/// For device instance setups and default setups, Name is replaced by a read-only wrapper.
		/// The static cache is rebuilt whenever the base returns a different collection instance.
		/// </summary>
		protected override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
		{
			PropertyDescriptorCollection properties = base.GetProperties(attributes);
			if (Parent is DeviceInstance || IsDefault)
			{
				if (mPropertyCollection == null || mPropertyCollectionBase != properties)
				{
					mPropertyCollectionBase = properties;
					PropertyDescriptor nameProperty = properties["Name"];
					PropertyDescriptor[] descriptors = new PropertyDescriptor[properties.Count];
					properties.CopyTo(descriptors, 0);
					mPropertyCollection = new PropertyDescriptorCollection(descriptors);

					LocalizedObjectAttribute.PropertyDescriptorWrapper readOnlyName = new LocalizedObjectAttribute.PropertyDescriptorWrapper(nameProperty);
					readOnlyName.SetReadOnly(true);
					mPropertyCollection.Remove(nameProperty);
					mPropertyCollection.Add(readOnlyName);
				}
				return mPropertyCollection;
			}
			return properties;
		}

		#endregion Methods

		#region COM

		[DebuggerNonUserCode]
		object MAT.COM.IFullDataSetup.Items
		{
			get
			{
				return Items.ToArray();
			}
		}

		[DebuggerNonUserCode]
		MAT.COM.IFirmware MAT.COM.IFullDataSetup.Firmware
		{
			get
			{
				return this.Firmware;
			}
		}

		#endregion COM
	}
}
