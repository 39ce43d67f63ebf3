/*
 * Base for display formatters. It records which predefined kind an instance is and hands out
 * shared predefined instances by kind.
 */
using Common.Formatter;

namespace Common
{
	public class FormatterBase
	{
		public readonly ePredefinedFormatter Predefined;

		public static ePredefinedFormatter GetKind(IFormatter formatter)
		{
			if (formatter is FormatterBase)
			{
				return (formatter as FormatterBase).Predefined;
			}

			// Formatters that do not derive from this class always report None.
			return ePredefinedFormatter.None;
		}

		public static IFormatter Get(ePredefinedFormatter type)
		{
			if (type != ePredefinedFormatter.None)
			{
				// Relies on each non-None kind equalling its array index plus one. Every caller
				// gets the same instance, so changing its properties affects all callers.
				return PredefinedFormatters[(int)type - 1];
			}

			return null;
		}

		public FormatterBase(ePredefinedFormatter formatterKind)
		{
			Predefined = formatterKind;
		}

		static IFormatter[] PredefinedFormatters =
			new IFormatter[] {
				new NumberFormatter(ePredefinedFormatter.F0, 10, 0), 
				new NumberFormatter(ePredefinedFormatter.F1, 10, 1), 
				new NumberFormatter(ePredefinedFormatter.F2, 10, 2), 
				new NumberFormatter(ePredefinedFormatter.F3, 10, 3), 
				new NumberFormatter(ePredefinedFormatter.Hex, 10, 0), 
				new BooleanFormatter(), 
				new OnOffFormatter(), 
				new TimeFormatter()
			};
	}
}
