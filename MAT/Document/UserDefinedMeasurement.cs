/*
 * A user-defined measured signal whose A2L description is a measurement. The constructor creates
 * the measurement with a conversion method. On every property change, InitializeA2LElement copies
 * name, address, data type and description into it and sets its limits from InitCompuMethod.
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
   [LocalizedObject("App.MAT.Project.Properties.DocumentItems", typeof(UserDefinedMeasurement))]
   public class UserDefinedMeasurement : UserDefinedLabel
   {
      #region Ctor

      public UserDefinedMeasurement()
      {
         A2LMeasurement measurement = new A2LMeasurement();
         measurement.CompuMethod = new A2LCompuMethod();
         A2LElement = measurement;
      }

      #endregion

      #region internal methods
      override internal void InitializeA2LElement()
      {
         A2LMeasurement measurement = A2LElement as A2LMeasurement;

         measurement.Name = Name;
         measurement.Address = Address;
         // The UI data type is cast to the A2L enum by numeric value.
         measurement.DataType = (eA2LDataType)DataType;
         measurement.Description = Description;
 
         Double lowerLimit, upperLimit;

         InitCompuMethod(measurement.CompuMethod, out lowerLimit, out upperLimit);

         // Set Limits
         measurement.LowerLimit = lowerLimit;
         measurement.UpperLimit = upperLimit;
      }
      #endregion
   }
}
