/*
 * Converts values both ways between a source unit and a destination unit.
 */
namespace MAT.Data
{
    public interface IUnitTranslator
    {
        double SourceToDest(double sourceValue);
        double DestToSource(double destValue);
    }
}
