/*
 * Marks a data element that is a characteristic, a value kept in the control unit's calibration
 * memory, as opposed to a measurement. Its value can be set unless the IValueSet flags say
 * otherwise.
 */
using MAT.Document;

namespace MAT.Data
{
	public interface IDataCharacteristic : IDataElement, IValueSet
	{
	}
}
