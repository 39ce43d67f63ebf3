/*
 * Contract of a scale that maps between a physical and a logical range and lists its marks; Scaler
 * implements it. The value conversions shift by the range minimums, while the RangeTo conversions
 * scale a length only. Implementations can be disposed and cloned.
 */
using System;
using System.Collections.Generic;

namespace Common.Controls
{
    /// <summary>
    /// Converts physical values to logical values
    /// </summary>
    public interface IScaler : IDisposable,ICloneable
    {
        event EventHandler<RangeEventArgs> PhysicalRangeChanged;
        event EventHandler<RangeEventArgs> LogicalRangeChanged;
        event EventHandler ScalerChanged;
        sRange PhysicalRange { get; set; }
        sRange LogicalRange { get; set; }
        double PhysicalMax { get; set; }
        double PhysicalMin { get; set; }
        double MinLogical { get; set; }
        double MaxLogical { get; set; }
        double MinMarkerDistance { get; set; }
        IEnumerable<IScaleMarker> Markers { get; }
        double LogicalToPhysical(double logicalValue);
        sRange LogicalToPhysical(sRange logicalRange);
        double PhysicalToLogical(double physicalValue);
        sRange PhysicalToLogical(sRange physicalRange);
        double LogicalRangeToPhysical(double logicalValue);
        double PhysicalRangeToLogical(double physicalValue);
    }
}
