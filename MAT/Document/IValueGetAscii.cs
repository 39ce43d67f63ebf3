using Common;

namespace MAT.Document
{
    /// <summary>
    /// A value that is text (an ASCII label): shown left-aligned and without a unit
    /// </summary>
    public interface IValueGetAscii : IValueGetScalar
    {
    }
}
