/*
 * Base for user-defined labels: a name with memory address, data type, scaling and display
 * settings, mirrored into an A2L element. Each setter ignores an unchanged value, opens an undo
 * frame holding the old value, stores the new one and raises a change. The overridden
 * OnPropertyChanged then rebuilds the A2L element through the subclass's InitializeA2LElement
 * while the command stack is switched off. InitCompuMethod turns Offset, Factor and DataType into
 * a rational conversion and physical limits.
 */
using System;
using System.ComponentModel;

using Common;
using Common.A2L;
using Common.Framework.Document;
using Common.Framework.Localisation;
using Common.Framework;
using System.Xml.Serialization;

namespace MAT.Document
{
   [LocalizedObject("App.MAT.Project.Properties.DocumentItems", typeof(UserDefinedLabel))]
   public abstract class UserDefinedLabel : DocumentBase
   {
      #region Public Properties
      [XmlIgnore]
      public A2LElement A2LElement
      {
         get
         {
            return mA2LElement;
         }
         protected set
         {
            mA2LElement = value;
         }
      }


      [DefaultValue("")]
      [Category("Common")]
      [RuntimeProperty]
      [XmlAttribute]
      public String Unit
      {
         get
         {
            return mUnit;
         }
         set
         {
            if (mUnit != value)
            {
               using (CreateCommandStackFrame("Unit", mUnit))
               {
                  mUnit = value;
                  OnPropertyChanged("Unit", mUnit);
               }
            }
         }
      }

      [XmlAttribute]
      public Int32 Address
      {
         get
         {
            return mAddress;
         }
         set
         {
            if (mAddress != value)
            {
               using (CreateCommandStackFrame("Address", mAddress))
               {
                  mAddress = value;
                  OnPropertyChanged("Address", mAddress);
               }
            }
         }
      }

      [RuntimeProperty]
      [XmlIgnore]
      [DefaultValue("<Invalid>")]
      [Category("Memory")]
      public String AddressAsHex
      {
         get
         {
            // An address of 0 counts as unset and is shown as <Invalid>; entering <Invalid> stores
            // 0 again.
            return mAddress == 0 ? "<Invalid>" : FormatterBase.Get(ePredefinedFormatter.hex8).ToString(mAddress);
         }
         set
         {
            if (value == "<Invalid>")
            {
               Address = 0;
            }
            else
            {
               // Any other text is parsed with the hex8 formatter and goes through the Address
               // setter, so it gets an undo frame.
               Address = (Int32)FormatterBase.Get(ePredefinedFormatter.hex8).FromString(value);
            }
         }
      }

      [Category("Memory")]
      [XmlAttribute]
      [DefaultValue(eA2LDataTypeForUI.UWORD)]
      [RuntimeProperty]
      public eA2LDataTypeForUI DataType
      {
         get
         {
            return mDataType;
         }
         set
         {
            if (mDataType != value)
            {
               using (CreateCommandStackFrame("DataType", mDataType))
               {
                  mDataType = value;
                  OnPropertyChanged("DataType", mDataType);
               }
            }
         }
      }

      [RuntimeProperty]
      [DefaultValue(0.0)]
      [Category("Quantisation")]
      [XmlAttribute]
      public Double Offset
      {
         get
         {
            return mOffset;
         }
         set
         {
            if (mOffset != value)
            {
               using (CreateCommandStackFrame("Offset", mOffset))
               {
                  mOffset = value;
                  OnPropertyChanged("Offset", mOffset);
               }
            }
         }
      }

      [Category("Quantisation")]
      [DefaultValue(1.0)]
      [RuntimeProperty]
      [XmlAttribute]
      public Double Factor
      {
         get
         {
            return mFactor;
         }
         set
         {
            if (mFactor != value)
            {
               // factor of zero results in division by zero while calculation !!!
               if (value == 0.0)
               {
                  throw new ArgumentOutOfRangeException("Factor", "The factor has to be unequal zero !");
               }

               using (CreateCommandStackFrame("Factor", mFactor))
               {
                  mFactor = value;
                  OnPropertyChanged("Factor", mFactor);
               }
            }
         }
      }

