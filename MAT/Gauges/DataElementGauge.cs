/*
 * Binds a gauge to a named data element from a data provider and relays that element's value
 * changes to its own listeners. The label name is the lasting link. The element is looked up by
 * that name when the gauge is created, when the provider changes, and when an element is added or
 * renamed while nothing is bound. Setting Value moves subscriptions from the old element to the
 * new one, copies its name back into the label, and refreshes the formatter and notifications
 * through OnChannelChanged. The element's ValueChanged is only subscribed while this gauge's own
 * ValueChanged event has listeners.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel;
using Common;
using MAT.Document;
using App.Properties;
using IDataProvider = MAT.Data.IDataProvider;
using IDataElement = MAT.Data.IDataElement;
using IDataChannel = MAT.Data.IDataChannel;
using DataChannelLocker = MAT.Data.DataChannelLocker;
using System.Drawing.Design;
using Common.Framework.Document;

namespace MAT.Gauges
{
	public class DataElementGauge : Gauge
	{
		private string mLabelName;
		private IFormatter mFormatter;
		private DataChannelLocker mLocker = new DataChannelLocker();
		private DataProvider mDataProvider;
		private IValueGet mValue;
		private int mCaptionHeight;
		private ePredefinedFormatter mFormatterKind;
		private IDataProvider mIDataProvider;

		public DataElementGauge()
			: base()
		{
		}

		[XmlAttribute] [RuntimeProperty(RuntimePropertyKind.Skin)] [Category("Gauge")]
		public int CaptionHeight
		{
			get
			{ return mCaptionHeight; }

			set
			{
				if (mCaptionHeight != value)
				{
					using (CreateCommandStackFrame("CaptionHeight", mCaptionHeight, "Translate: Horizontal relation changed"))
					{
						mCaptionHeight = value;
						OnPropertyChanged(new ItemPropertyChangedEventArgs("CaptionHeight", mCaptionHeight));
					}
				}
			}
		}

		[Category("DataProvider"), XmlIgnore, RuntimeProperty]
		public DataProvider DataProvider
		{
			get { return mDataProvider; }
			set
			{
				// The provider's change event moves from the old provider to the new one;
				// OnDataProviderChanged then looks Value up again by label.
				using (CreateCommandStackFrame("DataProvider", mDataProvider, Resources.strDataProviderChanged))
				{
					if (mDataProvider != null)
					{ mDataProvider.DataProviderChanged -= DataProvider_DataProviderChanged; }

					mDataProvider = value;

					if (mDataProvider != null)
					{ mDataProvider.DataProviderChanged += DataProvider_DataProviderChanged; }

					OnDataProviderChanged();
				}
			}
		}

		[XmlIgnore]
		public IDataChannel DataChannel
		{
			get { return mLocker.DataChannel; }
			set { mLocker.DataChannel = value; }
		}

		[RuntimeProperty, Category("DataProvider"), XmlAttribute]
		public string LabelName
		{
			get { return mLabelName; }

			set
			{
				// An equal name is only skipped while bound; with Value null, assigning the same
				// name retries the lookup.
				if (value == mLabelName && Value != null)
				{ return; }
				using (CreateCommandStackFrame("LabelName", mLabelName, Resources.strLabelChanged))
				{
					mLabelName = value;

					// Before creation the name is only stored, and OnCreate resolves it later.
					if (Created)
					{
						if (mIDataProvider != null)
						{ Value = mIDataProvider.DataElements[mLabelName]; }
					}

					OnChannelChanged();
				}
			}
		}

		[XmlIgnore]
		public IValueGet Value
		{
			get
			{ return mValue; }

			set
			{
				if (mValue != value)
				{
					if (mValue != null)
					{
						// The element's ValueChanged is hooked only while this gauge has
						// listeners, as in the event accessors below, so the unhook uses the same
						// test.
						if (mValueChanged != null)
						{ mValue.ValueChanged -= DataElement_ValueChanged; }

						mValue.PropertyChanged -= DataElement_PropertyChanged;
						mValue.Disposed -= DataElement_Disposed;
					}

					mValue = value;

					if (mValue != null)
					{
						if (mValueChanged != null)
						{ mValue.ValueChanged += DataElement_ValueChanged; }

						mValue.PropertyChanged += DataElement_PropertyChanged;
						mValue.Disposed += DataElement_Disposed;

						// Writing the field directly keeps LabelName in step with the bound
						// element without the LabelName setter's undo frame.
						mLabelName = mValue.Name;

						// Setting DataProvider re-enters OnDataProviderChanged, which assigns
						// Value by the name just copied. If that lookup yields this same element,
						// the inner assignment does nothing.
						if (Created && value is IDataElement)
						{ DataProvider = Workbook.GetDataProvider((value as MAT.Data.IDataElement).DataProvider); }
					}

					// Null when the element is not an IDataChannel.
					DataChannel = mValue as IDataChannel;

					OnChannelChanged();
				}
			}
		}

		public IFormatter Formatter
		{
			get
			{
				// An explicit formatter wins; otherwise the element's formatter, and with no
				// element the field as it stands, possibly null.
				if (mValue == null || mFormatter != null)
				{ return mFormatter; }
				else
				{ return mValue.Formatter; }
			}
		}

		[RuntimeProperty, DefaultValue(ePredefinedFormatter.Default), Category("Gauge"), XmlAttribute, RefreshProperties(RefreshProperties.Repaint)]
		public ePredefinedFormatter FormatterKind
		{
			get
			{ return mFormatterKind; }

			set
			{
				if (mFormatterKind == value)
				{ return; }

				using (CreateCommandStackFrame("FormatterKind", FormatterKind, string.Format(Resources.strUndoFormatterKindChanged, FormatterKind)))
				{
					mFormatterKind = value;
					// Default clears the override so formatting follows the element's own
					// formatter again.
					mFormatter = mFormatterKind == ePredefinedFormatter.Default ? null : FormatterBase.Get(mFormatterKind);

					if (mValue != null)
					{ mValue.FormatterKind = mFormatterKind; }

					OnValueChanged(new ValueChangedEventArgs(mValue));
				}
			}
		}

		// *************************************************
		// EVENTHANDLERS
		// *************************************************

		private void DataProvider_DataProviderChanged(object sender, EventArgs e)
		{ OnDataProviderChanged(); }

		private void DataElement_Disposed(object sender, EventArgs e)
		{ Value = null; }

		private void DataElement_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				case "Name":
				case "A2LElement":
					{
						// Clearing first forces the setter past its equality check, so the same
						// element is rebound and its name and formatter are read again.
						Value = null;
						Value = sender as IValueGet;
						break;
					}

				case "Unit":
					{ OnPropertyChanged(new ItemPropertyChangedEventArgs("Value", mValue)); }
					break;

				case "Formatter":
					{
						// The element's formatter is only followed when no formatter kind has been
						// chosen on the gauge.
						if (mFormatterKind == ePredefinedFormatter.Default)
						{
							mFormatter = (sender as IValueGet).Formatter;
							OnValueChanged(new ValueChangedEventArgs(sender as IValueGet));
						}
						break;
					}
			}
		}


		private void DataElement_ValueChanged(object sender, ValueChangedEventArgs e)
		{ OnValueChanged(e); }

		// *************************************************
		// METHODS
		// *************************************************

		protected virtual void OnDataProviderChanged()
		{
			// Handlers are taken off the old provider's element list before switching, so a
			// provider is never listened to twice.
			if (mIDataProvider != null)
			{
				mIDataProvider.DataElements.ItemAdded -= DataElements_ItemAdded;
				mIDataProvider.DataElements.ItemPropertyChanged -= DataElements_ItemPropertyChanged;
			}

			mIDataProvider = mDataProvider == null ? null : mDataProvider.IDataProvider;

			if (mIDataProvider == null)
			{ Value = null; }
			else
			{ Value = mDataProvider.IDataProvider.DataElements[mLabelName]; }

			if (mIDataProvider != null)
			{
				mIDataProvider.DataElements.ItemAdded += DataElements_ItemAdded;
				mIDataProvider.DataElements.ItemPropertyChanged += DataElements_ItemPropertyChanged;
			}

			OnChannelChanged();
		}

		private void DataElements_ItemAdded(object sender, SmartListEventArgs e)
		{
			// Lets a gauge whose element did not exist yet bind once an element appears under its
			// label.
			if (Value == null)
			{ Value = mIDataProvider.DataElements[mLabelName]; }
		}

		private void DataElements_ItemPropertyChanged(object sender, ItemPropertyChangedEventArgs e)
		{
			// A rename can make an element match the stored label, so the lookup is retried while
			// unbound.
			if (Value == null && e.PropertyName == "Name")
			{ Value = mIDataProvider.DataElements[mLabelName]; }
		}

		protected virtual void OnChannelChanged()
		{
			if (mValue != null && FormatterKind == ePredefinedFormatter.Default)
			{ mFormatter = mValue.Formatter; }
			else if (mFormatter == null)
			{ mFormatter = new Common.Formatter.NumberFormatter(); }

			OnPropertyChanged(new ItemPropertyChangedEventArgs("Value", mValue));
			OnValueChanged(new ValueChangedEventArgs(mValue));
		}

		// *************************************************
		// EVENTS
		// *************************************************

		public event EventHandler<ValueChangedEventArgs> ValueChanged
		{
			add
			{
				// Only the first subscriber hooks the element; later ones just join the delegate.
				if (mValueChanged == null)
				{
					mValueChanged += value;

					if (mValue != null)
					{ mValue.ValueChanged += DataElement_ValueChanged; }
				}
				else
				{ mValueChanged += value; }
			}

			remove
			{
				mValueChanged -= value;

				// When the last subscriber leaves, the element is unhooked so it no longer calls
				// into this gauge.
				if (mValueChanged == null && mValue != null)
				{ mValue.ValueChanged -= DataElement_ValueChanged; }
			}
		}

		private event EventHandler<ValueChangedEventArgs> mValueChanged;

		protected virtual void OnValueChanged(ValueChangedEventArgs e)
		{
			if (mValueChanged != null)
			{ mValueChanged(this, e); }
		}

		// *************************************************
		// OVERRIDES
		// *************************************************

		protected override void OnCreate()
		{
			// Without a provider, the workbook's current one is taken through the setter. An
			// existing one is re-hooked with remove-then-add so the handler is attached once.
			if (DataProvider == null)
			{ DataProvider = Workbook.CurrentDataProvider; }
			else
			{
				mDataProvider.DataProviderChanged -= DataProvider_DataProviderChanged;
				mDataProvider.DataProviderChanged += DataProvider_DataProviderChanged;
				mIDataProvider = mDataProvider.IDataProvider;
			}

			if (mIDataProvider != null)
			{
				Value = mIDataProvider.DataElements[mLabelName];
				// Remove-then-add keeps a single subscription even if OnDataProviderChanged
				// already attached these handlers.
				mIDataProvider.DataElements.ItemAdded -= DataElements_ItemAdded;
				mIDataProvider.DataElements.ItemPropertyChanged -= DataElements_ItemPropertyChanged;
				mIDataProvider.DataElements.ItemAdded += DataElements_ItemAdded;
				mIDataProvider.DataElements.ItemPropertyChanged += DataElements_ItemPropertyChanged;
			}

			base.OnCreate();
		}

		protected override void OnDestroy()
		{
			if (mDataProvider != null)
			{ mDataProvider.DataProviderChanged -= DataProvider_DataProviderChanged; }

			if (mIDataProvider != null)
			{
				mIDataProvider.DataElements.ItemAdded -= DataElements_ItemAdded;
				mIDataProvider.DataElements.ItemPropertyChanged -= DataElements_ItemPropertyChanged;
			}

			// Clearing Value detaches every element handler through the setter before the base
			// teardown.
			Value = null;
			base.OnDestroy();
		}
	}
}
