/*
 * Gives raw access to a value: its bytes are copied into a buffer the caller supplies, at an
 * offset, together with size, unit, limits and type.
 */
using Common;
using Common.A2L;

namespace MAT.Document
{
    public interface IRawDataGet
    {
        void GetRawData(byte[] array, int offset);

        int RawSize { get; }

        string Name { get; }
        string Unit { get; }
        IFormatter Formatter { get; }
        MAT.Data.Quantisation Quantisation { get; }
        Common.A2L.eA2LDataType DataType { get; }
        double LowerLimit { get; }
        double UpperLimit { get; }

        IValueChangedListener ValueChangedListener { get; set; }

        bool MeasurementEnabled { get; set; }
    }

    /// <summary>
    /// For arrays, one element's bytes are copied by index, and each element has its own header.
    /// </summary>
    public interface IRawDataGetArray : IRawDataGet
    {
        void GetRawElementData(byte[] array, int offset, int index);

        int RawElementSize { get; }

        string GetHeader(int index);
    }
}
