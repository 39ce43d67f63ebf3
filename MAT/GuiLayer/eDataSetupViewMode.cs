/*
 * Flags that set the setup view layout: source bits in the low byte, destination bits in the
 * second byte, and NoAction at 0x10000. The named presets combine them.
 */
using System;

namespace MAT.GuiLayer
{
    [Flags]
    public enum eDataSetupViewMode
    {
        SourceVisible = 0x0001,
        SourceReadOnly = 0x0002,
        SourceChange = 0x0004,
        SourcePrevious = 0x0008,
        
        DestVisible = 0x0100,
        DestReadOnly = 0x0200,
        DestChange = 0x0400,
        
        NoAction = 0x10000,
        SourceEdit = SourceVisible | NoAction,
        SourceView = SourceVisible | SourceReadOnly | NoAction,
        

        DestEdit = DestVisible | NoAction,
        DestView = DestVisible | DestReadOnly | NoAction,

        /// <summary>
        /// Compare is 0x0001 | 0x0004 | 0x0100 | 0x0400 = 0x0505. No member is zero, so a default
        /// value matches no name.
        /// </summary>
        Compare = SourceVisible | SourceChange | DestVisible | DestChange,
        CompareNoAction = Compare | SourceReadOnly | DestReadOnly | NoAction,
        Merge = SourceVisible | SourceReadOnly | SourcePrevious | DestVisible,
        CreateFromSource = SourceVisible | SourceReadOnly | SourceChange | DestVisible
    }
}
