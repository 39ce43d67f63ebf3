/*
 * Shows an sRange in the property grid as "Min; Max" and reads such text back.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace Common
{
	public class sRangeConverter : TypeConverter
	{
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			string text = value as string;
			if (text != null)
			{
				// Exactly one ';' is required and each side is parsed with the given culture, so
				// "0; 10" gives Min 0 and Max 10, while "0" or "0;5;10" throws FormatException.
				string[] parts = text.Split(';');
				if (parts.Length != 2)
					throw new FormatException(text);
				return new sRange(double.Parse(parts[0], culture), double.Parse(parts[1], culture));
			}
			return base.ConvertFrom(context, culture, value);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string) && value is sRange)
			{
				sRange range = (sRange)value;
				// Writes the same "Min; Max" form that ConvertFrom reads, using the same culture.
				return string.Format(culture, "{0}; {1}", range.Min, range.Max);
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
