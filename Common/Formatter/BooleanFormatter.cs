/*
 * Table formatter where 0 shows as the false text and every other value as the true text; unknown
 * text reads back as 1.
 */
namespace Common.Formatter
{
	public class BooleanFormatter : StringTableFormatter
	{
		public BooleanFormatter()
			:
			base(ePredefinedFormatter.FalseTrue)
		{
			Add(0, "False");
			SetDefaultEntry(1, "True");
		}


		public BooleanFormatter(string trueText, string falseText)
			:
			base(ePredefinedFormatter.None)
		{
			Add(0, falseText);
			SetDefaultEntry(1, trueText);
		}
	}
}
