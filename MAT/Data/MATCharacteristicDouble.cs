/*
 * Exposes a single numeric characteristic: one element at the A2L address whose physical value
 * lives in a DataSetupItemDouble. Writing converts Value to raw with the item's quantisation and
 * writes it into the memory page; reading does the reverse. The scalar base decides when these run
 * and whether the page bytes go to the device. For recording, the characteristic offers itself as
 * its only item.
 */
using Common;
using Common.A2L;
using MAT.COM;
using MAT.Document;
using System;
using System.Runtime.InteropServices;

namespace MAT.Data
{
	[Guid("A7F0C737-9EEB-4FA4-BC3D-09B375961026")]
	[ClassInterface(ClassInterfaceType.None)]
	[ComVisible(true)]
	[ComDefaultInterface(typeof(ILabelDouble))]
    public class MATCharacteristicDouble : MATCharacteristicScalar, ILabelDouble, IRecordable
	{
		private DataSetupItemDouble mDataSetupItem = null;

		internal MATCharacteristicDouble(MATDataProvider dataProvider) : base(dataProvider)
		{
		}

		internal override A2LCharacteristic A2LCharacteristic
		{
			set
			{
				base.A2LCharacteristic = value;
				int address = mA2LCharacteristic.Address;
				int size = (int)(mA2LCharacteristic.RecordLayout.FncValues.DataType & eA2LDataType.SizeMask);
				mMemoryPage = mDataProvider.GetMemoryPage(address , size);
			}
		}

		protected override void SetDataSetupItem(IDataSetupItem dataSetupItem)
		{
			mDataSetupItem = dataSetupItem as DataSetupItemDouble;
		}

		internal override IDataSetupItem DataSetupItem
		{
			get { return mDataSetupItem; }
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
				OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("Formatter"));
			}
		}

		/// <summary>
		/// MinValue and MaxValue return the same A2L limits as LowerLimit and UpperLimit.
		/// </summary>
		public double MinValue
		{
			get
			{
				return mA2LCharacteristic.LowerLimit;
			}
		}

		public double MaxValue
		{
			get
			{
				return mA2LCharacteristic.UpperLimit;
			}
		}

		protected override bool WriteToMemoryInternal()
		{
			double value = mDataSetupItem.Quantisation.ToRaw(this.Value);
			bool valid = false;
			// When no page is bound, the write reports no change, so the scalar base sends nothing
			// to the device; reading then leaves the item's value untouched.
			if (this.mMemoryPage != null) {
				valid = mMemoryPage.WriteRaw(mA2LCharacteristic.RecordLayout.FncValues.DataType, mA2LCharacteristic.Address, value);
			}
			return valid;
		}

		protected override void ReadFromMemoryInternal()
		{
			double raw = 0;
			if (this.mMemoryPage != null) {
				raw = mMemoryPage.ReadRaw(mA2LCharacteristic.RecordLayout.FncValues.DataType, mA2LCharacteristic.Address);
				mDataSetupItem.InternalSetValue(mDataSetupItem.Quantisation.ToPhysical(raw));
			}
		}

		#region ILabelDouble Members

		public double Value
		{
			get
			{
				return mDataSetupItem.Value;
			}
			set
			{
				// The captured value is applied to the item inside the delegate passed to
				// MATPlugin.CallSync, rather than assigned directly.
				MATPlugin.CallSync(delegate(object o)
					{
						mDataSetupItem.Value = value;
					});
			}
		}

		#endregion ILabelDouble Members

		#region IValueGetNumber Members

		public override string GetText(IFormatter formatter)
		{
			return mDataSetupItem.GetText(formatter);
		}

		public override void SetText(string text, IFormatter formatter)
		{
			mDataSetupItem.SetText(text, formatter);
		}

		#endregion IValueGetNumber Members

		#region IRecordable Members

		IRawDataGet[] IRecordable.RecordableItems
		{
			get
			{
				// A new one-element array is returned on each call; recording reads this
				// characteristic's own raw data.
				return new IRawDataGet[] { this };
			}
		}

		#endregion IRecordable Members
	}
}
