/*
 * Read-only tick position in both units, with a marker kind that can be set.
 */
namespace Common.Controls
{
    public interface IScaleMarker
    {
        double PhysicalValue { get; }
        double LogicalValue { get; }
        ScaleMarkerTypeKind MarkerType { get; set; }
    }
}
