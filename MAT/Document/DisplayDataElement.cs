/*
 * Presents a measurement from a calibration description as a read-only data element. Name,
 * description, limits, data type and unit are read straight from the measurement and its
 * computation method, and no value, formatter or data provider is offered. The quantisation is
 * looked up once at construction, the address is resolved lazily on first read, and the number
 * layout is parsed from the format string on each read. Subclasses supply only the source label
 * that FullName puts in front of the name.
 */
namespace MAT.Document
{
    using Common;
    using Common.A2L;
    using MAT.Data;
    using System;
    using System.ComponentModel;

    /// <summary>
    /// Abstract so that each subclass fixes Source; every other member is shared.
    /// </summary>
    public abstract class DisplayDataElement : IDataElement, IValueGet, INotifyPropertyChanged
    {
        private A2LMeasurement mA2LMeasurement;
        private int mAddress;
        private MAT.Data.Quantisation mQuantisation;
        private UserDefinedLabel mUserDefinedLabel;

        public DisplayDataElement(A2LMeasurement a2LMeasurement, UserDefinedLabel userDefinedLabel)
        {
            this.mA2LMeasurement = a2LMeasurement;
            this.mUserDefinedLabel = userDefinedLabel;
            // Needs a non-null measurement with a computation method, and the result is kept for
            // the Quantisation property.
            this.mQuantisation = MATProject.GetQuantisation(this.mA2LMeasurement.CompuMethod);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Both accessors ignore the handler, so subscribing has no effect and no value change is
        /// ever reported.
        /// </summary>
        public event EventHandler<ValueChangedEventArgs> ValueChanged
        {
            add
            {
            }
            remove
            {
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Like ValueChanged, handlers are dropped and never raised.
        /// </summary>
        public event EventHandler Disposed
        {
            add
            {
            }
            remove
            {
            }
        }

        public string Description
        {
            get
            {
                return this.mA2LMeasurement.Description;
            }
        }

        public int Address
        {
            get
            {
                // Zero means not yet resolved, so the CCP address is tried first and then KWP; if
                // both give zero, the lookup is repeated on every read.
                if (this.mAddress == 0)
                {
                    this.mAddress = this.mA2LMeasurement.AddressFor("CCP");
                }
                if (this.mAddress == 0)
                {
                    this.mAddress = this.mA2LMeasurement.AddressFor("KWP");
                }
                return this.mAddress;
            }
        }

        public eA2LDataType DataType
        {
            get
            {
                return this.mA2LMeasurement.DataType;
            }
        }

        public MAT.Data.IDataProvider DataProvider
        {
            get
            {
                return null;
            }
        }

        public string FullName
        {
            get
            {
                // For example, Source ECU and Name N give ECU\N.
                return string.Format("{0}\\{1}", this.Source, this.Name);
            }
        }

        public ePredefinedFormatter FormatterKind
        {
            get
            {
                return ePredefinedFormatter.Unknown;
            }
            set
            {
            }
        }

        public IFormatter Formatter
        {
            get
            {
                return null;
            }
        }

        public LabelKind LabelKind
        {
            get
            {
                return MAT.Document.LabelKind.Measurement;
            }
        }

        public double LowerLimit
        {
            get
            {
                return this.mA2LMeasurement.LowerLimit;
            }
        }

        public string Name
        {
            get
            {
                return this.mA2LMeasurement.Name;
            }
        }

        public int NumberDecimals
        {
            get
            {
                // Splitting a format such as %8.3 on %, ., f and F, with empty parts removed,
                // gives 8 and 3; the second part is the decimal count, so the format must contain
                // a precision.
                return int.Parse(this.mA2LMeasurement.CompuMethod.Format.Split(new char[] { '%', '.', 'f', 'F' }, StringSplitOptions.RemoveEmptyEntries)[1]);
            }
        }

        public int NumberLength
        {
            get
            {
                // The first part of the same split is the total width, which is 8 in the %8.3
                // example.
                return int.Parse(this.mA2LMeasurement.CompuMethod.Format.Split(new char[] { '%', '.', 'f', 'F' }, StringSplitOptions.RemoveEmptyEntries)[0]);
            }
        }

        public MAT.Data.Quantisation Quantisation
        {
            get
            {
                return this.mQuantisation;
            }
        }

        public abstract string Source { get; }

        public string Text
        {
            get
            {
                return "<not supported>";
            }
        }

        public double UpperLimit
        {
            get
            {
                return this.mA2LMeasurement.UpperLimit;
            }
        }

        public string Unit
        {
            get
            {
                return this.mA2LMeasurement.CompuMethod.Unit;
            }
        }

        public object UserDefinedLabel
        {
            get
            {
                return this.mUserDefinedLabel;
            }
        }
    }
}
