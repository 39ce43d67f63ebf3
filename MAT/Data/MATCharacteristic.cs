/*
 * Base for calibration characteristics that bind an A2L characteristic description to a data-setup
 * item holding the user's value. Assigning A2LCharacteristic stores the description and derives
 * the Quantisation from its compu method. Name, Unit, Description, the limits and DataType are
 * read from that description. Text, TextUI, LabelKind and the read-only flags forward to the
 * DataSetupItem that each subclass supplies. Subclasses move values between that item, a memory
 * page and the device.
 */
using Common;
using Common.A2L;
using Common.Controls;
using MAT.Document;
using System.ComponentModel;
using System.Windows.Forms;

namespace MAT.Data
{
	public abstract class MATCharacteristic : MATDataElement, IDataCharacteristic, IValueGet, INotifyPropertyChanged, ISmartObject, IValueSet
	{
		protected A2LCharacteristic mA2LCharacteristic = null;
		private Quantisation mQuantisation = null;

		internal abstract void DataSetupChanged();
		internal abstract void WriteToMemory();
		internal abstract void ReadFromMemory();
		internal abstract bool ReadFromDevice();
		internal abstract IDataSetupItem DataSetupItem { get; }

		internal MATCharacteristic(MATDataProvider dataProvider) : base(dataProvider)
		{
		}

		protected override void mUserDefinedLabel_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// The action depends on which label property changed. A "Name" change re-keys this
			// element in the provider's DataElements collection so lookups by the new name find
			// it. Description and Unit are only re-raised. A formatter change first copies the
			// label's FormatterKind. Any other property is treated as a change of the bound A2L
			// element: the characteristic rebinds, reloads its value from memory and raises both
			// "A2LElement" and a value change.
			switch (e.PropertyName) {
				case "Name":
					((DataElements) mDataProvider.DataElements).ChangeKey(this);
					OnPropertyChanged(e);
					break;
				case "Description":
				case "Unit":
					OnPropertyChanged(e);
					break;
				case "FormatterKind":
				case "Formatter":
					FormatterKind = UserDefinedLabel.FormatterKind;
					OnPropertyChanged(e);
					break;
				default:
					this.A2LCharacteristic = UserDefinedLabel.A2LElement as A2LCharacteristic;
					this.ReadFromMemory();
					OnPropertyChanged(new PropertyChangedEventArgs("A2LElement"));
					OnValueChanged(new ValueChangedEventArgs(this));
					break;
			}
		}

		internal virtual A2LCharacteristic A2LCharacteristic
		{
			get { return mA2LCharacteristic; }
			set
			{
				mA2LCharacteristic = value;
				// Quantisation is recomputed on each assignment so it always matches the current
				// compu method; value must not be null because its CompuMethod is read here.
				mQuantisation = MATProject.GetQuantisation(mA2LCharacteristic.CompuMethod);
			}
		}

		public override Quantisation Quantisation
		{
			get { return mQuantisation; }
		}

		public override eA2LDataType DataType
		{
			// This is the same data type that subclasses mask with SizeMask to get an element's
			// byte size.
			get { return mA2LCharacteristic.RecordLayout.FncValues.DataType; }
		}

		public override double LowerLimit
		{
			get { return mA2LCharacteristic.LowerLimit; }
		}

		public override double UpperLimit
		{
			get { return mA2LCharacteristic.UpperLimit; }
		}

		/// <summary>
		/// Does nothing at this level; the array and scalar subclasses override it to copy their
		/// bytes from the memory page.
		/// </summary>
		public override void GetRawData(byte[] array, int offset)
		{
		}
		
		public override string Name
		{
			get
			{
				return mA2LCharacteristic.Name;
			}
		}

		public override string Unit
		{
			get
			{
				return mA2LCharacteristic.CompuMethod.Unit;
			}
		}

		public override string Description
		{
			get
			{
				return A2LCharacteristic.Description;
			}
		}

		protected override void EnableValueChangedNotification(bool enable)
		{
		}

		public override string Text
		{
			get
			{
				// DataSetupItem stays null until the subclass binds one in DataSetupChanged, so
				// Text and the properties below need that call first.
				return DataSetupItem.Text;
			}
			set
			{
				DataSetupItem.Text = value;
			}
		}

		public override string TextUI
		{
			get
			{
				return DataSetupItem.TextUI;
			}
			set
			{
				DataSetupItem.TextUI = value;
			}
		}

		public override MAT.Document.LabelKind LabelKind
		{
			[System.Diagnostics.DebuggerStepperBoundary]
			get
			{
				return DataSetupItem.LabelKind;
			}
		}

		public override bool ReadOnlyUI
		{
			[System.Diagnostics.DebuggerStepperBoundary]
			get
			{
				return DataSetupItem.ReadOnlyUI;
			}
		}

		public bool ReadOnlyInternal
		{
			[System.Diagnostics.DebuggerStepperBoundary]
			get
			{
				return DataSetupItem.ReadOnlyInternal;
			}
		}
	}
}
