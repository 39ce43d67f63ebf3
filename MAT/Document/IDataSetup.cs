/*
 * Extends the COM data setup with a searchable item list, cloning, and copying data from another
 * setup.
 */
using Common;
using MAT.COM;
using Common.A2L;

namespace MAT.Document
{
    public interface IDataSetup : MAT.COM.IDataSetup
    {
        SmartList<IDataSetupItem> Items { get; }

        IDataSetupItem Find(string name);

        object Clone();
        void CopyDataFrom(IDataSetup source);
    }
}
