/*
 * A reference-counted object. AddRef and Release return the new count; SmartObject implements
 * them and SmartRef calls them as it takes and drops an object.
 */
namespace Common
{
	public interface ISmartObject
	{
		int AddRef();

		int Release();

		int RefCount { get; }
	}
}
