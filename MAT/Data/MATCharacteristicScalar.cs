/*
 * Base for single-value characteristics backed by one memory page. DataSetupChanged binds the item
 * found by name through the subclass's SetDataSetupItem, then calls WriteToMemory. WriteToMemory
 * lets the subclass fill the page and forwards the bytes to the device only when they changed.
 * ReadFromDevice uploads the bytes, stores them in the page and reloads the value from them.
 * Formatting is fixed here, and text goes through the Text property unless a subclass overrides
 * it.
 */
using Common;
using Common.A2L;
using MAT.Document;
using System;

namespace MAT.Data
{
	public abstract class MATCharacteristicScalar : MATCharacteristic, IDataCharacteristicScalar
	{
		protected MemoryPage mMemoryPage = null;

		protected abstract void SetDataSetupItem(IDataSetupItem dataSetupItem);

		protected abstract bool WriteToMemoryInternal();
		protected abstract void ReadFromMemoryInternal();

		internal MATCharacteristicScalar(MATDataProvider dataProvider) : base(dataProvider)
		{
		}

		internal override void DataSetupChanged()
		{
			SetDataSetupItem(mDataProvider.DataSetup.Find(Name));
			WriteToMemory();
		}

		internal override void WriteToMemory()
		{
			bool valid = WriteToMemoryInternal();
			// The page bytes are sent only when the subclass reports a change, the characteristic
			// is writable and the provider is online; the value-changed event is raised in every
			// case.
			if (valid && !ReadOnlyInternal && mDataProvider.ConnectionStatus == eConnectionStatus.Online) {
				// send charakteristic to device
				byte[] array = mMemoryPage.GetData(mA2LCharacteristic.Address, Size);
				mDataProvider.WriteDataToDevice(mA2LCharacteristic.Address, array);
			}
			OnValueChanged(new ValueChangedEventArgs(this.DataSetupItem));
		}

		public override int Size
		{
			get
			{
				// Size is one element's byte count; the ASCII subclass multiplies it by Number.
				return ((int)(mA2LCharacteristic.RecordLayout.FncValues.DataType & eA2LDataType.SizeMask));
			}
		}

		internal override void ReadFromMemory()
		{
			ReadFromMemoryInternal();
		}

		internal override bool ReadFromDevice()
		{
			int address = mA2LCharacteristic.Address;
			// The page's current bytes are the upload buffer; on failure, page and value stay as
			// they were.
			byte[] array = mMemoryPage.GetData(address , Size);
			if (mDataProvider.Connection.Upload(address, array)) {
				mMemoryPage.PutData(address , array);
				ReadFromMemory();
				return true;
			}
			return false;
		}

		public override void GetRawData(byte[] array, int offset)
		{
			mMemoryPage.CopyData(mA2LCharacteristic.Address, Size, array, offset);
		}

		#region IValueGetAscii Members

		public virtual string GetText(IFormatter formatter)
		{
			return this.Text;
		}

		public virtual void SetText(string text, IFormatter formatter)
		{
			this.Text = text;
		}

		#endregion IValueGetAscii Members

		public override Common.IFormatter Formatter
		{
			get { return null; }
		}

		public override Common.ePredefinedFormatter FormatterKind
		{
			get
			{
				return ePredefinedFormatter.Decimal;
			}
			// The assigned value is ignored, so FormatterKind stays Decimal unless a subclass
			// overrides it, as the double subclass does.
			set
			{
				// cannot be changed
			}
		}

	}
}
