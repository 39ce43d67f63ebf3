/*
 * Provides the common behaviour of a data element whose value, limits, formatting and raw bytes
 * are supplied by derived classes. Two triggers switch value-change propagation through the
 * abstract EnableValueChangedNotification: the MeasurementEnabled setter, and the first
 * subscription to or the last removal from ValueChanged. Derived classes report new values through
 * OnValueChanged. It first pings the single ValueChangedListener for characteristics, then raises
 * ValueChanged. The UserDefinedLabel setter moves the PropertyChanged subscription from the old
 * label to the new one. Dispose runs only once: it detaches the label and then raises Disposed.
 */
using Common;
using Common.Framework.Document;
using MAT.COM;
using MAT.Document;
using Common.A2L;
using System.ComponentModel;
using System;
using System.Runtime.Serialization;

namespace MAT.Data
{
    /// <summary>
    /// Abstract base that every element of a data provider derives from; derived classes supply all
    /// value, limit and conversion members, while this class owns event wiring, label tracking and
    /// disposal.
    /// </summary>
    public abstract class MATDataElement : SmartObject, ILabel, IDataElement, IRawDataGet
    {
        #region Constructor

        /// <summary>
        /// Internal, so elements can only be created inside this assembly; the provider reference
        /// is kept as given and exposed through DataProvider.
        /// </summary>
        internal MATDataElement(MATDataProvider dataProvider)
        {
            this.mDataProvider = dataProvider;
        }

        #endregion

        #region Fields

        //浅拷贝
        protected MATDataProvider mDataProvider;

        /// <summary>
        /// Holds the last value written through MeasurementEnabled; it starts false, so gathering
        /// is off until a caller enables it.
        /// </summary>
        private bool mMeasurementEnabled = false;
        /// <summary>
        /// Single listener, not a multicast list; assigning a new one replaces the previous one.
        /// </summary>
        private IValueChangedListener mValueChangedListener = null;

        #endregion
        #region Properties


        /// <summary>
        /// Gets the data provider of the element.
        /// </summary>
        public IDataProvider DataProvider
        {
            get { return mDataProvider; }
        }


        /// <summary>
        /// Gets the name of the data element.
        /// </summary>
        public abstract string Name { get; }

        /// <summary>
        /// Gets the current physical unit of the value.
        /// </summary>
        public abstract string Unit { get; }

        /// <summary>
        /// Gets the description of the value.
        /// </summary>
        public abstract string Description { get; }


        /// <summary>
        /// Gets the current (applied) formatter of the data element.
        /// </summary>
        public abstract Common.IFormatter Formatter { get; }

        /// <summary>
        /// Gets or sets the predefined formatter for the value.
        /// </summary>
        public abstract ePredefinedFormatter FormatterKind { get; set; }

        /// <summary>
        /// Returns the abstract Size, which is the minimum number of bytes GetRawData needs after
        /// its offset.
        /// </summary>
        public int RawSize
        {
            get { return Size; }
        }

        /// <summary>
        /// Gets or sets a value indicating if the measurement data gathering of the element should be enabled.
        /// </summary>
        public bool MeasurementEnabled
        {
            get { return mMeasurementEnabled; }
            set
            {
                // The field is stored before the notification switch, so a derived
                // EnableValueChangedNotification already sees the new state. The value is passed
                // on whether or not ValueChanged handlers are registered.
                mMeasurementEnabled = value;
                EnableValueChangedNotification(value);
            }
        }
        public IValueChangedListener ValueChangedListener
        {
            get { return mValueChangedListener; }
            set
            {
                // Assigning the same reference again does nothing; there is no other side effect
                // either way.
                if (mValueChangedListener != value)
                {
                    mValueChangedListener = value;
                }
            }
        }
        /// <summary>
        /// Called by derived classes when a new value arrives. The listener is told only when this
        /// element is an IDataCharacteristic, while ValueChanged subscribers are raised for every
        /// element kind.
        /// </summary>
        protected void OnValueChanged(ValueChangedEventArgs e)
        {
            if (ValueChangedListener != null)
            {
                if (this is IDataCharacteristic)
                    ValueChangedListener.OnValueReceived();
            }
            if (this.mValueChanged != null)
                this.mValueChanged(this, e);
        }

        /// <summary>
        /// Enables/disables the propagation of ValueChanged events.
        /// </summary>
        /// <param name="enable"></param>
        protected abstract void EnableValueChangedNotification(bool enable);

        #region IDataElement Members

        /// <summary>
        /// Explicit interface member that returns the same label object as the typed
        /// UserDefinedLabel property.
        /// </summary>
        object IDataElement.UserDefinedLabel
        {
            get { return mUserDefinedLabel; }
        }

        /// <summary>
        /// Gets or sets the user defined label of the element.
        /// </summary>
        public UserDefinedLabel UserDefinedLabel
        {
            get { return mUserDefinedLabel; }
            set
            {
                // Unhooks the handler from the old label first, so a replaced label no longer
                // drives mUserDefinedLabel_PropertyChanged. Assigning null only detaches.
                if (mUserDefinedLabel != null)
                {
                    mUserDefinedLabel.PropertyChanged -= new PropertyChangedEventHandler(mUserDefinedLabel_PropertyChanged);
                }

                mUserDefinedLabel = value;

                if (mUserDefinedLabel != null)
                {
                    mUserDefinedLabel.PropertyChanged += new PropertyChangedEventHandler(mUserDefinedLabel_PropertyChanged);
                }
            }
        }

