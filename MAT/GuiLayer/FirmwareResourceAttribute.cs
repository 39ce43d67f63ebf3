/*
 * Stands in for the missing marker of the control property whose text FirmwareResourceHelper
 * keeps per language in the firmware's language resources.
 */
using System;

namespace MAT.GuiLayer
{
    [AttributeUsage(AttributeTargets.Property)]
    public class FirmwareResourceAttribute : Attribute
    {
    }
}
