/*
 * Contract for a control that shows one grid item with bounds of its own.
 */
using System.Drawing;

namespace Common.Controls
{
    public interface IGridItemControl
    {
        IGridItem GridItem { get; }
        Rectangle Bounds { get; set; }
    }
}
