/*
 * Exposes an array characteristic: Number equally sized elements starting at the A2L address,
 * mirrored in a memory page and held as physical values in a DataSetupItemArray. DataSetupChanged
 * binds or creates that item by name, then WriteToMemory quantises each value to raw and stores it
 * in the page. When the characteristic is writable and the provider is online, WriteToMemory also
 * sends the changed bytes to the device. ReadFromDevice uploads the block into the page, and
 * ReadFromMemory converts it back into the item. Each element can be recorded on its own through
 * MATRecordableArrayElement, which reads its slice of the page via IRawDataGetArray.
 */
using Common;
using Common.A2L;
using MAT.Document;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System;
using MAT.COM;
using System.Collections.Generic;

namespace MAT.Data
{
	[Guid("8D9F9CC4-8977-4A30-BC37-DC6E952C7123")]
	[ClassInterface(ClassInterfaceType.None)]
	[ComVisible(true)]
	[ComDefaultInterface(typeof(ILabelArray))]
	public class MATCharacteristicArray : MATCharacteristic, ILabelArray, IRecordable, IRawDataGetArray, IValueGetSetArray
	{
		private DataSetupItemArray mDataSetupItem = null;
		private MemoryPage mMemoryPage = null;
		private IRawDataGet[] mRecordableItems = null;

		internal MATCharacteristicArray(MATDataProvider dataProvider) : base(dataProvider)
		{
		}

		internal override A2LCharacteristic A2LCharacteristic
		{
			set
			{
				base.A2LCharacteristic = value;
				int Address = mA2LCharacteristic.Address;
				// The element byte size is the data type masked with SizeMask; for example, 2-byte
				// elements with Number 10 reserve a 20-byte page at the address.
				int Size = (int)(mA2LCharacteristic.RecordLayout.FncValues.DataType & eA2LDataType.SizeMask);
				mMemoryPage = mDataProvider.GetMemoryPage(Address , Size * mA2LCharacteristic.Number);
			}
		}

		#region IRecordable Members

		IRawDataGet[] IRecordable.RecordableItems
		{
			get
			{
				// Built lazily and cached; DataSetupChanged clears the cache so it is rebuilt for
				// the current Length and headers.
				if (mRecordableItems == null) {
					mRecordableItems = new IRawDataGet[this.Length];
					for (int i = 0 ; i < Length ; i++) {
						mRecordableItems[i] = new MATRecordableArrayElement(this, i);
					}
				}
				return mRecordableItems;
			}
		}

		#endregion IRecordable Members

		internal override void DataSetupChanged()
		{
			// is already datasetup item available ?
			IDataSetupItem dataSetupItemBase = mDataProvider.DataSetup.Items.Find("Name", Name);
			mDataSetupItem = dataSetupItemBase as DataSetupItemArray;
			mRecordableItems = null;
			if (mDataSetupItem == null) {
				// create a new one
				if (dataSetupItemBase != null) {
					mDataProvider.DataSetup.Items.Remove(dataSetupItemBase);
					dataSetupItemBase.Dispose();
				}
				mDataSetupItem = new DataSetupItemArray();
				mDataSetupItem.Name = Name;
				mDataProvider.DataSetup.Items.Add(mDataSetupItem);
			}
			// Pushes the bound values into the page, and to the device when online.
			WriteToMemory();
		}

		internal override IDataSetupItem DataSetupItem
		{
			get { return mDataSetupItem; }
		}

		public override int Size
		{
			get
			{
				return ((int)(mA2LCharacteristic.RecordLayout.FncValues.DataType & eA2LDataType.SizeMask)) * Length;
			}
		}

		public override Common.IFormatter Formatter
		{
			get
			{
				return mDataSetupItem.Formatter;
			}
		}

		public override Common.ePredefinedFormatter FormatterKind
		{
			get
			{
				return mDataSetupItem.FormatterKind;
			}
			set
			{
				mDataSetupItem.FormatterKind = value;
				OnPropertyChanged(new PropertyChangedEventArgs("Formatter"));
			}
		}

		internal override void WriteToMemory()
		{
			if (mDataSetupItem.Quantisation == null) {
				return;
			}
			// After the loop, valid means at least one element's raw value changed, and first
			// holds its index only if exactly one changed. The first change sets first to i; any
			// later change resets it to -1.
			int first = -1;
			bool valid = false;
			int address = mA2LCharacteristic.Address;
			int elementSize = (int)(mA2LCharacteristic.RecordLayout.FncValues.DataType & eA2LDataType.SizeMask);
			for (int i = 0 ; i < Length ; i++) {
				double raw = mDataSetupItem.Quantisation.ToRaw(this.GetValue(i));
				bool changed = mMemoryPage.WriteRaw(mA2LCharacteristic.RecordLayout.FncValues.DataType, address, raw);
				if (changed) {
					if (valid) {
						first = -1;
					} else {
						first = i;
						valid = true;
					}
				}
				address += elementSize;
			}
			// A single changed element sends only its own bytes at its offset; several changes
			// send the whole array. For example, with 4-byte elements where only index 3 changed,
			// 4 bytes are sent at Address+12. If indices 1 and 3 changed, 4*Length bytes are sent
			// at Address.
			if (valid && !ReadOnlyInternal && mDataProvider.ConnectionStatus == eConnectionStatus.Online) {
				address = mA2LCharacteristic.Address;
				if (first != -1) {
					address += elementSize * first;
				} else {
					elementSize *= Length;
				}
				byte[] array = mMemoryPage.GetData(address, elementSize);
				mDataProvider.WriteDataToDevice(address, array);
			}
			// Raised even when no element changed or nothing was sent.
			OnValueChanged(new ValueChangedEventArgs(mDataSetupItem));
		}

