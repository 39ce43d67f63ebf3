/*
 * Flags for the kinds of target that can be selected. Values combine by bitwise OR.
 */
using System;
using MAT.Document;
using Common;

namespace MAT.GuiLayer
{
    [Flags]
    public enum eSelectableTargets
    {
        Empty = 0x0000,
        Model = 0x0001, // 0000 0000 0000 0001
        Firmware = 0x0002, // 0000 0000 0000 0010
        DefaultSetup = 0x0004, // 0000 0000 0000 0100
        CompleteSetup = 0x0008, // 0000 0000 0000 1000
        PartialSetup = 0x0010, // 0000 0000 0001 0000
        Device = 0x0020, // 0000 0000 0010 0000
        ModelReference = 0x0040, // 0000 0000 0100 0000
        FirmwareReference = 0x0080, // 0000 0000 1000 0000
        DeviceSetup = 0x0100, // 0000 0001 0000 0000
        PartialSetupReference = 0x0200, // 0000 0010 0000 0000
        SenderSource = 0x0400, // 0000 0100 0000 0000
        CompleteSetupFolders = 0x0800, // 0000 1000 0000 0000
        PartialSetupFolders = 0x1000, // 0001 0000 0000 0000
        PartialSetupReferenceFolders = 0x2000, // 0010 0000 0000 0000
        /// <summary>
        /// All sets the fourteen bits 0x0001 through 0x2000, since 0x2000 * 2 - 1 = 0x3FFF. A new
        /// flag at 0x4000 would fall outside All unless All is widened.
        /// </summary>
        All = 0x3fff // 0011 1111 1111 1111
    }
}
