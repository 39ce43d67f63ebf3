/*
 * Same scheme, with Off for 0 and On for any other value.
 */
namespace Common.Formatter
{
	public class OnOffFormatter : StringTableFormatter
	{
		public OnOffFormatter()
			:
			base(ePredefinedFormatter.OffOn)
		{
			Add(0, "Off");
			SetDefaultEntry(1, "On");
		}
	}
}
