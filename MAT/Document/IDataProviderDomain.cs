/*
 * Describes the shared context that views read: the current time, the visible time range, the
 * current provider and the provider list. An event is raised when each of these changes.
 */
using System;
using Common;

namespace MAT.Document
{
    public interface IDataProviderDomain
    {
        double CurrentTime { get; }
        sRange VisibleTimeRange { get; }
        DataProvider CurrentDataProvider { get; }
        SmartList<DataProvider> DataProviders { get; }
        
        event EventHandler CurrentDataProviderChanged;
        event EventHandler CurrentPositionChanged;
        event EventHandler VisibleRangeChanged;
        event EventHandler<SmartListEventArgs> DataProvidersChanged;
    }
}
