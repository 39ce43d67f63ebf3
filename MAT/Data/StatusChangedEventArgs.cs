/*
 * Event arguments that carry a connection status value, set once at construction and read-only.
 */
using System;

namespace MAT.Data
{
    public class StatusChangedEventArgs : EventArgs
    {
        public readonly eConnectionStatus Status;

        public StatusChangedEventArgs( eConnectionStatus status )
        {
            Status = status;
        }
    }
}