        #endregion

        #region Value conversion

        /// <summary>
        /// Gets the current lower limit. If no limit can be defined (double.NaN), 
        /// this is the minimum value the physical data type can store.
        /// </summary>
        public abstract double LowerLimit { get; }

        /// <summary>
        /// Gets the current upper limit. If no limit can be defined (double.NaN), 
        /// this is the maximum value the physical data type can store.
        /// </summary>
        public abstract double UpperLimit { get; }

        /// <summary>
        /// Gets the data size (in bytes).
        /// </summary>
        public abstract int Size { get; }

        /// <summary>
        /// Gets the data quantisation int he table (for numeric data types).
        /// </summary>
        public abstract Quantisation Quantisation { get; }

        /// <summary>
        /// Gets the defined data type (the eA2LDataType = Common.A2L) .
        /// </summary>
        public abstract eA2LDataType DataType { get; }

        /// <summary>
        /// Gets the current value as byte[]
        /// </summary>
        /// <param name="array">
        /// The array to put the value into. Its size must be at least <see cref="MATDataElement.Size"/>.
        /// </param>
        /// <param name="offset">
        /// The offset in the array where to write the data to.
        /// </param>
        public abstract void GetRawData(byte[] array, int offset);

        #endregion

        #region ILabel Members

        /// <summary>
        /// Gets/Sets the value in text form.
        /// </summary>
        public abstract string Text { get; set; }

        /// <summary>
        /// Described in IDataElement.
        /// </summary>
        public abstract string TextUI { get; set; }

        /// <summary>
        /// Gets the labelkind of the data element as defined in the measurement model.
        /// </summary>
        public abstract LabelKind LabelKind { get; }

        /// <summary>
        /// Described in <see cref="IDataElement"/>
        /// </summary>
        public abstract bool ReadOnlyUI { get; }

        #region ValueChanged handling

        /// <summary>
        /// Occurs when the element value changes.
        /// </summary>
        /// <remarks>
        /// Warning: This event is only raised if the element is not derived.
        /// </remarks>
        public event EventHandler<ValueChangedEventArgs> ValueChanged
        {
            add
            {
                // Only the first subscriber switches propagation on. For example, adding A calls
                // EnableValueChangedNotification(true); adding B makes no call; removing A leaves
                // B and makes no call; removing B leaves none and calls it with false.
                if (mValueChanged == null) //first ValueChanged registration?
                {
                    mValueChanged += value;
                    EnableValueChangedNotification(true);
                }
                else
                {
                    mValueChanged += value;
                }
            }
            remove
            {
                mValueChanged -= value;

                // This check also holds after removing a handler that was never added, if none
                // remain; in that case propagation is switched off again.
                if (mValueChanged == null) //all ValueChanged receivers unregistered?
                {
                    EnableValueChangedNotification(false);
                }
            }
        }
        /// <summary>
        /// Backing multicast delegate for ValueChanged; OnValueChanged invokes it directly.
        /// </summary>
        event EventHandler<ValueChangedEventArgs> mValueChanged;

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Lets derived classes raise PropertyChanged with this element as the sender; nothing
        /// happens when no handler is attached.
        /// </summary>
        protected void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, e);
        }
        /// <summary>
        /// Handles property changes of the user defined label.
        /// </summary>
        protected abstract void mUserDefinedLabel_PropertyChanged(object sender, PropertyChangedEventArgs e);


        #endregion

        #region IDisposable Members

        protected override bool DisposeOnUnlock
        {
            get { return false; }
        }

        private bool mIsDisposed = false;
        private MAT.Document.UserDefinedLabel mUserDefinedLabel = null;

        /// <summary>
        /// The flag is set before Dispose(true) runs, so a re-entrant call from a Disposed handler
        /// returns immediately instead of recursing.
        /// </summary>
        public void Dispose()
        {
            //We can be called multiple times. Ignore the calls after the first one.
            if (mIsDisposed == false)
            {
                mIsDisposed = true;
                this.Dispose(true);
                GC.SuppressFinalize(this);
            }
        }

        protected virtual void Dispose(bool bDisposing)
        {
            // Routes through the property setter, so the PropertyChanged handler is removed from
            // the current label before subscribers learn of the disposal.
            UserDefinedLabel = null;

            // Raised last, after this class has released its label, so handlers see an element
            // that is already detached.
            this.Disposed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Is raised when the element has got disposed.
        /// </summary>
        public event EventHandler Disposed;

        #endregion

        #region ILabel Members


        /// <summary>
        /// Returns a new LabelObserver bound to this element on every call; nothing is cached or
        /// tracked here.
        /// </summary>
        public LabelObserver CreateObserver()
        {
            return new LabelObserver(this);
        }

        #endregion

        #endregion
    }
}
