/*
 * A data element gauge that shows a value as text, with font size, multi-line, caption and
 * unit-width options. The constructor takes its initial size, caption height and unit width from
 * the current application settings. The property grid hides the formatter choice unless the bound
 * value is scalar, and hides the text options unless it is ASCII. When a non-ASCII value arrives,
 * Multiline and ShowCaption are reset before the change goes on to listeners.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Xml.Serialization;
using Common;
using MAT.Document;
using Common.Framework.Document;
using Common.Framework.Localisation;

namespace MAT.Gauges
{
	[LocalizedObject("App.MAT.Document.DocumentItems", typeof(ValueGauge))]
	public class ValueGauge : MAT.Gauges.DataElementGauge
	{
		private int mFontSize = 10;
		private bool mMultiline = false;
		private bool mShowCaption = true;
		private int mUnitWidth;

		public ValueGauge()
			: base()
		{
			// Assigned through the setters, so UnitWidth's lower limit applies to the stored
			// setting too.
			Bounds = new Rectangle(Point.Empty, App.Properties.Settings.Current.Label_Size);
			CaptionHeight = App.Properties.Settings.Current.Label_CaptionHeight;
			UnitWidth = App.Properties.Settings.Current.Label_UnitWidth;
		}

		// *************************************************
		// OVERRIDES
		// *************************************************

		protected override PropertyDescriptorCollection FilterProperties(PropertyDescriptorCollection properties)
		{
			// Works on a copy, so removing entries leaves the caller's collection untouched.
			PropertyDescriptor[] newProperties = new PropertyDescriptor[properties.Count];
			properties.CopyTo(newProperties, 0);

			properties = new PropertyDescriptorCollection(newProperties);

			// The formatter choice only applies to scalar values.
			if (!(Value is IValueGetScalar))
			{ properties.Remove(properties.Find("FormatterKind", true)); }

			// Font size, multi-line and caption are text options, offered only for ASCII values.
			if (!(Value is IValueGetAscii))
			{
				properties.Remove(properties.Find("FontSize", true));
				properties.Remove(properties.Find("Multiline", true));
				properties.Remove(properties.Find("ShowCaption", true));
			}

			return properties;
		}

		// *************************************************
		// METHODS
		// *************************************************

		public object Clone()
		{ return new ValueGauge { Bounds = Bounds, LabelName = this.LabelName }; }

		// *************************************************
		// EVENTHANDLERS
		// *************************************************


		protected override void OnValueChanged(ValueChangedEventArgs e)
		{
			// A null value leaves the options alone; any other non-ASCII value forces single-line
			// with caption.
			if (e.ValueObject != null && !(e.ValueObject is IValueGetAscii))
			{
				Multiline = false;
				ShowCaption = true;
			}

			base.OnValueChanged(e);
		}

		// *************************************************
		// PROPERTIES
		// *************************************************

		[XmlAttribute, RuntimeProperty, Category("Gauge"), DefaultValue(10)]
		public int FontSize
		{
			get
			{ return mFontSize; }

			set
			{
				if (mFontSize == value)
				{ return; }

				using (CreateCommandStackFrame("FontSize", mFontSize, "Translate: FontSize changed"))
				{
					mFontSize = value;
					OnPropertyChanged(new ItemPropertyChangedEventArgs("FontSize", mFontSize));
				}
			}
		}

		[RuntimeProperty, Category("Gauge"), DefaultValue(false), XmlAttribute]
		public bool Multiline
		{
			get
			{ return mMultiline; }

			set
			{
				if (mMultiline == value)
				{ return; }

				using (CreateCommandStackFrame("Multiline", mMultiline, "Translate: Multiline changed"))
				{
					mMultiline = value;
					OnPropertyChanged(new ItemPropertyChangedEventArgs("Multiline", mMultiline));
				}
			}
		}

		[RuntimeProperty, Category("Gauge"), DefaultValue(true), XmlAttribute]
		public bool ShowCaption
		{
			get
			{ return mShowCaption; }

			set
			{
				if (mShowCaption == value)
				{ return; }

				using (CreateCommandStackFrame("ShowCaption", mShowCaption, "Translate: ShowCaption changed"))
				{
					mShowCaption = value;
					OnPropertyChanged(new ItemPropertyChangedEventArgs("ShowCaption", mShowCaption));
				}
			}
		}

		[XmlAttribute, Category("Gauge")]
		[RuntimeProperty(RuntimePropertyKind.Skin)]
		public int UnitWidth
		{
			get { return mUnitWidth; }

			set
			{
				// Values below 5 become 20. Example: 3 is stored as 20, while 5 is kept.
				if (value < 5)
				{ value = 20; }

				if (mUnitWidth != value)
				{
					using (CreateCommandStackFrame("UnitWidth", mUnitWidth, "Translate: UnitWidth changed"))
					{
						mUnitWidth = value;
						OnPropertyChanged(new ItemPropertyChangedEventArgs("UnitWidth", mUnitWidth));
					}
				}
			}
		}
	}
}
