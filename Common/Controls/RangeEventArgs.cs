/*
 * Carries the new range of a scaler's range change.
 */
using System;

namespace Common.Controls
{
    public class RangeEventArgs : EventArgs
    {
        public RangeEventArgs(sRange range)
        {
            Range = range;
        }

        public sRange Range { get; private set; }
    }
}
