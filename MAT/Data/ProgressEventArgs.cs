/*
 * Event arguments that carry a Thread reference, set once at construction and read-only.
 */
using System;
using System.Threading;

namespace MAT.Data
{
    public class ProgressEventArgs : EventArgs
    {
        public readonly Thread Thread;

        public ProgressEventArgs( Thread thread )
        {
            Thread = thread;
        }
    }
}
