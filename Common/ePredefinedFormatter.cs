/*
 * The shared formatters that FormatterBase.Get hands out; each kind but None is its index in that
 * table plus one. The later names are the ones other parts use for the same kinds.
 */
namespace Common
{
	public enum ePredefinedFormatter
	{
		None = 0,
		F0 = 1,
		F1 = 2,
		F2 = 3,
		F3 = 4,
		Hex = 5,
		FalseTrue = 6,
		OffOn = 7,
		Timehhmmss = 8,

		Default = None,
		NotDefined = None,
		Unknown = None,
		Integer = F0,
		RawNumeric = F0,
		Decimal = F0,
		hex8 = Hex
	}
}
