/*
 * A user-defined scalar calibration value whose A2L description is a VALUE characteristic. The
 * constructor builds the characteristic together with its conversion method and record layout.
 * InitializeA2LElement refills them from the label's properties after every property change.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms.Design;
using System.Drawing.Design;

using Common;
using Common.A2L;
using Common.Framework.Localisation;
using Common.Framework.Document;
using Common.Framework;
using System.Xml.Serialization;

namespace MAT.Document
{
   [LocalizedObject("App.MAT.Project.Properties.DocumentItems", typeof(UserDefinedCharacteristicScalar))]
   public class UserDefinedCharacteristicScalar : UserDefinedLabel
   {
		#region Ctor

		public UserDefinedCharacteristicScalar()
		{
			A2LCharacteristic characteristic = new A2LCharacteristic ();
			characteristic.CompuMethod = new A2LCompuMethod ();
			characteristic.RecordLayout = new A2LRecordLayout ();
			// The conversion method, record layout and its function values must all exist, because
			// InitializeA2LElement writes into them without checking.
			characteristic.RecordLayout.FncValues = new A2LFncValues ();

			A2LElement = characteristic;
		}

		#endregion

		#region internal methods

		override internal void InitializeA2LElement()
		{
			A2LCharacteristic characteristic = A2LElement as A2LCharacteristic;

			Double lowerLimit, upperLimit;

			characteristic.Name = Name;
			characteristic.Address = Address;
			characteristic.Description = Description;
			characteristic.Type = eA2LCharacteristicKind.VALUE;
			A2LFncValues fncValues = characteristic.RecordLayout.FncValues;
			// The UI data type is cast to the A2L enum by numeric value.
			fncValues.DataType = (eA2LDataType)DataType;
			fncValues.Position = 1;
			fncValues.AddrType = eA2LAddrType.DIRECT;
			fncValues.IndexMode = eA2LIndexMode.COLUMN_DIR;

			// The limits follow from DataType, Factor and Offset as computed in InitCompuMethod.
			InitCompuMethod(characteristic.CompuMethod, out lowerLimit, out upperLimit);

			characteristic.LowerLimit = lowerLimit;
			characteristic.UpperLimit = upperLimit;
		}
		#endregion
	}
}
