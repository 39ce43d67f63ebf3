/*
 * Describes one recorded label: its name, interval, value type, and whether it is a measurement or
 * a characteristic.
 */
using System;

namespace MAT.Document
{
    public enum eRecordingLabelType
    {
        None = 0,
        Measurement,
        Characteristic
    }

    public interface IRecordingEntry
    {
        string LabelName { get; set; }
        int Interval { get; set; }
        Type LabelType { get; set; }
        eRecordingLabelType LabelEntryType { get; }
    }
}
