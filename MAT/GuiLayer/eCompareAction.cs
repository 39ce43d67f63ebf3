/*
 * Flags for compare actions. None is 0x0001, not zero, so a default value of zero is not None.
 */
using System;

namespace MAT.GuiLayer
{    
    [Flags]
    public enum eCompareAction
    {
        None = 0x0001,
        CopyToLeft = 0x0002,
        CopyToRight = 0x0004,
        RemoveLeft = 0x0008,
        RemoveRight = 0x0010,
        ReplaceLeft = 0x0020,
        ReplaceRight = 0x0040,
        NotDefined = 0x0100
    }
}
