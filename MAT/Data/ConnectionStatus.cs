/*
 * Defines connection status flags, connection targets and the long device operations such as
 * firmware and setup transfers.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using MAT.Document;
using Common;
using MAT.COM;
using MAT.Comm;

namespace MAT.Data
{
    [ComVisible(true)]
    [Guid("3B5375E0-BAD6-428C-A8FE-43417093B689")]
    [Flags]
    public enum eConnectionStatus
    {
        Offline = 0x0000,
        Connected = 0x0001,
        Measure = 0x0002,
        Available = 0x0080,
        FlashingEnabled = 0x0100,
        /// <summary>
        /// Online is 0x0080 | 0x0001 | 0x0002 = 0x0083, so test it as (status &amp; Online) ==
        /// Online. Offline is zero, so HasFlag(Offline) is true for every status.
        /// </summary>
        Online = Available | Connected | Measure
    }

    [ComVisible(true)]
    [Guid("7C3DCD39-A646-497F-AFF7-3B1004AE4C3B")]
    public enum eConnectionTarget
    {
        None = 0,
        File = 1,
        WDS = 2
    }

    public enum eOperation
    {
        None = 0,
        FirmwareUpload = 1,
        FirmwareProgram = 2,
        FirmwareClearMemory = 3,
        DataSetupDownload = 4,
        DataSetupUpload = 5,
        WaitingForBootloaderMode = 6,
        WaitingForNormalOperationMode = 7
    }
}
