/*
 * Read-only view of a scale limit: its position in both units and its color.
 */
using System.Drawing;

namespace Common.Controls
{
    public interface IScaleLimiter
    {
        double PhysicalValue { get; }
        double LogicalValue { get; }
        Color Color { get; }
    }
}