		internal override void ReadFromMemory()
		{
			// With no quantisation in the item, no conversion is possible, so the item is left
			// unchanged.
			if (mDataSetupItem.Quantisation == null) {
				return;
			}
			int address = mA2LCharacteristic.Address;
			int elementSize = (int)(mA2LCharacteristic.RecordLayout.FncValues.DataType & eA2LDataType.SizeMask);
			mDataSetupItem.BeginChanges();
			for (int i = 0 ; i < Length ; i++) {
				// Element i is read from Address + i*elementSize and converted with ToPhysical,
				// between BeginChanges and CommitChanges on the item.
				double raw = mMemoryPage.ReadRaw(mA2LCharacteristic.RecordLayout.FncValues.DataType, address);
				mDataSetupItem.InternalSetValue(i, mDataSetupItem.Quantisation.ToPhysical(raw));
				address += elementSize;
			}
			mDataSetupItem.CommitChanges();
		}

		internal override bool ReadFromDevice()
		{
			int Address = mA2LCharacteristic.Address;
			int Size = (int)(mA2LCharacteristic.RecordLayout.FncValues.DataType & eA2LDataType.SizeMask);
			Size = Size * Length;
			// The page's current bytes form the buffer handed to Upload. Only on success is it put
			// back into the page and converted; otherwise page and item are untouched and false is
			// returned.
			byte[] Data = mMemoryPage.GetData(Address , Size);
			if (mDataProvider.Connection.Upload(Address, Data)) {
				mMemoryPage.PutData(Address , Data);
				ReadFromMemory();
				return true;
			}
			return false;
		}

		public override void GetRawData(byte[] array, int offset)
		{
			mMemoryPage.CopyData(mA2LCharacteristic.Address, Size, array, offset);
		}

		#region IRawDataGetArray Members

		void IRawDataGetArray.GetRawElementData(byte[] array, int offset, int index)
		{
			int size = ((IRawDataGetArray) this).RawElementSize;
			// Index maps to Address + RawElementSize*index; for example, index 2 of 4-byte
			// elements copies 4 bytes from Address+8.
			mMemoryPage.CopyData(mA2LCharacteristic.Address + size * index, size, array, offset);
		}

		int IRawDataGetArray.RawElementSize
		{
			get
			{
				return (int)(mA2LCharacteristic.RecordLayout.FncValues.DataType & eA2LDataType.SizeMask);
			}
		}

		#endregion IRawDataGetArray Members

		#region ILabelArray Members

		public int Length
		{
			get
			{
				return mDataSetupItem.Length;
			}
		}

		public string GetHeader(int index)
		{
			return mDataSetupItem.GetHeader(index);
		}

		public double GetValue(int index)
		{
			return mDataSetupItem.GetValue(index);
		}


		public string GetText(int index)
		{
			return mDataSetupItem.GetText(index);
		}

		public string GetText(int index, IFormatter formatter)
		{
			return mDataSetupItem.GetText(index, formatter);
		}

		public double GetMinValue(int index)
		{
			// Every element shares the characteristic's single A2L limit pair, so index is not
			// used.
			return mA2LCharacteristic.LowerLimit;
		}

		public double GetMaxValue(int index)
		{
			return mA2LCharacteristic.UpperLimit;
		}

		public void SetValue(int index, double value)
		{
			mDataSetupItem.SetValue(index, value);
		}

		public void SetText(int index, string text)
		{
			mDataSetupItem.SetText(index, text);
		}

		public void SetText(int index, string text, IFormatter formatter)
		{
			mDataSetupItem.SetText(index, text, formatter);
		}

		#endregion ILabelArray Members
	}

	#region MATRecordableArrayElement

	/// <summary>
	/// Presents one array element as a standalone raw data source for recording. Its metadata,
	/// listener and measurement settings all forward to the owning array, so setting them affects
	/// the whole array.
	/// </summary>
	internal class MATRecordableArrayElement : IRawDataGet
	{
		private IRawDataGetArray Array;

		private int Index;

		private string mName;

		public MATRecordableArrayElement(IRawDataGetArray array, int index)
		{
			this.Array = array;
			this.Index = index;
			// The name takes the form "ArrayName[header]" using the array's header for this index
			// and is fixed at construction.
			this.mName = string.Format("{0}[{1}]", Array.Name, array.GetHeader(index));
		}

		#region IRawDataGet Members

		public int RawSize
		{
			get { return Array.RawElementSize; }
		}

		public string Name
		{
			get { return mName; }
		}

		#endregion IRawDataGet Members

		#region IDataElement Members

		public string Unit
		{
			get { return Array.Unit; }
		}

		public IFormatter Formatter
		{
			get { return Array.Formatter; }
		}

		public Quantisation Quantisation
		{
			get { return Array.Quantisation; }
		}

		public eA2LDataType DataType
		{
			get { return Array.DataType; }
		}

		public double LowerLimit
		{
			get { return Array.LowerLimit; }
		}

		public double UpperLimit
		{
			get { return Array.UpperLimit; }
		}

		public IValueChangedListener ValueChangedListener
		{
			get
			{
				return Array.ValueChangedListener;
			}
			set
			{
				Array.ValueChangedListener = value;
			}
		}

		public bool MeasurementEnabled
		{
			get
			{
				return Array.MeasurementEnabled;
			}
			set
			{
				Array.MeasurementEnabled = value;
			}
		}

		#endregion IDataElement Members

		#region IRawDataGet Members

		public void GetRawData(byte[] array, int offset)
		{
			Array.GetRawElementData(array, offset, Index);
		}

		#endregion IRawDataGet Members
	}

	#endregion MATRecordableArrayElement
}
