using System;
using Common;
using MAT.Document;
using MAT.COM;
using System.ComponentModel;
using System.Runtime.InteropServices;
using MAT.Data;
using Common.A2L;
using System.Text;
using System.Threading;
using System.Xml.Serialization;
using MAT.Types;
using System.Diagnostics;

namespace MAT.Document
{
    /// <summary>
    /// Representation of an MAP arrays within a setup that can display a value.
    /// </summary>
    [Guid("7177C755-D165-483F-93F2-9FB4B657FF3C")]
    [ComDefaultInterface(typeof(ILabelArray))]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class DataSetupItemArray : DataSetupItem, ILabelArray
    {
        private IFormatter mFormatter;
        private Quantisation mQuantisation;

        #region Data
        private double[] mValues;
        private A2LMegaCharacteristicIfData mIfData;

        /// <summary>
        /// Returns a clone of the this instance.
        /// </summary>
        /// <returns>Clone of the item.</returns>
        public override object Clone()
        {
            DataSetupItemArray clone = base.Clone() as DataSetupItemArray;
            if (mValues != null)
            {
                clone.mValues = new double[mValues.Length];
                mValues.CopyTo(clone.mValues, 0);
            }
            if (Common.FormatterBase.GetKind(mFormatter) != ePredefinedFormatter.Default)
            {
                clone.mFormatter = mFormatter;
            }
            return clone;
        }

        /// <summary>
        /// Assigns the value from another item.
        /// </summary>
        /// <param name="source">Other source item.</param>
        /// <returns>True if successful, otherwise false.</returns>
        public override bool AssignFrom(IDataSetupItem source)
        {
            if (Equals(source))
            {
                return true;
            }
            else if (source.GetType() != GetType())
            {
                return false;
            }
            else
            {
                DataSetupItemArray dataSetupItemArray = source as DataSetupItemArray;

                using (CreateCommandStackFrame(@"Values", mValues))
                {
                    BeginChanges();
                    mValues = new double[dataSetupItemArray.mValues.Length];
                    dataSetupItemArray.mValues.CopyTo(this.mValues, 0);
                    this.LogMessage(String.Format(App.Properties.Resources.strCopyArray, source.Name));
                    mDirty = true;
                    CommitChanges();
                }
            }

            return true;
        }

        /// <summary>
        /// Assigns binary data to the item and initialises the value.
        /// </summary>
        /// <param name="data">Data to be assigned.</param>
        /// <param name="index">Index of the first item to be assigned.</param>
        /// <returns>True if the item has changed, otherwise false.</returns>
        public override bool AssignFrom(byte[] data, int index)
        {
            eA2LDataType eType = A2LCharacteristic.RecordLayout.FncValues.DataType;
            int size = (int)(eType & eA2LDataType.SizeMask);

            BeginChanges();
            for (int i = 0; i < this.Length; i++)
            {
                InternalSetValue(i, mQuantisation.ToPhysical(MemoryBuffer.ReadRaw(data, eType, index)));
                index += size;
            }

            bool dirty = mDirty;
            CommitChanges();
            return dirty;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets the value formatter.
        /// </summary>
        [DebuggerNonUserCode]
        public IFormatter Formatter
        {
            get
            {
                return (A2LCharacteristic == null && mFormatter == null) ?
                    Common.FormatterBase.Get(ePredefinedFormatter.Integer) : mFormatter;
            }
        }

        /// <summary>
        /// Gets the value quantisation object.
        /// </summary>
        [DebuggerNonUserCode]
        public Quantisation Quantisation
        {
            get
            {
                var x = this.A2LCharacteristic;
                return this.mQuantisation;
            }
        }
        

        /// <summary>
        /// Gets or sets the array as a semi-colon delimited string.
        /// </summary>
        [XmlElement("Values")]
        public new string Text
        {
            [DebuggerStepperBoundary]
            get
            {
                return base.Text;
            }
            [DebuggerStepperBoundary]
            set
            {
                base.Text = value;
            }
        }

        /// <summary>
        /// Gets or sets the UI friendly value of that should be displayed to the UI
        /// </summary>
        [XmlIgnore]
        public override string TextUI
        {
            [DebuggerStepperBoundary]
            get
            {
                return "<Array>";
            }
            [DebuggerStepperBoundary]
            set
            {
                // Do nothing
            }
        }

        /// <summary>
        /// Returns the ADE Label type.
        /// </summary>
        public override LabelKind LabelKind
        {
            get { return LabelKind.CharacteristicArray; }
        }

        /// <summary>
        /// Gets or sets the MAP array values.
        /// </summary>
        [XmlIgnore]
        public double[] Values
        {
            [DebuggerStepperBoundary]
            get
            {
                return this.mValues;
            }
            [DebuggerStepperBoundary]
            set
            {
                using (CreateCommandStackFrame(@"Values", this.Values == null ? null : this.Values.Clone(),
                    String.Format(App.Properties.Resources.strCharacteristicChanged, this.Name, this.TextUI)))
                {
                    BeginChanges();
                    if (mValues == null)
                    {
                        mValues = new double[value.Length];
                    }

                    for (int i = 0; i < Math.Min(value.Length, mValues.Length); i++)
                    {
                        if (mValues[i] != value[i])
                        {
                            mValues[i] = value[i];
                            mDirty = true;
                        }
                    }
                    CommitChanges();
                }
            }
        }

        /// <summary>
        /// Gets the value that should be displayed to the UI.
        /// </summary>
        /// <returns>Text value suitable for display.</returns>
        protected override string GetTextInternal()
        {
            if (mValues == null)
            {
                return String.Empty;
            }
            StringBuilder sb = new StringBuilder(mValues.Length * 9);
            foreach (var d in mValues)
            {
                sb.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, @"{0}{1}", sb.Length == 0 ? "" : ";", d);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Sets the item using a value in the format as expected by the UI.
        /// </summary>
        /// <param name="value">Value to set.</param>
        protected override void SetTextInternal(string value)
        {
            using (CreateCommandStackFrame(@"Values", this.Values == null ? null : this.Values.Clone(),
                String.Format(App.Properties.Resources.strCharacteristicChanged, this.Name, this.TextUI)))
            {
                BeginChanges();
                string[] s = value.Split(';');
                if (mValues == null)
                {
                    mValues = new double[s.Length];
                }

                for (int i = 0; i < Math.Min(s.Length, mValues.Length); i++)
                {
                    double d;
                    if (!double.TryParse(s[i], System.Globalization.NumberStyles.Float,
                        System.Globalization.CultureInfo.InvariantCulture,out d))
                    {
                        continue;
                    }
                    if (mValues[i] != d)
                    {
                        mValues[i] = d;
                        mDirty = true;
                    }
                }

                CommitChanges();
            }
        }

        /// <summary>
        /// Sets the value arrary. (Synchronized).
        /// </summary>
        /// <param name="index">First index of value to be set.</param>
        /// <param name="value">Value to be set.</param>
        public void SetValue(int index, double value)
        {
            MATPlugin.CallSync(
                new SendOrPostCallback(
                delegate(object o)
                {
                    SetValueInternal(index, value);
                }));
        }

        private void SetValueInternal(int index, double value)
        {
            // Do nothing if the value does not differ from the current value
            if (mValues[index] == value)
            {
                return;
            }

            if (this.Created && this.ReadOnlyInternal == true)
            {
                LogEntry.Create(LogEntry.eLogKind.Error, 0, this.mName, String.Format(App.Properties.Resources.strCharacteristicReadOnly, this.mName));
                return;
            }

            if (this.A2LCharacteristic != null)
            {
                // Do this check only if Limits are valid (for non double value type limits seem to be InValid)
                if (!MATProject.Megaline || (A2LCharacteristic.LowerLimit < A2LCharacteristic.UpperLimit))
                {
                    if ((value < A2LCharacteristic.LowerLimit) || (value > A2LCharacteristic.UpperLimit))
                    {
                        Exception e = new OutOfRangeException(value, A2LCharacteristic.LowerLimit, A2LCharacteristic.UpperLimit);
                        LogEntry.Create(LogEntry.eLogKind.Error, 0, this.mName, e.Message);
                        OnValueChanged(new ValueChangedEventArgs(this));
                        return;
                    }
                }
            }

            if (mQuantisation != null)
            {
                value = mQuantisation.PhysicalToRawToPhysical(value, this.A2LCharacteristic.RecordLayout.FncValues.DataType);
                if (mValues[index] == value)
                {
                    // value is not changed
                    OnValueChanged(new ValueChangedEventArgs(this));
                    return;
                }
            }

            // Set the value
            using (CreateCommandStackFrame(@"Text", (this as IDataSetupItem).Text,
                String.Format(App.Properties.Resources.strCharacteristicChanged, this.Name, this.TextUI)))
            {
                BeginChanges();
                LogValueChanged(mValues[index].ToString(), value.ToString(), String.Format("{0}[{1}]", this.Name, GetHeader(index)));

                mValues[index] = value;
                mDirty = true;
                CommitChanges();
            }
        }

        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <param name="index">Index of the value.</param>
        /// <returns>Element's value.</returns>
        public double GetValue(int index)
        {
            return mValues[index];
        }

        /// <summary>
        /// Gets the field count.
        /// </summary>
        public int Length
        {
            get { return mValues.Length; }
        }

        /// <summary>
        /// Gets the value header.
        /// </summary>
        /// <param name="index">Index</param>
        /// <returns>Header text.</returns>
        public string GetHeader(int index)
        {
            return A2LMegaCharMeasIfData.GetHeader(mIfData, index);
        }

        /// <summary>
        /// Sets the text.
        /// </summary>
        /// <param name="index">Index</param>
        /// <param name="text">Text being set.</param>
        public void SetText(int index, string text)
        {
            SetValue(index, Formatter.FromString(text));
        }

        /// <summary>
        /// Sets the text.
        /// </summary>
        /// <param name="index">Index</param>
        /// <param name="text">Text being set.</param>
        /// <param name="formatter">Formatter being used for the conversion.</param>
        public void SetText(int index, string text, Common.IFormatter formatter)
        {
            if (formatter != null)
            {
                SetValue(index, formatter.FromString(text));
            }
            else
            {
                SetText(index, text);
            }
        }

        /// <summary>
        /// Gets the text value.
        /// </summary>
        /// <param name="index">Index of the item to get.</param>
        /// <returns>Element's value.</returns>
        public string GetText(int index)
        {
            return Formatter.ToString(GetValue(index));
        }

        /// <summary>
        /// Gets the text value.
        /// </summary>
        /// <param name="index">Index of the item to get.</param>
        /// <param name="formatter">Formatter being used for the conversion.</param>
        /// <returns>Element's value.</returns>
        public string GetText(int index, Common.IFormatter formatter)
        {
            if (formatter != null)
            {
                return formatter.ToString(GetValue(index));
            }
            else
            {
                return GetText(index);
            }
        }

        /// <summary>
        /// Gets or sets the formatter kind.
        /// </summary>
        [XmlAttribute]
        [DefaultValue(Common.ePredefinedFormatter.Default)]
        public ePredefinedFormatter FormatterKind
        {
            get
            {
                return Common.FormatterBase.GetKind(mFormatter);
            }
            set
            {
                if (value != ePredefinedFormatter.Default)
                {
                    mFormatter = Common.FormatterBase.Get(value);
                }
                else if (A2LCharacteristic != null)
                {
                    mFormatter = MATProject.GetFormatter(A2LCharacteristic.CompuMethod);
                }
            }
        }
        #endregion

        /// <summary>
        /// Sets an individual element in the value array.
        /// This method must not be called by the UI.
        /// </summary>
        /// <param name="index">Index of the item to set.</param>
        /// <param name="value">Value being set.</param>
        public bool InternalSetValue(int index, double value)
        {
            // Do nothing if the value does not differ from the current value
            if (mValues[index] == value)
            {
                return false;
            }

            BeginChanges();

            LogValueChanged(mValues[index].ToString(), value.ToString(), String.Format("{0}[{1}]", this.Name, index));

            mValues[index] = value;
            mDirty = true;
            CommitChanges();
            return true;
        }

        /// <summary>
        /// Begins a series of changes. Events are not processed until CommitChanges is called.
        /// </summary>
        public void BeginChanges()
        {
            mChanging++;
        }

        /// <summary>
        /// The commits any changes if any have been made.
        /// </summary>
        public void CommitChanges()
        {
            mChanging--;
            if (mChanging == 0 && mDirty)
            {
                OnCommitChanges();
                mDirty = false;
            }
        }

        /// <summary>
        /// Called when the item changes.
        /// </summary>
        protected void OnCommitChanges()
        {
            OnValueChanged(new ValueChangedEventArgs(this));
        }

        #region Event Handling
        /// <summary>
        /// Called when the associated A2L characteristic has changed.
        /// </summary>
        protected override void OnA2LCharacteristicChanged()
        {
            if (A2LCharacteristic != null)
            {
                this.mQuantisation = MATProject.GetQuantisation(A2LCharacteristic.CompuMethod);
            }

            if (mFormatter == null && A2LCharacteristic != null)
            {
                mFormatter = MATProject.GetFormatter(A2LCharacteristic.CompuMethod);
            }

            if (A2LCharacteristic != null)
            {
                if (mValues == null || mValues.Length != A2LCharacteristic.Number)
                {
                    if (mValues == null)
                    {
                        this.mValues = new double[A2LCharacteristic.Number];
                    }
                    else
                    {
                        Array.Resize<double>(ref mValues, A2LCharacteristic.Number);
                    }
                }

                mIfData = A2LCharacteristic.Find<A2LMegaCharacteristicIfData>();

                BeginChanges();

                // We need to ensure that the value gets applied here whether it has been changed or not.
                // Setting this logging handler ensures that value changed history entries do not
                // get logged.
                HistoryEntry.OnLoggingHandler la = delegate(HistoryEntry entry, System.ComponentModel.CancelEventArgs e)
                {
                    ValueChangedHistoryEntry ve = entry as ValueChangedHistoryEntry;
                    e.Cancel = (ve != null);
                };

                HistoryEntry.OnLogging += la;

                for (int i = 0; i < mValues.Length; i++)
                {
                    SetValue(i, mQuantisation.PhysicalToRawToPhysical(mValues[i],
                        A2LCharacteristic.RecordLayout.FncValues.DataType));
                }
                HistoryEntry.OnLogging -= la;

                CommitChanges();
            }
        }
        #endregion
        #region Comparison support
        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <param name="obj">Object to be compared.</param>
        /// <returns>True if the objects are equal, otherwise false.</returns>
        public override bool Equals(object obj)
        {
            if (!base.Equals(obj))
            {
                return false;
            }
            DataSetupItemArray item = obj as DataSetupItemArray;
            return (Common.Helpers.Equals<double>(this.mValues, item.mValues));
        }

        /// <summary>
        /// Returns the hash code for this object.
        /// </summary>
        /// <returns>The hash code for this obeject.</returns>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        #endregion

        #region Data
        private int mChanging;
        private bool mDirty;
        #endregion
    }

    /// <summary>
    /// Wrapper for an ASCII data setup item.
    /// </summary>
    [Guid("7EA39BA8-E6EA-4B72-AECB-EB7E8819DA12")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    [ComDefaultInterface(typeof(ILabelAscii))]
    public class DataSetupItemAscii : DataSetupItem, ILabelAscii
    {
        #region Data
        private string mText = String.Empty;
        #endregion

        #region Comparison support
        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <param name="obj">Object to be compared.</param>
        /// <returns>True if the object are equal, otherwise false.</returns>
        public override bool Equals(object obj)
        {
            if (!base.Equals(obj))
            {
                return false;
            }
            DataSetupItemAscii item = obj as DataSetupItemAscii;
            return (this.Text.CompareTo(item.Text) == 0);
        }

        /// <summary>
        /// Returns the hash code for this object.
        /// </summary>
        /// <returns>The hash code for this object.</returns>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        #endregion

        #region Data Handling
        /// <summary>
        /// Returns a clone of the this instance.
        /// </summary>
        /// <returns>Clone of the item.</returns>
        public override object Clone()
        {
            DataSetupItemAscii clone = base.Clone() as DataSetupItemAscii;
            clone.mText = this.mText;
            return clone;
        }

        /// <summary>
        /// Assigns the value from another item.
        /// </summary>
        /// <param name="source">Other source item.</param>
        /// <returns>True if successful, otherwise false.</returns>
        public override bool AssignFrom(IDataSetupItem source)
        {
            if (source.GetType() != GetType())
            {
                return false;
            }

            using (CreateCommandStackFrame(@"Text", mText))
            {
                InternalSetValue((source as DataSetupItemAscii).Text);
            }
            return true;
        }

        /// <summary>
        /// Assigns binary data to the item and initialises the value.
        /// </summary>
        /// <param name="data">Data to be assigned.</param>
        /// <param name="index">Index of the first item to be assigned.</param>
        /// <returns>True if the item has changed, otherwise false.</returns>
        public override bool AssignFrom(byte[] data, int index)
        {
            return InternalSetValue(Encoding.Default.GetString(data, index, this.A2LCharacteristic.Number).TrimEnd('\0'));
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the item's text.
        /// </summary>
        [XmlAttribute]
        private new string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                base.Text = value;
            }
        }

        /// <summary>
        /// Returns the ADE Label type.
        /// </summary>
        public override LabelKind LabelKind
        {
            get { return LabelKind.CharacteristicAscii; }
        }
        #endregion

        #region DataSetupItem overrides
        /// <summary>
        /// Gets the value that should be displayed to the UI.
        /// </summary>
        /// <returns>Text value suitable for display.</returns>
        protected override string GetTextInternal()
        {
            return mText;
        }

        /// <summary>
        /// Sets the item using a value in the format as expected by the UI.
        /// </summary>
        /// <param name="value">Value to set.</param>
        protected override void SetTextInternal(string value)
        {
            if (this.A2LCharacteristic != null)
            {
                if (value.Length > this.A2LCharacteristic.Number)
                {
                    value = value.Substring(0, this.A2LCharacteristic.Number);
                }
            }

            if (mText == value)
            {
                return;
            }

            using (CreateCommandStackFrame(@"Text", mText,
                String.Format(App.Properties.Resources.strCharacteristicChanged, this.Name, this.TextUI)))
            {
                LogValueChanged(mText, value, null);
                mText = value;
                OnValueChanged(new ValueChangedEventArgs(this));
            }
        }

        /// <summary>
        /// Sets an individual element in the value array.
        /// This method must not be called by the UI.
        /// </summary>
        /// <param name="value">Value being set.</param>

        private bool InternalSetValue(string value)
        {
            if (this.A2LCharacteristic != null)
            {
                if (value.Length > this.A2LCharacteristic.Number)
                {
                    value = value.Substring(0, this.A2LCharacteristic.Number);
                }
            }

            if (mText == value)
            {
                return false;
            }

            LogValueChanged(mText.ToString(), value.ToString(), null);
            mText = value;
            OnValueChanged(new ValueChangedEventArgs(this));
            return true;
        }
        #endregion
    }


    /// <summary>
    /// Wrapper for a double data setup item.
    /// </summary>
    [Guid("72546452-B2EB-4B25-9529-C32B088846B7")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    [ComDefaultInterface(typeof(ILabelDouble))]
    public class DataSetupItemDouble : DataSetupItem, ILabelDouble
    {
        #region Data
        private IFormatter mFormatter;
        private Quantisation mQuantisation;
        private double mValue;

        /// <summary>
        /// Returns a clone of the this instance.
        /// </summary>
        /// <returns>Clone of the item.</returns>
        public override object Clone()
        {
            DataSetupItemDouble clone = base.Clone() as DataSetupItemDouble;
            clone.mValue = this.mValue;
            if (Common.FormatterBase.GetKind(mFormatter) != ePredefinedFormatter.Default)
            {
                clone.mFormatter = mFormatter;
            }
            return clone;
        }

        /// <summary>
        /// Assigns the value from another item.
        /// </summary>
        /// <param name="source">Other source item.</param>
        /// <returns>True if successful, otherwise false.</returns>
        public override bool AssignFrom(IDataSetupItem source)
        {
            if (source.GetType() != GetType())
            {
                return false;
            }

            using (CreateCommandStackFrame(@"Value", mValue))
            {
                this.InternalSetValue((source as DataSetupItemDouble).Value);
            }
            return true;
        }

        /// <summary>
        /// Assigns binary data to the item and initialises the value.
        /// </summary>
        /// <param name="data">Data to be assigned.</param>
        /// <param name="index">Index of the first item to be assigned.</param>
        /// <returns>True if the item has changed, otherwise false.</returns>
        public override bool AssignFrom(byte[] data, int index)
        {
            return InternalSetValue(mQuantisation.ToPhysical(MemoryBuffer.ReadRaw
                (data, this.A2LCharacteristic.RecordLayout.FncValues.DataType, index)));
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets the value formatter.
        /// </summary>
        [DebuggerNonUserCode]
        public IFormatter Formatter
        {
            get
            {
                var x = this.A2LCharacteristic;
                return this.mFormatter;
            }
        }

        /// <summary>
        /// Gets the value quantisation object.
        /// </summary>
        [DebuggerNonUserCode]
        public Quantisation Quantisation
        {
            get
            {
                var x = this.A2LCharacteristic;
                return this.mQuantisation;
            }
        }

        /// <summary>
        /// Returns the ADE Label type.
        /// </summary>
        public override LabelKind LabelKind
        {
            get { return LabelKind.Characteristic; }
        }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        [XmlAttribute]
        [DebuggerNonUserCode]
        public double Value
        {
            get
            {
                return this.mValue;
            }
            set
            {
                MATPlugin.CallSync(
                new SendOrPostCallback(
                delegate(object o)
                {
                    SetValue(value);
                }));
            }
        }

        private void SetValue(double value)
        {
            // Do nothing if the value does not differ from the current value
            if (mValue != value)
            {
                // Do nothing if the setup item is read-only
                if (this.Created && this.ReadOnlyInternal == true)
                {
                    LogEntry.Create(LogEntry.eLogKind.Error, 0, this.mName, String.Format(App.Properties.Resources.strCharacteristicReadOnly, this.mName));
                    return;
                }

                if (this.A2LCharacteristic != null)
                {
                    // Do this check only if Limits are valid (for non double value type limits seem to be InValid)                        
                    if (!MATProject.Megaline || (A2LCharacteristic.LowerLimit < A2LCharacteristic.UpperLimit))
                    {
                        if ((value < A2LCharacteristic.LowerLimit) || (value > A2LCharacteristic.UpperLimit))
                        {
                            Exception e = new OutOfRangeException(value, A2LCharacteristic.LowerLimit, A2LCharacteristic.UpperLimit);
                            LogEntry.Create(LogEntry.eLogKind.Error, 0, this.mName, e.Message);
                            OnValueChanged(new ValueChangedEventArgs(this));
                            return;
                        }
                    }
                }

                if (mQuantisation != null)
                {
                    value = mQuantisation.PhysicalToRawToPhysical(value, this.A2LCharacteristic.RecordLayout.FncValues.DataType);
                    if (mValue == value)
                    {
                        // value is not changed
                        OnValueChanged(new ValueChangedEventArgs(this));
                        return;
                    }
                }

                string oldText;

                using (CreateCommandStackFrame(@"Value", mValue,
                        String.Format(App.Properties.Resources.strCharacteristicChanged, this.Name, this.TextUI)))
                {
                    oldText = GetText(Formatter);
                    mValue = value;
                    LogValueChanged(oldText, GetText(Formatter), null);
                    OnValueChanged(new ValueChangedEventArgs(this));
                }
            }
        }

        /// <summary>
        /// Gets or sets the formatter kind.
        /// </summary>
        [XmlAttribute]
        [DefaultValue(ePredefinedFormatter.Default)]
        public ePredefinedFormatter FormatterKind
        {
            get
            {
                return Common.FormatterBase.GetKind(mFormatter);
            }
            set
            {
                if (value != ePredefinedFormatter.Default)
                {
                    mFormatter = Common.FormatterBase.Get(value);
                }
                else if (A2LCharacteristic != null)
                {
                    mFormatter = MATProject.GetFormatter(A2LCharacteristic.CompuMethod);
                }
            }
        }
        #endregion

        /// <summary>
        /// Gets the value that should be displayed to the UI.
        /// </summary>
        /// <returns>Text value suitable for display.</returns>
        protected override string GetTextInternal()
        {
            return mFormatter == null ? Value.ToString() : mFormatter.ToString(Value);
        }

        /// <summary>
        /// Sets the item using a value in the format as expected by the UI.
        /// </summary>
        /// <param name="value">Value to set.</param>
        protected override void SetTextInternal(string value)
        {
            if (mFormatter != null)
            {
                Value = mFormatter.FromString(value);
            }
            else
            {
                Value = Convert.ToDouble(value);
            }
        }

        /// <summary>
        /// Sets an individual element in the value array.
        /// This method must not be called by the UI.
        /// </summary>
        /// <param name="value">Value being set.</param>

        public bool InternalSetValue(double value)
        {
            if (!mIgnoreLimits && this.A2LCharacteristic != null && value != this.A2LCharacteristic.LowerLimit &&
                this.A2LCharacteristic.LowerLimit == this.A2LCharacteristic.UpperLimit &&
                this.DataSetup.Firmware.GetFirmwareCodePage(this.A2LCharacteristic.Address,
                (int)(A2LCharacteristic.RecordLayout.FncValues.DataType & eA2LDataType.SizeMask)) == null)
            {
                value = this.A2LCharacteristic.LowerLimit;
            }

            // Do nothing if the value does not differ from the current value
            if (mValue == value)
            {
                return false;
            }

            LogValueChanged(mValue.ToString(), value.ToString(), null);

            mValue = value;
            OnValueChanged(new ValueChangedEventArgs(this));
            return true;
        }

        #region Event Handling
        /// <summary>
        /// Called when the associated A2L characteristic has changed.
        /// </summary>
        protected override void OnA2LCharacteristicChanged()
        {
            if (this.A2LCharacteristic != null)
            {
                if (!mIgnoreLimits && mValue != this.A2LCharacteristic.LowerLimit &&
                    this.A2LCharacteristic.LowerLimit == this.A2LCharacteristic.UpperLimit &&
                    this.DataSetup.Firmware.GetFirmwareCodePage(this.A2LCharacteristic.Address,
                    (int)(A2LCharacteristic.RecordLayout.FncValues.DataType & eA2LDataType.SizeMask)) == null)
                {
                    InternalSetValue(this.A2LCharacteristic.LowerLimit);
                }

                this.mQuantisation = MATProject.GetQuantisation(A2LCharacteristic.CompuMethod);

                if (mFormatter == null)
                {
                    this.mFormatter = MATProject.GetFormatter(A2LCharacteristic.CompuMethod);
                }

                // Reset the value with the new datatype.
                this.Value = mQuantisation.PhysicalToRawToPhysical(mValue,
                        this.A2LCharacteristic.RecordLayout.FncValues.DataType);
            }
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Gets the text value using the specified formatter.
        /// </summary>
        /// <param name="formatter">Formatter being used for the conversion.</param>
        /// <returns>Text value of the item.</returns>
        public string GetText(IFormatter formatter)
        {
            return formatter == null ? Text : formatter.ToString(Value);
        }

        /// <summary>
        /// Sets the text value using the specified formatter.
        /// </summary>
        /// <param name="text">Value to be set.</param>
        /// <param name="formatter">Formatter being used for the conversion.</param>
        public void SetText(string text, IFormatter formatter)
        {
            if (formatter != null)
            {
                this.Value = formatter.FromString(text);
            }
            else
            {
                Text = text;
            }
        }
#endregion
        #region Comparison support
        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <param name="obj">Object to be compared.</param>
        /// <returns>True if the objects are equal, otherwise false.</returns>
        public override bool Equals(object obj)
        {
            if (!base.Equals(obj))
            {
                return false;
            }
            DataSetupItemDouble item = obj as DataSetupItemDouble;
            return (Value == item.Value);
        }

        /// <summary>
        /// Returns the hash code for this object.
        /// </summary>
        /// <returns>The hash code for this object.</returns>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        #endregion
    }
}
