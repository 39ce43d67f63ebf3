/*
 * Measurements of the control unit, exposed to COM as read-only labels. MATMeasurement keeps the
 * A2L definition, the quantisation and formatter derived from it, and a raw byte copy of the last
 * reading. Its reference count ties it to the data provider, which gets it on the first AddRef and
 * loses it on the last Release. A connection asks for parts through GetMeasurementPart and
 * delivers bytes through PutData, which stores raw bytes and physical values and marks a change
 * that RaiseValueChanged then reports once. MATMeasurementDouble is its own single part;
 * MATMeasurementArray hands out one part per element.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Text;

using Common;
using A2L = Common.A2L;

using MAT.Document;
using MAT.COM;
using MAT.Comm;

namespace MAT.Data
{
abstract public class MATMeasurement : MATDataElement, IMeasurementElement
{
   /// <summary>
   /// Set by PutData only when a physical value differs from the stored one; RaiseValueChanged
   /// clears it, so several packets between two RaiseValueChanged calls give one notification.
   /// </summary>
   protected bool mValueChanged;
   protected A2L.A2LMeasurement mA2LMeasurement;
   protected IFormatter mFormatter;
   protected Quantisation mQuantisation;
   byte[] mRawData;

   internal MATMeasurement(MATDataProvider dataProvider)
      : base(dataProvider)
   {
   }

   override protected void mUserDefinedLabel_PropertyChanged(object sender, PropertyChangedEventArgs e)
   {
      switch (e.PropertyName)
      {
         // The provider's element collection re-keys this element before listeners hear of the new
         // name.
         case "Name":
            (mDataProvider.DataElements as DataElements).ChangeKey(this);
            OnPropertyChanged(e);
            break;
         case "Description":
         case "Unit":
            OnPropertyChanged(e);
            break;
         case "FormatterKind":
         case "Formatter":
            // The label's formatter instance ends up in mFormatter, replacing whatever the
            // FormatterKind setter picked on this line.
            this.FormatterKind = this.UserDefinedLabel.FormatterKind;
            mFormatter = this.UserDefinedLabel.Formatter;
            OnPropertyChanged(e);
            break;
         default:   // any other changes are important for record handling
            // A referenced measurement whose Address or DataType changes is taken out of the
            // provider before the definition is reloaded and put back after, so it is measured
            // again with the new address and size.
            bool doRemoveAdd = this.RefCount != 0;
            if (doRemoveAdd) doRemoveAdd = e.PropertyName == "Address" || e.PropertyName == "DataType"; // others have no influence on "record content"
            if (doRemoveAdd)
               mDataProvider.RemoveMeasurement(this);
            this.A2LMeasurement = this.UserDefinedLabel.A2LElement as A2L.A2LMeasurement;
            OnPropertyChanged(new PropertyChangedEventArgs("A2LElement"));
            if (doRemoveAdd)
               mDataProvider.AddMeasurement(this);
            break;
      }
   }

   internal virtual A2L.A2LMeasurement A2LMeasurement
   {
      get { return mA2LMeasurement; }
      set
      {
         // Stored first because the quantisation, the formatter and the derived Size below all
         // read it.
         mA2LMeasurement = value;
         mQuantisation = MATProject.GetQuantisation(this.mA2LMeasurement.CompuMethod);
         if (this.UserDefinedLabel != null)
            mFormatter = this.UserDefinedLabel.Formatter;
         else
            mFormatter = MATProject.GetFormatter(this.mA2LMeasurement.CompuMethod);
         mRawData = new byte[this.Size];
      }
   }

   public override Quantisation Quantisation
   {
      get { return mQuantisation; }
   }

   public override A2L.eA2LDataType DataType
   {
      get { return mA2LMeasurement.DataType; }
   }

   public override double LowerLimit
   {
      get { return mA2LMeasurement.LowerLimit; }
   }

   public override double UpperLimit
   {
      get { return mA2LMeasurement.UpperLimit; }
   }

   /// <summary>
   /// The first reference puts the measurement into the provider; the last one, through OnUnlock,
   /// takes it out again.
   /// </summary>
   protected override void OnLock()
   {
      mDataProvider.AddMeasurement(this);
      base.OnLock();
   }

   protected override void OnUnlock()
   {
      base.OnUnlock();
      mDataProvider.RemoveMeasurement(this);
   }

   public override string Name
   {
      get { return mA2LMeasurement.Name; }
   }

   public override string Description
   {
      get { return mA2LMeasurement.Description; }
   }

   public override IFormatter Formatter
   {
      get { return mFormatter; }
   }

   public override ePredefinedFormatter FormatterKind
   {
      get { return FormatterBase.GetKind(mFormatter); }
      set 
      {
         // NotDefined equals None, Default and Unknown, so any of them restores the default: the
         // user-defined label's formatter, else the one for the compu method. Other kinds take
         // FormatterBase's shared formatter.
         if (value == ePredefinedFormatter.NotDefined)
         {
            if (this.UserDefinedLabel != null)
               mFormatter = this.UserDefinedLabel.Formatter;
            else
               mFormatter = MATProject.GetFormatter(this.mA2LMeasurement.CompuMethod);
         }
         else
            mFormatter = FormatterBase.Get(value);
      }
   }

   protected override void EnableValueChangedNotification(bool enable)
   {
      // Listening holds a reference, so a watched measurement stays in the provider; each enable
      // needs a matching disable or the count never returns to zero.
      if (enable)
         ((ISmartObject)this).AddRef();
      else
         ((ISmartObject)this).Release();
   }

   public override string Unit
   {
      get { return mA2LMeasurement.CompuMethod.Unit; }
   }

   public override string TextUI
   {
      get { return this.Text; }
      set { throw new NotSupportedException(); }
   }

   public override bool ReadOnlyUI
   {
      get { return true; }
   }

   IMeasurementElementPart IMeasurementElement.GetMeasurementPart(int currOffset, int maxLenght, int maxPaketSize)
   {
      // A null part means there is nothing more to measure; MATMeasurementDouble and
      // MATMeasurementArray re-implement this to return their parts.
      return null; 
   }

   internal void RaiseValueChanged()
   {
      if (mValueChanged)
      {
         mValueChanged = false;
         OnValueChanged(new ValueChangedEventArgs(this));
      }
   }

   public override void GetRawData(byte[] array, int offset)
   {
      Array.Copy(mRawData, 0, array, offset, mRawData.Length);
   }

   public void PutRawData(byte[] data, int index, int length)
   {
      // Copies length bytes to the start of mRawData, throwing if that exceeds Size; every call
      // notifies the listener, whether or not the value changed.
      Array.Copy(data, index, mRawData, 0, length);
      if (this.ValueChangedListener != null)
         this.ValueChangedListener.OnValueReceived();
   }
}

   /// <summary>
   /// An array measurement of ArraySize elements of one data type; physical values live in mValues,
   /// received bytes in mRawData.
   /// </summary>
   [Guid("5F2FF5CF-1A65-471F-8CAD-FB16AE16067D")]
   [ClassInterface(ClassInterfaceType.None)]
   [ComDefaultInterface(typeof(ILabelArray))]
   [ComVisibleAttribute(true)]
   public class MATMeasurementArray : MATMeasurement, ILabelArray, IMeasurementElement, IRecordable , IRawDataGetArray, IValueGetArray
   {
      double[] mValues;
      A2L.A2LMegaMeasurementIfData mIfData;
      IRawDataGet[] mRecordableItems;

      internal MATMeasurementArray(MATDataProvider dataProvider)
         : base(dataProvider)
      {
      }

      /// <summary>
      /// One part covers Length consecutive elements from element Index on.
      /// </summary>
      class MATMeasurementArrayPart : IMeasurementElementPart
      {
         internal MATMeasurementArray Array;
         internal int Index;
         internal int Length;

         int ElementSize
         {
            get { return (int)(Array.mA2LMeasurement.DataType & A2L.eA2LDataType.SizeMask); }
         }

         Comm.IMeasurementElement IMeasurementElementPart.MeasurementElement
         {
            get { return Array; }
         }

         int IMeasurementElementPart.Address
         {
            // For 2-byte elements at base address A, Index 3 gives A + 6.
            get { return Array.mA2LMeasurement.Address + this.Index * this.ElementSize; }
         }

         byte IMeasurementElementPart.Size
         {
            // Byte-sized, so Length times the element size must stay below 256; GetMeasurementPart
            // always uses Length 1.
            get { return (byte)(this.Length * this.ElementSize); }
         }

         void IMeasurementElementPart.PutData(byte[] data, int index, int size)
         {
            A2L.eA2LDataType type = Array.mA2LMeasurement.DataType;
            int elementSize = this.ElementSize;
            // The part's bytes are overlaid on a copy of the whole raw buffer, keeping the other
            // elements; with 2-byte elements and Index 3 they land in rawData[6..7] and their
            // value in mValues[3].
            byte[] rawData = new byte[Array.Size];
            Array.GetRawData(rawData, 0);
            Buffer.BlockCopy(data, index, rawData, this.Index * elementSize, this.Length * elementSize);
            Array.PutRawData(rawData, 0, rawData.Length);
            for (int i = 0; i < this.Length; ++i)
            {
               double rawValue = A2L.MemoryBuffer.ReadRaw(data, type, index);
               Array.PutRawValue(this.Index + i, rawValue);
               index += elementSize;
            }
         }
      }

      internal override A2L.A2LMeasurement A2LMeasurement
      {
         set
         {
            // The base setter runs first because mIfData and the array size come from the
            // definition it stores; mValues restarts at zeros and sets Length.
            base.A2LMeasurement = value;
            mIfData = mA2LMeasurement.Find<A2L.A2LMegaMeasurementIfData>();
            mValues = new double[mA2LMeasurement.ArraySize];
         }
      }

      public override int Size
      {
         // Element size times count: ten 4-byte elements give 40 bytes.
         get { return ((int)(mA2LMeasurement.DataType & A2L.eA2LDataType.SizeMask)) * mA2LMeasurement.ArraySize; }
      }

      #region ILabelArray Members

      public int Length
      {
         get { return mValues.Length; }
      }

      public string GetHeader(int index)
      {
         return A2L.A2LMegaCharMeasIfData.GetHeader(mIfData, index);
      }

      public double GetValue(int index)
      {
         return mValues[index];
      }

      public string GetText(int index)
      {
         return mFormatter.ToString(this.GetValue(index));
      }

      public string GetText(int index, IFormatter formatter)
      {
         if (formatter != null)
            return formatter.ToString(this.GetValue(index));
         return mFormatter.ToString(this.GetValue(index));
      }
      #endregion

      public override string Text
      {
         get
         {
            if (mValues != null)
            {
               if (mIfData != null && mIfData.IsAsciiString)
               {
                  // Each physical value is cast to one byte and the bytes are read as ASCII.
                  byte[] bytes = new byte[mValues.Length];
                  for (int i = 0; i < mValues.Length; ++i)
                     bytes[i] = (byte)mValues[i];
                  return Encoding.ASCII.GetString(bytes);
               }
               else
               {
                  // Otherwise values are joined by ';' in invariant culture, so 1.5 and 2 give
                  // "1.5;2"; the capacity is only a starting size.
                  StringBuilder sb = new StringBuilder((mValues.Length * 9));
                  foreach (double v in mValues)
                  {
                     sb.AppendFormat(System.Globalization.CultureInfo.InvariantCulture,
                           "{0}{1}", sb.Length == 0 ? "" : ";", v);
                  }
                  return sb.ToString();
               }
            }
            else
               return string.Empty;
         }
         set { throw new System.NotSupportedException(); }
      }

      public override string TextUI
      {
         get
         {
            if (mIfData != null && mIfData.IsAsciiString)
               return this.Text;
            // Only ASCII arrays show their text in the UI; other arrays show this placeholder.
            return "<Array>";
         }
         set { throw new System.NotSupportedException(); }
      }

      public override LabelKind LabelKind
      {
         get 
         {
            if (mIfData != null && mIfData.IsAsciiString)
               return LabelKind.MeasurementAscii;
            return LabelKind.MeasurementArray; 
         }
      }

      IRawDataGet[] IRecordable.RecordableItems
      {
         get 
         {
            if (mRecordableItems == null)
            {
               mRecordableItems = new IRawDataGet[this.Length];
               for (int i = 0; i < mRecordableItems.Length; ++i)
                  mRecordableItems[i] = new MATRecordableArrayElement(this, i);
            }
            return mRecordableItems; 
         }
      }

      IMeasurementElementPart IMeasurementElement.GetMeasurementPart(int currOffset, int maxSize, int maxPaketSize)
      {
         // currOffset counts bytes already handed out: 3 elements of 2 bytes give parts at offsets
         // 0, 2 and 4 (Index 0, 1, 2) and null at 6, ending the sequence.
         int elementSize = ((int)(mA2LMeasurement.DataType & A2L.eA2LDataType.SizeMask));
         int rest = elementSize * this.Length - currOffset;
         if (rest == 0)  
            return null;
         return new MATMeasurementArrayPart()
            {
               Array = this,
               Index = currOffset / elementSize,
               Length = 1
            };
      }

      private void PutRawValue(int index, double rawValue)
      {
         // The incoming raw value is converted to physical before comparing; only an actual change
         // sets mValueChanged.
         rawValue = mQuantisation.ToPhysical(rawValue);
         if (this.mValues[index] != rawValue)
         {
            this.mValues[index] = rawValue;
            mValueChanged = true;
         }
      }

      private double GetRawValue(int index)
      {
         // Derived from the stored physical value, not read from mRawData.
         return mQuantisation.ToRaw(this.mValues[index]);
      }

      void IRawDataGetArray.GetRawElementData(byte[] array, int offset, int index)
      {       
         A2L.eA2LDataType type = mA2LMeasurement.DataType;
         // Writes the element's raw value at offset, encoded in the measurement's data type.
         A2L.MemoryBuffer.WriteRaw(array, type, offset, this.GetRawValue(index));
      }

      int IRawDataGetArray.RawElementSize
      {
         get { return ((int)(mA2LMeasurement.DataType & A2L.eA2LDataType.SizeMask)); }
      }

      /// <summary>
      /// Writes through ILabelArray have no effect, whereas the Text and TextUI setters throw.
      /// </summary>
      void ILabelArray.SetValue(int index, double value)
      {
      }

      void ILabelArray.SetText(int index, string text)
      {
      }
   }

   /// <summary>
   /// A scalar measurement that is its own single measurement part, covering the whole value at the
   /// A2L address.
   /// </summary>
   [Guid("2A774E3F-E927-48C9-B0CE-FE4A92551B4A")]
   [ClassInterface(ClassInterfaceType.None)]
   [ComDefaultInterface(typeof(ILabelDouble))]
   [ComVisibleAttribute(true)]
   public class MATMeasurementDouble : MATMeasurement, ILabelDouble, IMeasurementElement, IMeasurementElementPart, IRecordable
   {
      double mValue;

      internal MATMeasurementDouble(MATDataProvider dataProvider)
         : base(dataProvider)
      {
      }

      public double Value
      {
         get { return mValue; }
         set { throw new NotSupportedException(); }
      }

      public override string Text
      {
         get { return mFormatter.ToString(mValue); }
         set { throw new NotSupportedException(); }
      }

      public override LabelKind LabelKind
      {
         get { return LabelKind.Measurement; }
      }


      public string GetText(IFormatter formatter)
      {
         if (formatter != null)
            return formatter.ToString(mValue);
         return mFormatter.ToString(mValue);
      }

      IMeasurementElementPart IMeasurementElement.GetMeasurementPart(int currOffset, int maxSize, int maxPaketSize)
      {
         // Only offset 0 yields a part; a call at any other offset gets null, which ends the
         // sequence.
         if (currOffset != 0)
            return null;
         return this; 
      }

      public override int Size
      {
         get { return (int)(mA2LMeasurement.DataType & A2L.eA2LDataType.SizeMask); }
      }

      public override A2L.eA2LDataType DataType
      {
         get { return mA2LMeasurement.DataType; }
      }

      IRawDataGet[] IRecordable.RecordableItems
      {
         // A new one-element array on each call, holding this measurement.
         get { return new IRawDataGet[] { this }; }
      }
      IMeasurementElement IMeasurementElementPart.MeasurementElement
      {
         get { return this; }
      }

      int IMeasurementElementPart.Address
      {
         get { return this.mA2LMeasurement.Address; }
      }

      byte IMeasurementElementPart.Size
      {
         get => (byte)((int)(this.mA2LMeasurement.DataType & A2L.eA2LDataType.SizeMask));
      }

      void IMeasurementElementPart.PutData(byte[] data, int index, int length)
      {
         // Stores the raw bytes and notifies the listener, then decodes the raw number at index by
         // DataType and converts it to physical; mValueChanged is set only when that differs.
         this.PutRawData(data, index, length);
         double theValue = A2L.MemoryBuffer.ReadRaw(data, this.mA2LMeasurement.DataType, index);
         theValue = this.mQuantisation.ToPhysical(theValue);
         if (this.mValue != theValue)
         {
            this.mValue = theValue;
            mValueChanged = true;
         }
      }
   }
}
