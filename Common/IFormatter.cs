/*
 * Turns a value into the text a user sees and reads such text back.
 */
namespace Common
{
	public interface IFormatter
	{
		string ToString(double value);

		double FromString(string text);
	}
}
