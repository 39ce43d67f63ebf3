/*
 * Marks a scalar characteristic that holds a single number, read and written as a double.
 */
using MAT.Document;

namespace MAT.Data
{
	public interface IDataCharacteristicDouble : IDataCharacteristicScalar, IValueGetSetDouble
	{
	}
}
