/*
 * Describes a placeable gauge with lockable bounds and an event raised when the bounds change.
 */
using System;
using System.Drawing;

namespace MAT.Gauges
{
    public interface IGauge
    {
        event EventHandler BoundsChanged;

        bool IsLocked { get; }

        Rectangle Bounds { get; set; }
    }
}
