/*
 * Carries the newly assigned data source together with the one it replaced, both fixed when the
 * object is constructed.
 */
#region Using directives

using System;
using MAT.Data;

#endregion

namespace MAT.Document
{
    public class DataProviderEventArgs : EventArgs
    {
        public readonly IDataProvider New;
        public readonly IDataProvider Previous;

        internal DataProviderEventArgs(IDataProvider newProvider, IDataProvider oldProvider)
        {
            New = newProvider;
            Previous = oldProvider;
        }
    }
}
