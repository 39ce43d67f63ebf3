/*
 * Lists the raw-data items an object offers for recording.
 */
namespace MAT.Document
{
    public interface IRecordable
    {
        IRawDataGet[] RecordableItems { get; }        
    }
}