      public IFormatter Formatter
      {
         get {
            return FormatterBase.Get(mFormatterKind);
         }
      }
      [RuntimeProperty]
      [DefaultValue(ePredefinedFormatter.hex8)]
      [Category("Common")]
      [XmlAttribute]
      public ePredefinedFormatter FormatterKind
      {
         get
         {
            return mFormatterKind;
         }
         set
         {
            if (mFormatterKind != value)
            {
               using (CreateCommandStackFrame ("FormatterKind", mFormatterKind))
               {
                  mFormatterKind = value;
                  OnPropertyChanged ("FormatterKind", mFormatterKind);
                  // Formatter is derived from FormatterKind, so its change is announced as well.
                  OnPropertyChanged ("Formatter", Formatter);
               }
            }
         }
      }

      [XmlAttribute]
      [Category("Common")]
      [RuntimeProperty]
      public String Description
      {
         get
         {
            return mDescription;
         }
         set
         {
            if (mDescription != value)
            {
               using (CreateCommandStackFrame("Description", mDescription))
               {
                  mDescription = value;
                  OnPropertyChanged("Description", mDescription);
               }
            }
         }
      }
      #endregion

      #region Private Fields
      private A2LElement mA2LElement;
      private Int32 mAddress;
      private Double mOffset;
      private String mUnit = String.Empty;
      private eA2LDataTypeForUI mDataType = eA2LDataTypeForUI.UWORD;
      private Double mFactor = 1;
      private ePredefinedFormatter mFormatterKind = ePredefinedFormatter.hex8;
      private String mDescription = String.Empty;
      #endregion //Private Fields

      #region internal methods
      /// <summary>
      /// The low nibble of DataType is a byte count, and the high nibble selects the unsigned or
      /// signed case. The range is 2 to the power of 8 times that count, times Factor: 2 bytes with
      /// Factor 0.5 give 65536 * 0.5 = 32768. Unsigned with Offset 10 gives 10 to 10 + 32768 - 0.5
      /// = 32777.5. Signed gives 10 - 16384 = -16374 to -16374 + 32768 - 0.5 = 16393.5. Any other
      /// case gets -1 to +1.
      /// </summary>
      protected void InitCompuMethod(A2LCompuMethod compuMethod, out Double lowerLimit, out Double upperLimit)
      {
         // Coefficients 1, 2 and 5 are set from 1, -Offset and Factor; the other coefficients keep
         // whatever the compu method already holds.
         compuMethod.ConversionType = eA2LConversionType.RAT_FUNC;
         compuMethod.Coeffs1 = 1.0;
         compuMethod.Coeffs2 = -Offset;
         compuMethod.Coeffs5 = Factor;
         compuMethod.Unit = Unit;

         // Shift binds more loosely than multiplication, so this is 1 shifted left by byte count *
         // 8 bits.
         Double range = (1L << ((Int32)DataType & (Int32)0xF) * 8) * Factor;

         switch ((eA2LDataType)((Int32)DataType & 0xf0))
         {
            case eA2LDataType.UInt:
               lowerLimit = Offset;
               upperLimit = Offset + range - Factor;
               break;
            case eA2LDataType.Int:
               lowerLimit = Offset - range * 0.5;
               upperLimit = lowerLimit + range - Factor;
               break;
            default:
               lowerLimit = -1.0;
               upperLimit = +1.0;
               break;
         }
      }

      /// <summary>
      /// Switches the command stack off while the A2L element is rebuilt and the base notification
      /// runs, then on again. Without a document there is no stack to toggle.
      /// </summary>
      protected override void OnPropertyChanged(String name, Object value)
      {
         if (Document != null)
         {
            Document.CommandStack.Enabled = false;
         }

         InitializeA2LElement();

         // Call inherited function
         base.OnPropertyChanged(name, value);

         if (Document != null)
         {
            Document.CommandStack.Enabled = true;
         }
      }


      #endregion

      /// <summary>
      /// Copies the label's current properties into A2LElement; it runs on every property change.
      /// </summary>
      internal abstract void InitializeA2LElement();
   }
}
