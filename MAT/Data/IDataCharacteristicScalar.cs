/*
 * Marks a characteristic that holds a single value, read and written as text.
 */
using MAT.Document;

namespace MAT.Data
{
	public interface IDataCharacteristicScalar : IDataCharacteristic, IValueGetSetScalar
	{
	}
}
