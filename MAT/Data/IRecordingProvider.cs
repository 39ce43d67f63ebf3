/*
 * Extends a data provider with recording: whether it can record, its device and connection, and a
 * recorder that can be replaced.
 */
using MAT.Comm;
using MAT.Document;

namespace MAT.Data
{
    public interface IRecordingProvider : IDataProvider
    {
        bool CanRecord { get; }
        DeviceInstance DeviceInstance { get; }
        IConnection Connection { get; }
        IRecorder Recorder { get; set; }
    }
}
