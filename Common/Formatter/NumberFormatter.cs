/*
 * Converts doubles to and from text in any radix from 2 to 36. Radix 10 uses a .NET fixed-point
 * format string, and radix 16 a hex format with an 'h' suffix. Other radices use hand-built digit
 * strings padded with zeros to Digits. Setting Radix, Digits or Decimals clears the cached format
 * string, which ToString rebuilds on its next call.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Globalization;

namespace Common.Formatter
{
	#region Documentation

	/// <summary>
	/// Custom class formatting the users view of a value based on totally flexible formatting conventions:
	/// - number system with all radices from 2..36
	/// - variable number of significant digits and decimals
	/// </summary>

	#endregion

	// DECALARATIVE ATTRIBUTES --------------------------------------------------


	[TypeConverter(typeof(NumberFormatterConverter))]
	public class NumberFormatter : FormatterBase, Common.IFormatter
	{
		// INSTANCE ATTRIBUTES ------------------------------------------------------

		string	mFormat;
		byte	mRadix;
		byte	mDigits;
		byte	mDecimals;


		// CONSTRUCTION ------------------------------------------------------------

		public NumberFormatter()
			:
			base(ePredefinedFormatter.None)
		{
			mFormat = "F3";
			mRadix = 10;
			mDigits = 9;
			mDecimals = 3;
		}


		/// <summary>
		/// Hex uses radix 16 and ignores decimals in the format; any other kind becomes
		/// fixed-point, for example decimals 2 gives 'F2'.
		/// </summary>
		public NumberFormatter(ePredefinedFormatter type, byte digits, byte decimals)
			:
			base(type)
		{
			if (type == ePredefinedFormatter.Hex)
			{
				mFormat = "X";
				mRadix = 16;
			}
			else
			{
				mFormat = string.Format("F{0}", decimals);
				mRadix = 10;
			}

			mDigits = digits;
			mDecimals = decimals;
		}


		// PROPERTIES --------------------------------------------------------------

		public string Format
		{
			get { return mFormat; }
			set { mFormat = value; }
		}


		[RefreshPropertiesAttribute(RefreshProperties.Repaint)]
		[RuntimeProperty]
		[NotifyParentProperty(true)]
		public byte Radix
		{
			get { return mRadix; }
			set
			{
				// Values outside 2..36 are ignored, and the old radix stays.
				if (value >= 2 && value <= 36)
				{
					mRadix = value;
					mFormat = null;
				}
			}
		}


		[RefreshPropertiesAttribute(RefreshProperties.Repaint)]
		[RuntimeProperty]
		[NotifyParentProperty(true)]
		public byte Digits
		{
			get { return mDigits; }
			set
			{
				if (value >= 1)
				{
					mDigits = value;
					mFormat = null;
				}
			}
		}


		[RefreshPropertiesAttribute(RefreshProperties.Repaint)]
		[RuntimeProperty]
		[NotifyParentProperty(true)]
		public byte Decimals
		{
			get { return mDecimals; }
			set
			{
				mDecimals = value;
				mFormat = null;
			}
		}


		// METHODS -----------------------------------------------------------------

		public string ToString(double value)
		{
			if (mRadix == 10)
			{
				if (mFormat == null)
				{
					mFormat = string.Format("F{0}", mDecimals);
				}
				// Example: 3.14159 with Decimals 2 gives '3.14', using the current culture's
				// decimal separator.
				return value.ToString(mFormat);
			}

			if (mRadix == 16)
			{
				if (mFormat == null)
				{
					mFormat = "X";
				}
				if (value >= 0)
				{
					// The fraction is truncated and Digits is not applied, so 255.7 gives 'FFh'.
					// Negative values show as 64-bit two's complement, so -1 gives
					// 'FFFFFFFFFFFFFFFFh'.
					return string.Format("{0}h", ((ulong)value).ToString(mFormat));
				}
				else
				{
					return string.Format("{0}h", ((long)value).ToString(mFormat));
				}
			}

			string text = "";
			long lValue = Math.Abs((long)value);
			long lRest;
			do
			{
				// Digits come out least significant first and are prepended. Example: 10 in radix
				// 2 leaves the remainders 0, 1, 0, 1, giving '1010'. The do-while yields '0' for
				// zero.
				lValue = Math.DivRem(lValue, (long)mRadix, out lRest);
				if (lRest < 10)
				{
					text = (char)(48 + lRest) + text;
				}
				else
				{
					text = (char)(65 + lRest - 10) + text;
				}
			}
			while (lValue != 0);

			// With Digits 9, '1010' is padded to '000001010'; longer results are never cut.
			while (text.Length < Digits)
			{
				text = "0" + text;
			}

			// Negative values carry a leading minus, so -5 in radix 2 gives '-000000101'.
			return value <= -1 ? "-" + text : text;
		}


		public double FromString(string text)
		{
			if (mRadix == 10 || mRadix == 16)
			{
				// A trailing 'h' is read as hex in either radix, so 'FFh' gives 255, and 64-bit two's
				// complement as ToString writes it, so 'FFFFFFFFFFFFFFFFh' gives -1. The text must
				// not be empty, because its last character is read first.
				if (text[text.Length - 1] == 'h')
				{
					return long.Parse(text.Substring(0, text.Length - 1), NumberStyles.HexNumber);
				}

				return double.Parse(text);
			}

			long value = 0;
			text = text.ToUpper();
			bool negative = text.StartsWith("-");

			for (int iChar = 0; iChar < text.Length; iChar++)
			{
				char ch = text[iChar];

				// Characters that are not digits of the current radix are skipped silently, so
				// '1021' in radix 2 reads as '101', which is 5.
				if (ch >= '0' && ch <= '9' && ch < '0' + mRadix)
				{
					value = value * mRadix + ch - '0';
				}
				else if (ch >= 'A' && ch <= 'Z' && ch < 'A' + mRadix - 10)
				{
					value = value * mRadix + (ch - 'A') + 10;
				}
			}

			return negative ? -value : value;
		}
	}

	/// <summary>
	/// Required to get rid of the "ConvertFrom"/"ConvertTo" string semicolon notation used as default for the properties of the NumberFormatter
	/// </summary>
	public class NumberFormatterConverter : ExpandableObjectConverter
	{
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string))
			{
				return string.Empty;
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
