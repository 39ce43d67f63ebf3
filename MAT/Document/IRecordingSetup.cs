/*
 * Describes a recording setup document: the entries to record, its text, and the folder and
 * templates for file and WDS output.
 */
using Common;
using Common.Framework.Document;
using System.ComponentModel;

namespace MAT.Document
{
    public interface IRecordingSetup : IDocumentItem, INotifyPropertyChanged
    {
        SmartList<IRecordingEntry> RecordingEntries { get; }
        string Text { get; set; }
        
        string FileFolder { get; }
        string FileTemplate { get; }
        string WdsTemplate { get; }
    }
}
