/*
 * A button-style value gauge that holds a caption and two optional numeric values, one for pressed
 * and one for released. An unset value is stored as NaN. The PressedValue and ReleasedValue
 * getters then fall back to the bound value's MaxValue or MinValue when it implements
 * IValueGetSetDouble. The text properties show that fallback followed by the localized default
 * marker. Text setters parse their input and skip when nothing changes; otherwise they record an
 * undo frame before storing and raising property-changed events.
 */
using System.ComponentModel;
using System.Xml.Serialization;
using Common;
using MAT.Document;
using App.Properties;
using Common.Framework.Document;

namespace MAT.Gauges
{
	[Common.Framework.Localisation.LocalizedObject("App.MAT.Document.DocumentItems", typeof(ButtonGauge))]
	public class ButtonGauge : ValueGauge
	{
		private string mText = "Reset";
		/// <summary>
		/// NaN means no explicit pressed value, so PressedValue falls back to the bound value's
		/// maximum.
		/// </summary>
		private double mPressedValue = double.NaN;
		private double mReleasedValue = double.NaN;

		public ButtonGauge()
			: base()
		{ }

		// *************************************************
		// PROPERTIES
		// *************************************************

		#region Text

		[XmlElement, RuntimeProperty, Category("Gauge"), DefaultValue("Reset")]
		public string Text
		{
			get
			{ return mText; }

			set
			{
				// Null or empty text falls back to "Reset", matching the DefaultValue attribute,
				// so the caption is never blank.
				if (string.IsNullOrEmpty(value))
				{ value = "Reset"; }

				if (mText == value)
				{ return; }

				using (CreateCommandStackFrame("Text", mText, "strUndoButtonTextChanged"))
				{
					mText = value;
					OnPropertyChanged(new ItemPropertyChangedEventArgs("Text", mText));
				}
			}
		}

		#endregion

		#region PressedValue

		[XmlElement, RuntimeProperty, Category("Gauge"), DefaultValue(null)]
		public string PressedValueText
		{
			get
			{
				return FormatValue(mPressedValue, Value is IValueGetSetDouble ? (Value as IValueGetSetDouble).MaxValue : double.NaN);
			}

			set
			{
				var d = ParseText(value);
				// NaN never equals NaN, so the extra IsNaN test is needed to treat "unset to
				// unset" as no change and avoid an empty undo frame.
				if (d == mPressedValue || (double.IsNaN(d) && double.IsNaN(mPressedValue)))
				{ return; }

				// The old state is captured as formatted text before mPressedValue changes, so
				// undo goes back through this same text setter.
				using (CreateCommandStackFrame("PressedValueText", PressedValueText, "Translate:Change PressedValue"))
				{
					mPressedValue = d;
					OnPropertyChanged(new ItemPropertyChangedEventArgs("PressedValueText", PressedValueText));
					// Both the text and the numeric form change together, so listeners of either
					// property name are notified.
					OnPropertyChanged(new ItemPropertyChangedEventArgs("PressedValue", mPressedValue));
				}
			}
		}

		private double ParseText(string textValue)
		{
			// Text containing both parentheses, or "nan" in any letter case, parses to NaN and
			// makes the value unset again.
			if (textValue.Contains("(") && textValue.Contains(")"))
			{ return double.NaN; }

			if (string.Compare(textValue, "nan", true) == 0)
			{ return double.NaN; }

			return Formatter.FromString(textValue);
		}

		private string FormatValue(double value, double defaultValue)
		{
			// Example: with the value unset and a bound IValueGetSetDouble whose maximum is 100,
			// this returns the formatted 100 followed by the default marker. Without such a
			// binding, it returns the marker alone.
			if(!double.IsNaN(value))
			{ return Formatter.ToString(value); }

			if (double.IsNaN(defaultValue))
			{ return Resources.strDefault; }
			else
			{ return string.Format("{0} {1}", Formatter.ToString(defaultValue), Resources.strDefault); }
		}

		[XmlIgnore]
		public double PressedValue
		{
			// Explicit value wins; otherwise the bound value's maximum, or NaN when the value has
			// no IValueGetSetDouble.
			get
			{ return double.IsNaN(mPressedValue) ? (Value is IValueGetSetDouble ? (Value as IValueGetSetDouble).MaxValue : double.NaN) : mPressedValue; }
		}

		#endregion

		#region ReleasedValue

		[XmlElement, RuntimeProperty, Category("Gauge"), DefaultValue(null)]
		public string ReleasedValueText
		{
			get
			{
				return FormatValue(mReleasedValue, Value is IValueGetSetDouble ? (Value as IValueGetSetDouble).MinValue : double.NaN);
			}

			set
			{
				var d = ParseText(value);
				if (d == mReleasedValue || (double.IsNaN(d) && double.IsNaN(mReleasedValue)))
				{ return; }

				using (CreateCommandStackFrame("ReleasedValueText", ReleasedValueText, "strUndoReleasedValueChanged"))
				{
					mReleasedValue = d;
					OnPropertyChanged(new ItemPropertyChangedEventArgs("ReleasedValueText", ReleasedValueText));
					OnPropertyChanged(new ItemPropertyChangedEventArgs("ReleasedValue", mReleasedValue));
				}
			}
		}

		[XmlIgnore]
		public double ReleasedValue
		{
			get
			{ return double.IsNaN(mReleasedValue) ? (Value is IValueGetSetDouble ? (Value as IValueGetSetDouble).MinValue : double.NaN) : mReleasedValue; }
		}

		#endregion
	}
}
